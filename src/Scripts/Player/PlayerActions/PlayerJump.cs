/*
 * Turns jump input into player velocity each frame. It covers ground jumps, parry jumps, dash
 * jumps near the ground, and one double jump per takeoff. UpdateAction is the entry point: it
 * first ages a short input buffer, then HandleJumping picks at most one jump kind by a fixed
 * priority and returns the changed velocity. A press made while airborne is buffered, so landing
 * within the buffer time still jumps. Jump strength comes from maxJumpVelocity and
 * minJumpVelocity, which are computed once at Start from gravity and the movement settings;
 * releasing the button caps upward speed for short hops.
 */
using System.Collections;
using Com.LuisPedroFonseca.ProCamera2D;
using FMODUnity;
using UnityEngine;

public class PlayerJump : PlayerAbility, IPlayerAction {

    public LayerMask collisionMask;
    public LayerMask dashJumpMask;
    public float rayLength = 0.1f;
    /// <summary>
    /// Horizontal speed of a dash jump, multiplied by the dash direction's x. It is private and not
    /// serialized, so the inspector cannot change it.
    /// </summary>
    private float dashJumpSpeed = 22.5f;
    [EventRef]
    public string jumpSound;
    [EventRef]
    public string dashJumpSound;
    [EventRef]
    public string superDashJumpSound;
    /// <summary>
    /// Reach of the downward rays in CheckIfPlayerNearGroundToDashJump. A dash jump is allowed
    /// while ground lies within this distance below the feet.
    /// </summary>
    [SerializeField]
    private float distanceFromGroundToAllowDashJump = 0.5f;

    /// <summary>
    /// Seconds a mid-air press stays buffered. At 60 fps (dt ≈ 0.0167) the default 0.15 keeps
    /// jumpButtonDown true for about nine frames.
    /// </summary>
    [SerializeField]
    private float jumpInputBuffer = 0.15f;

    private Controller2D controller2D;
    private float maxJumpVelocity;
    private float minJumpVelocity;
    private bool jumpButtonDown; // used to buffer inputs if player presses jump quickly
    private bool hasJumped; // used to activate double jump
    private bool canParry; // used to allow jump when parry is possible
    private ParryObject parryObject; // which parry object can be used to parry
    private float jumpInputBufferTimer; // remaining time of the jump input buffer
    private PlayerDash playerDash;

    /// <summary>
    /// The jump velocities are computed only here, so later changes to player.gravity or the
    /// movement settings are not picked up.
    /// </summary>
    public override void Start() {
        base.Start();
        controller2D = GetComponent<Controller2D>();
        playerDash = GetComponent<PlayerDash>();
        CalculateJumpVelocities();
    }

    public Vector2 UpdateAction(Vector2 currentVelocity, int faceDir) {
        // GetJumpInput runs before the CanDoAction check, so the buffer timer keeps counting down
        // even on frames where jumping is blocked.
        GetJumpInput();
        if (CanDoAction()) {
            return HandleJumping(currentVelocity);
        }
        else {
            // A blocked frame drops the buffered flag for this frame only. The timer is left as it
            // is, so GetJumpInput can raise the flag again next frame while time remains.
            jumpButtonDown = false;
            return currentVelocity;
        }
    }

    /// <summary>
    /// When player presses jump, the fact is stored in a small buffer for some time.
    /// </summary>
    private void GetJumpInput() {
        // The flag is set after subtracting, so the frame that drives the timer to zero or below
        // still counts as buffered; only the following frame clears it.
        if (jumpInputBufferTimer > 0) {
            jumpInputBufferTimer -= Time.deltaTime;
            jumpButtonDown = true;
        }
        else {
            jumpButtonDown = false;
        }
    }

