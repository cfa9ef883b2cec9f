/*
 * Drives the menus through save slots, chapter select and chapter start with scripted pad and key
 * input on the shared Host engine, then checks save data, game mode, game state and what the menus
 * show. Press, Move and ToMainMenu each send input and then run the engine, so the menus can react
 * before the next assertion. Several tests call Host.Engine.Reset and GameScene.Build partway
 * through to restart the game, then check that names, checkpoints and unlocks come back from
 * storage. Output swaps the console writer to capture what a menu action logs.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests in the xUnit Host collection do not run in parallel with each other, and that matters here
/// because every test drives the one static Host engine and the game singletons.
/// </summary>
[Collection("Host")]
public class SavegameTests
{
    /// <summary>
    /// This is expression-bodied, so each read fetches the current singleton. After
    /// Host.Engine.Reset and GameScene.Build it points at the rebuilt object, not a stale one.
    /// </summary>
    static GameManager GM => GameManager.Instance;
    /// <summary>
    /// This reads the save of whichever slot is current at the moment of access, so moving to
    /// another slot changes what Save returns.
    /// </summary>
    static SaveData Save => PlayerDataHandler.Instance.GetCurrentSaveFile();

    /// <summary>
    /// Sends one press of the named action, then runs the engine for the given time, half a second
    /// by default, so the menu can respond.
    /// </summary>
    static void Press(string action, float seconds = 0.5f)
    {
        Host.Pad.Press(action);
        Host.Engine.Run(seconds);
    }

    /// <summary>
    /// Holds the axis at the value for one sixtieth of a second, a single short nudge, then runs
    /// half a second. The tests rely on each call moving the selection once.
    /// </summary>
    static void Move(string axis, float value)
    {
        Host.Pad.Hold(axis, value, 1f / 60);
        Host.Engine.Run(0.5f);
    }

    // From the start menu to the main menu, as a player does.
    static void ToMainMenu()
    {
        // One second lets the start menu come up before the submit that leaves it.
        Host.Engine.Run(1f);
        Press("UISubmit");
        Assert.True(GameScene.MainMenu.gameObject.activeSelf);
    }

    /// <summary>
    /// Finds the named child under the component and returns its TMP text. A missing child makes
    /// Find return null, and the call then throws instead of returning.
    /// </summary>
    static string Text(Component under, string name) => under.transform.Find(name).GetComponent<TMP_Text>().text;

    [Fact]
    public void ChoosesASlotTypesTheNameAndLoadsItBack()
    {
        StartTests.Build();
        Levels.Chapter(0);
        ToMainMenu();
        // From the main menu this step and the submit after it open the save slots.
        Move("UIVertical", 1f);
        Press("UISubmit");
        Assert.True(GameScene.SaveSlotsMenu.gameObject.activeSelf);
        // The first slot is empty, so its name reads New Game.
        Assert.Equal("New Game", Text(GameScene.SaveSlotsMenu, "saveFileName"));
        // One step moves focus to the second slot, index 1, and that slot becomes the current save
        // slot.
        Move("UIVertical", -1f);
        Assert.Equal(1, PlayerDataHandler.Instance.GetCurrentSaveSlot());
        // Dark world is set first so the assertion below can show that starting an empty slot puts
        // the game back into story mode.
        GM.SetGameMode(GameManager.GameMode.DARKWORLD);
        Press("UISubmit", 0.2f); // an empty slot starts the story
        Assert.Equal((GameManager.GameMode.STORY, GameManager.GameState.LOADING), (GM.gameMode, GM.gameState));
        Assert.False(GameScene.SaveSlotsMenu.gameObject.activeSelf || GameScene.ChapterSelectMenu.gameObject.activeSelf);

        UIHandler.Instance.OpenPlayerNameInput(); // where the intro asks for the name
        Host.Engine.Step();
        Host.Keys.Press(KeyCode.S);
        Press("UISubmit"); // a name needs two letters
        // With only S typed, the name is refused and the slot keeps its default, Player.
        Assert.Equal("Player", Save.playerName);
        // Each key gets its own engine step. Added after the S already in the field, the name
        // becomes sox.
        foreach (KeyCode k in new[] { KeyCode.O, KeyCode.X }) { Host.Keys.Press(k); Host.Engine.Step(); }
        Press("UISubmit");
        // The story load must reach the GAME state within ten seconds.
        Assert.True(Levels.RunUntil(() => GM.IsGameState(GameManager.GameState.GAME), 10f));
        Assert.Equal(0, GM.GetCurrentChapterIndex());

        // Rebuilding the scene reloads save data, so the names below must come from what was
        // stored, not from memory.
        Host.Engine.Reset();
        GameScene.Build();
        Host.Engine.Run(1f);
        Assert.Equal("sox", PlayerDataHandler.Instance.saveSlots[1].playerName);
        // Slot 0 was never used, so it keeps the default name.
        Assert.Equal("Player", PlayerDataHandler.Instance.saveSlots[0].playerName);
    }

    static string Output(Action run)
    {
        // The old writer is kept so the finally block can restore it even when run throws.
        // Otherwise later tests would keep writing into this StringWriter.
        TextWriter was = Console.Out;
        var w = new StringWriter();
        Console.SetOut(w);
        try { run(); } finally { Console.SetOut(was); }
        return w.ToString();
    }

    [Fact]
    public void ResetsTheHeldSlotOrAllSlots()
    {
        StartTests.Build();
        ToMainMenu();
        // Every slot is marked started under one name, so the reset below can be told apart slot
        // by slot.
        PlayerDataHandler.Instance.saveSlots.ForEach(s => { s.newGame = false; s.playerName = "kid"; });
        SaveData done = PlayerDataHandler.Instance.saveSlots[1]; // every chapter, dark chapter, the prologue and every sock
        // The chained assignment sets all three flags to true on every chapter and dark chapter,
        // and bestTime gets a value as well.
        foreach (ChapterData c in done.chapterDatas.Concat(done.darkChapterDatas)) { c.bestTime = 60f; c.allCoinsCollected = c.finishedUnderChallengeTime = c.finishedWithoutDying = true; }
        for (int i = 0; i < done.acquiredSkins.Count; i++) done.acquiredSkins[i] = true;
        Move("UIVertical", 1f);
        Press("UISubmit");
        Move("UIVertical", -1f);
        Assert.Equal("kid", Text(GameScene.SaveSlotsMenu, "saveFileName"));
        Assert.Equal("99 %", Text(GameScene.SaveSlotsMenu, "totalPercentage")); // the first commit's most: the prologue adds nothing
        // Holding UIAction for 1.2 s within a 1.5 s run resets the slot under focus, which the
        // Move above left at index 1.
        Host.Pad.Hold("UIAction", 1f, 1.2f);
        Host.Engine.Run(1.5f);
        Assert.Equal("New Game", Text(GameScene.SaveSlotsMenu, "saveFileName"));
        // Only slot 1 turned back into a new game; slots 0 and 2 keep their data.
        Assert.True(PlayerDataHandler.Instance.saveSlots[1].newGame);
        Assert.False(PlayerDataHandler.Instance.saveSlots[0].newGame || PlayerDataHandler.Instance.saveSlots[2].newGame);

        // Dark world is set first so the check after ResetAllData can show that the reset also
        // returns the mode to story.
        GM.SetGameMode(GameManager.GameMode.DARKWORLD);
        PlayerDataHandler.Instance.ResetAllData();
        Assert.All(PlayerDataHandler.Instance.saveSlots, s => Assert.Equal("Player", s.playerName));
        Assert.Equal(GameManager.GameMode.STORY, GM.gameMode);
    }

    [Fact]
    public void AStartedSlotOpensChapterSelectThatShowsStatsAndLocksAndStartsTheChosenChapter()
    {
        StartTests.Build();
        Levels.Chapter(1);
        // The list is taken from the current slot, and the setup below writes into it before any
        // menu reads it.
        var chapters = Save.chapterDatas;
        Save.newGame = false;
        chapters[0].chapterUnlocked = chapters[1].chapterUnlocked = true;
        chapters[0].bestTime = 75f;
        chapters[0].totalDeaths = 4;
        chapters[0].coinsCollectedPercentage = 50;
        ToMainMenu();
        Move("UIVertical", 1f);
        Press("UISubmit");
        // With chapters 0 and 1 unlocked, the slot shows Chapter 2 as its furthest unlocked
        // chapter.
        Assert.Equal("Chapter 2", Text(GameScene.SaveSlotsMenu, "unlockedChapter"));
        Press("UISubmit"); // the first slot, started
        Assert.True(GameScene.ChapterSelectMenu.gameObject.activeSelf);
        Transform one = GameScene.ChapterSelectMenu.transform.Find("Chapters/Chapter 1"), stats = one.Find("Stats");
        Assert.True(stats.gameObject.activeSelf);
        // 75 s shows as 01:15 (one minute and fifteen seconds), 50 shows as 50 %, and 4 deaths
        // shows as 4.
        Assert.Equal(new[] { "01:15", "50 %", "4" }, new[] { Text(stats, "bestTimeText"), Text(stats, "coinsCollectedText"), Text(stats, "deathCountText") });

        // Two steps right move the selection from chapter index 0 to 2, which is Chapter 3. That
        // chapter was never unlocked, so it shows no stats.
        Move("UIHorizontal", 1f);
        Move("UIHorizontal", 1f);
        Assert.Equal(2, GM.GetSelectedChapter());
        Assert.False(GameScene.ChapterSelectMenu.transform.Find("Chapters/Chapter 3/Stats").gameObject.activeSelf);
        Press("UISubmit"); // locked: nothing opens
        Assert.True(GameScene.ChapterSelectMenu.gameObject.activeSelf);

        // One step left selects index 1, Chapter 2, which is unlocked.
        Move("UIHorizontal", -1f);
        // The console is captured during the submit, so the log can show the chapter start menu
        // setting its title to CHAPTER 2.
        string log = Output(() => Press("UISubmit"));
        Assert.True(GameScene.ChapterStartMenu.gameObject.activeSelf);
        Assert.Contains("set new text call: Menu/Chapters/CHAPTER 2", log);
        // No continue was saved for this chapter, so the Continue button stays hidden.
        Assert.False(GameScene.ChapterStartMenu.transform.Find("Continue").gameObject.activeSelf);
        Press("UISubmit");
        Assert.True(Levels.RunUntil(() => GM.IsGameState(GameManager.GameState.GAME), 10f));
        Assert.Equal(1, GM.GetCurrentChapterIndex());
        Assert.Equal(GameManager.GameMode.STORY, GM.gameMode);
    }

    [Fact]
    public void StartsAChapterAtItsStartWithTheCameraOnThePlayerAndTheTimerRunning()
    {
        StartTests.Build();
        Levels.Chapter(0);
        // The first spawn position is moved to x = 2 before the chapter starts, so the asserts
        // below can tell that the player was placed at it.
        GameScene.SpawnPositions[0].transform.position = new Vector3(2f, 0f, 0f);
        Host.Engine.Run(1f);
        Levels.StartChapter(0);
        Player p = GameScene.Player;
        Assert.Equal(2f, p.transform.position.x, 2);
        Assert.Contains(GameScene.Camera.CameraTargets, t => t.TargetTransform == p.transform);
        Assert.Equal(2f, GameScene.Camera.transform.position.x, 1);
        Assert.True(UIHandler.Instance.GameUI.activeSelf);
        Host.Engine.Run(1f);
        // After one second of running, the chapter timer must read about one second, between 0.9
        // and 1.1, and its text must have left the zero display.
        Assert.InRange(PlayerStatsHandler.Instance.GetCurrentChapterTime(), 0.9f, 1.1f);
        Assert.NotEqual("00:00.000", PlayerStatsHandler.Instance.LevelTimerText.text);
        // Half a second of right input must carry the player past x = 3 while y stays at 0.
        Host.Pad.Hold("Move Horizontal", 1f, 0.5f);
        Host.Engine.Run(0.5f);
        Assert.True(p.transform.position.x > 3f);
        Assert.Equal(0f, p.transform.position.y, 1);
    }

    [Fact]
    public void ContinuesASavedChapterAtItsCheckpointWithItsTimeDeathsAndCoins()
    {
        // A fresh temporary directory is set as GAME_DATA_PATH before the reset. This keeps the
        // save apart from other tests and lets the second start read it back from disk.
        string dir = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        Host.Engine.Reset();
        GameScene.Build();
        // The callback adds a checkpoint at x = 6 in the chapter room. It is not a level start,
        // has level index 1, and carries a 1 by 2 trigger SaveSpawn.
        Levels.Chapter(0, room =>
        {
            var cp = GameScene.Add<Checkpoint>("Checkpoint 1", room);
            cp.isLevelStart = false;
            Host.Scene.Set(cp, "levelIndex", 1);
            var spawn = GameScene.Add<BoxCollider2D>("SaveSpawn", cp.transform, typeof(SaveSpawn));
            spawn.isTrigger = true;
            spawn.size = new Vector2(1f, 2f);
            cp.transform.localPosition = new Vector3(6f, 0f, 0f);
            cp.spawnPos = spawn.transform;
        });
        Host.Engine.Run(1f);
        // The slot and chapter 0 are marked started and unlocked so the chapter can be continued
        // from the menus after the restart.
        Save.newGame = false;
        Save.chapterDatas[0].chapterUnlocked = true;
        Levels.StartChapter(0);
        // One death and two coins are recorded before the checkpoint, so the save must hold 1 and
        // 2.
        PlayerStatsHandler.Instance.AddKillCount();
        PlayerStatsHandler.Instance.SetCoins(2); // two coins picked up on the way
        // Holding right for 1.5 s carries the player through the trigger at x = 6, and the asserts
        // show it wrote the continue data.
        Host.Pad.Hold("Move Horizontal", 1f, 1.5f);
        Host.Engine.Run(2f);
        ChapterData saved = Save.chapterDatas[0];
        Assert.True(saved.hasContinue);
        Assert.Equal(6f, saved.savePosition.x, 1);
        Assert.Equal((1, 2), (saved.savedDeaths, saved.savedCoins));
        // The saved time must be between 0.5 and 2 s, which covers the running done before the
        // checkpoint.
        Assert.InRange(saved.savedTime, 0.5f, 2f);

        Host.Engine.Reset(); // the next start loads it from disk
        GameScene.Build();
        Levels.Chapter(0);
        ToMainMenu();
        // With no moves, two submits from the main menu bring up the chapter start menu, where
        // Continue must now show.
        Press("UISubmit");
        Press("UISubmit");
        Assert.True(GameScene.ChapterStartMenu.transform.Find("Continue").gameObject.activeSelf);
        Press("UISubmit");
        Assert.True(Levels.RunUntil(() => GM.IsGameState(GameManager.GameState.GAME), 10f));
        Assert.Equal(6f, GameScene.Player.transform.position.x, 1);
        // The timer continues from the saved time, so it cannot be lower, and deaths and coins
        // come back as 1 and 2.
        Assert.True(PlayerStatsHandler.Instance.GetCurrentChapterTime() >= saved.savedTime);
        Assert.Equal((1, 2), (PlayerStatsHandler.Instance.GetCurrentChapterDeathCount(), PlayerStatsHandler.Instance.GetCoinsCollected()));
    }

    [Fact]
    public void ContinueWithoutASavePositionStartsTheChapterAfresh()
    {
        StartTests.Build();
        Levels.Chapter(0);
        Host.Engine.Run(1f);
        // The saved position is Vector3.zero. The checks below show that continuing from it starts
        // over: hasContinue is cleared and the timer is near zero, not at the saved 30 s.
        Save.chapterDatas[0].SaveChapterStats(Vector3.zero, 30f, 1, 2, 2, 0);
        GM.SetSelectedChapter(0);
        GM.ContinueSelectedChapter();
        Assert.True(Levels.RunUntil(() => GM.IsGameState(GameManager.GameState.GAME), 10f));
        Assert.False(Save.chapterDatas[0].hasContinue);
        Assert.True(PlayerStatsHandler.Instance.GetCurrentChapterTime() < 5f);
    }

    [Fact]
    public void ShowsTheVersionAndOpensTheStorePage()
    {
        StartTests.Build();
        ToMainMenu();
        Assert.Equal("Ver. " + Application.version, Text(GameScene.MainMenu, "Version"));
        // One step right selects the store button. The captured output must show an
        // Application.OpenURL line with the store page address.
        Move("UIHorizontal", 1f);
        string log = Output(() => Press("UISubmit"));
        Assert.Contains("Application.OpenURL: https://store.steampowered.com/app/1222340/Sockventure/", log);
    }

    [Fact]
    public void FinishingAChapterUnlocksTheNextThatStartNextChapterStarts()
    {
        StartTests.Build();
        Levels.Chapter(0);
        Levels.Chapter(1);
        Host.Engine.Run(1f);
        Levels.StartChapter(0);
        Assert.False(Save.chapterDatas[1].chapterUnlocked);
        PlayerStatsHandler.Instance.SetNewChapterStats(0); // as the chapter's end does
        Assert.True(Save.chapterDatas[1].chapterUnlocked);
        // This must load chapter index 1, which the call above just unlocked.
        GM.StartNextChapter();
        Assert.True(Levels.RunUntil(() => GM.IsGameState(GameManager.GameState.GAME), 10f));
        Assert.Equal(1, GM.GetCurrentChapterIndex());

        GM.SetSelectedChapter(3); // the last playable chapter unlocks none
        PlayerStatsHandler.Instance.SetNewChapterStats(3);
        // Index 4 stays locked after the end of chapter 3.
        Assert.False(Save.chapterDatas[4].chapterUnlocked);
    }
}
