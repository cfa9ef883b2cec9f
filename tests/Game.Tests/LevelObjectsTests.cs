/*
 * Exercises level objects one at a time in a one-room chapter. Play builds the persistent scene,
 * registers chapter 0 with a room builder, runs a second, enables all skills unless told not to,
 * and starts the chapter with the player at the origin. Obj, Box, Anims, Emitters and the New…
 * helpers fill each object's fields by name. Each test then moves the player with Walk, Dash, Jump
 * or Restart and checks positions, player states, colliders, sounds and the current Spine
 * animation. Counter arrays record how often each UnityEvent fires and are shared between the
 * builder lambdas and the assertions.
 */
using System;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using FMODUnity;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

// Level objects met in a small chapter level, started from the persistent scene and driven by the pad.
[Collection("Host")]
public class LevelObjectsTests
{
    // The persistent scene, a chapter whose room holds what addToRoom puts there, started and in GAME; skills as a save would hold.
    static Player Play(Action<Transform> addToRoom, bool skills = true)
    {
        StartTests.Build();
        Levels.Chapter(0, addToRoom);
        Host.Engine.Run(1f);
        // skills: false is used by DoorWaitsForItsSkill, where the door's DASH skill must be
        // missing.
        if (skills) PlayerSkills.Instance.EnableAllSkills();
        Levels.StartChapter(0);
        return GameScene.Player;
    }

    static GameObject Obj(Transform parent, string name, float x, float y, params Type[] types)
    {
        var go = new GameObject(name);
        // worldPositionStays false keeps the given local transform, so the localPosition set next
        // is relative to parent.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        foreach (Type t in types) go.AddComponent(t);
        return go;
    }

    // A trigger box, or a solid Platform box the player stands on and runs into.
    static BoxCollider2D Box(GameObject go, float w, float h, bool trigger = true)
    {
        // An existing BoxCollider2D is reused, so a second Box call on the same object resizes it.
        // ElevatorStaysForAPlayerNotOnItsHandle widens the elevator's trigger this way.
        var b = go.GetComponent<BoxCollider2D>();
        if (b == null) b = go.AddComponent<BoxCollider2D>();
        b.size = new Vector2(w, h);
        b.isTrigger = trigger;
        // Only solid boxes move to the Platform layer; triggers keep their layer.
        if (!trigger) go.layer = LayerMask.NameToLayer("Platform");
        return b;
    }

    static void Set(object target, string field, object value) => Host.Scene.Set(target, field, value);
    static void Anims(object target, string fields)
    {
        foreach (string f in fields.Split(' '))
        {
            // Each asset is named after its field, and the tests compare Current against these
            // names, such as "idleAnimation".
            var a = ScriptableObject.CreateInstance<AnimationReferenceAsset>();
            a.name = f;
            Set(target, f, a);
        }
    }
    static void Emitters(Component target, string fields) { foreach (string f in fields.Split(' ')) Set(target, f, target.gameObject.AddComponent<StudioEventEmitter>()); }
    /// <summary>
    /// The listener increments count[i], so one array holds separate counters for several events.
    /// </summary>
    static UnityEvent Counter(int[] count, int i) { var e = new UnityEvent(); e.AddListener(() => count[i]++); return e; }
    /// <summary>
    /// Reads the name of the animation on track 0 of the first SkeletonAnimation under c.
    /// </summary>
    static string Current(Component c) => c.GetComponentInChildren<SkeletonAnimation>().AnimationState.GetCurrent(0).Animation.Name;

    /// <summary>
    /// Walk runs the engine for exactly as long as the stick is held.
    /// </summary>
    static void Walk(float direction, float seconds) { Host.Pad.Hold("Move Horizontal", direction, seconds); Host.Engine.Run(seconds); }
    /// <summary>
    /// Dash holds the direction for 0.4 s and presses Dash at once; seconds only sets how long the
    /// engine then runs.
    /// </summary>
    static void Dash(float direction, float seconds) { Host.Pad.Hold("Move Horizontal", direction, 0.4f); Host.Pad.Press("Dash"); Host.Engine.Run(seconds); }
    /// <summary>
    /// Jump holds the button for 0.3 s, and seconds is the run time from the press.
    /// </summary>
    static void Jump(float seconds) { Host.Pad.Hold("Jump", 1f, 0.3f); Host.Engine.Run(seconds); }

    // Holds the restart button until the player dies, then runs until the respawn has shown the room's objects again.
    static void Restart(Player p)
    {
        // The button is held for 0.6 s. The player must die within 2 s and be alive again within 3
        // s after that.
        Host.Pad.Hold("Suicide", 1f, 0.6f);
        Assert.True(Levels.RunUntil(() => p.IsKilled, 2f));
        Assert.True(Levels.RunUntil(() => !p.IsKilled, 3f));
    }

