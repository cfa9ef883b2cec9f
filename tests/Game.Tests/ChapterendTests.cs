/*
 * Drives the chapter end through the test host: each test rebuilds the game with StartTests.Build,
 * lays out a chapter with Levels.Chapter, advances simulated time with Host.Engine.Run and feeds
 * input through Host.Pad, then reads the chapter stats screen, the save data and Steam achievement
 * state. DoorLevel and PlayToDoor build an end door and walk the player into it, while EndChapter
 * skips the walk by setting the chapter time and opening the chapter end directly. The state lives
 * in shared singletons such as PlayerDataHandler, GameManager and PlayerStatsHandler, so every
 * test starts with a rebuild. The class sits in the Host collection, which in xUnit keeps it from
 * running in parallel with the other classes of that collection.
 */
using System;
using System.IO;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using Xunit;

[Collection("Host")]
public class ChapterendTests
{
    /// <summary>
    /// Evaluated on every access, so after a rebuild or a save-slot switch it returns whatever
    /// GetCurrentSaveFile returns at that moment rather than a cached object.
    /// </summary>
    static SaveData Save => PlayerDataHandler.Instance.GetCurrentSaveFile();

    // Chapter chapterIndex with its end door at x = 2: the door's cinematic target sends OpenDoor to it.
    static void DoorLevel(int chapterIndex)
    {
        Levels.Chapter(chapterIndex, room =>
        {
            // The door sits 2 units right of the room's origin, so a player holding right reaches
            // it within the walk in PlayToDoor.
            var box = GameScene.Add<BoxCollider2D>("Door", room);
            // A trigger collider reports the player's entry without blocking the player's
            // movement.
            box.isTrigger = true;
            box.transform.localPosition = new Vector3(2f, 0f, 0f);
            var door = box.gameObject.AddComponent<DoorChapterEnd>();
            door.chapterIndex = chapterIndex;
            door.doorCollider = GameScene.Make("Door Collider", box.transform);
            door.doorAnimation = GameScene.Add<Spine.Unity.SkeletonAnimation>("Skeleton", box.transform, typeof(MeshRenderer));
            door.openDoorAnimationAsset = ScriptableObject.CreateInstance<Spine.Unity.AnimationReferenceAsset>();
            door.playerState = Player.PlayerState.IDLE;
            // Easing in for 0.5 s and holding for 0.5 s keeps the door cinematic well inside the 8
            // s that PlayToDoor waits for the stats screen.
            door.cinematicTargets = new[] { new CinematicTarget { TargetTransform = box.transform, EaseInDuration = 0.5f, HoldDuration = 0.5f, SendMessageName = "OpenDoor" } };
        });
    }

    // Plays chapter chapterIndex from the running scene and walks right into its end door until the chapter stats show.
    static bool PlayToDoor(int chapterIndex)
    {
        DoorLevel(chapterIndex);
        // One second of engine time passes before the chapter is started, and two more pass after
        // it before any input is given.
        Host.Engine.Run(1f);
        Levels.StartChapter(chapterIndex);
        Host.Engine.Run(2f);
        // Right is held for only one second; the rest of the approach and the door's cinematic
        // have to finish inside RunUntil.
        Host.Pad.Hold("Move Horizontal", 1f, 1f);
        // Returns false if the stats screen is not active within 8 s, and every caller asserts on
        // this result.
        return Levels.RunUntil(() => GameScene.ChapterStatsScreen.isActiveAndEnabled, 8f);
    }

    /// <summary>
    /// Transform.Find returns null for a missing child, so a renamed label makes the test fail with
    /// a NullReferenceException rather than with a false assertion.
    /// </summary>
    static string Text(string name) => GameScene.ChapterStatsScreen.transform.Find(name).GetComponent<TMPro.TextMeshProUGUI>().text;

