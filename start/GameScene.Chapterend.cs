// The chapter end of the persistent scene: the chapter stats screen opened by MenuController.OpenChapterEnd, the
// stats menu opened from the main menu, and the leaderboards menu opened from the chapter select.
using System.Linq;
using I2.Loc;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class GameScene
{
    public static ChapterStatsMenu ChapterStatsScreen;
    public static Menu StatsMenu, LeaderboardsMenu;

    /// <summary>
    /// Builds the chapter end, stats and leaderboards menus and wires their buttons.
    /// </summary>
    static void AddChapterend()
    {
        Transform r = Root.transform, handler = r.Find("MenuHandler");
        var ui = r.Find("UI").GetComponent<UIHandler>();
        var menus = r.Find("MenuController").GetComponent<MenuController>();
        var gm = r.Find("GameManager").GetComponent<GameManager>();

        // Chapter stats: shown on the UI's Chapter Stats object when the chapter ends.
        GameObject c = ui.ChapterStats;
        ChapterStatsScreen = c.AddComponent<ChapterStatsMenu>();
        // Each word names both the ChapterStatsMenu field passed to Set and its child object.
        foreach (string f in "darkWorldLogo chapterCompletedSprite chapterCompletedLoc timeCrown coins challengeObject".Split(' ')) Set(ChapterStatsScreen, f, Off(f, c.transform));
        foreach (string f in "chapterTitle timeText collectablesText deathsText challengeTimeText".Split(' ')) Set(ChapterStatsScreen, f, Text(f, c.transform));
        Set(ChapterStatsScreen, "chapterTitleLoc", Add<Localize>("Chapter Title Loc", c.transform, typeof(TextMeshProUGUI)));
        // Mission texts, stars and challenge backgrounds all have three entries.
        Set(ChapterStatsScreen, "missionTexts", Many(3, i => Text("Mission " + (i + 1), c.transform)));
        ChapterStatsScreen.starAnimations = Many(3, i => Add<SkeletonGraphic>("Star " + (i + 1), c.transform));
        Set(ChapterStatsScreen, "challengeBackgrounds", Many(3, i => Add<Image>("Challenge " + (i + 1), c.transform)));
        Set(ChapterStatsScreen, "challengeLockedBG", Pic("Challenge Locked"));
        Set(ChapterStatsScreen, "challengeUnlockedBG", Pic("Challenge Unlocked"));
        // Chapter index 0 maps to "CHAPTER 1".
        Set(ChapterStatsScreen, "chapterStrings", Many(Chapters, i => (LocalizedString)("Menu/Chapters/CHAPTER " + (i + 1))));
        // The dark keys have a different form, "DarkChapter1" for index 0.
        Set(ChapterStatsScreen, "darkChapterStrings", Many(DarkChapters, i => (LocalizedString)("DarkChapter" + (i + 1))));
        var next = At("Next Chapter", c.transform, 1, -3).AddComponent<Button>();
        // The stats screen is hidden before the next chapter starts.
        next.onClick.AddListener(() => { ui.HideChapterStats(); gm.StartNextChapter(); });
        var back = At("Back To Menu", c.transform, -1, -3).AddComponent<Button>();
        back.onClick.AddListener(menus.OpenMainMenu);
        Set(ChapterStatsScreen, "nextChapterButton", next);
        Set(ChapterStatsScreen, "backToMenuButton", back);
        // The screen shows the chapter that was just played.
        menus.openChapterEnd.AddListener(() => ui.ShowChapterStats(gm.GetCurrentChapterIndex()));
        // The ending's canvas: its stats screen is hidden whenever the game goes back to the menu.
        Set(Add<EndingCanvasUI>("Ending Canvas", ui.transform), "endingStatsScreen", Off("Ending Stats", ui.transform));

        // Stats menu: each chapter's saved stats and the prologue's, opened from the main menu.
        StatsMenu = Add<Menu>("Stats Menu", handler);
        // Starts inactive; OpenMenu shows it.
        StatsMenu.gameObject.SetActive(false);
        Transform s = StatsMenu.transform;
        // chapterIndex is 0-based while the object names are 1-based.
        for (int i = 0; i < Chapters; i++)
        {
            var u = Add<UpdateStatsOnMenu>("Chapter Stats " + (i + 1), s);
            u.chapterIndex = i;
            u.chapterTimeText = Text("Time", u.transform);
            u.deathCountText = Text("Deaths", u.transform);
            u.highScoreText = Text("High Score", u.transform);
            u.collectablesText = Text("Coins", u.transform);
        }
        var prologue = Make("Prologue Stats", s);
        prologue.SetActive(false);
        var p = prologue.AddComponent<StatsMenuPrologue>();
        foreach (string f in "bestTimeText bestDeathsText coinsCollectedText socksCollected chapterTotalTimeText chapterTotalDeathsText darkWorldBestTimeText darkWorldBestDeathsText darkWorldTotalTimeText darkWorldTotalDeathsText totalTimeText totalDeathsText".Split(' '))
            Set(p, f, Text(f, prologue.transform));
        foreach (string f in "sock1 sock2 sock3 challenge1 challenge2 challenge3".Split(' ')) Set(p, f, Add<Image>(f, prologue.transform));
        foreach (string f in "sockNotCollected sock1Sprite sock2Sprite sock3Sprite challengeNotCompleted challengeCompleted".Split(' ')) Set(p, f, Pic(f));
        var stats = At("Stats", MainMenu.transform, 0, -4).AddComponent<Button>();
        // The main menu closes before the stats menu opens.
        stats.onClick.AddListener(() => { MainMenu.CloseMenu(); StatsMenu.OpenMenu(); });
        StatsMenu.OnCancelPress.AddListener(() => { StatsMenu.CloseMenu(); MenuHandler.Instance.OpenMainMenu(); });

        // Leaderboards: the chapter select's button (UIAction2) opens them for the selected chapter and mode.
        LeaderboardsMenu = Add<Menu>("Leaderboards Menu", handler);
        LeaderboardsMenu.gameObject.SetActive(false);
        var boards = LeaderboardsMenu.gameObject.AddComponent<LeaderboardsHandler>();
        Transform l = LeaderboardsMenu.transform;
        // Ten rows each; name and time lists share the rank index.
        boards.nameTexts = Many(10, i => Text("Name " + (i + 1), l));
        boards.timeTexts = Many(10, i => Text("Time " + (i + 1), l));
        boards.playerRankText = Text("Player Rank", l);
        boards.playerTimeText = Text("Player Time", l);
        boards.playerDeathsText = Text("Player Deaths", l);
        // The board type row: submit toggles its text global / friends, left and right change it, and the board shown follows it.
        var type = At("Type", l, 0, 2).AddComponent<MenuLeaderboardsSelect>();
        // Flipping 1 - index fits only the two entries of selectionList.
        type.gameObject.AddComponent<Button>().onClick.AddListener(() => type.SetCurrentSelectionIndex(1 - type.GetCurrentSelectionIndex()));
        Set(type, "selectionText", Text("Selection", type.transform));
        Set(type, "selectionList", new[] { "Global", "Friends" }.ToList());
        // Each open selects the row and resets it to index 0, Global. BoardFollows runs on the
        // handler's object, so it stops when that object is deactivated.
        LeaderboardsMenu.OnOpen.AddListener(() => { UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(type.gameObject); type.OnSelect(null); type.SetCurrentSelectionIndex(0); boards.StartCoroutine(BoardFollows(type, boards)); });
        // Back to the chapter select after this frame, so that its button does not take the same UIAction2 press again.
        LeaderboardsMenu.OnCancelPress.AddListener(() => { LeaderboardsMenu.CloseMenu(); MenuHandler.Instance.StartCoroutine(AfterFrame(MenuHandler.Instance.OpenChapterSelectMenu)); });
        var button = Add<LeaderboardsMenuButton>("Leaderboards Button", ChapterSelectMenu.transform, typeof(Image));
        Set(button, "leaderboardsHandler", boards);
        button.OpenLeaderboards = new UnityEngine.Events.UnityEvent();
        button.OpenLeaderboards.AddListener(() => { ChapterSelectMenu.CloseMenu(); LeaderboardsMenu.OpenMenu(); });
        // The database handler gets the same leaderboards handler.
        r.Find("DatabaseHandler").GetComponent<DatabaseHandler>().leaderboardsHandler = boards;
    }

    // While the leaderboards are open, the board type follows the row's text (both global as the chapter select opens them).
    static System.Collections.IEnumerator BoardFollows(MenuLeaderboardsSelect type, LeaderboardsHandler boards)
    {
        // shown starts at 0 to match the reset on open. Each change of index toggles the board
        // once, so 0 to 1 gives one toggle.
        for (int shown = 0; ;)
        {
            if (type.GetCurrentSelectionIndex() != shown) { shown = 1 - shown; boards.ToggleSteamLeaderboardType(); }
            yield return null;
        }
    }

    /// <summary>
    /// Runs the action after the current frame has ended.
    /// </summary>
    static System.Collections.IEnumerator AfterFrame(System.Action then)
    {
        yield return new WaitForEndOfFrame();
        then();
    }
}
