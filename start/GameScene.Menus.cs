// The in-game menu, the dark world's chapter select and the event map of the persistent scene.
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameScene
{
    public static Menu InGameMenu;
    public static SelectChapterButton[] DarkChapterButtons;

    /// <summary>
    /// Builds the in-game menu, then the dark world and the event map on the chapter select and
    /// main menu.
    /// </summary>
    static void AddMenus()
    {
        Transform r = Root.transform, handler = r.Find("MenuHandler");
        var gm = r.Find("GameManager").GetComponent<GameManager>();
        var menus = r.Find("MenuController").GetComponent<MenuController>();
        var events = r.Find("EventSystem").GetComponent<EventSystem>();

        // In-game menu: "Menu" during play opens it (MenuController.openInGameMenu); continue, restart the level or the chapter, back
        // to the main menu (saving the session's stats, as restarting the chapter does).
        InGameMenu = Add<Menu>("In Game Menu", handler);
        InGameMenu.gameObject.SetActive(false);
        Transform m = InGameMenu.transform;
        UnityEngine.Events.UnityAction resume = () => { InGameMenu.CloseMenu(); gm.ContinueGameFromInGameMenu(); };
        // The Continue row is what gets selected whenever the menu opens.
        Button first = MenuRow("Continue", m, 0, 0, resume);
        GameObject restart = MenuRow("Restart Level", m, 0, -1, () => { InGameMenu.CloseMenu(); gm.RestartLevel(); }).gameObject;
        restart.SetActive(r.Find("GameOptions").GetComponent<GameOptions>().GetEnableRestartButton()); // as the saved option has it
        MenuRow("Restart Chapter", m, 0, -2, () => { InGameMenu.CloseMenu(); gm.ResetChapter(); });
        // Stats are saved before the main menu opens.
        MenuRow("Main Menu", m, 0, -3, () => { InGameMenu.CloseMenu(); PlayerStatsHandler.Instance.SaveStatsOnQuit(); menus.OpenMainMenu(); });
        InGameMenu.OnOpen.AddListener(() => events.SetSelectedGameObject(first.gameObject));
        // Cancel and the menu button both act like Continue.
        InGameMenu.OnCancelPress.AddListener(resume);
        InGameMenu.OnMenuPress.AddListener(resume);
        menus.openInGameMenu.AddListener(InGameMenu.OpenMenu);

        AddDarkWorld(r, gm, events);
        AddEventMap(gm);
    }

    // Dark world: the chapter select's UIAction (DarkModeChaptersMenu) switches between the story chapters and the dark ones;
    // a locked dark chapter opens for enough coins; an open one starts the dark chapter scene.
    static void AddDarkWorld(Transform r, GameManager gm, EventSystem events)
    {
        Transform c = ChapterSelectMenu.transform;
        var toggle = c.gameObject.AddComponent<DarkModeChaptersMenu>();
        GameObject story = c.Find("Chapters").gameObject, dark = Off("Dark Chapters", c);
        var darkSelect = dark.AddComponent<ChapterSelect>();
        DarkChapterButtons = Many(DarkChapters, i =>
        {
            // Buttons are spaced 3 apart; i is the dark chapter index.
            var b = ChapterButton("Dark Chapter " + (i + 1), dark.transform, 3 * i, -3, i, "bestTimeText deathCountText", 2, gm.StartSelectedDarkWorldChapter);
            b.gameObject.AddComponent<DarkChapterButton>();
            Set(b, "isDarkChapter", true);
            return b;
        });
        Set(darkSelect, "chapters", DarkChapterButtons);
        Set(darkSelect, "isDarkChapterSelect", true);
        Set(darkSelect, "menu", ChapterSelectMenu);
        Set(c.GetComponent<ChapterSelect>(), "darkChapterSelect", darkSelect);
        Set(toggle, "chapters", story);
        Set(toggle, "chapterButtonToSelect", c.GetComponentInChildren<SelectChapterButton>(true).gameObject);
        Set(toggle, "darkChapters", dark);
        // DarkChapters must be at least 1 for this and the next line.
        Set(toggle, "darkChapterButtonToSelect", DarkChapterButtons[0].gameObject);
        Plus(r.Find("MenuHandler").GetComponent<MenuHandler>(), "chapterSelectButtons", DarkChapterButtons[0].gameObject); // last: the dark world's row
        Set(toggle, "eventSystem", events);
        Set(toggle, "buttonImage", Add<Image>("Dark World Glyph", c));
        ChapterSelectMenu.OnCancelPress.AddListener(toggle.SetNormalMode); // back to the main menu in story mode

        // The main menu's dark world button: once the dark world is unlocked, UIAction switches the mode and the menu room.
        var menuButton = Add<DarkmodeMenuButton>("Dark World", MainMenu.transform);
        Set(menuButton, "buttonObject", Make("Button", menuButton.transform));
        Set(menuButton, "unlockDarkModeButton", Off("Unlock Dark World", menuButton.transform));
        Set(menuButton, "darkModeImage", Add<Image>("Glyph", menuButton.transform));
        Set(menuButton, "darkModeText", Add<LocalizedText>("Text", menuButton.transform, typeof(TextMeshProUGUI)));
        Set(menuButton, "darkWorldImage", Add<Image>("Dark World Image", menuButton.transform));
        // Shares MenuController's own menu room.
        Set(menuButton, "menuRoom", Host.Scene.Get<GameObject>(r.Find("MenuController").GetComponent<MenuController>(), "menuRoom"));
        Set(menuButton, "darkMenuRoom", Off("Dark Menu Room", r.Find("MenuController")));
    }

    // Event map: the main menu's button (below the left end of the row) loads the event scene (the one, index 0, whatever
    // chapter was played last).
    static void AddEventMap(GameManager gm)
    {
        // Created with no action; its listener is added after the EventMapButton is attached.
        var b = MenuRow("Event Map", MainMenu.transform, -3, -1, null);
        var e = b.gameObject.AddComponent<EventMapButton>();
        e.lockedImage = Off("Locked", b.transform);
        // The chapter must be set before the event map starts.
        b.onClick.AddListener(() => { MainMenu.CloseMenu(); gm.SetSelectedChapter(0); gm.StartSelectedEventMap(); });
    }
}
