using System.Collections;
using UnityEngine;

/// <summary>
/// Lets the player launch into the air and glide for a limited time with gravity turned off.
/// </summary>
public class PlayerGlide : PlayerAbility, IPlayerAction {

    [SerializeField]
    private float launchSpeed = 12;

    [SerializeField]
    private float launchDuration = 0.2f;

    [SerializeField]
    private float glidingSpeed = 8;

    [SerializeField]
    private float glideDuration = 2;

    [SerializeField]
    private float rotationSpeed = 30;

    [SerializeField]
    private float accelerationSpeed = 5;

    private float movementSpeed;
    private bool isGliding;
    private bool isLoading;
    private Vector2 moveDirection;
    private Vector2 targetDirection = Vector2.zero;

    private float glideTimer;
    private float speedRunTimer;

    private Vector2 velocitySmoothing;

    public override void Start() {
        base.Start();
    }

    /// <summary>
    /// Called every frame with the incoming velocity and returns it, changed only while the glide
    /// skill is acquired and the action is allowed.
    /// </summary>
    public Vector2 UpdateAction(Vector2 currentVelocity, int faceDir) {
        velocity = currentVelocity;
        if (PlayerSkills.Instance.IsSkillAcquired(PlayerSkills.Skill.GLIDE)) {
            if (CanDoAction()) {
                if (isGliding) {
                    Glide();
                }
                // Glide charges only after at least 1 second of grounded running, since SpeedRun
                // adds deltaTime only while on the ground. isLoading blocks a second start during
                // the 0.2 s wind-up.
                if (speedRunTimer >= 1 && !isGliding && !isLoading && playerInput.GetButtonDown("Glide")) {
                    StartCoroutine(StartGliding());
                }
                else if (playerInput.GetButton("Run") && !isGliding) {
                    SpeedRun();
                }
                else {
                    // Any frame that neither starts a glide nor runs drops the charge back to
                    // zero.
                    speedRunTimer = 0;
                }
            }
        }

        // Leaving the ground clears the charge. This runs after the glide check, so a glide
        // requested this frame has already started.
        if (!player.controller.collisions.below) {
            speedRunTimer = 0;
        }
        return velocity;
    }

