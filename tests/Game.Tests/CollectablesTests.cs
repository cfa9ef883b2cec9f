/*
 * Exercises pickups and interactables in chapter 0's room. Put builds each object as a trigger box
 * holding the script under test and a child skeleton with a renderer, Play rebuilds the game, lays
 * out the room and starts the chapter, and Run walks the player by holding the horizontal axis.
 * Fields that the scripts need are filled through Host.Scene.Set, and private state is read back
 * by reflection in Get. Each test then checks the HUD, PlayerStatsHandler, the current save file,
 * the player's skills or Steam achievement state.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

[Collection("Host")]
public class CollectablesTests
{
    // A level object at x in the room: a trigger box, the script, and a child with its skeleton and renderer.
    static T Put<T>(Transform room, float x, params Type[] others) where T : Component
    {
        // The object is named after the script's type; any extra component types are added
        // together with the collider.
        var box = GameScene.Add<BoxCollider2D>(typeof(T).Name, room, others);
        box.isTrigger = true;
        box.transform.localPosition = new Vector3(x, 0f, 0f);
        // The child's MeshRenderer is what TakeAndWait reads to tell whether a refill is shown.
        GameScene.Add<Spine.Unity.SkeletonAnimation>("Skeleton", box.transform, typeof(MeshRenderer));
        // The script is added last, after the collider and the skeleton child already exist on the
        // object.
        return box.gameObject.AddComponent<T>();
    }

    // A second checkpoint of room 0 at x: its SaveSpawn saves when the player stands in it.
    static void SavePoint(Transform room, float x)
    {
        // The checkpoint is parented to the room's parent rather than to the room itself.
        var point = GameScene.Add<Checkpoint>("Checkpoint", room.parent);
        point.isLevelStart = false;
        var spawn = GameScene.Add<BoxCollider2D>("SaveSpawn", point.transform, typeof(SaveSpawn));
        spawn.isTrigger = true;
        spawn.transform.localPosition = new Vector3(x, 0f, 0f);
        // The SaveSpawn trigger serves as the checkpoint's spawn position.
        point.spawnPos = spawn.transform;
    }

    static void Play(Action<Transform> level)
    {
        StartTests.Build();
        Levels.Chapter(0, level);
        Host.Engine.Run(1f);
        // The chapter has started but no time has passed yet; each caller advances time itself.
        Levels.StartChapter(0);
    }

    static void Run(float seconds, float move = 1f)
    {
        // The axis is held for exactly the seconds that are run, so it is released when Run
        // returns; move = -1 walks left.
        Host.Pad.Hold("Move Horizontal", move, seconds);
        Host.Engine.Run(seconds);
    }

    [Fact]
    public void CoinCountsOnTheHudAndIsSavedAtTheNextCheckpoint()
    {
        CoinPickup coin = null;
        Play(room => { coin = Put<CoinPickup>(room, 2f); SavePoint(room, 6f); });
        // The HUD shows collected over total coins in the room.
        Assert.Equal("0 / 1", UIHandler.Instance.CoinCountUI.text);
        Run(0.5f);
        Host.Engine.Run(1.5f);
        Assert.Equal("1 / 1", UIHandler.Instance.CoinCountUI.text);
        // The HUD already counts the coin, but PlayerStatsHandler does not until the checkpoint at
        // x = 6 is reached.
        Assert.Equal(0, PlayerStatsHandler.Instance.GetCoinsCollected());
        Run(1.5f);
        Assert.Equal(1, PlayerStatsHandler.Instance.GetCoinsCollected());
        // The checkpoint also writes the coin to chapter 0's savedCoins.
        Assert.Equal(1, PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[0].savedCoins);
    }

    [Fact]
    public void ReservedCoinComesBackWhenThePlayerDiesFirst()
    {
        CoinPickup coin = null;
        // The coin at 1, the damager at 5 and the checkpoint at 8 make the player die after taking
        // the coin and before it can be saved.
        Play(room => { coin = Put<CoinPickup>(room, 1f); Put<Damager>(room, 5f); SavePoint(room, 8f); });
        Run(0.3f);
        Host.Engine.Run(1f);
        Assert.Equal("1 / 1", UIHandler.Instance.CoinCountUI.text);
        Run(1f);
        Assert.True(Player.Instance.IsKilled);
        // Two seconds cover the death and the respawn.
        Host.Engine.Run(2f);
        Assert.False(Player.Instance.IsKilled);
        Assert.Equal("0 / 1", UIHandler.Instance.CoinCountUI.text);
        Assert.True(coin.GetComponent<Collider2D>().enabled);
        // The coin is back at its start position, x = 1, checked to three decimal places.
        Assert.Equal(1f, coin.transform.position.x, 3);
        Assert.Equal(0, PlayerStatsHandler.Instance.GetCoinsCollected());
    }

    static bool Unlocked(string id) => new Steamworks.Data.Achievement(id).State;

    static Sock PutSock(Transform room, float x, int index)
    {
        var sock = Put<Sock>(room, x);
        sock.sockIndex = index;
        sock.idleAnimation = Anim();
        sock.collectedAnimation = Anim();
        // Both emitters sit on the sock's own object, so GetComponents returns them in the order
        // they were added: the screen song first and the end song second.
        foreach (string f in new[] { "sockScreenAudioEvent", "sockScreenEndAudioEvent" }) Host.Scene.Set(sock, f, sock.gameObject.AddComponent<FMODUnity.StudioEventEmitter>());
        return sock;
    }

    static Sock DashIntoSock(int index, Action<SaveData> save = null)
    {
        // Resetting the stats together with the achievements means the achievement asserts depend
        // only on this run.
        Steamworks.SteamUserStats.ResetAll(true);
        Sock sock = null;
        // The sock is put on the Collectable layer, and the dash into it is what takes it.
        Play(room => (sock = PutSock(room, 2f, index)).gameObject.layer = LayerMask.NameToLayer("Collectable"));
        // The dash skill is switched on so the Dash press below works.
        PlayerDataHandler.Instance.GetCurrentSaveFile().dashSkill = true;
        // The callback runs after Play has rebuilt the game, so it edits the fresh save.
        save?.Invoke(PlayerDataHandler.Instance.GetCurrentSaveFile());
        Host.Pad.Hold("Move Horizontal", 1f, 0.4f);
        Host.Pad.Press("Dash");
        Host.Engine.Run(1f);
        return sock;
    }

    [Fact]
    public void SockUnlocksItsSkinWithPopupSongAndAchievement()
    {
        Sock sock = DashIntoSock(3);
        var songs = sock.GetComponents<FMODUnity.StudioEventEmitter>();
        // The first emitter, the screen song, plays while the popup is up.
        Assert.True(songs[0].IsPlaying());
        SaveData save = PlayerDataHandler.Instance.GetCurrentSaveFile();
        Assert.True(save.acquiredSkins[3]);
        Assert.True(Unlocked("ACH_COLLECT_SOCK3"));
        Assert.Equal(GameManager.GameState.CINEMATIC, GameManager.Instance.gameState);
        Assert.True(GameScene.Root.transform.Find("UI/PopUpHandler/Sock Popup").gameObject.activeSelf);
        Host.Engine.Run(1f);
        // Jump closes the popup and hands control back.
        Host.Pad.Press("Jump");
        Host.Engine.Run(0.5f);
        Assert.False(GameScene.Root.transform.Find("UI/PopUpHandler/Sock Popup").gameObject.activeSelf);
        Assert.Equal(GameManager.GameState.GAME, GameManager.Instance.gameState);
        // The player's skin becomes the sock's index, 3.
        Assert.Equal(3, Player.Instance.GetComponentInChildren<SkeletonChangeSkin>().GetCurrentSkinIndex());
        Assert.False(songs[0].IsPlaying());
        // Closing the popup stops the screen song and starts the end song.
        Assert.True(songs[1].IsPlaying());
        GameManager.Instance.HideAllRoomObjects(); // the room is left and entered again: the saved sock stays away
        GameManager.Instance.ShowRoomObjects();
        Assert.False(sock.gameObject.activeSelf);
    }

    [Fact]
    public void TwentiethSockTriggersTheSockCollector()
    {
        // Skins 1 to 18 plus sock 20 make 19 owned skins, which is not enough for the collector
        // achievement.
        DashIntoSock(20, save => { for (int i = 1; i < 19; i++) save.acquiredSkins[i] = true; });
        Assert.False(Unlocked("ACH_SOCK_COLLECTOR"));
        // Skins 1 to 19 plus sock 20 cover all of 1 to 20, which is expected to unlock both the
        // sock's own achievement and the collector.
        DashIntoSock(20, save => { for (int i = 1; i < 20; i++) save.acquiredSkins[i] = true; });
        Assert.True(Unlocked("ACH_COLLECT_SOCK20") && Unlocked("ACH_SOCK_COLLECTOR"));
    }

    static Spine.Unity.AnimationReferenceAsset Anim() => ScriptableObject.CreateInstance<Spine.Unity.AnimationReferenceAsset>();

    static KeyItem Key(Transform door, float x)
    {
        // Put places the key relative to the door, 4 units right of the room.
        var key = Put<KeyItem>(door, x, typeof(SpriteRenderer));
        // Setting the world position replaces that offset: the first key ends up at world x = 1.5
        // rather than at 4 + 1.5.
        key.transform.position = new Vector3(x, 0f, 0f);
        return key;
    }

    [Fact]
    public void PuzzleDoorOpensOnceAllItsKeysAreCollected()
    {
        DoorPuzzle door = null;
        KeyItem[] keys = null;
        Play(room =>
        {
            door = Put<DoorPuzzle>(room, 4f);
            door.GetComponent<BoxCollider2D>().size = new Vector2(2f, 1f);
            door.doorAnimation = door.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
            door.openDoorAnimationAsset = Anim();
            door.doorCollider = GameScene.Add<BoxCollider2D>("Door Collider", door.transform).gameObject;
            // The door collider sits on the Platform layer, 1.5 right of the door, and blocks the
            // way until the door opens.
            door.doorCollider.transform.localPosition = new Vector3(1.5f, 0.5f, 0f);
            door.doorCollider.layer = LayerMask.NameToLayer("Platform");
            door.cinematicTargets = new[] { new Com.LuisPedroFonseca.ProCamera2D.CinematicTarget { TargetTransform = door.transform, EaseInDuration = 0.5f, HoldDuration = 0.5f, SendMessageName = "OpenDoor" } };
            // The key at 1.5 lies on the way to the door; the key at -2 is behind the player's
            // start.
            keys = new[] { Key(door.transform, 1.5f), Key(door.transform, -2f) };
            // Only the coin at 0.8 is reached; the one at 10 lies beyond the door.
            Put<CoinPickup>(room, 0.8f);
            Put<CoinPickup>(room, 10f);
        });
        Run(1.5f);
        Assert.True(door.doorCollider.activeSelf);
        // The first walk takes only the nearer key, so the door stays shut.
        Assert.True(keys[0].isCollected && !keys[1].isCollected);
        Run(1.5f, -1f);
        // The walk left fetches the second key, and the walk right that follows gives the door
        // time to open.
        Run(2f);
        Assert.False(door.doorCollider.activeSelf);
        // One of the two coins gives 50 percent.
        Assert.Equal(50f, PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[0].coinsCollectedPercentage);
    }

    static SkillItem PutSkill(Transform room, float x, PlayerSkills.Skill skill)
    {
        var item = Put<SkillItem>(room, x);
        Host.Scene.Set(item, "skill", skill);
        Host.Scene.Set(item, "invisibleWall", GameScene.Add<BoxCollider2D>("Invisible Wall", item.transform));
        Host.Scene.Set(item, "startSockEngineSoundEmitter", item.gameObject.AddComponent<FMODUnity.StudioEventEmitter>());
        Host.Scene.Set(item, "sockEngineSoundEmitterLoop", GameScene.Add<FMODUnity.StudioEventEmitter>("Loop", item.transform));
        return item;
    }

    [Fact]
    public void SkillItemEnablesTheSkillAndShowsItsTutorial()
    {
        Play(room => PutSkill(room, 2f, PlayerSkills.Skill.DASH));
        Assert.False(PlayerSkills.Instance.IsSkillAcquired(PlayerSkills.Skill.DASH));
        // A short walk stops the player at the item at x = 2, so that Interact can use it.
        Run(0.35f);
        Host.Engine.Run(0.5f);
        Host.Pad.Press("Interact");
        Host.Engine.Run(0.5f);
        Assert.True(PlayerSkills.Instance.IsSkillAcquired(PlayerSkills.Skill.DASH));
        Assert.True(PlayerDataHandler.Instance.GetCurrentSaveFile().dashSkill);
        // Taking the skill puts the game into TUTORIAL and shows that skill's tutorial panel.
        Assert.Equal(GameManager.GameState.TUTORIAL, GameManager.Instance.gameState);
        Assert.True(GameScene.Root.transform.Find("TutorialHandler/DASH Tutorial").gameObject.activeSelf);
        Host.Pad.Press("UISubmit");
        Host.Engine.Run(0.5f);
        Assert.Equal(GameManager.GameState.GAME, GameManager.Instance.gameState);
        Assert.False(GameScene.Root.transform.Find("TutorialHandler/DASH Tutorial").gameObject.activeSelf);
    }

    /// <summary>
    /// Type.GetField with NonPublic | Instance finds only fields declared on the runtime type, not
    /// private fields of its base classes; a missing field gives a null FieldInfo, and GetValue
    /// then throws.
    /// </summary>
    static object Get(object o, string field) => o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    static T Refill<T>(Transform room, float x) where T : Component
    {
        var refill = Put<T>(room, x);
        // Only the animation fields that the type declares are filled, so one helper serves
        // refills with different field sets.
        foreach (string f in new[] { "idleAnimation", "rebornAnimation", "activeAnimation", "actionAnimation" })
            if (typeof(T).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance) != null) Host.Scene.Set(refill, f, Anim());
        return refill;
    }

    // Walks right until the refill's collider is off, then waits out its respawn time; taken again, a spawn shows it at once.
    static void TakeAndWait(Component refill, float respawn)
    {
        var box = refill.GetComponent<Collider2D>();
        Host.Pad.Hold("Move Horizontal", 1f, 2f);
        // The Move hold is 2 s, but RunUntil stops as soon as the collider turns off, failing if
        // that takes longer than 2 s.
        Assert.True(Levels.RunUntil(() => !box.enabled, 2f));
        Assert.False(refill.GetComponentInChildren<MeshRenderer>().enabled);
        // The caller passes a wait just longer than the refill's respawn time.
        Host.Engine.Run(respawn);
        Assert.True(box.enabled && refill.GetComponentInChildren<MeshRenderer>().enabled);
        ((ICollectable)refill).Collect();
        ((ICollectable)refill).Spawn();
        // Collect followed at once by Spawn leaves the refill enabled and visible.
        Assert.True(box.enabled && refill.GetComponentInChildren<MeshRenderer>().enabled);
    }

    [Fact]
    public void DashResetGivesBackTheDashAndComesBack()
    {
        DashReset refill = null;
        Play(room => refill = Refill<DashReset>(room, 2f));
        TakeAndWait(refill, 0.55f);
        // Taking the refill sets the player's private resetDash flag.
        Assert.True((bool)Get(Player.Instance.playerDash, "resetDash"));
    }

    [Fact]
    public void JumpResetReJumpAndFuelGiveBackWhatTheyNameAndComeBack()
    {
        JumpReset jump = null;
        BoosterFuel fuel = null;
        BoostController boost = null;
        Play(room =>
        {
            jump = Refill<JumpReset>(room, 2f);
            Refill<ReJumpPickup>(room, 6f);
            fuel = Put<BoosterFuel>(room, -6f);
            Host.Scene.Set(fuel, "fuelGraphics", GameScene.Make("Fuel", fuel.transform));
            Host.Scene.Set(fuel, "collectParticles", GameScene.Add<ParticleSystem>("Particles", fuel.transform));
            boost = GameScene.Add<BoostController>("Booster", room, typeof(BoxCollider2D), typeof(Rigidbody2D));
            boost.transform.localPosition = new Vector3(-6f, 0f, 0f);
            // A kinematic body keeps the booster in place instead of falling under gravity.
            boost.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            Host.Scene.Set(boost, "jetPackIK", GameScene.Make("IK", boost.transform, typeof(BoostHandle)).transform);
            foreach (string f in new[] { "moveParticles", "sparksParticles", "explodeParticles" }) Host.Scene.Set(boost, f, GameScene.Add<ParticleSystem>(f, boost.transform));
            Host.Scene.Set(boost, "skeletonAnimation", GameScene.Add<Spine.Unity.SkeletonAnimation>("Skeleton", boost.transform));
            Host.Scene.Set(boost, "idleAnimation", Anim());
            Host.Scene.Set(boost, "fuelText", GameScene.Add<TMPro.TextMeshPro>("Fuel Text", boost.transform));
        });
        TakeAndWait(jump, 0.55f);
        // The refill marks the jump as used through the private hasJumped field of the player's
        // playerJump.
        Assert.True((bool)Get(Get(Player.Instance, "playerJump"), "hasJumped"));
        Assert.False(Player.Instance.CanResetJump());
        // The jump reset becomes available again within 2 s.
        Assert.True(Levels.RunUntil(() => Player.Instance.CanResetJump(), 2f));
        Run(1f);
        // Walking on to the ReJumpPickup at x = 6 uses the reset again.
        Assert.False(Player.Instance.CanResetJump());
        Assert.Equal(20f, boost.CurrentFuel); // the full tank stays at its maximum
        Assert.False(fuel.transform.Find("Fuel").gameObject.activeSelf);
        // ShowRoomObjects brings the fuel graphics back.
        GameManager.Instance.ShowRoomObjects();
        Assert.True(fuel.transform.Find("Fuel").gameObject.activeSelf);
    }

    [Fact]
    public void HudShowsTimersBestTimeAndSavingWithTheTimerOption()
    {
        StartTests.Build();
        GameObject timer = GameScene.Root.transform.Find("UI/Game UI/Timer").gameObject;
        // The timer is hidden while the option is off.
        Assert.False(timer.activeSelf);
        // The option is set before the engine reset and rebuild, and the timer is expected to be
        // shown after them.
        GameOptions.Instance.SetShowTimer(true);
        Host.Engine.Reset();
        GameScene.Build();
        timer = GameScene.Root.transform.Find("UI/Game UI/Timer").gameObject;
        // Worked example: 65.5 s is 1 minute, 5 seconds and 500 ms, so the best time reads
        // "01:05.500".
        PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[0].bestTime = 65.5f;
        Levels.Chapter(0, room => SavePoint(room, 3f));
        Host.Engine.Run(1f);
        Levels.StartChapter(0);
        Host.Engine.Run(3f);
        var stats = PlayerStatsHandler.Instance;
        Assert.True(timer.activeInHierarchy);
        Assert.Equal("01:05.500", stats.BestTimeText.text);
        Assert.True(stats.GetCurrentChapterTime() > 1f);
        // After about 3 s the level timer reads under ten seconds but above zero.
        Assert.StartsWith("00:0", stats.LevelTimerText.text);
        Assert.NotEqual("00:00.000", stats.LevelTimerText.text);
        GameObject saving = GameScene.Root.transform.Find("UI/Saving").gameObject;
        saving.GetComponent<Spine.Unity.SkeletonGraphic>().SkeletonData.FindAnimation("ui_character_saved").Duration = 0.5f; // the art's length
        Host.Pad.Hold("Move Horizontal", 1f, 1f);
        // Reaching the save point at x = 3 shows the saving indicator within 1 s.
        Assert.True(Levels.RunUntil(() => saving.activeSelf, 1f));
        Host.Engine.Run(1f);
        // With the animation set to 0.5 s, a further second is enough for the indicator to hide.
        Assert.False(saving.activeSelf);
        Assert.True(stats.GetLevelTimer() > 0.5f);
    }

    [Fact]
    public void SkillsTriggerEnablesItsSkillsAndAnAcquiredSkillItemStaysOn()
    {
        SkillItem item = null;
        Play(room =>
        {
            item = PutSkill(room, -2.5f, PlayerSkills.Skill.DASH);
            // The trigger at x = 2 has only its wallJump flag set.
            Host.Scene.Set(Put<SkillsTrigger>(room, 2f), "wallJump", true);
        });
        // Dash is enabled before the room objects are shown, so the already acquired item shows
        // its ON animation.
        PlayerSkills.Instance.EnableSkill(PlayerSkills.Skill.DASH);
        GameManager.Instance.ShowRoomObjects();
        Assert.Equal("Skillitem_ON", item.GetComponentInChildren<Spine.Unity.SkeletonAnimation>().AnimationState.GetCurrent(0).Animation.Name);
        Run(0.5f, -1f);
        Host.Engine.Run(0.5f);
        // Walking left leaves the player standing on the item at -2.5.
        Assert.InRange(Player.Instance.transform.position.x, -3f, -2f);
        Host.Pad.Press("Interact");
        Host.Engine.Run(0.5f);
        // Interacting with an item whose skill is already acquired opens no tutorial, so the game
        // stays in GAME.
        Assert.Equal(GameManager.GameState.GAME, GameManager.Instance.gameState);
        Assert.False(PlayerSkills.Instance.IsSkillAcquired(PlayerSkills.Skill.WALLJUMP));
        Run(1.5f);
        Assert.True(PlayerSkills.Instance.IsSkillAcquired(PlayerSkills.Skill.WALLJUMP));
        // Only the skills flagged on the trigger are enabled, so STOMP stays off.
        Assert.False(PlayerSkills.Instance.IsSkillAcquired(PlayerSkills.Skill.STOMP));
    }
}
