using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Rewired;
using Rewired.UI.ControlMapper;
using UnityEngine.Events;

/// <summary>
/// When darkworldUnlocked is set, shows a button whose icon follows player 0's last active
/// controller, and switches GameManager between STORY and DARKWORLD on "UIAction"; otherwise it
/// hides that button and shows the unlock button. SetMode makes the label, the dark world image and
/// the active menu room match the current game mode, and ChangeMode flips the mode and then calls
/// SetMode. OnEnable picks the icon directly, and Update repeats the same choice whenever the last
/// active controller changes. playerInput is fetched in Awake only if Rewired is ready; otherwise
/// OnEnable fetches it.
/// </summary>
public class DarkmodeMenuButton : MonoBehaviour
{
    /// <summary>
    /// Nothing in this class changes this, so the locked or unlocked layout is fixed for each
    /// instance.
    /// </summary>
    [SerializeField]
    private bool darkworldUnlocked = false;

    [SerializeField]
    private Sprite xboxSprite;
    [SerializeField]
    private Sprite ps4Sprite;
    [SerializeField]
    private Sprite keyboardSprite, controllerSprite;

    [SerializeField]
    private GameObject buttonObject, unlockDarkModeButton;

    [SerializeField]
    private TextMeshProUGUI coinsText;

    [SerializeField]
    private Image darkModeImage;

    [SerializeField]
    private LocalizedText darkModeText;

    [SerializeField]
    private Image darkWorldImage;

    [SerializeField]
    private GameObject menuRoom, darkMenuRoom;

    public UnityEvent OnButtonPress;

    private Rewired.Player playerInput;
    private Controller controller
    {
        get
        {
            return playerInput.controllers.GetLastActiveController();
        }
    }
    private Rewired.Controller currentController;

    void Awake()
    {
        if(ReInput.isReady)
            playerInput = ReInput.players.GetPlayer(0);

    }

    private void OnEnable()
    {
        if (darkworldUnlocked)
        {
            // This covers an Awake that ran before Rewired was ready.
            if(playerInput == null)
                playerInput = ReInput.players.GetPlayer(0);
            // With no active controller yet, the keyboard icon is the default.
            if (controller == null)
                darkModeImage.sprite = keyboardSprite;
            else
            {
                if (controller.type == Rewired.ControllerType.Joystick)
                {
                    // The hardware type GUID is compared as text against two fixed values. The
                    // first selects xboxSprite, the second ps4Sprite, and any other joystick gets
                    // controllerSprite.
                    if (((Joystick)controller).hardwareTypeGuid.ToString() == "d74a350e-fe8b-4e9e-bbcd-efff16d34115")
                    {
                        darkModeImage.sprite = xboxSprite;
                    }
                    else if (((Joystick)controller).hardwareTypeGuid.ToString() == "cd9718bf-a87a-44bc-8716-60a0def28a9f")
                    {
                        darkModeImage.sprite = ps4Sprite;
                    }
                    else
                    {
                        darkModeImage.sprite = controllerSprite;
                    }
                }
                else
                {
                    darkModeImage.sprite = keyboardSprite;
                }
            }

            buttonObject.gameObject.SetActive(true);
            SetMode();
        }
        else
        {
            buttonObject.gameObject.SetActive(false);
            unlockDarkModeButton.SetActive(true);
        }
        
    }

    public void SetMode()
    {
        // Every unlocked path goes through here, so the unlock button is hidden whenever the mode
        // button is shown.
        unlockDarkModeButton.SetActive(false);
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {
            // In STORY the label names the mode a press switches to, and the normal menu room is
            // shown; the other branch mirrors this.
            darkModeText.SetNewText("menu_darkworld");

            darkWorldImage.gameObject.SetActive(false);

            menuRoom.SetActive(true);
            darkMenuRoom.SetActive(false);
        }
        else
        {
            darkModeText.SetNewText("menu_normal");

            darkWorldImage.gameObject.SetActive(true);
            menuRoom.SetActive(false);
            darkMenuRoom.SetActive(true);
        }
    }

    private void ChangeMode()
    {
        // Any mode other than STORY counts as dark here and switches back to STORY.
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {
            GameManager.Instance.SetGameMode(GameManager.GameMode.DARKWORLD);
        }
        else
        {
            GameManager.Instance.SetGameMode(GameManager.GameMode.STORY);
        }
        SetMode();
    }

    // Update is called once per frame
    void Update()
    {
        if (darkworldUnlocked)
        {
            // currentController starts null, so the first frame with an active controller
            // refreshes the icon.
            if (currentController != controller)
            {
                currentController = controller;
                if (controller != null && controller.type == Rewired.ControllerType.Joystick)
                {
                    if (((Joystick)controller).hardwareTypeGuid.ToString() == "d74a350e-fe8b-4e9e-bbcd-efff16d34115")
                    {
                        darkModeImage.sprite = xboxSprite;
                    }
                    else if (((Joystick)controller).hardwareTypeGuid.ToString() == "cd9718bf-a87a-44bc-8716-60a0def28a9f")
                    {
                        darkModeImage.sprite = ps4Sprite;
                    }
                    else
                    {
                        darkModeImage.sprite = controllerSprite;
                    }
                }
                else
                {
                    darkModeImage.sprite = keyboardSprite;
                }

            }

            // Input is only read while unlocked; in that case OnEnable has already assigned
            // playerInput.
            if (playerInput.GetButtonDown("UIAction"))
            {
                // Listeners run before the mode flips, so they see the old mode.
                OnButtonPress.Invoke();
                ChangeMode();
            }
        }
        
    }
}
