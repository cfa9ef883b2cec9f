// The game's persistent scene as Unity would load it: the real classes, each on its GameObject with the components the code
// expects beside it, holding only the references and values that the code reads. Objects wake in hierarchy order.
using System;
using System.Linq;
using BeautifyEffect;
using Com.LuisPedroFonseca.ProCamera2D;
using I2.Loc;
using Rewired.Integration.UnityUI;
using Spine.Unity;
using Spine.Unity.Examples;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using UnityEngine.Video;
using Utilities;

public static partial class GameScene
{
    /// <summary>
    /// Chapters and DarkChapters set the length of the per-chapter arrays built here, which are
    /// indexed from 0. For example, with 7 chapters the scene names run from "Chapter1" at index 0
    /// to "Chapter7" at index 6. AddStory later appends the prologue as index Chapters, which is 7.
    /// </summary>
    public const int Chapters = 7, DarkChapters = 3;
    /// <summary>
    /// Build creates Root inactive and activates it last, so the Awake of each component added
    /// beneath it waits until every field has been filled.
    /// </summary>
    public static GameObject Root;
    /// <summary>
    /// These are static handles that the other partial parts read after Build assigns them, for
    /// example AddStory's use of MainMenu and ChapterSelectMenu.
    /// </summary>
    public static Menu StartMenu, MainMenu, ChapterSelectMenu;
    public static Player Player;
    public static ProCamera2D Camera;
    /// <summary>
    /// AddStory replaces ChapterRooms with the longer array that Plus returns, so these fields
    /// always match what GameManager holds.
    /// </summary>
    public static ProCamera2DRooms[] ChapterRooms, DarkChapterRooms;
    public static ChapterStart[] SpawnPositions, DarkSpawnPositions;

