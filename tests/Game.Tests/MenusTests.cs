/*
 * Drives the game's menus through the running host and checks what each input does to the game
 * state, the time scale, the selected button, the save data and the loaded scenes. Every test
 * builds the start scene, registers a small chapter scene through Levels, then feeds input lines
 * through Do, where each line is stepped and the engine runs for a short wait. Play,
 * ToChapterSelect and EventLevel are the shared setups. The static helpers read the current game
 * manager, save file, selection and camera afresh on each call.
 */
using System.Linq;
using BeautifyEffect;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Every test here is in the "Host" collection, so xUnit runs them one after another against the
/// one shared engine.
/// </summary>
[Collection("Host")]
public class MenusTests
{
    static GameManager GM => GameManager.Instance;
    static SaveData Save => PlayerDataHandler.Instance.GetCurrentSaveFile();
    /// <summary>
    /// The name of the selected UI object, or null when nothing is selected.
    /// </summary>
    static string Selected => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject?.name;
    static float X => GameScene.Player.transform.position.x;
    static bool Loaded(string scene) => SceneManager.GetSceneByPath(scene).isLoaded;
    static PostProcessController Post => GameScene.Camera.GetComponent<PostProcessController>();
    /// <summary>
    /// True only when the camera's Beautify profile is the dark world profile held under
    /// "darkWorldProfile" and the dark world post process volume is also enabled.
    /// </summary>
    static bool DarkProfile => GameScene.Camera.GetComponent<Beautify>().profile == Host.Scene.Get<BeautifyProfile>(Post, "darkWorldProfile")
        && Host.Scene.Get<PostProcessVolume>(Post, "darkWorldPostProcessVolume").enabled;

    // One input line as the program reads it, then a wait.
    static void Do(string line, float wait = 0.3f)
    {
        Program.Step(line);
        // The default 0.3 s wait gives the menus time to react before the next assert.
        Host.Engine.Run(wait);
    }

    /// <summary>
    /// Builds the start scene and registers the chapter, runs 1 s so the scene is ready, starts the
    /// chapter, then runs 2 s so the player stands on the floor.
    /// </summary>
    static void Play(int chapter = 0, bool dark = false)
    {
        StartTests.Build();
        Levels.Chapter(chapter, null, dark);
        Host.Engine.Run(1f);
        Levels.StartChapter(chapter, dark);
        Host.Engine.Run(2f);
    }

    [Fact]
    public void InGameMenuPausesContinuesRestartsTheLevelAndGoesBackToTheMainMenu()
    {
        Play();
        // Holds the stick fully right for 0.5 s, which should move the player more than 2 units.
        Host.Pad.Hold("Move Horizontal", 1f, 0.5f);
        Host.Engine.Run(1f);
        float x = X;
        Assert.True(x > 2f);
        Do("Menu");
        // Opening the menu freezes time at 0 and selects Continue.
        Assert.Equal((GameManager.GameState.INGAMEMENU, 0f, "Continue"), (GM.gameState, Time.timeScale, Selected));
        Assert.True(GameScene.InGameMenu.isActiveAndEnabled);
        Do("Move Horizontal 1 0.5", 0.5f); // the game's maps are off and time stands still
        Assert.Equal(x, X);

        // Cancel closes the menu and puts the time scale back to 1, so the next move carries the
        // player further right.
        Do("UICancel");
        Assert.Equal((GameManager.GameState.GAME, 1f), (GM.gameState, Time.timeScale));
        Assert.False(GameScene.InGameMenu.isActiveAndEnabled);
        Do("Move Horizontal 1 0.2");
        Assert.True(X > x);

        Do("Menu");
        // One step down from Continue reaches Restart Level.
        Do("UIVertical -1");
        Assert.Equal("Restart Level", Selected);
        Do("UISubmit", 2f);
        Assert.Equal(GameManager.GameState.GAME, GM.gameState);
        // The restart returns the player to the spawn at the origin and counts as one death in the
        // chapter.
        Assert.True(X < 0.5f);
        Assert.Equal(1, PlayerStatsHandler.Instance.GetCurrentChapterDeathCount());

        Do("Menu");
        Do("UIVertical -1");
        // Three steps down from Continue reach Main Menu.
        Do("UIVertical -1");
        Do("UIVertical -1");
        Assert.Equal("Main Menu", Selected);
        Do("UISubmit", 3f);
        Assert.Equal((GameManager.GameState.MAINMENU, 1), (GM.gameState, Save.totalDeaths)); // the session's death is saved
        Assert.True(GameScene.MainMenu.isActiveAndEnabled);
        // Leaving the chapter unloads its scene and turns off the camera and the in-game menu.
        Assert.False(Loaded("Chapter1") || GameScene.Camera.enabled || GameScene.InGameMenu.isActiveAndEnabled);
    }

