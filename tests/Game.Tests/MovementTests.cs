/*
 * Drives the player through a test host. Each test builds the persistent scene, registers a small
 * chapter room, enables chosen skills and starts the chapter. It then feeds pad input and steps
 * the engine at 60 frames a second, asserting on position, velocity, collision flags and player
 * state. Play sets up that sequence and captures console output, Run advances frames and reports
 * the peak height, and NoErrors checks the captured output and the animation target against the
 * final state. All tests share one static host and scene, so test parallelization is turned off
 * and the class sits in the Host collection.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;
using Skill = PlayerSkills.Skill;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The player's movement and abilities, driven by the pad on a small chapter level in the running scene.
[Collection("Host")]
public class MovementTests
{
    /// <summary>
    /// P and Pos are expression-bodied, so they read GameScene.Player anew on every use and follow
    /// whatever player the latest Play built.
    /// </summary>
    static Player P => GameScene.Player;
    static Vector3 Pos => P.transform.position;
    /// <summary>
    /// Replaced on every Play, so it holds only console output written since the last Play.
    /// NoErrors reads it, and AJumpDuringADashNearTheGroundIsADashJump searches it for an
    /// achievement id.
    /// </summary>
    static StringWriter output;

    /// <summary>
    /// The collider has no offset, so the local position is the box centre. A box at x = 3 with
    /// width 1 spans x = 2.5 to 3.5.
    /// </summary>
    static BoxCollider2D Box(Transform room, string name, float x, float y, float w, float h)
    {
        var b = GameScene.Add<BoxCollider2D>(name, room);
        b.gameObject.layer = LayerMask.NameToLayer("Platform");
        b.transform.localPosition = new Vector3(x, y, 0f);
        b.size = new Vector2(w, h);
        return b;
    }

    /// <summary>
    /// Eight high and centred at y = 4, so it spans y = 0 to 8 above the player's standing line.
    /// </summary>
    static void Wall(Transform room) => Box(room, "Wall", 3f, 4f, 1f, 8f); // left face at x = 2.5

    // Builds the scene, registers chapter index `chapter` with what room adds (floor top at y = -0.5, the player stands at
    // y = 0), acquires the skills as a skill item does, and starts the chapter from the running game.
    static void Play(Action<Transform> room, params Skill[] skills) => Play(0, room, skills);
    static void Play(int chapter, Action<Transform> room, params Skill[] skills)
    {
        StartTests.Build();
        // Capturing before the chapter is registered and started lets NoErrors see anything logged
        // during setup as well as during the test.
        Console.SetOut(output = new StringWriter());
        Levels.Chapter(chapter, room);
        Host.Engine.Run(1f);
        // Skills are enabled after the scene has run for a second and before the chapter starts.
        foreach (Skill s in skills) PlayerSkills.Instance.EnableSkill(s);
        Levels.StartChapter(chapter);
        // Tests give their first input after these 0.2 s, with the player standing at y = 0.
        Host.Engine.Run(0.2f);
    }

    // Runs frames and gives the highest the player got.
    static float Run(float seconds)
    {
        float top = Pos.y;
        // Steps round(seconds × 60) frames, so Run(1f / 60) is one step and Run(0.35f) is 21
        // steps. The start height counts too, so a run that only falls returns the height it began
        // at.
        for (int i = (int)Math.Round(seconds * 60); i > 0; i--) { Host.Engine.Step(); top = Math.Max(top, Pos.y); }
        return top;
    }

    // The animation, animation event and particle controllers ran beside the actions without an error.
    static void NoErrors()
    {
        // Gives the console a fresh standard-output writer, so writes after the check no longer go
        // to the captured writer.
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        // Fails on any captured text containing "Exception", wherever it was logged since Play.
        Assert.DoesNotContain("Exception", output.ToString());
        // The animation controller's target must be named after the player state in lower case,
        // e.g. state IDLE expects an animation named "idle".
        Assert.Equal(P.playerState.ToString().ToLowerInvariant(), P.GetComponent<PlayerAnimationController>().targetAnimation.name);
    }

    [Fact]
    public void PlayerLandsOnFloorThenRunsIntoWall()
    {
        Play(room => Box(room, "Wall", 3f, 1f, 1f, 4f)); // left face at x = 2.5
        Host.Engine.Run(1f);
        // The floor top is at y = -0.5, and the player is expected to stand at y = 0.
        Assert.True(P.controller.collisions.below);
        Assert.Equal(0f, Pos.y, 2);

        Host.Pad.Hold("Move Horizontal", 1f);
        Host.Engine.Run(1f);
        Host.Pad.Release("Move Horizontal");
        Assert.True(P.controller.collisions.right);
        Assert.True(P.controller.collisions.below);
        // The expected x of 2.25 stops a quarter unit short of the wall's face at 2.5, while the
        // player still touches it on the right.
        Assert.Equal(2.25f, Pos.x, 2);
        Assert.Equal(0f, Pos.y, 2);
        NoErrors();
    }

    [Fact]
    public void WalksInAWalkTriggerAndRunsBackLeft()
    {
        Play(room =>
        {
            // The trigger is 2 wide at x = 4, so it spans x = 3 to 5 on the player's path to the
            // right.
            var t = GameScene.Add<BoxCollider2D>("Walk Trigger", room, typeof(WalkTrigger));
            t.isTrigger = true;
            t.transform.localPosition = new Vector3(4f, 0f, 0f);
            t.size = new Vector2(2f, 2f);
        });
        // The stick is held for 0.5 s and released when Run ends, before the player reaches the
        // trigger; in the open it runs at 5.
        Host.Pad.Hold("Move Horizontal", 1f, 0.5f);
        Run(0.5f);
        Assert.Equal(Player.PlayerState.RUN, P.playerState);
        Assert.Equal(5f, P.GetVelocity().x, 2);
        // Holding right 0.6 s more carries the player into the trigger, which caps the speed at 2
        // and switches to WALK.
        Host.Pad.Hold("Move Horizontal", 1f, 0.7f);
        Run(0.6f);
        Assert.Equal(Player.PlayerState.WALK, P.playerState);
        Assert.Equal(2f, P.GetVelocity().x, 2);
        // Back out to the left, the run speed of 5 returns, and the player ends past x = 0 facing
        // left.
        Host.Pad.Hold("Move Horizontal", -1f, 1.5f);
        Run(1.5f);
        Assert.Equal(Player.PlayerState.RUN, P.playerState);
        Assert.Equal(-5f, P.GetVelocity().x, 2);
        Assert.True(Pos.x < 0f && P.GetFaceDir() == -1 && P.controller.collisions.below);
        NoErrors();
    }

    [Fact]
    public void JumpHeldGoesHigherThanATap()
    {
        Play(null);
        // The jump is held for 0.5 s, through the rise. Run(1.2f) returns the peak, and by then
        // the player has landed and is IDLE again.
        Host.Pad.Hold("Jump", 1f, 0.5f);
        Assert.Equal(2.27f, Run(1.2f), 2); // maxJumpHeight 2.2 on the host's 1/60 s steps
        Assert.Equal(Player.PlayerState.IDLE, P.playerState);
        Host.Pad.Press("Jump");
        Assert.Equal(0.47f, Run(0.6f), 2); // released at once: minJumpVelocity
        Assert.Equal(0f, Pos.y, 3);
        NoErrors();
    }

    [Fact]
    public void ABoostJumpLeapsTheWayThePlayerRuns()
    {
        // The trigger is 2 wide at x = -3, spanning x = -4 to -2. Running left 0.6 s at 5 brings
        // the player into it before the jump.
        Play(room => { var t = Box(room, "Boost", -3f, 0f, 2f, 2f); t.isTrigger = true; t.gameObject.AddComponent<BoostJumpTrigger>(); });
        Host.Pad.Hold("Move Horizontal", -1f, 1f);
        Run(0.6f);
        Host.Pad.Press("Jump");
        Run(1f / 60);
        // This is read one frame after the press; the run speed is -5, so 1.5 times it gives -7.5.
        Assert.Equal(-7.5f, P.GetVelocity().x, 2); // 1.5 times the run
    }

    [Fact]
    public void StandingStillTheStickAndTheCameraStickMoveTheView()
    {
        Play(null);
        // Each stick is held 0.3 s and the camera must sit 5 units that way. The extra 0.1 s lets
        // the hold end before the next action.
        foreach (var (action, look) in new[] { ("Move Vertical", new Vector2(0f, 5f)), ("Move Camera Horizontal", new Vector2(5f, 0f)) })
        {
            Host.Pad.Hold(action, 1f, 0.3f);
            Run(0.3f);
            Assert.True(look == (Vector2)Com.LuisPedroFonseca.ProCamera2D.ProCamera2D.Instance.transform.position);
            Run(0.1f);
        }
    }

    [Fact]
    public void CoyoteTimeLetsAJumpStartJustAfterTheLedge()
    {
        foreach (int late in new[] { 4, 12 })
        {
            Play(room => room.Find("Floor").GetComponent<BoxCollider2D>().size = new Vector2(6f, 1f)); // ledge at x = 3
            Host.Pad.Hold("Move Horizontal", 1f);
            // Steps until the player leaves the ground, capped at 120 frames. `late` then counts
            // frames after the ledge.
            for (int i = 0; P.controller.collisions.below && i < 120; i++) Host.Engine.Step();
            Run(late / 60f);
            Host.Pad.Press("Jump");
            Run(1f / 30);
            // 4 frames is about 0.067 s, inside the coyote time; 12 frames is 0.2 s, outside it.
            // The late < 6 split puts the edge at 6 frames, 0.1 s.
            Assert.Equal(late < 6, P.GetVelocity().y > 0f); // coyoteTime 0.1 s
            Host.Pad.Release("Move Horizontal");
        }
    }

    [Fact]
    public void AJumpPressedJustBeforeLandingIsBuffered()
    {
        Play(null);
        Host.Pad.Hold("Jump", 1f, 0.5f);
        Run(0.5f);
        while (Pos.y > 0.6f) Host.Engine.Step(); // about 4 frames before landing
        Host.Pad.Hold("Jump", 1f, 0.3f); // a tap released in the air drops the buffer (OnJumpInputUp)
        Run(0.2f);
        // The buffered jump fires on landing, so 0.2 s later the player is above y = 0.5 and still
        // rising faster than 3.25.
        Assert.True(P.GetVelocity().y > 3.25f && Pos.y > 0.5f);
        Assert.Equal(Player.PlayerState.JUMPSTILL, P.playerState);
    }

    [Fact]
    public void DoubleJumpOnceInTheAirWithTheSkill()
    {
        foreach (bool skill in new[] { true, false })
        {
            // Each pass rebuilds the scene through Play. The first pass has the double jump, the
            // second has no skills.
            Play(null, skill ? new[] { Skill.DOUBLEJUMP } : new Skill[0]);
            Host.Pad.Hold("Jump", 1f, 0.3f);
            Run(0.5f);
            // After a 0.3 s held jump and 0.5 s of frames the player is airborne when this press
            // comes.
            Host.Pad.Press("Jump");
            Run(1f / 30);
            Assert.Equal(skill, P.playerState == Player.PlayerState.DOUBLEJUMP);
            Host.Pad.Press("Jump");
            Run(1f / 30);
            Assert.True(P.GetVelocity().y < 3.25f); // no third jump
        }
        NoErrors();
    }

    [Fact]
    public void WallSlideWallGrabAndWallJump()
    {
        Play(Wall, Skill.WALLJUMP);
        Host.Pad.Hold("Jump", 1f, 0.5f);
        Run(0.4f);
        // Moving into the wall face at x = 2.5 while falling starts the slide.
        Host.Pad.Hold("Move Horizontal", 1f, 1f);
        Run(0.65f);
        Assert.Equal(Player.PlayerState.WALLSLIDE, P.playerState);
        Assert.Equal(-3f, P.GetVelocity().y, 2); // wallSlideSpeedMax
        Assert.Equal(2.25f, Pos.x, 2);
        Host.Pad.Hold("Move Horizontal", 1f, 0.3f);
        // Holding toward the wall together with WallGrab stops the slide. The first 0.05 s settles
        // before y is sampled, and y must then stay within 0.001 for 0.25 s.
        Host.Pad.Hold("WallGrab", 1f, 0.3f);
        Run(0.05f);
        float y = Pos.y;
        Run(0.25f);
        Assert.Equal(y, Pos.y, 3);
        // Stick away from the wall plus jump gives the wall jump, checked one frame later.
        Host.Pad.Hold("Move Horizontal", -1f, 0.5f);
        Host.Pad.Hold("Jump", 1f, 0.3f);
        Run(1f / 60);
        Assert.Equal(Player.PlayerState.WALLJUMP, P.playerState);
        Assert.Equal(new Vector2(-12f, 12f), P.GetVelocity()); // wallJumpLeap
        Run(0.3f);
        Assert.True(Pos.x < 0f && Pos.y > y);
        NoErrors();
    }

    [Fact]
    public void ChargedDashGoesTheFullDistanceAndAShortPressTheShortOne()
    {
        Play(null, Skill.DASH);
        Host.Pad.Hold("Dash", 1f, 0.5f);
        Run(1f / 30);
        Assert.Equal(Player.PlayerState.DASHLOAD, P.playerState);
        // Time runs at half speed while the dash charges and is back at 1 after the dash.
        Assert.Equal(0.5f, Time.timeScale);
        Run(1f);
        Assert.InRange(Pos.x, 6.5f, 6.6f); // DashDistance 6 (charged for DashLoadTime * 0.5), then SpeedAfterDash's slide
        Assert.Equal(1f, Time.timeScale);
        Run(0.5f);
        float x = Pos.x;
        // A 0.3 s hold, shorter than the first, gives the short dash.
        Host.Pad.Hold("Dash", 1f, 0.3f);
        Run(1f);
        Assert.InRange(Pos.x - x, 3.5f, 3.6f); // ShortDashDistance 3, and the same slide
        // After the second dash and its slide the dash is ready again.
        Assert.Equal(PlayerDash.DashState.READY, P.playerDash.dashState);
        NoErrors();
    }

    [Fact]
    public void DashDirectionsFollowTheStickAndTheDashDirectionOption()
    {
        // Each case gives the stick (h, v), the DashDirection preference, and the expected
        // direction. The diagonal (1, 1) dashes right without the option and up with it.
        foreach (var (h, v, option, dir) in new[] { (0f, 1f, false, Vector2.up), (-1f, 0f, false, Vector2.left), (1f, 1f, false, Vector2.right), (1f, 1f, true, Vector2.up) })
        {
            Play(null, Skill.DASH);
            // The preference is set after Play and before any dash input.
            PlayerPrefs.SetInt("DashDirection", option ? 1 : 0);
            Host.Pad.Hold("Move Horizontal", h, 0.4f);
            Host.Pad.Hold("Move Vertical", v, 0.4f);
            Host.Pad.Hold("Dash", 1f, 0.3f);
            Run(0.4f);
            Assert.Equal(dir, P.GetDashDirection());
        }
    }

    [Fact]
    public void ADashLeftOffAHandleFacesLeft()
    {
        // The handle is a trigger on layer 0, not the Platform layer, so walking left at x = -2
        // reaches it instead of being blocked.
        Play(room => { var h = Box(room, "Handle", -2f, 0.3f, 1f, 1f); h.isTrigger = true; h.gameObject.layer = 0; h.gameObject.AddComponent<Handle>(); }, Skill.DASH, Skill.WALLJUMP);
        Host.Pad.Hold("Move Horizontal", -1f, 0.5f);
        Run(1f);
        Assert.Equal(Player.PlayerState.ONWALLHANDLE, P.playerState);
        // Stick still left at the dash, so the dash leaves the handle facing left.
        Host.Pad.Hold("Move Horizontal", -1f, 0.2f);
        Host.Pad.Press("Dash");
        Run(1f / 60);
        Assert.Equal(Player.PlayerState.LIGHTDASH, P.playerState);
        Assert.Equal(-1, P.GetFaceDir());
    }

    [Fact]
    public void AJumpDuringADashNearTheGroundIsADashJump()
    {
        Play(null, Skill.DASH);
        Host.Pad.Hold("Dash", 1f, 0.3f);
        // The dash is held 0.3 s, and 0.35 s in it is still a short dash, on the ground.
        Run(0.35f);
        Assert.Equal(PlayerDash.DashState.SHORTDASH, P.playerDash.dashState);
        Host.Pad.Hold("Jump", 1f, 0.2f);
        Run(1f / 60);
        Assert.Equal(Player.PlayerState.DASHJUMP, P.playerState);
        Assert.Equal(new Vector2(22.5f, 8.8f), P.GetVelocity()); // dashJumpSpeed, maxJumpVelocity
        // The achievement id is read from the captured console output.
        Assert.Contains("ACH_DASH_JUMP", output.ToString());
    }

    [Fact]
    public void StompDropsFastBouncesAndBreaksStompGround()
    {
        // Assigned inside the room callback, so the test can inspect the stomp ground after Play
        // returns.
        StompGround ground = null;
        Play(room =>
        {
            // The regular floor is moved down so that, once the stomp ground breaks, the player
            // falls onto it (checked below as y < -3.9).
            room.Find("Floor").localPosition = new Vector3(0f, -5f, 0f);
            // Centred at y = -1 with height 1, its top is at -0.5, where the regular floor's top
            // normally is, so the player starts standing on it.
            var box = Box(room, "Stomp Ground", 0f, -1f, 4f, 1f);
            // Kept inactive while its fields are set. In Unity the component's Awake and OnEnable
            // are deferred until activation, so they run after the fields are filled in.
            box.gameObject.SetActive(false);
            ground = box.gameObject.AddComponent<StompGround>();
            Host.Scene.Set(ground, "crackedSprites", new Sprite[2]);
            foreach (string f in "hitParticleSystem explodeParticleSystem".Split(' ')) Host.Scene.Set(ground, f, GameScene.Add<ParticleSystem>(f, box.transform));
            Host.Scene.Set(ground, "crackAudioEvents", new System.Collections.Generic.List<FMODUnity.StudioEventEmitter> { GameScene.Add<FMODUnity.StudioEventEmitter>("Crack", box.transform), GameScene.Add<FMODUnity.StudioEventEmitter>("Break", box.transform) });
            GameScene.Add<SpriteRenderer>("Sprite", box.transform);
            box.gameObject.SetActive(true);
        }, Skill.STOMP);
        // Two stomps in a row; the collider is only expected off after both.
        for (int hit = 1; hit <= 2; hit++)
        {
            Host.Pad.Hold("Jump", 1f, 0.5f);
            Run(0.5f);
            Host.Pad.Press("Stomp");
            Run(0.1f);
            Assert.Equal(Player.PlayerState.STOMPLOAD, P.playerState);
            Run(0.1f);
            Assert.True(Pos.y < 0.05f); // down from 2.27 in 0.2 s: a free fall takes 0.5 s
            Run(1f);
        }
        Assert.False(ground.GetComponent<BoxCollider2D>().enabled);
        Assert.True(Pos.y < -3.9f && P.controller.collisions.below); // fell through onto the floor below
        NoErrors();
    }

    [Fact]
    public void AStompOnGroundBouncesHigherWhileStompIsHeld()
    {
        Play(null, Skill.STOMP, Skill.DOUBLEJUMP);
        Host.Pad.Press("Stomp");
        Run(0.1f);
        Assert.Equal(PlayerStomp.StompState.READY, P.GetComponent<PlayerStomp>().stompState); // not from the ground
        foreach (var (hold, bounce) in new[] { (false, 20f), (true, 40f) }) // jumpForceAfterStomp, twice while held
        {
            Host.Pad.Hold("Jump", 1f, 0.3f);
            Run(0.4f);
            if (hold) Host.Pad.Hold("Stomp", 1f, 1f); else Host.Pad.Press("Stomp");
            // Steps up to 60 frames until STOMPJUMP, then compares the bounce speed to whole
            // units.
            for (int i = 0; P.playerState != Player.PlayerState.STOMPJUMP && i < 60; i++) Host.Engine.Step();
            Assert.Equal(bounce, P.GetVelocity().y, 0);
            Host.Pad.Release("Stomp");
            Run(0.2f);
            Host.Pad.Press("Jump"); // rising from the bounce: a double jump
            Host.Engine.Step();
            Assert.Equal(Player.PlayerState.DOUBLEJUMP, P.playerState);
            Run(4f);
        }
    }

    [Fact]
    public void GlideLaunchesFromASpeedRunWithTheGlideSkill()
    {
        foreach (bool skill in new[] { true, false })
        {
            Play(null, skill ? new[] { Skill.GLIDE } : new Skill[0]);
            // Run and right are held together for 1.2 s, and the speed is read after 1.1 s.
            Host.Pad.Hold("Run", 1f, 1.2f);
            Host.Pad.Hold("Move Horizontal", 1f, 1.2f);
            Run(1.1f);
            Assert.Equal(skill ? 7.5f : 5f, P.GetVelocity().x, 2); // the speed run: 1.5 times moveSpeed
            Host.Pad.Press("Glide");
            Run(0.5f);
            // Only with the skill does the glide start and lift the player above y = 1 within 0.5
            // s.
            Assert.Equal(skill, P.playerState == Player.PlayerState.GLIDE && Pos.y > 1f);
            Run(2f);
            Assert.NotEqual(Player.PlayerState.GLIDE, P.playerState); // glideDuration
        }
        NoErrors();
    }

    [Fact]
    public void AbilitiesWithoutTheirSkillDoNothing()
    {
        // The wall is there but no skill is enabled.
        Play(Wall);
        Host.Pad.Hold("Jump", 1f, 0.3f);
        Run(0.2f);
        Host.Pad.Hold("Move Horizontal", 1f, 1f);
        // Jump comes last: a second press in the air without the double jump must not change the
        // state either.
        foreach (string action in new[] { "Dash", "Stomp", "WallGrab", "Glide", "Jump" })
        {
            Host.Pad.Press(action);
            Run(0.1f);
            Assert.Contains(P.playerState, new[] { Player.PlayerState.JUMP, Player.PlayerState.JUMPSTILL, Player.PlayerState.FALLING, Player.PlayerState.FALLINGSTILL });
        }
        Assert.Equal(PlayerDash.DashState.READY, P.playerDash.dashState);
        Run(1f);
        Assert.True(P.controller.collisions.below); // fell without a wall slide
        NoErrors();
    }

    [Fact]
    public void SpeedrunModeGivesEachChapterItsOwnSkills()
    {
        // Registers and starts chapter index 2 with the dash enabled.
        Play(2, Wall, Skill.DASH);
        PlayerPrefs.SetInt("SpeedrunMode", 1);
        // The save file records the dash, yet the dash below stays READY.
        Assert.True(PlayerDataHandler.Instance.GetCurrentSaveFile().dashSkill);
        Host.Pad.Hold("Dash", 1f, 0.2f);
        Run(0.3f);
        Assert.Equal(PlayerDash.DashState.READY, P.playerDash.dashState); // chapter 3 has the wall jump only
        Host.Pad.Hold("Jump", 1f, 0.4f);
        Host.Pad.Hold("Move Horizontal", 1f, 1f);
        // Jump and hold right into the wall; a wall slide starts even though WALLJUMP was never
        // enabled.
        Run(0.8f);
        Assert.Equal(Player.PlayerState.WALLSLIDE, P.playerState);
    }
}
