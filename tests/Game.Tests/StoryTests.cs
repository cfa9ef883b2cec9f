/*
 * Plays the intro, the ending, the ending-pipe debug teleporter and the prologue through simulated
 * pad and key input, then checks game state, shown UI and save data. Scenes are built in code:
 * Trigger places trigger boxes, Set writes named fields through Host.Scene, and IntroLevel and
 * EndingLevels register builders under "Intro" and "Ending" beside chapter rooms from
 * Levels.Chapter. Bubble, DoorButton and Washer are written only inside the intro builder, so
 * tests read them once that scene has been entered. Every test begins with StartTests.Build, and
 * two tests call it again to start over midway.
 */
using System;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using FMODUnity;
using I2.Loc;
using Spine.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// Same collection as StartTests, so xUnit never runs these in parallel with it; both share Host,
/// GameScene and the GAME_DATA_PATH variable.
/// </summary>
[Collection("Host")]
public class StoryTests
{
    static GameManager GM => GameManager.Instance;
    /// <summary>
    /// Filled by IntroLevel's builder; until it runs again they still hold the previous test's
    /// objects.
    /// </summary>
    static GameObject Bubble, DoorButton;
    static WasherAnimationSequence Washer;

    /// <summary>
    /// Adds a trigger BoxCollider2D w wide and 2 tall, centred at (x, 0) in world space even under
    /// a parent, and returns a T on the same object. The door, Trigger&lt;IntroDoor&gt;(..., 23f,
    /// 4f), spans x = 21 to 25.
    /// </summary>
    static T Trigger<T>(string name, Transform parent, float x, float w = 1f) where T : Component
    {
        var box = GameScene.Add<BoxCollider2D>(name, parent);
        box.isTrigger = true;
        box.size = new Vector2(w, 2f);
        box.transform.position = new Vector3(x, 0f, 0f);
        return box.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Writes a field by its name string, for the references the components would otherwise get
    /// from the editor.
    /// </summary>
    static void Set(object target, string field, object value) => Host.Scene.Set(target, field, value);

    // The Kid at x, with its skeleton (idle), animations and sounds.
    static Kid MakeKid(float x)
    {
        var kid = GameScene.Add<Kid>("Kid", null, typeof(BoxCollider2D));
        kid.tag = "Kid";
        kid.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 1f);
        // Unity reports 2D trigger contacts only when one side has a Rigidbody2D; a kinematic body
        // is not moved by gravity or collisions.
        kid.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        kid.transform.position = new Vector3(x, 0f, 0f);
        GameScene.Add<SkeletonAnimation>("Skeleton", kid.transform).AnimationName = "Kid_Idle";
        // Field names come from the list: "slide" sets slideAnimation to Levels.Anim("Kid_slide").
        foreach (string a in "idle run slide collect openDoor".Split(' ')) Set(kid, a + "Animation", Levels.Anim("Kid_" + a));
        foreach (string e in "collectAudioEvent slideAudioEvent".Split(' ')) Set(kid, e, kid.gameObject.AddComponent<StudioEventEmitter>());
        return kid;
    }