    [Fact]
    public void DoorEndsTheChapterShowsItsStatsKeepsThemAndUnlocksTheNext()
    {
        StartTests.Build();
        Assert.True(PlayToDoor(0));
        // Once the stats screen is open, the game is expected to be in INGAMEMENU rather than
        // GAME.
        Assert.Equal(GameManager.GameState.INGAMEMENU, GameManager.Instance.gameState);
        float time = Save.chapterDatas[0].bestTime;
        // A best time above zero shows that the run's time was written to chapter 0's save.
        Assert.True(time > 0);
        Assert.Equal(PlayerStatsHandler.Instance.FormatTimer(time), Text("timeText"));
        Assert.Equal("0", Text("deathsText"));
        Assert.Equal("0 / 0", Text("collectablesText"));
        Assert.True(GameScene.ChapterStatsScreen.transform.Find("timeCrown").gameObject.activeSelf);
        Assert.All(GameScene.ChapterStatsScreen.starAnimations, s => Assert.Equal("Star_Rotate", s.AnimationState.GetCurrent(0).Animation.Name));
        Assert.True(Save.chapterDatas[0].finishedUnderChallengeTime && Save.chapterDatas[0].finishedWithoutDying && Save.chapterDatas[0].allCoinsCollected);
        Assert.True(Save.chapterDatas[1].chapterUnlocked);
        // Reads the achievement's unlocked state by its id.
        Assert.True(new Steamworks.Data.Achievement("ACH_COMPLETE_CHAPTER1").State);

        // The next chapter's room is laid out before Submit, so the Next Chapter button has a
        // level to load when it is pressed.
        DoorLevel(1);
        Host.Pad.Press("UISubmit");
        Assert.True(Levels.RunUntil(() => GameManager.Instance.IsGameState(GameManager.GameState.GAME), 10f));
        Assert.Equal(1, GameManager.Instance.GetCurrentChapterIndex());
        Assert.False(GameScene.ChapterStatsScreen.isActiveAndEnabled);
    }

    // From the start menu to the main menu's row `rows` below Start, and submit it.
    static void OpenFromMainMenu(int rows)
    {
        Host.Engine.Run(1f);
        // This first Submit leaves the start menu; the selection then begins at Start.
        Host.Pad.Press("UISubmit");
        Host.Engine.Run(1f);
        // Each Move is one step down, so rows = 3 lands on the third row below Start.
        for (int i = 0; i < rows; i++) Move("UIVertical", -1f);
        Host.Pad.Press("UISubmit");
        Host.Engine.Run(0.5f);
    }

    static void Move(string axis, float value)
    {
        // The axis is held for 0.1 s inside a 0.2 s run, so it is released before the next call
        // and each call counts as a single step.
        Host.Pad.Hold(axis, value, 0.1f);
        Host.Engine.Run(0.2f);
    }

    /// <summary>
    /// Transform.Find accepts a slash-separated path, so the test can name a label inside a nested
    /// panel, such as "Chapter Stats 1/Time".
    /// </summary>
    static string Shown(Component screen, string path) => screen.transform.Find(path).GetComponent<TMPro.TextMeshProUGUI>().text;

    [Fact]
    public void StatsScreensShowTheSavedChapterAfterARestart()
    {
        StartTests.Build();
        Assert.True(PlayToDoor(0));
        // Both values are read before the reset, because they are compared later against what the
        // rebuilt menus show.
        float best = Save.chapterDatas[0].bestTime, total = Save.totalTime;
        // The engine reset, the cleared pad and the fresh GameScene.Build make the restart; the
        // asserts then expect the chapter's stats to come back from the save.
        Host.Engine.Reset();
        Host.Pad.Clear();
        GameScene.Build();
        // The third row below Start opens the stats menu, as the next assert checks.
        OpenFromMainMenu(3);
        Assert.True(GameScene.StatsMenu.isActiveAndEnabled);
        var t = TimeSpan.FromSeconds(best);
        // Worked example: a best time of 65.43 s gives Minutes 1, Seconds 5 and Milliseconds 430,
        // and 430 / 10 = 43, so the label is expected to read "1:05.43".
        Assert.Equal($"{t.Minutes}:{t.Seconds:00}.{t.Milliseconds / 10:00}", Shown(GameScene.StatsMenu, "Chapter Stats 1/Time"));
        Assert.Equal("0", Shown(GameScene.StatsMenu, "Chapter Stats 1/Deaths"));
        Assert.Equal("0 %", Shown(GameScene.StatsMenu, "Chapter Stats 1/Coins"));
        Assert.True(GameScene.StatsMenu.transform.Find("Chapter Stats 1/High Score").gameObject.activeSelf);
        // Chapter 2 was never played, so its time shows "-".
        Assert.Equal("-", Shown(GameScene.StatsMenu, "Chapter Stats 2/Time"));
        Assert.True(total > 0);
        // FormatTotalTimer of the saved total is expected to match GetTotalTime for slot 0.
        Assert.Equal(PlayerStatsHandler.Instance.FormatTotalTimer(total), PlayerStatsHandler.Instance.GetTotalTime(0));

        // Opened again after a run that died without a new best.
        Host.Pad.Press("UICancel");
        Host.Engine.Run(0.5f);
        (Save.chapterDatas[0].totalDeaths, Save.chapterDatas[0].coinsCollectedPercentage) = (4, 50f);
        for (int i = 0; i < 3; i++) Move("UIVertical", -1f);
        Host.Pad.Press("UISubmit");
        Host.Engine.Run(0.5f);
        Assert.Equal(("4", "50 %"), (Shown(GameScene.StatsMenu, "Chapter Stats 1/Deaths"), Shown(GameScene.StatsMenu, "Chapter Stats 1/Coins")));

        // Opened again on a save slot that has not finished it.
        Host.Pad.Press("UICancel");
        Host.Engine.Run(0.5f);
        // Slot 1 has not finished chapter 0, so both fields are expected to read "-".
        PlayerDataHandler.Instance.SwitchSaveSlot(1);
        for (int i = 0; i < 3; i++) Move("UIVertical", -1f);
        Host.Pad.Press("UISubmit");
        Host.Engine.Run(0.5f);
        Assert.Equal(("-", "-"), (Shown(GameScene.StatsMenu, "Chapter Stats 1/Deaths"), Shown(GameScene.StatsMenu, "Chapter Stats 1/Coins")));
    }