    static MovingObject NewMover(Transform room, float x, float y, float speed, float wait, params Vector3[] waypoints)
    {
        // Each mover carries the stop and continue events and the audio handler; the handler's
        // emitter is added to the same object.
        var mover = Obj(room, "Moving", x, y, typeof(MovingObject), typeof(MovingEnemyUnityEvent), typeof(MovingHandleAudioHandler)).GetComponent<MovingObject>();
        mover.Speed = speed;
        mover.WaitTime = wait;
        // With a single waypoint the mover has no path, as
        // MovingEnemyStopsAtEachWaypointAndTurnsBack checks.
        mover.GlobalWaypoints = waypoints;
        Set(mover.GetComponent<MovingHandleAudioHandler>(), "movingSoundEmitter", mover.gameObject.AddComponent<StudioEventEmitter>());
        return mover;
    }

    [Fact]
    public void MovingHandleCarriesThePlayerWithItsSound()
    {
        MovingObject mover = null;
        Player p = Play(room =>
        {
            // The mover hangs at (0, 1.8), right above the player's start, and travels from x 0 to
            // 3 at speed 2 with 1 s waits. Its Handle child is a 1 by 1 trigger at its centre.
            mover = NewMover(room, 0f, 1.8f, 2f, 1f, new Vector3(0, 1.8f), new Vector3(3, 1.8f));
            Box(Obj(mover.transform, "Handle", 0, 0), 1f, 1f).gameObject.AddComponent<Handle>();
        });
        var sound = mover.GetComponent<StudioEventEmitter>();
        // Waits for a stop at the left end, then one frame so the sound handler has reacted before
        // the check.
        Assert.True(Levels.RunUntil(() => mover.IsEnemyStopped() && mover.transform.position.x < 0.1f, 5f));
        Host.Engine.Step();
        Assert.False(sound.IsPlaying());
        // The jump grabs the handle, and the player must stay in ONWALLHANDLE for the whole ride.
        Jump(0.5f);
        Assert.Equal(Player.PlayerState.ONWALLHANDLE, p.playerState);
        // The sound is on once the mover heads right and off once it stops at (3, 1.8), each
        // checked one frame later. The player must have been carried to x ≈ 3, to one decimal.
        Assert.True(Levels.RunUntil(() => mover.GetVelocity().x > 0, 1f));
        Host.Engine.Step();
        Assert.True(sound.IsPlaying());
        Assert.True(Levels.RunUntil(() => mover.IsEnemyStopped(), 2f));
        Host.Engine.Step();
        Assert.False(sound.IsPlaying());
        Assert.Equal(new Vector3(3f, 1.8f), mover.transform.position);
        Assert.Equal(3f, p.transform.position.x, 1);
        Assert.Equal(Player.PlayerState.ONWALLHANDLE, p.playerState);
    }

    [Fact]
    public void MovingEnemyStopsAtEachWaypointAndTurnsBack()
    {
        MovingObject enemy = null, still = null;
        int[] count = new int[4];
        Play(room =>
        {
            // The enemy's path is (2, 1) → (4, 1) → (4, 3) at speed 2 with 0.5 s waits. Slots 0
            // and 1 count its stops and restarts, and slots 2 and 3 those of the one-waypoint
            // mover.
            enemy = NewMover(room, 2f, 1f, 2f, 0.5f, new Vector3(2, 1), new Vector3(4, 1), new Vector3(4, 3));
            still = NewMover(room, 6f, 1f, 2f, 0.5f, new Vector3(6, 1));
            foreach (var (m, i) in new[] { (enemy, 0), (still, 2) })
            {
                var events = m.GetComponent<MovingEnemyUnityEvent>();
                events.enemyStopped = Counter(count, i);
                events.enemyContinueMovement = Counter(count, i + 1);
            }
        });
        // The counts are taken at the stop at the path's end, (4, 3).
        Assert.True(Levels.RunUntil(() => enemy.IsEnemyStopped() && enemy.transform.position == new Vector3(4, 3), 5f));
        int stops = count[0], moves = count[1];
        // After 0.4 s it must still be waiting, since the wait is 0.5 s. By 0.7 s it must have
        // left, straight down along x = 4 with velocity y = -2, the speed of 2 reversed, firing
        // one continue event and no new stop.
        Host.Engine.Run(0.4f);
        Assert.Equal(new Vector3(4, 3), enemy.transform.position); // waits there
        Host.Engine.Run(0.3f);
        Assert.Equal(4f, enemy.transform.position.x);
        Assert.True(enemy.transform.position.y < 3f); // back along the path
        Assert.Equal(-2f, enemy.GetVelocity().y, 2);
        Assert.Equal((stops, moves + 1), (count[0], count[1]));
        Assert.Equal(new Vector3(6, 1), still.transform.position); // one waypoint: no path, no events
        Assert.False(still.IsPlatformMoving());
        Assert.Equal(0, count[2] + count[3]);
    }

