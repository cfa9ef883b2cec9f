/*
 * Shows the leaderboard prompt on Steam only and opens the leaderboard with UIAction2. Its sprite
 * follows the last active Rewired controller: known joysticks are matched by hardware type GUID,
 * and other joysticks get the generic controller sprite. Anything else, including no controller,
 * gets the keyboard sprite. On UIAction2 it names the board after the selected chapter, requests
 * global scores for story or dark world mode, then fires OpenLeaderboards.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LeaderboardsMenuButton : MonoBehaviour
{
    [SerializeField]
    private Sprite xboxSprite;
    [SerializeField]
    private Sprite ps4Sprite;
    [SerializeField]
    private Sprite keyboardSprite;
    [SerializeField]
    private Sprite controllerSprite;

    public UnityEvent OpenLeaderboards;

    [SerializeField]
    private LeaderboardsHandler leaderboardsHandler;

    private Image image;
    private Rewired.Player playerInput;
    private Controller currentController;
    /// <summary>
    /// Queried on every access, so each read reflects the controller that is currently last active.
    /// </summary>
    private Controller controller
    {
        get
        {
            return playerInput.controllers.GetLastActiveController();
        }
    }

    private void Awake()
    {
        image = GetComponent<Image>();

        // Rewired may not be ready yet; if this leaves playerInput null, OnEnable fetches it
        // again.
        if (ReInput.isReady)
            playerInput = ReInput.players.GetPlayer(0);
    }

    private void OnEnable()
    {
        // On any other platform the button disables itself before it touches input or sprites.
        if (GamePlatformHandler.Instance.gamePlatform != GamePlatformHandler.GamePlatform.Steam)
        {
            gameObject.SetActive(false);
            return;
        }
            

        if (playerInput == null)
            playerInput = ReInput.players.GetPlayer(0);

        if (controller != null && controller.type == ControllerType.Joystick)
        {
            if ((controller as Joystick).hardwareTypeGuid.ToString() == "d74a350e-fe8b-4e9e-bbcd-efff16d34115") //Xbox
            {
                image.sprite = xboxSprite;
            }
            else if ((controller as Joystick).hardwareTypeGuid.ToString() == "cd9718bf-a87a-44bc-8716-60a0def28a9f") //PS4
            {
                image.sprite = ps4Sprite;
            }
            else
            {
                image.sprite = controllerSprite;
            }
        }
        else
        {
            image.sprite = keyboardSprite;
        }

        

    }

    private void Update()
    {
        if (GamePlatformHandler.Instance.gamePlatform == GamePlatformHandler.GamePlatform.Steam)
        {
            // currentController holds the controller seen on the last check, so the sprite is
            // worked out again only when the active controller changes.
            if (currentController != controller) //On swap control change sprite
            {
                currentController = controller;
                if (controller != null && controller.type == ControllerType.Joystick)
                {
                    if ((controller as Joystick).hardwareTypeGuid.ToString() == "d74a350e-fe8b-4e9e-bbcd-efff16d34115") //Xbox
                    {
                        image.sprite = xboxSprite;
                    }
                    else if ((controller as Joystick).hardwareTypeGuid.ToString() == "cd9718bf-a87a-44bc-8716-60a0def28a9f") //PS4
                    {
                        image.sprite = ps4Sprite;
                    }
                    else
                    {
                        image.sprite = controllerSprite;
                    }
                }
                else
                {
                    image.sprite = keyboardSprite;
                }
            }

            if (playerInput.GetButtonDown("UIAction2"))
            {
                // The name uses the selected chapter plus one, so chapter 0 gives
                // "LeaderboardsChapter1".
                int selectedChapter = GameManager.Instance.GetSelectedChapter() + 1;

                if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
                {
                    leaderboardsHandler.SetLeaderboardsName("LeaderboardsChapter" + selectedChapter);
                    // Requests the global type with mode 0 for story and mode 1 for dark world. In
                    // any other game mode no request is made, but OpenLeaderboards still fires.
                    leaderboardsHandler.GetLeaderboard(0, 0);

                }
                else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
                {
                    leaderboardsHandler.SetLeaderboardsName("LeaderboardsDarkChapter" + selectedChapter);
                    leaderboardsHandler.GetLeaderboard(0, 1);
                }

                 OpenLeaderboards.Invoke();
                
            }
        }
    }
}
