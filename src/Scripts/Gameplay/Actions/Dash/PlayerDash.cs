/*
 * Runs the player's dash as a per-frame state machine. The movement loop calls UpdateAction with
 * the current velocity and facing. A buffered Dash press starts a dash, and Dashing then drives
 * every frame until StopDashing or StopDash ends it. Most dashes begin in LOADING at half time
 * scale, where hold time and button release choose a short or a charged dash; dash zones and wall
 * handles launch at once instead. While moving, CheckDashCollision sweeps the path since the last
 * frame for damagers and pickups, playerHitsWall probes ahead for walls and ledges, and distance
 * tracking trims the last step so the dash ends on its target length. The public entry points
 * (EnableDashZone, EnableBurstDash, StartPipeDash, SetDashReady, Reset, StopDash) change the same
 * state flags, collider size, particles, audio and time scale.
 */
using System.Collections;
using System.Collections.Generic;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;

/// <summary>
/// velocity, player, playerInput, particleController and PlayAudio are used here but not declared
/// here, so they come from PlayerAbility.
/// </summary>
public class PlayerDash : PlayerAbility, IPlayerAction
{
    /// <summary>
    /// Speed in units per second, applied along dashDirection for charged, handle and dash-zone
    /// dashes. At 50 a 6-unit charged dash lasts about 0.12 s.
    /// </summary>
    public float DashSpeed = 50;
    public float DashDistance = 6;
    /// <summary>
    /// Seconds of unscaled hold time. With the default of 1, a short dash unlocks at 0.25 s, a
    /// charged dash at 0.5 s, and the charged dash fires by itself at 1 s.
    /// </summary>
    public float DashLoadTime = 1;
    public float ShortDashSpeed = 30;
    public float ShortDashDistance = 3;
    /// <summary>
    /// Added to the player's distance from the zone centre when a dash-zone dash starts, so the
    /// dash reaches the same distance past the zone wherever it was entered.
    /// </summary>
    public float DashZoneDashDistance = 5;
    public float HandleDashDistance = 6;
    /// <summary>
    /// Box collider height used during a dash, with a y offset of 0. The original height and offset
    /// are restored from colliderStartSize and colliderStartOffset when the dash ends.
    /// </summary>
    public float ColliderHeight = 0.65f;
    public ParticleSystem loadDashArrowParticles;
    public Transform loadDashPositioner;
    /// <summary>
    /// Multiplied by dashDirection to give the exit velocity in StopDashing; an up dash therefore
    /// leaves with (0, 4).
    /// </summary>
    public float SpeedAfterDash = 4;
    /// <summary>
    /// Seconds after StopDashing during which a dash jump or super wall jump stays enabled.
    /// </summary>
    [SerializeField] private float dashJumpWindow = 0.15f;
    /// <summary>
    /// Layers swept by CheckDashCollision and hit by the ray aimed at a destroyable object.
    /// </summary>
    public LayerMask dashCollisionMask = -1;
    /// <summary>
    /// Checked by the ledge-assist probes in playerHitsWall; a damager just past a ledge blocks the
    /// step-over.
    /// </summary>
    public LayerMask damagerMask = -1;
    public float skinWidth = 0.1f;

    /// <summary>
    /// Clearance target for CorrectPlayerPositionOnDashStop. The shift applied is this value minus
    /// the ray hit distance plus 0.015.
    /// </summary>
    [SerializeField] private float positionCorrectionAmountOnDashStop = 0.3f;

    [Header("Audio")]
    [FMODUnity.EventRef] public string dashSound;
    [FMODUnity.EventRef] public string shortDashSound;
    [FMODUnity.EventRef] public string chargeReadySound;
    /// <summary>
    /// Looped during LOADING, and stopped whenever loading ends or the dash is cancelled.
    /// </summary>
    public FMODUnity.StudioEventEmitter chargeSound;
    [FMODUnity.EventRef] public string resetDashSound;

    /// <summary>
    /// READY allows a new dash. COOLDOWN follows a dash that used up its reset, and only
    /// SetDashReady, or a dash zone, lets the player dash again.
    /// </summary>
    public enum DashState { READY = 0, LOADING = 1, DASHING = 2, SHORTDASH = 3, COOLDOWN = 4, PAUSED = 5 };
    public DashState dashState;

    /// <summary>
    /// Stays true for the buffer window after a Dash press, not only on the press frame.
    /// </summary>
    private bool dashButtonDown = false;
    private float dashedDistance = 0;
    private float DashCooldown = 0;
    private float dashTimer = 0;
    /// <summary>
    /// Target length of the current dash, set by whichever Start method launched it.
    /// </summary>
    private float distanceToDash = 0;
    /// <summary>
    /// Whether the dash is available again when this one ends; StopDashing picks READY or COOLDOWN
    /// from it. It is also passed to the skin so the sprite can show the state.
    /// </summary>
    private bool resetDash = true;
    private Vector2 dashDirection;
    /// <summary>
    /// Unscaled time spent choosing up during loading. Once it reaches 0.2 s, the direction stays
    /// up for the rest of the load.
    /// </summary>
    private float dashDirectionInputTimer = 0;

    private bool isDashing = false;
    private bool normalDashReady = false;
    /// <summary>
    /// Set when the button is released before the short dash unlocks, so the short dash fires by
    /// itself as soon as it does.
    /// </summary>
    private bool dashPressReleased = false;
    /// <summary>
    /// Set by EnableBurstDash. It starts a dash with no press, and a fresh press during loading
    /// fires the charged dash at once.
    /// </summary>
    private bool playerOnBurstDash = false;
    private bool playerOnDashZone = false;
    /// <summary>
    /// Replaced by StartPipeDash with the pipe's own exit speed.
    /// </summary>
    private float speedAfterDashPipe = 20;

    private float colliderStartSize = 0;
    private float colliderStartOffset = 0;
    private bool chargedDashReady = false;
    private bool dashFinished = false;
    /// <summary>
    /// Set by SetDashDirection, and read by the Start methods to pick the diagonal animation state.
    /// </summary>
    private bool isDiagonal = false;

    private bool isWallDashing = false;
    private bool isHandleDashing = false;

    [SerializeField] private bool isPipeDashing = false;
    [SerializeField] private bool canPipeJump = false;

    /// <summary>
    /// Side of the wall or handle: +1 or -1. It sets facing for up dashes and direction for handle
    /// dashes.
    /// </summary>
    private int wallDir = 0;

    private DashZone currentDashZone;
    private DashPipe currentDashPipe;
    private BoxCollider2D playerCollider;
    [SerializeField] private CapsuleCollider2D playerHitbox;
    private SkeletonChangeSkin skeletonSkin;
    private SkeletonAnimationColor skeletonColor;
    private PlayerWallslide playerWallslide;
    /// <summary>
    /// Handle of the running buffer coroutine. It is kept so a new press, or a dash start, can stop
    /// the old timer before it clears dashButtonDown.
    /// </summary>
    private IEnumerator dashButtonDownBuffer;
    /// <summary>
    /// Centre of the collider at the last clean sweep; CheckDashCollision casts from here to the
    /// current centre.
    /// </summary>
    private Vector3 previousPosition = new Vector3(0, 0, 0);