    /// <summary>
    /// Input handling.
    /// </summary>
    private Vector2 HandleJumping(Vector2 currentVelocity) {
        // Jump, ParryJump, DoubleJump, DashJump and OnJumpInputUp all write into this shared
        // velocity field, which is returned at the end.
        velocity = currentVelocity;

        // Jump with input
        if ((playerInput.GetButtonDown("Jump") || jumpButtonDown) && canParry) {
            // Branches are tried in order and only the first match runs. A parry jump beats a dash
            // jump, which beats a double jump; after those come a fresh press, a release, and
            // finally a buffered press on landing. Buffered presses also count for the first three
            // kinds.
            ParryJump();
        }
        else if ((playerInput.GetButtonDown("Jump") || jumpButtonDown) && player.CanDashJump() && (CheckIfPlayerNearGroundToDashJump() || playerDash.CanPipeJump())) {
            // The near-ground check is reached only when jump is pressed or buffered and
            // CanDashJump holds, because && stops early. When it runs, a ray hit can also fire a
            // trigger on the object below.
            DashJump();
        }
        else if (PlayerSkills.Instance.IsSkillAcquired(PlayerSkills.Skill.DOUBLEJUMP) && CanDoubleJump() && (playerInput.GetButtonDown("Jump") || jumpButtonDown)) {
            // While the jump window is open, a plain Jump is used instead of spending the double
            // jump.
            if (CanJumpOnWindow()) {
                Jump();
            }
            else {
                DoubleJump();
            }
        }
        else if (playerInput.GetButtonDown("Jump") && player.playerState != Player.PlayerState.JUMPPAD) {
            // In the JUMPPAD state fresh presses, releases and buffered landings are all skipped,
            // so a release cannot cut the pad's upward speed.
            OnJumpInputDown();
        }
        else if (playerInput.GetButtonUp("Jump") && player.playerState != Player.PlayerState.JUMPPAD) {
            OnJumpInputUp();
        }
        else if (controller2D.collisions.below && jumpButtonDown && player.playerState != Player.PlayerState.JUMPPAD) {
            // A buffered press meeting the ground: this is how an early press in the air turns
            // into a jump on touchdown.
            Jump();
        }

        return velocity;
    }

    private void Jump() {
        // Clearing the buffer first stops the same press from triggering another jump on the
        // following frames.
        StopJumpInputBuffer();
        // can start a dash
        if (playerDash != null) {
            playerDash.SetDashReady();
        }
        // can also do a double jump
        SetDoubleJumpReady();

        this.PlayAudio(jumpSound);

        // The state is set before the velocity branches, so the SLIDEJUMP check below sees a
        // player who was SLIDING a moment ago.
        SetJumpPlayerState();
        player.RumbleController(0, 0.4f, 0.1f);

        // Boost is checked before every other case. If maxJumpVelocity were 10 and velocity.x were
        // -4 while facing right, the result would be y = 15 and x = |-4| × 1.5 × 1 = 6.
        if (player.CanBoostJump()) {
            velocity.y = maxJumpVelocity * 1.5f;
            velocity.x = Mathf.Abs(velocity.x) * 1.5f * player.GetFaceDir();
            ProCamera2DShake.Instance.Shake("SmallShake");
        }
        // Default horizontal direction
        else if (player.playerState == Player.PlayerState.SLIDEJUMP) {
            velocity.y = maxJumpVelocity;
            velocity.x = Mathf.Abs(velocity.x) * player.GetFaceDir();
        }
        // If player is sliding down a slope and jumping against it, then jump off the slope
        else if (controller2D.collisions.slidingDownMaxSlope) {
            // Launches along the slope normal unless the input points against it. With
            // slopeNormal.x = 0.5, holding left gives Sign -1, equal to -Sign(0.5), so nothing is
            // applied; holding right or nothing (Unity's Mathf.Sign(0) is 1) launches along the
            // normal. When skipped, velocity is unchanged although sound and state were already
            // set.
            if (Mathf.Sign(playerInput.GetAxisRaw("Move Horizontal")) != -Mathf.Sign(controller2D.collisions.slopeNormal.x)) {
                velocity.y = maxJumpVelocity * controller2D.collisions.slopeNormal.y;
                velocity.x = maxJumpVelocity * controller2D.collisions.slopeNormal.x;
            }
        }
        // Default vertical direction
        else {
            // Plain upward jump: only y is set, so x keeps the current horizontal speed.
            if (particleController != null) {
                particleController.PlayParticle(PlayerParticleController.PlayerParticles.JUMP);
            }
            velocity.y = maxJumpVelocity;
        }
    }