    [Fact]
    public void RestartChapterSavesTheSessionAndStartsTheChapterAgain()
    {
        Play();
        for (int i = 0; i < 2; i++) Do("Suicide 1 0.7", 2f); // two deaths
        Do("Move Horizontal 1 0.5", 0.5f);
        Do("Menu");
        Do("UIVertical -1");
        Do("UIVertical -1");
        // Two steps down from Continue reach Restart Chapter.
        Assert.Equal("Restart Chapter", Selected);
        Do("UISubmit");
        Assert.True(Levels.RunUntil(() => GM.IsGameState(GameManager.GameState.GAME), 10f));
        // Both deaths go to the save's total and to chapter 0's total, while the restarted run's
        // death count starts again at 0.
        Assert.Equal((2, 2, 0), (Save.totalDeaths, Save.chapterDatas[0].totalDeaths, PlayerStatsHandler.Instance.GetCurrentChapterDeathCount()));
        Assert.True(X < 0.5f && Loaded("Chapter1") && !GameScene.InGameMenu.isActiveAndEnabled);

        // Takes the total time before 2 s of play, so the saved time must later have grown by more
        // than 1 s.
        float saved = Save.totalTime;
        Host.Engine.Run(2f);
        Host.Engine.Quit(); // the window closes, as at the end of the program's input: the session's time is saved on the way out
        // A fresh engine and scene read the save again, showing that the time was written during
        // Quit.
        Host.Engine.Reset();
        GameScene.Build();
        Host.Engine.Run(0.1f);
        Assert.True(Save.totalTime > saved + 1f);
    }

    [Fact]
    public void MenuOpensOnlyDuringPlayAndStartClosesItToTheTimeScaleItHad()
    {
        Play();
        // A time scale other than 1 shows that closing the menu restores the old value and not a
        // fixed 1.
        Time.timeScale = 0.5f;
        Do("Menu");
        Assert.Equal(0f, Time.timeScale);
        Do("UIMenu");
        Assert.Equal((GameManager.GameState.GAME, 0.5f), (GM.gameState, Time.timeScale));
        Time.timeScale = 1f;

        // Once the player is dead, or the game is in cinematic mode, the menu input does nothing.
        GameScene.Player.KillPlayer();
        Do("Menu", 0.1f);
        Assert.False(GameScene.InGameMenu.isActiveAndEnabled);
        GM.SwitchToCinematicMode();
        Do("Menu", 0.1f);
        Assert.False(GameScene.InGameMenu.isActiveAndEnabled);
        Assert.Equal(GameManager.GameState.CINEMATIC, GM.gameState);
    }

    // From the start menu to the chapter select of a started save.
    static void ToChapterSelect()
    {
        // Runs a second first so that the start menu takes input.
        Host.Engine.Run(1f);
        Save.newGame = false;
        Do("UISubmit");
        Do("UISubmit");
        Assert.True(GameScene.ChapterSelectMenu.isActiveAndEnabled);
    }