    private ParticleSystem.MainModule particlesModule;

    /// <summary>
    /// Caches sibling components and the collider's starting height and y offset, which every dash
    /// end restores.
    /// </summary>
    public override void Start()
    {
        base.Start();
        this.playerCollider = GetComponent<BoxCollider2D>();
        this.skeletonSkin = GetComponentInChildren<SkeletonChangeSkin>();
        this.skeletonColor = GetComponentInChildren<SkeletonAnimationColor>();
        this.playerWallslide = GetComponent<PlayerWallslide>();
        this.colliderStartSize = playerCollider.size.y;
        this.colliderStartOffset = playerCollider.offset.y;
        this.particlesModule = this.loadDashArrowParticles.main;
        this.previousPosition = transform.position;
        // Creates the buffer iterator without starting it. This means the handle is never null
        // before the first press.
        this.dashButtonDownBuffer = DashButtonDownBuffer(0.05f);
    }

    /// <summary>
    /// Called once per frame with the movement velocity. It returns that velocity unchanged unless
    /// a dash is loading, moving or being cancelled.
    /// </summary>
    public Vector2 UpdateAction(Vector2 currentVelocity, int faceDir)
    {
        this.velocity = currentVelocity;

        // Without the DASH skill, or while this ability cannot act, any active dash is stopped
        // instead of updated.
        if (PlayerSkills.Instance.IsSkillAcquired(PlayerSkills.Skill.DASH) && CanDoAction())
        {
            if (isDashing) // Update while dashing
            {
                // The result is ignored here. The call only keeps buffering presses made during a
                // dash, so one pressed near its end can start the next dash within the window.
                CheckButtonPress();
                this.velocity = Dashing(faceDir);
            }
            else if ((CheckButtonPress() || playerOnBurstDash) && player.CanDoAction())
            {
                // A burst dash starts here without any press, as long as the player can act.
                this.StartDash();
            }
        }
        else
        {
            // Stop dashing if actions are disabled
            if (dashState == DashState.DASHING || dashState == DashState.SHORTDASH || dashState == DashState.PAUSED)
            {
                // stopMovement is true, so the dash ends with zero velocity rather than the exit
                // speed.
                StopDashing(true, false);
            }
        }

        return this.velocity;
    }

    /// <summary>
    /// Returns true for 0.15 s after each Dash press. Each new press stops the running timer and
    /// starts another, so the window counts from the latest press.
    /// </summary>
    bool CheckButtonPress()
    {
        if (playerInput.GetButtonDown("Dash"))
        {
            if(this.dashButtonDownBuffer != null) {
                StopCoroutine(this.dashButtonDownBuffer);
            }
            
            this.dashButtonDownBuffer = DashButtonDownBuffer(0.15f);
            StartCoroutine(this.dashButtonDownBuffer);
            SetDashButtonDown(true);
        } 
        return dashButtonDown;
    }

    /// <summary>
    /// WaitForSeconds uses scaled time. During loading, at time scale 0.5, a 0.15 s buffer
    /// therefore lasts 0.3 s of real time.
    /// </summary>
    IEnumerator DashButtonDownBuffer(float bufferTime) {
        SetDashButtonDown(true);
        yield return new WaitForSeconds(bufferTime);
        SetDashButtonDown(false);
    }

    void SetDashButtonDown(bool buttonDown) {
        this.dashButtonDown = buttonDown;
    }

    /// <summary>
    /// Returns every flag and effect to the idle state. StopAllCoroutines also ends the press
    /// buffer, the dash-jump window and any control lock running on this component.
    /// </summary>
    public void Reset()
    {
        dashState = DashState.READY;
        resetDash = true;
        dashTimer = 0;
        dashedDistance = 0;
        dashFinished = false;

        isDashing = false;
        isWallDashing = false;
        isHandleDashing = false;
        isPipeDashing = false;
        canPipeJump = false;
        playerOnBurstDash = false;
        playerOnDashZone = false;
        currentDashZone = null;

        normalDashReady = false;
        chargedDashReady = false;
        dashPressReleased = false;
        SetDashButtonDown(false);

        player.ActionIsActive = false;
        skeletonSkin.SetDash(true);
        skeletonColor.StopBlink(Color.white);
        SetPlayerColliderSize(colliderStartSize, colliderStartOffset);
        particleController.StopParticle(PlayerParticleController.PlayerParticles.LOADDASH);
        particleController.StopParticle(PlayerParticleController.PlayerParticles.DASH);
        particleController.StopParticle(PlayerParticleController.PlayerParticles.POWERDASH);
        chargeSound.Stop();
        dashDirection = Vector2.zero;
        StopAllCoroutines();
    }

    /// <summary>
    /// Refreshes the dash after landing or touching a refill. It returns true, with blink, particle
    /// and sound, only when the dash had been used up. In both cases a COOLDOWN state becomes
    /// READY.
    /// </summary>
    public bool SetDashReady()
    {
        skeletonSkin.SetDash(true);
        if (!resetDash)
        {
            resetDash = true;

            skeletonColor.Blink(0.05f, Color.yellow);
            particleController.PlayParticle(PlayerParticleController.PlayerParticles.DASHRESET);
            AudioUtils.Play(this.resetDashSound, this.gameObject);

            if (dashState == DashState.COOLDOWN)
            {
                dashState = DashState.READY;
            }

            return true;
        }
        else
        {
            if (dashState == DashState.COOLDOWN)
            {
                dashState = DashState.READY;
            }

            return false;
        }
    }