    /// <summary>
    /// Reached only after SetParry marked a parry as possible. It jumps straight up at
    /// maxJumpVelocity and hands the hit to the stored ParryObject, without arming dash or double
    /// jump the way Jump does.
    /// </summary>
    private void ParryJump() {
        StopJumpInputBuffer();

        this.PlayAudio(jumpSound);

        SetJumpPlayerState();
        player.RumbleController(0, 0.3f, 0.1f);

        velocity.y = maxJumpVelocity;
        parryObject.Parry();
    }

    /// <summary>
    /// Sets the jumping player state. Changes to boost jump if player can boost.
    /// </summary>
    private void SetJumpPlayerState() {
        // Boost jump disables variable jumping
        if (player.playerState == Player.PlayerState.RUN) {
            // RUN is checked before CanBoostJump, so a running player gets JUMP here whatever
            // CanBoostJump returns.
            player.SetPlayerState(Player.PlayerState.JUMP);
        }
        else if (player.CanBoostJump()) {
            // Boost and slide jumps hand movement control back to the player.
            player.SetPlayerState(Player.PlayerState.BOOSTJUMP);
            player.CanControlMovement(true);
        }
        else if (player.playerState == Player.PlayerState.SLIDING) {
            player.SetPlayerState(Player.PlayerState.SLIDEJUMP);
            player.CanControlMovement(true);
        }
        else {
            // Any other starting state becomes JUMPSTILL.
            player.SetPlayerState(Player.PlayerState.JUMPSTILL);
        }
    }

    /// <summary>
    /// Check if player is allowed to jump. 
    /// </summary>
    public void OnJumpInputDown() {

        // On the ground or inside the jump window the player jumps at once. Otherwise the press is
        // buffered, so a landing within jumpInputBuffer seconds still jumps.
        if (player.controller.collisions.below) {
            Jump();
        }
        else if (CanJumpOnWindow()) {
            Jump();
        }
        else {
            StartJumpInputBuffer();
            jumpButtonDown = true;
        }
    }

    private void StartJumpInputBuffer() {
        jumpInputBufferTimer = jumpInputBuffer;
    }

    /// <summary>
    /// Clears both the flag and the timer, so GetJumpInput will not raise the flag again.
    /// </summary>
    public void StopJumpInputBuffer() {
        jumpButtonDown = false;
        jumpInputBufferTimer = 0;
    }

    public bool IsJumpButtonDown() {
        return jumpButtonDown;
    }

    private IEnumerator JumpDownBuffer(float bufferTime) {
        jumpButtonDown = true;
        yield return new WaitForSecondsRealtime(bufferTime);
        jumpButtonDown = false;
    }