    // A GameObject under parent with the given components.
    public static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        // Passing false for worldPositionStays leaves the child at local position zero under its
        // parent, which At then overrides.
        go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    /// <summary>
    /// Any extra component types are added first and T is added last. The method returns the T
    /// component, not its GameObject.
    /// </summary>
    public static T Add<T>(string name, Transform parent, params Type[] others) where T : Component => Make(name, parent, others).AddComponent<T>();
    /// <summary>
    /// Off creates the object inactive, so it stays hidden until the code that owns it shows it.
    /// </summary>
    static GameObject Off(string name, Transform parent) { GameObject g = Make(name, parent); g.SetActive(false); return g; }
    static GameObject At(string name, Transform parent, float x, float y) { GameObject g = Make(name, parent); g.transform.localPosition = new Vector3(x, y, 0); return g; }
    static TextMeshProUGUI Text(string name, Transform parent) => Add<TextMeshProUGUI>(name, parent);
    static T[] Many<T>(int n, Func<int, T> make) => Enumerable.Range(0, n).Select(make).ToArray();
    /// <summary>
    /// Field names are plain strings, so each one has to match the target class's field name
    /// exactly.
    /// </summary>
    static void Set(object target, string field, object value) => Host.Scene.Set(target, field, value);
    /// <summary>
    /// The sprite is a blank 1x1 texture with its pivot at zero; only its name tells the sprites
    /// apart.
    /// </summary>
    static Sprite Pic(string name) { var sp = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero); sp.name = name; return sp; }
    /// <summary>
    /// Plus reads the array, appends one item and writes a new array back. For example, a 7-long
    /// chapterRooms becomes 8 long with the new item at index 7. Holders of the old array still see
    /// 7 items, so callers keep the returned array.
    /// </summary>
    static T[] Plus<T>(object target, string field, T more) { T[] a = Host.Scene.Get<T[]>(target, field).Append(more).ToArray(); Set(target, field, a); return a; }
    static SceneField Scene(string name) { var s = new SceneField(); Set(s, "sceneName", name); return s; }
    /// <summary>
    /// The names are split on single spaces and each one is parsed with Enum.Parse, which throws on
    /// an unknown or empty name. This is why a double space or a trailing space in the list would
    /// throw.
    /// </summary>
    static Player.PlayerState[] States(string names) => names.Split(' ').Select(Enum.Parse<Player.PlayerState>).ToArray();

    public static void Build()
    {
        Root = new GameObject("Persistent Scene");
        // While Root is inactive, adding components does not run their Awake; Awake runs only at
        // Root.SetActive(true) at the end of Build.
        Root.SetActive(false);
        Transform r = Root.transform;

        // Managers: input and music first, as GameManager's Awake uses them.
        Add<InputController>("InputController", r);
        var music = Add<MusicHandler>("MusicHandler", r);
        // Each field gets "event:/" plus its own name, so menuSong becomes "event:/menuSong".
        foreach (string f in "menuSnapshot inGameMenuSnapshot menuSong introSong introAmbient introMachineSong sockScreenSong".Split(' ')) Set(music, f, "event:/" + f);
        // Index i holds chapter i + 1, so index 0 is "event:/Music/Chapter1". AddStory appends a
        // prologue entry to each of these three lists.
        Set(music, "chapterSongs", Many(Chapters, i => "event:/Music/Chapter" + (i + 1)));
        Set(music, "cinematicSongs", Many(Chapters, i => "event:/Music/Cinematic" + (i + 1)));
        Set(music, "chapterAmbiences", Many(Chapters, i => "event:/Ambience/Chapter" + (i + 1)));
        Add<GameOptions>("GameOptions", r);
        var gm = Add<GameManager>("GameManager", r);
        Add<PlayerDataHandler>("PlayerDataHandler", r, typeof(LocalizationParamsManager));
        var stats = Add<PlayerStatsHandler>("PlayerStatsHandler", r);
        Add<DatabaseHandler>("DatabaseHandler", r);
        Add<ChallengeHandler>("ChallengeHandler", r);
        Add<LocalizationManager>("LocalizationManager", r);
        Add<PlayerSkills>("PlayerSkills", r);
        Add<TutorialHandler>("TutorialHandler", r);
        var platform = Add<GamePlatformHandler>("GamePlatformHandler", r, typeof(SteamHandler));
        // The EOS component sits on the platform handler's own GameObject and is also stored in
        // its field.
        Set(platform, "eosSDKComponent", platform.gameObject.AddComponent<EOSSDKComponent>());
        var particles = Add<ParticleController>("ParticleController", r);
        // Each particle system gets a child named after it, and the array follows the order of the
        // comma list.
        particles.Particles = "Damage,Explosion,Dust,PlayerSpawnParticle,LevelEnd".Split(',').Select(n => Add<ParticleSystem>(n, particles.transform)).ToArray();

        var info = ScriptableObject.CreateInstance<ChapterInfo>();
        // chapterIndex counts from zero while the names count from one, so index 0 is named
        // "Chapter 1". Every chapter gets the same 600-second challenge time.
        info.chapterInfos = Many(Chapters, i => new ChapterInfo.ChapterInfoData { name = "Chapter " + (i + 1), chapterIndex = i, challengeTime = 600f });
        // Dark chapter indices also start at 0, so chapterIndex alone cannot tell a dark chapter
        // from a normal one.
        info.darkChapterInfos = Many(DarkChapters, i => new ChapterInfo.ChapterInfoData { name = "Dark Chapter " + (i + 1), chapterIndex = i, challengeTime = 600f });
        gm.chapterInfo = info;
        // The chained assignment makes gm and GameScene share one array until AddStory replaces
        // both through Plus.
        gm.playerSpawnPositions = SpawnPositions = Many(Chapters, i => Add<ChapterStart>("Chapter Start " + (i + 1), r));
        gm.darkPlayerSpawnPositions = DarkSpawnPositions = Many(DarkChapters, i => Add<ChapterStart>("Dark Chapter Start " + (i + 1), r));

        // The camera, its extensions and effects, and the rooms GameManager switches per chapter.
        Camera = Add<ProCamera2D>("Main Camera", r, typeof(UnityEngine.Camera));
        // Camera.main finds the camera through the MainCamera tag.
        Camera.tag = "MainCamera";
        // z = -10 places the camera in front of 2D content lying at z = 0.
        Camera.transform.position = new Vector3(0, 0, -10);
        Transform cam = Camera.transform;
        var shake = cam.gameObject.AddComponent<ProCamera2DShake>();
        foreach (string n in "SmallShake VerySmallShake SmallExplosion LargeExplosion DashShake JumpPadShake StompLoadShake".Split(' '))
        {
            // Each preset carries only its name and is added to ShakePresets in list order.
            var preset = ScriptableObject.CreateInstance<ShakePreset>();
            preset.name = n;
            shake.ShakePresets.Add(preset);
        }
        foreach (Type t in new[] { typeof(ProCamera2DTransitionsFX), typeof(ProCamera2DCinematics), typeof(ProCamera2DNumericBoundaries), typeof(ProCamera2DForwardFocus), typeof(Beautify), typeof(UB.D2FogsPE) })
            cam.gameObject.AddComponent(t);
        // Each rooms component starts disabled, so it does not drive the camera until GameManager
        // enables it. Both transition events forward to gm, and the finished event drops its two
        // arguments. AddStory repeats these steps for the prologue rooms.
        ProCamera2DRooms Rooms(string name)
        {
            var rooms = Add<ProCamera2DRooms>(name, cam);
            rooms.enabled = false;
            rooms.OnStartedTransition.AddListener(gm.StartRoomTransition);
            rooms.OnFinishedTransition.AddListener((a, b) => gm.StopRoomTransition());
            return rooms;
        }
        Set(gm, "introRoom", Rooms("Intro Rooms"));
        // Each chapter gets its own rooms child on the camera, and the same array is stored both
        // in gm and in ChapterRooms.
        Set(gm, "chapterRooms", ChapterRooms = Many(Chapters, i => Rooms("Chapter Rooms " + (i + 1))));
        Set(gm, "darkChapterRooms", DarkChapterRooms = Many(DarkChapters, i => Rooms("Dark Chapter Rooms " + (i + 1))));
        gm.mainCamera = Camera;
        gm.parallaxCamera = Add<ParallaxOption>("Parallax", r);

        var post = cam.gameObject.AddComponent<PostProcessController>();
        Set(post, "darkWorldPostProcessVolume", Add<PostProcessVolume>("Dark World Volume", cam));
        // The three profiles are empty BeautifyProfile instances created in memory.
        foreach (string f in "gameProfile darkWorldProfile eventLevelProfile".Split(' ')) Set(post, f, ScriptableObject.CreateInstance<BeautifyProfile>());
        var effects = cam.gameObject.AddComponent<ScreenEffectController>();
        effects.shockWaves = new[] { Add<Shockwave>("Shockwave", cam, typeof(MeshRenderer)) };
        effects.stompPostProcessEffect = Add<PostProcessVolume>("Stomp Volume", cam);
        // smokeEffect reuses the D2FogsPE component added with the other camera extensions, so
        // that loop must run before this line.
        effects.smokeEffect = cam.GetComponent<UB.D2FogsPE>();
        Set(effects, "smokeColors", Many(Chapters, i => Color.white));
        Set(effects, "darkSmokeColors", Many(DarkChapters, i => Color.white));

        // The scene loader, its black screen and loading screens.
        var loader = Add<SceneLoader>("SceneLoader", r);
        // AddStory appends "Chapter8", built as Chapters + 1, for the prologue at index 7.
        loader.chapterScenes = Many(Chapters, i => Scene("Chapter" + (i + 1)));
        loader.darkWorldScenes = Many(DarkChapters, i => Scene("DarkChapter" + (i + 1)));
        loader.eventScenes = new[] { Scene("EventMap") };
        loader.introScene = Scene("Intro");
        loader.endingScene = Scene("Ending");
        loader.blackScreen = Off("Black Screen", loader.transform);
        loader.loadingScreen = Add<LoadingScreen>("Loading Screen", loader.transform);
        // The loading screen starts hidden and is filled with per-chapter children below.
        loader.loadingScreen.gameObject.SetActive(false);
        Set(loader.loadingScreen, "introLoadingScreen", Off("Intro Loading", loader.loadingScreen.transform));
        // These are Lists, not arrays. AddStory adds the prologue's screen to loadingScreens in
        // place, at index 7.
        Set(loader.loadingScreen, "loadingScreens", Many(Chapters, i => Off("Loading " + (i + 1), loader.loadingScreen.transform)).ToList());
        Set(loader.loadingScreen, "darkLoadingScreens", Many(DarkChapters, i => Off("Dark Loading " + (i + 1), loader.loadingScreen.transform)).ToList());

        var video = Add<VideoPlayerHandler>("VideoPlayerHandler", r, typeof(VideoPlayer));
        Set(video, "introVideos", new[] { new VideoClip(60) }.ToList());
        Set(video, "cutsceneUI", Make("Cutscene UI", video.transform));
        Set(video, "buttonPressImage", Add<Image>("Button Press", video.transform));
        Set(video, "videoRenderer", Add<MeshRenderer>("Video Renderer", video.transform));
        var videoCamera = Add<UnityEngine.Camera>("Video Camera", video.transform);
        // The video camera starts disabled, so it does not render until the video handler turns it
        // on.
        videoCamera.enabled = false;
        Set(video, "videoCamera", videoCamera);

        // The game UI.
        var ui = Add<UIHandler>("UI", r, typeof(Canvas));
        ui.GameUI = Off("Game UI", ui.transform);
        GameObject timer = Off("Timer", ui.GameUI.transform), coin = Make("Coin", ui.GameUI.transform, typeof(Animator));
        Set(ui, "timerUI", timer);
        Set(ui, "timerImage", timer.AddComponent<Image>());
        // The level timer and best time texts belong to PlayerStatsHandler but sit under the Timer
        // object, so they show and hide with it.
        stats.LevelTimerText = Text("Level Timer", timer.transform);
        stats.BestTimeText = Text("Best Time", timer.transform);
        Set(ui, "coinImage", coin);
        Set(ui, "coinAnimator", coin.GetComponent<Animator>());
        ui.CoinCountUI = Text("Coin Count", coin.transform);
        Set(ui, "currentCoinCountUI", Text("Current Coin Count", coin.transform));
        Set(ui, "bestTimeAnimator", Off("New Best Time", ui.GameUI.transform).AddComponent<Animator>());
        Set(ui, "savingAnimation", Off("Saving", ui.transform).AddComponent<SkeletonGraphic>());
        ui.ChapterStats = Off("Chapter Stats", ui.transform);
        GameObject cutscene = Off("Cutscene UI", ui.transform);
        Set(ui, "CutsceneUI", cutscene);
        Set(ui, "playerNameInput", Make("Player Name Input", cutscene.transform));
        var skill = Add<NewSkillUI>("New Skill", ui.transform);
        skill.gameObject.SetActive(false);
        // There is one hidden child per Skill value. The child at index i is named after (Skill)i,
        // and these names match the members when the enum runs from 0 to n - 1.
        Set(skill, "skillAnimations", Many(Enum.GetValues<PlayerSkills.Skill>().Length, i => Off(((PlayerSkills.Skill)i).ToString(), skill.transform)));

        var popups = Add<PopUpHandler>("PopUpHandler", ui.transform);
        Set(popups, "popups", new[] { Off("Sock Popup", popups.transform) });
        // Field names are built from the speaker, giving kidBubbleObject, sockmanNextButton and
        // kidbubbleText (with a lowercase b). Each name must match its field exactly.
        foreach (string who in new[] { "kid", "sockman" })
        {
            GameObject bubble = Off(who + " Bubble", popups.transform);
            Set(popups, who + "BubbleObject", bubble);
            Set(popups, who + "NextButton", Make("Next", bubble.transform));
            Set(popups, who + "bubbleText", Text("Text", bubble.transform));
            Set(popups, who + "Animation", Add<SkeletonGraphic>("Animation", bubble.transform));
        }

        // The menus: MenuController, MenuHandler with the start menu, main menu and chapter select, and the EventSystem.
        var menus = Add<MenuController>("MenuController", r);
        menus.mainMenuCamera = Make("Menu Camera", menus.transform);
        Set(menus, "menuRoom", Make("Menu Room", menus.transform));
        menus.posterCamera = Off("Poster Camera", menus.transform);
        menus.inGameMenuBackground = Off("In Game Menu Background", menus.transform);
        menus.inGameMenuPostEffect = Add<PostProcessVolume>("In Game Menu Volume", menus.transform);
        menus.inGameMenuPostEffect.enabled = false;
        // The EventSystem uses Rewired's input module, and the menus below set its selection.
        var events = Add<EventSystem>("EventSystem", r, typeof(RewiredStandaloneInputModule));

        var handler = Add<MenuHandler>("MenuHandler", r);
        // Every menu starts inactive, and MenuHandler opens them.
        Menu NewMenu(string name, params Type[] others)
        {
            var m = Add<Menu>(name, handler.transform, others);
            m.gameObject.SetActive(false);
            return m;
        }
        StartMenu = NewMenu("Start Menu");
        MainMenu = NewMenu("Main Menu");
        ChapterSelectMenu = NewMenu("Chapter Select", typeof(ChapterSelect));

        // Press Start closes the start menu before opening the main menu, so only one of the two
        // is open at a time.
        Button press = MenuRow("Press Start", StartMenu.transform, 0, 0, () => { StartMenu.CloseMenu(); handler.OpenMainMenu(); });
        // Each time the start menu opens, its only button is selected, so pad navigation starts on
        // it.
        StartMenu.OnOpen.AddListener(() => events.SetSelectedGameObject(press.gameObject));

        // The Start row gets no direct click listener; its click goes through
        // StartGameButton.ButtonPressed, which raises either StartGame or OpenChapterSelect.
        var start = MenuRow("Start", MainMenu.transform, 0, 0, null).gameObject.AddComponent<StartGameButton>();
        start.GetComponent<Button>().onClick.AddListener(start.ButtonPressed);
        start.StartGame.AddListener(() => { MainMenu.CloseMenu(); gm.StartIntroAnimation(); });
        start.OpenChapterSelect.AddListener(() => { MainMenu.CloseMenu(); handler.OpenChapterSelectMenu(); });
        MenuRow("Quit", MainMenu.transform, 0, -1, Application.Quit);
        // Cancel on the main menu goes back to the start menu.
        MainMenu.OnCancelPress.AddListener(() => { MainMenu.CloseMenu(); handler.OpenStartMenu(); });

        var select = ChapterSelectMenu.GetComponent<ChapterSelect>();
        Transform rows = Make("Chapters", select.transform).transform;
        // Rows sit 3 units apart, so chapter 1 is at x = 0 and chapter 7 is at x = 18. Each row
        // gets its index, three stat texts, 3 stars and gm.StartSelectedChapter.
        var chapters = Many(Chapters, i => ChapterButton("Chapter " + (i + 1), rows, 3 * i, 0, i, "bestTimeText coinsCollectedText deathCountText", 3, gm.StartSelectedChapter));
        Set(select, "chapters", chapters);
        Set(select, "menu", ChapterSelectMenu);
        ChapterSelectMenu.OnCancelPress.AddListener(() => { ChapterSelectMenu.CloseMenu(); handler.OpenMainMenu(); });

        Set(handler, "eventSystem", events);
        Set(handler, "firstObjectToSelect", press.gameObject);
        Set(handler, "mainMenuStartButton", start.gameObject);
        Set(handler, "startMenu", StartMenu);
        Set(handler, "mainMenu", MainMenu);
        Set(handler, "chapterSelectMenu", ChapterSelectMenu);
        // The button objects are stored in chapter order. AddStory appends Chapter 1's object
        // again at index 7, the entry that follows the prologue.
        Set(handler, "chapterSelectButtons", chapters.Select(c => c.gameObject).ToArray());

        BuildPlayer(r);

        // The other parts of the scene.
        AddDialogs();
        AddMovement();
        AddLevelObjects();
        AddCollectables();
        AddSavegame();
        AddChapterend();
        AddStory();
        AddMenus();
        AddSettings();

        // Activation wakes all objects in hierarchy order, so the managers added first under Root
        // wake before the later objects.
        Root.SetActive(true);
        // This runs after activation, and only when no save slots exist; it then adds three new
        // slots numbered 0, 1 and 2.
        if (PlayerDataHandler.Instance.saveSlots.Count == 0) PlayerDataHandler.Instance.saveSlots.AddRange(Many(3, i => new SaveData(i)));
    }

    // A menu row: a button at its place in the menu, pressing it does click.
    static Button MenuRow(string name, Transform parent, float x, float y, UnityEngine.Events.UnityAction click)
    {
        var b = At(name, parent, x, y).AddComponent<Button>();
        // click may be null for rows whose component wires its own listener, such as Start and the
        // chapter rows.
        if (click != null) b.onClick.AddListener(click);
        return b;
    }

    // A chapter select row: its button, stats texts, lock, images and challenge stars; pressing it starts the chapter.
    static SelectChapterButton ChapterButton(string name, Transform parent, float x, float y, int index, string texts, int stars, UnityEngine.Events.UnityAction start)
    {
        var b = MenuRow(name, parent, x, y, null).gameObject.AddComponent<SelectChapterButton>();
        Transform t = b.transform;
        b.gameObject.AddComponent<Animator>();
        // A click goes to SelectChapterButton.OnPress, whose onPress event closes chapter select
        // and then calls start.
        b.GetComponent<Button>().onClick.AddListener(b.OnPress);
        b.onPress.AddListener(() => { ChapterSelectMenu.CloseMenu(); start(); });
        Set(b, "chapterIndex", index);
        // The stats and lock children start hidden.
        GameObject chapterStats = Off("Stats", t);
        Set(b, "chapterStats", chapterStats);
        Set(b, "chapterLock", Off("Lock", t));
        // Each text is created under Stats and named after its field, so it hides with the stats.
        foreach (string f in texts.Split(' ')) Set(b, f, Text(f, chapterStats.transform));
        foreach (string f in "chapterImage chapterSelectIndicator blackFadeImage".Split(' ')) Set(b, f, Add<Image>(f, t));
        // The challenge stars are also created under Stats.
        Set(b, "challengeStars", Many(stars, s => Add<Image>("Star " + (s + 1), chapterStats.transform)));
        return b;
    }

    // The player: its controller, abilities, colliders and skeleton.
    static void BuildPlayer(Transform r)
    {
        var go = Make("Player", r);
        go.tag = "Player";
        go.layer = LayerMask.NameToLayer("Player");
        Player = go.AddComponent<Player>();
        Player.playerMovement = ScriptableObject.CreateInstance<PlayerMovementSettings>();
        int platform = LayerMask.GetMask("Platform");
        // The BoxCollider2D and Controller2D are read right after Player is added, without being
        // added here, so they must already be on the object by then.
        go.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 1f);
        go.GetComponent<Controller2D>().collisionMask = platform;
        go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;

        // The trailing space lets each ability's own states be appended directly, for example "...
        // WALLJUMP GLIDE".
        const string free = "IDLE RUN WALK JUMP JUMPSTILL FALLING FALLINGSTILL DOUBLEJUMP WALLJUMP ";
        var jump = go.AddComponent<PlayerJump>();
        jump.CanInterrupt = States(free + "SLIDING SLIDEJUMP RESETJUMP BOOSTJUMP DASHJUMP JUMPBURST DASH SHORTDASH JUMPPAD STOMPJUMP");
        // The jump and dash-jump masks both collide with the Platform layer only.
        jump.collisionMask = jump.dashJumpMask = platform;
        var dash = go.AddComponent<PlayerDash>();
        dash.CanInterrupt = States(free + "DASH DASHLOAD SHORTDASH DASHUP SHORTDASHUP DASHDIAGONAL SHORTDASHDIAGONAL LIGHTDASH WALLSLIDE");
        dash.dashCollisionMask = platform;
        dash.damagerMask = LayerMask.GetMask("Damager");
        dash.loadDashArrowParticles = Add<ParticleSystem>("Load Dash Arrow", go.transform);
        // The dash arrow is positioned through the arrow particles' own transform.
        dash.loadDashPositioner = dash.loadDashArrowParticles.transform;
        dash.chargeSound = go.AddComponent<FMODUnity.StudioEventEmitter>();
        go.AddComponent<PlayerGlide>().CanInterrupt = States(free + "GLIDE");
        var wall = go.AddComponent<PlayerWallslide>();
        wall.CanInterrupt = States(free + "WALLSLIDE WALLCLIMB");
        wall.wallMask = platform;
        go.AddComponent<PlayerStomp>().CanInterrupt = States(free + "STOMP STOMPLOAD STOMPJUMP");
        go.AddComponent<PlayerHealth>();
        go.AddComponent<PlayerParticleController>().DashJumpParticles = Add<ParticleSystem>("Dash Jump Particles", go.transform);

        var hitbox = Add<CapsuleCollider2D>("Hitbox", go.transform);
        hitbox.gameObject.layer = LayerMask.NameToLayer("PlayerHitbox");
        hitbox.isTrigger = true;
        // The hitbox trigger is the same 0.5x1 size as the body collider, on its own PlayerHitbox
        // layer.
        hitbox.size = new Vector2(0.5f, 1f);
        Set(dash, "playerHitbox", hitbox);
        var feet = Add<BoxCollider2D>("Feet", go.transform, typeof(PlayerFeetCollider));
        feet.isTrigger = true;
        // An offset of -0.5 puts the 0.4x0.1 feet trigger at the bottom edge of the 1-unit-tall
        // body centred on the player.
        feet.offset = new Vector2(0, -0.5f);
        feet.size = new Vector2(0.4f, 0.1f);
        Set(Player, "playerShadow", Add<BlobShadow>("Shadow", go.transform));

        var skeleton = Add<SkeletonAnimation>("Skeleton", go.transform, typeof(MeshRenderer), typeof(SkeletonChangeSkin), typeof(SkeletonAnimationColor), typeof(SkeletonGhost), typeof(cakeslice.Outline));
        var ghost = skeleton.gameObject.AddComponent<SkeletonGhostColor>();
        // There is one white colour per chapter and one per dark chapter. AddStory appends another
        // for the prologue.
        Set(ghost, "chapterColors", Many(Chapters, i => Color.white));
        Set(ghost, "darkChapterColors", Many(DarkChapters, i => Color.white));
        var animations = go.AddComponent<PlayerAnimationController>();
        animations.skeletonAnimation = skeleton;
        animations.transitions = ScriptableObject.CreateInstance<AnimationTransitionDictionary>();
        // There is one AnimationObject per PlayerState, named after the state in lowercase, so
        // DASH becomes "dash". LIGHTDASH lists the same asset 7 times; every other state lists it
        // once.
        animations.AnimationObjects = Enum.GetValues<Player.PlayerState>().Select(s =>
        {
            var asset = ScriptableObject.CreateInstance<AnimationReferenceAsset>();
            asset.name = s.ToString().ToLowerInvariant();
            return new PlayerAnimationController.AnimationObject { playerState = s, name = asset.name, animationAsset = Many(s == Player.PlayerState.LIGHTDASH ? 7 : 1, i => asset) };
        }).ToArray();
        // The animation event handler watches the same skeleton that the controller drives.
        go.AddComponent<PlayerAnimationEventHandler>().skeletonAnimations = new[] { skeleton };
    }
}
