/*
 * A bounce pad that launches the player away from its own centre. Trigger callbacks set
 * playerOnPlatform, and Update fires Launch once the player touches a surface on any side and is
 * not already in the JUMPPAD state. Launch clears the player's dash and stomp, applies a forced
 * velocity and plays feedback. It then starts a coroutine that briefly freezes time, keeps
 * movement control off for pushTime, and hands control back with a burst acceleration. Show and
 * Hide stop that coroutine when rooms change.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using FMODUnity;
using Spine.Unity;
using System.Collections;
using UnityEngine;

public class Bumper : MonoBehaviour, IActiveObject
{
    [SerializeField]
    private float launchForce = 10f;

    [SerializeField]
    private float pushTime = 1.5f;

    [SerializeField]
    private AnimationReferenceAsset idleAnimation;

    [SerializeField]
    private AnimationReferenceAsset launchAnimation;

    [EventRef]
    [SerializeField]
    private string launchSound;

    [SerializeField]
    private float maxBurstDistance = 50f;

    private Vector2 launchDirection;

    private bool playerOnPlatform = false;

    private SkeletonAnimation skeletonAnimation;

    private ParticleSystem particleSystem;

    string levelIndex;

    void Start()
    {
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        particleSystem = GetComponentInChildren<ParticleSystem>();
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
    }

    private void Update()
    {
        // The JUMPPAD check keeps a launch from repeating every frame while the player is still
        // inside the trigger after being launched. A collision flag on any side is needed before
        // it fires.
        if (playerOnPlatform && Player.Instance.playerState != Player.PlayerState.JUMPPAD)
            if (Player.Instance.controller.collisions.below || Player.Instance.controller.collisions.right || Player.Instance.controller.collisions.left || Player.Instance.controller.collisions.above)
                Launch();
    }

    void Launch()
    {
        GetLaunchDirection();
        // launchDirection is a unit vector, so the force magnitude is launchForce; a player
        // directly above gives (0,1) * 10 = (0,10).
        Vector2 forceToApply = launchForce * launchDirection;
        if (Player.Instance.IsPlayerState(Player.PlayerState.DASH) || (Player.Instance.IsPlayerState(Player.PlayerState.SHORTDASH)))
            forceToApply = new Vector2(forceToApply.x * 2f, forceToApply.y);
        Player.Instance.StopDash();
        Player.Instance.StopStomp();
        Player.Instance.SetPlayerState(Player.PlayerState.JUMPPAD);
        Player.Instance.SetDashReady();
        Player.Instance.SetDoubleJumpReady();
        Player.Instance.RumbleController(0, 0.4f, 0.2f);
        PlayScreenshake();
        PlayParticles();
        AudioUtils.Play(launchSound, transform.position);

        if (skeletonAnimation != null)
            skeletonAnimation.AnimationState.SetAnimation(0, launchAnimation.name, false);
        if (skeletonAnimation != null)
            skeletonAnimation.AnimationState.AddAnimation(0, idleAnimation.name, true, 0f);
        
        Player.Instance.SetForcedVelocity(forceToApply);
        StartCoroutine(PlayerNotInControlForSeconds(pushTime));
    }

    void GetLaunchDirection()
    {
        // The direction points from the bumper's centre to the player and is divided by its own
        // length.
        Vector3 force = Player.Instance.transform.position - transform.position;
        float mag = force.magnitude;
        launchDirection = (Vector2)(force / mag);
    }


    IEnumerator PlayerNotInControlForSeconds(float seconds)
    {
        Player.Instance.CanControlMovement(false);
        // This is about 50 ms of real-time hit-stop. WaitForSecondsRealtime is needed because a
        // scaled wait would never end while timeScale is 0.
        Time.timeScale = 0;
        yield return new WaitForSecondsRealtime(0.05f);
        Time.timeScale = 1;
        // pushTime is counted in scaled time, after the freeze.
        yield return new WaitForSeconds(seconds);
        Player.Instance.StartJumpBurstAcceleration(launchDirection.x, maxBurstDistance);
        Player.Instance.CanControlMovement(true);
    }

    void PlayScreenshake()
    {
        ProCamera2DShake.Instance.StopShaking();
        ProCamera2DShake.Instance.Shake("JumpPadShake");
    }

    void PlayParticles()
    {
        if (particleSystem != null)
            particleSystem.Play();
    }

    #region Triggers

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
            playerOnPlatform = true;
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
            playerOnPlatform = false;
    }

    #endregion Triggers

    #region Gameplay interface

    public void Show(string roomID)
    {
        if (roomID == levelIndex)
        {
            // Ends any running control lockout coroutine before idling again.
            StopAllCoroutines();
            if (skeletonAnimation != null)
                skeletonAnimation.AnimationState.AddAnimation(0, idleAnimation.name, true, 0f);
        }
    }

    public void Hide(string roomID)
    {
        if (roomID != levelIndex)
            StopAllCoroutines();
    }

    public void RestartToStartPosition()
    { }

    #endregion Gameplay interface
}