    /// <summary>
    /// Casts up to five downward rays against dashJumpMask and succeeds on the first hit whose
    /// object is not on the layer named Damager. Rays start at both bottom corners and one body
    /// width left of the bottom-left corner. While moving right, one more starts 0.4 left of
    /// bottom-left; while moving left, one more starts 0.4 right of bottom-right.
    /// </summary>
    private bool CheckIfPlayerNearGroundToDashJump() {
        RaycastHit2D raycastHit2D =
            Physics2D.Raycast(player.controller.raycastOrigins.bottomLeft, Vector2.down, distanceFromGroundToAllowDashJump, dashJumpMask);
        // A qualifying hit also fires any ITriggerObject on the hit object or its parents before
        // returning true.
        if (raycastHit2D && raycastHit2D.collider.gameObject.layer != LayerMask.NameToLayer("Damager")) {
            DoActionToWall(raycastHit2D);
            return true;
        }

        raycastHit2D =
            Physics2D.Raycast(player.controller.raycastOrigins.bottomRight, Vector2.down, distanceFromGroundToAllowDashJump, dashJumpMask);
        if (raycastHit2D && raycastHit2D.collider.gameObject.layer != LayerMask.NameToLayer("Damager")) {
            DoActionToWall(raycastHit2D);
            return true;
        }

        // bottomLeft minus bottomRight is the corner-to-corner vector pointing left, so this
        // origin sits one full width beyond the left edge.
        raycastHit2D =
            Physics2D.Raycast(
                player.controller.raycastOrigins.bottomLeft + (player.controller.raycastOrigins.bottomLeft - player.controller.raycastOrigins.bottomRight),
                Vector2.down, distanceFromGroundToAllowDashJump, dashJumpMask);
        if (raycastHit2D && raycastHit2D.collider.gameObject.layer != LayerMask.NameToLayer("Damager")) {
            DoActionToWall(raycastHit2D);
            return true;
        }

        // Each extra ray goes on the side opposite the horizontal velocity, behind the player.
        if (velocity.x > 0) {
            raycastHit2D =
                Physics2D.Raycast(player.controller.raycastOrigins.bottomLeft + new Vector2(-0.4f, 0), Vector2.down, distanceFromGroundToAllowDashJump,
                    dashJumpMask);
            if (raycastHit2D && raycastHit2D.collider.gameObject.layer != LayerMask.NameToLayer("Damager")) {
                DoActionToWall(raycastHit2D);
                return true;
            }
        }

        if (velocity.x < 0) {
            raycastHit2D =
                Physics2D.Raycast(player.controller.raycastOrigins.bottomRight + new Vector2(0.4f, 0), Vector2.down, distanceFromGroundToAllowDashJump,
                    dashJumpMask);
            if (raycastHit2D && raycastHit2D.collider.gameObject.layer != LayerMask.NameToLayer("Damager")) {
                DoActionToWall(raycastHit2D);
                return true;
            }
        }

        return false;
    }

    private void DoActionToWall(RaycastHit2D hit) {
        // GetComponentInParent searches the hit object itself and then its parents.
        ITriggerObject triggerObject = hit.collider.GetComponentInParent<ITriggerObject>();
        if (triggerObject != null) {
            triggerObject.Trigger();
        }
    }

    /// <summary>
    /// A jump is allowed mid-air while player.canJump holds, provided the state is not already JUMP
    /// or JUMPSTILL.
    /// </summary>
    private bool CanJumpOnWindow() {
        return player.canJump && player.playerState != Player.PlayerState.JUMP && player.playerState != Player.PlayerState.JUMPSTILL;
    }

    /// <summary>
    /// Reduces jump hight after releasing jump button.
    /// </summary>
    public void OnJumpInputUp() {
        // Only speed above the minimum is cut, so releasing late or while falling changes nothing.
        // Example: velocity.y 9 with minJumpVelocity 3.5 becomes 3.5.
        if (velocity.y > minJumpVelocity) {
            velocity.y = minJumpVelocity;
        }

        StopJumpInputBuffer();
    }

    /// <summary>
    /// maxJumpVelocity = |gravity| × timeToJumpApex and minJumpVelocity = √(2 × |gravity| ×
    /// minJumpHeight). With a gravity of -20, timeToJumpApex 0.5 and minJumpHeight 0.3, these give
    /// 10 and √12 ≈ 3.46.
    /// </summary>
    private void CalculateJumpVelocities() {
        maxJumpVelocity = Mathf.Abs(player.gravity) * player.playerMovement.timeToJumpApex;
        minJumpVelocity = Mathf.Sqrt(2 * Mathf.Abs(player.gravity) * player.playerMovement.minJumpHeight);
    }

