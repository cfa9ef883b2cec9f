/*
 * Places a level object, such as a jump pad, bumper, dash burst, jump burst, dash pipe, dash zone,
 * handle, booster, boost trigger, portal pair or moving platform, in a chapter room near the
 * player. The tests then check how it takes over the player's movement. Box creates the object's
 * collider, skeleton child and component. Add, Anims and Sounds fill the component's serialized
 * fields with named children, animations and sound emitters, and Zone, Boost and Portals combine
 * them for the larger objects. Play starts the chapter with every skill enabled, and Walk holds
 * the stick for exactly as long as it runs the engine.
 */
using System;
using Spine.Unity;
using UnityEngine;
using Xunit;

[Collection("Host")]
public class PlayerMoversTests
{
    static Player P => GameScene.Player;

    // A box collider (trigger unless solid) with component T at (x, y) in the room, with a skeleton child.
    static T Box<T>(Transform room, float x, float y, float w = 1f, float h = 1f, bool trigger = true) where T : Component
    {
        // The collider's object is named after the component type, and it is centred at (x, y)
        // because the collider has no offset.
        var box = GameScene.Add<BoxCollider2D>(typeof(T).Name, room);
        box.isTrigger = trigger;
        box.size = new Vector2(w, h);
        box.transform.localPosition = new Vector3(x, y, 0f);
        // Each box gets a child named "Skeleton" carrying a SkeletonAnimation and MeshRenderer;
        // the booster tests look it up by that name.
        GameScene.Add<SkeletonAnimation>("Skeleton", box.transform, typeof(MeshRenderer));
        // The component is added last, after the collider and skeleton child exist.
        return box.gameObject.AddComponent<T>();
    }

    /// <summary>
    /// Sets a serialized field by its name through the host.
    /// </summary>
    static void Set(object target, string field, object value) => Host.Scene.Set(target, field, value);

    // The persistent scene with all skills and a chapter whose room holds what level puts there, started and in GAME.
    static void Play(Action<Transform> level)
    {
        StartTests.Build();
        Levels.Chapter(0, level);
        Host.Engine.Run(1f);
        PlayerSkills.Instance.EnableAllSkills();
        Levels.StartChapter(0);
    }

    // A child with component T set as c's serialized field of that name.
    static T Add<T>(Component c, string field) where T : Component { var e = GameScene.Add<T>(field, c.transform); Set(c, field, e); return e; }
    /// <summary>
    /// Because the hold lasts as long as the run, the stick is released when the call returns.
    /// Passing x = -1 walks left.
    /// </summary>
    static void Walk(float seconds, float x = 1f) { Host.Pad.Hold("Move Horizontal", x, seconds); Host.Engine.Run(seconds); }
    /// <summary>
    /// Each name f sets the field f + "Animation"; "idle launch" sets idleAnimation and
    /// launchAnimation.
    /// </summary>
    static void Anims(Component c, string names) { foreach (string f in names.Split(' ')) Set(c, f + "Animation", Levels.Anim(f)); }
    /// <summary>
    /// One StudioEventEmitter child per field, named after it; e.g. "movingPlatSoundEmitter" is
    /// found again in PlatformCarriesPlayerWaitsAndReturns.
    /// </summary>
    static void Sounds(Component c, string fields) { foreach (string f in fields.Split(' ')) Add<FMODUnity.StudioEventEmitter>(c, f); }

    [Fact]
    public void JumpPadLaunchesPlayerWhoRunsOntoIt()
    {
        // The pad is a 1 × 1 trigger at x = 2, reached after about 0.4 s of walking right.
        Play(room => { var pad = Box<JumpPad>(room, 2f, 0f); pad.idleAnimation = Levels.Anim("idle"); pad.launchAnimation = Levels.Anim("launch"); });
        Walk(0.4f);
        Host.Engine.Run(0.15f);
        Assert.Equal(Player.PlayerState.JUMPPAD, P.playerState);
        Assert.True(P.GetVelocity().y > 10f);
        Assert.True(Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake.Instance.IsShaking);
        Host.Engine.Run(0.25f);
        Assert.True(P.transform.position.y > 3f);
        Host.Pad.Press("Jump"); // rising from the pad: a double jump
        Host.Engine.Step();
        Assert.Equal(Player.PlayerState.DOUBLEJUMP, P.playerState);
    }

