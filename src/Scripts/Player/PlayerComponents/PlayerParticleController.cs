/*
 * Plays the player's particle effects. Each frame, Update keeps two looping effects in step with
 * the player's state: run dust while grounded in RUN and not on a teleport, and wall-slide dust
 * while in WALLSLIDE on a wall that is not moving. The other effects are one-shots requested
 * through PlayParticle with a PlayerParticles value, some mirrored or offset by the facing
 * direction. StopParticle ends the load-dash, stomp and tap effects early.
 */
using UnityEngine;

public class PlayerParticleController : MonoBehaviour {
    public ParticleSystem RunParticles;
    public ParticleSystem TapParticles;
    public ParticleSystem[] DashParticles;
    public ParticleSystem[] PowerDashParticles;
    public ParticleSystem[] DashChargedParticles;
    public ParticleSystem LoadDashParticles;
    public ParticleSystem DashResetParticles;
    public ParticleSystem StompParticles;
    public ParticleSystem SmashParticles;
    public ParticleSystem[] JumpParticles;
    public ParticleSystem[] HitGroundParticles;

    public ParticleSystem[] WallJumpParticles;
    public ParticleSystem WallSlideParticles;

    public ParticleSystem[] DoubleJumpParticles;
    public ParticleSystem DashJumpParticles;
    public ParticleSystem[] DieParticles;
    public ParticleSystem[] SpawnParticles;
    public ParticleSystem[] NewSkillParticles;
    public ParticleSystem NewSkillBuildUpParticles;

    /// <summary>
    /// Both are fetched from the same GameObject at Start and are read by the per-frame checks.
    /// </summary>
    private Controller2D controller;
    private Player player;

    /// <summary>
    /// Selectors for PlayParticle and StopParticle. A value maps to one system, to an array of
    /// systems, or, for RUN, to a single TapParticles burst rather than RunParticles.
    /// </summary>
    public enum PlayerParticles {
        RUN,
        DASH,
        POWERDASH,
        LOADDASH,
        DASHRESET,
        STOMP,
        JUMP,
        HITGROUND,
        DIE,
        SPAWN,
        NEWSKILL,
        NEWSKILLBUILDUP,
        WALLJUMP,
        WALLSLIDE,
        DASHCHARGED,
        DOUBLEJUMP,
        DASHJUMP,
        SMASHGROUND
    }

    private void Start() {
        player = GetComponent<Player>();
        controller = GetComponent<Controller2D>();
    }

    private void Update() {
        DoRunParticles();
        DoWallSlideParticles();
    }

    private void DoRunParticles() {
        if (RunParticles != null) {
            if (controller.collisions.below && player.playerState == Player.PlayerState.RUN && !player.IsOnTeleport()) {
                // The isEmitting checks call Play and Stop only when the condition changes, not on
                // every frame.
                if (!RunParticles.isEmitting) RunParticles.Play();
            }
            else {
                if (RunParticles.isEmitting) RunParticles.Stop();
            }
        }
    }

    private void DoWallSlideParticles() {
        if (WallSlideParticles != null) {
            if (player.playerState == Player.PlayerState.WALLSLIDE && !player.controller.collisions.onMovingWall) {
                if (!WallSlideParticles.isEmitting) {
                    // The effect is placed 0.2 units toward the facing side only when emission
                    // starts, so it stays there for the rest of the slide.
                    WallSlideParticles.transform.localPosition = new Vector3(player.GetFaceDir() * 0.2f, 0, 0);
                    WallSlideParticles.Play();
                }
            }
            else {
                if (WallSlideParticles.isEmitting) WallSlideParticles.Stop();
            }
        }
    }

