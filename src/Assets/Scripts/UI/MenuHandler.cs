/*
 * Tracks the current Menu and routes the shared cancel and menu buttons to it. Update reads
 * Rewired player 0 and, in MAINMENU or INGAMEMENU while input is not claimed, invokes the current
 * Menu's OnCancelPress or OnMenuPress. The Open methods show a Menu, make it current, move the
 * event system's selection to a chosen button and start the menu audio snapshot. MenuController
 * calls OpenMainMenu or OpenChapterSelectMenu when it leaves a level.
 */
using Rewired;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuHandler : MonoBehaviour
{
    public static MenuHandler Instance;

    [SerializeField] private EventSystem eventSystem;
    [SerializeField] private GameObject firstObjectToSelect;
    [SerializeField] private GameObject mainMenuStartButton;
    [SerializeField] private Menu startMenu;
    [SerializeField] private Menu mainMenu;
    [SerializeField] private Menu chapterSelectMenu;

    [SerializeField] private GameObject[] chapterSelectButtons;

    private Menu currentMenu;
    private Menu[] menuObjects;

    /// <summary>
    /// Rewired player 0, shared with other code through GetPlayerInput.
    /// </summary>
    private Rewired.Player playerInput;
    /// <summary>
    /// While true, Update ignores cancel and menu presses; set through SetTakingInput.
    /// </summary>
    private bool takingInput;

    private void Awake()
    {
        if (Instance == null)
        {
            //if not, set instance to this
            Instance = this;
        }
        //If instance already exists and it's not this:
        else if (Instance != this)
        {
            //Then destroy this. This enforces our singleton pattern, meaning there can only ever be one instance of a MenuHandler.
            DestroyImmediate(gameObject);
        }

        //Assign InputController
        playerInput = ReInput.players.GetPlayer(0);

        // Set Current Menu to Start - First Menu
        currentMenu = startMenu;
    }

    /// <summary>
    /// menuObjects includes inactive children, so CloseAllMenus reaches every Menu. It is only
    /// filled here, so CloseAllMenus needs Start to have run.
    /// </summary>
    void Start()
    {
        // Get Menu Objects
        menuObjects = GetComponentsInChildren<Menu>(true);

        // Reset the Selected UI
        StartCoroutine(SetButtonEndOfFrame(firstObjectToSelect));

        // Enter Transition
        Com.LuisPedroFonseca.ProCamera2D.ProCamera2DTransitionsFX.Instance.TransitionEnter();
    }

    // Update is called once per frame
    void Update()
    {
        // Only the frame of the press counts, and nothing happens when there is no current menu.
        if (playerInput.GetButtonDown("UICancel") && !takingInput)
        {
            if (GameManager.Instance.gameState == GameManager.GameState.MAINMENU || GameManager.Instance.gameState == GameManager.GameState.INGAMEMENU)
            {
                // Invoke Menu Cancel
                if (currentMenu != null)
                {
                    currentMenu.OnCancelPress.Invoke();
                }
            }
        }

        if (playerInput.GetButtonDown("UIMenu") && !takingInput)
        {
            if (GameManager.Instance.gameState == GameManager.GameState.MAINMENU || GameManager.Instance.gameState == GameManager.GameState.INGAMEMENU)
            {
                // Invoke Menu - Exit Game
                if (currentMenu != null)
                {
                    currentMenu.OnMenuPress.Invoke();
                }
            }
        }
    }

    public void SetTakingInput(bool takingInput)
    {
        this.takingInput = takingInput;
    }

    /// <summary>
    /// Only records the menu for Update's routing; nothing is opened or closed.
    /// </summary>
    public void SetCurrentMenuObject(Menu menuObject)
    {
        currentMenu = menuObject;
    }

    public void OpenStartMenu()
    {
        startMenu.OpenMenu();
        SetCurrentMenuObject(startMenu);
    }

    public void OpenMainMenu()
    {
        mainMenu.OpenMenu();
        SetCurrentMenuObject(mainMenu);

        // Set Selected Object
        StartCoroutine(SetButtonEndOfFrame(mainMenuStartButton));

        // Mute or Play
        MusicHandler.Instance.StartMenuSnapshot();
    }

    /// <summary>
    /// Story mode selects the button at the current chapter index, which must lie inside
    /// chapterSelectButtons. Dark world selects the last button. Any other mode keeps the existing
    /// selection.
    /// </summary>
    public void OpenChapterSelectMenu()
    {
        chapterSelectMenu.OpenMenu();
        SetCurrentMenuObject(chapterSelectMenu);

        // Set Selected Object
        if (GameManager.Instance.IsGameMode(GameManager.GameMode.STORY))
        {
            StartCoroutine(SetButtonEndOfFrame(chapterSelectButtons[GameManager.Instance.GetCurrentChapterIndex()]));
        }
        else if (GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD))
        {
            StartCoroutine(SetButtonEndOfFrame(chapterSelectButtons[chapterSelectButtons.Length - 1]));
        }

        // Mute or Play
        MusicHandler.Instance.StartMenuSnapshot();
    }

    public Rewired.Player GetPlayerInput()
    {
        return playerInput;
    }

    /// <summary>
    /// Clearing first makes the later call a real change of selection, so the button gets a fresh
    /// select event even if it was already selected.
    /// </summary>
    private IEnumerator SetButtonEndOfFrame(GameObject button)
    {
        eventSystem.SetSelectedGameObject(null);
        yield return new WaitForEndOfFrame();
        eventSystem.SetSelectedGameObject(button);
    }

    /// <summary>
    /// Deactivates every Menu found in Start, including ones already inactive; currentMenu is left
    /// unchanged.
    /// </summary>
    public void CloseAllMenus()
    {
        for (int i = 0; i < menuObjects.Length; ++i)
        {
            menuObjects[i].gameObject.SetActive(false);
        }
    }
}