    // The intro scene: the Kid at 0, a text bubble at 2, two socks (4, 6) inside the door at 8 that leads to x = 20, the washer
    // at 22 and its sequence trigger at 24 with the given steps.
    static void IntroLevel(params IntroDialogComponent[] steps) => Host.Scenes.Register("Intro", scene =>
    {
        var kid = MakeKid(0f);
        Bubble = GameScene.Make("Bubble", null);
        // The bubble trigger spans 3 to 7; the bubble object itself sits at the scene root.
        Set(Trigger<IntroShowTextBubble>("Bubble Trigger", null, 5f, 4f), "textBubble", Bubble);
        var door = Trigger<IntroDoor>("Door", null, 23f, 4f);
        Transform spawn = GameScene.Make("Door Spawn", null).transform;
        // Where the door sends the Kid; the intro test expects exactly x = 40 after using it.
        spawn.position = new Vector3(40f, 0f, 0f);
        Set(door, "spawnPos", spawn);
        Set(door, "buttonSprite", DoorButton = GameScene.Make("Door Button", door.transform));
        // Two socks under the door, spanning 9 to 13 and 15 to 19, each with its own button
        // object.
        foreach (float x in new[] { 11f, 17f }) Set(Trigger<IntroSock>("Sock", door.transform, x, 4f), "buttonSprite", GameScene.Make("Button", null));
        Trigger<IntroWasher>("Washer", null, 44f, 4f);
        // The sequence trigger spans 46.5 to 47.5, just right of the washer's 42 to 46.
        Washer = Trigger<WasherAnimationSequence>("Sequence", null, 47f);
        Set(Washer, "kid", kid);
        Set(Washer, "kidPosition", new Vector2(45f, 0f));
        Set(Washer, "kidSkeletonAnimation", kid.GetComponentInChildren<SkeletonAnimation>());
        Set(Washer, "washerSkeletonAnimation", GameScene.Add<SkeletonAnimation>("Washer Skeleton", Washer.transform));
        Set(Washer, "kidTextBubble", GameScene.Add<Localize>("Kid Text", Washer.transform));
        Set(Washer, "kidDialog", GameScene.Make("Kid Dialog", Washer.transform));
        Set(Washer, "kidBubbleAnimation", GameScene.Add<SkeletonGraphic>("Kid Bubble", Washer.transform));
        Set(Washer, "kidNextButton", GameScene.Make("Next", Washer.transform));
        var smash = GameScene.Add<Animator>("Smash Button", Washer.transform);
        Set(Washer, "buttonTransform", smash.transform);
        Set(Washer, "buttonSmashAnimator", smash);
        Set(Washer, "sockmanScreen", GameScene.Make("Sockman Screen", Washer.transform));
        Set(Washer, "pullingSockAnimation", Levels.Anim("Kid_Story_Pullingsock"));
        // Builds washerWakeEvent, lightShootEvent and the rest, one emitter each; washerBouncing
        // has no Event suffix, so it is set on its own.
        foreach (string e in "washerWake lightShoot washerFall sockEating buttonSmash smashBuildUp kidFall kidScream".Split(' ')) Set(Washer, e + "Event", Washer.gameObject.AddComponent<StudioEventEmitter>());
        Set(Washer, "washerBouncing", Washer.gameObject.AddComponent<StudioEventEmitter>());
        // Changes the passed steps in place: every camera target is the sequence object, easing in
        // over 0.2 with HoldDuration -1.
        foreach (var s in steps) s.cinematicTarget = new CinematicTarget { TargetTransform = Washer.transform, EaseInDuration = 0.2f, HoldDuration = -1f };
        Set(Washer, "sequences", steps.ToList());
    });

    /// <summary>
    /// A talk step that waits for a press by default; buttonSmash marks the step the intro test
    /// clears with ten quick presses.
    /// </summary>
    static IntroDialogComponent Step(string text, bool press = true, bool smash = false) =>
        new IntroDialogComponent { textKey = text, kidAnimationName = "Kid_Talk", waitForButtonPress = press, buttonSmash = smash };

    /// <summary>
    /// One press, then the engine runs for the given seconds (0.5 unless stated) so the game reacts
    /// before the next assert.
    /// </summary>
    static void Press(string action, float seconds = 0.5f)
    {
        Host.Pad.Press(action);
        Host.Engine.Run(seconds);
    }

    // Walks the Kid right until it passes x.
    static void WalkTo(float x)
    {
        Host.Pad.Hold("Move Horizontal", 1f);
        // RunUntil must see the Kid's x pass the target within 5, or the test fails here; the
        // stick is then released and 0.5 more is run before returning.
        Assert.True(Levels.RunUntil(() => Kid.Instance.transform.position.x > x, 5f));
        Host.Pad.Release("Move Horizontal");
        Host.Engine.Run(0.5f);
    }