    /// <summary>
    /// A dash zone wins over a normal dash and works from COOLDOWN too, so a zone can launch even a
    /// used-up dash.
    /// </summary>
    void StartDash()
    {
        if (playerOnDashZone)
        {
            if (dashState == DashState.READY || dashState == DashState.COOLDOWN)
            {
                StartDashZoneDash();
                return;
            }
        }

        if (dashState == DashState.READY || playerOnBurstDash)
        {
            // Nothing starts while the player is on a booster.
            if (!player.OnBooster())
            {
                if (!playerOnBurstDash)
                {
                    // A dash from a wall handle leaves resetDash true, so it does not use up the
                    // dash. Any other non-burst dash uses it up and shows the aiming arrow.
                    if (player.IsPlayerState(Player.PlayerState.ONWALLHANDLE))
                    {
                        resetDash = true;
                    }
                    else
                    {
                        resetDash = false;
                        StartLoadArrowParticle();
                    }
                }

                // Clears all per-dash progress, so a dash that was cancelled mid-way cannot leak
                // distance or ready flags into this one.
                dashState = DashState.LOADING;
                isDashing = true;
                chargedDashReady = false;
                normalDashReady = false;
                dashPressReleased = false;
                dashFinished = false;
                dashedDistance = 0;

                isWallDashing = false;
                isHandleDashing = false;
                isPipeDashing = false;
                canPipeJump = false;

                dashDirection = Vector2.zero;
                dashDirectionInputTimer = 0;

                // Starting on the ground restores the double jump and keeps the dash available, so
                // a ground dash ends in READY.
                if (player.controller.collisions.below)
                {
                    player.SetDoubleJumpReady();
                    resetDash = true;
                }

                // The collider is shrunk before previousPosition is sampled, so the first sweep
                // starts from the dashing collider's centre.
                SetPlayerColliderSize(ColliderHeight, 0);
                previousPosition = transform.position + (Vector3)playerCollider.offset;

                player.ActionIsActive = true;
                // Gravity and player steering stay off through loading and dashing; StopDashing
                // and StopDash turn gravity back on.
                player.SetGravity(false);
                player.CanControlMovement(false);
                velocity = Vector2.zero;

                particleController.PlayParticle(PlayerParticleController.PlayerParticles.LOADDASH);
                player.RumbleController(0, 0.3f, 0.1f);
                ScreenEffectController.Instance.PlayShockwaves(transform.position, 2);

                // Records the wall side, so an up dash from a wall slide can face along the wall.
                if (player.IsPlayerState(Player.PlayerState.WALLSLIDE))
                {
                    isWallDashing = true;
                    wallDir = player.controller.collisions.wallDir;
                }

                // Handle dashes skip loading. The direction is read while isHandleDashing is set
                // and the handle is still held, because SetDashDirection reads the handle
                // transform. The early return also keeps the charge sound from starting.
                if (player.IsPlayerState(Player.PlayerState.ONWALLHANDLE))
                {
                    isHandleDashing = true;
                    wallDir = player.controller.collisions.faceDir;

                    dashDirection = SetDashDirection(player.controller.collisions.faceDir);
                    var handle = playerWallslide.GetWallHandleTransform().GetComponent<Handle>();
                    if (handle != null)
                    {
                        handle.ExitTrigger();
                    }
                    player.StopWallHandle(playerWallslide.GetWallHandleTransform());

                    StartHandleDash();
                    return;
                }

                chargeSound.Play();
            }
        }
    }

    /// <summary>
    /// Advances one frame of a dash. While movement is stopped it returns zero and does not advance
    /// the timer. Otherwise it runs the loading logic, or the collision checks and the
    /// distance-limited movement.
    /// </summary>
    Vector2 Dashing(int faceDirection)
    {
        player.ActionIsActive = true;

        if (!player.movementStopped)
        {
            // Unscaled time, so the half-speed slow motion of loading does not stretch the load
            // thresholds.
            dashTimer += Time.unscaledDeltaTime;
        }
        else
        {
            return Vector2.zero;
        }

        if (dashState == DashState.LOADING)
        {
            // Slow motion while aiming. Each Start*Dash method and StopDash put the time scale
            // back to 1.
            Time.timeScale = 0.5f;
            player.SetPlayerState(Player.PlayerState.DASHLOAD);
            // The direction is re-read every loading frame, so the player can aim until the dash
            // fires.
            dashDirection = SetDashDirection(faceDirection);
            ShowDashDirectionIndicator();
            velocity = Vector2.zero;

            // Charged is tested first. If one frame jumps past both thresholds, only
            // chargedDashReady is set, and release still picks the charged dash.
            if (dashTimer >= DashLoadTime * 0.5f && !chargedDashReady)
            {
                chargedDashReady = true;

                player.RumbleController(0, 0.5f, 0.1f);
                this.PlayAudio(chargeReadySound);
                particleController.PlayParticle(PlayerParticleController.PlayerParticles.DASHCHARGED);
            }
            else if (dashTimer >= DashLoadTime * 0.25f && !normalDashReady)
            {
                normalDashReady = true;
            }
            
            // A full load fires the charged dash by itself. During a burst dash, a fresh press
            // fires it whatever the hold time.
            if (dashTimer >= DashLoadTime
                    || (playerOnBurstDash && playerInput.GetButtonDown("Dash")))
            {
                // The buffer is cleared so the press that began this dash cannot start another one
                // as soon as it ends.
                if (this.dashButtonDownBuffer != null) {
                    StopCoroutine(this.dashButtonDownBuffer);
                }
                
                SetDashButtonDown(false);
                StartChargedDash();
            }
            else if (playerInput.GetButtonUp("Dash") && !playerOnBurstDash)
            {
                // On release, charged takes priority over short. Releasing before 0.25 s only
                // marks the release, and the next branch fires the short dash when it unlocks. A
                // tap released at 0.1 s therefore dashes at 0.25 s.
                if (chargedDashReady)
                {
                    if (this.dashButtonDownBuffer != null) {
                        StopCoroutine(this.dashButtonDownBuffer);
                    }
                    
                    SetDashButtonDown(false);
                    StartChargedDash();
                }
                else if (normalDashReady)
                {
                    if (this.dashButtonDownBuffer != null) {
                        StopCoroutine(this.dashButtonDownBuffer);
                    }
                    
                    SetDashButtonDown(false);
                    StartNormalDash();
                }
                else
                {
                    dashPressReleased = true;
                }
            }
            else if (dashPressReleased && normalDashReady && !playerOnBurstDash)
            {
                if (this.dashButtonDownBuffer != null) {
                    StopCoroutine(this.dashButtonDownBuffer);
                }
                
                SetDashButtonDown(false);
                StartNormalDash();
            }
        }
        // Check Dash Collision
        else if (!CheckDashCollision())
        {
            // CheckDashCollision returns true only when a damager killed the player, and then only
            // the roof check below runs. A wall hit ends the dash with zero velocity. Pipe dashes
            // skip the wall test.
            if (!isPipeDashing && playerHitsWall())
            {
                skeletonSkin.SetDash(resetDash);
                StopDashing(true, false);
            }
            else if (dashFinished)
            {
                // dashFinished was set by the previous frame's trimmed step, so the dash stops on
                // the frame after it reaches its target. isPipeDashing is cleared only after the
                // coroutine starts, so the coroutine still sees it and grants the pipe jump.
                skeletonSkin.SetDash(resetDash);
                StopDashing(false, false);
                if(isPipeDashing) {
                    StartCoroutine(EnableDashJumpForSeconds(0.2f));
                    this.currentDashPipe.SetPlayerOnDashPipe(false);
                    this.isPipeDashing = false;
                }
            }
            else if (dashState == DashState.DASHING)
            {
                // Touching a destroyable object freezes the dash for this frame; playerHitsWall
                // handles breaking it.
                if (player.controller.collisions.destroyableObject == null)
                {
                    // The last step is trimmed to land exactly on the target. Example: target 6,
                    // 5.5 covered, speed 50, frame 0.02 s. A full step would reach 6.5, so the
                    // velocity becomes 0.5 / 0.02 = 25 along the direction, the distance ends at
                    // 6, and dashFinished is set.
                    velocity = DashSpeed * dashDirection;

                    // Distance correct
                    float distanceToFix = distanceToDash - dashedDistance;
                    dashedDistance += velocity.magnitude * Time.deltaTime;
                    if (velocity.x > 0)
                    {
                        player.SetFaceDir((int)Mathf.Sign(1));
                    }
                    else if (velocity.x < 0)
                    {
                        player.SetFaceDir((int)Mathf.Sign(-1));
                    }

                    if (dashedDistance >= distanceToDash)
                    {
                        dashedDistance -= velocity.magnitude * Time.deltaTime;
                        velocity = (distanceToFix / Time.deltaTime) * dashDirection;
                        dashedDistance += velocity.magnitude * Time.deltaTime;

                        dashFinished = true;
                    }
                }
                else
                {
                    // Zero velocity, while playerHitsWall resolves the destroyable contact.
                    velocity = Vector2.zero;
                }


            }
            else if (dashState == DashState.SHORTDASH)
            {
                // Same distance trimming as the charged dash, at ShortDashSpeed, but with no
                // destroyable-object pause.
                velocity = ShortDashSpeed * dashDirection;

                // Distance correct
                float distanceToFix = distanceToDash - dashedDistance;
                dashedDistance += velocity.magnitude * Time.deltaTime;
                if (velocity.x > 0)
                {
                    player.SetFaceDir((int)Mathf.Sign(1));
                }
                else if (velocity.x < 0)
                {
                    player.SetFaceDir((int)Mathf.Sign(-1));
                }

                if (dashedDistance >= distanceToDash)
                {
                    dashedDistance -= velocity.magnitude * Time.deltaTime;
                    velocity = (distanceToFix / Time.deltaTime) * dashDirection;
                    dashedDistance += velocity.magnitude * Time.deltaTime;

                    dashFinished = true;
                }
            }
        }

        // Set velocity to 0 if hitting the roof
        if (player.controller.collisions.above)
        {
            // Hitting a ceiling cancels only the vertical part, so a diagonal dash slides along
            // the roof.
            velocity.y = 0;
        }

        return velocity;
    }