    [Fact]
    public void DarkChaptersOpenForCoinsAndStartTheDarkChapterScene()
    {
        StartTests.Build();
        // Dark chapter index 2, which registers the scene "DarkChapter3".
        Levels.Chapter(2, null, true);
        ToChapterSelect();
        Transform story = GameScene.ChapterSelectMenu.transform.Find("Chapters"), dark = GameScene.ChapterSelectMenu.transform.Find("Dark Chapters");
        // UIAction switches the chapter select to the dark world: it selects the first dark
        // button, shows the dark rows, hides the story rows and turns on the dark profile.
        Do("UIAction");
        Assert.Equal((GameManager.GameMode.DARKWORLD, "Dark Chapter 1"), (GM.gameMode, Selected));
        Assert.True(dark.gameObject.activeSelf && !story.gameObject.activeSelf && DarkProfile);
        Do("UIVertical 1"); // the story rows are hidden
        Assert.Equal("Dark Chapter 1", Selected);
        Do("UICancel"); // back to the main menu in story mode, and to the chapter select again
        Do("UISubmit");
        Assert.Equal((GameManager.GameMode.STORY, "Chapter 1"), (GM.gameMode, Selected));
        Assert.False(dark.gameObject.activeSelf || DarkProfile);
        // Switches back to the dark rows for the unlock checks below.
        Do("UIAction");

        // With 99 coins collected in chapter 0 the first dark chapter stays locked and the game
        // stays in the main menu; one more coin in chapter 1 unlocks it.
        Save.chapterDatas[0].coinsCollected = 99;
        Do("UISubmit"); // too few coins: still locked
        Assert.False(Save.darkChapterDatas[0].chapterUnlocked);
        Assert.Equal(GameManager.GameState.MAINMENU, GM.gameState);
        Save.chapterDatas[1].coinsCollected = 1;
        Do("UISubmit");
        Assert.True(Save.darkChapterDatas[0].chapterUnlocked);
        // Unlocking shows the button's stats and hides its lock.
        Assert.True(GameScene.DarkChapterButtons[0].transform.Find("Stats").gameObject.activeSelf);
        Assert.False(GameScene.DarkChapterButtons[0].transform.Find("Lock").gameObject.activeSelf);
        // After the next button is unlocked, the all-dark-chapters achievement is still not set.
        Do("UIHorizontal 1");
        Do("UISubmit");
        Assert.False(new Steamworks.Data.Achievement("ACH_UNLOCK_ALL_DARKCHAPTERS").State);
        Do("UIHorizontal 1");
        // The third dark button sets the selected chapter to index 2, and unlocking it unlocks
        // every dark chapter and sets the achievement.
        Assert.Equal(2, GM.GetSelectedChapter());
        Do("UISubmit");
        Assert.True(Save.darkChapterDatas.Take(GameScene.DarkChapters).All(d => d.chapterUnlocked));
        Assert.True(new Steamworks.Data.Achievement("ACH_UNLOCK_ALL_DARKCHAPTERS").State);

        // Submitting an unlocked dark chapter starts it, so the test waits for the GAME state.
        Do("UISubmit");
        Assert.True(Levels.RunUntil(() => GM.IsGameState(GameManager.GameState.GAME), 10f));
        Assert.Equal((GameManager.GameMode.DARKWORLD, 2), (GM.gameMode, GM.GetCurrentChapterIndex()));
        // Only the dark scene is loaded, and only the dark chapter's camera rooms are enabled.
        Assert.True(Loaded("DarkChapter3") && !Loaded("Chapter3") && DarkProfile);
        Assert.True(GameScene.DarkChapterRooms[2].enabled && !GameScene.ChapterRooms[2].enabled);

        MenuController.Instance.OpenChapterEnd(); // to its end, Back To Menu, and Start: the dark view on a dark row
        Assert.True(Levels.RunUntil(() => Selected == "Back To Menu", 5f));
        Do("UISubmit", 2f);
        Do("UISubmit");
        Assert.Equal("Dark Chapter 1", Selected);
    }

