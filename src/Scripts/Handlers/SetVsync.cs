/*
 * Ties a toggle button to the VSync option: it shows the stored value on enable and saves the
 * toggle's new index after each change.
 */
using UnityEngine;


public class SetVsync : MonoBehaviour
{

	private MenuToggleButton menuSelectionButton;

	private void OnEnable()
	{
		menuSelectionButton = GetComponent<MenuToggleButton>();
		menuSelectionButton.SetButtonSelection(GameOptions.Instance.GetVSync() == 1);
	}

	public void SetVsyncCount()
	{
		menuSelectionButton.ChangeSelection();
		GameOptions.Instance.SetVSync(menuSelectionButton.GetCurrentSelectionIndex());
	}
}