    IEnumerator DisableDashForSeconds(float duration)
    {
        yield return new WaitForSeconds(duration);
    }

    /// <summary>
    /// Ends loading and launches a ShortDashDistance dash. The animation state is diagonal, up when
    /// there is no horizontal part, or side otherwise.
    /// </summary>
    void StartNormalDash()
    {
        this.StopLoadArrowParticle();
        particleController.StopParticle(PlayerParticleController.PlayerParticles.LOADDASH);
        DashShake();
        PlayDashParticle(false);
        ScreenEffectController.Instance.PlayShockwaves(transform.position, 0);
        chargeSound.Stop();
        this.PlayAudio(shortDashSound);

        Time.timeScale = 1;
        dashTimer = 0;
        distanceToDash = ShortDashDistance;

        dashState = DashState.SHORTDASH;

        player.RumbleController(0, 0.4f, 0.15f);
        player.EnableDashJump();

        // An up dash from a wall slide faces along the recorded wall side, not along the dash.
        if (isWallDashing && dashDirection == Vector2.up)
        {
            player.SetFaceDir(wallDir);
        }

        if (isDiagonal)
        {
            player.SetPlayerState(Player.PlayerState.SHORTDASHDIAGONAL);
        }
        else
        {
            player.SetPlayerState(dashDirection.x == 0 ? Player.PlayerState.SHORTDASHUP : Player.PlayerState.SHORTDASH);
        }
    }

    /// <summary>
    /// Ends loading and launches a DashDistance dash at DashSpeed. A burst dash overrides the
    /// animation state with LIGHTDASH and clears its flag, so it does not restart when this dash
    /// ends.
    /// </summary>
    void StartChargedDash()
    {
        this.StopLoadArrowParticle();
        particleController.StopParticle(PlayerParticleController.PlayerParticles.LOADDASH);
        DashShake();
        PlayDashParticle(true);
        ScreenEffectController.Instance.PlayShockwaves(transform.position, 1);
        chargeSound.Stop();
        this.PlayAudio(dashSound);

        Time.timeScale = 1;
        dashTimer = 0;
        distanceToDash = DashDistance;

        dashState = DashState.DASHING;

        player.RumbleController(0, 0.6f, 0.2f);
        player.EnableDashJump();

        if (isWallDashing && dashDirection == Vector2.up)
        {
            player.SetFaceDir(wallDir);
        }

        if (isDiagonal)
        {
            player.SetPlayerState(Player.PlayerState.DASHDIAGONAL);
        }
        else
        {
            player.SetPlayerState(dashDirection.x == 0 ? Player.PlayerState.DASHUP : Player.PlayerState.DASH);
        }

        if (playerOnBurstDash)
        {
            player.SetPlayerState(Player.PlayerState.LIGHTDASH);
        }

        playerOnBurstDash = false;
    }

    /// <summary>
    /// Launches straight from a wall handle without loading, covering HandleDashDistance at
    /// DashSpeed because the state is DASHING. The charge sound is not stopped, because StartDash
    /// returns before playing it for handle dashes.
    /// </summary>
    void StartHandleDash()
    {
        if(this.dashButtonDownBuffer != null) {
            StopCoroutine(this.dashButtonDownBuffer);
        }
        
        SetDashButtonDown(false);

        StopWallHandle();
        playerWallslide.ResetAttributes();
        this.StopLoadArrowParticle();
        particleController.StopParticle(PlayerParticleController.PlayerParticles.LOADDASH);
        DashShake();
        PlayDashParticle(false);
        ScreenEffectController.Instance.PlayShockwaves(transform.position, 0);
        this.PlayAudio(dashSound);

        Time.timeScale = 1;
        dashTimer = 0;
        distanceToDash = HandleDashDistance;

        dashState = DashState.DASHING;

        player.RumbleController(0, 0.4f, 0.15f);
        player.EnableDashJump();

        // Facing follows the horizontal part of the direction; a pure up dash keeps the current
        // facing.
        if (dashDirection.x != 0)
        {
            player.SetFaceDir(dashDirection.x > 0 ? 1 : -1);
        }

        player.SetPlayerState(Player.PlayerState.LIGHTDASH);
    }

    void StartLoadArrowParticle() {
        this.loadDashArrowParticles.Play();
    }

    /// <summary>
    /// Clear removes arrows already emitted, so none linger after the dash fires.
    /// </summary>
    void StopLoadArrowParticle() {
        this.loadDashArrowParticles.Stop();
        this.loadDashArrowParticles.Clear();
    }

