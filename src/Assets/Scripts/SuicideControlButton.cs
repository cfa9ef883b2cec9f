/*
 * Ties an options toggle to the restart menu button: on enable, both show GameOptions' stored
 * setting, and each toggle flips the button and saves its new state.
 */
using UnityEngine;

public class SuicideControlButton : MonoBehaviour
{
    [SerializeField] private GameObject restartMenuButton;

    private MenuToggleButton menuToggleButton;

    void OnEnable()
    {
        menuToggleButton = GetComponent<MenuToggleButton>();
        menuToggleButton.SetButtonSelection(GameOptions.Instance.GetEnableRestartButton());

        restartMenuButton.SetActive(GameOptions.Instance.GetEnableRestartButton());
    }

    public void ToggleGameObjectActive()
    {
        // activeSelf is read after SetActive, so the saved value matches the button's new state.
        restartMenuButton.SetActive(!restartMenuButton.activeSelf);
        GameOptions.Instance.SetEnableRestartButton(restartMenuButton.activeSelf);
    }
}
