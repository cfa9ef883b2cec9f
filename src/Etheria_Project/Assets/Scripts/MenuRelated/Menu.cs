/*
 * Tracks one menu screen's active flag and its highest button index, and opens or closes the
 * screen. OpenMenu activates the GameObject, raises OnOpen, registers the menu as MenuHandler's
 * current menu and plays menu sound 0. CloseMenu clears the flag and deactivates the GameObject.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    [SerializeField]
    private int maxIndex;
    [SerializeField]
    private bool setMaxIndexManually;
    [SerializeField]
    private bool isActive;
    public UnityEvent OnOpen;
    public UnityEvent OnCancelPress;
    public UnityEvent OnMenuPress;

    void Awake()
    {
		if (!setMaxIndexManually)
		{
            // Counts only active child MenuButtons, so three buttons give 2 and none give -1.
            maxIndex = GetComponentsInChildren<MenuButton>().Length - 1;
		}
    }

    public void OpenMenu()
    {
        gameObject.SetActive(true);
        EnableMenu();
		OnOpen.Invoke();

		MenuHandler.Instance.SetCurrentMenuObject(this);
		MenuController.Instance.PlayMenuSound(0);
	}

	public void CloseMenu()
    {
        DisableMenu();
        gameObject.SetActive(false);
    }

	public void OnOpenMenu()
	{
        OnOpen.Invoke();
	}

	#region getter setter

	public int GetMaxIndex()
    {
        return maxIndex;
    }

    public bool IsEnabled()
    {
        return isActive;
    }

    public void EnableMenu()
    {
        isActive = true;
    }

    public void DisableMenu()
    {
        isActive = false;
    }

	#endregion
}