    [Fact]
    public void IntroFromTheMainMenuToTheFirstChapter()
    {
        StartTests.Build();
        Levels.Chapter(0);
        // Three steps, a talk line, the smash step and a closing line, matched by the presses
        // further down.
        IntroLevel(Step("Intro/1"), Step("-", true, true), Step("Intro/3"));
        Host.Engine.Run(1f);
        // On a fresh save these two submits must lead into the intro, as the INTRO wait below
        // requires.
        Press("UISubmit");
        Press("UISubmit");
        Assert.True(Levels.RunUntil(() => GM.IsGameState(GameManager.GameState.INTRO), 10f));
        WalkTo(2.2f);
        // The bubble is shown within the trigger's range and hidden again at 8, past its right
        // edge at 7.
        Assert.True(Bubble.activeSelf);
        WalkTo(8f);
        Assert.False(Bubble.activeSelf);
        // The first sock is in reach at 8; with one sock still out, the door button stays hidden.
        Press("Interact");
        Assert.False(DoorButton.activeSelf);
        WalkTo(14f);
        // The second sock, 15 to 19; with both collected the door button appears.
        Press("Interact");
        Assert.True(DoorButton.activeSelf);
        WalkTo(20f);
        // Interact inside the door range moves the Kid to the spawn at 40.
        Press("Interact", 1f);
        Assert.Equal(40f, Kid.Instance.transform.position.x);
        WalkTo(46f);
        // Past 46 the Kid counts as on the washer and the game is in CINEMATIC.
        Assert.True(Host.Scene.Get<bool>(Kid.Instance, "onWasher"));
        Assert.Equal(GameManager.GameState.CINEMATIC, GM.gameState);
        Host.Engine.Run(1f);
        // Clears the first step; the ten quick presses clear the smash step, and the last press,
        // with 3 of wait, clears the closing step, after which the video must be playing.
        Press("UISubmit", 1f);
        for (int i = 0; i < 10; i++) Press("UISubmit", 0.1f);
        Host.Engine.Run(1f);
        Press("UISubmit", 3f);
        Assert.True(Host.Scene.Get<UnityEngine.Video.VideoPlayer>(VideoPlayerHandler.Instance, "videoPlayer").isPlaying);
        // Types S, O, X one engine step apart; the save's playerName must then read "sox".
        foreach (KeyCode k in new[] { KeyCode.S, KeyCode.O, KeyCode.X }) { Host.Keys.Press(k); Host.Engine.Step(); }
        Press("UISubmit");
        // Submitting the name reaches GAME and the save is no longer marked as a new game.
        Assert.True(Levels.RunUntil(() => GM.IsGameState(GameManager.GameState.GAME), 10f));
        Assert.Equal("sox", PlayerDataHandler.Instance.GetCurrentSaveFile().playerName);
        Assert.False(PlayerDataHandler.Instance.GetCurrentSaveFile().newGame);
    }

    // The last chapter (6) with its ending pipe at x = 3 (one kid line), and the ending scene: the Kid and the sequence's steps.
    static void EndingLevels(params IntroDialogComponent[] steps)
    {
        Levels.Chapter(6, room =>
        {
            // A pipe trigger 1 wide at 3, spanning 2.5 to 3.5, in the chapter 6 room, with one
            // dialog line.
            var pipe = Trigger<EndingPipe>("Ending Pipe", room, 3f);
            Set(pipe, "startPosition", GameScene.Make("Pipe Start", pipe.transform).transform);
            Set(pipe, "endingPipeAnimator", pipe.gameObject.AddComponent<Animator>());
            Set(pipe, "dialogs", new[] { new DialogComponent { textKey = "Ending/Pipe", cinematicTarget = new CinematicTarget { HoldDuration = -1f } } }.ToList());
        });
        Host.Scenes.Register("Ending", scene =>
        {
            var kid = MakeKid(0f);
            var sequence = GameScene.Add<EndingAnimationSequence>("Ending Sequence", null);
            Set(sequence, "kidSkeletonAnimation", kid.GetComponentInChildren<SkeletonAnimation>());
            Set(sequence, "sleepAudioEventEmitter", sequence.gameObject.AddComponent<StudioEventEmitter>());
            // The ending steps' camera targets point at the Kid.
            foreach (var s in steps) s.cinematicTarget = new CinematicTarget { TargetTransform = kid.transform, HoldDuration = -1f };
            Set(sequence, "dialogs", steps.ToList());
        });
    }

    /// <summary>
    /// Transform.Find returns null for a missing path, so a wrong path throws here instead of
    /// returning false.
    /// </summary>
    static bool Shown(string path) => GameScene.Root.transform.Find("UI/" + path).gameObject.activeSelf;

