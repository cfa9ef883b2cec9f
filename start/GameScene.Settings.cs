// The settings menu of the persistent scene: audio, game options, display, controls, language and skins, opened
// from the main menu; the debug tools beside the managers.
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameScene
{
    /// <summary>
    /// Public so the skins, language and controls menus can reopen it when they are cancelled.
    /// </summary>
    public static Menu SettingsMenu;

    /// <summary>
    /// Places a button in column 0, `row` units down, so row 3 sits at (0, -3). A click listener is
    /// added only when one is given.
    /// </summary>
    static Button Row(string name, Transform parent, int row, UnityAction click = null)
    {
        var b = At(name, parent, 0, -row).AddComponent<Button>();
        if (click != null) b.onClick.AddListener(click);
        return b;
    }

    // A toggle row: MenuToggleButton with its Off and On objects, the option script, and a submit that changes it.
    static MenuToggleButton Toggle(string name, Transform parent, int row, Func<MenuToggleButton, UnityAction> click, params Type[] others)
    {
        // Row gets no click here, so the only listener is the one `click(t)` builds, and it
        // receives the toggle itself so it can read or change its selection.
        var t = Row(name, parent, row).gameObject.AddComponent<MenuToggleButton>();
        Set(t, "gameobjectOff", Off("Off", t.transform));
        Set(t, "gameobjectOn", Off("On", t.transform));
        // The extra components must exist before `click(t)` runs on the next line. The VSync row's
        // `t.GetComponent<SetVsync>()` is evaluated right then, not at click time.
        foreach (Type o in others) t.gameObject.AddComponent(o);
        t.GetComponent<Button>().onClick.AddListener(click(t));
        return t;
    }

    /// <summary>
    /// The settings rows run down column 0: volumes 0–2, timer 3, VSync 4, display 5, resolution 6,
    /// restart 7, the ten options 8–17, the other game's controls 18–20, then controls 21, language
    /// 22 and skins 23.
    /// </summary>
    static void AddSettings()
    {
        Transform r = Root.transform, handler = r.Find("MenuHandler");
        var ui = r.Find("UI").GetComponent<UIHandler>();
        SettingsMenu = Add<Menu>("Settings Menu", handler);
        SettingsMenu.gameObject.SetActive(false);
        Transform s = SettingsMenu.transform;
        // The main menu's settings button sits at (0, -2), between save slots at (0, 1) and stats
        // at (0, -4).
        Row("Settings", MainMenu.transform, 2, () => { MainMenu.CloseMenu(); SettingsMenu.OpenMenu(); });
        SettingsMenu.OnCancelPress.AddListener(() => { SettingsMenu.CloseMenu(); MenuHandler.Instance.OpenMainMenu(); });

        // Audio: one slider row per bus here, and the in-game menu's copy.
        var audio = Add<AudioSettings>("AudioSettings", r);
        // A second holder for the volume sliders. Its rows bind to the fields ending in "2".
        var inGame = Off("In Game Settings", handler);
        string[] names = { "Master", "Music", "GameSFX" };
        Action<float>[] apply = { audio.SetMasterVolume, audio.SetMusicVolume, audio.SetSfxVolume };
        // Three buses times two copies gives six sliders. `names` and `apply` are matched by
        // index. For example, i = 1 and copy = 1 places "Music Volume" in the in-game copy and
        // sets the field "MusicVolSlider2".
        for (int i = 0; i < 3; i++)
            for (int copy = 0; copy < 2; copy++)
            {
                var slider = Row(names[i] + " Volume", copy == 0 ? s : inGame.transform, i).gameObject.AddComponent<SliderButton>();
                // The slider runs from Slider's default minimum of 0 up to 20.
                Add<Slider>("Slider", slider.transform).maxValue = 20;
                // Wrapping `apply[i]` in a new UnityAction takes the delegate now, so the listener
                // does not depend on the loop variable later.
                slider.UpdateValue.AddListener(new UnityAction<float>(apply[i]));
                Set(audio, names[i] + "VolSlider" + (copy == 0 ? "" : "2"), slider);
            }
        // Child 0 of `s` is the Master Volume row, the first object created under the settings
        // menu.
        SettingsMenu.OnOpen.AddListener(() => EventSystem.current.SetSelectedGameObject(s.GetChild(0).gameObject));

        // Game options: the timer as a SelectionButton, the others as MenuToggleButton rows.
        var timer = Row("Timer", s, 3).gameObject.AddComponent<SelectionButton>();
        timer.gameObject.AddComponent<Animator>();
        Set(timer, "selections", new[] { "Off", "On" });
        Set(timer, "selectionText", Text("Value", timer.transform));
        timer.OnSetSelection.AddListener(ui.ShowTimer);
        // Before it shows, the timer reads the saved option: shown means index 1 ("On"), hidden
        // means 0.
        timer.GetSelections.AddListener(() => timer.SetSelection(GameOptions.Instance.GetShowTimer() ? 1 : 0));
        Toggle("VSync", s, 4, t => t.GetComponent<SetVsync>().SetVsyncCount, typeof(SetVsync));
        var display = Row("Display Mode", s, 5).gameObject.AddComponent<DisplayModeButton>();
        Set(display, "selectionText", Text("Value", display.transform));
        Set(display, "selections", new I2.Loc.LocalizedString[] { "Fullscreen", "Borderless", "Windowed" });
        var resolution = Row("Resolution", s, 6).gameObject.AddComponent<ResolutionButton>();
        Set(resolution, "resolutionText", Text("Value", resolution.transform));
        // The resolution list starts empty here.
        Set(resolution, "resolutionList", new System.Collections.Generic.List<string>());
        resolution.GetComponent<Button>().onClick.AddListener(resolution.SetResolution);
        // The in-game menu's Restart Level row must already exist under the handler. If it does
        // not, Find returns null and `.gameObject` throws.
        GameObject restart = handler.Find("In Game Menu/Restart Level").gameObject;
        // Submitting flips the toggle's own Off/On display, and SuicideControlButton shows or
        // hides the in-game restart row found above.
        Toggle("Restart Button", s, 7, t => () => { t.ChangeSelection(); t.GetComponent<SuicideControlButton>().ToggleGameObjectActive(); }, typeof(SuicideControlButton));
        Set(s.Find("Restart Button").GetComponent<SuicideControlButton>(), "restartMenuButton", restart);
        var fps = Add<FPSDisplay>("FPS Display", ui.transform);
        // The position in this array sets both the row (8 + i) and the settings button type (i +
        // 1). "SkipCutscenes" is row 8, type 1, and "ShockwaveEffect" is row 17, type 10.
        string[] options = { "SkipCutscenes", "ShowFPS", "Screenshake", "DashDirection", "ExtraSpawnPoints", "ShowParticles", "RumblePercentage", "ShowSmokeEffect", "SpeedrunMode", "ShockwaveEffect" };
        for (int i = 0; i < options.Length; i++)
        {
            // Copied into a variable declared inside the loop body, so each closure keeps its own
            // key. The shared `i` would not do this.
            string key = options[i];
            var row = Toggle(key, s, 8 + i, t => () =>
            {
                t.ChangeSelection();
                // ShowFPS flips the FPS display instead of setting an option. RumblePercentage
                // stores the selection index itself. Every other key stores whether index 1 is
                // selected.
                if (key == "ShowFPS") fps.ToggleFPS();
                else if (key == "RumblePercentage") GameOptions.Instance.SetRumblePercentage(t.GetCurrentSelectionIndex());
                else GameOptions.Instance.SetOption(key, t.GetCurrentSelectionIndex() == 1);
            }, typeof(SettingsButton));
            Set(row.GetComponent<SettingsButton>(), "settingsButtonType", i + 1); // SettingsButtonType from HIDE_CUTSCENES on
        }

        // The other game's options: music and sound toggles and a volume slider.
        var om = Add<OptionsManager>("OptionsManager", r);
        foreach (string n in new[] { "music", "sounds" })
        {
            // Written in full because the bare name Toggle here means this class's Toggle method.
            // Music goes at row 18 and sounds at row 19, just below the last option row.
            var toggle = At(n, s, 0, n == "music" ? -18 : -19).AddComponent<UnityEngine.UI.Toggle>();
            // Both toggles start on.
            toggle.isOn = true;
            Set(om, n + "ToggleButton", toggle);
        }
        Set(om, "volumeSlider", At("Volume", s, 0, -20).AddComponent<Slider>());
        AddControls(handler, s);
        AddLanguages(handler, s);
        AddSkins(handler, s);
        AddDebugTools(r, handler, ui);
    }

    // Debug tools (working while GameOptions.useDebugButtons is on): the screenshotter, the localization test canvas that
    // GameOptions toggles, the language debug text and the level select that MenuController opens.
    public static Menu LevelSelectMenu;
    static void AddDebugTools(Transform r, Transform handler, UIHandler ui)
    {
        Make("Screenshotter", r, typeof(Screenshotter));
        GameObject canvas = Off("Loc Test Canvas", ui.transform);
        // GameOptions gets the canvas so it can show or hide it.
        Set(r.Find("GameOptions").GetComponent<GameOptions>(), "locTestCanvas", canvas);
        var tester = canvas.AddComponent<LocalizeDebugTester>();
        Set(tester, "text", Text("Text", canvas.transform));
        // One localized chapter title per chapter: i = 0 gives "Menu/Chapters/CHAPTER 1".
        Set(tester, "localizedString", Many(Chapters, i => (I2.Loc.LocalizedString)("Menu/Chapters/CHAPTER " + (i + 1))));
        Set(tester, "dialogs", Make("Dialogs", canvas.transform));
        Set(tester, "tutorials", Off("Tutorials", canvas.transform));
        // Two popups, named "Tutorial 0" and "Tutorial 1".
        Set(tester, "tutorialPopups", Many(2, i => Off("Tutorial " + i, canvas.transform)));
        var menus = r.Find("MenuController").GetComponent<MenuController>();
        Set(menus, "languageDebugText", Text("Language Debug", canvas.transform));

        LevelSelectMenu = Add<Menu>("Level Select", handler);
        LevelSelectMenu.gameObject.SetActive(false);
        var level = Row("Level", LevelSelectMenu.transform, 0).gameObject.AddComponent<LevelSelectButton>();
        Set(level, "levelSelectionText", Text("Value", level.transform));
        // Closes the level select before loading the level chosen by the row.
        level.GetComponent<Button>().onClick.AddListener(() => { LevelSelectMenu.CloseMenu(); level.LoadLevel(); });
        // The row is selected when the menu opens so that submit reaches it at once.
        menus.levelSelect.AddListener(() => { LevelSelectMenu.OpenMenu(); EventSystem.current.SetSelectedGameObject(level.gameObject); });
    }

    // Skins: a button per skin of the save (seven a row) and the preview skeleton.
    public static Menu SkinsMenu;
    static void AddSkins(Transform handler, Transform settings)
    {
        SkinsMenu = Add<Menu>("Skin Menu", handler);
        SkinsMenu.gameObject.SetActive(false);
        Row("Skins", settings, 23, () => { SettingsMenu.CloseMenu(); SkinsMenu.OpenMenu(); });
        // Cancel returns to the settings menu, not the main menu.
        SkinsMenu.OnCancelPress.AddListener(() => { SkinsMenu.CloseMenu(); SettingsMenu.OpenMenu(); });
        var menu = SkinsMenu.gameObject.AddComponent<SkinMenu>();
        var preview = Add<Spine.Unity.SkeletonGraphic>("Preview", SkinsMenu.transform);
        Set(menu, "skinLocked", Pic("Locked"));
        // All skin buttons share the single preview skeleton.
        Set(menu, "skinButtons", Many(21, i => // the 21 skins a SaveData holds
        {
            // Seven buttons per row: skin 9 sits at column 2, row -1, and skin 20 at column 6, row
            // -2.
            var b = At("Skin " + i, SkinsMenu.transform, i % 7, -(i / 7)).AddComponent<SkinButton>();
            b.gameObject.AddComponent<Image>();
            b.gameObject.AddComponent<Button>().onClick.AddListener(b.SelectSkin);
            Set(b, "skinIndex", i);
            Set(b, "skeletonAnimation", preview);
            Set(b, "selectedSprite", Pic("Selected"));
            Set(b, "notSelectedSprite", Pic("Not Selected"));
            return b;
        }));
    }

    // Languages: a row per language the menu names, its label an I2 Localize text whose term is the label.
    public static Menu LanguageMenu;
    static void AddLanguages(Transform handler, Transform settings)
    {
        LanguageMenu = Add<Menu>("Language Menu", handler);
        LanguageMenu.gameObject.SetActive(false);
        // Language is row 22 of the settings, between controls and skins.
        Row("Language", settings, 22, () => { SettingsMenu.CloseMenu(); LanguageMenu.OpenMenu(); });
        LanguageMenu.OnCancelPress.AddListener(() => { LanguageMenu.CloseMenu(); SettingsMenu.OpenMenu(); });
        foreach (LanguageMenu.Language l in Enum.GetValues<LanguageMenu.Language>())
        {
            // Each row gets its own LanguageMenu component and sits at the language's enum value,
            // so rows follow the enum's numbers.
            var row = Row(l.ToString(), LanguageMenu.transform, (int)l).gameObject.AddComponent<LanguageMenu>();
            Set(row, "languageIndex", l);
            row.GetComponent<Button>().onClick.AddListener(row.SetLanguage);
            Text("Label", row.transform).text = l.ToString();
            row.transform.Find("Label").gameObject.AddComponent<I2.Loc.Localize>();
        }
        // Child 0 is the row created first, which belongs to the first enum value.
        LanguageMenu.OnOpen.AddListener(() => EventSystem.current.SetSelectedGameObject(LanguageMenu.transform.GetChild(0).gameObject));
    }

    // Controls: a page per controller type, a row per action showing its key or button, submit to remap it.
    public static Menu ControlsMenu;
    static void AddControls(Transform handler, Transform settings)
    {
        Rewired.ReInput.userDataStore.Load();
        ControlsMenu = Add<Menu>("Controls Menu", handler);
        ControlsMenu.gameObject.SetActive(false);
        Row("Controls", settings, 21, () => { SettingsMenu.CloseMenu(); ControlsMenu.OpenMenu(); });
        ControlsMenu.OnCancelPress.AddListener(() => { ControlsMenu.CloseMenu(); SettingsMenu.OpenMenu(); });
        // A trailing + or - marks one pole of a single axis action. The two Move Horizontal
        // entries give one action bound in both directions.
        string[] actions = { "Jump", "Dash", "Run", "Stomp", "Glide", "WallGrab", "Interact", "Suicide", "Move Horizontal+", "Move Horizontal-" };
        foreach (var type in new[] { Rewired.ControllerType.Keyboard, Rewired.ControllerType.Joystick })
        {
            var page = Add<ControlsSettings>(type.ToString(), ControlsMenu.transform);
            // The keyboard page sits at x 0 and the joystick page beside it at x 2.
            page.transform.localPosition = new Vector3(type == Rewired.ControllerType.Keyboard ? 0 : 2, 0, 0);
            Set(page, "selectedControllerType", type);
            page.statusUIText = Text("Status", page.transform);
            page.controllerNameUIText = Text("Controller", page.transform);
            page.popup = Off("Popup", page.transform);
            for (int i = 0; i < actions.Length; i++)
            {
                var b = Row(actions[i], page.transform, i).gameObject.AddComponent<ControlButton>();
                // "Move Horizontal-" becomes the action "Move Horizontal" with the Negative pole.
                // "Jump" has no trailing mark, so it stays "Jump" with the Positive pole.
                b.actionName = actions[i].TrimEnd('+', '-');
                b.axisType = actions[i].EndsWith("-") ? Rewired.Pole.Negative : Rewired.Pole.Positive;
                b.selectedControllerType = type;
                b.buttonImage = Add<Image>("Glyph", b.transform);
                // The label keeps the + or - so the two horizontal rows can be told apart.
                Text("Name", b.transform).text = actions[i];
                // The popup is shown before the remap starts.
                b.GetComponent<Button>().onClick.AddListener(() => { page.popup.SetActive(true); b.SetNewButton(); });
            }
            // The Defaults row comes after the last action, at row 10, and loads the default maps
            // for this page's controller type.
            Row("Defaults", page.transform, actions.Length, type == Rewired.ControllerType.Keyboard ? page.LoadDefaultKeyboardMaps : page.LoadDefaultJoystickMaps);
        }
        // This path works because each page is named after its controller type and each row after
        // its action.
        ControlsMenu.OnOpen.AddListener(() => EventSystem.current.SetSelectedGameObject(ControlsMenu.transform.Find("Keyboard/Jump").gameObject));
    }
}
