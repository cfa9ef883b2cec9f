/*
 * Drives a 2D platformer character each frame. It reads stick input through Rewired and builds a
 * velocity from run speed, gravity and one-off overrides. Every IPlayerAction component on the
 * object may then change that velocity before it is handed to Controller2D.Move, and the movement
 * state is derived from the resulting collisions. Update branches on GameManager's game state:
 * full physics and actions run only in GAME with a non-zero time scale, while the cinematic,
 * tutorial, end and ending states only pose or glide the character. Other code steers it through
 * public setters, and death runs KillPlayer, then a fade coroutine, then Spawn, which finally
 * calls Reset.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using FMODUnity;
using Rewired;
using Spine.Unity;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(Controller2D))]
public class Player : MonoBehaviour
{
    /// <summary>
    /// Single shared reference; the first Player to wake claims it, and any later one destroys its
    /// own GameObject.
    /// </summary>
    public static Player Instance;
    /// <summary>
    /// Current movement state, written through SetPlayerState and compared in
    /// CheckAndSetGroundState, CalculateVelocity and the gravity step.
    /// </summary>
    public PlayerState playerState;

    public enum PlayerState
    {
        IDLE,
        RUN,
        JUMP,
        JUMPSTILL,
        JUMPPAD,
        FALLING,
        FALLINGSTILL,
        DASH,
        DASHLOAD,
        SHORTDASH,
        DASHUP,
        SHORTDASHUP,
        STOMP,
        STOMPLOAD,
        DIE,
        WALLSLIDE,
        WALLJUMP,
        WALLCLIMB,
        WALK,
        NEWSKILL,
        STOMPJUMP,
        DANCE,
        SLIDING,
        SLIDEJUMP,
        BOOSTJUMP,
        DOUBLEJUMP,
        RESETJUMP,
        DASHDIAGONAL,
        SHORTDASHDIAGONAL,
        JUMPBURST,
        ONWALLHANDLE,
        SOCKCOLLECT,
        DASHJUMP,
        GLIDE,
        LIGHTDASH
    }


    /// <summary>
    /// Landing from a jump or fall at or above this speed shakes the camera; with the default 10, a
    /// landing at 12 shakes, while one at 8 only plays the ground-hit particle (threshold 2).
    /// </summary>
    public float VelocityToCamShakeWhenHitGround = 10f;

    /// <summary>
    /// Horizontal speed below which airborne states use the STILL variants, e.g. |vx| 3 gives
    /// FALLINGSTILL and 6 gives FALLING with the default 5.
    /// </summary>
    public float FallingStillVelocity = 5f;

    /// <summary>
    /// Downward speed forced on any frame in which Controller2D reports hitMovingPlatform.
    /// </summary>
    public float HitRoofFallingVelocity = 2f;
    public int PlayerIndex;

    public Color PlayerColor;

    /// <summary>
    /// Axis values strictly between minus and plus this value are zeroed in GetDirectionalInput.
    /// </summary>
    [SerializeField] private float playerInputDeadzone = 0.5f;

    private bool useGravity = true;
    private bool canControlMovement = true;
    /// <summary>
    /// Facing as +1 for right or -1 for left; passed to every action's UpdateAction.
    /// </summary>
    private int faceDir = 1;

    public bool IsKilled = false;
    public bool IsActivated;
    public PlayerMovementSettings playerMovement;
    [HideInInspector] public Controller2D controller;

    [SerializeField] private BlobShadow playerShadow;

    [HideInInspector]
    public IPlayerAction[] PlayerActions;
    [HideInInspector]
    public bool ActionIsActive = false;

    /// <summary>
    /// Velocity in units per second; it is multiplied by Time.deltaTime only when passed to
    /// controller.Move.
    /// </summary>
    private Vector3 velocity;
    /// <summary>
    /// Running state for Mathf.SmoothDamp, carried between frames; ResetVelocityXSmoothing clears
    /// it so a new burst eases from a fresh start.
    /// </summary>
    private float velocityXSmoothing;
    /// <summary>
    /// Negative downward acceleration, derived in Awake from jump height and time to apex.
    /// </summary>
    [HideInInspector] public float gravity;

    private PlayerAnimationController playerAnimationController;
    private PlayerParticleController playerParticleController;
    private PlayerHealth playerHealth;
    private PlayerJump playerJump;
    [HideInInspector]
    public PlayerDash playerDash;
    private PlayerWallslide playerWallSlide;
    private PlayerStomp playerStomp;

    private SkeletonGhostColor skeletonGhost;
    private SkeletonChangeSkin skeletonChangeSkin;

    Vector2 directionalInput;
    /// <summary>
    /// Velocity saved by StopMovement and restored by ContinueMovement(true).
    /// </summary>
    Vector2 tempVelocityOnStop;

    [HideInInspector]
    public bool movementStopped = false;

    private Checkpoint lastCheckPoint;
    /// <summary>
    /// Last absolute vertical speed above 1 seen in a jump or fall state; read on landing to choose
    /// the shake and particles.
    /// </summary>
    private float fallingVelocity;

    public float cameraControlDistance = 2f;

    private bool chapterEnd;

    private bool walking = false;
    private bool sliding = false;
    private bool onTeleport = false;
    private bool reduceFallingSpeed = false;
    private bool canBoostJump = false;
    private bool canDashJump = false;
    private bool canSuperWallJump = false;

    private bool onWallHandle = false;
    private bool onBooster;
    private bool onCrushingWall;

    private float slideJumpSpeed;
    private bool useReducedAirAcceleration = false;
    /// <summary>
    /// The sign gives the burst or reduced-acceleration direction: positive is right, negative is
    /// left, and zero ends the mode on its first check.
    /// </summary>
    private float reducedAirAccelerationDirection = 0f;
    public bool canJump;
    public bool isOnWindZone = false;
    /// <summary>
    /// Time spent airborne since last grounded, compared with coyoteTime.
    /// </summary>
    private float canJumpTimer = 0f;

    /// <summary>
    /// One-shot velocities: forcedVelocity replaces the whole vector for one frame, and
    /// velocityToAdd is added once; CalculateVelocity clears each after applying it.
    /// </summary>
    private Vector3 velocityToAdd;
    private Vector3 forcedVelocity;

    private bool spawnFacingLeft = false;
    private bool useForcedFaceDir = false;

    public Rewired.Player playerInput;
    private int playerId = 0;
    private bool useJumpBurstAcceleration;
    private Vector2 startBurstPosition;
    private float burstDistance;
    private float distanceTravelled;
    private float velocityToNextFrame;
    private bool ending;

    private float controlCameraTimer;
    /// <summary>
    /// Cleared for a short time by DisableActions; other code reads it through CanDoAction.
    /// </summary>
    private bool canDoAction = true;
    private Vector2 cameraInfluenceAmount;

    [FMODUnity.EventRef]
    public string deathSound;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Uses the projectile relation g = -2h / t². With maxJumpHeight 4 and timeToJumpApex 0.4,
        // the result is -2*4/0.16 = -50 units per second squared.
        gravity = -(2 * playerMovement.maxJumpHeight) / Mathf.Pow(playerMovement.timeToJumpApex, 2);

        // Input always comes from Rewired player 0, since playerId stays 0.
        playerInput = ReInput.players.GetPlayer(playerId);
    }

    void Start()
    {
        // Collects every IPlayerAction on this object; DoActions runs them in this order each
        // frame, and Reset resets each of them.
        PlayerActions = GetComponents<IPlayerAction>();

        controller = GetComponent<Controller2D>();
        playerAnimationController = GetComponent<PlayerAnimationController>();
        playerParticleController = GetComponent<PlayerParticleController>();
        playerHealth = GetComponent<PlayerHealth>();
        playerJump = GetComponent<PlayerJump>();
        playerDash = GetComponent<PlayerDash>();
        playerWallSlide = GetComponent<PlayerWallslide>();
        playerStomp = GetComponent<PlayerStomp>();

        skeletonGhost = GetComponentInChildren<SkeletonGhostColor>();
        skeletonChangeSkin = GetComponentInChildren<SkeletonChangeSkin>();

        DisableResetJump();
    }


    void Update()
    {

        // The simulation step runs only in GAME and while not paused; a time scale of 0 freezes
        // input, physics and actions together.
        if (GameManager.Instance.gameState == GameManager.GameState.GAME && Time.timeScale != 0)
        {
            if (velocityToNextFrame != 0)
            {
                velocity.x = velocityToNextFrame;
            }
            velocityToNextFrame = 0;

            GetDirectionalInput();


            // Order matters: velocity is computed first, then the falling speed is sampled, the
            // state derived, facing updated and the coyote window advanced. All of these read the
            // collisions left by the previous frame's Move.
            CalculateVelocity();
            GetFallingVelocity();
            CheckAndSetGroundState();
            CheckIfFaceDirChanged();
            JumpWindowTimer();

            // Hitting a ceiling while rising zeroes upward speed before actions run, so no action
            // sees velocity pointing into the roof.
            if (controller.collisions.above && velocity.y > 0)
            {
                velocity.y = 0;
            }

            // Actions are skipped while walking, teleporting or dead; otherwise the velocity each
            // action returns replaces the current one in turn.
            if (!walking && !IsOnTeleport() && !IsPlayerState(PlayerState.DIE))
            {
                DoActions();
            }
            HandleAnimations();

            // A dead player is not moved, so it stays at the death spot until Spawn repositions
            // it.
            if (!IsPlayerState(PlayerState.DIE))
            {
                controller.Move(velocity * Time.deltaTime, directionalInput, false);
            }

            if (velocity.x == 0 && controller.collisions.below)
            {
                PlayerStatsHandler.Instance.PlayerStopped();
            }
            ControlCamera();

            // After the move, ground or ceiling contact zeroes vertical speed so gravity does not
            // pile up. On a slope steeper than the maximum, the slope normal's y times -gravity is
            // added instead; e.g. normal y 0.7, gravity -50 and dt 0.02 give +0.7 per frame.
            if (controller.collisions.above || controller.collisions.below)
            {
                if (controller.collisions.slidingDownMaxSlope)
                {
                    velocity.y += controller.collisions.slopeNormal.y * -gravity * Time.deltaTime;
                }
                else
                {
                    // While teleporting, vertical speed is kept despite contact.
                    if (!onTeleport)
                    {
                        velocity.y = 0;
                    }
                }
            }
        }


        // Cinematics only advance animation; input and movement are skipped.
        if (GameManager.Instance.gameState == GameManager.GameState.CINEMATIC)
        {
            HandleAnimations();
        }
        else if (GameManager.Instance.gameState == GameManager.GameState.TUTORIAL)
        {
            // Tutorial screens hold the character in IDLE every frame.
            SetPlayerState(PlayerState.IDLE);
            HandleAnimations();
        }

        // In END, gravity is off, input is forced upward and GLIDE is shown. Velocity is not
        // recomputed here, so the (0, 15) set by StartEnding carries it straight up at 15 units
        // per second.
        if (GameManager.Instance.gameState == GameManager.GameState.END)
        {
            directionalInput = new Vector2(0, 1);
            SetGravity(false);
            SetPlayerState(PlayerState.GLIDE);
            HandleAnimations();
            controller.Move(velocity * Time.deltaTime, directionalInput, false);
        }

        // ENDING freezes the character in place with zero velocity and keeps its last facing.
        if (GameManager.Instance.gameState == GameManager.GameState.ENDING)
        {
            directionalInput = new Vector2(0, 0);
            SetGravity(false);
            velocity = new Vector2(0, 0);
            SetPlayerState(PlayerState.IDLE);
            CheckIfFaceDirChanged();
            HandleAnimations();
        }

        // chapterEnd walks the character right automatically, independent of the game state. With
        // control disabled, CalculateVelocity takes its chapterEnd branch at moveSpeed.
        if (chapterEnd)
        {
            directionalInput = new Vector2(1, 0);
            CalculateVelocity();
            GetFallingVelocity();
            CheckAndSetGroundState();
            CheckIfFaceDirChanged();
            HandleAnimations();
            controller.Move(velocity * Time.deltaTime, directionalInput, false);
        }

    }

    /// <summary>
    /// Applies camera look-ahead only while grounded, from either the move stick pushed mostly
    /// vertically (horizontal under 0.2) or the camera stick. Input must be held for 0.2 seconds
    /// first, and the influence is the raw axes times 5, so full down gives (0, -5). Releasing both
    /// sticks resets the timer, while leaving the ground leaves it unchanged.
    /// </summary>
    private void ControlCamera()
    {
        if (controller.collisions.below)
        {
            if (Mathf.Abs(playerInput.GetAxisRaw("Move Horizontal")) < 0.2f && playerInput.GetAxisRaw("Move Vertical") != 0)
            {
                if (controlCameraTimer >= 0.2f)
                {
                    cameraInfluenceAmount = new Vector2(playerInput.GetAxisRaw("Move Horizontal"), playerInput.GetAxisRaw("Move Vertical")) * 5;
                    ProCamera2D.Instance.ApplyInfluence(cameraInfluenceAmount);
                }
                else
                {
                    controlCameraTimer += Time.deltaTime;
                }

            }
            else if (playerInput.GetAxisRaw("Move Camera Horizontal") != 0 || playerInput.GetAxisRaw("Move Camera Vertical") != 0)
            {
                if (controlCameraTimer >= 0.2f)
                {
                    cameraInfluenceAmount = new Vector2(playerInput.GetAxisRaw("Move Camera Horizontal"), playerInput.GetAxisRaw("Move Camera Vertical")) * 5;
                    ProCamera2D.Instance.ApplyInfluence(cameraInfluenceAmount);
                }
                else
                {
                    controlCameraTimer += Time.deltaTime;
                }
            }
            else
            {
                controlCameraTimer = 0;
            }
        }
    }

    /// <summary>
    /// Coyote time: after leaving the ground, canJump turns true and stays so until the airborne
    /// timer passes coyoteTime. With coyoteTime 0.1 and 0.016 s frames, it turns false on the
    /// seventh airborne frame (0.112). After that the timer stops advancing until landing resets
    /// it.
    /// </summary>
    private void JumpWindowTimer()
    {
        if (!controller.collisions.below)
        {
            if (canJumpTimer <= playerMovement.coyoteTime)
            {
                canJumpTimer += Time.deltaTime;
                canJump = true;

                if (canJumpTimer > playerMovement.coyoteTime)
                {
                    canJump = false;
                }
            }
        }
        else
        {
            canJumpTimer = 0;
        }
    }

    /// <summary>
    /// Reads the raw move axes and applies a dead zone to each axis separately: with deadzone 0.5,
    /// an input of (0.3, -0.7) becomes (0, -0.7), and exactly ±0.5 is kept.
    /// </summary>
    private void GetDirectionalInput()
    {
        // normal movement
        directionalInput = new Vector2(playerInput.GetAxisRaw("Move Horizontal"), playerInput.GetAxisRaw("Move Vertical"));

        // implement a lil dead zone so that the player has to move a lot in order to move

        if (directionalInput.x > -playerInputDeadzone && directionalInput.x < playerInputDeadzone)
        {
            directionalInput.x = 0;
        }
        if (directionalInput.y > -playerInputDeadzone && directionalInput.y < playerInputDeadzone)
        {
            directionalInput.y = 0;
        }
    }

    /// <summary>
    /// Each action receives the velocity returned by the previous one, so later components can
    /// override earlier ones; the order is that of GetComponents.
    /// </summary>
    private void DoActions()
    {
        foreach (var action in PlayerActions)
        {
            velocity = action.UpdateAction(velocity, faceDir);
        }
    }

    public void HandleAnimations()
    {
        if (playerAnimationController != null)
        {
            playerAnimationController.UpdateAnimations();
        }
    }

    /// <summary>
    /// While SLIDING, facing follows slide velocity, with zero counting as left. Otherwise it
    /// follows the sign of horizontal input, and no input keeps the last facing. A forced face
    /// direction blocks all changes.
    /// </summary>
    private void CheckIfFaceDirChanged()
    {
        if (!useForcedFaceDir)
        {
            if (playerState == PlayerState.SLIDING)
            {
                if (velocity.x > 0)
                {
                    SetFaceDir(1);
                    return;
                }
                else
                {
                    SetFaceDir(-1);
                    return;
                }
            }

            if (directionalInput != Vector2.zero)
            {
                if (directionalInput.x > 0)
                {
                    SetFaceDir(1);
                }
                if (directionalInput.x < -0)
                {
                    SetFaceDir(-1);
                }
            }
        }
    }

    /// <summary>
    /// Builds this frame's velocity. Horizontal speed eases toward sign(input) times the walk, air
    /// or ground speed, so analog stick magnitude is ignored. Gravity, one-shot overrides and the
    /// moving-platform push are applied afterwards.
    /// </summary>
    private void CalculateVelocity()
    {
        // Touching ground or a wall ends any jump burst, except while teleporting.
        CheckToDisableReducedAcceleration();

        float targetVelocityX;

        if (canControlMovement)
        {
            //set movement speed here
            if (playerState == PlayerState.WALK)
            {
                targetVelocityX = System.Math.Sign(directionalInput.x) * playerMovement.walkingSpeed;
            }
            else if (!controller.collisions.below)
            {
                targetVelocityX = System.Math.Sign(directionalInput.x) * playerMovement.jumpMoveSpeed;
            }
            else
            {
                targetVelocityX = System.Math.Sign(directionalInput.x) * playerMovement.moveSpeed;
            }


            // Slide and boost jumps use a 2-second smoothing time, so the horizontal momentum they
            // started with bleeds off slowly.
            if (IsPlayerState(PlayerState.SLIDEJUMP) || IsPlayerState(PlayerState.BOOSTJUMP))
            {
                velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, 2f);
            }
            else if (useJumpBurstAcceleration)
            {
                // Jump burst: the target is air speed with a short 0.25 s smoothing time. The
                // burst ends on whichever comes first: travelling burstDistance, slowing to air
                // speed in the burst direction, a zero direction, or falling faster than 2.
                targetVelocityX = System.Math.Sign(directionalInput.x) * playerMovement.jumpMoveSpeed;
                velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, 0.25f);


                distanceTravelled += Mathf.Abs(velocity.x) * Time.deltaTime;

                // Also counts the next frame's step, ending one frame early: with burstDistance 3,
                // 2.9 travelled, speed 10 and dt 0.016, 2.9 + 0.16 >= 3 stops it.
                if (distanceTravelled + (Mathf.Abs(velocity.x) * Time.deltaTime) >= burstDistance)
                {
                    StopJumpBurstAcceleration();
                }


                // Once speed in the burst direction falls to jumpMoveSpeed or below, the burst is
                // spent; e.g. direction +1, jumpMoveSpeed 8 and vx 7.5 stop it.
                if (reducedAirAccelerationDirection > 0)
                {
                    if (velocity.x <= playerMovement.jumpMoveSpeed)
                    {
                        StopJumpBurstAcceleration();
                    }
                }

                else if (reducedAirAccelerationDirection < 0)
                {
                    if (velocity.x >= -playerMovement.jumpMoveSpeed)
                    {
                        StopJumpBurstAcceleration();
                    }
                }

                else
                {
                    StopJumpBurstAcceleration();
                }

                if (velocity.y < -2)
                {
                    StopJumpBurstAcceleration();
                }
            }
            else if (useReducedAirAcceleration)
            {
                // Same easing as the burst, but it ends only on the speed, direction or falling
                // conditions, with no distance limit.
                targetVelocityX = System.Math.Sign(directionalInput.x) * playerMovement.jumpMoveSpeed;
                velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, 0.25f);

                if (reducedAirAccelerationDirection > 0)
                {
                    if (velocity.x <= playerMovement.jumpMoveSpeed)
                    {
                        StopReducedAirAcceleration();
                    }
                }
                else if (reducedAirAccelerationDirection < 0)
                {
                    if (velocity.x >= -playerMovement.jumpMoveSpeed)
                    {
                        StopReducedAirAcceleration();
                    }
                }
                else
                {
                    StopReducedAirAcceleration();
                }

                if (velocity.y < -2)
                {
                    StopReducedAirAcceleration();
                }
            }

            // normal movement
            else
            {
                // Default easing, with separate grounded and airborne smoothing times.
                velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, controller.collisions.below ? playerMovement.accelerationTimeGrounded : playerMovement.accelerationTimeAirborne);
            }
        }
        else if (chapterEnd)
        {
            // Reached only when control is disabled, so the scripted chapter-end walk can still
            // move.
            targetVelocityX = System.Math.Sign(directionalInput.x) * playerMovement.moveSpeed;
            velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, controller.collisions.below ? playerMovement.accelerationTimeGrounded : playerMovement.accelerationTimeAirborne);
        }

        if (useGravity)
        {
            // Fast fall: holding down past -0.5 with no horizontal input applies 1.5 times
            // gravity, except in JUMPPAD and STOMPJUMP. Once speed passes -maxFallingVelocity it
            // is set to 1.5 times that value, so with a maximum of 20 the fast fall settles at
            // -30.
            if (directionalInput.y < -0.5f && directionalInput.x == 0 && playerState != PlayerState.JUMPPAD && playerState != PlayerState.STOMPJUMP)
            {
                velocity.y += gravity * 1.5f * Time.deltaTime;
                if (velocity.y < -playerMovement.maxFallingVelocity)
                {
                    velocity.y = -playerMovement.maxFallingVelocity * 1.5f;
                }
            }
            else
            {
                velocity.y += gravity * Time.deltaTime;

                // In FALLING or FALLINGSTILL with reduceFallingSpeed set, downward speed is capped
                // at 5; otherwise the normal maximum applies.
                if (reduceFallingSpeed && velocity.y < -5 && (playerState == PlayerState.FALLING || playerState == PlayerState.FALLINGSTILL))
                {
                    velocity.y = -5;
                }
                else
                {
                    if (velocity.y < -playerMovement.maxFallingVelocity)
                    {
                        velocity.y = -playerMovement.maxFallingVelocity;
                    }
                }


            }
        }
        else
        {
            // While gravity is off, vertical speed is zeroed here, before actions run.
            velocity.y = 0;
        }

        // A forced velocity replaces everything computed above for exactly one frame. A zero
        // vector means none, so zero itself cannot be forced. When a forced velocity is applied,
        // velocityToAdd stays pending until the next frame.
        if (forcedVelocity != Vector3.zero)
        {
            velocity = forcedVelocity;
            forcedVelocity = Vector3.zero;
        }
        else
        {
            // AddVelocity stores rather than sums, so only the last call before this point is
            // applied.
            velocity += velocityToAdd;
            velocityToAdd = Vector3.zero;
        }

        // Contact with a moving platform overrides vertical speed with a fixed downward push.
        if (controller.collisions.hitMovingPlatform)
        {
            velocity.y = -HitRoofFallingVelocity;
        }

        // This comparison is true only when velocity.x is NaN; it is reset to 0 so NaN never
        // reaches Move.
        if (velocity.x != velocity.x)
        {
            velocity.x = 0;
        }
    }

    /// <summary>
    /// Values of 1 or less are ignored, so the landing check sees the speed from before touchdown.
    /// The first grounded frame carries only one frame of gravity, e.g. -50 * 0.016 = -0.8.
    /// </summary>
    private void GetFallingVelocity()
    {
        if (playerState == PlayerState.JUMP || playerState == PlayerState.JUMPSTILL
            || playerState == PlayerState.FALLING || playerState == PlayerState.FALLINGSTILL)
        {
            if (Mathf.Abs(velocity.y) > 1)
            {
                fallingVelocity = Mathf.Abs(velocity.y);
            }
        }
    }

    private void CheckToDisableReducedAcceleration()
    {
        if (controller.collisions.below || controller.collisions.left || controller.collisions.right)
        {
            if (!onTeleport)
            {
                StopJumpBurstAcceleration();
            }
        }
    }

    /// <summary>
    /// Derives the state from contacts and velocity, except while movement is stopped, the player
    /// is dead or walking, or an action claims control through ActionIsActive.
    /// </summary>
    public void CheckAndSetGroundState()
    {
        if (!movementStopped && playerState != PlayerState.DIE && !walking)
        {
            if (controller.collisions.below)
            {
                if (!ActionIsActive)
                {
                    if (playerState == PlayerState.JUMP || playerState == PlayerState.JUMPSTILL
                    || playerState == PlayerState.FALLING || playerState == PlayerState.FALLINGSTILL)
                    {

                        if (fallingVelocity >= VelocityToCamShakeWhenHitGround)
                        {
                            ProCamera2DShake.Instance.Shake("VerySmallShake");
                        }

                        if (fallingVelocity >= 2)
                        {
                            playerParticleController.PlayParticle(PlayerParticleController.PlayerParticles.HITGROUND);
                        }

                        // Landing refills the dash and double jump unless the contact is a
                        // teleport; the playerDash null check guards both calls.
                        if (playerDash != null)
                        {
                            if (!controller.collisions.onTeleport)
                            {
                                playerDash.SetDashReady();
                                playerJump.ResetDoubleJump();
                            }
                        }

                    }


                    // IDLE or RUN is set only when not rising, so the takeoff frame of a jump
                    // keeps its state; SLIDING is never replaced here.
                    if (velocity.y <= 0 && playerState != PlayerState.SLIDING)
                    {
                        if (velocity.x == 0 || directionalInput.x == 0)
                        {
                            SetPlayerState(PlayerState.IDLE);
                        }
                        else
                        {
                            SetPlayerState(PlayerState.RUN);
                        }
                    }
                }

            }
            else
            {
                if (!ActionIsActive)
                {
                    // Vertical speeds between -0.5 and 0.5 keep the current airborne state near
                    // the apex. Wall slide and wall handle keep their own states.
                    if (velocity.y < -0.5f && playerState != PlayerState.WALLSLIDE && playerState != PlayerState.ONWALLHANDLE)
                    {
                        // Stepping off a ledge from RUN or IDLE grants the double jump and
                        // restores control.
                        if (playerState == PlayerState.RUN || playerState == PlayerState.IDLE)
                        {
                            playerJump.SetDoubleJumpReady();
                            CanControlMovement(true);
                        }
                        if (Mathf.Abs(velocity.x) < FallingStillVelocity)
                        {
                            SetPlayerState(PlayerState.FALLINGSTILL);
                        }
                        else
                        {
                            SetPlayerState(PlayerState.FALLING);
                        }

                    }
                    else if (velocity.y > 0.5f)
                    {
                        // Rising updates only jump, wall-climb and wall-jump states, so other
                        // rising states set by actions are not overwritten.
                        if (playerState == PlayerState.JUMP || playerState == PlayerState.JUMPSTILL
                        || playerState == PlayerState.WALLCLIMB || playerState == PlayerState.WALLJUMP)
                        {
                            if (Mathf.Abs(velocity.x) < FallingStillVelocity)
                            {
                                SetPlayerState(PlayerState.JUMPSTILL);
                            }
                            else
                            {
                                SetPlayerState(PlayerState.JUMP);
                            }

                        }
                    }
                }

            }
        }


        // While walking, the state is set to IDLE or WALK only during GAME.
        if (walking && GameManager.Instance.gameState == GameManager.GameState.GAME)
        {
            if (velocity.x == 0 || directionalInput.x == 0)
            {
                SetPlayerState(PlayerState.IDLE);
            }
            else
            {
                SetPlayerState(PlayerState.WALK);
            }
        }
    }

    public Vector3 GetPlayerPosition()
    {
        return transform.position;
    }

    public void SetPlayerPosition(Vector3 newPosition)
    {
        transform.position = newPosition;
    }

    /// <summary>
    /// True on side or ceiling contact; ignored during teleports.
    /// </summary>
    public bool PlayerHitsWall()
    {
        return (controller.collisions.left || controller.collisions.right || controller.collisions.above) && !onTeleport;
    }


    public void SetDirectionalInput(Vector2 input)
    {
        directionalInput = input;
    }

    /// <summary>
    /// Freezes the character with gravity off and its velocity stored; ContinueMovement undoes
    /// this.
    /// </summary>
    public void StopMovement()
    {
        movementStopped = true;
        useGravity = false;
        tempVelocityOnStop = velocity;
        velocity = Vector2.zero;
        playerAnimationController.StopAnimation();
    }

    /// <summary>
    /// Restores gravity and animation; velocity becomes either the stored value or zero.
    /// </summary>
    public void ContinueMovement(bool useStoredVelocity)
    {
        movementStopped = false;
        useGravity = true;
        playerAnimationController.ContinueAnimation();

        if (useStoredVelocity)
        {
            velocity = tempVelocityOnStop;
        }
        else
        {
            velocity = Vector3.zero;
        }
    }

    public void ResetVelocityXSmoothing()
    {
        velocityXSmoothing = 0;
    }

    public void SetGravity(bool applyGravity)
    {
        useGravity = applyGravity;
    }

    public void CanControlMovement(bool control)
    {
        canControlMovement = control;
    }

    /// <summary>
    /// Starts a capped horizontal burst in the given direction. Smoothing is cleared so the easing
    /// starts fresh, and the distance count restarts at 0.
    /// </summary>
    public void StartJumpBurstAcceleration(float accelerationDirection, float maxBurstDistance)
    {
        ResetVelocityXSmoothing();
        useJumpBurstAcceleration = true;
        reducedAirAccelerationDirection = accelerationDirection;
        startBurstPosition = transform.position;
        burstDistance = maxBurstDistance;
        distanceTravelled = 0;
    }

    public void StopJumpBurstAcceleration()
    {
        useJumpBurstAcceleration = false;
    }

    /// <summary>
    /// Unlike the burst, keeps the current smoothing state and has no distance limit.
    /// </summary>
    public void StartReducedAirAcceleration(float accelerationDirection)
    {
        useReducedAirAcceleration = true;
        reducedAirAccelerationDirection = accelerationDirection;
    }
    public void StopReducedAirAcceleration()
    {
        useReducedAirAcceleration = false;
    }

    public bool IsInControl()
    {
        return canControlMovement;
    }

    /// <summary>
    /// Adds directly to velocity, unlike AddVelocity, so repeated calls stack, and each takes
    /// effect wherever in the frame it is called.
    /// </summary>
    public void ApplyWindForce(Vector2 windForce)
    {
        velocity += new Vector3(windForce.x, windForce.y);
        isOnWindZone = true;
    }

    /// <summary>
    /// Applied and cleared near the end of the next CalculateVelocity.
    /// </summary>
    public void SetForcedVelocity(Vector2 velocity)
    {
        forcedVelocity = velocity;
    }

    /// <summary>
    /// Overwrites immediately; later steps in the same frame still act on the new value.
    /// </summary>
    public void SetVelocity(Vector2 velocity)
    {
        this.velocity = velocity;
    }

    public Vector2 GetVelocity()
    {
        return velocity;
    }

    /// <summary>
    /// Replaces any pending added velocity instead of summing.
    /// </summary>
    public void AddVelocity(Vector2 velocity)
    {
        velocityToAdd = velocity;
    }

    public void SetPlayerState(PlayerState newPlayerState)
    {
        playerState = newPlayerState;
    }

    public bool IsPlayerState(PlayerState playerState)
    {
        return this.playerState == playerState;
    }

    /// <summary>
    /// Shows the NEWSKILL pose, queues IDLE, and returns to game mode after the duration of
    /// targetAnimation, read right after UpdateAnimations.
    /// </summary>
    public void StartChapter()
    {
        SetPlayerState(PlayerState.NEWSKILL);
        playerAnimationController.UpdateAnimations();
        playerAnimationController.SetAnimationToQueue(PlayerState.IDLE);
        StartCoroutine(ContinueGameAfterWaitTime(playerAnimationController.targetAnimation.Animation.Duration));

        // Demo builds may also show a tutorial after the same wait.
        if (GameManager.Instance.IsDemo())
        {
            StartCoroutine(WaitAndShowDemoTutorial(playerAnimationController.targetAnimation.Animation.Duration));
        }
    }

    public void SetPlayerGhostColor(int colorIndex)
    {
        skeletonGhost.SetColor(colorIndex);
    }

    /// <summary>
    /// Same sequence as StartChapter, but the skill tutorial with the given index opens once game
    /// mode resumes.
    /// </summary>
    public void GetNewSkill(int tutorialIndex)
    {
        SetPlayerState(PlayerState.NEWSKILL);
        playerAnimationController.UpdateAnimations();
        playerAnimationController.SetAnimationToQueue(PlayerState.IDLE);
        StartCoroutine(ContinueGameAfterWaitTime(playerAnimationController.targetAnimation.Animation.Duration, true, tutorialIndex));
    }

    /// <summary>
    /// Game mode is switched back before the state returns to IDLE and the optional tutorial opens.
    /// </summary>
    IEnumerator ContinueGameAfterWaitTime(float seconds, bool showTutorial = false, int tutorialIndex = 0)
    {
        yield return new WaitForSeconds(seconds);
        GameManager.Instance.SwitchToGameMode();
        playerState = PlayerState.IDLE;

        if (showTutorial)
        {
            TutorialHandler.Instance.ShowSkillTutorial(tutorialIndex);
        }
    }

    /// <summary>
    /// Picks a demo tutorial by chapter index and by whether the save's best time for that chapter
    /// is 0. Chapter 0 also requires the DARKWORLD mode and reads the dark chapter data. Nothing is
    /// shown when no case matches.
    /// </summary>
    IEnumerator WaitAndShowDemoTutorial(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (GameManager.Instance.GetCurrentChapterIndex() == 1 && PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[1].bestTime == 0)
        {
            TutorialHandler.Instance.ShowDemoTutorial(0);
        }
        else if (GameManager.Instance.GetCurrentChapterIndex() == 2 && PlayerDataHandler.Instance.GetCurrentSaveFile().chapterDatas[2].bestTime == 0)
        {
            TutorialHandler.Instance.ShowDemoTutorial(1);
        }
        else if (GameManager.Instance.GetCurrentChapterIndex() == 0 && GameManager.Instance.IsGameMode(GameManager.GameMode.DARKWORLD) && PlayerDataHandler.Instance.GetCurrentSaveFile().darkChapterDatas[0].bestTime == 0)
        {
            TutorialHandler.Instance.ShowDemoTutorial(3);
        }
    }

    /// <summary>
    /// Also stores the respawn facing; Reset turns faceLeft into faceDir -1.
    /// </summary>
    public void SetCheckPoint(Checkpoint checkpoint, bool faceLeft)
    {
        lastCheckPoint = checkpoint;
        spawnFacingLeft = faceLeft;
    }

    public Checkpoint GetLastCheckPoint()
    {
        return lastCheckPoint;
    }

    public void StartWalk()
    {
        walking = true;
    }

    public void StopWalk()
    {
        walking = false;
    }

    public void StartChapterEnd()
    {
        chapterEnd = true;
    }

    public void StopChapterEnd()
    {
        chapterEnd = false;
        SetPlayerState(PlayerState.IDLE);
        HandleAnimations();
    }

    public void StartSliding(Vector2 slideVelocity)
    {
        SetPlayerState(PlayerState.SLIDING);
        SetForcedVelocity(slideVelocity);
        slideJumpSpeed = slideVelocity.x;
        CanControlMovement(false);
        sliding = true;
    }

    public void StopSliding()
    {
        sliding = false;
        CanControlMovement(true);
    }



    public void SetDashReady()
    {
        playerDash.SetDashReady();
    }

    public void SetDoubleJumpReady()
    {
        playerJump.SetDoubleJumpReady();
    }

    public void ResetDoubleJump()
    {
        playerJump.ResetDoubleJump();
    }

    public void StopJumpInputBuffer()
    {
        playerJump.StopJumpInputBuffer();
    }

    public bool IsSliding()
    {
        return sliding;
    }

    public bool IsDashing()
    {
        return playerDash.IsDashing();
    }

    public bool IsStomping()
    {
        return playerStomp.IsStomping();
    }

    public void SetPreviousDashPosition(Vector3 newPosition)
    {
        playerDash.SetPreviousPosition(newPosition);
    }

    public void EnableBoostJump()
    {
        canBoostJump = true;
    }
    public void DisableBoostJump()
    {
        canBoostJump = false;
    }

    public bool CanBoostJump()
    {
        return canBoostJump;
    }

    public void EnableDashJump()
    {
        canDashJump = true;
    }
    public void DisableDashJump()
    {
        canDashJump = false;
    }
    public bool CanDashJump()
    {
        return canDashJump;
    }

    public void EnableSuperWallJump()
    {
        canSuperWallJump = true;
    }
    public void DisableSuperWallJump()
    {
        canSuperWallJump = false;
    }

    public bool CanSuperWallJump()
    {
        return canSuperWallJump;
    }


    public void EnableResetJump()
    {
        canBoostJump = true;
    }

    public void DisableResetJump()
    {
        canBoostJump = false;
    }

    public void SetDashZone(bool enable, DashZone dashZone)
    {
        playerDash.EnableDashZone(enable, dashZone);
    }

    public void StopDash()
    {
        playerDash.StopDash();
    }

    public void StopStomp()
    {
        playerStomp.StopStomp();
    }

    public void DisableParry()
    {
        playerJump.SetParry(false, null);
    }

    public void StartBurstDash()
    {
        velocity = Vector2.zero;
        playerDash.EnableBurstDash();
    }

    public Vector2 GetDashDirection()
    {
        return playerDash.GetDashDirection();
    }

    public bool CanResetJump()
    {
        return canBoostJump;
    }

    /// <summary>
    /// Zeroes velocity and gravity. While onTeleport is set, Update skips actions and the contact
    /// zeroing of vertical speed, and wall hits are ignored. StopTeleport does not restore gravity.
    /// </summary>
    public void OnTeleport()
    {
        onTeleport = true;
        SetVelocity(Vector2.zero);
        SetGravity(false);
    }

    public void StopTeleport()
    {
        onTeleport = false;
    }

    public bool IsOnTeleport()
    {
        return onTeleport;
    }

    /// <summary>
    /// Attaches to a wall handle: any dash is ended and refilled, facing is locked, and actions are
    /// blocked for 0.02 seconds.
    /// </summary>
    public void StartWallHandle(Transform handleObject, int wallDir, bool wallHandleOnWall, bool onBooster = false)
    {
        playerDash.StopDash();
        playerDash.SetDashReady();
        playerWallSlide.SetWallHandle(handleObject, wallDir, wallHandleOnWall);
        onWallHandle = true;
        UseForcedFaceDir(true);
        this.onBooster = onBooster;
        DisableActionsForSeconds(0.02f);
    }

    /// <summary>
    /// Detaches only if the wall-slide component accepts this handle; a BoostHandle on it is told
    /// the player jumped off.
    /// </summary>
    public void StopWallHandle(Transform handleObject)
    {
        if (playerWallSlide.CanStopWallHandle(handleObject))
        {
            onWallHandle = false;
            onBooster = false;
            UseForcedFaceDir(false);
            playerWallSlide.ResetWallHandleTransform();

            if (handleObject != null)
            {
                BoostHandle boosterScript = handleObject.GetComponent<BoostHandle>();
                if (boosterScript != null)
                {
                    boosterScript.PlayerJumpedOff();
                }
            }
        }
    }

    public void DisableActionsForSeconds(float duration)
    {
        StartCoroutine(DisableActions(duration));
    }

    /// <summary>
    /// Blocks CanDoAction for the duration, measured in scaled time.
    /// </summary>
    IEnumerator DisableActions(float duration)
    {
        canDoAction = false;
        yield return new WaitForSeconds(duration);
        canDoAction = true;
    }

    public bool CanDoAction()
    {
        return canDoAction;
    }

    public bool CanWallHandle()
    {
        return onWallHandle;
    }

    public bool OnBooster()
    {
        return onBooster;
    }

    public void PlayerOnCrushingWall(bool onCrushingWall)
    {
        this.onCrushingWall = onCrushingWall;
    }

    public bool OnCrushingWall()
    {
        return onCrushingWall;
    }

    public void SetFaceDir(int faceDir)
    {
        this.faceDir = faceDir;
    }

    public int GetFaceDir()
    {
        return faceDir;
    }

    public void UseForcedFaceDir(bool enabled)
    {
        useForcedFaceDir = enabled;
    }

    /// <summary>
    /// Refills the dash and shows the collect pose at once.
    /// </summary>
    public void CollectSock()
    {
        playerDash.SetDashReady();
        SetPlayerState(PlayerState.SOCKCOLLECT);
        playerAnimationController.UpdateAnimations();
    }

    /// <summary>
    /// Dances only when grounded and not dashing.
    /// </summary>
    public void Celebrate()
    {
        if (!IsDashing())
        {
            if (controller.collisions.below)
            {
                StartCoroutine(PlayAnimationAndWait(PlayerState.DANCE));
            }
        }
    }

    /// <summary>
    /// Places the character, gives it an upward speed of 15 and switches to END, where Update moves
    /// it without recalculating velocity.
    /// </summary>
    public void StartEnding(Vector3 startPosition)
    {
        SetPlayerPosition(startPosition);
        SetVelocity(new Vector2(0, 15));
        ending = true;
        GameManager.Instance.SetGameState(GameManager.GameState.END);

    }

    /// <summary>
    /// Freezes movement and control for 0.75 s around the given pose after refilling the dash, then
    /// returns to IDLE with zero velocity.
    /// </summary>
    public IEnumerator PlayAnimationAndWait(PlayerState playerState)
    {
        SetPlayerState(playerState);
        SetDashReady();
        playerAnimationController.UpdateAnimations();
        movementStopped = true;
        velocity = Vector2.zero;
        CanControlMovement(false);
        yield return new WaitForSeconds(.75f);
        SetPlayerState(PlayerState.IDLE);
        ContinueMovement(false);
        CanControlMovement(true);
    }

    /// <summary>
    /// Runs at most once per life: it acts only in GAME, and IsKilled blocks repeats until Reset.
    /// Velocity and control are cleared, dash, stomp and the checkpoint are reset, death feedback
    /// plays, and the fade-and-respawn coroutine starts.
    /// </summary>
    public void KillPlayer()
    {
        if (GameManager.Instance.gameState == GameManager.GameState.GAME && !IsKilled)
        {
            GameManager.Instance.PlayerKilled();
            SetPlayerState(PlayerState.DIE);
            CanControlMovement(false);
            IsKilled = true;
            ActionIsActive = false;
            playerShadow.EnableShadow(false);
            playerDash.Reset();
            playerStomp.Reset();
            velocity = Vector2.zero;
            StopTeleport();
            if (lastCheckPoint != null)
            {
                lastCheckPoint.Reset();
            }
            PlayAudio(deathSound);
            playerParticleController.PlayParticle(PlayerParticleController.PlayerParticles.DIE);
            // Level 0.6 for 0.4 s, scaled by the rumble option inside RumbleController.
            RumbleController(0, 0.6f, 0.4f);
            ProCamera2DShake.Instance.StopShaking();
            ProCamera2DShake.Instance.Shake("LargeExplosion");
            StartCoroutine(PlayDieAnimationAndFadeOut());
        }
    }

    public void SpawnToPosition(Vector3 position)
    {
        StartCoroutine(Spawn(position));
    }

    /// <summary>
    /// Restores the time scale so the wait runs at normal speed, hides the skeleton and fades out,
    /// then respawns at the last checkpoint's current spawn position. A checkpoint must have been
    /// set through SetCheckPoint before this runs.
    /// </summary>
    public IEnumerator PlayDieAnimationAndFadeOut()
    {
        Time.timeScale = 1;
        SetGravity(false);
        velocity.x = 0;
        velocity.y = 0;
        playerAnimationController.skeletonAnimation.gameObject.SetActive(false);
        ProCamera2DTransitionsFX.Instance.TransitionExit();
        yield return new WaitForSeconds(.75f);
        StartCoroutine(Spawn(lastCheckPoint.GetCurrentSpawnPos().position));
    }

    /// <summary>
    /// Respawn sequence: the camera drops its boundaries, forward focus and targets and jumps to
    /// the spawn point as the fade-in starts. After 0.25 s the player is placed and tracked again
    /// and Reset runs. After another 0.5 s, forward focus, the level timer and the GAME state
    /// return.
    /// </summary>
    public IEnumerator Spawn(Vector3 position)
    {
        // WaitForSeconds uses scaled time, so the time scale is set to 1 first to keep both waits
        // from stalling or stretching.
        Time.timeScale = 1;
        GameManager.Instance.SetGameState(GameManager.GameState.TRANSITION);
        ProCamera2D.Instance.GetComponent<ProCamera2DNumericBoundaries>().UseNumericBoundaries = false;
        ProCamera2D.Instance.GetComponent<ProCamera2DForwardFocus>().enabled = false;
        velocity = Vector2.zero;
        ProCamera2D.Instance.RemoveAllCameraTargets();
        ProCamera2D.Instance.MoveCameraInstantlyToPosition(position);
        PlayerStatsHandler.Instance.ResetReservedStats();
        ProCamera2DTransitionsFX.Instance.TransitionEnter();
        yield return new WaitForSeconds(.25f);
        transform.position = position;
        ProCamera2D.Instance.AddCameraTarget(transform);
        ProCamera2D.Instance.GetComponent<ProCamera2DNumericBoundaries>().UseNumericBoundaries = true;
        playerParticleController.PlayParticle(PlayerParticleController.PlayerParticles.SPAWN);
        ParticleController.Instance.PlayAtPosition("PlayerSpawnParticle", transform.position);
        GameManager.Instance.Respawn();
        Reset();
        yield return new WaitForSeconds(.5f);
        ProCamera2D.Instance.GetComponent<ProCamera2DForwardFocus>().enabled = true;
        PlayerStatsHandler.Instance.StartLevelTimer();
        GameManager.Instance.SetGameState(GameManager.GameState.GAME);
        TutorialHandler.Instance.ShowExtraSpawnTutorialWhenKilled();
    }

    public void SetSelectedSkin()
    {
        skeletonChangeSkin.SetSkin(PlayerDataHandler.Instance.GetCurrentSaveFile().currentSkinIndex);
    }

    private void PlayAudio(string soundEvent)
    {
        RuntimeManager.PlayOneShot(soundEvent, transform.position);
    }

    /// <summary>
    /// Returns the flags to their starting values for a new life and resets each IPlayerAction;
    /// faceDir comes from the facing stored with the last checkpoint. StopChapterEnd also sets IDLE
    /// and refreshes animation.
    /// </summary>
    public void Reset()
    {
        Time.timeScale = 1;
        SetSelectedSkin();
        playerAnimationController.SetAnimationSortingLayer("Player");
        playerAnimationController.skeletonAnimation.gameObject.SetActive(true);
        IsKilled = false;
        useForcedFaceDir = false;
        useReducedAirAcceleration = false;
        gameObject.SetActive(true);
        playerShadow.EnableShadow(true);
        ActionIsActive = false;
        canDoAction = true;
        SetPlayerState(PlayerState.IDLE);
        faceDir = spawnFacingLeft ? -1 : 1;
        velocity = Vector2.zero;
        onCrushingWall = false;
        onBooster = false;
        onWallHandle = false;
        SetGravity(true);
        CanControlMovement(true);
        DisableResetJump();
        DisableDashJump();
        SetDashZone(false, null);
        StopTeleport();
        StopWalk();
        StopChapterEnd();
        controller.collisions.onMovingWall = false;
        playerHealth.Respawn();
        foreach (var action in PlayerActions)
        {
            action.Reset();
        }
        playerAnimationController.UpdateAnimations();
    }

    /// <summary>
    /// Stops any current vibration, then drives motor 0 at the given level times the rumble
    /// percentage; e.g. 0.6 at 50% gives 0.3.
    /// </summary>
    public void RumbleController(int motorIndex, float motorLevel, float duration)
    {
        playerInput.StopVibration();
        playerInput.SetVibration(0, motorLevel * GameOptions.Instance.GetRumblePercentage(), duration);
    }
}
