using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using Rewired;
using Rewired.UI.ControlMapper;

/// <summary>
/// Switches between a normal and a dark chapter panel whenever player 0 presses "UIAction", moves
/// UI selection to the chosen button of the panel now shown, and calls GameManager.ToggleDarkWorld
/// on every switch. darkChapterMenuIsActive records which panel is up and starts false, so the
/// first press opens the dark panel. Update also swaps the hint icon between controller and
/// keyboard sprites when the last active controller changes. SetNormalMode switches back only if
/// the dark panel is showing, so each world toggle stays paired with a panel switch.
/// </summary>
public class DarkModeChaptersMenu : MonoBehaviour
{
    [SerializeField]
    private GameObject chapters;
    [SerializeField]
    private GameObject chapterButtonToSelect;

    [SerializeField]
    private GameObject darkChapters;
    [SerializeField]
    private GameObject darkChapterButtonToSelect;


    [SerializeField]
    private EventSystem eventSystem;

    [SerializeField]
    private Image buttonImage;
    [SerializeField]
    private Sprite controllerSprite, keyboardSprite;

    private bool darkChapterMenuIsActive;
    // for the swtiching of player to change the images

    private Rewired.Player playerInput;
    private Controller controller
    {
        get
        {
            return playerInput.controllers.GetLastActiveController();
        }
    }
    /// <summary>
    /// This starts null, so if no controller is active yet the icon keeps its scene sprite until
    /// one becomes active.
    /// </summary>
    private Rewired.Controller currentController;

    void Awake()
    {
        playerInput = ReInput.players.GetPlayer(0);
        
    }

    // Update is called once per frame
    void Update()
    {
        if(playerInput.GetButtonDown("UIAction"))
        {
           ToggleMenu();
        }
        if (currentController != controller)
        {
            currentController = controller;
            // A null controller or any non-joystick type shows the keyboard sprite.
            if (controller != null && controller.type == Rewired.ControllerType.Joystick)
            {
                buttonImage.sprite = controllerSprite;
            }
            else
            {
                buttonImage.sprite = keyboardSprite;
            }

        }

    }

    private void ToggleMenu()
    {
        if (darkChapterMenuIsActive)
        {
            darkChapters.SetActive(false);
            chapters.SetActive(true);
            eventSystem.SetSelectedGameObject(chapterButtonToSelect);

            // Both branches toggle the world, so the world state flips in step with the visible
            // panel.
            GameManager.Instance.ToggleDarkWorld();
        }
        else
        {
            darkChapters.SetActive(true);
            chapters.SetActive(false);
            eventSystem.SetSelectedGameObject(darkChapterButtonToSelect);

            GameManager.Instance.ToggleDarkWorld();
        }
        MenuController.Instance.PlayMenuSound(0);
        // The flag is flipped after the branch, so the check above sees the state from before the
        // press.
        darkChapterMenuIsActive = !darkChapterMenuIsActive;
    }

    public void SetNormalMode()
    {
        if (darkChapterMenuIsActive)
        {
            darkChapters.SetActive(false);
            chapters.SetActive(true);
            eventSystem.SetSelectedGameObject(chapterButtonToSelect);
            // Unlike ToggleMenu, this sets the flag directly and does nothing when the normal
            // panel is already shown.
            darkChapterMenuIsActive = false;

            GameManager.Instance.ToggleDarkWorld();
        }
    }
}
