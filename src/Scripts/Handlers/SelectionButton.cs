/*
 * A menu button that, while selected, steps through a list of strings with the horizontal UI axis
 * and fires OnPress on submit. Each change goes through SetSelection, which shows the string,
 * through LocalizedText when available, and raises OnSetSelection with the index.
 */
using UnityEngine;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class SelectionButton : MenuButton
{

	[SerializeField] private string[] selections;
	[SerializeField] private TextMeshProUGUI selectionText;
	[SerializeField] private bool useLocalizedText;
	private LocalizedText localizedText;
	public MyIntEvent OnSetSelection;
	public UnityEvent GetSelections;

	private int selectionIndex;

	protected override void Start()
	{
		base.Start();

		if (useLocalizedText)
		{
			localizedText = selectionText.GetComponent<LocalizedText>();
			if (localizedText == null)
			{
				// Falls back to setting the text directly when the component is missing.
				useLocalizedText = false;
			}
		}
		// GetSelections listeners run first, so they can call SetSelection(int) before the first
		// string is shown.
		GetSelections.Invoke();
		SetSelection();
	}

	private void Update()
	{
		if (!isSelected) return;
		animator.SetBool("selected", true);
		// Button submit
		if (playerInput.GetButtonDown("UISubmit"))
		{
			animator.SetBool("pressed", true);
			OnPress.Invoke();
			MenuController.Instance.PlayMenuSound(0);
		}
		else if (animator.GetBool("pressed"))
		{
			animator.SetBool("pressed", false);
		}

		// Selection manipulation
		if (playerInput.GetAxis("UIHorizontal") != 0)
		{
			// keyDown makes one tilt past 0.5 move a single step; the axis must return to exactly
			// zero before the next step, and the index stops at either end without wrapping.
			if (playerInput.GetAxis("UIHorizontal") > 0.5f && !keyDown)
			{
				// Right
				keyDown = true;
				if (selectionIndex < selections.Length - 1)
				{
					selectionIndex += 1;
					SetSelection();
					MenuController.Instance.PlayMenuSound(1);
				}
			}
			else if (playerInput.GetAxis("UIHorizontal") < -0.5f && !keyDown)
			{
				// Left
				keyDown = true;
				if (selectionIndex > 0)
				{
					selectionIndex -= 1;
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

	public void SetSelection(int index)
	{
		selectionIndex = index;
		SetSelection();
	}

	private void SetSelection()
	{
		if (useLocalizedText)
		{
			localizedText.SetNewText(selections[selectionIndex]);
		}
		else
		{
			selectionText.text = selections[selectionIndex];
		}
		OnSetSelection.Invoke(selectionIndex);
	}
}