    static ElevatorMovement NewElevator(Transform room)
    {
        // The elevator at (0, 1.8) over the player's start has a 1 by 1 trigger and a Handle child
        // of the same size, and its SkeletonAnimation is on its own object.
        var e = Obj(room, "Elevator", 0f, 1.8f, typeof(SkeletonAnimation));
        Box(e, 1f, 1f);
        Box(Obj(e.transform, "Handle", 0, 0), 1f, 1f).gameObject.AddComponent<Handle>();
        var elevator = e.AddComponent<ElevatorMovement>();
        Set(elevator, "skeletonAnimation", e.GetComponent<SkeletonAnimation>());
        Anims(elevator, "idleAnimation shakeAnimation boostAnimation returnAnimation");
        return elevator;
    }

    [Fact]
    public void ElevatorLiftsThePlayerOnItsHandleAndComesBack()
    {
        ElevatorMovement elevator = null;
        Player p = Play(room => elevator = NewElevator(room));
        // One 0.3 s jump reaches the handle, and CanGrab must be false while the elevator is
        // ridden.
        Jump(0.3f);
        Assert.Equal(Player.PlayerState.ONWALLHANDLE, p.playerState);
        Assert.False(elevator.CanGrab());
        Host.Engine.Run(1f);
        // In one second the elevator and the player rise from y 1.8 to about 4.8, three units up,
        // checked to one decimal.
        Assert.Equal(4.8f, elevator.transform.position.y, 1);
        Assert.Equal(4.8f, p.transform.position.y, 1);
        // Jumping off must send it back to exactly 1.8 within 2 s, grabbable again and playing its
        // idle animation.
        Host.Pad.Press("Jump");
        Host.Engine.Run(1f);
        Assert.NotEqual(Player.PlayerState.ONWALLHANDLE, p.playerState);
        Assert.True(Levels.RunUntil(() => elevator.transform.position.y == 1.8f, 2f));
        Assert.True(elevator.CanGrab());
        Assert.Equal("idleAnimation", Current(elevator));
    }

    [Fact]
    public void ElevatorStaysForAPlayerNotOnItsHandle()
    {
        ElevatorMovement elevator = null;
        // Moved to (4, 0) with its trigger widened to 4 by 2, the elevator's trigger spans x 2..6
        // while its handle stays at x = 4.
        Player p = Play(room => { elevator = NewElevator(room); elevator.transform.localPosition = new Vector3(4f, 0f); Box(elevator.gameObject, 4f, 2f); });
        // The 0.6 s walk puts the player inside the trigger between x 2 and 3. A second later the
        // elevator must not have moved and must still be grabbable.
        Walk(1f, 0.6f);
        Host.Engine.Run(1f);
        Assert.InRange(p.transform.position.x, 2f, 3f); // inside its trigger, away from its handle
        Assert.Equal(0f, elevator.transform.position.y);
        Assert.True(elevator.CanGrab());
    }

    // Two disappearing platforms in a pattern, 3 apart, above the floor: each shows for 2 s, hides for 1 s, the second 0.8 s later.
    static List<DisappearingPlatform> NewPattern(Transform room)
    {
        var pattern = Obj(room, "Pattern", 0, 0);
        var list = new List<DisappearingPlatform>();
        for (int k = 0; k < 2; k++)
        {
            // The platforms sit at x 2.5 and 5.5, y 0.75. The outer box is a 2 by 0.6 trigger, and
            // the "Solid" child, given as platformCollider, is a 2 by 0.5 Platform box the player
            // stands on.
            var go = Obj(pattern.transform, "Disappearing " + k, 2.5f + 3 * k, 0.75f);
            Box(go, 2f, 0.6f);
            Obj(go.transform, "Skeleton", 0, 0, typeof(SkeletonAnimation));
            var plat = go.AddComponent<DisappearingPlatform>();
            Set(plat, "platformCollider", Box(Obj(go.transform, "Solid", 0, 0), 2f, 0.5f, false));
            Anims(plat, "rebornAnimation activeIdleAnimation disappearAnimation lightIdleAnimation");
            list.Add(plat);
        }
        // The pattern is added after both platforms exist and receives them in order, showing for
        // 2 s and hiding for 1 s.
        var pat = pattern.AddComponent<DisappearingPlatformPattern>();
        Set(pat, "disappearingPlatforms", list);
        Set(pat, "timeActive", 2f);
        Set(pat, "waitTime", 1f);
        return list;
    }