    [Fact]
    public void WallJumpPadDoesNotLaunchFromTheFloor()
    {
        // Same pad, but marked as a wall jump pad. Walking 0.7 s crosses it and the player must
        // stay at y = 0.
        Play(room => { var pad = Box<JumpPad>(room, 2f, 0f); Set(pad, "wallJumpPad", true); });
        Walk(0.7f);
        Assert.Equal(0f, P.transform.position.y, 3);
        Assert.NotEqual(Player.PlayerState.JUMPPAD, P.playerState);
    }

    [Fact]
    public void DestroyableJumpPadBreaksAndRespawns()
    {
        JumpPadDestroyable pad = null;
        Play(room =>
        {
            pad = Box<JumpPadDestroyable>(room, 2f, 0f);
            pad.idleAnimation = Levels.Anim("idle"); pad.launchAnimation = Levels.Anim("launch");
            Set(pad, "jumpPadGraphics", GameScene.Make("Graphics", pad.transform));
            Set(pad, "platformCollider", Add<BoxCollider2D>(pad, "platformCollider"));
            // The graphics object and platform collider are children named "Graphics" and
            // "platformCollider", found by name below.
            Sounds(pad, "launchSoundEvent explodeSoundEvent");
        });
        Walk(0.4f);
        Host.Engine.Run(0.2f);
        Assert.Equal(Player.PlayerState.JUMPPAD, P.playerState);
        var graphics = pad.transform.Find("Graphics").gameObject;
        var platform = pad.transform.Find("platformCollider").GetComponent<BoxCollider2D>();
        Assert.False(graphics.activeSelf);
        Assert.False(platform.enabled);
        // Within 4 s the pad is back: graphics shown and platform collider on again.
        Host.Engine.Run(4f);
        Assert.True(graphics.activeSelf);
        Assert.True(platform.enabled);
    }

    [Fact]
    public void BumperPushesPlayerAwayFromItsCentre()
    {
        // A 2 × 2 bumper centred at (2, 0.5); a player coming from the left is pushed back to the
        // left.
        Play(room => Anims(Box<Bumper>(room, 2f, 0.5f, 2f, 2f), "idle launch"));
        Walk(0.25f);
        Assert.True(Levels.RunUntil(() => P.IsPlayerState(Player.PlayerState.JUMPPAD), 0.5f));
        Assert.False(P.IsInControl());
        Host.Engine.Run(0.2f);
        // Time runs at normal speed again 0.2 s after the hit.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(P.GetVelocity().x < -9f);
        // Control returns within 1.5 s, by which time the push has carried the player past x = -5.
        Host.Engine.Run(1.5f);
        Assert.True(P.IsInControl());
        Assert.True(P.transform.position.x < -5f);
    }

    [Fact]
    public void DashBurstHoldsPlayerThenDashesTheAimedWay()
    {
        Play(room => { var b = Box<DashBurst>(room, 2f, 0f); Anims(b, "idle active dashLeft dashRight dashUp dashTopLeft dashTopRight dashBottomLeft dashBottomRight"); Sounds(b, "soundEmitter"); });
        Walk(0.5f);
        Assert.Equal(Player.PlayerState.DASHLOAD, P.playerState);
        // The burst holds the player exactly at its centre.
        Assert.Equal(new Vector3(2f, 0f, 0f), P.transform.position);
        // Stick up aims the dash, so the player rises above y = 2 while x stays at 2.
        Host.Pad.Hold("Move Vertical", 1f, 0.3f);
        Host.Pad.Press("Dash");
        Host.Engine.Run(0.1f);
        Assert.Equal(Player.PlayerState.LIGHTDASH, P.playerState);
        Assert.True(P.transform.position.y > 2f);
        Assert.Equal(2f, P.transform.position.x, 3);
    }

