/*
 * Runs a downward ground-pound as a state machine that goes from READY to LOAD to STOMPING to
 * COOLDOWN and back to READY. UpdateAction drives it once per frame: it takes the incoming
 * velocity, may replace it, and returns it. Pressing Stomp while airborne turns off gravity and
 * movement control. The load phase then scales the downward speed by a curve, and after that the
 * player falls at full speed until grounded. StopStomp restores gravity and control in most
 * landing cases, chooses a bounce, and stops the looping sound, particles and post-process that
 * StartStomp turned on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMOD.Studio;
public class PlayerStomp : PlayerAbility, IPlayerAction
{
    /// <summary>
    /// Only a change to READY lets a new stomp begin. As the first enum value, READY is also the
    /// default of stompState.
    /// </summary>
    public enum StompState { READY, LOAD, STOMPING, COOLDOWN };
    public StompState stompState;
    /// <summary>
    /// Also sets the damage dealt to destroyable objects: StompSpeed * 10, so 500 at the default of
    /// 50.
    /// </summary>
    public float StompSpeed = 50f;
    public float StompCooldown = .2f;
    public float StompLoadingTime = .2f;
    /// <summary>
    /// Upward bounce after landing. It is doubled to 40 when Stomp is still held at impact.
    /// </summary>
    public float jumpForceAfterStomp = 20f;

    /// <summary>
    /// Sampled at stompTimer / StompLoadingTime, which runs from 0 toward 1 over the load phase.
    /// </summary>
    public AnimationCurve StompLoadCurve;

    [FMODUnity.EventRef] public string stompingSound;
    [FMODUnity.EventRef] public string stompHitGroundSound;
    [FMODUnity.EventRef] public string stompJumpSound;
    [FMODUnity.EventRef] public string loadStompSound;
    /// <summary>
    /// Created once in Start, started by StartStomp, stopped by StopStomp and Reset, and released
    /// in OnDestroy.
    /// </summary>
    EventInstance stompingSoundInstance;

    PlayerDash playerDash;
    PlayerJump playerJump;
    float stompTimer;
    float cooldownTimer;
    Vector2[] raycastLastPosition = new Vector2[3];
    Vector2 stompDirection = new Vector2();
    /// <summary>
    /// Stays true until the end of the frame in which StopStomp runs, so code reading IsStomping
    /// later in that frame still sees the stomp.
    /// </summary>
    bool isStomping = false;
    // Start is called before the first frame update
    public override void Start()
    {
        base.Start();
        playerDash = GetComponent<PlayerDash>();
        playerJump = GetComponent<PlayerJump>();
        stompingSoundInstance = FMODUnity.RuntimeManager.CreateInstance(stompingSound);
    }

    void OnDestroy()
    {
        // The instance is stopped before it is released, so a sound still playing ends at once
        // with the object.
        stompingSoundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        stompingSoundInstance.release();
    }

    public Vector2 UpdateAction(Vector2 currentVelocity, int faceDir)
    {
        velocity = currentVelocity;
        // The cooldown ticks first, so a stomp can finish cooling down and start again within the
        // same call.
        StompCooldownTimer();
        if (PlayerSkills.Instance.IsSkillAcquired(PlayerSkills.Skill.STOMP) && CanDoAction())
        {

            if (stompState == StompState.READY)
            {
                if (CheckButtonPress())
                {
                    // Only an airborne player can start a stomp. A stomp is never started from the
                    // ground.
                    if (!player.controller.collisions.below)
                    {
                        StartStomp();
                    }

                }
            }

            // The frame that starts the stomp also reaches this branch, so loading begins in that
            // same call with stompTimer at 0.
            if (stompState == StompState.LOAD || stompState == StompState.STOMPING)
            {
                Stomping();
            }

        }
        else if (stompState == StompState.STOMPING)
        {
            StopStomp();
        }
        return velocity;
    }

    bool CheckButtonPress()
    {
        if (playerInput.GetButtonDown("Stomp"))
        {
            return true;
        }
        return false;
    }

    void StompCooldownTimer()
    {
        if (stompState == StompState.COOLDOWN)
        {
            // With the default 0.2 s cooldown at 60 fps, this takes about 12 frames.
            cooldownTimer += Time.deltaTime;
            if (cooldownTimer >= StompCooldown)
            {
                stompState = StompState.READY;
                cooldownTimer = 0;
            }
        }
    }

    void StartStomp()
    {
        // Drops any incoming momentum so the stomp path comes only from stompDirection.
        velocity = Vector2.zero;
        stompState = StompState.LOAD;
        stompDirection = Vector2.down;
        isStomping = true;

        Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake.Instance.Shake("StompLoadShake");
        stompingSoundInstance.start();

        player.ActionIsActive = true;
        // With gravity and steering off, the stomp code alone decides velocity until StopStomp.
        player.SetGravity(false);
        player.CanControlMovement(false);
    }

    void Stomping()
    {
        player.ActionIsActive = true;
        if (stompState == StompState.LOAD)
        {
            player.SetPlayerState(Player.PlayerState.STOMPLOAD);
            // The curve is sampled before the timer advances, so the first frame uses curve(0).
            // For example, at stompTimer 0.1 with a 0.2 s load, velocity is 50 * curve(0.5)
            // downward.
            velocity = StompSpeed * StompLoadCurve.Evaluate(stompTimer / StompLoadingTime) * stompDirection;
            stompTimer += Time.deltaTime;

            PlayAudio(loadStompSound);

            // After the switch, the STOMPING block below runs in the same call and overwrites
            // velocity with full speed.
            if (stompTimer >= StompLoadingTime)
            {
                stompState = StompState.STOMPING;
                player.SetPlayerState(Player.PlayerState.STOMP);

                PlayStompParticle();
                ScreenEffectController.Instance.ActivateStompPostProcess();
            }
        }
        if (stompState == StompState.STOMPING)
        {
            velocity = StompSpeed * stompDirection;

            if (playerHitsGround())
            {
                StopStomp();
            }
        }
    }

    /// <summary>
    /// Nothing happens unless isStomping is set. Because that flag is cleared only at the end of
    /// the frame, a second call within the same frame passes this guard again.
    /// </summary>
    public void StopStomp()
    {
        if (isStomping)
        {
            stompState = StompState.COOLDOWN;
            stompTimer = 0;

            StartCoroutine(SetStompingFalseAtEndOfFrame());
            player.ActionIsActive = false;

            // On a teleport, state, gravity and control are not restored here. Only the sound and
            // visuals are stopped.
            if (player.IsOnTeleport() == false)
            {
                // A destroyable object underneath makes the player keep falling through it
                // (continueMovement) instead of bouncing up.
                if (player.controller.collisions.destroyableObject != null)
                {

                    player.SetPlayerState(Player.PlayerState.FALLINGSTILL);

                    HitGroundEffects(true);
                    player.CanControlMovement(true);
                    player.SetGravity(true);
                }
                else
                {
                    // While on a jump pad, the pad keeps state, gravity and control, and no ground
                    // effects play.
                    if (player.IsPlayerState(Player.PlayerState.JUMPPAD) == false)
                    {
                        player.SetPlayerState(Player.PlayerState.IDLE);
                        player.CheckAndSetGroundState();

                        HitGroundEffects(false);
                        player.CanControlMovement(true);
                        player.SetGravity(true);
                    }
                }
            }
            StopStompParticle();
            ScreenEffectController.Instance.DeactivateStompPostProcess();
            stompingSoundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        }
    }

    /// <summary>
    /// Chooses one of three outcomes, in this order. If Stomp is held, velocity.y is 2 *
    /// jumpForceAfterStomp (40) and dash and double jump are refreshed. If continueMovement is
    /// true, velocity.y is -2 so the fall continues. Otherwise velocity.y is a normal bounce of 20.
    /// All three play the smash particle, shockwaves and camera shake.
    /// </summary>
    void HitGroundEffects(bool continueMovement)
    {
        if (playerInput.GetButton("Stomp"))
        {
            velocity.y = jumpForceAfterStomp * 2;
            player.SetPlayerState(Player.PlayerState.STOMPJUMP);

            player.SetDashReady();
            player.SetDoubleJumpReady();

            PlayAudio(stompJumpSound);
        }
        else if (continueMovement)
        {
            velocity.y = -2f;
            player.SetPlayerState(Player.PlayerState.FALLINGSTILL);

            PlayAudio(stompHitGroundSound);
        }
        else
        {
            velocity.y = jumpForceAfterStomp;
            player.SetPlayerState(Player.PlayerState.STOMPJUMP);

            PlayAudio(stompHitGroundSound);
        }

        particleController.PlayParticle(PlayerParticleController.PlayerParticles.SMASHGROUND);
        ScreenEffectController.Instance.PlayShockwaves(transform.position);
        Com.LuisPedroFonseca.ProCamera2D.ProCamera2DShake.Instance.Shake("SmallExplosion");
    }

    IEnumerator ChangePlayerStateAtEndOfFrame(Player.PlayerState playerState)
    {
        // Defers the state change until the end of the frame, after this frame's other updates.
        yield return new WaitForEndOfFrame();
        player.SetPlayerState(playerState);
    }

    IEnumerator SetStompingFalseAtEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        isStomping = false;
    }

    /// <summary>
    /// The destroyable object is hit whenever the player is grounded on one, even on a teleport.
    /// The return value is true only when grounded and not on a teleport.
    /// </summary>
    bool playerHitsGround()
    {
        if (player.controller.collisions.below && player.controller.collisions.destroyableObject != null)
        {
            // Passes the contact point and the force StompSpeed * 10 to the object.
            player.controller.collisions.destroyableObject.HitDestroyableObject(player.controller.collisions.hitPosition, StompSpeed * 10f);
            playerDash.SetDashReady();
            playerJump.SetDoubleJumpReady();
        }
        return player.controller.collisions.below && !player.IsOnTeleport();
    }

    void PlayStompParticle()
    {
        // A missing particle controller is skipped here, but HitGroundEffects calls it without
        // such a check.
        if (particleController != null)
        {
            particleController.PlayParticle(PlayerParticleController.PlayerParticles.STOMP);
        }
    }

    void StopStompParticle()
    {
        if (particleController != null)
        {
            particleController.StopParticle(PlayerParticleController.PlayerParticles.STOMP);
        }
    }

    public bool IsStomping()
    {
        return isStomping;
    }

    /// <summary>
    /// StopAllCoroutines also cancels a pending SetStompingFalseAtEndOfFrame, so isStomping is
    /// cleared directly. Gravity, movement control and ActionIsActive are not touched here.
    /// </summary>
    public void Reset()
    {
        StopAllCoroutines();
        StopStompParticle();
        isStomping = false;
        stompTimer = 0;
        stompState = StompState.READY;
        stompingSoundInstance.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);

        ScreenEffectController.Instance.DeactivateStompPostProcess();
    }
}