    [Fact]
    public void DisappearingPlatformDropsThePlayer()
    {
        List<DisappearingPlatform> platforms = null;
        Player p = Play(room => platforms = NewPattern(room));
        var solid = platforms.ConvertAll(d => d.transform.Find("Solid").GetComponent<Collider2D>());
        // Right is held for 0.35 s during the jump's one second, which lands the player at y 1.5
        // on the first platform.
        Host.Pad.Hold("Move Horizontal", 1f, 0.35f);
        Jump(1f);
        Assert.Equal(1.5f, p.transform.position.y, 2); // standing on the first
        Assert.True(solid[0].enabled);
        // The first solid must switch off within 2 s and play disappearAnimation while the second
        // is still on.
        Assert.True(Levels.RunUntil(() => !solid[0].enabled, 2f));
        Assert.Equal("disappearAnimation", Current(platforms[0]));
        Assert.True(solid[1].enabled); // the second goes 0.8 s later
        // 0.75 s later the player has dropped to the floor at y 0 and the second platform is still
        // solid. Another 0.1 s turns it off, so it goes between 0.75 and 0.85 s after the first.
        Host.Engine.Run(0.75f);
        Assert.Equal(0f, p.transform.position.y, 2); // fell to the floor
        Assert.True(solid[1].enabled);
        Host.Engine.Run(0.1f);
        Assert.False(solid[1].enabled);
    }

    [Fact]
    public void DisappearingPlatformWaitsForThePlayerToLeaveBeforeItIsSolid()
    {
        List<DisappearingPlatform> platforms = null;
        Player p = Play(room => platforms = NewPattern(room));
        var solid = platforms[0].transform.Find("Solid").GetComponent<Collider2D>();
        Walk(1f, 0.5f); // under the first platform, inside its trigger
        // Waits up to 3 s for the hide, then 1.5 s more, longer than the 1 s waitTime, so the
        // platform shows again while the player is still inside.
        Assert.True(Levels.RunUntil(() => !solid.enabled, 3f));
        Host.Engine.Run(1.5f); // it shows again while the player stands in it
        Assert.Contains(Current(platforms[0]), new[] { "rebornAnimation", "activeIdleAnimation" });
        // The solid must stay off until the player leaves; half a second walking left and one
        // frame later, it must be on.
        Assert.False(solid.enabled);
        Walk(-1f, 0.5f);
        Host.Engine.Step();
        Assert.True(solid.enabled);
    }

    [Fact]
    public void DisappearingPlatformOnTriggerWaitsToBeStarted()
    {
        DisappearingPlatform platform = null;
        Play(room =>
        {
            platform = NewPattern(room)[0];
            // activateOnTrigger keeps the platform idle until StartPlatform is called. The 1 by 2
            // Start box at x = -3 calls StartPlatform from its OnTriggerEnter event.
            Set(platform, "activateOnTrigger", true);
            var start = new UnityEvent();
            start.AddListener(platform.StartPlatform);
            Set(Box(Obj(room, "Start", -3f, 0f), 1f, 2f).gameObject.AddComponent<PlayerInteractObject>(), "OnTriggerEnter", start);
        });
        var solid = platform.transform.Find("Solid").GetComponent<Collider2D>();
        // The 3 s run equals one full 2 s show plus 1 s hide, yet the platform must stay unsolid
        // in lightIdleAnimation. The 0.6 s walk left into the Start box then makes it solid.
        Host.Engine.Run(3f);
        Assert.False(solid.enabled);
        Assert.Equal("lightIdleAnimation", Current(platform));
        Walk(-1f, 0.6f);
        Assert.True(solid.enabled);
    }

    static ParryObject NewParry(Transform room, float x, float y)
    {
        var go = Obj(room, "Parry", x, y);
        // The object is tagged "ParryObject". It is a 1 by 1 trigger with Skeleton and Particles
        // children, five animation fields and three emitters.
        go.tag = "ParryObject";
        Box(go, 1f, 1f);
        Obj(go.transform, "Skeleton", 0, 0, typeof(MeshRenderer), typeof(SkeletonAnimation));
        Obj(go.transform, "Particles", 0, 0, typeof(ParticleSystem));
        var parry = go.AddComponent<ParryObject>();
        Anims(parry, "idleActiveAnimation actionAnimation idleNotActiveAnimation rollNotActiveAnimation respawnAnimation");
        Emitters(parry, "parryAudioEmitter rollAudioEmitter spawnAudioEmitter");
        return parry;
    }