    [Fact]
    public void JumpBurstCatchesPlayerLaunchesAndRespawns()
    {
        JumpBurst burst = null;
        Play(room =>
        {
            burst = Box<JumpBurst>(room, 2f, 0f);
            Anims(burst, "idle idle2 aimDown aimLeft aimUp aimLocked launchDown launchLeft launchUp respawn");
            Add<ParticleSystem>(burst, "launchParticles"); Add<ParticleSystem>(burst, "lockedParticles");
            Sounds(burst, "grabSound launchSound");
            // The arrow bone is the burst's own transform rather than a separate bone object.
            Set(burst, "arrowBone", burst.transform);
        });
        Walk(0.35f);
        Assert.Equal(Player.PlayerState.JUMPBURST, P.playerState);
        Assert.Equal(new Vector3(2f, 0f, 0f), P.transform.position);
        // Aiming right for 0.3 s launches the player up and to the right, and the burst's collider
        // turns off.
        Host.Pad.Hold("Move Horizontal", 1f, 0.3f);
        Host.Engine.Run(0.3f);
        Assert.Equal(Player.PlayerState.JUMPPAD, P.playerState);
        Vector2 v = P.GetVelocity();
        Assert.True(v.x > 10f && v.y > 10f);
        var collider = burst.GetComponent<Collider2D>();
        Assert.False(collider.enabled);
        burst.transform.parent.Find("SaveSpawn").position = burst.transform.position; // respawned into it, no input: straight up
        // Holding Suicide 0.6 s kills the player, who respawns at SaveSpawn inside the burst and
        // is then launched with no stick input.
        Host.Pad.Hold("Suicide", 1f, 0.6f);
        Assert.True(Levels.RunUntil(() => P.IsPlayerState(Player.PlayerState.JUMPPAD) && P.transform.position.x == 2f, 3f));
        Assert.Equal(new Vector2(0f, 25f), P.GetVelocity());
        Host.Engine.Run(2f);
        Assert.True(collider.enabled);
    }

    [Fact]
    public void DashPipeCarriesDashingPlayerThrough()
    {
        Play(room =>
        {
            // The pipe is 4 wide at x = 5, spanning x = 3 to 7; a short walk and a dash reach its
            // left end.
            var b = Box<DashPipe>(room, 5f, 0f, 4f, 1f);
            Add<BoxCollider2D>(b, "topCollider"); Add<BoxCollider2D>(b, "bottomCollider"); Add<ParticleSystem>(b, "smokeParticle");
            Sounds(b, "enterSoundEmitter exitSoundEmitter");
        });
        Walk(0.15f);
        Host.Pad.Press("Dash");
        Assert.True(Levels.RunUntil(() => P.playerDash.IsPipeDashing(), 1f));
        Assert.True(Levels.RunUntil(() => !P.playerDash.IsPipeDashing(), 1f));
        // The pipe dash ends just past the right end at x = 7, still moving at 20.
        Assert.InRange(P.transform.position.x, 7f, 7.5f);
        Assert.Equal(20f, P.GetVelocity().x, 1);
    }

    [Fact]
    public void WalkingThroughDashPipeIsNoPipeDash()
    {
        Play(room =>
        {
            // This pipe spans x = 2 to 4, and the player walks in without dashing.
            var b = Box<DashPipe>(room, 3f, 0f, 2f, 1f);
            Add<BoxCollider2D>(b, "topCollider"); Add<BoxCollider2D>(b, "bottomCollider");
            Sounds(b, "enterSoundEmitter exitSoundEmitter");
        });
        Walk(1f);
        Assert.False(P.playerDash.IsPipeDashing());
        // The player is carried past the pipe's right end at x = 4 without a pipe dash.
        Assert.True(P.transform.position.x > 4f);
    }