    // A finished chapter's time goes up to Steam; from the menu, the chapter select's UIAction2 opens its board.
    [Fact]
    public void FinishedChapterTimeShowsOnTheSteamLeaderboardOpenedFromTheChapterSelect()
    {
        StartTests.Build();
        // The save is marked as not a new game before the chapter is played.
        Save.newGame = false;
        Assert.True(PlayToDoor(5));
        // The score is counted in milliseconds and rounded: a best time of 12.3456 s gives
        // RoundToInt(12345.6) = 12346.
        int score = Mathf.RoundToInt(Save.chapterDatas[5].bestTime * 1000);
        // One step left and Submit leave the stats screen; the assert expects the main menu to be
        // up after 3 s.
        Move("UIHorizontal", -1f);
        Host.Pad.Press("UISubmit");
        Host.Engine.Run(3f);
        Assert.True(GameScene.MainMenu.isActiveAndEnabled);
        // Submit on the main menu opens the chapter select, where UIAction2 opens the leaderboard.
        Host.Pad.Press("UISubmit");
        Host.Engine.Run(1f);
        Host.Pad.Press("UIAction2");
        Host.Engine.Run(0.5f);
        var menu = GameScene.LeaderboardsMenu;
        Assert.True(menu.isActiveAndEnabled);
        // The only entry is the local player under the Steam client's name, so row 2 shows "-" and
        // the player's rank is 1.
        Assert.Equal(Steamworks.SteamClient.Name, Shown(menu, "Name 1"));
        Assert.Equal(PlayerStatsHandler.Instance.FormatTimer(score, true), Shown(menu, "Time 1"));
        Assert.Equal("-", Shown(menu, "Name 2"));
        Assert.Equal("1", Shown(menu, "Player Rank"));
        Assert.Equal("0", Shown(menu, "Player Deaths"));
        Assert.Equal("Global", Shown(menu, "Type/Selection"));

        // Reads the handler's private selectedType field through Host.Scene.Get, so the test
        // checks the value behind the label as well as the label.
        int Board() => Host.Scene.Get<int>(menu.GetComponent<LeaderboardsHandler>(), "selectedType"); // 0 global, 1 friends
        // Submit switches the board type from Global to Friends; one step left switches it back.
        Host.Pad.Press("UISubmit");
        Host.Engine.Run(0.2f);
        Assert.Equal(("Friends", 1), (Shown(menu, "Type/Selection"), Board()));
        Move("UIHorizontal", -1f);
        Assert.Equal(("Global", 0), (Shown(menu, "Type/Selection"), Board()));
        Assert.Equal(PlayerStatsHandler.Instance.FormatTimer(score, true), Shown(menu, "Time 1"));
        // UIAction2 closes the board again and returns to the chapter select.
        Host.Pad.Press("UIAction2");
        Host.Engine.Run(0.5f);
        Assert.True(GameScene.ChapterSelectMenu.isActiveAndEnabled);
    }