    [Fact]
    public void DarkWorldDeathsAndBestTimesAreKeptApartFromTheStory()
    {
        StartTests.Build();
        // 75 s is shown as one minute and 15 s, "01:15.000".
        Save.darkChapterDatas[1].bestTime = 75f;
        Levels.Chapter(1, null, true);
        Host.Engine.Run(1f);
        Levels.StartChapter(1, true);
        Host.Engine.Run(2f);
        Assert.Equal("01:15.000", PlayerStatsHandler.Instance.BestTimeText.text);
        Do("Menu");
        // Restart Level counts one death, and it lands only in dark chapter 1's level data; story
        // chapter 1 gets no level data.
        Do("UIVertical -1");
        Do("UISubmit", 2f);
        Assert.Equal(1, Save.darkChapterDatas[1].levelDatas.Single().deaths);
        Assert.True(Save.chapterDatas[1].levelDatas == null || Save.chapterDatas[1].levelDatas.Count == 0);

        // After a fresh engine and scene the death is still there, so it was written to the save.
        Host.Engine.Reset();
        GameScene.Build();
        Host.Engine.Run(0.5f);
        Assert.Equal(1, Save.darkChapterDatas[1].levelDatas.Single().deaths);
    }

    // In the dark world, the chapter start button continues the dark chapter's save.
    [Fact]
    public void DarkWorldChapterStartButtonContinuesTheDarkChapterSave()
    {
        StartTests.Build();
        Host.Engine.Run(1f);
        var popup = GameScene.ChapterStartMenu.GetComponent<StartChapterButton>();
        bool continued = false;
        // The flag records whether the popup raised StartOrContinue.
        popup.StartOrContinue.AddListener(() => continued = true);
        GM.SetGameMode(GameManager.GameMode.DARKWORLD);
        // In dark world mode with a continue on dark chapter 0, a button press must raise
        // StartOrContinue.
        Save.darkChapterDatas[0].hasContinue = true;
        popup.CheckButtonPress();
        Assert.True(continued);
    }

    [Fact]
    public void TheMainMenuDarkWorldButtonSwitchesModeAndRoomOnlyOnceUnlocked()
    {
        StartTests.Build();
        Host.Engine.Run(1f);
        // Leaves the start menu for the main menu.
        Do("UISubmit");
        Transform button = GameScene.MainMenu.transform.Find("Dark World"), rooms = GameScene.Root.transform.Find("MenuController");
        // While the dark world is locked its overlay shows, and UIAction leaves the mode at STORY.
        Assert.True(button.Find("Unlock Dark World").gameObject.activeSelf);
        Do("UIAction");
        Assert.Equal(GameManager.GameMode.STORY, GM.gameMode);

        Host.Scene.Set(button.GetComponent<DarkmodeMenuButton>(), "darkworldUnlocked", true);
        // The main menu is left and entered again before the overlay is checked.
        Do("UICancel");
        Do("UISubmit");
        Assert.False(button.Find("Unlock Dark World").gameObject.activeSelf);
        Do("UIAction");
        // Once unlocked, UIAction switches to the dark world, the dark profile and the dark menu
        // room; a second UIAction switches back.
        Assert.True(GM.IsGameMode(GameManager.GameMode.DARKWORLD) && DarkProfile);
        Assert.True(rooms.Find("Dark Menu Room").gameObject.activeSelf && !rooms.Find("Menu Room").gameObject.activeSelf);
        Do("UIAction");
        Assert.True(GM.IsGameMode(GameManager.GameMode.STORY) && rooms.Find("Menu Room").gameObject.activeSelf);
    }