    static DashZone Zone(Transform room)
    {
        // A 3 × 3 zone at x = 3, spanning x = 1.5 to 4.5, with arrow and light objects and one
        // glass piece.
        var b = Box<DashZone>(room, 3f, 0f, 3f, 3f);
        Anims(b, "off on action");
        Sounds(b, "onSound offSound destroySound");
        foreach (string f in "arrow dashZoneLight".Split(' ')) Set(b, f, GameScene.Make(f, b.transform));
        Set(b, "glassPieces", new System.Collections.Generic.List<Rigidbody2D> { GameScene.Add<Rigidbody2D>("Glass", b.transform) });
        GameScene.Add<ParticleSystem>("Particles", b.transform);
        return b;
    }

    [Fact]
    public void DashZoneDashesPlayerThroughItsCentreBreaksAndRespawns()
    {
        DashZone zone = null;
        Play(room => zone = Zone(room));
        // After 0.4 s of walking the player is inside the zone when the dash is pressed.
        Walk(0.4f);
        Host.Pad.Press("Dash");
        Host.Engine.Step();
        Assert.Equal(Player.PlayerState.LIGHTDASH, P.playerState);
        Assert.True(P.GetVelocity().x > 40f);
        var collider = zone.GetComponent<Collider2D>();
        Assert.False(collider.enabled);
        // The glass piece is shown while the zone is broken and hidden again after it respawns
        // within 5 s.
        Assert.True(zone.transform.Find("Glass").gameObject.activeSelf);
        Host.Engine.Run(5f);
        Assert.True(collider.enabled);
        Assert.False(zone.transform.Find("Glass").gameObject.activeSelf);
    }

    [Fact]
    public void HandleHoldsPlayerUntilJumpOrDash()
    {
        // A handle at (2, 0.3) that changes animation when triggered and has a dash arrow object.
        Play(room => { var h = Box<Handle>(room, 2f, 0.3f); Anims(h, "idle active"); Set(h, "changeAnimationOnTrigger", true); Set(h, "dashArrow", GameScene.Make("Arrow", h.transform)); });
        Walk(0.5f);
        Host.Engine.Run(0.5f);
        Assert.Equal(Player.PlayerState.ONWALLHANDLE, P.playerState);
        // The handle holds the player exactly at its position.
        Assert.Equal(new Vector3(2f, 0.3f, 0f), P.transform.position);
        Host.Pad.Hold("Move Vertical", 1f, 0.2f);
        Host.Pad.Press("Dash");
        Host.Engine.Run(0.1f);
        Assert.Equal(Player.PlayerState.LIGHTDASH, P.playerState);
        Assert.True(P.transform.position.y > 2f);
    }

    [Fact]
    public void WallHandleJumpsPlayerAwayFromTheWall()
    {
        Play(room => { var h = Box<Handle>(room, 2f, 0.3f); Set(h, "onWall", true); });
        Walk(0.5f);
        Host.Engine.Run(0.3f);
        Assert.Equal(Player.PlayerState.ONWALLHANDLE, P.playerState);
        Host.Pad.Press("Jump");
        Host.Engine.Run(0.1f);
        // Jumping off a wall handle sends the player left, away from the wall, and the handle
        // cannot be used again right away.
        Assert.True(P.GetVelocity().x < 0f);
        Assert.True(P.transform.position.y > 0.5f);
        Assert.False(P.CanWallHandle());
    }