    /// <summary>
    /// Turns raw stick input into a dash vector, with separate rules for handle dashes, normal
    /// loading and burst loading. The final line is reached only from normal loading when
    /// horizontal input is not treated as up: input (-1, 0.3) gives (-1, 0).
    /// </summary>
    Vector2 SetDashDirection(int faceDirection)
    {
        Vector2 inputResult = new Vector2(playerInput.GetAxisRaw("Move Horizontal"), playerInput.GetAxisRaw("Move Vertical"));
        isDiagonal = false;

        // Prioritizes up when on handles
        if (isHandleDashing && playerWallslide.GetWallHandleTransform() != null)
        {
            // Vector2.SignedAngle from the input to up is positive for input to the right and
            // negative for input to the left. For example, (1, 0) gives 90, (-1, 0) gives -90 and
            // (1, 1) gives 45.
            float angleToWall = Vector2.SignedAngle(inputResult, Vector2.up);
            Handle wallTriggerHandle = playerWallslide.GetWallHandleTransform().GetComponent<Handle>();

            wallDir = playerWallslide.GetWallHandleDir();
            if (wallTriggerHandle != null)
            {
                // For an on-wall handle, no input dashes away from the wall. Pushing toward the
                // wall steeply also dashes away, a moderate push goes up, and only the sector
                // leaning away gives the (1, 0.9) diagonal. The diagonal here does not set
                // isDiagonal.
                if (wallTriggerHandle.OnWall())
                {
                    if (inputResult == Vector2.zero)
                    {
                        return new Vector2(-wallDir, 0);
                    }

                    if (wallDir == 1)
                    {
                        if (angleToWall < -60)
                        {
                            return Vector2.left;
                        }
                        else if (angleToWall >= -60 && angleToWall < -30)
                        {
                            return new Vector2(-1f, 0.9f).normalized;
                        }
                        else if (angleToWall >= -30 && angleToWall <= 30)
                        {
                            return Vector2.up;
                        }
                        else if (angleToWall <= 60 && angleToWall > 30)
                        {
                            return Vector2.up;
                        }
                        else
                        {
                            return Vector2.left;
                        }
                    }
                    else
                    {
                        if (angleToWall > 60)
                        {
                            return Vector2.right;
                        }
                        else if (angleToWall <= 60 && angleToWall > 30)
                        {
                            return new Vector2(1f, 0.9f).normalized;
                        }
                        else if (angleToWall >= -30 && angleToWall <= 30)
                        {
                            return Vector2.up;
                        }
                        else if (angleToWall >= -60 && angleToWall < -30)
                        {
                            return Vector2.up;
                        }
                        else
                        {
                            return Vector2.right;
                        }
                    }
                }
                else
                {
                    // For a handle that is not on a wall, no input dashes toward wallDir. Other
                    // input falls through to the generic five-sector mapping below.
                    if (inputResult == Vector2.zero)
                    {
                        return new Vector2(wallDir, 0);
                    }
                }
            }

            if (inputResult == Vector2.zero)
            {
                return new Vector2(faceDirection, 0);
            }
            else if (angleToWall < -60)
            {
                return Vector2.left;
            }
            else if (angleToWall >= -60 && angleToWall < -30)
            {
                isDiagonal = true;
                return new Vector2(-1f, 0.9f).normalized;
            }
            else if (angleToWall > 60)
            {
                return Vector2.right;
            }
            else if (angleToWall <= 60 && angleToWall > 30)
            {
                isDiagonal = true;
                return new Vector2(1f, 0.9f).normalized;
            }
            else if (angleToWall >= -30 && angleToWall <= 30)
            {
                return Vector2.up;
            }
        }
        else if (!playerOnBurstDash)
        {
            // Prioritizes up when after the dash is charged
            if (dashDirectionInputTimer < 0.2f)
            {
                // Normal loading: no horizontal input and little up give a horizontal dash along
                // faceDirection. Up wins at y of 0.85 or more, or when x is within ±0.1 and y is
                // above 0.2. Only choosing up advances the timer that locks the direction to up
                // after 0.2 s.
                if (inputResult.x == 0 && inputResult.y < 0.85f)
                {
                    return new Vector2(faceDirection, 0);
                }
                else if (inputResult.y >= 0.85f || ((inputResult.x < 0.1f && inputResult.x > -0.1f) && inputResult.y > 0.2))
                {
                    // With the game option off, a full horizontal tilt overrides up and dashes
                    // along the facing direction. With the option off, input (1, 1) therefore
                    // gives (faceDirection, 0).
                    if (!GameOptions.Instance.GetDashDirection() && Mathf.Abs(inputResult.x) == 1) {
                        return new Vector2(faceDirection, 0);
                    }
                    
                    this.dashDirectionInputTimer += Time.unscaledDeltaTime;
                    return Vector2.up;
                }
                else if (inputResult.x == 0)
                {
                    return new Vector2(faceDirection, 0);
                }
            }
            else
            {
                return Vector2.up;
            }
        }
        else
        {
            // Burst loading locks the aim and facing after 75% of DashLoadTime, which is 0.75 s at
            // the default.
            if (dashTimer >= DashLoadTime * 0.75f)
            {
                player.UseForcedFaceDir(true);
                return dashDirection;
            }

            // Not Pressing Any Key
            if (inputResult.x == 0 && inputResult.y < 0.75f)
            {
                // With no input, the previous aim is kept, or the facing direction is used if
                // nothing has been aimed yet.
                if (dashDirection == Vector2.zero)
                {
                    return new Vector2(faceDirection, 0);
                }
                else
                {
                    return dashDirection;
                }
            }

            // Pressing Key
            float angleToUp = Vector2.SignedAngle(inputResult, Vector2.up);

            // Eight-way aiming, split at 30, 60 and 120 degrees from up. The downward diagonals
            // exist only in this burst branch.
            if (angleToUp < -60 && angleToUp > -120)
            {
                return Vector2.left;
            }
            else if (angleToUp >= -60 && angleToUp < -30)
            {
                isDiagonal = true;
                return new Vector2(-1f, 1f).normalized;
            }
            else if (angleToUp <= -120)
            {
                isDiagonal = true;
                return new Vector2(-1f, -1f).normalized;
            }
            else if (angleToUp > 60 && angleToUp < 120)
            {
                return Vector2.right;
            }
            else if (angleToUp <= 60 && angleToUp > 30)
            {
                isDiagonal = true;
                return new Vector2(1f, 1f).normalized;
            }
            else if (angleToUp >= 120)
            {
                isDiagonal = true;
                return new Vector2(1f, -1f).normalized;
            }
            else if (angleToUp >= -30 && angleToUp <= 30)
            {
                return Vector2.up;
            }
        }

        return new Vector2(Mathf.Sign(inputResult.x), 0);
    }

    /// <summary>
    /// Rotates the aiming arrow to match the direction. Any direction not tested here leaves the
    /// arrow at its last rotation. It also pulls the camera three units toward the aim.
    /// </summary>
    void ShowDashDirectionIndicator()
    {
        if (dashDirection == Vector2.right)
        {
            loadDashPositioner.transform.eulerAngles = new Vector3(0, 0, -90);
        }
        else if (dashDirection == Vector2.left)
        {
            loadDashPositioner.transform.eulerAngles = new Vector3(0, 0, 90);
        }
        else if (dashDirection == Vector2.up)
        {
            loadDashPositioner.transform.eulerAngles = new Vector3(0, 0, 0);
        }
        else
        {
            if (dashDirection == (new Vector2(-1f, 1f)).normalized)
            {
                loadDashPositioner.transform.eulerAngles = new Vector3(0, 0, 45);
            }
            else if (dashDirection == (new Vector2(1f, 1f)).normalized)
            {
                loadDashPositioner.transform.eulerAngles = new Vector3(0, 0, -45);
            }
        }

        ProCamera2D.Instance.ApplyInfluence(dashDirection * 3);
    }

    void StopWallHandle()
    {
        player.StopWallHandle(playerWallslide.GetWallHandleTransform());
    }

