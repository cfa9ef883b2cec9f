/*
 * A menu option that cycles the window mode with left and right input while it is selected. Start
 * reads the current mode into selectionIndex, Update moves the index one place per push, and
 * SetSelection applies the mode at the current resolution and shows the matching localized label.
 * selections must therefore list exclusive fullscreen, fullscreen window and windowed in that
 * order.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using I2.Loc;
using Rewired;

public class DisplayModeButton : MonoBehaviour, ISelectHandler, IDeselectHandler
{
	[SerializeField] private TextMeshProUGUI selectionText;
	[SerializeField] private LocalizedString[] selections;

	private int selectionIndex;
	private bool isSelected;

	private bool keyDown;

	private Rewired.Player playerInput;
	
	private void Awake()
	{
		playerInput = ReInput.players.GetPlayer(0);
	}
	private void Start()
	{
		// Any other mode, such as a maximized window, leaves selectionIndex at its default 0.
		if (Screen.fullScreenMode == FullScreenMode.ExclusiveFullScreen)
		{
			selectionIndex = 0;
		}
		else if (Screen.fullScreenMode == FullScreenMode.FullScreenWindow)
		{
			selectionIndex = 1;
		}
		else if (Screen.fullScreenMode == FullScreenMode.Windowed)
		{
			selectionIndex = 2;
		}
		selectionText.SetText(selections[selectionIndex]);
	}
	private void Update()
	{
        if (isSelected)
        {
            // keyDown latches a push so that holding the stick moves only one step. It clears only
            // when the axis reads exactly 0, so an axis resting between -0.5 and 0.5 but not at
            // zero does not re-arm it.
            if (playerInput.GetAxis("UIHorizontal") != 0)
            {
                if (playerInput.GetAxis("UIHorizontal") > 0.5f && !keyDown)
                {
                    keyDown = true;
                    // At either end the push is consumed, but nothing changes and no sound plays.
                    if (selectionIndex < selections.Length - 1)
                    {
                        selectionIndex++;
                        SetSelection();
                        MenuController.Instance.PlayMenuSound(1);
                    }
                }
                else if (playerInput.GetAxis("UIHorizontal") < -0.5f && !keyDown)
                {
                    keyDown = true;
                    if (selectionIndex > 0)
                    {
                        selectionIndex--;
                        SetSelection();
                        MenuController.Instance.PlayMenuSound(2);
                    }
                }
            }  
            else
            {
                keyDown = false;
            }
        }
	}

	private void SetSelection()
    {
		if (selectionIndex==0)
		{
			Screen.SetResolution(Screen.width, Screen.height, FullScreenMode.ExclusiveFullScreen);

		}
		else if (selectionIndex==1)
		{
			Screen.SetResolution(Screen.width, Screen.height, FullScreenMode.FullScreenWindow);

		}
		else if (selectionIndex==2)
		{
			Screen.SetResolution(Screen.width, Screen.height, FullScreenMode.Windowed);

		}
		selectionText.SetText(selections[selectionIndex]);
	}

	public void OnSelect(BaseEventData eventData)
	{
		isSelected = true;
	}

	public void OnDeselect(BaseEventData eventData)
	{
		isSelected = false;
	}
}