    static BoostController Boost(Transform room, float maxFuel = 20f, bool kill = false)
    {
        // The booster is 2 × 2 at (2, 1.3). Its handle is 1 × 1 at local (0, -1), world (2, 0.3),
        // where the walking player reaches it.
        var boost = Box<BoostController>(room, 2f, 1.3f, 2f, 2f);
        Box<BoostHandle>(boost.transform, 0f, -1f);
        Anims(boost, "idle action moving explode");
        Set(boost, "skeletonAnimation", boost.GetComponentInChildren<SkeletonAnimation>());
        Set(boost, "jetPackIK", GameScene.Make("IK", boost.transform).transform);
        foreach (string f in "moveParticles sparksParticles explodeParticles".Split(' ')) Add<ParticleSystem>(boost, f);
        Add<TMPro.TextMeshPro>(boost, "fuelText");
        // Fuel defaults to 20, and the booster can kill its rider when it explodes.
        Set(boost, "maxFuel", maxFuel);
        Set(boost, "killPlayerOnExplode", kill);
        return boost;
    }

    [Fact]
    public void BoostCarriesPlayerSteersBurstsAndBurnsFuel()
    {
        BoostController boost = null;
        Play(room => boost = Boost(room));
        Walk(0.5f);
        Assert.Equal(Player.PlayerState.ONWALLHANDLE, P.playerState);
        Assert.True(P.OnBooster());
        // With no stick input the booster rises straight up from x = 2.
        Host.Engine.Run(0.5f);
        Assert.True(boost.transform.position.y > 2f);
        Assert.Equal(2f, boost.transform.position.x, 3);
        Walk(0.5f);
        Vector3 at = boost.transform.position;
        Host.Engine.Run(0.1f);
        // Cruise is the distance steered right over 0.1 s; the dash must then cover more than
        // twice that in the same time.
        float cruise = boost.transform.position.x - at.x;
        Assert.True(cruise > 0.7f);
        Host.Pad.Press("Dash");
        at = boost.transform.position;
        Host.Engine.Run(0.1f);
        Assert.True(boost.transform.position.x - at.x > 2f * cruise);
        // Fuel, 20 at the start, must have dropped below 15 after the steering and the dash.
        Assert.True(boost.CurrentFuel < 15f);
        // The fuel text shows the current fuel with one decimal.
        Assert.Equal(boost.CurrentFuel.ToString("0.0"), boost.transform.Find("fuelText").GetComponent<TMPro.TextMeshPro>().text);
        Assert.Equal(Player.PlayerState.ONWALLHANDLE, P.playerState);
        // The rider hangs one unit below the booster, the handle's offset.
        Assert.Equal(boost.transform.position.y - 1f, P.transform.position.y, 1);
        Host.Pad.Hold("Suicide", 1f, 0.6f);
        Assert.True(Levels.RunUntil(() => P.IsKilled, 2f));
        // Waits for the respawn and for the game state to be GAME again before grabbing the
        // booster once more.
        Assert.True(Levels.RunUntil(() => !P.IsKilled && GameManager.Instance.IsGameState(GameManager.GameState.GAME), 3f));
        Walk(0.5f);
        Host.Engine.Run(0.5f);
        Assert.Equal(2f, boost.transform.position.x, 3); // no input after the reset: up, not the way it was last steered
        Assert.True(boost.transform.position.y > 2f);
    }

    [Fact]
    public void BoostOutOfFuelExplodesKillsRiderAndRespawnsWithPlayer()
    {
        BoostController boost = null;
        // With only 2 fuel and killPlayerOnExplode set, the ride ends in an explosion that kills
        // the rider within 1.5 s.
        Play(room => boost = Boost(room, 2f, true));
        Walk(0.5f);
        Assert.True(Levels.RunUntil(() => P.IsKilled, 1.5f));
        Assert.False(boost.CanGrab());
        Assert.False(boost.GetComponentInChildren<BoostHandle>().PlayerOnBoostHandle());
        Assert.False(boost.transform.Find("Skeleton").gameObject.activeSelf);
        Host.Engine.Run(1f);
        Assert.True(Levels.RunUntil(() => GameManager.Instance.IsGameState(GameManager.GameState.GAME), 3f));
        Assert.True(boost.CanGrab());
        // After the respawn the booster is refilled to its maximum and back at its starting
        // position, with its skeleton shown.
        Assert.Equal(2f, boost.CurrentFuel);
        Assert.Equal(new Vector3(2f, 1.3f, 0f), boost.transform.position);
        Assert.True(boost.transform.Find("Skeleton").gameObject.activeSelf);
    }