    [Fact]
    public void EndingFromThePipeToTheMenu()
    {
        StartTests.Build();
        // Both steps wait for a press; momComment moves the second line to the mom bubble, as
        // asserted below.
        EndingLevels(new IntroDialogComponent { textKey = "Ending/1", waitForButtonPress = true, kidAnimationName = "" },
            new IntroDialogComponent { textKey = "Ending/2", momComment = true, waitForButtonPress = true, kidAnimationName = "" });
        Host.Engine.Run(1f);
        GameScene.StartMenu.CloseMenu(); // as the way through the menus to the chapter would
        // Index 6 is the seventh chapter: the achievement is ACH_COMPLETE_CHAPTER7 and the stats
        // text is chapterBestTimeTexts 7.
        Levels.StartChapter(6);
        Host.Engine.Run(2f);
        Host.Pad.Hold("Move Horizontal", 1f, 1f);
        // Walking right into the pipe shows the kid bubble; by then the state is END, a best time
        // is saved and the chapter achievement is set.
        Assert.True(Levels.RunUntil(() => Shown("PopUpHandler/kid Bubble"), 5f));
        Assert.Equal(GameManager.GameState.END, GM.gameState);
        Assert.True(PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[6].bestTime > 0);
        Assert.True(new Steamworks.Data.Achievement("ACH_COMPLETE_CHAPTER7").State);
        Host.Engine.Run(1.5f);
        Press("Jump"); // the gameplay map is on: the A button is Jump
        Assert.True(Levels.RunUntil(() => GM.IsGameState(GameManager.GameState.ENDING), 10f));
        Host.Engine.Run(2.5f);
        // Reads a bubble's text, which the asserts compare with the raw text key.
        string Said(string who) => GameScene.Root.transform.Find("UI/Ending Canvas/" + who + " Bubble/Text").GetComponent<TMPro.TMP_Text>().text;
        Assert.True(Shown("Ending Canvas/kid Bubble"));
        Assert.Equal("Ending/1", Said("kid"));
        Press("UISubmit", 1f);
        Assert.True(Shown("Ending Canvas/mom Bubble") && !Shown("Ending Canvas/kid Bubble"));
        Assert.Equal("Ending/2", Said("mom"));
        Press("UISubmit", 2f);
        // After the second line The End shows, then the stats panel with the all-chapters
        // achievement and chapter 6's best time.
        Assert.True(Shown("Ending Canvas/The End"));
        Assert.True(Levels.RunUntil(() => Shown("Ending Stats"), 10f));
        Assert.True(new Steamworks.Data.Achievement("ACH_COMPLETE_ALL_CHAPTERS").State);
        Assert.Equal(PlayerStatsHandler.Instance.GetChapterBestTimeText(6), GameScene.Root.transform.Find("UI/Ending Stats/chapterBestTimeTexts 7").GetComponent<TMPro.TMP_Text>().text);
        Press("UISubmit", 1f); // the stats take a press only after 2 s
        Assert.True(Shown("Ending Stats"));
        // After 1.5 more the stats accept a submit, which leads back to the main menu in MAINMENU
        // state.
        Host.Engine.Run(1.5f);
        Press("UISubmit", 3f);

        Assert.True(GameScene.MainMenu.gameObject.activeSelf);
        Assert.False(Shown("Ending Stats"));
        Assert.Equal(GameManager.GameState.MAINMENU, GM.gameState);
    }

    [Fact]
    public void IntroDoorTakesTheKidOnlyWithAllSocks()
    {
        StartTests.Build();
        // One step is enough, as this test stops before the washer.
        IntroLevel(Step("Intro/1"));
        Host.Engine.Run(1f);
        GameScene.StartMenu.CloseMenu(); // as the main menu's Start does
        GM.StartIntroAnimation();
        Assert.True(Levels.RunUntil(() => GM.IsGameState(GameManager.GameState.INTRO), 10f));
        WalkTo(8f);
        Press("Interact"); // the first sock
        WalkTo(20f);       // past the second, to the door
        // With one sock the door does nothing: its button stays hidden and the Kid stays in the
        // door's 21 to 25 range instead of going to 40.
        Press("Interact", 1f);
        Assert.False(DoorButton.activeSelf);
        Assert.InRange(Kid.Instance.transform.position.x, 21f, 25f);
    }