    /// <summary>
    /// Launches a dash from the current zone without loading, and without changing resetDash. The
    /// zone flag is cleared, so the zone must be re-entered through EnableDashZone before it can
    /// fire again.
    /// </summary>
    void StartDashZoneDash()
    {
        player.SetPlayerState(Player.PlayerState.LIGHTDASH);
        SetDashButtonDown(false);

        isDashing = true;
        chargedDashReady = false;
        normalDashReady = false;
        dashPressReleased = false;
        dashFinished = false;
        dashedDistance = 0;

        isWallDashing = false;
        isPipeDashing = false;

        SetPlayerColliderSize(ColliderHeight, 0);
        previousPosition = transform.position + (Vector3)playerCollider.offset;

        player.ActionIsActive = true;
        player.SetGravity(false);
        player.CanControlMovement(false);
        player.UseForcedFaceDir(true);

        // The zone supplies the direction, and its Action runs before the flag is dropped.
        dashDirection = currentDashZone.GetDashDirection();

        currentDashZone.Action();
        playerOnDashZone = false;

        if (player.controller.collisions.below)
        {
            player.SetDoubleJumpReady();
        }

        DashShake();
        PlayDashParticle(true);
        ScreenEffectController.Instance.PlayShockwaves(transform.position, 1);
        this.PlayAudio(dashSound);

        Time.timeScale = 1;
        dashTimer = 0;
        // Example: if the player is 0.8 units from the zone centre, the dash covers 5 + 0.8 = 5.8
        // units.
        float distanceFromCenter = Vector2.Distance(transform.position, currentDashZone.transform.position);
        distanceToDash = DashZoneDashDistance + distanceFromCenter;

        velocity = DashSpeed * dashDirection;
        // This first frame's travel is counted here, because this velocity is what UpdateAction
        // returns this frame.
        dashedDistance += velocity.magnitude * Time.deltaTime;

        dashState = DashState.DASHING;

        player.RumbleController(0, 0.6f, 0.2f);
        player.EnableDashJump();

        if (dashDirection.x > 0)
        {
            player.SetFaceDir(1);
        }
        else if (dashDirection.x < 0)
        {
            player.SetFaceDir(-1);
        }
    }

    /// <summary>
    /// Ends a moving dash and hands control back, doing nothing if the player is already killed.
    /// Exit velocity is SpeedAfterDash along the dash, or the pipe exit speed with y forced to 5.
    /// stopMovement then zeroes it, and a moving-platform hit replaces it with a downward fall.
    /// </summary>
    void StopDashing(bool stopMovement, bool hitMovingPlatform)
    {
        if (!player.IsKilled)
        {
            // Old timers are stopped first, so the new dash-jump window below cannot be cut short
            // by an earlier one.
            StopAllCoroutines();

            player.CanControlMovement(true);
            velocity = SpeedAfterDash * dashDirection;

            if (isPipeDashing)
            {
                velocity = this.speedAfterDashPipe * dashDirection;
                velocity.y = 5;
                
                // A pipe exit locks steering for 0.1 s, so the set exit velocity carries the
                // player clear first.
                StartCoroutine(StopPlayerControlForSeconds(0.1f));
            }
            
            // READY only if the dash was not used up. Otherwise COOLDOWN holds until SetDashReady.
            dashState = resetDash ? DashState.READY : DashState.COOLDOWN;
            dashTimer = 0;
            isDashing = false;
            isWallDashing = false;
            isHandleDashing = false;

            player.ActionIsActive = false;
            player.SetGravity(true);
            player.UseForcedFaceDir(false);
            player.SetDirectionalInput(dashDirection);

            // The correction probes measure from the still-shrunk dash collider, so they run
            // before the collider is restored.
            CorrectPlayerPositionOnDashStop();
            SetPlayerColliderSize(colliderStartSize, colliderStartOffset);
            player.SetPlayerState(Player.PlayerState.JUMP);
            player.CheckAndSetGroundState();
            chargeSound.Stop();
            StartCoroutine(EnableDashJumpForSeconds(dashJumpWindow));
            StopDashParticles();

            if (stopMovement)
            {
                velocity = Vector2.zero;
            }

            if (player.controller.collisions.hitMovingPlatform || hitMovingPlatform)
            {
                velocity = new Vector2(0, -player.HitRoofFallingVelocity);
            }
        }
    }

    /// <summary>
    /// An exactly vertical dash (y of 1) enables the super wall jump, and anything else enables the
    /// dash jump (plus the pipe jump after a pipe). Both jumps are disabled once the wait ends, in
    /// scaled time.
    /// </summary>
    IEnumerator EnableDashJumpForSeconds(float seconds)
    {
        if (dashDirection.y == 1)
        {
            player.EnableSuperWallJump();
        }
        else
        {
            player.EnableDashJump();
            
            if(this.isPipeDashing) {
                this.canPipeJump = true;
            }
        }

        yield return new WaitForSeconds(seconds);
        player.DisableDashJump();
        player.DisableSuperWallJump();

        this.canPipeJump = false;
    }

    /// <summary>
    /// Blocks player steering for the given scaled time, then gives it back.
    /// </summary>
    IEnumerator StopPlayerControlForSeconds(float seconds)
    {
        player.CanControlMovement(false);

        yield return new WaitForSeconds(seconds);

        player.CanControlMovement(true);
    }

    private void DashShake()
    {
        ProCamera2DShake.Instance.StopShaking();
        ProCamera2DShake.Instance.Shake("DashShake");
    }

    /// <summary>
    /// Changes only the height and y offset, keeping the width and x offset, and then has the
    /// controller recalculate from the new collider.
    /// </summary>
    void SetPlayerColliderSize(float size, float offset)
    {
        this.playerCollider.size = new Vector2(playerCollider.size.x, size);
        this.playerCollider.offset = new Vector2(playerCollider.offset.x, offset);
        player.controller.CalculateNewCollider2D();
    }