    // With EPIC chosen, the chapter end's achievement and time reach the EOS stand-in, and the board is read back from it.
    [Fact]
    public void OnEpicTheChapterEndReachesEos()
    {
        var output = new StringWriter();
        TextWriter was = Console.Out;
        // Console output is captured because the Epic path is checked only through its log lines.
        Console.SetOut(output);
        try
        {
            StartTests.Build();
            // The platform is switched to EPIC after the build and before the chapter is played.
            GamePlatformHandler.Instance.gamePlatform = GamePlatformHandler.GamePlatform.EPIC;
            Host.Eos.Leaderboard("LeaderboardsChapter6", "Chapter6");
            Assert.True(PlayToDoor(5));
            var boards = GameScene.LeaderboardsMenu.GetComponent<LeaderboardsHandler>();
            boards.SetLeaderboardsName("LeaderboardsChapter6");
            boards.GetLeaderboard(0, 0);
            Host.Engine.Run(0.5f);
        }
        finally { Console.SetOut(was); }
        string log = output.ToString();
        // The cast truncates the value: a best time of 12.9 s is expected in the log as 12.
        int seconds = (int)Save.chapterDatas[5].bestTime;
        Assert.Contains("EOS User Product ID:", log); // the default device id sign-in
        Assert.Contains("trigger achievement: ACH_COMPLETE_CHAPTER6", log);
        // Splitting on a phrase that occurs n times gives n + 1 pieces, so this asserts exactly
        // two successful unlocks.
        Assert.Equal(2, log.Split("Unlocking achievement completed as Success").Length - 1);
        Assert.Contains("Adding new time to Leaderboard Chapter6 : " + seconds, log);
        Assert.Contains("Adding stat: Success", log);
        Assert.Contains("rank: 1 / score: " + seconds, log);
    }

    // The chapter end of the running scene with the given time, as a door opens it.
    static void EndChapter(float time)
    {
        // Setting the time and opening the chapter end directly replaces the walk to a door; one
        // Step then lets the screen update.
        PlayerStatsHandler.Instance.SetCurrentChapterTime(time);
        MenuController.Instance.OpenChapterEnd();
        Host.Engine.Step();
    }

    /// <summary>
    /// Reads the animation playing on track 0 of star i.
    /// </summary>
    static string Star(int i) => GameScene.ChapterStatsScreen.starAnimations[i].AnimationState.GetCurrent(0).Animation.Name;
    static bool Crown => GameScene.ChapterStatsScreen.transform.Find("timeCrown").gameObject.activeSelf;

    // Over the challenge time with a death: a record without those stars; again slower without dying: no record, the kept best,
    // the coins star already done; the last playable chapter unlocks nothing and leaves only Back To Menu.
    [Fact]
    public void ChapterEndKeepsBestsMarksOnlyNewRecordsAndStarsAndStopsAtTheLastPlayableChapter()
    {
        StartTests.Build();
        Host.Engine.Run(1f);
        // playableChaptersCount - 1 is the index of the last chapter that can be played.
        int last = GameManager.Instance.playableChaptersCount - 1;
        GameManager.Instance.SetSelectedChapter(last);
        // One recorded death before the end clears the no-death star for this run.
        PlayerStatsHandler.Instance.AddKillCount();
        EndChapter(700f);
        Assert.True(Crown);
        Assert.Equal(new[] { "Star_Idl_NotCompleted", "Star_Idl_NotCompleted", "Star_Rotate" }, new[] { Star(0), Star(1), Star(2) });
        Assert.Equal("1", Text("deathsText"));
        ChapterData data = Save.chapterDatas[last];
        // The six values are bestTime, bestDeaths, totalDeaths and the three star flags.
        Assert.Equal((700f, 1, 1, false, false, true), (data.bestTime, data.bestDeaths, data.totalDeaths, data.finishedUnderChallengeTime, data.finishedWithoutDying, data.allCoinsCollected));
        // The entry after the last playable chapter exists in the save but stays locked.
        Assert.False(Save.chapterDatas[last + 1].chapterUnlocked);
        // Next Chapter is disabled, so the selection falls on Back To Menu.
        Assert.False(GameScene.ChapterStatsScreen.transform.Find("Next Chapter").GetComponent<UnityEngine.UI.Button>().interactable);
        Assert.Equal("Back To Menu", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name);

        // The stats screen is hidden first, so the second EndChapter opens it fresh.
        UIHandler.Instance.HideChapterStats();
        I2.Loc.LocalizationManager.CurrentLanguage = "French"; // the title is then a localized text, not the English picture
        EndChapter(800f);
        // The index is 0-based, so the title shows last + 1.
        Assert.Equal("Chapitre " + (last + 1), Text("Chapter Title Loc"));
        I2.Loc.LocalizationManager.CurrentLanguage = "English";
        // At 800 s the run is slower than the kept 700 s, so no crown is shown.
        Assert.False(Crown);
        // The no-death star rotates because this run is its first success; the coins star shows
        // the already-completed idle animation; the challenge star stays not completed.
        Assert.Equal(new[] { "Star_Idl_NotCompleted", "Star_Rotate", "Star_Idl_Completed" }, new[] { Star(0), Star(1), Star(2) });
        // The best time stays 700 while the no-death flag turns true.
        Assert.Equal((700f, 1, true), (data.bestTime, data.bestDeaths, data.finishedWithoutDying));
    }