    [Fact]
    public void EndingPipeTeleporterIsADebugButton()
    {
        StartTests.Build();
        // The teleporter sits 5 to the right of the room's origin.
        Levels.Chapter(6, room => GameScene.Make("Teleporter", room).AddComponent<EndingPipeTeleporter>().transform.localPosition = new Vector3(5f, 0f, 0f));
        Host.Engine.Run(1f);
        Levels.StartChapter(6);
        // GameObject.Find returns only active objects, so null covers an inactive and an absent
        // teleporter alike; either way this is false without debug buttons.
        Assert.False(GameObject.Find("Teleporter")?.activeSelf ?? false);

        StartTests.Build();
        // Set after the rebuild and before chapter 6 starts, for the second half.
        GameOptions.Instance.useDebugButtons = true;
        Levels.Chapter(6, room => GameScene.Make("Teleporter", room).AddComponent<EndingPipeTeleporter>().transform.localPosition = new Vector3(5f, 0f, 0f));
        Host.Engine.Run(1f);
        Levels.StartChapter(6);
        Host.Engine.Run(1f);
        // With debug buttons on, E sends the player to the teleporter; the check allows one
        // decimal place around x = 5.
        Host.Keys.Press(KeyCode.E);
        Host.Engine.Run(3f);
        Assert.Equal(5f, GameScene.Player.transform.position.x, 1);
    }

    static void Move(string axis, float value)
    {
        // One 1/60 push of the axis, then half a second, so each call moves the menu selection
        // once.
        Host.Pad.Hold(axis, value, 1f / 60);
        Host.Engine.Run(0.5f);
    }

    /// <summary>
    /// Name of the selected UI object, or null when nothing is selected.
    /// </summary>
    static string Selected => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject?.name;

    [Fact]
    public void PrologueFromTheMainMenuAndItsStats()
    {
        StartTests.Build();
        // Chapter index 7 is the prologue; its scene must be loaded as "Chapter8".
        Levels.Chapter(7);
        PlayerDataHandler.Instance.GetCurrentSaveFile().newGame = false; // past the intro: Start opens the chapter select
        Host.Engine.Run(1f);
        Press("UISubmit");
        // Left from the first chapter-select row reaches the Prologue entry.
        Move("UIHorizontal", -1f);
        Assert.Equal("Prologue", Selected);
        Press("UISubmit");
        Assert.True(Levels.RunUntil(() => GM.IsGameState(GameManager.GameState.GAME), 10f));
        Assert.Equal(7, GM.GetCurrentChapterIndex());
        Assert.True(UnityEngine.SceneManagement.SceneManager.GetSceneByPath("Chapter8").isLoaded);
        MenuController.Instance.OpenChapterEnd(); // to its end, Back To Menu, and Start: the chapter select on a story row
        Assert.True(Levels.RunUntil(() => Selected == "Back To Menu", 5f));
        Press("UISubmit", 2f);
        Press("UISubmit");
        Assert.Equal("Chapter 1", Selected);

        StartTests.Build();
        // A fresh build, then prologue stats for index 7: 65 best time, 3 deaths and a no-death
        // finish; dark world 90 and 5.
        SaveData save = PlayerDataHandler.Instance.GetCurrentSaveFile();
        (save.chapterDatas[7].bestTime, save.chapterDatas[7].bestDeaths, save.chapterDatas[7].finishedWithoutDying) = (65f, 3, true);
        (save.darkChapterDatas[7].bestTime, save.darkChapterDatas[7].bestDeaths) = (90f, 5);
        Host.Engine.Run(1f);
        Press("UISubmit");
        // At most 8 moves down until Stats is selected, so a missing entry ends the loop and fails
        // later instead of looping forever.
        for (int i = 0; i < 8 && Selected != "Stats"; i++) Move("UIVertical", -1f);
        Press("UISubmit");
        Transform stats = GameScene.StatsMenu.transform.Find("Prologue Stats");
        string Text(string name) => stats.Find(name).GetComponent<TMPro.TMP_Text>().text;
        Assert.True(stats.gameObject.activeInHierarchy);
        // Expected times come from FormatTimer, so the test does not fix the timer format.
        Assert.Equal((PlayerStatsHandler.Instance.FormatTimer(65f), "3"), (Text("bestTimeText"), Text("bestDeathsText")));
        Assert.Equal((PlayerStatsHandler.Instance.FormatTimer(90f), "5"), (Text("darkWorldBestTimeText"), Text("darkWorldBestDeathsText")));
        Sprite done = Host.Scene.Get<Sprite>(stats.GetComponent<StatsMenuPrologue>(), "challengeCompleted");
        // The no-death finish must show challenge3 as completed, while challenge1 must not.
        Assert.Equal(done, stats.Find("challenge3").GetComponent<UnityEngine.UI.Image>().sprite);
        Assert.NotEqual(done, stats.Find("challenge1").GetComponent<UnityEngine.UI.Image>().sprite);
    }
}