    /// <summary>
    /// After a dash, nudges the player off nearby floor or ceiling. Rays go 0.35 down from both
    /// bottom corners, and the larger hit distance d moves the player up by amount - d + 0.015.
    /// With amount 0.3 and d = 0.1, that is 0.215. The ceiling is probed, with 0.2 rays, only when
    /// no floor was found.
    /// </summary>
    void CorrectPlayerPositionOnDashStop()
    {
        // Expand(-0.03) shrinks the bounds by 0.015 on each side, so the ray origins sit 0.015
        // inside the collider's edges.
        Bounds colliderBounds = playerCollider.bounds;
        colliderBounds.Expand(-0.03f);

        Vector3 correctX = Vector3.down;
        float previousCorrectionDistanceX = 0f;
        RaycastHit2D hit;

        Vector2 rayOrigin = new Vector2(colliderBounds.min.x, colliderBounds.min.y);
        hit = Physics2D.Raycast(rayOrigin, Vector2.down, 0.35f, player.controller.collisionMask);

        if (hit.collider != null)
        {
            previousCorrectionDistanceX = hit.distance;
            Debug.DrawRay(rayOrigin, Vector2.down * 0.2f, Color.yellow, 1f);
            correctX = Vector3.up;
        }
        else
        {
            Debug.DrawRay(rayOrigin, Vector2.down * 0.2f, Color.blue, 1f);
        }

        rayOrigin = new Vector2(colliderBounds.max.x, colliderBounds.min.y);
        hit = Physics2D.Raycast(rayOrigin, Vector2.down, 0.35f, player.controller.collisionMask);
        if (hit.collider != null)
        {
            if (previousCorrectionDistanceX < hit.distance)
            {
                previousCorrectionDistanceX = hit.distance;
                correctX = Vector3.up;
            }

            Debug.DrawRay(rayOrigin, Vector2.down * 0.35f, Color.yellow, 1f);
        }
        else
        {
            Debug.DrawRay(rayOrigin, Vector2.down * 0.35f, Color.blue, 1f);
        }

        // A hit at distance 0 leaves the value at 0, so it counts as no floor.
        if (previousCorrectionDistanceX > 0)
        {
            player.SetPlayerPosition(player.transform.position += correctX * (positionCorrectionAmountOnDashStop - (previousCorrectionDistanceX) + 0.015f));
        }

        if (previousCorrectionDistanceX == 0)
        {
            Vector3 correctY = Vector3.down;
            float previousCorrectionDistanceY = 0;

            rayOrigin = new Vector2(colliderBounds.min.x, colliderBounds.max.y);
            hit = Physics2D.Raycast(rayOrigin, Vector2.up, 0.2f, player.controller.collisionMask);
            if (hit.collider != null)
            {
                previousCorrectionDistanceY = hit.distance;
            }

            rayOrigin = new Vector2(colliderBounds.max.x, colliderBounds.max.y);
            hit = Physics2D.Raycast(rayOrigin, Vector2.up, 0.2f, player.controller.collisionMask);
            if (hit.collider != null && previousCorrectionDistanceY < hit.distance)
            {
                previousCorrectionDistanceY = hit.distance;
            }

            if (previousCorrectionDistanceY > 0)
            {
                player.SetPlayerPosition(player.transform.position += correctY * (positionCorrectionAmountOnDashStop - (previousCorrectionDistanceY) + 0.015f));
            }
        }
    }

    /// <summary>
    /// Returns true only when the dash runs into a wall on its own side. It returns false after
    /// breaking a destroyable object or stepping over a small ledge, both of which let the dash
    /// continue.
    /// </summary>
    bool playerHitsWall()
    {
        // Check if Dashing into destroyable object
        if (player.controller.collisions.destroyableObject != null)
        {
            // A breakable object in the dash's path is snapped to on the dash axis. Then it is hit
            // at the ray's point with force DashSpeed × 10, which is 500 at the default.
            if (dashState == DashState.DASHING || dashState == DashState.SHORTDASH)
            {
                if (player.controller.collisions.destroyableObject.CanBeDestroyedWithDash())
                {
                    if (this.dashDirection.x != 0)
                    {
                        player.SetPlayerPosition(new Vector2(player.controller.collisions.hitPosition.x, player.GetPlayerPosition().y));
                    }
                    else
                    {
                        player.SetPlayerPosition(new Vector2(player.GetPlayerPosition().x, player.controller.collisions.hitPosition.y));
                    }

                    RaycastHit2D hit = Physics2D.Raycast(transform.position, dashDirection, 1f, dashCollisionMask);

                    player.controller.collisions.destroyableObject.HitDestroyableObject(hit.point, DashSpeed * 10);
                    return false;
                }
            }
        }
        // Horizontal Collisions
        Bounds colliderBounds = playerCollider.bounds;
        colliderBounds.Expand(-0.03f); // Collider Skinwidth

        if (dashDirection.x != 0)
        {
            // The look-ahead is one frame of horizontal travel, but at least 0.1. At speed 50 and
            // 0.02 s per frame, it is 1.0.
            float scanDistance = Mathf.Abs(velocity.x) * Time.deltaTime;
            if (scanDistance < 0.1f)
            {
                scanDistance = 0.1f;
            }

            Vector2 rayOrigin = dashDirection.x < 0 ? colliderBounds.min : new Vector2(colliderBounds.max.x, colliderBounds.min.y);
            RaycastHit2D hit = Physics2D.Raycast(rayOrigin, Vector2.right * dashDirection.x, scanDistance, player.controller.collisionMask);

            // Ledge assist: the lower leading corner is blocked but a point 0.2 higher is clear,
            // and no damager lies within the look-ahead plus 0.5. The player is lifted 0.25 and
            // the dash goes on.
            if (hit.collider != null)
            {
                rayOrigin += Vector2.up * 0.2f;
                hit = Physics2D.Raycast(rayOrigin, Vector2.right * dashDirection.x, scanDistance, player.controller.collisionMask);
                if (hit.collider == null)
                {
                    Debug.DrawRay(rayOrigin, Vector2.right * scanDistance, Color.red, 1);
                    scanDistance += 0.5f;
                    hit = Physics2D.Raycast(rayOrigin, Vector2.right * dashDirection.x, scanDistance, damagerMask);

                    if (hit.collider == null)
                    {
                        player.SetPlayerPosition(transform.position + Vector3.up * 0.25f);
                        return false;
                    }
                }
                else
                {
                    Debug.DrawRay(rayOrigin, Vector2.right * scanDistance, Color.green, 1);
                }
            }

            // The same assist for the top leading corner: a lip overhead with clear space 0.2
            // lower pushes the player down 0.25.
            rayOrigin = dashDirection.x < 0 ? new Vector2(colliderBounds.min.x, colliderBounds.max.y) : new Vector2(colliderBounds.max.x, colliderBounds.max.y);
            hit = Physics2D.Raycast(rayOrigin, Vector2.right * dashDirection.x, scanDistance, player.controller.collisionMask);

            if (hit.collider != null)
            {
                rayOrigin += Vector2.down * 0.2f;
                hit = Physics2D.Raycast(rayOrigin, Vector2.right * dashDirection.x, scanDistance, player.controller.collisionMask);
                if (hit.collider == null)
                {
                    Debug.DrawRay(rayOrigin, Vector2.right * scanDistance, Color.red, 1);
                    scanDistance += 0.5f;
                    hit = Physics2D.Raycast(rayOrigin, Vector2.right * dashDirection.x, scanDistance, damagerMask);

                    if (hit.collider == null)
                    {
                        player.SetPlayerPosition(transform.position + Vector3.down * 0.25f);
                        return false;
                    }
                }
                else
                {
                    Debug.DrawRay(rayOrigin, Vector2.right * scanDistance, Color.green, 1);
                }
            }
        }

        // Only exact ±1 components count, so a diagonal dash never stops here. It can only be
        // stopped by the roof check in Dashing. Contact on a teleport never counts as a wall.
        if (player.controller.collisions.onWall)
        {
            if ((player.controller.collisions.left && dashDirection.x == -1) ||
                (player.controller.collisions.right && dashDirection.x == 1) ||
                (player.controller.collisions.above && dashDirection.y == 1))
            {
                // A wall hit is ignored while the player is on a teleport.
                return !player.IsOnTeleport();
            }
        }

        return false;
    }

    void PlayDashParticle(bool powerDash)
    {
        if (particleController != null)
        {
            if (powerDash)
            {
                particleController.PlayParticle(PlayerParticleController.PlayerParticles.POWERDASH);
            }
            else
            {
                particleController.PlayParticle(PlayerParticleController.PlayerParticles.DASH);
            }

        }
    }