    private void SpeedRun() {
        if (player.controller.collisions.below) {
            // This multiplies the current x speed by 1.5 every frame, capped at 1.5 × moveSpeed.
            // For example, moveSpeed 5 caps it at ±7.5.
            velocity.x = Mathf.Clamp(velocity.x * 1.5f, -1.5f * player.playerMovement.moveSpeed, 1.5f * player.playerMovement.moveSpeed);
            speedRunTimer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Keeps the player moving at launch speed for a short time, then the player glides and slows down to the gliding
    /// speed. The player changes direction by simply pressing a new direction button.
    /// </summary>
    private void Glide() {
        // glideTimer advances only while airborne, so glideDuration counts air time including the
        // launch phase.
        if (!player.controller.collisions.below) {
            glideTimer += Time.deltaTime;
            if (glideTimer < launchDuration) {
                movementSpeed = launchSpeed;
                velocity = moveDirection * movementSpeed;
            }
            else {
                // Makes the player change direction.
                SetMoveDirection();
                // Slows by accelerationSpeed per second toward glidingSpeed. With the defaults, 12
                // → 8 at 5/s takes 0.8 s.
                if (movementSpeed > glidingSpeed) {
                    movementSpeed -= accelerationSpeed * Time.deltaTime;
                }
                // Clamps any undershoot from the last subtraction so speed never drops below
                // glidingSpeed.
                if (movementSpeed < glidingSpeed) {
                    movementSpeed = glidingSpeed;
                }
                velocity = moveDirection * movementSpeed;
            }

            if (player.controller.collisions.above) {
                // Against a ceiling, horizontal motion is forced to glidingSpeed in the facing
                // direction.
                velocity.x = player.GetFaceDir() * glidingSpeed;
            }

            if (glideTimer >= glideDuration) {
                StopGliding();
            }
            if (playerInput.GetButtonDown("Jump")) {
                // So its not used when stomping, if player is on the floor jump should take priority over glide
                if (velocity.y < 0) {
                    // Let Jump script do its job
                    return;
                }
            }
        }
        else if (glideTimer > 0) {
            // The glideTimer > 0 check keeps the launch frame, while still grounded, from ending
            // the glide at once. Landing after any air time ends it.
            StopGliding();
        }
    }

    /// <summary>
    /// Launches the player upwards, tilted towards the horizontal direction the player is pressing, and starts to glide.
    /// </summary>
    private void LaunchIntoGlide() {
        // State, gravity and action flags are set before the launch velocity, so the first gliding
        // frame is already weightless.
        isGliding = true;
        speedRunTimer = 0;
        player.ActionIsActive = true;
        player.SetPlayerState(Player.PlayerState.GLIDE);
        player.SetGravity(false);

        Vector2 direction =
            new Vector2(Player.Instance.playerInput.GetAxisRaw("Move Horizontal"), Player.Instance.playerInput.GetAxisRaw("Move Vertical"));
        if (direction == Vector2.zero) {
            // With no input only y is set. x keeps its value, which Reset leaves at zero, so the
            // launch goes straight up.
            moveDirection.y = 1;
        }
        else {
            // Mathf.Sign returns 1 for 0, so pressing only up or down tilts the launch to the
            // right.
            moveDirection.x = Mathf.Sign(direction.x);
            moveDirection.y = 1;
        }

        // Normalizing (±1, 1) gives about (±0.71, 0.71). With launchSpeed 12, velocity is about
        // (±8.5, 8.5).
        moveDirection.Normalize();
        velocity = moveDirection * launchSpeed;
    }

    private IEnumerator StartGliding() {
        // The player is frozen for 0.2 s of real time, unaffected by timeScale, before launching.
        isLoading = true;
        velocity = Vector2.zero;
        player.CanControlMovement(false);
        yield return new WaitForSecondsRealtime(0.2f);
        player.CanControlMovement(true);
        LaunchIntoGlide();
        // Time scale is set to 1 after every launch, whatever it was before.
        Time.timeScale = 1;
    }

    /// <summary>
    /// Sets the best direction while gliding. If a key is pressed, the target is set to the direction the player is
    /// pressing, otherwise it maintains the last direction. The movement is smoothed over time to make direction changes
    /// smooth. The smoothing is not fully done because the direction doesn’t return to zero each frame the player is not
    /// pressing a direction. It’s actually lerping to the last direction.
    /// </summary>
    private void SetMoveDirection() {
        Vector2 direction =
            new Vector2(Player.Instance.playerInput.GetAxisRaw("Move Horizontal"), Player.Instance.playerInput.GetAxisRaw("Move Vertical"));

        if (direction != Vector2.zero) {
            // The last pressed direction is kept as the target. Only if none was ever pressed does
            // the target fall back to horizontal facing.
            targetDirection = direction;
        }
        else if (targetDirection == Vector2.zero) {
            targetDirection = new Vector2(player.GetFaceDir(), 0);
        }

        // With rotationSpeed 30 at 60 fps the step is 0.5 per frame, so a turn completes in a few
        // frames. Normalize afterwards keeps diagonal raw input from exceeding unit length.
        float step = rotationSpeed * Time.deltaTime;
        moveDirection = Vector2.MoveTowards(moveDirection, targetDirection, step);
        moveDirection.Normalize();
    }

    private void StopGliding() {
        // Reset runs first so coroutines and glide flags clear before gravity and ground state are
        // restored.
        Reset();
        player.SetGravity(true);
        player.ActionIsActive = false;
        player.UseForcedFaceDir(false);
        player.CheckAndSetGroundState();
    }

    public void Reset() {
        // Cancels a pending StartGliding so a reset during the wind-up never launches afterwards.
        StopAllCoroutines();
        isGliding = false;
        isLoading = false;
        glideTimer = 0;
        moveDirection = Vector2.zero;
        targetDirection = Vector2.zero;
    }
}
