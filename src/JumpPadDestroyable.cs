/*
 * A floor jump pad that launches a grounded player once, then turns off its collider, explodes and
 * respawns after a delay. isActive gates Update; it starts false and is set only by
 * RestartToStartPosition, which runs from Show for this pad's room and at the end of
 * WaitAndRespawn. Launch clears isActive and starts WaitAndRespawn, which waits out the launch
 * animation, plays particles and the explode sound, hides the graphics, waits respawnTime and then
 * restores the pad. Hide deactivates the whole object for other rooms.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Spine.Unity;
using Com.LuisPedroFonseca.ProCamera2D;

public class JumpPadDestroyable : MonoBehaviour, IActiveObject {

    public Vector2 LaunchSpeed = new Vector2(0f, 15f);

    public AnimationReferenceAsset idleAnimation;
    public AnimationReferenceAsset launchAnimation;

    [SerializeField] private GameObject jumpPadGraphics;
    [SerializeField] private float respawnTime = 4f;
    [SerializeField] private bool pushPlayerToDirection;
    [SerializeField] private float pushTime = 0.5f;
    [SerializeField] private Collider2D platformCollider;

    [Header("Audio")]
    [SerializeField] private FMODUnity.StudioEventEmitter launchSoundEvent;
    [SerializeField] private FMODUnity.StudioEventEmitter explodeSoundEvent;

    private bool playerOnPlatform;
    private SkeletonAnimation skeletonAnimation;
    private ParticleSystem particleSystem;
    private string levelIndex;
    private bool isActive;

    private void Start() {
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        particleSystem = GetComponentInChildren<ParticleSystem>();
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
    }

    private void Update() {
        /* If player is on jump pad and player is not in jumppad state */
        if (isActive && playerOnPlatform && Player.Instance.playerState != Player.PlayerState.JUMPPAD) {
            /* Jump the player when standing on platform, only when normal platform */
            if (Player.Instance.controller.collisions.below) {
                Launch();            
            }
        }
    }

    private void Launch() {
        Player.Instance.AddVelocity(LaunchSpeed);

        /* When normal jumppad and player is stomping */
        if (Player.Instance.IsStomping()) {
            Player.Instance.StopStomp();
            Player.Instance.AddVelocity(LaunchSpeed * 1.25f);
        }
        
        Player.Instance.SetPlayerState(Player.PlayerState.JUMPPAD);
        Player.Instance.SetDashReady();
        StartCoroutine(WaitAndSetDoubleJumpReady(0.2f));
        Player.Instance.RumbleController(0, 0.4f, 0.1f);
        PlayScreenshake();
        launchSoundEvent.Play();
        skeletonAnimation.AnimationState.SetAnimation(0, launchAnimation.name, false); 

        if (pushPlayerToDirection) {
            Player.Instance.SetForcedVelocity(LaunchSpeed);
            StartCoroutine(PlayerNotInControlForSeconds(pushTime));
        }

        // Clearing isActive and the collider prevents repeated launches until the respawn restores
        // both.
        isActive = false;
        platformCollider.enabled = false;

        StartCoroutine(WaitAndRespawn(respawnTime));
    }

    private IEnumerator PlayerNotInControlForSeconds(float seconds) {
        Player.Instance.CanControlMovement(false);
        yield return new WaitForSeconds(seconds);
        Player.Instance.CanControlMovement(true);
    }

    private IEnumerator WaitAndSetDoubleJumpReady(float seconds) {
        Player.Instance.ResetDoubleJump();
        yield return new WaitForSeconds(seconds);
        Player.Instance.SetDoubleJumpReady();
    }

    private IEnumerator WaitAndRespawn(float seconds) {
        // The first wait lasts as long as the launch animation, so the explosion follows it; with
        // 0.5 seconds and a respawnTime of 4, the pad returns 4.5 seconds after launch.
        yield return new WaitForSeconds(launchAnimation.Animation.Duration);
        PlayParticles();
        explodeSoundEvent.Play();
        jumpPadGraphics.SetActive(false);
        yield return new WaitForSeconds(seconds);
        // Movement control is handed back before the pad resets.
        Player.Instance.CanControlMovement(true);
        RestartToStartPosition();
    }

    private void PlayScreenshake() {
        ProCamera2DShake.Instance.Shake("JumpPadShake");
    }

    private void PlayParticles() {
        if (particleSystem != null) {
            particleSystem.Play();
        }
    }

    private void StopParticles() {
        if (particleSystem != null) {
            particleSystem.Stop();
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
        // Entering this pad's room cancels any pending respawn or push, stops the particles and
        // restores the pad at once.
        if (roomID == levelIndex) {
            StopAllCoroutines();
            StopParticles();
            RestartToStartPosition();
        }
    }

    public void Hide(string roomID) {
        if (roomID != levelIndex) {
            // Deactivating the GameObject also halts its coroutines; RestartToStartPosition
            // activates it again.
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Undoes everything Launch and WaitAndRespawn changed: object and graphics active, isActive
    /// set, idle animation looping and collider on.
    /// </summary>
    public void RestartToStartPosition() {
        gameObject.SetActive(true);
        jumpPadGraphics.SetActive(true);
        isActive = true;
        skeletonAnimation.AnimationState.SetAnimation(0, idleAnimation.name, true);
        platformCollider.enabled = true;
    }

}