    public void PlayParticle(PlayerParticles playerParticles) {
        switch (playerParticles) {
            case PlayerParticles.RUN:
                if (TapParticles != null) {
                    // RUN emits exactly one particle from TapParticles and does not touch the
                    // looping RunParticles.
                    TapParticles.Emit(1);
                }
                break;
            case PlayerParticles.DASH:
                PlayParticles(DashParticles);
                break;
            case PlayerParticles.POWERDASH:
                PlayParticles(PowerDashParticles);
                break;
            case PlayerParticles.DASHCHARGED:
                PlayParticles(DashChargedParticles);
                break;
            case PlayerParticles.LOADDASH:
                if (LoadDashParticles != null && !LoadDashParticles.isPlaying) {
                    // An x scale of 1 or -1 mirrors the effect to the facing direction. The
                    // isPlaying check ignores requests while the effect is already running.
                    LoadDashParticles.transform.localScale = new Vector3(player.GetFaceDir(), 1, 1);
                    LoadDashParticles.Play();
                }

                break;
            case PlayerParticles.DASHRESET:
                if (DashResetParticles != null && !DashResetParticles.isPlaying) {
                    DashResetParticles.transform.localScale = new Vector3(player.GetFaceDir(), 1, 1);
                    DashResetParticles.Play();
                }

                break;
            case PlayerParticles.STOMP:
                if (StompParticles != null && !StompParticles.isPlaying) {
                    StompParticles.Play();
                }

                break;
            case PlayerParticles.SMASHGROUND:
                if (SmashParticles != null && !SmashParticles.isPlaying) {
                    SmashParticles.Play();
                }

                break;
            case PlayerParticles.JUMP:
                // The array overload with a position first resets each system's local position;
                // Vector2.zero puts them back at the player's origin.
                PlayParticles(JumpParticles, Vector2.zero);
                break;
            case PlayerParticles.WALLJUMP:
                // The Vector3 offset converts to the Vector2 parameter and places the wall-jump
                // particles 0.5 units toward the facing side.
                PlayParticles(WallJumpParticles, new Vector3(player.GetFaceDir() * 0.5f, 0, 0));
                break;
            case PlayerParticles.DOUBLEJUMP:
                PlayParticles(DoubleJumpParticles, Vector2.zero);
                break;
            case PlayerParticles.DASHJUMP:
                DashJumpParticles.Play();
                break;
            case PlayerParticles.HITGROUND:
                PlayParticles(HitGroundParticles);
                break;
            case PlayerParticles.DIE:
                PlayParticles(DieParticles);
                break;
            case PlayerParticles.SPAWN:
                PlayParticles(SpawnParticles);
                break;
            case PlayerParticles.NEWSKILL:
                PlayParticles(NewSkillParticles);
                break;
            case PlayerParticles.NEWSKILLBUILDUP:
                if (NewSkillBuildUpParticles != null) NewSkillBuildUpParticles.Play();
                break;
        }
    }

    public void StopParticle(PlayerParticles playerParticles) {
        // Only LOADDASH, STOMP and RUN have any effect here; every other value is ignored.
        if (LoadDashParticles != null && playerParticles == PlayerParticles.LOADDASH) {
            LoadDashParticles.Stop();
        }

        if (StompParticles != null && playerParticles == PlayerParticles.STOMP) {
            StompParticles.Stop();
            // Clear also removes particles that are already alive, so the stomp effect vanishes at
            // once instead of fading out.
            StompParticles.Clear();
        }

        if (TapParticles != null) {
            switch (playerParticles) {
                case PlayerParticles.RUN:
                    TapParticles.Stop();
                    break;
            }
        }
    }

    /// <summary>
    /// Plays every system in the array at its current position.
    /// </summary>
    private void PlayParticles(ParticleSystem[] particles) {
        foreach (var particle in particles) {
            particle.Play();
        }
    }

    /// <summary>
    /// Moves each system to the given local position before playing it.
    /// </summary>
    private void PlayParticles(ParticleSystem[] particles, Vector2 position) {
        foreach (var particle in particles) {
            particle.transform.localPosition = position;
            particle.Play();
        }
    }
}
