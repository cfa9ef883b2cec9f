/*
 * Covers speech bubbles, cinematics, tutorial signs and scene effects in chapter 0. Dialog builds
 * an inactive BubbleTextTrigger from DialogComponent lines and keeps it in the static trigger
 * field; DialogLevel gives it to a checkpoint, so that reaching the checkpoint starts the dialog,
 * while CinematicLevel turns it on from a CinematicTrigger's start event and counts
 * CinematicSpecialAction calls in specials. These statics are reset only by the builders that set
 * them, so every test builds its level before reading them. Short helpers wrap Host input and
 * engine time, so the tests read as the player's steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.LuisPedroFonseca.ProCamera2D;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Xunit;
using GS = GameManager.GameState;
using Mood = DialogComponent.Mood;

[Collection("Host")]
public class DialogsTests
{
    static PopUpHandler PopUps => PopUpHandler.Instance;
    static GS State => GameManager.Instance.gameState;
    static Vector3 PlayerAt => GameScene.Player.transform.position;
    static void Set(object target, string field, object value) => Host.Scene.Set(target, field, value);
    static void Move(float value, float seconds) => Host.Pad.Hold("Move Horizontal", value, seconds);
    static void Play(float seconds) => Host.Engine.Run(seconds);
    static Vector3 Cam => GameScene.Camera.transform.position;
    /// <summary>
    /// Checks the child's own active flag, not whether its parents are active.
    /// </summary>
    static bool On(GameObject o, string child) => o.transform.Find(child).gameObject.activeSelf;
    static void Press(string action) => Host.Pad.Press(action);
    static void StartChapter() { Play(1f); Levels.StartChapter(0); }
    /// <summary>
    /// Reads the text of the named speaker's bubble, such as "kid" or "sockman", under the popup
    /// handler.
    /// </summary>
    static string Bubble(string who) => PopUps.transform.Find(who + " Bubble/Text").GetComponent<TextMeshProUGUI>().text;
    static bool Shown(string who) => On(PopUps.gameObject, who + " Bubble");
    /// <summary>
    /// The tests use the default hold of -1 for lines that wait for a press, and a positive hold
    /// such as 0.5 for a line that moves on by itself.
    /// </summary>
    static DialogComponent Line(string key, DialogComponent.Mood mood, bool sockman, float hold = -1f, Transform target = null) =>
        new DialogComponent { textKey = key, mood = mood, sockmanComment = sockman, cinematicTarget = new CinematicTarget { TargetTransform = target, EaseInDuration = 0.5f, HoldDuration = hold } };

    // A BubbleTextTrigger (inactive) with these lines in chapter 0's room; a savepoint at x = 2 starts it when the player reaches it.
    static BubbleTextTrigger trigger;
    /// <summary>
    /// Counts calls of the special action's listener; only CinematicLevel resets it to 0.
    /// </summary>
    static int specials;
    static void Dialog(Transform room, bool cinematic, params DialogComponent[] lines)
    {
        trigger = GameScene.Add<BubbleTextTrigger>("Dialog", room, typeof(CinematicSpecialAction));
        // Built inactive so that nothing starts until the checkpoint or the cinematic turns it on.
        trigger.gameObject.SetActive(false);
        // The lines are copied into a new list and set on the trigger's dialogs field.
        Set(trigger, "dialogs", new List<DialogComponent>(lines));
        Set(trigger, "isCinematic", cinematic);
    }

    static void DialogLevel(bool cinematic, params DialogComponent[] lines)
    {
        Levels.Chapter(0, room =>
        {
            Dialog(room, cinematic, lines);
            var checkpoint = GameScene.Make("Checkpoint 1", room).AddComponent<Checkpoint>();
            checkpoint.transform.localPosition = new Vector3(2f, 0f, 0f);
            checkpoint.isLevelStart = false;
            var spawn = GameScene.Add<BoxCollider2D>("SaveSpawn", checkpoint.transform, typeof(SaveSpawn));
            spawn.isTrigger = true;
            // A 1 by 2 trigger at x = 2 is what the player walks into.
            spawn.size = new Vector2(1f, 2f);
            checkpoint.spawnPos = spawn.transform;
            // The checkpoint's checkpointText field receives the trigger that Dialog just built.
            Set(checkpoint, "checkpointText", trigger);
        });
    }

    [Fact]
    public void CheckpointDialogShowsLinesHoldsThePlayerAndGivesControlBack()
    {
        StartTests.Build();
        // The second line has hasSocksCount set, so "{0}" is filled with the sock count, which is
        // expected to read "Socks 0".
        DialogLevel(true, Line("Dialogs/Hello", Mood.LAUGH, false, target: GameScene.Player.transform),
            new DialogComponent { textKey = "Socks {0}", mood = Mood.ANGRY, sockmanComment = true, hasSocksCount = true, cinematicTarget = new CinematicTarget { HoldDuration = -1f } });
        StartChapter();
        Move(1f, 0.3f);
        Assert.True(Levels.RunUntil(() => Shown("kid"), 2f));
        Assert.True(trigger.IsActive());
        Assert.Equal("Dialogs/Hello", Bubble("kid"));
        Assert.Equal(GS.CINEMATIC, State);
        // The dialog's cinematic also runs the camera's cinematics.
        Assert.True(GameScene.Camera.GetComponent<ProCamera2DCinematics>().IsPlaying);
        float x = PlayerAt.x;
        Move(1f, 0.5f);
        Press("Jump");
        Play(0.5f);
        // Moving and jumping during the cinematic leave the player where it stood.
        Assert.Equal(x, PlayerAt.x);
        Play(0.6f);
        Press("UISubmit"); // the gameplay maps are on in a cinematic: the menu's submit is not read
        Play(0.1f);
        Assert.True(Shown("kid"));
        // Jump moves on to the next line; the kid's bubble is hidden and the sockman's is shown.
        Press("Jump");
        Play(0.1f);
        Assert.False(Shown("kid"));
        Assert.True(Shown("sockman"));
        Assert.Equal("Socks 0", Bubble("sockman"));
        Press("Jump");
        Play(0.5f);
        Assert.False(Shown("sockman"));
        // After the last line the trigger is no longer active and control is back, so the player
        // can walk on past x + 1.
        Assert.False(trigger.IsActive());
        Assert.Equal(GS.GAME, State);
        Move(1f, 0.5f);
        Play(0.6f);
        Assert.True(PlayerAt.x > x + 1f);
    }

    // A CinematicTrigger 2 wide at x = 4 showing a target at x = 10; its start opens a cinematic dialog of two lines whose
    // CinematicSpecialAction fires at line 1; the dialog's end ends the cinematic.
    static void CinematicLevel()
    {
        specials = 0;
        Levels.Chapter(0, room =>
        {
            var target = GameScene.Make("Target", room);
            target.transform.localPosition = new Vector3(10f, 0f, 0f);
            Dialog(room, true, Line("Dialogs/Look", Mood.CALM, false), Line("Dialogs/There", Mood.HAPPY, true, target: target.transform));
            var special = trigger.GetComponent<CinematicSpecialAction>();
            // The special action fires when line index 1, the second line, is shown.
            Set(special, "textIndex", 1);
            special.Action = new UnityEvent();
            special.Action.AddListener(() => specials++);
            var cinematic = GameScene.Add<CinematicTrigger>("Cinematic", room);
            cinematic.transform.localPosition = new Vector3(4f, 0f, 0f);
            // The scale makes the trigger 2 wide, covering x from 3 to 5.
            cinematic.transform.localScale = new Vector3(2f, 4f, 1f);
            cinematic.cinematicTargets = new[] { target.transform };
            cinematic.playerState = Player.PlayerState.IDLE;
            cinematic.cinematicStarted = new UnityEvent();
            cinematic.cinematicFinished = new UnityEvent();
            // Starting the cinematic turns the dialog trigger on; the dialog's end is what ends
            // the cinematic.
            cinematic.cinematicStarted.AddListener(() => trigger.gameObject.SetActive(true));
        });
    }

    [Fact]
    public void CinematicTriggerShowsItsTargetWithADialogAndGivesControlBack()
    {
        StartTests.Build();
        CinematicLevel();
        StartChapter();
        var cinematics = GameScene.Camera.GetComponent<ProCamera2DCinematics>();
        var cinematic = GameObject.Find("Cinematic").GetComponent<CinematicTrigger>();
        Move(1f, 2f);
        Assert.True(Levels.RunUntil(() => cinematics.IsPlaying, 3f));
        Play(1.2f);
        float x = PlayerAt.x;
        // After 1.2 s the camera rests on the target at x = 10.
        Assert.Equal(10f, Cam.x);
        Assert.Equal(GS.CINEMATIC, State);
        Assert.Equal("Dialogs/Look", Bubble("kid"));
        Assert.Equal(0, specials);
        Press("Jump");
        Play(1.2f);
        Assert.Equal("Dialogs/There", Bubble("sockman"));
        // Moving on to the second line fires the special action once.
        Assert.Equal(1, specials);
        Assert.Equal(x, PlayerAt.x);
        Press("Jump");
        Play(0.5f);
        Assert.True(cinematic.cinematicTriggered);
        Assert.False(cinematics.IsPlaying);
        Assert.Equal(GS.GAME, State);
        // Afterwards the camera returns to the player's x, within two decimal places.
        Assert.Equal(x, Cam.x, 2);
        // Back out and in again: the cinematic plays once.
        Move(-1f, 1f);
        Play(1.2f);
        Move(1f, 2f);
        Play(2.2f);
        // Passing x = 6 takes the player through the trigger again; since no cinematic plays and
        // specials stays 1, it played only once.
        Assert.True(PlayerAt.x > 6f);
        Assert.False(cinematics.IsPlaying);
        Assert.Equal(1, specials);
    }

    [Fact]
    public void CutsceneFromTheMenuShowsItsTargetsOnSubmitThenStartsTheChapter()
    {
        StartTests.Build();
        Levels.Chapter(0);
        var save = PlayerDataHandler.Instance.GetCurrentSaveFile();
        save.newGame = false;
        save.chapterDatas[0].chapterUnlocked = true;
        var cutscene = GameScene.Root.GetComponentInChildren<CinematicCutscene>(); // its targets at x = 5, 10 and 15
        Play(1f);
        for (int i = 0; i < 4; i++) { Press("UISubmit"); Play(0.5f); } // the main menu, chapter select, chapter 1's popup, its Start
        Press("UISubmit"); // too early: the first target holds on its own, then the buttons wake
        Play(2f);
        // Camera z = -10 stays as is while x and y follow the target.
        Assert.Equal(new Vector3(10f, 0f, -10f), Cam);
        Assert.Equal(GS.CINEMATIC, State);
        Assert.True(cutscene.GetComponent<SpriteRenderer>().enabled);
        Press("UISubmit");
        Play(1f);
        // Each Submit after that moves the camera on to the next target, here the one at x = 15.
        Assert.Equal(15f, Cam.x);
        Press("UISubmit");
        Play(1f);
        // After the last target, the cutscene's sprite is hidden and the cinematics stop.
        Assert.False(cutscene.GetComponent<SpriteRenderer>().enabled);
        Assert.False(GameScene.Camera.GetComponent<ProCamera2DCinematics>().IsPlaying);
        // The chapter itself then starts within 10 s.
        Assert.True(Levels.RunUntil(() => State == GS.GAME, 10f));
        Assert.Equal(0, GameManager.Instance.GetCurrentChapterIndex());
    }

    // A TutorialSign 1 wide at x = 2 opening the given tutorial.
    static void SignLevel(int index, bool skill = false, bool demo = false)
    {
        Levels.Chapter(0, room =>
        {
            var box = GameScene.Add<BoxCollider2D>("Sign", room);
            box.isTrigger = true;
            box.transform.localPosition = new Vector3(2f, 0f, 0f);
            var sign = box.gameObject.AddComponent<TutorialSign>();
            Set(sign, "tutorialIndex", index);
            Set(sign, "isSkillTutorial", skill);
            Set(sign, "isDemoTutorial", demo);
            // The Button child is the prompt that shows while the player is in range.
            Set(sign, "buttonSprite", GameScene.Make("Button", box.transform));
        });
    }

    static GameObject Panel(string name) => GameScene.Root.transform.Find("TutorialHandler/" + name).gameObject;

    [Fact]
    public void SignOpensItsTutorialOnInteractAndSubmitClosesIt()
    {
        StartTests.Build();
        SignLevel(1);
        StartChapter();
        GameObject button = GameObject.Find("Sign").transform.Find("Button").gameObject;
        Assert.False(button.activeSelf);
        // Walking 0.4 s to the right brings the player into the sign's trigger at x = 2.
        Move(1f, 0.4f);
        Play(1f);
        Assert.True(button.activeSelf);
        GameObject panel = Panel("Normal Tutorial 1");
        Press("Interact");
        Play(0.1f);
        Assert.True(panel.activeSelf);
        // In English the panel uses the A button layout, not the B layout.
        Assert.True(On(panel, "Buttons A"));
        Assert.False(On(panel, "Buttons B"));
        Assert.Equal(GS.TUTORIAL, State);
        float y = PlayerAt.y;
        Press("Jump"); // the menu maps are on: the tutorial stays and the player does not jump
        Play(0.5f);
        Assert.True(panel.activeSelf);
        Assert.Equal(y, PlayerAt.y);
        Press("UISubmit");
        Play(0.5f);
        Assert.False(panel.activeSelf);
        // Submit closes the tutorial and gives control back.
        Assert.Equal(GS.GAME, State);
        Move(1f, 1f);
        Play(1f);
        Assert.True(PlayerAt.x > 4f);
        // The prompt hides again once the player has walked past the sign.
        Assert.False(button.activeSelf);
    }

    /// <summary>
    /// The Next marker shows only on lines that wait for a press.
    /// </summary>
    static bool Next(string who) => On(PopUps.gameObject, who + " Bubble/Next");

    [Fact]
    public void PlainDialogLetsThePlayerMoveAndTimedLinesGoOnByThemselves()
    {
        StartTests.Build();
        // The dialog is not cinematic, so the game stays in GAME and the player keeps moving.
        DialogLevel(false, Line("Dialogs/Timed", Mood.FRUSTRATED, true, hold: 0.5f), Line("Dialogs/Wait", Mood.COOL, false));
        StartChapter();
        Move(1f, 1.5f);
        Assert.True(Levels.RunUntil(() => Shown("sockman"), 2f));
        // The first line is timed, so it shows no Next marker.
        Assert.False(Next("sockman"));
        Assert.Equal(GS.GAME, State);
        // For this FRUSTRATED line, the sockman bubble is expected to play sockman_ui_2.
        Assert.Equal("sockman_ui_2", PopUps.transform.Find("sockman Bubble/Animation").GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.GetCurrent(0).Animation.Name);
        // The 0.6 s wait is past the 0.5 s hold, so the dialog has moved on to the waiting kid
        // line.
        Play(0.6f);
        Assert.True(Shown("kid") && Next("kid"));
        Assert.Equal("Dialogs/Wait", Bubble("kid"));
        Assert.True(PlayerAt.x > 3f);
        Play(1f);
        // The waiting line stays up until Jump is pressed.
        Assert.True(Shown("kid"));
        Press("Jump");
        Play(0.1f);
        Assert.False(Shown("kid"));
        Assert.False(trigger.IsActive());
        Assert.Equal(GS.GAME, State);
    }

    // The new skill screen stays after its wait until the player presses.
    [Fact]
    public void NewSkillScreenWaitsForAPress()
    {
        StartTests.Build();
        Levels.Chapter(0);
        StartChapter();
        // The screen is opened directly, without picking up a skill item.
        UIHandler.Instance.NewSkill(PlayerSkills.Skill.DASH);
        GameObject screen = UIHandler.Instance.GetComponentInChildren<NewSkillUI>(true).gameObject;
        Play(2f);
        Assert.True(screen.activeSelf);
        Press("Jump");
        Play(0.1f);
        Assert.False(screen.activeSelf);
    }

    [Fact]
    public void SmokeZoneColoursTheSmokeAndThePlayersGhost()
    {
        StartTests.Build();
        Levels.Chapter(0, room =>
        {
            var box = GameScene.Add<BoxCollider2D>("Smoke", room);
            box.isTrigger = true;
            box.transform.localPosition = new Vector3(3f, 0f, 0f);
            var smoke = box.gameObject.AddComponent<SmokeColorChanger>();
            Set(smoke, "smokeColor", Color.red);
            Set(smoke, "ghostColorIndex", 2);
        });
        var ghost = GameScene.Player.GetComponentInChildren<SkeletonGhostColor>();
        // The test relies on Get returning the component's own array, so writing element 2 here
        // sets the colour for ghost index 2.
        Host.Scene.Get<Color[]>(ghost, "chapterColors")[2] = Color.blue;
        StartChapter();
        var fog = GameScene.Camera.GetComponent<UB.D2FogsPE>();
        // The fog starts white before the player reaches the zone at x = 3.
        Assert.Equal(Color.white, fog.Color);
        Move(1f, 1f);
        Play(1f);
        Assert.Equal(Color.red, fog.Color);
        // Blue is converted to Color32 to match the type of the ghost's colour.
        Assert.Equal((Color32)Color.blue, GameScene.Player.GetComponentInChildren<Spine.Unity.Examples.SkeletonGhost>().color);
        // The effects camera keeps the main camera's size as it zooms.
        GameScene.Camera.GameCamera.orthographicSize = 7f;
        Play(0.1f);
        Assert.Equal(7f, GameScene.Camera.transform.Find("Effects Camera").GetComponent<UnityEngine.Camera>().orthographicSize);
    }

    // Walks into the sign, presses Interact and returns the tutorial state after it.
    static bool OpenAtSign()
    {
        StartChapter();
        Move(1f, 0.4f);
        Play(1f);
        Press("Interact");
        Play(0.1f);
        // Returns whether Interact put the game into TUTORIAL.
        return State == GS.TUTORIAL;
    }

    [Fact]
    public void SkillAndDemoSignsOpenTheirOwnListAndJapaneseTakesTheOtherButtonPlacement()
    {
        StartTests.Build();
        // With the skill flag set, the index is read as a skill, so the DASH panel opens and the
        // normal list's panel stays off.
        SignLevel((int)PlayerSkills.Skill.DASH, skill: true);
        Assert.True(OpenAtSign());
        Assert.True(Panel("DASH Tutorial").activeSelf);
        Assert.False(Panel("Normal Tutorial 2").activeSelf);

        // The scene is rebuilt so the second sign starts from a fresh game.
        StartTests.Build();
        I2.Loc.LocalizationManager.CurrentLanguage = "Japanese";
        try
        {
            SignLevel(2, demo: true);
            Assert.True(OpenAtSign());
            GameObject panel = Panel("Demo Tutorial 2");
            Assert.True(panel.activeSelf);
            Assert.False(On(panel, "Buttons A"));
            // In Japanese the panel takes the B layout instead of the A layout.
            Assert.True(On(panel, "Buttons B"));
        }
        finally { I2.Loc.LocalizationManager.CurrentLanguage = "English"; }
    }

    [Fact]
    public void SignBeyondTheTutorialListsOpensNothing()
    {
        StartTests.Build();
        // The index equals the list's count, one past its last entry, so no panel opens.
        SignLevel(GameScene.Tutorials);
        Assert.False(OpenAtSign());
        Press("Jump");
        Play(0.2f);
        // The game did not enter TUTORIAL, so Jump still lifts the player off the ground.
        Assert.True(PlayerAt.y > 0.1f);
    }

    [Fact]
    public void TenthDeathShowsTheExtraSpawnTutorialOnce()
    {
        StartTests.Build();
        Levels.Chapter(0);
        StartChapter();
        GameObject panel = Panel("Demo Tutorial " + (int)DemoTutorials.DEMO_EXTRA_SPAWN);
        for (int i = 1; i <= 11; i++)
        {
            // Each loop holds Suicide for 0.6 s and waits 3 s, which is one death plus the
            // respawn.
            Host.Pad.Hold("Suicide", 1f, 0.6f);
            Play(3f);
            Assert.Equal(i, PlayerStatsHandler.Instance.GetCurrentDeathCount());
            // The panel shows on the tenth death only, not the ninth or the eleventh.
            Assert.Equal(i == 10, panel.activeSelf);
            // Submit closes the panel when it is shown.
            Press("UISubmit");
            Play(0.2f);
        }
    }
}
