/*
 * Switches between gameplay and the menus. Each frame, Update reads Rewired input according to
 * GameManager's state and opens the in-game, intro or level-select menu. Focus loss and controller
 * disconnects ask for the in-game menu through the same end-of-frame coroutine. The Open methods
 * change the game state, freeze or release the camera, player and popups, and raise UnityEvents
 * wired in the inspector. Going back to the main menu or chapter select runs a timed coroutine
 * that tears down the level, hands off to MenuHandler, unloads scenes and restarts the menu song.
 * A debug path switches the localization language and broadcasts OnLanguageChanged.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using Com.LuisPedroFonseca.ProCamera2D;
using System;
using UnityEngine.Serialization;
using FMODUnity;

public class MenuController : MonoBehaviour
{
    /// <summary>
    /// Global access point; Awake overwrites it for every instance, so the most recently awakened
    /// controller is the one reached.
    /// </summary>
    public static MenuController Instance;

    public Transform mainMenuCameraTarget;
    public GameObject mainMenuCamera;
    [SerializeField] private GameObject menuRoom;
    public GameObject posterCamera;
    [SerializeField] public GameObject inGameMenuBackground;
    [SerializeField] public PostProcessVolume inGameMenuPostEffect;

    /// <summary>
    /// Raised by the matching Open method so inspector listeners can react; this class never
    /// activates those screens itself.
    /// </summary>
    public UnityEvent openInGameMenu;
    public UnityEvent openIntroMenu;
    public UnityEvent openChapterEnd;
    public UnityEvent openDemoEnd;
    public UnityEvent openDemoDarkEnd;
    public UnityEvent levelSelect;
    
    /// <summary>
    /// Static, so subscribers are not tied to one controller instance; only the debug language keys
    /// in Update raise it.
    /// </summary>
    public static event Action OnLanguageChanged;

    [SerializeField] private TMPro.TextMeshProUGUI languageDebugText;

    /// <summary>
    /// FMOD event paths played by PlayMenuSound, mapped to indices 0 to 4 in the order declared
    /// here.
    /// </summary>
    [EventRef] public string selectSound;
    [EventRef] public string nextSound;
    [EventRef] public string previousSound;
    [EventRef] public string openMenuSound;
    [EventRef] public string closeMenuSound;

    private void Awake()
    {
        Instance = this;

        // A disconnect in any state asks for the in-game menu; WaitAndOpenInGameMenu drops the
        // request unless gameplay is running.
        Rewired.ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
    }

    void Start()
    {
        // Shows the starting language name on the optional debug label.
        if(languageDebugText != null) languageDebugText.text = I2.Loc.LocalizationManager.CurrentLanguage;
    }

    // Update is called once per frame
    void Update()
    {
        // While we are in Game
        if (GameManager.Instance.gameState == GameManager.GameState.GAME && Player.Instance.playerState != Player.PlayerState.DIE)
        {
            // Opening is deferred to the coroutine, which checks the state again at the end of the
            // frame.
            if (InputController.Instance.GetPlayerInput().GetButtonDown("Menu"))
            {
                StartCoroutine(WaitAndOpenInGameMenu());
            }

            // Debug-only shortcut to the level select event.
            if(GameOptions.Instance.useDebugButtons)
            {
                if (InputController.Instance.GetPlayerInput().GetButtonDown("Level Select"))
                {
                    OpenLevelSelect();
                }
            }
        }
        // While we in the In Game Main Menu
        else if (GameManager.Instance.gameState == GameManager.GameState.MAINMENU || GameManager.Instance.gameState == GameManager.GameState.INGAMEMENU)
        {
            if (InputController.Instance.GetPlayerInput().GetButtonDown("UICancel"))
            {
            }
        }
        // We we are on the Intro
        else if (GameManager.Instance.IsGameState(GameManager.GameState.INTRO))
        {
            // The intro gets its own lighter menu instead of the full pause used in gameplay.
            if (InputController.Instance.GetPlayerInput().GetButtonDown("Menu"))
            {
                StartCoroutine(WaitAndOpenIntroMenu());
            }
        }
        

        // Debug keys work in the listed states, so not in LOADING or CONTROLS. The number keys
        // form an else-if chain, so if several are pressed in one frame only the lowest number
        // applies.
        if (GameManager.Instance.IsGameState(GameManager.GameState.MAINMENU) || GameManager.Instance.IsGameState(GameManager.GameState.INGAMEMENU) || GameManager.Instance.IsGameState(GameManager.GameState.GAME) || GameManager.Instance.IsGameState(GameManager.GameState.INTRO) || GameManager.Instance.IsGameState(GameManager.GameState.END))
        {
            if (GameOptions.Instance.useDebugButtons)
            {
                // Change Language DEBUG Test
                if (Input.GetKeyDown(KeyCode.Alpha1))
                {
                    // Setting the code changes I2's active language. The label then shows the
                    // resulting language name, and subscribers are told to refresh their text.
                    I2.Loc.LocalizationManager.CurrentLanguageCode = "en-US";
                    if (languageDebugText != null) languageDebugText.text = I2.Loc.LocalizationManager.CurrentLanguage;
                    OnLanguageChanged?.Invoke();
                }
                else if (Input.GetKeyDown(KeyCode.Alpha2))
                {
                    I2.Loc.LocalizationManager.CurrentLanguageCode = "fr-FR";
                    if (languageDebugText != null) languageDebugText.text = I2.Loc.LocalizationManager.CurrentLanguage;
                    OnLanguageChanged?.Invoke();
                }
                else if (Input.GetKeyDown(KeyCode.Alpha3))
                {
                    I2.Loc.LocalizationManager.CurrentLanguageCode = "de";
                    if (languageDebugText != null) languageDebugText.text = I2.Loc.LocalizationManager.CurrentLanguage;
                    OnLanguageChanged?.Invoke();
                }
                else if (Input.GetKeyDown(KeyCode.Alpha4))
                {
                    I2.Loc.LocalizationManager.CurrentLanguageCode = "pt-BR";
                    if (languageDebugText != null) languageDebugText.text = I2.Loc.LocalizationManager.CurrentLanguage;
                    OnLanguageChanged?.Invoke();
                }
                else if (Input.GetKeyDown(KeyCode.Alpha5))
                {
                    I2.Loc.LocalizationManager.CurrentLanguageCode = "es";
                    if (languageDebugText != null) languageDebugText.text = I2.Loc.LocalizationManager.CurrentLanguage;
                    OnLanguageChanged?.Invoke();
                }
                else if (Input.GetKeyDown(KeyCode.Alpha6))
                {
                    I2.Loc.LocalizationManager.CurrentLanguageCode = "ja";
                    if (languageDebugText != null) languageDebugText.text = I2.Loc.LocalizationManager.CurrentLanguage;
                    OnLanguageChanged?.Invoke();
                }
                else if (Input.GetKeyDown(KeyCode.Alpha7))
                {
                    I2.Loc.LocalizationManager.CurrentLanguageCode = "zh-CN";
                    if (languageDebugText != null) languageDebugText.text = I2.Loc.LocalizationManager.CurrentLanguage;
                    OnLanguageChanged?.Invoke();
                }
                else if (Input.GetKeyDown(KeyCode.Alpha8))
                {
                    I2.Loc.LocalizationManager.CurrentLanguageCode = "zh-TW";
                    if (languageDebugText != null) languageDebugText.text = I2.Loc.LocalizationManager.CurrentLanguage;
                    OnLanguageChanged?.Invoke();
                }
                else if (Input.GetKeyDown(KeyCode.Alpha9))
                {
                    I2.Loc.LocalizationManager.CurrentLanguageCode = "ko";
                    if (languageDebugText != null) languageDebugText.text = I2.Loc.LocalizationManager.CurrentLanguage;
                    OnLanguageChanged?.Invoke();
                }

                // Checked outside the language chain, so H works in the same frame as a number
                // key.
                if (Input.GetKeyDown(KeyCode.H))
                {
                    GameOptions.Instance.ToggleLocTestCanvas();
                }
            }
        }
    }

    void Reset()
    {
    }

    /// <summary>
    /// Only losing focus requests the menu; regaining focus does nothing.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus == false)
        {
            StartCoroutine(WaitAndOpenInGameMenu());
        }
    }

    /// <summary>
    /// Rewired callback subscribed in Awake.
    /// </summary>
    private void OnControllerDisconnected(Rewired.ControllerStatusChangedEventArgs args)
    {
        StartCoroutine(WaitAndOpenInGameMenu());
    }

    /// <summary>
    /// First menu display. Unlike OpenMainMenu, it shows the menu room at once, with no transition,
    /// no scene unload and no state change.
    /// </summary>
    public void OpenMainMenuAtStart()
    {
        UIHandler.Instance.HideGameUI();

        mainMenuCamera.SetActive(true);
        menuRoom.SetActive(true);
        
        ScreenEffectController.Instance.SetSmokeEffect(false);

        MusicHandler.Instance.PlayMenuSong();
        StartCoroutine((WaitEndOfFrameAndStartMenuSong()));
    }
    
    private IEnumerator WaitEndOfFrameAndStartMenuSong()
    {
        yield return new WaitForSeconds(0.2f);
    }

    /// <summary>
    /// Leaves gameplay for the main menu. It stops the current chapter's music and ambience, starts
    /// the exit transition and stops popups, then hands the rest to WaitAndStartTransitionToMenu
    /// after a one-second real-time wait.
    /// </summary>
    public void OpenMainMenu()
    {
        // Hide Interface
        UIHandler.Instance.HideGameUI();

        // Stop Song
        MusicHandler.Instance.StopChapterSong(GameManager.Instance.GetCurrentChapterIndex());
        MusicHandler.Instance.StopChapterAmbience();

        // Transition
        ProCamera2DTransitionsFX.Instance.TransitionExit();
        PopUpHandler.Instance.StopPopUp();

        StartCoroutine(WaitAndStartTransitionToMenu(1));
    }

    /// <summary>
    /// Same sequence as OpenMainMenu, except that the coroutine is told to open chapter select.
    /// </summary>
    public void OpenChapterSelect()
    {
        // Hide Interface
        UIHandler.Instance.HideGameUI();

        // Stop Song
        MusicHandler.Instance.StopChapterSong(GameManager.Instance.GetCurrentChapterIndex());
        MusicHandler.Instance.StopChapterAmbience();

        // Transition
        ProCamera2DTransitionsFX.Instance.TransitionExit();
        PopUpHandler.Instance.StopPopUp();

        StartCoroutine(WaitAndStartTransitionToMenu(1, true));
    }

    public void OpenControlsMenu()
    {
        // Only changes the state; no screen, sound or camera change happens here.
        GameManager.Instance.SetGameState(GameManager.GameState.CONTROLS);
    }

    /// <summary>
    /// All waits use real time, so the sequence runs even when Time.timeScale is 0. From the call:
    /// 1 s, teardown, 0.25 s, camera restore, scene unload and menu song, 0.5 s, then the enter
    /// transition, about 1.75 s in all.
    /// </summary>
    private IEnumerator WaitAndStartTransitionToMenu(float waitTime, bool toChapterSelect = false)
    {
        yield return new WaitForSecondsRealtime(waitTime);

        EndingCanvasUI.Instance.ShowEndingStatsScreen(false);

        Time.timeScale = 1;
        // Set to Loading
        GameManager.Instance.SetGameState(GameManager.GameState.LOADING);


        // Reset HUD
        ShowInGameMenuEffects(false);
        // Clears gameplay overlays before the player and camera are reset.
        UIHandler.Instance.HideChapterStats();

        // Reset Player
        Player.Instance.Reset();

        // Reset CameraTargets
        ProCamera2D.Instance.RemoveAllCameraTargets(0);

        // Turn Off PC2D
        ProCamera2D.Instance.enabled = false;

        // Turn On the Menu
        menuRoom.SetActive(true);
        mainMenuCamera.SetActive(true);

        // Set to Menu
        if (GameManager.Instance.IsDemo() || toChapterSelect)
        {
            // A demo build always lands on chapter select, even when reached through OpenMainMenu.
            MenuHandler.Instance.OpenChapterSelectMenu();
        }
        else
        {
            MenuHandler.Instance.OpenMainMenu();
        }

        // Unpause Game Time
        Time.timeScale = 1;

        // Smoke Off
        ScreenEffectController.Instance.SetSmokeEffect(false);

        // Clear the object lists
        GameManager.Instance.ResetObjectLists();

        // Short real-time pause between the teardown and restoring the camera and unloading the
        // previous scenes.
        yield return new WaitForSecondsRealtime(0.25f);

        //Restore Camera
        GameManager.Instance.parallaxCamera.RestorePosition();

        // Unload Previous Scene
        SceneLoader.Instance.UnloadScenes();

        // Play Song
        MusicHandler.Instance.PlayMenuSong();

        // Wait
        yield return new WaitForSecondsRealtime(0.5f);

        // Transition
        ProCamera2DTransitionsFX.Instance.TransitionEnter();
    }




    /// <summary>
    /// Checks the state again at the end of the frame. Requests made during menus, intro, loading
    /// or a death are therefore dropped.
    /// </summary>
    private IEnumerator WaitAndOpenInGameMenu()
    {
        yield return new WaitForEndOfFrame();

        if (GameManager.Instance.gameState == GameManager.GameState.GAME && Player.Instance.playerState != Player.PlayerState.DIE)
        {
            OpenInGameMenu();
        }
    }

    /// <summary>
    /// Full pause. It raises the event, switches to INGAMEMENU, stops game time, player movement,
    /// camera following and popups, then plays the select sound and turns on the background
    /// effects.
    /// </summary>
    public void OpenInGameMenu()
    {
        // Invoke Event
        openInGameMenu.Invoke();

        // Set Game State
        GameManager.Instance.SetGameState(GameManager.GameState.INGAMEMENU);

        // Pause Game Time
        GameManager.Instance.StopGameTime();

        // Stop Player Movement
        Player.Instance.StopMovement();

        // Disable PC2D
        ProCamera2D.Instance.enabled = false;

        // Pause Popup
        PopUpHandler.Instance.PausePopUp();

        // Sound
        PlayMenuSound(0);

        // Turn on Background Sprite Mask
        ShowInGameMenuEffects(true);
    }

    private IEnumerator WaitAndOpenIntroMenu()
    {
        yield return new WaitForEndOfFrame();

        // Open the Intro Menu
        OpenIntroMenu();
    }

    /// <summary>
    /// Lighter than OpenInGameMenu. Time, player and camera are left alone; only the event, state,
    /// sound and background effects change.
    /// </summary>
    public void OpenIntroMenu()
    {
        // Invoke Event
        openIntroMenu.Invoke();

        // Set Game State
        GameManager.Instance.SetGameState(GameManager.GameState.INGAMEMENU);

        // Sound
        PlayMenuSound(0);

        // Turn on Background Sprite Mask
        ShowInGameMenuEffects(true);
    }

    /// <summary>
    /// Debug-only path from Update; it matches OpenInGameMenu except that popups are not paused.
    /// </summary>
    private void OpenLevelSelect()
    {
        // Invoke Event
        levelSelect.Invoke();

        // Set Game State
        GameManager.Instance.SetGameState(GameManager.GameState.INGAMEMENU);

        // Pause Game Time
        GameManager.Instance.StopGameTime();

        // Stop Player Movement
        Player.Instance.StopMovement();

        // Disable PC2D
        ProCamera2D.Instance.enabled = false;

        // Sound
        PlayMenuSound(0);

        // Turn on Background Sprite Mask
        ShowInGameMenuEffects(true);
    }

    /// <summary>
    /// The three end screens share one shape: set the state to INGAMEMENU, stop the menu audio
    /// snapshot, raise the event. None of them plays a sound or turns on the background effects.
    /// </summary>
    public void OpenChapterEnd()
    {
        // Set Game State
        GameManager.Instance.SetGameState(GameManager.GameState.INGAMEMENU);

        MusicHandler.Instance.StopMenuSnapshot();


        // Invoke Event
        openChapterEnd.Invoke();
    }

    public void OpenDemoEnd()
    {
        // Set Game State
        GameManager.Instance.SetGameState(GameManager.GameState.INGAMEMENU);

        MusicHandler.Instance.StopMenuSnapshot();

        // Invoke Event
        openDemoEnd.Invoke();
    }

    public void OpenDemoDarkEnd()
    {
        // Set Game State
        GameManager.Instance.SetGameState(GameManager.GameState.INGAMEMENU);

        MusicHandler.Instance.StopMenuSnapshot();

        // Invoke Event
        openDemoDarkEnd.Invoke();
    }

    /// <summary>
    /// Undoes the menu room and camera activation done by OpenMainMenuAtStart and
    /// WaitAndStartTransitionToMenu.
    /// </summary>
    public void HideMenu()
    {
        // Turn Off the Menu
        mainMenuCamera.SetActive(false);
        menuRoom.SetActive(false);
    }

    public void ShowPosterCamera(bool show)
    {
        posterCamera.SetActive(show);
    }

    /// <summary>
    /// The sprite mask and the post-process volume are always switched together.
    /// </summary>
    public void ShowInGameMenuEffects(bool show)
    {
        // Turn on Background Sprite Mask
        inGameMenuBackground.SetActive(show);

        // Turn on Background PostEffect
        inGameMenuPostEffect.enabled = show;
    }

    /// <summary>
    /// 0 is select, 1 next, 2 previous, 3 open and 4 close; any other value plays nothing. There
    /// are two separate if chains, but each index matches only one branch, so exactly one sound
    /// plays for 0 to 4, at this object's position.
    /// </summary>
    public void PlayMenuSound(int audioIndex)
    {
        // Select
        if (audioIndex == 0)
        {
            RuntimeManager.PlayOneShot(selectSound, transform.position);
        }
        // Next
        else if (audioIndex == 1)
        {
            RuntimeManager.PlayOneShot(nextSound, transform.position);
        }
        // Previous
        else if (audioIndex == 2)
        {
            RuntimeManager.PlayOneShot(previousSound, transform.position);
        }
        // Open Menu
        if (audioIndex == 3)
        {
            RuntimeManager.PlayOneShot(openMenuSound, transform.position);
        }
        // Close Menu
        else if (audioIndex == 4)
        {
            RuntimeManager.PlayOneShot(closeMenuSound, transform.position);
        }
    }
}