    [Fact]
    public void ParryObjectLaunchesADashingPlayerAndRespawns()
    {
        ParryObject parry = null;
        Player p = Play(room => parry = NewParry(room, 2.5f, 0f));
        // A right dash from the origin reaches the parry object at x = 2.5 within 0.6 s. The
        // object must be inactive with its collider off, the player in JUMPPAD above y 0.5, and
        // the time scale back at 1.
        Dash(1f, 0.6f);
        Assert.False(parry.IsActive());
        Assert.False(parry.GetComponent<Collider2D>().enabled);
        Assert.Equal(Player.PlayerState.JUMPPAD, p.playerState);
        Assert.True(p.transform.position.y > 0.5f);
        Assert.Equal(1f, Time.timeScale); // the short stop is over
        // Two seconds later the object must be active again, with its collider on and playing
        // idleActiveAnimation.
        Host.Engine.Run(2f);
        Assert.True(parry.IsActive());
        Assert.True(parry.GetComponent<Collider2D>().enabled);
        Assert.Equal("idleActiveAnimation", Current(parry));
    }

    [Fact]
    public void ParryObjectAtARoomsEdgeGivesTimeBackAsTheRoomChanges()
    {
        // The parry object is at x = 20.5. Beyond it are a 40-wide solid floor centred at (40, -1)
        // and room 1, added from Rect(40, 0, 40, 20).
        Player p = Play(room => { NewParry(room, 20.5f, 0f); Box(Obj(room, "Next floor", 40f, -1f), 40f, 1f, false); });
        GameScene.ChapterRooms[0].Rooms.Add(new Room { ID = "1", Dimensions = new Rect(40f, 0f, 40f, 20f) });
        // 3.48 s of walking brings the player up to the object before the dash.
        Walk(1f, 3.48f);
        Dash(1f, 0.5f); // through it and over the edge: the room changes during its short stop
        Assert.Equal(1, GameScene.ChapterRooms[0].CurrentRoomIndex);
        Assert.Equal(Player.PlayerState.JUMPPAD, p.playerState);
        // The room index must be 1 and the time scale 1 again.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ParryObjectUnderTheFeetGivesAJumpButNotAWalkIn()
    {
        ParryObject low = null, high = null;
        // Two 1 by 1 triggers are built, the low one at (3, -0.75) and the high one at (6, 0.5).
        Player p = Play(room => { low = NewParry(room, 3f, -0.75f); high = NewParry(room, 6f, 0.5f); });
        Walk(1f, 0.6f); // feet over the low one
        // Walking over the low one must leave it active. A jump from there must use it and leave
        // the player with upward velocity.
        Assert.True(low.IsActive());
        Host.Pad.Press("Jump");
        Host.Engine.Run(0.2f);
        Assert.False(low.IsActive());
        Assert.True(p.GetVelocity().y > 0);
        Host.Engine.Run(1f);
        // One second of walking must carry the player past x = 6 without using the high one or
        // entering JUMPPAD.
        Walk(1f, 1f); // walks through the high one
        Assert.True(p.transform.position.x > 6f);
        Assert.True(high.IsActive());
        Assert.NotEqual(Player.PlayerState.JUMPPAD, p.playerState);
    }

    static DestroyableWall NewWall(Transform room)
    {
        // The 1 by 2 solid wall at (2.5, 0.5) spans x 2..3. Its three pieces sit at local y -0.5,
        // 0 and 0.5, each with its own Rigidbody2D, and respawnTime is 3 s.
        var go = Obj(room, "Wall", 2.5f, 0.5f);
        Box(go, 1f, 2f, false);
        var sprite = Obj(go.transform, "Sprite", 0, 0, typeof(SpriteRenderer));
        for (int i = 0; i < 3; i++) Obj(go.transform, "Piece " + i, 0, i * 0.5f - 0.5f, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(DestroyablePiece));
        var wall = go.AddComponent<DestroyableWall>();
        Set(wall, "wallSpriteRenderers", new[] { sprite });
        Set(wall, "tntExplosion", Obj(go.transform, "TNT", 0, 0));
        Set(wall, "explodeParticle", Obj(go.transform, "Explode", 0, 0, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
        Set(wall, "respawnTime", 3f);
        Emitters(wall, "destroySoundEmitter");
        return wall;
    }

    [Fact]
    public void DestroyableWallBreaksOnDashAndRespawns()
    {
        DestroyableWall wall = null;
        Player p = Play(room => wall = NewWall(room));
        Transform piece = wall.transform.Find("Piece 0");
        // The pieces start inactive.
        Assert.False(piece.gameObject.activeSelf);
        Dash(1f, 0.5f);
        // The dash must destroy the wall: collider off, sprite hidden, piece 0 shown and pushed
        // right past x 2.6, the player through beyond x 3, and the destroy sound playing.
        Assert.True(wall.IsDestroyed());
        Assert.False(wall.GetComponent<Collider2D>().enabled);
        Assert.False(wall.transform.Find("Sprite").gameObject.activeSelf);
        Assert.True(piece.gameObject.activeSelf);
        Assert.True(piece.position.x > 2.6f); // flying off from the hit
        Assert.True(p.transform.position.x > 3f); // dashed through
        Assert.True(wall.GetComponent<StudioEventEmitter>().IsPlaying());
        // After the 3 s respawnTime the wall must be back and solid, and piece 0 hidden at its
        // start, local (0, -0.5), which is world (2.5, 0).
        Host.Engine.Run(3f);
        Assert.False(wall.IsDestroyed());
        Assert.True(wall.GetComponent<Collider2D>().enabled);
        Assert.False(piece.gameObject.activeSelf);
        Assert.Equal(new Vector3(2.5f, 0f), piece.position);
    }

    [Fact]
    public void DestroyableWallStopsAWalkingPlayer()
    {
        DestroyableWall wall = null;
        Player p = Play(room => wall = NewWall(room));
        Walk(1f, 1f);
        // A plain walk must stop the player at x 1.75, 0.25 short of the wall's left face at x =
        // 2, and leave the wall whole.
        Assert.Equal(1.75f, p.transform.position.x, 2);
        Assert.False(wall.IsDestroyed());
    }

    static Door NewDoor(Transform room, bool afterSkill)
    {
        // The door at (3, 0.5) has a 2 by 2 trigger spanning x 2..4. Its Block child at local x 1
        // is a 0.5 by 2 solid from x 3.75 to 4.25, given as doorCollider, and the door's skill is
        // DASH.
        var go = Obj(room, "Door", 3f, 0.5f);
        Box(go, 2f, 2f);
        Obj(go.transform, "Skeleton", 0, 0, typeof(MeshRenderer), typeof(SkeletonAnimation));
        var door = go.AddComponent<Door>();
        Set(door, "doorCollider", Box(Obj(go.transform, "Block", 1f, 0f), 0.5f, 2f, false));
        Set(door, "openAfterSkillPicked", afterSkill);
        Set(door, "skill", PlayerSkills.Skill.DASH);
        Anims(door, "openAnimation closeAnimation openIdleAnimation closeIdleAnimation");
        return door;
    }

    [Fact]
    public void DoorOpensForThePlayerAndClosesBehind()
    {
        Door door = null;
        Player p = Play(room => door = NewDoor(room, false));
        Assert.Equal("closeIdleAnimation", Current(door));
        // 0.6 s in, the player is inside the trigger, so openAnimation must play and the block
        // must be off.
        Walk(1f, 0.6f);
        Assert.Equal("openAnimation", Current(door));
        Assert.False(door.transform.Find("Block").GetComponent<Collider2D>().enabled);
        // Another second must take the player past x = 5, out of the trigger, with the door
        // closing behind.
        Walk(1f, 1f);
        Assert.True(p.transform.position.x > 5f); // through the doorway
        Assert.Equal("closeAnimation", Current(door));
    }

    [Fact]
    public void DoorWaitsForItsSkill()
    {
        Door door = null;
        // Without skills the DASH door must stay closed. The player stops at 3.5, 0.25 short of
        // the block at 3.75, the same gap the wall test shows.
        Player p = Play(room => door = NewDoor(room, true), skills: false);
        Walk(1f, 1.5f);
        Assert.Equal("closeIdleAnimation", Current(door));
        Assert.Equal(3.5f, p.transform.position.x, 2); // against the door
    }

    [Fact]
    public void StopPlayerTriggerEndsTheChapterEndWalk()
    {
        // The Stop trigger at x = 6 is 1 by 2, covering x 5.5..6.5.
        Player p = Play(room => Box(Obj(room, "Stop", 6f, 0f, typeof(StopPlayerTrigger)), 1f, 2f));
        p.StartChapterEnd(); // as DoorChapterEnd does when its cinematic ends
        Host.Engine.Run(0.5f);
        // After half a second the player must be running without any pad input. Within 2 s more
        // the player must be idle between x 5 and 6 and stay there for a further second, to two
        // decimals.
        Assert.Equal(Player.PlayerState.RUN, p.playerState);
        Host.Engine.Run(2f);
        Assert.Equal(Player.PlayerState.IDLE, p.playerState);
        float x = p.transform.position.x;
        Assert.InRange(x, 5f, 6f);
        Host.Engine.Run(1f);
        Assert.Equal(x, p.transform.position.x, 2);
    }

    [Fact]
    public void SpinningObjectTurnsWhileItsRoomIsShown()
    {
        SpinningObject spin = null;
        int[] count = new int[2];
        Play(room =>
        {
            // The spinner at (3, 2) turns at speed 90; slot 0 counts its stops and slot 1 its
            // restarts.
            spin = Obj(room, "Spinner", 3f, 2f, typeof(SkeletonAnimation), typeof(SpinningObject), typeof(SpinningObjectUnityEvent)).GetComponent<SpinningObject>();
            spin.speed = 90f;
            var events = spin.GetComponent<SpinningObjectUnityEvent>();
            events.objectStopped = Counter(count, 0);
            events.objectContinueMovement = Counter(count, 1);
        });
        // eulerAngles.z stays in 0..360, so the expected angle is wrapped: 90 × 0.5 s = 45 degrees
        // past the start, taken modulo 360.
        float z = spin.transform.eulerAngles.z;
        Host.Engine.Run(0.5f);
        Assert.Equal((z + 45f) % 360f, spin.transform.eulerAngles.z, 1);
        Host.Engine.Run(1f);
        Assert.Equal(new[] { 0, 1 }, count); // moving once past its wait
    }

    // A room "1" inside the level: its objects are hidden while the player is in room "0".
    [Fact]
    public void ObjectsOfAnotherRoomStayStill()
    {
        SpinningObject spin = null; ZoomTriggerActiveObject zoom = null; RoomParticleObject particles = null;
        Play(room =>
        {
            // Room "1" is a Checkpoint at x = 20 under room "0", not a level start, with
            // levelIndex 1. The spinner, zoom trigger and particle system are built under it.
            var other = Obj(room, "Room 1", 20f, 0f).AddComponent<Checkpoint>();
            other.isLevelStart = false;
            Set(other, "levelIndex", 1);
            spin = Obj(other.transform, "Spinner", 0f, 2f, typeof(SpinningObject)).GetComponent<SpinningObject>();
            zoom = Obj(other.transform, "Zoom", 0f, 0f, typeof(ZoomTriggerActiveObject)).GetComponent<ZoomTriggerActiveObject>();
            Obj(zoom.transform, "Trigger", 0, 0, typeof(BaseTrigger));
            particles = Obj(other.transform, "Particles", 0f, 3f, typeof(ParticleSystem), typeof(RoomParticleObject)).GetComponent<RoomParticleObject>();
        });
        // After a second the spinner must not have turned, the zoom's trigger child must be off
        // and the particles must not be playing.
        Host.Engine.Run(1f);
        Assert.Equal(0f, spin.transform.eulerAngles.z);
        Assert.False(zoom.transform.GetChild(0).gameObject.activeSelf);
        Assert.False(particles.GetComponent<ParticleSystem>().isPlaying);
    }

    [Fact]
    public void PlatformBounceAnswersThePlayerLanding()
    {
        PlatformBounce bounce = null;
        // The 1 by 0.5 bounce trigger at (0, -0.25) lies right under the player's start, so the
        // player touches it without moving.
        Play(room => bounce = Box(Obj(room, "Bounce", 0f, -0.25f, typeof(Animator)), 1f, 0.5f).gameObject.AddComponent<PlatformBounce>());
        Host.Engine.Run(0.1f);
        // The touch must set triggered and the Animator's "Bounce" bool. A jump must clear
        // triggered within 0.5 s, and landing must set it again within 2 s.
        Assert.True(bounce.triggered);
        Assert.True(bounce.GetComponent<Animator>().GetBool("Bounce"));
        Host.Pad.Hold("Jump", 1f, 0.3f);
        Assert.True(Levels.RunUntil(() => !bounce.triggered, 0.5f)); // left it
        Assert.True(Levels.RunUntil(() => bounce.triggered, 2f)); // landed again
    }

    [Fact]
    public void PlayerInteractObjectFiresOnceUntilRespawn()
    {
        int[] count = new int[4];
        Player p = Play(room =>
        {
            var interact = Box(Obj(room, "Interact", 3f, 0f), 1f, 2f).gameObject.AddComponent<PlayerInteractObject>();
            Set(interact, "triggerOnce", true);
            // Slots 0..3 count OnTriggerEnter, OnTriggerStay, OnTriggerExit and OnSpawn.
            for (int i = 0; i < 4; i++) Set(interact, new[] { "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit", "OnSpawn" }[i], Counter(count, i));
        });
        Assert.Equal(new[] { 0, 0, 0, 1 }, count); // spawned with the room
        // A 1 s walk right crosses the 1 by 2 box at x = 3 and must give one enter, at least one
        // stay and one exit.
        Walk(1f, 1f);
        Assert.Equal(1, count[0]);
        Assert.True(count[1] > 0);
        Assert.Equal(1, count[2]);
        Walk(-1f, 1f); // in and out again: once only
        Assert.Equal(1, count[0]);
        // The second exit still counts, even though the second enter does not.
        Assert.Equal(2, count[2]);
        // The respawn fires OnSpawn again and re-arms the box, so walking in after reaching GAME
        // counts a second enter.
        Restart(p);
        Assert.Equal(2, count[3]);
        Levels.RunUntil(() => GameManager.Instance.IsGameState(GameManager.GameState.GAME), 1f);
        Walk(1f, 0.6f);
        Assert.Equal(2, count[0]);
    }

    [Fact]
    public void DynamicTriggerZoneBlendsTowardsItsMiddle()
    {
        DynamicTriggerZone zone = null;
        Player p = Play(room =>
        {
            // The 4 by 2 zone at x = 4 spans x 2..6, with a UITrigger added beside it.
            zone = Box(Obj(room, "Zone", 4f, 0f), 4f, 2f).gameObject.AddComponent<DynamicTriggerZone>();
            zone.gameObject.AddComponent<UITrigger>();
        });
        Assert.False(zone.IsActive());
        Walk(1f, 0.5f);
        Assert.True(zone.IsActive());
        float edge = zone.Value;
        Walk(1f, 0.2f);
        Assert.True(zone.Value > edge);
        // The value must follow the distance to the middle, (2 − |x − 4|) / 2 clamped to 0..1, to
        // one decimal. At x = 3 that gives (2 − 1) / 2 = 0.5; at the edge x = 2 it gives 0, and at
        // the middle 1.
        Assert.Equal(Mathf.Clamp01((2f - Mathf.Abs(p.transform.position.x - 4f)) / 2f), zone.Value, 1);
        // A further second takes the player out past x = 6, where the zone must be off with a
        // value of 0.
        Walk(1f, 1f);
        Assert.False(zone.IsActive());
        Assert.Equal(0f, zone.Value);
    }

    [Fact]
    public void DynamicTriggerZoneIsFullForAPlayerAppearingPastItsBlend()
    {
        DynamicTriggerZone zone = null;
        // A 10-wide zone centred on the origin already holds the player when the chapter starts,
        // so it must be active and full at once.
        Play(room => zone = Box(Obj(room, "Zone", 0f, 0f), 10f, 2f).gameObject.AddComponent<DynamicTriggerZone>());
        Assert.True(zone.IsActive());
        Assert.Equal(1f, zone.Value);
    }

    [Fact]
    public void ZoomTriggerComesBackAfterARespawn()
    {
        ZoomTriggerActiveObject zoom = null;
        Player p = Play(room =>
        {
            zoom = Obj(room, "Zoom", -3f, 0f, typeof(ZoomTriggerActiveObject)).GetComponent<ZoomTriggerActiveObject>();
            Obj(zoom.transform, "Trigger", 0, 0, typeof(BaseTrigger));
        });
        // The BaseTrigger child starts active. Right after Restart it must be off, and half a
        // second later on again.
        GameObject trigger = zoom.transform.GetChild(0).gameObject;
        Assert.True(trigger.activeSelf);
        Restart(p);
        Assert.False(trigger.activeSelf);
        Host.Engine.Run(0.5f);
        Assert.True(trigger.activeSelf);
    }

    [Fact]
    public void SecretWallSoundsAsThePlayerPasses()
    {
        SecretWall secret = null;
        Play(room =>
        {
            var s = Obj(room, "Secret", 3f, 0f, typeof(MeshRenderer), typeof(AudioSource));
            Box(s, 2f, 2f);
            // The AudioSource gets a new looping clip. The 2 by 2 trigger at x = 3 is reached
            // within half a second of walking, and the audio must then be playing.
            s.GetComponent<AudioSource>().clip = new AudioClip();
            s.GetComponent<AudioSource>().loop = true;
            secret = s.AddComponent<SecretWall>();
        });
        var audio = secret.GetComponent<AudioSource>();
        Assert.False(audio.isPlaying);
        Walk(1f, 0.5f);
        Assert.True(audio.isPlaying);
    }

    [Fact]
    public void RoomParticlesPlayInTheirRoomUnlessSwitchedOff()
    {
        RoomParticleObject particles = null;
        Play(room => particles = Obj(room, "Particles", 0f, 3f, typeof(ParticleSystem), typeof(RoomParticleObject)).GetComponent<RoomParticleObject>());
        var ps = particles.GetComponent<ParticleSystem>();
        Assert.True(ps.isPlaying);
        // DisableRoomParticles must stop the system. With the ShowParticles pref at 0,
        // ShowRoomObjects must leave it stopped; with the pref at 1, EnableRoomParticles must play
        // it again.
        GameManager.Instance.DisableRoomParticles();
        Assert.False(ps.isPlaying);
        PlayerPrefs.SetInt("ShowParticles", 0);
        GameManager.Instance.ShowRoomObjects();
        Assert.False(ps.isPlaying);
        PlayerPrefs.SetInt("ShowParticles", 1);
        GameManager.Instance.EnableRoomParticles();
        Assert.True(ps.isPlaying);
    }
}