    void StopDashParticles()
    {
        if (particleController != null)
        {
            particleController.StopParticle(PlayerParticleController.PlayerParticles.DASH);
            particleController.StopParticle(PlayerParticleController.PlayerParticles.POWERDASH);
        }
    }

    /// <summary>
    /// Sweeps the collider centre from previousPosition to its current spot and reacts to the first
    /// hit on dashCollisionMask. It returns true only when a damager kills the player.
    /// previousPosition advances only when the method reaches its end.
    /// </summary>
    bool CheckDashCollision()
    {
        #region Flat Collider
        Vector3 currentPosition = transform.position + (Vector3)playerCollider.offset;
        float distanceCovered = Vector2.Distance(currentPosition, previousPosition);
        Vector3 direction = (currentPosition - previousPosition) / distanceCovered;

        RaycastHit2D hit = Physics2D.Raycast(previousPosition, direction, distanceCovered, dashCollisionMask);
        if (hit.collider != null)
        {
            // Plain platforms are dashed through. Platforms tagged Destroyable are not ignored
            // here; they fall through the other checks.
            if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Platform") && !hit.collider.CompareTag("Destroyable"))
            {
                return false;
            }
            else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Damager"))
            {
                // A damager with no Damager component always kills. One with the component kills
                // only when it is activated, and for ground-only damage only when the player is
                // grounded. Any other damager is passed through.
                var damager = hit.collider.GetComponent<Damager>();
                if (damager != null)
                {
                    if (damager.DamageActivated)
                    {
                        if (damager.damageOnlyOnGround && player.controller.collisions.below || !damager.damageOnlyOnGround)
                        {
                            if (!player.IsKilled)
                            {
                                this.player.KillPlayer();
                                PlayerStatsHandler.Instance.AddKillCount();
                                GameManager.Instance.PlayerKilled();
                            }

                            return true;
                        }
                    }

                    return false;
                }
                else
                {
                    if (!player.IsKilled)
                    {
                        this.player.KillPlayer();
                        PlayerStatsHandler.Instance.AddKillCount();
                        GameManager.Instance.PlayerKilled();
                    }

                    return true;
                }
            }
            else if (hit.collider.gameObject.layer == LayerMask.NameToLayer("Collectable"))
            {
                // Pickups hit by the sweep are collected, or triggered, without stopping the dash.
                var destroyableCollectable = hit.transform.GetComponent<ICollectable>();
                if (destroyableCollectable != null)
                {
                    destroyableCollectable.Collect();
                }
                else
                {
                    var destroyableQuest = hit.transform.GetComponent<ITriggerObject>();
                    if (destroyableQuest != null)
                    {
                        destroyableQuest.Trigger();
                    }
                }
            }
        }

        // Next frame's sweep starts from here, so gaps between frames are still checked.
        SetPreviousPosition(currentPosition);

        return false;
        #endregion
    }

    #region Other Methods
    public Vector2 GetDashDirection()
    {
        return dashDirection;
    }

    /// <summary>
    /// Method used for correctly checking collision on dash corners.
    /// Both Gizmos on Player and on Damagers must be activated to visualize the collision detection
    /// </summary>
    public void SetPreviousPosition(Vector3 newPosition)
    {
        // Also called at the end of each sweep in CheckDashCollision.
        previousPosition = newPosition;
    }

    /// <summary>
    /// Redirects a moving dash into a pipe, and returns false outside DASHING or SHORTDASH. A
    /// rightward dash enters at leftPos and heads toward rightPos; anything else enters at
    /// rightPos. Distance restarts at 0 toward pipeDashDistance, and the dash is refreshed.
    /// </summary>
    public bool StartPipeDash(Vector2 leftPos, Vector2 rightPos, float pipeDashDistance, float speedAfterDash, DashPipe dashPipe)
    {
        if (dashState == DashState.SHORTDASH || dashState == DashState.DASHING)
        {
            if (dashDirection.x > 0)
            {
                player.SetPlayerPosition(leftPos);
                dashDirection = (rightPos - leftPos).normalized;
            }
            else
            {
                player.SetPlayerPosition(rightPos);
                dashDirection = (leftPos - rightPos).normalized;
            }
            player.SetVelocity(Vector2.zero);
            this.distanceToDash = pipeDashDistance;
            this.dashedDistance = 0;
            this.speedAfterDashPipe = speedAfterDash;

            player.DisableDashJump();
            this.isPipeDashing = true;
            SetDashReady();
            player.SetDoubleJumpReady();
            this.currentDashPipe = dashPipe;

            if (dashFinished)
            {
                // If the dash had already finished its distance, the dash collider is restored and
                // the finish is cancelled, so the pipe run continues.
                SetPlayerColliderSize(ColliderHeight, 0);
                dashFinished = false;
            }

            return true;
        }

        return false;
    }

    public bool IsPipeDashing()
    {
        return isPipeDashing;
    }

    public bool CanPipeJump() {
        return this.canPipeJump;
    }

    public void EnableDashZone(bool enable, DashZone dashZone)
    {
        // Entering always takes the new zone. Leaving clears the flag only for the zone currently
        // held, so leaving zone A after entering an overlapping zone B keeps B active.
        if (enable || currentDashZone == dashZone)
        {
            this.playerOnDashZone = enable;
            currentDashZone = dashZone;
        }
    }

    public void EnableBurstDash()
    {
        // Any current dash is cancelled first. The flag then makes the next UpdateAction start a
        // loading dash without a press.
        this.StopDash();
        this.playerOnBurstDash = true;
    }

    public bool IsDashing()
    {
        return isDashing;
    }

    /// <summary>
    /// Stop Dash if capable, turning a dash into a jump
    /// </summary>
    public void StopDash()
    {
        // Unlike StopDashing, this always ends in COOLDOWN, sets no exit velocity and leaves
        // coroutines running. The time scale is restored only when it still holds the loading slow
        // motion.
        if (isDashing)
        {
            dashState = DashState.COOLDOWN;
            dashTimer = 0;
            dashedDistance = 0;
            dashFinished = false;

            isDashing = false;
            isWallDashing = false;
            isHandleDashing = false;
            isHandleDashing = false;
            playerOnBurstDash = false;

            normalDashReady = false;
            chargedDashReady = false;
            dashPressReleased = false;

            player.ActionIsActive = false;
            player.DisableDashJump();
            player.UseForcedFaceDir(false);
            player.SetGravity(true);

            chargeSound.Stop();

            skeletonSkin.SetDash(true);
            skeletonColor.StopBlink(Color.white);

            CorrectPlayerPositionOnDashStop();
            SetPlayerColliderSize(colliderStartSize, colliderStartOffset);
            particleController.StopParticle(PlayerParticleController.PlayerParticles.LOADDASH);
            particleController.StopParticle(PlayerParticleController.PlayerParticles.DASH);
            particleController.StopParticle(PlayerParticleController.PlayerParticles.POWERDASH);

            if (Time.timeScale == 0.5f)
            {
                Time.timeScale = 1;
            }
        }
    }
    #endregion
}
