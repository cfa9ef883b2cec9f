/*
 * Launches the player while they are inside the pad's trigger: a floor pad fires when the player
 * is grounded, and a wall pad fires when they are airborne and touching a side. Launch adds
 * velocity and switches the player to the JUMPPAD state, which stops Update from firing again
 * until that state changes; it also plays rumble, shake, particles, sound and animation.
 * Coroutines briefly hold back double jump and, on push pads, movement control, and Show and Hide
 * cancel them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Spine.Unity;
using Com.LuisPedroFonseca.ProCamera2D;

public class JumpPad : MonoBehaviour, IActiveObject {

    /// <summary>
    /// Added to the player's velocity on every launch; the dash and stomp bonuses are also scaled
    /// from it.
    /// </summary>
    public Vector2 LaunchSpeed = new Vector2(0f, 15f);

    public AnimationReferenceAsset idleAnimation;
    public AnimationReferenceAsset launchAnimation;

    [FMODUnity.EventRef] public string launchSound;

    [SerializeField] private bool pushPlayerToDirection;
    [SerializeField] private bool wallJumpPad;
    [SerializeField] private float pushTime = 0.5f;

    private bool playerOnPlatform;
    private SkeletonAnimation skeletonAnimation;
    private ParticleSystem particleSystem;
    private string levelIndex;

    private void Start() {
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        particleSystem = GetComponentInChildren<ParticleSystem>();
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
    }

    private void Update() {
        /* If player is on jump pad and player is not in jumppad state */
        if (playerOnPlatform && Player.Instance.playerState != Player.PlayerState.JUMPPAD) {
            /* Jump the player when standing on platform, only when normal platform */
            if (!wallJumpPad && Player.Instance.controller.collisions.below) {
                Launch();
            /* If wallJumppad, player must be on wall to trigger it */
            } else if (wallJumpPad && !Player.Instance.controller.collisions.below) {
                if (Player.Instance.controller.collisions.right || Player.Instance.controller.collisions.left) {
                    Launch();
                }
            }
        }
    }

    private void Launch() {
        Player.Instance.AddVelocity(LaunchSpeed);

        // A dashing player on a wall pad gets LaunchSpeed plus twice that, so (0, 15) adds 45 in
        // total; a stomping player on a floor pad gets 15 + 18.75 = 33.75, and the stomp ends.
        if (wallJumpPad && Player.Instance.IsDashing()) {
            Player.Instance.AddVelocity(LaunchSpeed * 2);

            /* When normal jumppad and player is stomping */
        } else if (!wallJumpPad && Player.Instance.IsStomping()) {
            Player.Instance.StopStomp();
            Player.Instance.AddVelocity(LaunchSpeed * 1.25f);
        }

        // The dash is stopped and then made ready again right after the state switch.
        Player.Instance.StopDash();
        Player.Instance.SetPlayerState(Player.PlayerState.JUMPPAD);
        Player.Instance.SetDashReady();
        Player.Instance.RumbleController(0, 0.4f, 0.2f);
        // Double jump is reset now and given back 0.2 seconds later.
        StartCoroutine(WaitAndSetDoubleJumpReady(0.2f));
        PlayScreenshake();
        PlayParticles();
        AudioUtils.Play(launchSound, transform.position);
        skeletonAnimation.AnimationState.SetAnimation(0, launchAnimation.name, false);
        // The idle animation is queued behind the one-shot launch animation rather than replacing
        // it.
        skeletonAnimation.AnimationState.AddAnimation(0, idleAnimation.name, false, 0);

        // Push pads also force LaunchSpeed as the player's velocity and take movement control away
        // for pushTime seconds.
        if (pushPlayerToDirection) {
            Player.Instance.SetForcedVelocity(LaunchSpeed);
            if (Player.Instance.IsPlayerState(Player.PlayerState.DASH) || Player.Instance.IsPlayerState(Player.PlayerState.SHORTDASH)) {
                Player.Instance.SetForcedVelocity(LaunchSpeed * 2);
            }

            StartCoroutine(PlayerNotInControlForSeconds(pushTime));
        }
    }

    private IEnumerator PlayerNotInControlForSeconds(float seconds) {
        Player.Instance.CanControlMovement(false);
        yield return new WaitForSeconds(seconds);
        Player.Instance.CanControlMovement(true);
    }

    private IEnumerator WaitAndSetDoubleJumpReady(float seconds) {
        // The jump input buffer is cleared both before and after the wait.
        Player.Instance.ResetDoubleJump();
        Player.Instance.StopJumpInputBuffer();
        yield return new WaitForSeconds(seconds);
        Player.Instance.StopJumpInputBuffer();
        Player.Instance.SetDoubleJumpReady();
    }

    private void PlayScreenshake() {
        // Stopping the current shake first lets a new launch restart the effect.
        ProCamera2DShake.Instance.StopShaking();
        ProCamera2DShake.Instance.Shake("JumpPadShake");
    }

    private void PlayParticles() {
        if (particleSystem != null) {
            particleSystem.Play();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("Player")) {
            playerOnPlatform = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision) {
        if (collision.CompareTag("Player")) {
            playerOnPlatform = false;
        }
    }

    /* IActiveObject interface methods */

    public void Show(string roomID) {
        if (roomID == levelIndex) {
            // Show for this pad's room and Hide for any other room both cancel this pad's pending
            // coroutines.
            StopAllCoroutines();
        }
    }

    public void Hide(string roomID) {
        if (roomID != levelIndex) {
            StopAllCoroutines();
        }
    }

    public void RestartToStartPosition() { }
}