    // A dark chapter: its own challenge time, no coins, its own achievement and save, and no chapter unlocked.
    [Fact]
    public void DarkChapterEndUsesTheDarkChallengeAndSave()
    {
        StartTests.Build();
        Host.Engine.Run(1f);
        // The dark chapter gets its own 10 s challenge, so ending at 20 s misses it.
        GameManager.Instance.chapterInfo.darkChapterInfos[0].challengeTime = 10f;
        GameManager.Instance.SetGameMode(GameManager.GameMode.DARKWORLD);
        GameManager.Instance.SetSelectedChapter(0);
        EndChapter(20f);
        Assert.Equal("Star_Idl_NotCompleted", Star(0));
        // The coins panel is hidden for a dark chapter.
        Assert.False(GameScene.ChapterStatsScreen.transform.Find("coins").gameObject.activeSelf);
        Assert.True(new Steamworks.Data.Achievement("ACH_COMPLETE_DARKCHAPTER1").State);
        Assert.Equal((20f, false, true), (Save.darkChapterDatas[0].bestTime, Save.darkChapterDatas[0].finishedUnderChallengeTime, Save.darkChapterDatas[0].finishedWithoutDying));
        // A dark chapter end writes to darkChapterDatas only, leaving the normal chapter's best
        // time at 0.
        Assert.Equal(0f, Save.chapterDatas[0].bestTime);
        Assert.False(Save.darkChapterDatas[1].chapterUnlocked || Save.chapterDatas[1].chapterUnlocked);
    }

    // Deaths over all save slots reaching 200 trigger the dying achievement on Steam.
    [Fact]
    public void TheTwoHundredthDeathTriggersItsAchievement()
    {
        StartTests.Build();
        Host.Engine.Run(1f);
        // Worked example: slot 1 starts at 198, one death in the current slot gives 199 and no
        // achievement, and the second death gives 200 and unlocks it.
        PlayerDataHandler.Instance.saveSlots[1].totalDeaths = 198;
        PlayerStatsHandler.Instance.AddKillCount();
        Assert.False(new Steamworks.Data.Achievement("ACH_FUN_DYING").State);
        PlayerStatsHandler.Instance.AddKillCount();
        Assert.True(new Steamworks.Data.Achievement("ACH_FUN_DYING").State);
    }

    // A level's end keeps the level's time in the save.
    [Fact]
    public void LevelEndKeepsTheLevelTime()
    {
        StartTests.Build();
        Levels.Chapter(0, room =>
        {
            // LevelEnd is added with the trigger collider, 3 units right of the room's origin.
            var box = GameScene.Add<BoxCollider2D>("Level End", room, typeof(LevelEnd));
            box.isTrigger = true;
            box.transform.localPosition = new Vector3(3f, 0f, 0f);
        });
        Host.Engine.Run(1f);
        Levels.StartChapter(0);
        Host.Engine.Run(1f);
        // The player walks right for 1.5 s, long enough to reach the trigger at x = 3.
        Host.Pad.Hold("Move Horizontal", 1f, 1.5f);
        Host.Engine.Run(2f);
        // A recorded time above zero for level 0 shows that the level end wrote to the save.
        Assert.True(Save.chapterDatas[0].GetLevelData(0) > 0);
    }
}
