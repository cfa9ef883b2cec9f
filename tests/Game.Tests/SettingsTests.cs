/*
 * Drives the settings, controls, language and skins menus and the debug keys with script lines
 * passed to Program.Step. A line is "wait" with seconds, an action name with an optional axis
 * value, or "key" with a key name and an optional hold time. Each test checks the live effect,
 * such as FMOD bus volumes, screen mode, PlayerPrefs, key glyph sprites, the I2 Localization
 * language or the Spine skin the player wears. Several then restart with Host.Engine.Reset and
 * GameScene.Build to check that the value comes back. Tests that change the static I2 language set
 * en-US again, leaving English for the tests that follow.
 */
using System;
using System.IO;
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

/// <summary>
/// Tests in the Host collection do not run in parallel, because they share one static engine, the
/// singletons and PlayerPrefs.
/// </summary>
[Collection("Host")]
public class SettingsTests
{
    // Into the settings menu from the start screen: submit, then down twice (the pad, then the S key) and submit on the main menu.
    static void OpenSettings()
    {
        StartTests.Build();
        foreach (string line in new[] { "wait 1", "UISubmit", "wait 0.5", "UIVertical -1", "wait 0.2", "key S", "wait 0.2", "UISubmit", "wait 0.5" }) Program.Step(line);
        // activeInHierarchy requires the settings menu and every parent to be active, not only its
        // own flag.
        Assert.True(GameScene.SettingsMenu.gameObject.activeInHierarchy);
    }

    /// <summary>
    /// The object the Unity EventSystem has focused; the tests compare its name with the row they
    /// expect.
    /// </summary>
    static GameObject Selected => EventSystem.current.currentSelectedGameObject;
    /// <summary>
    /// Sends the axis line the given number of times, waiting 0.2 s after each, so each call counts
    /// as that many separate steps.
    /// </summary>
    static void Move(string axis, float value, int times = 1) { for (int i = 0; i < times; i++) { Program.Step(axis + " " + value); Program.Step("wait 0.2"); } }
    /// <summary>
    /// Finds a named row under the settings menu and returns its component of type T.
    /// </summary>
    static T Row<T>(string name) => GameScene.SettingsMenu.transform.Find(name).GetComponent<T>();
    /// <summary>
    /// Reads the volume of an FMOD bus through RuntimeManager.GetBus; the result code of getVolume
    /// is ignored.
    /// </summary>
    static float Bus(string path) { RuntimeManager.GetBus(path).getVolume(out float v); return v; }

    [Fact]
    public void SettingsChangeByThePadAndKeepAcrossARestart()
    {
        OpenSettings();
        // Master Volume has focus when the menu opens.
        Assert.Equal("Master Volume", Selected.name);
        // Two steps left end with the master bus at 0.7. After the restart the slider reads 14 for
        // that volume.
        Move("UIHorizontal", -1, 2);
        Assert.Equal(0.7f, Bus("bus:/Master"), 3);
        // Three steps down reach Timer, and one step right turns it on. Five more steps reach
        // SkipCutscenes, and a submit turns it on.
        Move("UIVertical", -1, 3);
        Assert.Equal("Timer", Selected.name);
        Move("UIHorizontal", 1);
        Assert.True(GameOptions.Instance.GetShowTimer());
        Move("UIVertical", -1, 5);
        Assert.Equal("SkipCutscenes", Selected.name);
        Program.Step("UISubmit");
        Assert.True(GameOptions.Instance.GetSkipCutscenes());

        // The data path is read before the restart so the check after it can show that
        // GAME_DATA_PATH is unchanged.
        string data = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
        Host.Engine.Reset();
        GameScene.Build();
        Host.Engine.Run(1f);
        // Master volume is back at 0.7 right after startup, before any menu opens.
        Assert.Equal(0.7f, Bus("bus:/Master"), 3);
        Assert.Equal(data, Environment.GetEnvironmentVariable("GAME_DATA_PATH"));
        GameScene.SettingsMenu.OpenMenu();
        Host.Engine.Run(0.1f);
        // The slider pairs 14 with the 0.7 bus volume, just as the next test pairs 20 with a
        // volume of 1.
        Assert.Equal(14f, Row<SliderButton>("Master Volume").GetComponentInChildren<UnityEngine.UI.Slider>().value);
        Assert.True(Row<MenuToggleButton>("SkipCutscenes").GetCurrentSelectionIndex() == 1);
        Assert.Equal("On", GameScene.SettingsMenu.transform.Find("Timer/Value").GetComponent<TMPro.TMP_Text>().text);
    }

