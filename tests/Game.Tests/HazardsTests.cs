/*
 * Drives hazards and respawns through a small chapter built in code. Play builds the persistent
 * scene and registers chapter 0. It puts the level's objects for room "0" under one inactive
 * parent, activates that parent once everything is wired, and starts the chapter. The Hazards
 * table maps each hazard name to a builder that places it in the player's path to the right, so
 * the theory can walk the player into every one with the same pad input. Other tests reuse single
 * entries and then adjust them. Box, Skin and Laser fill the components' fields by name,
 * RespawnAfterDeath holds the shared walk-die-respawn steps, and TwoRooms builds a second room
 * with its own checkpoint.
 */
using System;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using FMODUnity;
using Spine.Unity;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit runs the tests of one collection one after another, so these tests never overlap on the
/// shared GameManager, player and save singletons.
/// </summary>
[Collection("Host")]
public class HazardsTests
{
    /// <summary>
    /// GM and Player read the static instances on each use, so they always see the ones the latest
    /// Play created.
    /// </summary>
    static GameManager GM => GameManager.Instance;
    static Player Player => GameScene.Player;

    // A box collider with component T (and others) at (x, y) under parent; a trigger unless solid.
    static T Box<T>(string name, Transform parent, float x, float y, float w = 1f, float h = 1f, string layer = "Default", bool solid = false) where T : Component
    {
        // The collider is added first, so every box has a BoxCollider2D on the same GameObject as
        // T, whatever T is.
        var box = GameScene.Add<BoxCollider2D>(name, parent);
        box.isTrigger = !solid;
        box.size = new Vector2(w, h);
        box.transform.localPosition = new Vector3(x, y, 0f);
        box.gameObject.layer = LayerMask.NameToLayer(layer);
        // For T = BoxCollider2D the collider itself is returned rather than a second one; for any
        // other T a new component is added next to the collider.
        return typeof(T) == typeof(BoxCollider2D) ? box as T : box.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Damager hitboxes always sit on the "Damager" layer as triggers. x and y are local to parent,
    /// so Hurt(c.transform, 0f, -0.5f) puts the hitbox half a unit below the object's centre.
    /// </summary>
    static Damager Hurt(Transform parent, float x = 0f, float y = 0f, float w = 1f, float h = 1f) => Box<Damager>("Damager", parent, x, y, w, h, "Damager");

    /// <summary>
    /// Writes a field by name through the host scene; the builders use it for fields such as
    /// waitTime and the animation and emitter fields.
    /// </summary>
    static void Set(object target, string field, object value) => Host.Scene.Set(target, field, value);

    // Spine parts, sounds and animations as the prefabs hold them.
    static void Skin(Component c, string emitters)
    {
        // The SkeletonAnimation lives on a child named "Skeleton", while the emitters below go on
        // the hazard's own GameObject.
        Set(c, "skeletonAnimation", GameScene.Add<SkeletonAnimation>("Skeleton", c.transform));
        foreach (string a in "idleAnimation loadAnimation launchAnimation transitionToIdleAnimation".Split(' '))
        {
            // Each of the four animation fields gets its own asset, named after the field.
            var asset = ScriptableObject.CreateInstance<AnimationReferenceAsset>();
            asset.name = a;
            Set(c, a, asset);
        }
        // emitters is a space-separated list of field names, and each one gets a fresh
        // StudioEventEmitter; each caller passes its own sound fields.
        foreach (string e in emitters.Split(' ')) Set(c, e, c.gameObject.AddComponent<StudioEventEmitter>());
    }

    // Each hazard as a level holds it, built asleep and woken together; the player walks right into a wall at x = 4 (stops at 3.25).
    public static readonly Dictionary<string, Action<Transform>> Hazards = new Dictionary<string, Action<Transform>>
    {
        ["Spike"] = t => { var s = GameScene.Add<Spike>("Spike", t); s.transform.localPosition = new Vector3(3f, 0f, 0f); Skin(s, "triggerSoundEmitter launchSoundEmitter stopSoundEmitter"); Set(s, "waitTime", 30f); Hurt(s.transform); },
        ["LaunchingFire"] = t => { var f = Box<LaunchingFire>("Fire", t, 3f, 0f); Skin(f, "triggerSoundEmitter fireSoundEmitter stopSoundEmitter"); Set(f, "useTrigger", true); Set(f, "waitTime", 30f); Hurt(f.transform, 0f, 1f); },
        ["FallingSpike"] = t =>
        {
            // The falling spike has three parts: the FallingSpike holding the destroy particles, a
            // damaging spike hung above the player's stopping point, and a separate trigger on the
            // way.
            var f = GameScene.Add<FallingSpike>("Falling Spike", t);
            Set(f, "destroyParticle", GameScene.Add<ParticleSystem>("Destroy", f.transform));
            // At (3.25, 4) the spike hangs straight over x = 3.25, where the wall stops the
            // walking player; the Rigidbody2D added next is what lets it fall.
            var spike = Box<FallingSpikeDamager>("Spike", f.transform, 3.25f, 4f);
            spike.gameObject.AddComponent<Rigidbody2D>();
            spike.collisionMask = LayerMask.GetMask("PlayerHitbox");
            // The trigger at x = 2.5 is reached before the stop point, and triggerOnce limits it
            // to one Trigger call. Its OnTriggerEnter event is read from the component and given
            // f.Trigger as a listener.
            var trigger = Box<PlayerInteractObject>("Trigger", t, 2.5f, 0f);
            Set(trigger, "triggerOnce", true);
            Host.Scene.Get<UnityEngine.Events.UnityEvent>(trigger, "OnTriggerEnter").AddListener(f.Trigger);
        },
        ["Crusher"] = t =>
        {
            // This is a solid block on the Platform layer over the stop point. moveAtStart sends
            // it towards endPos without any trigger.
            var c = Box<Crusher>("Crusher", t, 3.25f, 4f, 1f, 1f, "Platform", true);
            Set(c, "endPos", new Vector2(0f, -3.5f));
            Set(c, "moveAtStart", true);
            Set(c, "disableSoundEvents", true);
            // The thin 0.9 by 0.2 hitbox sits half a unit below the centre, on the crusher's
            // bottom face.
            Hurt(c.transform, 0f, -0.5f, 0.9f, 0.2f);
        },
        ["RisingLava"] = t =>
        {
            var lava = GameScene.Add<RisingLava>("Lava", t);
            Set(lava, "lavaAudioEmitter", GameScene.Add<StudioEventEmitter>("Lava Audio", lava.transform));
            // The hitbox is 40 units wide, so where the player stands along x never decides
            // whether the lava reaches them.
            Hurt(lava.transform, 0f, 0f, 40f, 1f);
            // The LavaTrigger at x = 2 is handed the lava and a start position of (0, -5).
            var trigger = Box<LavaTrigger>("Lava Trigger", t, 2f, 0f);
            Set(trigger, "lava", lava);
            Set(trigger, "startPosition", new Vector2(0f, -5f));
        },
        ["TntExplosion"] = t =>
        {
            // The wall spans x 3..4 and y -0.5..1.5, so the player meets it before the level wall
            // at x = 4. Its TNT child is a 1.2 by 2 box holding TntExplosion.
            var wall = Box<DestroyableWall>("Tnt Wall", t, 3.5f, 0.5f, 1f, 2f);
            Set(wall, "destroySoundEmitter", wall.gameObject.AddComponent<StudioEventEmitter>());
            Set(wall, "tntExplosion", Box<TntExplosion>("Tnt", wall.transform, 0f, 0f, 1.2f, 2f).gameObject);
        },
        ["RotatingSpikeball"] = t => { var s = GameScene.Add<RotatingSpikeball>("Spikeball", t, typeof(Animator), typeof(Spikeball)); s.transform.localPosition = new Vector3(3f, 0f, 0f); Hurt(s.transform); },
        ["LaserConstant"] = t =>
        {
            // The solid ceiling at y = 6 is on the Platform layer, the only layer in the laser's
            // collisionMask.
            Box<BoxCollider2D>("Ceiling", t, 0f, 6f, 40f, 1f, "Platform", true);
            var laser = GameScene.Add<LaserConstant>("Laser", t);
            laser.transform.localPosition = new Vector3(3f, -0.5f, 0f);
            // laserStartPos is the laser's own transform, and both sprite objects are plain
            // children made by GameScene.Make.
            laser.laserStartPos = laser.transform;
            laser.collisionMask = LayerMask.GetMask("Platform");
            laser.spriteMask = GameScene.Make("Mask", laser.transform);
            laser.laserGraphics = GameScene.Make("Graphics", laser.transform);
            // The hitbox is a thin 0.2-wide strip at the laser's own position.
            Hurt(laser.transform, 0f, 0f, 0.2f, 1f);
        },
        ["ShootLaser"] = t => { var s = Laser(t); s.waitTime = 0.5f; s.shootTime = 30f; },
        ["Projectile"] = t => { var p = GameScene.Add<Projectile>("Projectile", t); p.transform.localPosition = new Vector3(3f, 0f, 0f); p.Speed = 0.5f; p.ShootDirection = Vector2.left; p.hitMask = LayerMask.GetMask("PlayerHitbox"); },
    };

    // A Laser shooting up from (3, -0.5) with ShootLaser beside it; its idle-to-shoot animation raises "start", shoot-to-idle "stop".
    static ShootLaser Laser(Transform t)
    {
        // This is the same place as the LaserConstant, (3, -0.5), in the player's path.
        var laser = GameScene.Add<Laser>("Laser", t);
        laser.transform.localPosition = new Vector3(3f, -0.5f, 0f);
        GameScene.Add<SkeletonAnimation>("Skeleton", laser.transform);
        laser.laserGraphics = GameScene.Make("Graphics", laser.transform);
        foreach (string a in "idleAnimation shootAnimation idleToShootAnimation shootToIdleAnimation".Split(' '))
        {
            var asset = ScriptableObject.CreateInstance<AnimationReferenceAsset>();
            // Each asset name is the field name with a "laser " prefix.
            asset.name = "laser " + a;
            Set(laser, a, asset);
        }
        // Both event keys are placed at time 0, the very start of their animations.
        laser.idleToShootAnimation.Animation.Events["start"] = 0f;
        laser.shootToIdleAnimation.Animation.Events["stop"] = 0f;
        foreach (string e in "impactSoundEmitter impactStopSoundEmitter".Split(' ')) Set(laser, e, laser.gameObject.AddComponent<StudioEventEmitter>());
        // The 0.2 by 5 hitbox is centred 2.5 above the laser, so it covers from the laser's
        // position up to 5 units above it, y -0.5..4.5 in the room.
        Hurt(laser.transform, 0f, 2.5f, 0.2f, 5f);
        // ShootLaser is added last, after every Laser field above is filled.
        return laser.gameObject.AddComponent<ShootLaser>();
    }

    // Builds the persistent scene, registers chapter 1 with what level puts in room "0" (woken together), and starts it.
    static void Play(Action<Transform> level, bool wall = true)
    {
        StartTests.Build();
        Levels.Chapter(0, room =>
        {
            var sleeping = GameScene.Make("Objects", room);
            // The level is built inactive, so its components only wake when the parent is
            // activated, after all fields are set and every part exists; Unity runs no Awake or
            // OnEnable on inactive objects.
            sleeping.SetActive(false);
            // The 1 by 5 wall at (4, 2) spans x 3.5..4.5 and y -0.5..4.5, and it stops the walking
            // player at x = 3.25. Tests that need the player to walk further pass wall = false.
            if (wall) Box<BoxCollider2D>("Wall", sleeping.transform, 4f, 2f, 1f, 5f, "Platform", true);
            level(sleeping.transform);
            sleeping.SetActive(true);
        });
        // One second of running comes before the chapter starts, and the game must then be in GAME
        // state.
        Host.Engine.Run(1f);
        Levels.StartChapter(0);
        Assert.Equal(GameManager.GameState.GAME, GM.gameState);
    }

    static SaveData Save => PlayerDataHandler.Instance.GetCurrentSaveFile();

    /// <summary>
    /// MemberData needs each case as an object array, so there is one row per key and adding a
    /// Hazards entry adds a case.
    /// </summary>
    public static IEnumerable<object[]> HazardNames() { foreach (string n in Hazards.Keys) yield return new object[] { n }; }

    [Theory]
    [MemberData(nameof(HazardNames))]
    public void EachHazardKillsThePlayerWhoComesBackAtTheCheckpoint(string hazard)
    {
        // The player holds right until killed, for up to 5 s. The death must be counted once, both
        // in the chapter stats and in the save's entry for level 0. After 1.5 s the player must be
        // alive at the origin.
        Play(Hazards[hazard]);
        Host.Pad.Hold("Move Horizontal", 1f);
        Assert.True(Levels.RunUntil(() => Player.IsKilled, 5f), hazard + " did not kill");
        Host.Pad.Release("Move Horizontal");
        Assert.Equal(1, PlayerStatsHandler.Instance.GetCurrentChapterDeathCount());
        Assert.Equal(1, Save.chapterDatas[0].levelDatas.Find(l => l.levelIndex == 0).deaths);
        Host.Engine.Run(1.5f);
        Assert.False(Player.IsKilled);
        Assert.Equal(GameManager.GameState.GAME, GM.gameState);
        Assert.Equal(Vector3.zero, Player.transform.position);
    }

    /// <summary>
    /// Holds right until the player is killed (up to 5 s), releases, waits 1.5 s for the respawn
    /// and returns where the player came back.
    /// </summary>
    static Vector3 RespawnAfterDeath()
    {
        Host.Pad.Hold("Move Horizontal", 1f);
        Assert.True(Levels.RunUntil(() => Player.IsKilled, 5f));
        Host.Pad.Release("Move Horizontal");
        Host.Engine.Run(1.5f);
        return Player.transform.position;
    }

    [Fact]
    public void RespawnBringsBackCoinsSinceTheCheckpointAndRestartsTheRoom()
    {
        CoinPickup coin = null;
        // The coin at x = 1.5 lies on the way to the falling spike, so it is collected before the
        // death.
        Play(t => { coin = Box<CoinPickup>("Coin", t, 1.5f, 0f); GameScene.Add<SkeletonAnimation>("Coin Skeleton", coin.transform, typeof(MeshRenderer)); Hazards["FallingSpike"](t); });
        // The spike is found before the death so its place after the respawn can be checked.
        var spike = UnityEngine.Object.FindObjectOfType<FallingSpikeDamager>();
        Assert.Equal(Vector3.zero, RespawnAfterDeath());
        // After the respawn the coin can be collected again at its place, the collected count is 0
        // and the UI shows 0 of 1. The spike is active again at (3.25, 4).
        Assert.True(coin.GetComponent<Collider2D>().enabled);
        Assert.Equal(new Vector3(1.5f, 0f, 0f), coin.transform.position);
        Assert.Equal(0, PlayerStatsHandler.Instance.GetCoinsCollected());
        Assert.Equal("0 / 1", UIHandler.Instance.CoinCountUI.text);
        Assert.True(spike.gameObject.activeSelf);
        Assert.Equal(new Vector3(3.25f, 4f, 0f), spike.transform.position);
    }

    [Theory]
    [InlineData(true, 2f)]
    [InlineData(false, 0f)]
    public void ExtraSaveSpawnIsTheRespawnPointOnlyWhenTheOptionIsOn(bool option, float x)
    {
        // The 0.2-wide extra spawn at x = 2 lies between the start and the spike at x = 3, so the
        // player crosses it before dying.
        Play(t => { Box<ExtraSaveSpawn>("Extra Spawn", t, 2f, 0f, 0.2f); Hazards["Spike"](t); });
        // The option is set after Play but before the walk that crosses the spawn.
        GameOptions.Instance.SetOption("ExtraSpawnPoints", option);
        // With the option on the respawn is (2, 0, 0); with it off the player returns to the
        // origin.
        Assert.Equal(new Vector3(x, 0f, 0f), RespawnAfterDeath());
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void HeldSuicideRestartsOnlyWhenTheOptionAllowsIt(bool option)
    {
        Play(t => { });
        GameOptions.Instance.SetEnableRestartButton(option);
        // A 0.3 s hold must not kill. A later 0.7 s hold kills only when the restart button option
        // is on, and that death counts in the chapter stats.
        Host.Pad.Hold("Suicide", 1f, 0.3f);
        Host.Engine.Run(0.4f);
        Assert.False(Player.IsKilled);
        Host.Pad.Hold("Suicide", 1f, 0.7f);
        Host.Engine.Run(0.7f);
        Assert.Equal(option, Player.IsKilled);
        Assert.Equal(option ? 1 : 0, PlayerStatsHandler.Instance.GetCurrentChapterDeathCount());
    }

    // Room "0" is x -5..5, room "1" x 5..15 with its checkpoint at x = 10; each room holds an ActiveRoom, ActiveLights and an ActiveObject.
    static Checkpoint TwoRooms(Transform room0)
    {
        // Room 1 is a new root object, not a child of room0, and it stays inactive until its
        // checkpoint, spawn and room objects are in place.
        var room1 = new GameObject("Room 1");
        room1.SetActive(false);
        var checkpoint = room1.AddComponent<Checkpoint>();
        Set(checkpoint, "levelIndex", 1);
        // The SaveSpawn box at x = 10 is the checkpoint's spawn point, where the continue test
        // expects the player.
        checkpoint.spawnPos = Box<SaveSpawn>("SaveSpawn", room1.transform, 10f, 0f, 0.5f, 2f).transform;
        foreach (Transform r in new[] { room0, room1.transform })
        {
            // Each room gets an ActiveRoom holding one child, an ActiveLights holding one child,
            // and an ActiveObject with disableGameobject set. The room-change test checks all
            // three in the hidden room.
            GameScene.Make("Thing", GameScene.Make("Room Objects", r, typeof(ActiveRoom)).transform);
            GameScene.Make("Light", GameScene.Make("Lights", r, typeof(ActiveLights)).transform);
            Set(GameScene.Add<ActiveObject>("Active Object", r), "disableGameobject", true);
        }
        room1.SetActive(true);
        // Room 0 is resized and room 1 appended to chapter 0's rooms, giving the ranges described
        // above.
        var rooms = GameScene.ChapterRooms[0].Rooms;
        rooms[0].Dimensions = new Rect(0f, 0f, 10f, 20f);
        rooms.Add(new Room { ID = "1", Dimensions = new Rect(10f, 0f, 10f, 20f) });
        return checkpoint;
    }

    /// <summary>
    /// Returns true when every transform under the named object, inactive ones included, is itself
    /// active. GameObject.Find only finds active objects, so the named root must be active.
    /// </summary>
    static bool Shown(string room) => GameObject.Find(room).GetComponentsInChildren<Transform>(true) is var all && Array.TrueForAll(all, t => t.gameObject.activeSelf);

    [Fact]
    public void WalkingIntoTheNextRoomShowsItHidesTheLastAndSavesCollectedCoins()
    {
        Spike spike = null;
        Play(t =>
        {
            // Play gets wall = false here, so the player can walk past x = 4 into room 1.
            TwoRooms(t);
            var coin = Box<CoinPickup>("Coin", t, 3f, 0f);
            GameScene.Add<SkeletonAnimation>("Coin Skeleton", coin.transform, typeof(MeshRenderer));
            Hazards["Spike"](t);
            spike = t.GetComponentInChildren<Spike>(true);
            // The spike moves to x = -3, behind the start and off the path, still in room 0. Its
            // 30 s wait from the Hazards entry is cut to 1 s with a 1 s launch time, short enough
            // to cycle within the 2.5 s watched at the end.
            spike.transform.localPosition = new Vector3(-3f, 0f, 0f);
            Set(spike, "waitTime", 1f);
            Set(spike, "timeToLaunch", 1f);
        }, false);
        Assert.True(Shown("Room 0"));
        Host.Pad.Hold("Move Horizontal", 1f);
        // The player walks right until reaching room 1's checkpoint at x = 10.
        Assert.True(Levels.RunUntil(() => Player.transform.position.x >= 10f, 5f));
        Host.Pad.Release("Move Horizontal");
        Host.Engine.Run(0.5f);
        // Room 1 is current and fully shown. In room 0 the ActiveObject is switched off, along
        // with the single child of ActiveLights and of ActiveRoom.
        Assert.Equal(1, GameScene.ChapterRooms[0].CurrentRoomIndex);
        Assert.True(Shown("Room 1"));
        Assert.False(GameObject.Find("Room 0").GetComponentInChildren<ActiveObject>(true).gameObject.activeSelf);
        Assert.False(GameObject.Find("Room 0").GetComponentInChildren<ActiveLights>(true).transform.GetChild(0).gameObject.activeSelf);
        Assert.False(GameObject.Find("Room 0").GetComponentInChildren<ActiveRoom>(true).transform.GetChild(0).gameObject.activeSelf);
        // The coin at x = 3 was picked up on the way and still counts after the room change.
        Assert.Equal(1, PlayerStatsHandler.Instance.GetCoinsCollected());
        var spikeSound = Host.Scene.Get<StudioEventEmitter>(spike, "triggerSoundEmitter");
        // The sound is stopped by hand first, so IsPlaying can only be true again if the spike
        // triggers during the next 2.5 s.
        spikeSound.Stop();
        Host.Engine.Run(2.5f);
        Assert.False(spikeSound.IsPlaying()); // the hidden room's automatic spike rests
    }

    [Fact]
    public void TouchingACheckpointSavesTheChapterSoThatContinueResumesThere()
    {
        // The level is kept in a variable so the same objects can be built again after the engine
        // reset; the coin at x = 7 lies on the way to the checkpoint.
        Action<Transform> level = t => { TwoRooms(t); var coin = Box<CoinPickup>("Coin", t, 7f, 0f); GameScene.Add<SkeletonAnimation>("Coin Skeleton", coin.transform, typeof(MeshRenderer)); };
        Play(level, false);
        // A 0.6 s suicide hold and 2 s of running give one death and a respawn before the walk.
        Host.Pad.Hold("Suicide", 1f, 0.6f);
        Host.Engine.Run(2f);
        Host.Pad.Hold("Move Horizontal", 1f);
        Assert.True(Levels.RunUntil(() => Player.transform.position.x >= 10f, 5f));
        Host.Pad.Release("Move Horizontal");
        Host.Engine.Run(0.5f);
        ChapterData data = Save.chapterDatas[0];
        // The checkpoint save must hold a continue at x = 10 with one death, one coin and a
        // positive time.
        Assert.Equal((true, 10f, 1, 1), (data.hasContinue, ((Vector3)data.savePosition).x, data.savedDeaths, data.savedCoins));
        Assert.True(data.savedTime > 0f);

        Host.Engine.Reset(); // the next start loads the save from disk
        // After the reset only GameScene.Build runs, not StartTests.Build, and the level is
        // rebuilt without the inactive parent.
        GameScene.Build();
        Levels.Chapter(0, room => { var objects = GameScene.Make("Objects", room); level(objects.transform); });
        Host.Engine.Run(1f);
        GM.SetSelectedChapter(0);
        // Continuing must reach GAME within 10 s and put the player on the checkpoint spawn, with
        // the saved death and coin counts.
        GM.ContinueSelectedChapter();
        Assert.True(Levels.RunUntil(() => GM.IsGameState(GameManager.GameState.GAME), 10f));
        Assert.Equal(new Vector3(10f, 0f, 0f), Player.transform.position);
        Assert.Equal((1, 1), (PlayerStatsHandler.Instance.GetCurrentChapterDeathCount(), PlayerStatsHandler.Instance.GetCoinsCollected()));
    }

    [Fact]
    public void ABoxInTheirTriggersNeitherLaunchesTheFireNorHoldsTheCrushingWall()
    {
        LaunchingFire fire = null;
        Play(t =>
        {
            Hazards["LaunchingFire"](t);
            fire = t.GetComponentInChildren<LaunchingFire>(true);
            // The CrushingWall sits on the fire's spot with an empty particle list; the player
            // stays at the origin, away from both triggers.
            Set(Box<CrushingWall>("Crushing Wall", t, 3f, 0f), "particleSystems", new List<ParticleSystem>());
            // The crate starts at x = -10 and is kinematic, so gravity does not move it. After
            // Play it is placed straight into both triggers at (3, 0).
            Box<BoxCollider2D>("Crate", t, -10f, 0f, 0.5f, 0.5f, "Default", true).gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        });
        GameObject.Find("Crate").transform.position = new Vector3(3f, 0f, 0f);
        Host.Engine.Run(0.5f);
        // Half a second later the fire's damager must still be off, and the player must not count
        // as on a crushing wall.
        Assert.False(fire.GetComponentInChildren<Damager>().DamageActivated);
        Assert.False(Player.OnCrushingWall());
    }

    [Fact]
    public void CrusherRestartedWhileWaitingStillCrushes()
    {
        // The Crusher entry sets moveAtStart. The restart comes 0.3 s in, and 2 s later the
        // crusher must be below its start height of 4.
        Play(Hazards["Crusher"]);
        var crusher = UnityEngine.Object.FindObjectOfType<Crusher>();
        Host.Engine.Run(0.3f);
        crusher.RestartToStartPosition();
        Host.Engine.Run(2f);
        Assert.True(crusher.transform.position.y < 4f);
    }

    [Fact]
    public void LaserFiringWhenThePlayerDiesIsHarmlessAfterTheRespawn()
    {
        Laser laser = null;
        // ShootLaser is removed, so only the explicit StartLaser call starts the beam.
        Play(t => { laser = Laser(t).GetComponent<Laser>(); UnityEngine.Object.Destroy(laser.GetComponent<ShootLaser>()); });
        GameObject damager = laser.GetComponentInChildren<Damager>(true).gameObject;
        laser.StartLaser(); // as a start trigger does
        Host.Engine.Run(0.1f);
        // The hitbox is on 0.1 s after StartLaser. After a suicide and 2 s of respawn, the player
        // is alive and the hitbox is off again.
        Assert.True(damager.activeSelf);
        Host.Pad.Hold("Suicide", 1f, 0.6f);
        Host.Engine.Run(2f);
        Assert.False(Player.IsKilled);
        Assert.False(damager.activeSelf);
    }

    [Fact]
    public void LaserTriggersStartAndStopLasersAndSilenceThem()
    {
        Laser laser = null;
        LaserShootTrigger start = null, stop = null;
        LaserConstant constant = null;
        Play(t =>
        {
            laser = Laser(t).GetComponent<Laser>();
            // As in the previous test, only triggers drive this laser.
            UnityEngine.Object.Destroy(laser.GetComponent<ShootLaser>());
            // The collider and kinematic Rigidbody2D let the laser meet the trigger boxes moved
            // onto it; in Unity 2D a trigger contact needs a Rigidbody2D on one side.
            laser.gameObject.AddComponent<BoxCollider2D>();
            laser.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            // Both triggers wait at (-10, 5), away from the player and the laser. The start
            // trigger keeps its default action, and the stop trigger is set to STOP.
            start = Box<LaserShootTrigger>("Start", t, -10f, 5f);
            stop = Box<LaserShootTrigger>("Stop", t, -10f, 5f);
            Set(stop, "laserAction", LaserShootTrigger.LaserAction.STOP);
            Hazards["LaserConstant"](t);
            constant = t.GetComponentInChildren<LaserConstant>(true);
            // The constant laser moves to x = -3 and gets a sound emitter; the Silence trigger at
            // x = -1 lists it.
            constant.transform.localPosition = new Vector3(-3f, -0.5f, 0f);
            Set(constant, "laserSoundEmitter", constant.gameObject.AddComponent<StudioEventEmitter>());
            Set(Box<StopLaserAudioTrigger>("Silence", t, -1f, 0f), "lasers", new List<LaserConstant> { constant });
        });
        GameObject damager = laser.GetComponentInChildren<Damager>(true).gameObject;
        Assert.False(damager.activeSelf);
        // Moving a trigger onto the laser and running 0.1 s switches the hitbox on; doing the same
        // with the stop trigger switches it off.
        start.transform.position = laser.transform.position;
        Host.Engine.Run(0.1f);
        Assert.True(damager.activeSelf);
        stop.transform.position = laser.transform.position;
        Host.Engine.Run(0.1f);
        Assert.False(damager.activeSelf);

        var sound = Host.Scene.Get<StudioEventEmitter>(constant, "laserSoundEmitter");
        // The constant laser's sound plays from the start. Walking left for half a second reaches
        // the Silence trigger at x = -1, which must stop it, while the player stays short of the
        // laser at x = -3.
        Assert.True(sound.IsPlaying());
        Host.Pad.Hold("Move Horizontal", -1f, 0.5f);
        Host.Engine.Run(0.5f);
        Assert.False(sound.IsPlaying());
        Assert.False(Player.IsKilled);
    }
}
