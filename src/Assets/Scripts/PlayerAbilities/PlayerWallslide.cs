/*
 * Handles wall sliding, timed wall grabs, wall handles and three kinds of wall jump through
 * UpdateAction, once per frame. WallSlide runs first and sets the hold, slide or fall state,
 * clamping or zeroing velocity. If the player can act, WallJump then reads jump input (a fresh
 * press, PlayerJump's buffer or this class's own buffer). It picks a super jump, a climb or a
 * leap. RayCastIfCanWallJump probes for a reachable vertical wall on the Platform layer and writes
 * wallDir as a side effect. ResetAttributes clears the per-slide state, and short coroutines time
 * the input buffer, the control lockouts and a pause in probing after each jump.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class PlayerWallslide : PlayerAbility, IPlayerAction
{
    /// <summary>
    /// Fastest downward slide speed. On a moving wall the slide speed is forced to exactly this
    /// value.
    /// </summary>
    public float wallSlideSpeedMax = 3;
    /// <summary>
    /// Grace time before the player lets go when not pushing into the wall.
    /// </summary>
    public float wallStickTime = .5f;
    /// <summary>
    /// How long a grab holds. With the default 0.5, the red blink starts at 0.375 s and lasts 0.125
    /// s.
    /// </summary>
    public float wallGrabTime = .5f;
    /// <summary>
    /// Upward speed cap, applied only on the frame a slide begins. Entering at y = 10 continues at
    /// 4.
    /// </summary>
    public float maxWallslideMomentumUp = 4;

    /// <summary>
    /// The climb vector is used when pushing into the wall, and the leap vector when pushing away.
    /// The x part is always applied away from the wall, as -wallDir * x.
    /// </summary>
    public Vector2 wallJumpClimb = new Vector2(8, 16);
    public Vector2 wallJumpLeap = new Vector2(12, 12);
    /// <summary>
    /// Only the y value (15) is read. The x of a super jump comes from wallJumpClimb or
    /// wallJumpLeap.
    /// </summary>
    public Vector2 superWallJumpVelocity = new Vector2(10, 15);
    [SerializeField] float wallJumpRayLength = .2f;
    /// <summary>
    /// Longer than wallJumpRayLength so a dash-driven super jump can find a wall farther away.
    /// </summary>
    [SerializeField] float superWallJumpRayLength = .4f;
    [SerializeField] float timePlayerNotInControl = 0.2f;
    [SerializeField] float movingPlatVelocityMultiplier = 1f;
    /// <summary>
    /// Turned off for 0.2 s after each jump, and RayCastIfCanWallJump then always returns false.
    /// </summary>
    bool canWallJump = true;

    [FMODUnity.EventRef] public string wallJumpSound;
    [FMODUnity.EventRef] public string superWallJumpSound;

    /// <summary>
    /// Read in unscaled real time, so Time.timeScale does not stretch it.
    /// </summary>
    [SerializeField] float wallJumpInputBuffer = 0.2f;

    public LayerMask wallMask;

    /// <summary>
    /// When set, starting a slide during any dash state begins a grab that needs no held button.
    /// </summary>
    [SerializeField] bool startWallGrabOnDash;

    /// <summary>
    /// Counts down only while the player is not pushing into the wall. It starts at 0, and the
    /// falling branch below refills it to wallStickTime.
    /// </summary>
    float timeToWallUnstick;

    Controller2D controller2D;
    PlayerJump playerJump;
    PlayerDash playerDash;

    SkeletonAnimationColor skeletonAnimationColor;

    /// <summary>
    /// Set by WallHold and cleared only by ResetAttributes. While true, neither branch of the
    /// unstick check runs.
    /// </summary>
    bool onHold;
    bool dashedOnWall;
    /// <summary>
    /// Adds up time held across frames until ResetAttributes, so one slide cannot grab longer than
    /// wallGrabTime in total.
    /// </summary>
    float wallGrabTimer;
    bool hasBlinked;

    /// <summary>
    /// Written by SetWallHandle and used to pull the player onto the handle each frame.
    /// </summary>
    Transform wallHandleTransform;
    int handleWallDir;
    /// <summary>
    /// Gives the wall side as -1 for left and 1 for right. The probes and WallJump overwrite it.
    /// </summary>
    int wallDir;
    bool wallHandleOnWall;
    /// <summary>
    /// True for 0.15 s after CanDashWallJump and cleared by ResetAttributes.
    /// </summary>
    bool canDashWallJump;
    /// <summary>
    /// True during the own input buffer window. It only counts while Jump is still held.
    /// </summary>
    bool jumpButtonDown;

    public override void Start()
    {
        base.Start();
        controller2D = GetComponent<Controller2D>();
        playerJump = GetComponent<PlayerJump>();
        playerDash = GetComponent<PlayerDash>();
        skeletonAnimationColor = GetComponentInChildren<SkeletonAnimationColor>();
    }

    // METHODS
    public Vector2 UpdateAction(Vector2 currentVelocity, int faceDir)
    {
        velocity = currentVelocity;
        if (PlayerSkills.Instance.IsSkillAcquired(PlayerSkills.Skill.WALLJUMP) && CanDoAction())
        {
            WallSlide();

            if (player.CanDoAction())
            {
                WallJump();
            }
        }
        return velocity;
    }

    void WallSlide()
    {
        // A handle takes priority over any wall. WallHold(false) zeroes velocity without the grab
        // timer blink.
        if (player.CanWallHandle() == true)
        {
            WallHold(false);

            player.SetFaceDir(handleWallDir);

            // The offset is recomputed every frame, so the player follows a moving handle.
            Vector2 movementVector = (Vector2)(wallHandleTransform.position - transform.position);
            player.controller.Move(movementVector, false, false);

            player.SetPlayerState(Player.PlayerState.ONWALLHANDLE);
        }
        else if ((controller2D.collisions.onWall || controller2D.collisions.onMovingWall) && !controller2D.collisions.below && player.IsInControl() && !player.IsOnTeleport() && (System.Math.Sign(playerInput.GetAxisRaw("Move Horizontal")) == controller2D.collisions.wallDir || player.playerState == Player.PlayerState.WALLSLIDE))
        {
            player.SetFaceDir(controller2D.collisions.wallDir);

            // This block runs once, on the frame a slide starts: it caps upward speed, may begin a
            // dash grab, clears the own jump buffer, and refreshes double jump and dash.
            if (player.playerState != Player.PlayerState.WALLSLIDE)
            {
                if (velocity.y > maxWallslideMomentumUp)
                {
                    velocity.y = maxWallslideMomentumUp;
                }
                if (startWallGrabOnDash)
                {
                    if (player.playerState == Player.PlayerState.DASH
                    || player.playerState == Player.PlayerState.SHORTDASH
                    || player.playerState == Player.PlayerState.DASHDIAGONAL
                    || player.playerState == Player.PlayerState.SHORTDASHDIAGONAL)
                    {
                        WallHold(true);
                        dashedOnWall = true;
                        player.RumbleController(0, 0.4f, 0.1f);
                    }
                }

                StopWallJumpInputBuffer();
                playerJump.SetDoubleJumpReady();
                playerDash.SetDashReady();
                player.SetPlayerState(Player.PlayerState.WALLSLIDE);
            }

            // A moving wall forces a steady descent even when the player was moving up. Elsewhere
            // the speed is only clamped from below.
            if (player.controller.collisions.onMovingWall)
            {
                velocity.y = -wallSlideSpeedMax;
            }
            else if (velocity.y < -wallSlideSpeedMax)
            {
                velocity.y = -wallSlideSpeedMax;
            }

            // Once wallGrabTimer reaches wallGrabTime, the grab ends and the player slides, but
            // onHold stays true until ResetAttributes.
            if (playerInput.GetButton("WallGrab") || dashedOnWall)
            {
                if (wallGrabTimer < wallGrabTime)
                {
                    WallHold(true);
                }
                else
                {
                    dashedOnWall = false;
                    hasBlinked = false;

                    skeletonAnimationColor.StopBlink(Color.white);
                }
            }
            else
            {
                hasBlinked = false;
                skeletonAnimationColor.StopBlink(Color.white);
            }

            // While the grace time remains and the player is not held, x velocity is zeroed so
            // pushing away does not detach at once. For example, with 0.5 s of stick time, about
            // 0.5 s of pushing away passes before the fall branch fires.
            if (timeToWallUnstick > 0 && onHold == false)
            {
                player.ResetVelocityXSmoothing();
                velocity.x = 0;

                hasBlinked = false;
                skeletonAnimationColor.StopBlink(Color.white);

                // Pushing away or holding no direction spends the grace time. Pushing into the
                // wall refills it.
                if (System.Math.Sign(playerInput.GetAxisRaw("Move Horizontal")) != controller2D.collisions.wallDir || playerInput.GetAxisRaw("Move Horizontal") == 0)
                {
                    timeToWallUnstick -= Time.deltaTime;
                }
                else
                {
                    timeToWallUnstick = wallStickTime;
                }
            }
            else if (onHold == false)
            {
                timeToWallUnstick = wallStickTime;
                player.SetPlayerState(Player.PlayerState.FALLING);
                ResetAttributes();
            }
        }
        else
        {
            // Leaving the wall, or losing any slide condition, drops a sliding or handle-holding
            // player into FALLING and clears the per-slide state.
            if (player.playerState == Player.PlayerState.WALLSLIDE)
            {
                player.SetPlayerState(Player.PlayerState.FALLING);
                ResetAttributes();
            }
            else if (player.playerState == Player.PlayerState.ONWALLHANDLE)
            {
                player.SetPlayerState(Player.PlayerState.FALLING);
                ResetAttributes();
            }
        }

        //Wallgrab midair
        if (playerInput.GetButton("WallGrab"))
        {
            if (player.playerState != Player.PlayerState.WALLSLIDE)
            {
                // Grabbing in mid-air needs the player to be falling and a wall within 0.55 on
                // either side. The probe sets wallDir and may trigger the wall's ITriggerObject.
                if (RayCastIfCanWallJump(.55f, false) && velocity.y < 0f)
                {
                    // Since && binds tighter than ||, this reads as (vx > -3 and wall on the
                    // right) or (vx < 3 and wall on the left), so the player is not already moving
                    // away fast. Velocity is then set toward the wall at 10.
                    if (velocity.x > -3f && wallDir == 1 || velocity.x < 3f && wallDir == -1)
                    {
                        velocity.x = wallDir * 10f;
                        player.SetPlayerState(Player.PlayerState.WALLSLIDE);
                        playerJump.SetDoubleJumpReady();
                        playerDash.SetDashReady();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Zeroes velocity and adds this frame to the grab timer. With useTimer, the blink starts once
    /// at three quarters of wallGrabTime. Handles pass false, so handle holds never blink.
    /// </summary>
    void WallHold(bool useTimer)
    {
        onHold = true;
        velocity.y = 0;
        velocity.x = 0;
        wallGrabTimer += Time.deltaTime;

        if (useTimer)
        {
            if (wallGrabTimer >= (wallGrabTime) - (wallGrabTime / 4f) && hasBlinked == false)
            {
                skeletonAnimationColor.Blink(wallGrabTime / 4f, 5, Color.red);
                hasBlinked = true;
            }
        }
    }

    void StartWallJumpInputBuffer()
    {
        // Each call starts a new coroutine. An earlier one ending clears jumpButtonDown while a
        // later window is still open.
        StartCoroutine(JumpDownBuffer(wallJumpInputBuffer));
    }

    public void StopWallJumpInputBuffer()
    {
        jumpButtonDown = false;
    }

    public bool IsJumpButtonDown()
    {
        return jumpButtonDown && playerInput.GetButton("Jump");
    }

    IEnumerator JumpDownBuffer(float bufferTime)
    {
        jumpButtonDown = true;
        yield return new WaitForSecondsRealtime(bufferTime);
        jumpButtonDown = false;
    }

    /// <summary>
    /// Works only while airborne. The first check also accepts the own buffer, which is restarted
    /// each time, so holding Jump keeps retrying for up to wallJumpInputBuffer seconds.
    /// </summary>
    void WallJump()
    {
        if (player.controller.collisions.below == false)
        {
            if (playerInput.GetButtonDown("Jump") || playerJump.IsJumpButtonDown() || IsJumpButtonDown())
            {
                StartWallJumpInputBuffer();
                bool isSuperWallJumping = false;
                bool isNormalWallJumping = false;
                wallDir = controller2D.collisions.wallDir;
                player.UseForcedFaceDir(false);

                // Reads as (dashing and moving up faster than 1) or CanSuperWallJump. The dash
                // must also point mostly up and the stick must be at least 0.5 up.
                if (player.IsDashing() && velocity.y > 1f || player.CanSuperWallJump())
                {
                    if (playerDash.GetDashDirection().y > 0.5f && playerInput.GetAxisRaw("Move Vertical") >= 0.5f)
                    {
                        isSuperWallJumping = RayCastIfCanWallJump(superWallJumpRayLength, true);
                    }
                }
                // The short normal probe runs only if no super jump was found, and it can move
                // wallDir again.
                if (isSuperWallJumping == false)
                {
                    isNormalWallJumping = RayCastIfCanWallJump(wallJumpRayLength, false);
                }

                if (isSuperWallJumping)
                {
                    playerDash.StopDash();
                    playerDash.SetDashReady();
                    playerJump.SetDoubleJumpReady();
                    playerJump.StopJumpInputBuffer();
                    player.DisableSuperWallJump();

                    player.SetPlayerState(Player.PlayerState.WALLJUMP);
                    PlayAudio(superWallJumpSound);
                    particleController.PlayParticle(PlayerParticleController.PlayerParticles.WALLJUMP);
                    GamePlatformHandler.Instance.TriggerAchievement("ACH_DASH_WALLJUMP");

                    // Facing the wall or a neutral stick gives the climb x (8). Pushing sideways
                    // while facing away gives the leap x (12). The y is always 15.
                    if (player.GetFaceDir() == wallDir)
                    {
                        velocity.x = -wallDir * wallJumpClimb.x;
                    }
                    else if (Mathf.Abs(playerInput.GetAxisRaw("Move Horizontal")) > 0.5f)
                    {
                        velocity.x = -wallDir * wallJumpLeap.x;
                    }
                    else
                    {
                        velocity.x = -wallDir * wallJumpClimb.x;
                    }
                    velocity.y = superWallJumpVelocity.y;
                    ResetAttributes();
                    PlayerJumped();
                    StartCoroutine(StopPlayerControlForSeconds(.05f));
                }
                else
                {
                    // The normal path needs a slide, a handle, or a wall within reach. The inner
                    // check accepts only a fresh press or PlayerJump's buffer, not this class's
                    // own buffer.
                    if ((player.playerState == Player.PlayerState.WALLSLIDE || player.playerState == Player.PlayerState.ONWALLHANDLE) || isNormalWallJumping)
                    {
                        if (playerInput.GetButtonDown("Jump") || playerJump.IsJumpButtonDown())
                        {
                            if (GameManager.Instance.GetCurrentChapterIndex() < 1)
                            {
                                PlayerStatsHandler.Instance.SkillsUsed();
                            }

                            // Jumping off a wall found only by probe did not pass through slide
                            // entry, so the refresh happens here instead.
                            if (player.playerState != Player.PlayerState.WALLSLIDE && isNormalWallJumping)
                            {
                                playerDash.SetDashReady();
                                playerJump.SetDoubleJumpReady();
                            }

                            // From a handle, the jump direction comes from the stick: pushing
                            // right (+1) makes wallDir -1, so the leap goes right. With no input,
                            // wallDir takes the facing direction and the jump goes the opposite
                            // way.
                            if (player.playerState == Player.PlayerState.ONWALLHANDLE)
                            {
                                player.StopWallHandle(wallHandleTransform);
                                wallDir = -System.Math.Sign(playerInput.GetAxisRaw("Move Horizontal"));
                                if (wallDir == 0)
                                {
                                    wallDir = player.GetFaceDir();
                                }
                            }

                            player.RumbleController(0, 0.3f, 0.1f);
                            //Wall climb
                            if (System.Math.Sign(playerInput.GetAxisRaw("Move Horizontal")) == wallDir && player.playerState != Player.PlayerState.ONWALLHANDLE)
                            {
                                player.SetPlayerState(Player.PlayerState.WALLCLIMB);
                                PlayAudio(wallJumpSound);
                                particleController.PlayParticle(PlayerParticleController.PlayerParticles.WALLJUMP);
                                velocity.x = -wallDir * wallJumpClimb.x;
                                velocity.y = wallJumpClimb.y;
                                // Adds the platform's x velocity, plus half of its y velocity only
                                // when the platform rises. A platform at (2, 4) turns (-8, 16)
                                // into (-6, 18).
                                if (player.controller.collisions.onMovingWall)
                                {
                                    velocity.x += player.controller.collisions.movingPlatformVelocity.x;
                                    if (player.controller.collisions.movingPlatformVelocity.y > 0f)
                                    {
                                        velocity.y += player.controller.collisions.movingPlatformVelocity.y * 0.5f;
                                    }
                                }

                                if (player.controller.collisions.onMovingWall)
                                {
                                    StartCoroutine(StopPlayerControlForSeconds(0.1f));
                                }
                                else
                                {
                                    StartCoroutine(StopPlayerControlForSeconds(timePlayerNotInControl));
                                }
                                ResetAttributes();
                                PlayerJumped();

                                // For probe jumps, the state passes through WALLSLIDE before
                                // WALLCLIMB is applied at the end of the frame.
                                if (isNormalWallJumping)
                                {
                                    player.SetPlayerState(Player.PlayerState.WALLSLIDE);
                                    StartCoroutine(SetPlayerStateNextFrame(Player.PlayerState.WALLCLIMB));
                                }

                            }
                            //Wall jump
                            else
                            {
                                player.SetPlayerState(Player.PlayerState.WALLJUMP);
                                PlayAudio(wallJumpSound);
                                particleController.PlayParticle(PlayerParticleController.PlayerParticles.WALLJUMP);

                                // A handle marked as on a wall uses its own side and the climb
                                // vector. Otherwise the leap vector is used.
                                if (wallHandleOnWall)
                                {
                                    velocity.x = -handleWallDir * wallJumpClimb.x;
                                    velocity.y = wallJumpClimb.y;

                                    StartCoroutine(StopPlayerControlForSeconds(timePlayerNotInControl));

                                }
                                else
                                {
                                    velocity.x = -wallDir * wallJumpLeap.x;
                                    velocity.y = wallJumpLeap.y;

                                    StartCoroutine(StopPlayerControlForSeconds(timePlayerNotInControl));
                                }


                                ResetAttributes();
                                PlayerJumped();

                                if (isNormalWallJumping)
                                {
                                    player.SetPlayerState(Player.PlayerState.WALLSLIDE);
                                    StartCoroutine(SetPlayerStateNextFrame(Player.PlayerState.WALLJUMP));
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Overlapping calls are not merged, so the first one to finish gives control back.
    /// </summary>
    IEnumerator StopPlayerControlForSeconds(float seconds)
    {
        player.CanControlMovement(false);
        yield return new WaitForSeconds(seconds);
        player.CanControlMovement(true);
    }

    public void CanDashWallJump()
    {
        StartCoroutine(EnableDashWallJumpForSeconds(.15f));
    }

    IEnumerator EnableDashWallJumpForSeconds(float seconds)
    {
        canDashWallJump = true;
        yield return new WaitForSeconds(seconds);
        canDashWallJump = false;
    }

    void DoActionToWall(RaycastHit2D hit)
    {
        if (hit.collider.GetComponentInParent<ITriggerObject>() != null)
        {
            hit.collider.GetComponentInParent<ITriggerObject>().Trigger();
        }
    }

    /// <summary>
    /// Probes in order: left top, left bottom, right top, right bottom, then, for a super jump,
    /// both bottom corners lowered by 0.6. The first hit wins, so a left wall is preferred when
    /// walls are on both sides. A hit counts only on the Platform layer with a normal at exactly 90
    /// degrees from up. It sets wallDir and triggers the wall's ITriggerObject.
    /// </summary>
    bool RayCastIfCanWallJump(float rayLength, bool superJump)
    {
        RaycastHit2D hit;
        // Probing stops during the pause after a jump and while inside a platform.
        if (canWallJump && !controller2D.collisions.insidePlatform)
        {
            int wallJumpableLayer = LayerMask.NameToLayer("Platform");

            hit = Physics2D.Raycast(player.controller.raycastOrigins.topLeft, Vector2.left, rayLength, player.controller.collisionMask);
            float slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
            if (hit.collider != null && hit.collider.gameObject.layer == wallJumpableLayer && slopeAngle == 90)
            {
                DoActionToWall(hit);
                wallDir = -1;
                return true;
            }
            else
            {
                hit = Physics2D.Raycast(player.controller.raycastOrigins.bottomLeft, Vector2.left, rayLength, player.controller.collisionMask);
                slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                if (hit.collider != null && hit.collider.gameObject.layer == wallJumpableLayer && slopeAngle == 90)
                {
                    DoActionToWall(hit);
                    wallDir = -1;
                    return true;
                }
            }

            hit = Physics2D.Raycast(player.controller.raycastOrigins.topRight, Vector2.right, rayLength, player.controller.collisionMask);
            slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
            if (hit.collider != null && hit.collider.gameObject.layer == wallJumpableLayer && slopeAngle == 90)
            {
                DoActionToWall(hit);
                wallDir = 1;
                return true;
            }
            else
            {
                hit = Physics2D.Raycast(player.controller.raycastOrigins.bottomRight, Vector2.right, rayLength, player.controller.collisionMask);
                slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                if (hit.collider != null && hit.collider.gameObject.layer == wallJumpableLayer && slopeAngle == 90)
                {
                    DoActionToWall(hit);
                    wallDir = 1;
                    return true;
                }
            }

            if (superJump)
            {
                hit = Physics2D.Raycast(player.controller.raycastOrigins.bottomLeft + new Vector2(0f, -0.6f), Vector2.left, rayLength, player.controller.collisionMask);
                slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                // The ray is drawn before the angle test, so sloped hits also show in the editor
                // for 5 s.
                if (hit.collider != null && hit.collider.gameObject.layer == wallJumpableLayer)
                {
                    Debug.DrawRay(player.controller.raycastOrigins.bottomLeft + new Vector2(0f, -0.6f), Vector2.left, Color.yellow, 5f);
                    if (slopeAngle == 90)
                    {
                        DoActionToWall(hit);
                        wallDir = -1;
                        return true;
                    }
                }

                hit = Physics2D.Raycast(player.controller.raycastOrigins.bottomRight + new Vector2(0f, -0.6f), Vector2.right, rayLength, player.controller.collisionMask);
                slopeAngle = Vector2.Angle(hit.normal, Vector2.up);
                if (hit.collider != null && hit.collider.gameObject.layer == wallJumpableLayer)
                {
                    Debug.DrawRay(player.controller.raycastOrigins.bottomRight + new Vector2(0f, -0.6f), Vector2.right, Color.yellow, 5f);
                    if (slopeAngle == 90)
                    {
                        DoActionToWall(hit);
                        wallDir = 1;
                        return true;
                    }
                }
            }
        }
        return false;
    }

    IEnumerator SetPlayerStateNextFrame(Player.PlayerState state)
    {
        yield return new WaitForEndOfFrame();
        player.SetPlayerState(state);
    }

    /// <summary>
    /// Pauses probing for 0.2 s so the wall just left is not found again on the next frames.
    /// </summary>
    void PlayerJumped()
    {
        playerJump.StopJumpInputBuffer(); //To stop double buffering jump input
        StartCoroutine(DisableRaycastJumpForSeconds(0.2f));
    }

    /// <summary>
    /// Stores the handle, then stops any dash and refreshes dash and double jump, so a new action
    /// is ready from the handle.
    /// </summary>
    public void SetWallHandle(Transform handleObject, int wallDir, bool handleOnWall)
    {
        wallHandleTransform = handleObject;
        handleWallDir = wallDir;
        wallHandleOnWall = handleOnWall;

        playerDash.StopDash();
        playerDash.SetDashReady();
        playerJump.SetDoubleJumpReady();
    }

    public int GetWallHandleDir()
    {
        return handleWallDir;
    }

    public Transform GetWallHandleTransform()
    {
        return wallHandleTransform;
    }

    public bool CanStopWallHandle(Transform handleObject)
    {
        // Compares references, so only the handle that was set can stop the hold.
        if (wallHandleTransform == handleObject)
        {
            return true;
        }
        return false;
    }

    public void ResetWallHandleTransform()
    {
        wallHandleTransform = null;

        // The state changes only if the player is currently on a handle. Clearing the transform
        // happens either way.
        if (player.IsPlayerState(Player.PlayerState.ONWALLHANDLE))
        {
            player.SetPlayerState(Player.PlayerState.FALLING);
        }
    }

    IEnumerator DisableRaycastJumpForSeconds(float seconds)
    {
        canWallJump = false;
        yield return new WaitForSeconds(seconds);
        canWallJump = true;
    }

    public void ResetAttributes()
    {
        wallGrabTimer = 0;
        onHold = false;
        dashedOnWall = false;
        // Also clears the shared controller's moving-wall flag, which affects later slide and
        // climb checks.
        player.controller.collisions.onMovingWall = false;
        skeletonAnimationColor.StopBlink(Color.white);
        hasBlinked = false;

        canDashWallJump = false;

        wallHandleOnWall = false;
    }

    public void Reset()
    {
        // Cancels every pending coroutine, so a lockout's CanControlMovement(true), a pending
        // state change and the probing pause do not run. canWallJump is set back directly.
        StopAllCoroutines();
        ResetAttributes();
        StopWallJumpInputBuffer();
        canWallJump = true;
    }
}