    /// <summary>
    /// Puts focus on a row directly, skipping navigation, then steps one frame so the menu sees the
    /// change.
    /// </summary>
    static void Select(string row) { EventSystem.current.SetSelectedGameObject(GameScene.SettingsMenu.transform.Find(row).gameObject); Host.Engine.Step(); }

    [Fact]
    public void EachRowKeepsToItsRangeAndAppliesItsValue()
    {
        OpenSettings();
        // Twenty steps left go past the lowest master volume. The bus then holds 0.0001 while the
        // stored MasterVol pref is 0, and the -1 default makes a missing key fail.
        Move("UIHorizontal", -1, 20);
        Assert.Equal(0.0001f, Bus("bus:/Master"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("MasterVol", -1));
        Select("Music Volume");
        // Six steps right bring music to full: a bus volume of 1, and a slider value of 20 in the
        // in-game settings copy under MenuHandler. The Game bus stays at 0.8.
        Move("UIHorizontal", 1, 6);
        Assert.Equal(1f, Bus("bus:/Master/Music"));
        Assert.Equal(0.8f, Bus("bus:/Master/Game"), 3);
        Assert.Equal(20f, Host.Scene.Get<float>(GameScene.Root.transform.Find("MenuHandler/In Game Settings/Music Volume").GetComponent<SliderButton>(), "sliderValue"));

        Select("Timer");
        // Two steps right on Timer must show the timer in the game UI.
        Move("UIHorizontal", 1, 2);
        Assert.True(GameScene.Root.transform.Find("UI/Game UI/Timer").gameObject.activeSelf);
        Select("Display Mode");
        // Two steps left on Display Mode reach exclusive full screen, which is labelled
        // Fullscreen.
        Move("UIHorizontal", -1, 2);
        Assert.Equal(FullScreenMode.ExclusiveFullScreen, Screen.fullScreenMode);
        Assert.Equal("Fullscreen", GameScene.SettingsMenu.transform.Find("Display Mode/Value").GetComponent<TMPro.TMP_Text>().text);
        // One step left on Resolution and a submit apply a mode 1600 wide; after the restart its
        // height is checked as 900.
        Select("Resolution");
        Move("UIHorizontal", -1);
        Program.Step("UISubmit");
        Assert.Equal(1600, Screen.width);

        // One submit on each of these rows changes it from its default, and the asserts below give
        // the resulting values.
        foreach (string row in new[] { "VSync", "Restart Button", "ShowFPS", "RumblePercentage", "music" }) { Select(row); Program.Step("UISubmit"); }
        Assert.Equal(0, QualitySettings.vSyncCount);
        Assert.False(GameScene.Root.transform.Find("MenuHandler/In Game Menu/Restart Level").gameObject.activeSelf);
        Assert.True(GameScene.Root.GetComponentInChildren<FPSDisplay>().ShowFPS);
        Assert.Equal(0f, GameOptions.Instance.GetRumblePercentage());
        Assert.Equal(0, PlayerPrefs.GetInt("music"));

        Host.Engine.Reset();
        GameScene.Build();
        Host.Engine.Run(0.1f);
        Assert.False(GameScene.InGameMenu.transform.Find("Restart Level").gameObject.activeSelf); // before the settings open
        GameScene.SettingsMenu.OpenMenu();
        Host.Engine.Run(0.1f);
        Assert.Equal(0, GameOptions.Instance.GetVSync());
        Assert.True(GameScene.Root.GetComponentInChildren<FPSDisplay>().ShowFPS);
        Assert.False(GameScene.SettingsMenu.transform.Find("music").GetComponent<UnityEngine.UI.Toggle>().isOn);
        // All three toggle rows come back at selection index 0, and the screen mode and size are
        // kept.
        foreach (string row in new[] { "VSync", "Restart Button", "RumblePercentage" }) Assert.Equal(0, Row<MenuToggleButton>(row).GetCurrentSelectionIndex());
        Assert.Equal((FullScreenMode.ExclusiveFullScreen, 1600, 900), (Screen.fullScreenMode, Screen.width, Screen.height));
    }

    /// <summary>
    /// Returns the sprite name of a row's Glyph image; the tests compare these names before and
    /// after a remap.
    /// </summary>
    static string Glyph(string row) => GameScene.ControlsMenu.transform.Find(row + "/Glyph").GetComponent<UnityEngine.UI.Image>().sprite.name;
    /// <summary>
    /// Selects a keyboard row and submits so it waits for a key, then sends the given key, with 0.2
    /// s waits around it.
    /// </summary>
    static void Remap(string row, KeyCode key)
    {
        EventSystem.current.SetSelectedGameObject(GameScene.ControlsMenu.transform.Find("Keyboard/" + row).gameObject);
        Program.Step("UISubmit");
        Program.Step("wait 0.2");
        Program.Step("key " + key);
        Program.Step("wait 0.2");
    }

    [Fact]
    public void ControlsRemapAnActionToTheNextKeyAndKeepIt()
    {
        OpenSettings();
        Select("Controls");
        Program.Step("UISubmit");
        Program.Step("wait 0.2");
        // Jump has focus when the controls menu opens.
        Assert.Equal("Jump", Selected.name);
        Assert.Equal("Keyboard_32_Full", Glyph("Keyboard/Jump"));
        Remap("Jump", KeyCode.K);
        Assert.Equal("Keyboard_107_Full", Glyph("Keyboard/Jump"));
        Levels.Chapter(0);
        Levels.StartChapter(0);
        // In play, K must lift the player above y = 0.2, and holding D for half a second must
        // carry it past x = 1.
        foreach (string line in new[] { "key K", "wait 0.2" }) Program.Step(line);
        Assert.True(GameScene.Player.transform.position.y > 0.2f); // the remapped key jumps in play
        foreach (string line in new[] { "key D 0.5", "wait 0.5" }) Program.Step(line);
        Assert.True(GameScene.Player.transform.position.x > 1f);

        // Loading the default keyboard maps before the restart clears the live remap. So a
        // remapped Jump glyph after the restart can only come from saved data.
        var player = Rewired.ReInput.players.GetPlayer(0);
        player.controllers.maps.LoadDefaultMaps(Rewired.ControllerType.Keyboard);
        Host.Engine.Reset();
        GameScene.Build();
        Host.Engine.Run(0.1f);
        GameScene.ControlsMenu.OpenMenu();
        Host.Engine.Run(0.1f);
        Assert.Equal("Keyboard_107_Full", Glyph("Keyboard/Jump"));
        // Defaults puts the Jump glyph back to its original sprite.
        EventSystem.current.SetSelectedGameObject(GameScene.ControlsMenu.transform.Find("Keyboard/Defaults").gameObject);
        Program.Step("UISubmit");
        Assert.Equal("Keyboard_32_Full", Glyph("Keyboard/Jump"));
    }

    [Fact]
    public void ARemapTakesTheKeyFromAnotherActionAndTimesOutWithoutOne()
    {
        StartTests.Build();
        GameScene.ControlsMenu.OpenMenu();
        Host.Engine.Run(0.2f);
        // Once Jump takes X, Dash's glyph image is disabled.
        Remap("Jump", KeyCode.X);
        Assert.Equal("Keyboard_120_Full", Glyph("Keyboard/Jump"));
        Assert.False(GameScene.ControlsMenu.transform.Find("Keyboard/Dash/Glyph").GetComponent<UnityEngine.UI.Image>().enabled);

        // A joystick is connected for one step, during which the joystick Jump row must show a
        // glyph ending in _6_Full. It is disconnected again before the keyboard checks.
        Host.Pad.ConnectJoystick();
        Host.Engine.Step();
        Assert.EndsWith("_6_Full", Glyph("Joystick/Jump"));
        Host.Pad.DisconnectJoystick();

        // With KeyCode.None and a five second wait, the remap runs out of time: Run keeps its
        // glyph and the popup is closed.
        Remap("Run", KeyCode.None);
        Program.Step("wait 5");
        Assert.Equal("Keyboard_102_Full", Glyph("Keyboard/Run"));
        Assert.False(GameScene.ControlsMenu.transform.Find("Keyboard/Popup").gameObject.activeSelf);
        EventSystem.current.SetSelectedGameObject(GameScene.ControlsMenu.transform.Find("Keyboard/Defaults").gameObject);
        Program.Step("UISubmit");
        Assert.Equal("Keyboard_32_Full", Glyph("Keyboard/Jump"));
    }

    /// <summary>
    /// Returns the text of a language row's Label.
    /// </summary>
    static string Label(string row) => GameScene.LanguageMenu.transform.Find(row + "/Label").GetComponent<TMPro.TMP_Text>().text;

    [Fact]
    public void TheLanguageMenuSetsI2sLanguageAndItsTextsFollow()
    {
        OpenSettings();
        Select("Language");
        Program.Step("UISubmit");
        Program.Step("wait 0.2");
        // ENGLISH has focus first, and one step down reaches FRANCAIS.
        Assert.Equal("ENGLISH", Selected.name);
        Move("UIVertical", -1);
        Assert.Equal("FRANCAIS", Selected.name);
        // The label is overwritten with stale before the submit, so the next assert can show that
        // switching language rewrites the menu labels.
        GameScene.LanguageMenu.transform.Find("DEUTSCH/Label").GetComponent<TMPro.TMP_Text>().text = "stale";
        Program.Step("UISubmit");
        Assert.Equal(("French", "fr-FR"), (I2.Loc.LocalizationManager.CurrentLanguage, I2.Loc.LocalizationManager.CurrentLanguageCode));
        Assert.Equal("DEUTSCH", Label("DEUTSCH"));
        Host.Engine.Reset();
        GameScene.Build();
        // After the restart, this script opens the save slots menu from the start screen.
        foreach (string line in new[] { "wait 1", "UISubmit", "wait 0.5", "UIVertical 1", "wait 0.2", "UISubmit", "wait 0.3" }) Program.Step(line);
        TMPro.TMP_Text chapter = GameScene.SaveSlotsMenu.transform.Find("unlockedChapter").GetComponent<TMPro.TMP_Text>();
        Assert.Equal(("French", "Chapitre 1"), (I2.Loc.LocalizationManager.CurrentLanguage, chapter.text)); // kept, and the save slot's Localize text in it
        // Setting the code back to en-US changes the chapter text at once, which shows it follows
        // the current language.
        I2.Loc.LocalizationManager.CurrentLanguageCode = "en-US";
        Assert.Equal("Chapter 1", chapter.text);
    }

    [Fact]
    public void EveryLanguageTheMenuNamesIsShipped()
    {
        StartTests.Build();
        Host.Engine.Run(0.1f);
        var names = new System.Collections.Generic.List<string>();
        // Enum.GetValues yields the members in value order. The row named after each member sets
        // its language, and the name I2 then reports is collected.
        foreach (LanguageMenu.Language l in Enum.GetValues<LanguageMenu.Language>())
        {
            GameScene.LanguageMenu.transform.Find(l.ToString()).GetComponent<LanguageMenu>().SetLanguage();
            names.Add(I2.Loc.LocalizationManager.CurrentLanguage);
        }
        // The collected names must be these nine, in this order.
        Assert.Equal("English French German Italian Spanish Finnish Chinese Korean Japanese", string.Join(" ", names));
        // English texts must exist as a JSON file in streaming assets.
        Assert.True(File.Exists(Path.Combine(Application.streamingAssetsPath, "localizationText_en.json")));
        I2.Loc.LocalizationManager.CurrentLanguageCode = "en-US";
    }

    /// <summary>
    /// Name of the Spine skin on the player's skeleton.
    /// </summary>
    static string Worn => GameScene.Player.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().Skeleton.Skin.Name;
    /// <summary>
    /// Sprite name of a skin tile, which the tests compare with Selected, Not Selected or Locked.
    /// </summary>
    static string Shown(int skin) => GameScene.SkinsMenu.transform.Find("Skin " + skin).GetComponent<UnityEngine.UI.Image>().sprite.name;

    [Fact]
    public void TheSkinMenuWearsAnUnlockedSkinAndRefusesALockedOne()
    {
        OpenSettings();
        // Skin 2 is marked acquired in the current save, while skin 1 stays locked.
        PlayerDataHandler.Instance.GetCurrentSaveFile().acquiredSkins[2] = true;
        Select("Skins");
        Program.Step("UISubmit");
        Program.Step("wait 0.2");
        Assert.Equal(("Skin 0", "Selected", "Locked", "Not Selected"), (Selected.name, Shown(0), Shown(1), Shown(2)));
        Move("UIHorizontal", 1);
        // Submitting on the locked skin 1 leaves sockman_skin0 on the player.
        Program.Step("UISubmit");
        Assert.Equal("sockman_skin0", Worn);
        Move("UIHorizontal", 1);
        Assert.Equal("Skin 2", Selected.name);
        Program.Step("UISubmit");
        Assert.Equal("sockman_skin2", Worn);
        // The choice is stored as the save's currentSkinIndex, and the tiles swap their Selected
        // state.
        Assert.Equal(2, PlayerDataHandler.Instance.GetCurrentSaveFile().currentSkinIndex);
        Assert.Equal(("Not Selected", "Selected"), (Shown(0), Shown(2)));
    }

    // A chapter level with a second level start, SaveSpawn and all, at x = 10, and a SpawnPointLoader for both SaveSpawns.
    static void PlayDebugLevel(bool debug)
    {
        StartTests.Build();
        // Debug buttons are set before the level is built and started.
        GameOptions.Instance.useDebugButtons = debug;
        Levels.Chapter(0, room =>
        {
            var second = GameScene.Add<Checkpoint>("Room 1", room);
            second.transform.localPosition = new Vector3(10f, 0f, 0f);
            Host.Scene.Set(second, "levelIndex", 1);
            second.spawnPos = GameScene.Make("SaveSpawn", second.transform, typeof(BoxCollider2D), typeof(SaveSpawn)).transform;
            var loader = GameScene.Add<SpawnPointLoader>("SpawnPointLoader", room);
            Host.Scene.Set(loader, "saveSpawns", new System.Collections.Generic.List<SaveSpawn> { room.Find("SaveSpawn").GetComponent<SaveSpawn>(), second.spawnPos.GetComponent<SaveSpawn>() });
        });
        Host.Engine.Run(1f);
        Levels.StartChapter(0);
        Host.Engine.Run(0.5f);
    }

    [Fact]
    public void DebugToolsWorkFromTheRunningGame()
    {
        PlayDebugLevel(true);
        // The test switches the current directory to a temp folder for the P key and then restores
        // it, and expects both screenshots in that folder.
        string cwd = Directory.GetCurrentDirectory(), shots = Directory.CreateTempSubdirectory().FullName;
        Directory.SetCurrentDirectory(shots);
        Program.Step("key P");
        Directory.SetCurrentDirectory(cwd);
        Assert.True(File.Exists(Path.Combine(shots, "screenshot_hd.png")) && File.Exists(Path.Combine(shots, "screenshot_4k.png")));

        // Keypad2 must take the player to the second level start, past x = 9.
        Program.Step("key Keypad2");
        Assert.True(Levels.RunUntil(() => GameManager.Instance.IsGameState(GameManager.GameState.GAME) && GameScene.Player.transform.position.x > 9f, 5f));

        // Level Select opens a menu in the INGAMEMENU state with the Level row focused. Stepping
        // right gives 1 and then 0, wrapping after the last of the two levels, and submitting 0
        // brings the player back near x = 0.
        Program.Step("Level Select");
        Program.Step("wait 0.2");
        Assert.Equal(GameManager.GameState.INGAMEMENU, GameManager.Instance.gameState);
        Assert.Equal("Level", Selected.name);
        var level = GameScene.LevelSelectMenu.transform.Find("Level/Value").GetComponent<TMPro.TMP_Text>();
        Move("UIHorizontal", 1);
        Assert.Equal("1", level.text);
        Move("UIHorizontal", 1);
        Assert.Equal("0", level.text);
        Program.Step("UISubmit");
        Assert.True(Levels.RunUntil(() => GameManager.Instance.IsGameState(GameManager.GameState.GAME) && GameScene.Player.transform.position.x < 1f, 5f));

        // H and then L must show the loc test canvas reading Chapter 2, and Alpha3 must set the
        // language to German.
        Program.Step("key H");
        Program.Step("key L");
        var text = GameScene.Root.transform.Find("UI/Loc Test Canvas/Text").GetComponent<TMPro.TMP_Text>();
        Assert.True(text.isActiveAndEnabled);
        Assert.Equal("Chapter 2", text.text);
        Program.Step("key Alpha3");
        Assert.Equal("German", GameScene.Root.transform.Find("UI/Loc Test Canvas/Language Debug").GetComponent<TMPro.TMP_Text>().text);
        I2.Loc.LocalizationManager.CurrentLanguageCode = "en-US";
    }

    [Fact]
    public void DebugKeysDoNothingWithDebugButtonsOff()
    {
        PlayDebugLevel(false);
        // The empty temp folder checked below shows that P wrote no screenshot.
        string cwd = Directory.GetCurrentDirectory(), shots = Directory.CreateTempSubdirectory().FullName;
        Directory.SetCurrentDirectory(shots);
        // The final two second wait gives any of these actions time to take effect before the
        // checks.
        foreach (string line in new[] { "key P", "key Keypad2", "Level Select", "key H", "key Alpha3", "wait 2" }) Program.Step(line);
        Directory.SetCurrentDirectory(cwd);
        Assert.Empty(Directory.GetFiles(shots));
        Assert.True(GameScene.Player.transform.position.x < 1f);
        Assert.Equal(GameManager.GameState.GAME, GameManager.Instance.gameState);
        Assert.False(GameScene.Root.transform.Find("UI/Loc Test Canvas").gameObject.activeSelf);
        Assert.Equal("English", I2.Loc.LocalizationManager.CurrentLanguage);
    }

    [Fact]
    public void TheLocalizationTestCanvasStepsThroughTextsAndTutorials()
    {
        StartTests.Build();
        // The canvas is switched on directly, without debug keys.
        GameOptions.Instance.ToggleLocTestCanvas();
        Host.Engine.Run(0.1f);
        Transform canvas = GameScene.Root.transform.Find("UI/Loc Test Canvas");
        var text = canvas.Find("Text").GetComponent<TMPro.TMP_Text>();
        // Two K presses leave the text empty, and J then shows Chapter 1.
        foreach (string line in new[] { "key K", "key K" }) Program.Step(line);
        Assert.Equal("", text.text);
        Program.Step("key J");
        Assert.Equal("Chapter 1", text.text);
        // T shows the tutorials at Tutorial 0, K moves to Tutorial 1, and a second T swaps to the
        // dialogs.
        Program.Step("key T");
        Assert.True(canvas.Find("Tutorials").gameObject.activeSelf && canvas.Find("Tutorial 0").gameObject.activeSelf);
        Program.Step("key K");
        Assert.True(canvas.Find("Tutorial 1").gameObject.activeSelf && !canvas.Find("Tutorial 0").gameObject.activeSelf);
        Program.Step("key T");
        Assert.True(canvas.Find("Dialogs").gameObject.activeSelf && !canvas.Find("Tutorials").gameObject.activeSelf);
    }
}