    // The event scene: a level-start room with a floor and, at x = 3, the StartEventMap trigger aiming at a target.
    static void EventLevel()
    {
        Levels.Chapter(0); // the rooms and the spawn the event map uses
        Host.Scenes.Register("EventMap", scene =>
        {
            var room = new GameObject("Room 0").AddComponent<Checkpoint>();
            // SaveSpawn comes with a BoxCollider2D and is used as the checkpoint's spawn.
            room.spawnPos = GameScene.Add<SaveSpawn>("SaveSpawn", room.transform, typeof(BoxCollider2D)).transform;
            var floor = GameScene.Add<BoxCollider2D>("Floor", room.transform);
            floor.gameObject.layer = LayerMask.NameToLayer("Platform");
            floor.transform.localPosition = new Vector3(0f, -1f, 0f);
            floor.size = new Vector2(40f, 1f);
            // A trigger at x = 3 holds the StartEventMap, aimed at an empty Target object in the
            // same room.
            var start = GameScene.Add<BoxCollider2D>("Start Event Map", room.transform);
            start.isTrigger = true;
            start.transform.localPosition = new Vector3(3f, 0f, 0f);
            start.gameObject.AddComponent<StartEventMap>().targetObject = GameScene.Make("Target", room.transform).transform;
        });
    }

    /// <summary>
    /// The camera's target names joined by commas, such as "Player" or "Target".
    /// </summary>
    static string CameraTargets => string.Join(",", GameScene.Camera.CameraTargets.Select(t => t.TargetTransform.name));

    [Fact]
    public void EventMapButtonLoadsTheEventSceneWhoseStartPointsTheCameraAtItsTarget()
    {
        StartTests.Build();
        EventLevel();
        Host.Engine.Run(1f);
        GM.SetSelectedChapter(2); // as after playing chapter 3
        Do("UISubmit");
        // Tries at most two moves, left and then down, and stops once Event Map is selected.
        for (int i = 0; i < 2 && Selected != "Event Map"; i++) Do(i == 0 ? "UIHorizontal -1" : "UIVertical -1");
        Assert.Equal("Event Map", Selected);
        Do("UISubmit");
        Assert.True(Levels.RunUntil(() => GM.IsGameState(GameManager.GameState.GAME), 10f));
        Assert.True(Loaded("EventMap"));
        // At the start the camera follows the player; walking right for 1 s crosses the trigger at
        // x = 3 and turns the camera to Target.
        Assert.Equal("Player", CameraTargets);
        Do("Move Horizontal 1 1", 1.5f);
        Assert.Equal("Target", CameraTargets);
    }

    [Fact]
    public void StartEventMapActsOnceAndOnlyDuringPlay()
    {
        StartTests.Build();
        EventLevel();
        Host.Engine.Run(1f);
        GM.StartSelectedEventMap();
        Assert.True(Levels.RunUntil(() => GM.IsGameState(GameManager.GameState.GAME), 10f));
        // In cinematic mode, stepping onto the trigger leaves the camera on the player.
        GM.SwitchToCinematicMode();
        GameScene.Player.transform.position = new Vector3(3f, 0f, 0f);
        Host.Engine.Run(0.2f);
        Assert.Equal("Player", CameraTargets);
        // The player steps off the trigger before play resumes, so the next step onto it is a
        // fresh entry.
        GameScene.Player.transform.position = Vector3.zero;
        Host.Engine.Run(0.2f);
        GM.SwitchToGameMode();
        GameScene.Player.transform.position = new Vector3(3f, 0f, 0f);
        Host.Engine.Run(0.2f);
        Assert.Equal("Target", CameraTargets);
        // The camera is reset to the player and the trigger is entered again; the camera stays on
        // the player, so the map acts only once.
        GameScene.Camera.RemoveAllCameraTargets();
        GameScene.Camera.AddCameraTarget(GameScene.Player.transform);
        GameScene.Player.transform.position = Vector3.zero;
        Host.Engine.Run(0.2f);
        GameScene.Player.transform.position = new Vector3(3f, 0f, 0f);
        Host.Engine.Run(0.2f);
        Assert.Equal("Player", CameraTargets);
    }
}