    [Fact]
    public void BoostJumpTriggerJumpsHigherInsideOnly()
    {
        // The 2 × 2 trigger is centred on the player's start, so the first jump happens inside it.
        Play(room => Box<BoostJumpTrigger>(room, 0f, 0f, 2f, 2f));
        Host.Pad.Press("Jump");
        Host.Engine.Step();
        Assert.Equal(Player.PlayerState.BOOSTJUMP, P.playerState);
        float boosted = P.GetVelocity().y;
        Host.Engine.Run(1.5f);
        // Walking right 0.8 s takes the player out of the trigger before the second jump.
        Walk(0.8f);
        Host.Engine.Run(0.5f);
        Host.Pad.Press("Jump");
        Host.Engine.Step();
        Assert.NotEqual(Player.PlayerState.BOOSTJUMP, P.playerState);
        // Outside the trigger the jump speed is the boosted one divided by 1.5.
        Assert.Equal(boosted / 1.5f, P.GetVelocity().y, 1);
    }

    static Teleport Portals(Transform room, float ax)
    {
        // The teleporter sits at the origin and has no particle systems.
        var t = Box<Teleport>(room, 0f, 0f);
        t.teleportParticles = new ParticleSystem[0];
        Sounds(t, "portalActiveAudioEvent portalInAAudioEvent portalOutAAudioEvent portalInBAudioEvent portalOutBAudioEvent");
        // Portal A is solid, 1 × 2 at (ax, 0.5), facing RIGHT; portal B is 1 × 1 at (-6, 3),
        // facing DOWN.
        t.portalA = Box<Portal>(t.transform, ax, 0.5f, 1f, 2f, false);
        t.portalA.portalDirection = Portal.PortalDirection.RIGHT;
        t.portalB = Box<Portal>(t.transform, -6f, 3f, 1f, 1f, false);
        t.portalB.portalDirection = Portal.PortalDirection.DOWN;
        foreach (var p in new[] { t.portalA, t.portalB }) p.gameObject.layer = LayerMask.NameToLayer("Platform");
        return t;
    }

    [Fact]
    public void PortalTeleportsPlayerAndLaunchesOutOfTheOtherEnd()
    {
        Teleport t = null;
        // With ax = 3, portal A spans x = 2.5 to 3.5, and walking right enters it.
        Play(room => t = Portals(room, 3f));
        Walk(0.6f);
        Assert.True(t.teleported);
        // The player is placed exactly at portal B.
        Assert.Equal(new Vector3(-6f, 3f, 0f), P.transform.position);
        Assert.True(P.IsOnTeleport());
        // 0.4 s later the teleport has ended, and the player is launched upward with x still -6.
        Host.Engine.Run(0.4f);
        Assert.False(P.IsOnTeleport());
        Assert.Equal(Player.PlayerState.JUMPPAD, P.playerState);
        Assert.True(P.transform.position.y > 4f);
        Assert.Equal(-6f, P.transform.position.x, 3);
    }

    [Fact]
    public void PortalEnteredAgainstItsDirectionIsAWall()
    {
        Teleport t = null;
        // With ax = -3, portal A spans x = -3.5 to -2.5, and walking left meets its right face at
        // -2.5.
        Play(room => t = Portals(room, -3f));
        Walk(1f, -1f);
        Assert.False(t.teleported);
        // The player stops a quarter unit short of that face, as against a wall, and is not
        // teleported.
        Assert.Equal(-2.25f, P.transform.position.x, 2);
        Assert.True(P.controller.collisions.left);
    }