    /// <summary>
    /// Requires a prior SetDoubleJumpReady, a closed jump window and an airborne or jump-like
    /// state. DOUBLEJUMP itself is not in the list, so a second double jump is blocked by the state
    /// as well as by hasJumped.
    /// </summary>
    private bool CanDoubleJump() {
        // This CanDoubleJump check is not 100% safe it can happen that it's not set to false if sudden colliders interfere with player like Collision detection with spawn point 
        return hasJumped && !player.canJump && (player.playerState == Player.PlayerState.JUMP || player.playerState == Player.PlayerState.JUMPSTILL ||
                                                player.playerState == Player.PlayerState.WALLCLIMB || player.playerState == Player.PlayerState.WALLJUMP ||
                                                player.playerState == Player.PlayerState.BOOSTJUMP || player.playerState == Player.PlayerState.DASHJUMP ||
                                                player.playerState == Player.PlayerState.JUMPPAD || player.playerState == Player.PlayerState.SLIDEJUMP ||
                                                player.playerState == Player.PlayerState.STOMPJUMP || player.playerState == Player.PlayerState.FALLING ||
                                                player.playerState == Player.PlayerState.FALLINGSTILL);
    }

    private void DoubleJump() {
        // Skill use is recorded only while the current chapter index is below 1.
        if (GameManager.Instance.GetCurrentChapterIndex() < 1) {
            PlayerStatsHandler.Instance.SkillsUsed();
        }

        // Assigns the state field directly instead of calling SetPlayerState. Clearing hasJumped
        // limits this to one double jump until the next SetDoubleJumpReady.
        player.playerState = Player.PlayerState.DOUBLEJUMP;
        // Three quarters of a full jump, for example 7.5 when maxJumpVelocity is 10.
        velocity.y = maxJumpVelocity * 0.75f;
        hasJumped = false;
        StopJumpInputBuffer();

        this.PlayAudio(jumpSound);
        player.RumbleController(0, 0.3f, 0.1f);

        if (particleController != null) {
            particleController.PlayParticle(PlayerParticleController.PlayerParticles.DOUBLEJUMP);
        }
    }

    /// <summary>
    /// Stops the dash and turns it into a jump with x = dash direction x × 22.5 and y =
    /// maxJumpVelocity; a dash direction of (1, 0) gives x = 22.5.
    /// </summary>
    private void DashJump() {
        playerDash.StopDash();
        velocity.x = playerDash.GetDashDirection().x * dashJumpSpeed;

        this.PlayAudio(dashJumpSound);
        if (particleController != null) {
            particleController.PlayParticle(PlayerParticleController.PlayerParticles.DASHJUMP);
        }

        player.playerState = Player.PlayerState.DASHJUMP;
        velocity.y = maxJumpVelocity;
        player.CanControlMovement(true);
        player.StartReducedAirAcceleration(player.GetFaceDir());

        // Blocks another dash jump, then re-arms double jump and dash and resets horizontal
        // smoothing.
        player.DisableDashJump();
        StopJumpInputBuffer();
        SetDoubleJumpReady();
        player.SetDashReady();
        player.ResetVelocityXSmoothing();
        GamePlatformHandler.Instance.TriggerAchievement("ACH_DASH_JUMP");
    }

    /// <summary>
    /// Called by Jump and DashJump here; CanDoubleJump needs this flag.
    /// </summary>
    public void SetDoubleJumpReady() {
        hasJumped = true;
    }

    public void ResetDoubleJump() {
        hasJumped = false;
    }

    /// <summary>
    /// Stores whether a parry is possible and on which object. HandleJumping checks canParry first
    /// each frame.
    /// </summary>
    public void SetParry(bool canParry, ParryObject parryObject) {
        this.canParry = canParry;
        this.parryObject = parryObject;
    }

    /// <summary>
    /// Cancels coroutines, any buffered press, double-jump readiness and the parry flag; the stored
    /// parryObject reference is kept.
    /// </summary>
    public void Reset() {
        StopAllCoroutines();
        StopJumpInputBuffer();
        hasJumped = false;
        canParry = false;
    }
}