    [Fact]
    public void PlatformCarriesPlayerWaitsAndReturns()
    {
        PlatformController pc = null;
        int stops = 0, starts = 0;
        Play(room =>
        {
            // A solid 2 × 0.5 platform centred at y = -0.75 has its top at -0.5, level with the
            // floor, so the player starts on it.
            pc = Box<PlatformController>(room, 0f, -0.75f, 2f, 0.5f, false);
            pc.gameObject.layer = LayerMask.NameToLayer("Platform");
            pc.PassengerMask = LayerMask.GetMask("Player");
            // Speed is 0 while the room is built, so the platform stays put until the test sets it
            // to 2.
            pc.Speed = 0f;
            // Waypoints 4 units apart at speed 2 make each leg 2 s long.
            pc.GlobalWaypoints = new[] { new Vector3(0f, -0.75f), new Vector3(4f, -0.75f) };
            var ev = pc.gameObject.AddComponent<PlatformControllerUnityEvent>();
            ev.platformStopped = new UnityEngine.Events.UnityEvent(); ev.platformContinue = new UnityEngine.Events.UnityEvent();
            // The listeners count how many times the platform stops and how many times it starts
            // moving.
            ev.platformStopped.AddListener(() => stops++);
            ev.platformContinue.AddListener(() => starts++);
            Sounds(pc.gameObject.AddComponent<MovingPlatformAudioHandler>(), "movingPlatSoundEmitter");
        });
        pc.Speed = 2f;
        // After 1 s the platform is moving on its first leg with the player on board at the same
        // x.
        Host.Engine.Run(1f);
        Assert.True(pc.IsMoving());
        Assert.Equal(pc.transform.position.x, P.transform.position.x, 2);
        Assert.Equal(1, starts);
        Assert.True(pc.transform.Find("movingPlatSoundEmitter").GetComponent<FMODUnity.StudioEventEmitter>().IsPlaying());
        // At 2.5 s it waits at x = 4 after one stop.
        Host.Engine.Run(1.5f);
        Assert.True(pc.IsPlatformWaiting());
        Assert.Equal(4f, P.transform.position.x, 2);
        Assert.Equal(1, stops);
        // At 4 s it has started again on the way back, carrying the player.
        Host.Engine.Run(1.5f);
        Assert.Equal(2, starts);
        Assert.True(P.transform.position.x < 3.5f);
        Assert.Equal(pc.transform.position.x, P.transform.position.x, 2);
    }

    [Fact]
    public void MovingWallPushesPlayerAndTakesItBack()
    {
        MovingWall w = null;
        Play(room =>
        {
            // A solid 1 × 3 wall at (3, 1) with its left face at x = 2.5; its waypoints are 6
            // units apart, which takes 3 s at speed 2.
            w = Box<MovingWall>(room, 3f, 1f, 1f, 3f, false);
            w.gameObject.layer = LayerMask.NameToLayer("Platform");
            w.PassengerMask = LayerMask.GetMask("Player");
            w.Speed = 0f;
            w.GlobalWaypoints = new[] { new Vector3(3f, 1f), new Vector3(-3f, 1f) };
        });
        w.Speed = 2f;
        // At 3.2 s the wall waits at x = -3.
        Host.Engine.Run(3.2f);
        Assert.True(w.IsPlatformWaiting());
        // Its left face is then at -3.5, and the pushed player is a quarter unit beyond it at
        // -3.75.
        Assert.Equal(-3.75f, P.transform.position.x, 2);
        Host.Engine.Run(2f);
        Assert.True(w.transform.position.x > -2f);
        // On the way back the player stays 0.75 left of the wall's centre, carried along with it.
        Assert.Equal(w.transform.position.x - 0.75f, P.transform.position.x, 2);
    }
}
