/*
 * Launcher that catches the player on contact and pins them to its position for launchLoadTime
 * while stick input chooses a direction. It then fires them off and stays dormant until a respawn
 * delay ends. Trigger starts the sequence, Update pins and re-aims each frame while loading,
 * WaitAndLaunch locks the aim and applies the launch, and WaitAndRespawn re-arms the launcher. The
 * allowed directions depend on whether it is mounted at the bottom, left or right. It registers
 * with the GameManager's active objects so that Show and Hide enable it only for its parent
 * Checkpoint's room.
 */
using FMODUnity;
using System.Collections;
using Com.LuisPedroFonseca.ProCamera2D;
using UnityEngine;
using Spine.Unity;

public class JumpBurst : MonoBehaviour, IActiveObject
{
    public enum BurstPosition { BOTTOM, LEFT, RIGHT }

    [SerializeField]
    private ParticleSystem launchParticles;
    [SerializeField]
    private ParticleSystem lockedParticles;

    [SerializeField]
    private AnimationReferenceAsset idleAnimation;
    [SerializeField]
    private AnimationReferenceAsset idle2Animation;
    [SerializeField]
    private AnimationReferenceAsset aimDownAnimation;
    [SerializeField]
    private AnimationReferenceAsset aimLeftAnimation;
    [SerializeField]
    private AnimationReferenceAsset aimUpAnimation;
    [SerializeField]
    private AnimationReferenceAsset aimLockedAnimation;
    [SerializeField]
    private AnimationReferenceAsset launchDownAnimation;
    [SerializeField]
    private AnimationReferenceAsset launchLeftAnimation;
    [SerializeField]
    private AnimationReferenceAsset launchUpAnimation;
    [SerializeField]
    private AnimationReferenceAsset respawnAnimation;
    [SerializeField]
    private Transform arrowBone;
    [SerializeField]
    private BurstPosition burstPosition;

    [SerializeField]
    private float launchSpeed = 25f;
    [SerializeField]
    private float launchLoadTime = 0.25f;
    [SerializeField]
    private float pushTime = 0.25f;
    [SerializeField]
    private float respawnDuration = 2f;
    [SerializeField]
    private float maxBurstDistance = 5f;

    [Header("Audio")]
    [SerializeField]
    private StudioEventEmitter grabSound;
    [SerializeField]
    private StudioEventEmitter launchSound;

    /// <summary>
    /// The current aim. Vector2.zero means no direction has been chosen yet, which makes
    /// SetJumpDirection fall back to the default for its mount side.
    /// </summary>
    private Vector2 jumpDirection;

    private SkeletonAnimation skeletonAnimation;
    private Collider2D collider2d;

    private AnimationReferenceAsset aimAnimation;
    private AnimationReferenceAsset launchAnimation;

    /// <summary>
    /// active spans from grab to the end of respawn, loading spans from grab to launch, and locked
    /// covers the last 0.05 s before launch, when aiming is frozen.
    /// </summary>
    private bool active;
    private bool loading;
    private bool locked;
    private bool isRespawning;

    private string levelIndex;

    // Use this for initialization
    void Start ()
    {
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        collider2d = GetComponent<Collider2D>();

        // Requires a Checkpoint on a parent; its room ID is compared in Show and Hide.
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();

        GameManager.Instance.activeObjects.Add(this);

        aimAnimation = aimLeftAnimation;
        launchAnimation = launchLeftAnimation;
    }
	
	// Update is called once per frame
	void Update () {
        if (loading)
        {
            // Re-sets the player's position every frame while loading, so the player stays at the
            // launcher until launch.
            Player.Instance.SetPlayerPosition(transform.position);

            if (!locked)
            {
                jumpDirection = SetJumpDirection();

                // Restarts the aim animation only when a different one is displayed, so it is not
                // reset every frame.
                if (skeletonAnimation.AnimationName != aimAnimation.name)
                {
                    skeletonAnimation.AnimationState.SetAnimation(0, aimAnimation, false);
                }
            }
        }
	}

    public void Trigger ()
    {
        // Ignored while already in use, while respawning, or when the player is dying.
        if (!active && !isRespawning && !Player.Instance.IsPlayerState(Player.PlayerState.DIE))
        {
            active = true;
            loading = true;
            locked = false;

            Player.Instance.SetPlayerState(Player.PlayerState.JUMPBURST);
            Player.Instance.ActionIsActive = true;

            // Zeroing velocity and snapping to the centre keep incoming momentum from carrying
            // into the launch.
            Player.Instance.SetVelocity(Vector2.zero);
            Player.Instance.SetPlayerPosition(transform.position);

            ProCamera2DShake.Instance.Shake("SmallShake");

            grabSound.Play();

            StartCoroutine(WaitAndLaunch(launchLoadTime));
        }
    }

    IEnumerator WaitAndLaunch(float waitTime)
    {
        // With launchLoadTime 0.25, the aim follows input for 0.2 s, then is frozen for the final
        // 0.05 s while the locked particles play before release.
        yield return new WaitForSeconds(waitTime - 0.05f);

        locked = true;
        lockedParticles.Play();

        yield return new WaitForSeconds(0.05f);

        loading = false;

        Player.Instance.UseForcedFaceDir(false);
        Player.Instance.ActionIsActive = false;

        // Velocity is launchSpeed times the unit direction. A bottom mount with the stick held
        // right gives (1,1) normalized, about (0.707, 0.707), which times 25 is about (17.7,
        // 17.7).
        Player.Instance.SetVelocity(launchSpeed * jumpDirection);
        Player.Instance.StartJumpBurstAcceleration(jumpDirection.x, maxBurstDistance);

        Player.Instance.SetPlayerState(Player.PlayerState.JUMPPAD);
        // Dash and double jump are refreshed so the player can use both after being launched.
        Player.Instance.SetDashReady();
        Player.Instance.SetDoubleJumpReady();

        ProCamera2DShake.Instance.Shake("SmallExplosion");

        launchParticles.Play();
        launchSound.Play();

        skeletonAnimation.AnimationState.SetAnimation(0, launchAnimation, false);
        // The launch animation plays once, then the second idle loops until respawn.
        skeletonAnimation.AnimationState.AddAnimation(0, idle2Animation, true, 0f);

        // Both coroutines run in parallel: movement control returns after pushTime, while the
        // launcher stays dormant for respawnDuration.
        StartCoroutine(PlayerNotInControlForSeconds(pushTime));
        StartCoroutine(WaitAndRespawn());
    }

    IEnumerator PlayerNotInControlForSeconds(float seconds)
    {
        Player.Instance.CanControlMovement(false);
        yield return new WaitForSeconds(seconds);
        Player.Instance.CanControlMovement(true);
    }

    IEnumerator WaitAndRespawn()
    {
        // Disabling the collider stops new triggers during the cooldown; active also stays true
        // until the wait ends.
        collider2d.enabled = false;
        isRespawning = true;

        yield return new WaitForSeconds(respawnDuration);

        active = false;
        isRespawning = false;
        jumpDirection = Vector2.zero;
        collider2d.enabled = true;

        skeletonAnimation.AnimationState.SetAnimation(0, respawnAnimation, false);
        skeletonAnimation.AnimationState.AddAnimation(0, idleAnimation, true, 0f);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            Trigger();
        }
    }

    private void PlaySound(string soundName)
    {
        AudioUtils.Play(soundName, transform.position);
    }

    private Vector2 SetJumpDirection()
    {
        // Raw axes are normalized, so the 0.4 thresholds act on direction, not magnitude. Full
        // diagonal input (0.707, 0.707) passes both thresholds, while (0.3, 0.95) counts as
        // straight up on a bottom mount.
        Vector2 input = new Vector2(Player.Instance.playerInput.GetAxisRaw("Move Horizontal"), Player.Instance.playerInput.GetAxisRaw("Move Vertical")).normalized;
        float angle = Vector2.SignedAngle(input, Vector2.up);

        if (burstPosition == BurstPosition.BOTTOM)
        {
            // With no stick input the previous aim is kept; only when no aim exists yet does it
            // fall back to the default.
            if (input == Vector2.zero)
            {
                if (jumpDirection == Vector2.zero)
                {
                    aimAnimation = aimLeftAnimation;
                    launchAnimation = launchLeftAnimation;

                    arrowBone.localRotation = Quaternion.Euler(0f, 0f, 180f);

                    return Vector2.up;
                }
                return jumpDirection;
            }
            else
            {
                // On a bottom mount, horizontal input picks up-right, up-left or straight up.
                if (input.x >= 0.4f)
                {
                    aimAnimation = aimUpAnimation;
                    launchAnimation = launchUpAnimation;

                    arrowBone.localRotation = Quaternion.Euler(0f, 0f, 130f);

                    return new Vector2(1f, 1f).normalized;
                }
                else if (input.x <= -0.4f)
                {
                    aimAnimation = aimDownAnimation;
                    launchAnimation = launchDownAnimation;

                    arrowBone.localRotation = Quaternion.Euler(0f, 0f, 210f);

                    return new Vector2(-1f, 1f).normalized;
                }
                else
                {
                    aimAnimation = aimLeftAnimation;
                    launchAnimation = launchLeftAnimation;

                    arrowBone.localRotation = Quaternion.Euler(0f, 0f, 180f);

                    return Vector2.up;
                }
            }
        }
        else if (burstPosition == BurstPosition.RIGHT)
        {
            // On a right mount, the player is forced to face right and every launch goes toward
            // negative x.
            Player.Instance.SetFaceDir(1);
            Player.Instance.UseForcedFaceDir(true);

            if (input == Vector2.zero)
            {
                if (jumpDirection == Vector2.zero)
                {
                    aimAnimation = aimLeftAnimation;
                    launchAnimation = launchLeftAnimation;

                    arrowBone.localRotation = Quaternion.Euler(0f, 0f, 180f);

                    return new Vector2(-1f, 0.2f).normalized;
                }
                return jumpDirection;
            }
            else
            {
                if (input.y >= 0.4f)
                {
                    aimAnimation = aimUpAnimation;
                    launchAnimation = launchUpAnimation;

                    arrowBone.localRotation = Quaternion.Euler(0f, 0f, 130f);

                    return new Vector2(-1f, 1f).normalized;
                }
                else if (input.y <= -0.4f)
                {
                    aimAnimation = aimDownAnimation;
                    launchAnimation = launchDownAnimation;

                    arrowBone.localRotation = Quaternion.Euler(0f, 0f, 210f);

                    // (-1, -0.8) normalized is about (-0.781, -0.625), and the neutral (-1, 0.2)
                    // is about (-0.981, 0.196).
                    return new Vector2(-1f, -0.8f).normalized;
                }
                else
                {
                    aimAnimation = aimLeftAnimation;
                    launchAnimation = launchLeftAnimation;

                    arrowBone.localRotation = Quaternion.Euler(0f, 0f, 180f);

                    return new Vector2(-1f, 0.2f).normalized;
                }
            }
        }
        else if (burstPosition == BurstPosition.LEFT)
        {
            // A left mount mirrors the right one toward positive x. It pairs up input with the
            // down animation and the 210 degree arrow, and down input with the up animation and
            // the 130 degree arrow.
            Player.Instance.SetFaceDir(-1);
            Player.Instance.UseForcedFaceDir(true);

            if (input.y == 0 && input.x == 0)
            {
                if (jumpDirection == Vector2.zero)
                {
                    aimAnimation = aimLeftAnimation;
                    launchAnimation = launchLeftAnimation;

                    arrowBone.localRotation = Quaternion.Euler(0f, 0f, 180f);

                    return new Vector2(1f, 0.2f).normalized;
                }
                return jumpDirection;
            }
            else
            {
                if (input.y >= 0.4f)
                {
                    aimAnimation = aimDownAnimation;
                    launchAnimation = launchDownAnimation;

                    arrowBone.localRotation = Quaternion.Euler(0f, 0f, 210f);

                    return new Vector2(1f, 1f).normalized;
                }
                else if (input.y <= -0.4f)
                {
                    aimAnimation = aimUpAnimation;
                    launchAnimation = launchUpAnimation;

                    arrowBone.localRotation = Quaternion.Euler(0f, 0f, 130f);

                    return new Vector2(1f, -0.8f).normalized;
                }
                else
                {
                    aimAnimation = aimLeftAnimation;
                    launchAnimation = launchLeftAnimation;

                    arrowBone.localRotation = Quaternion.Euler(0f, 0f, 180f);

                    return new Vector2(1f, 0.2f).normalized;
                }
            }
        }

        // Reached only for a value outside the three BurstPosition members.
        return Vector2.zero;
    }

    /// <summary>
    /// Full reset: reactivates the object, cancels any pending launch or respawn coroutine and
    /// returns to looping idle with no aim.
    /// </summary>
    public void Spawn()
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        collider2d.enabled = true;

        active = false;
        loading = false;
        isRespawning = false;
        jumpDirection = Vector2.zero;

        skeletonAnimation.AnimationState.SetAnimation(0, idleAnimation, true);
    }

    /// <summary>
    /// Only a launcher whose parent room matches spawns; others are left as they are.
    /// </summary>
    public void Show(string roomID)
    {
        if (levelIndex == roomID)
        {
            Spawn();
        }
    }

    /// <summary>
    /// Launchers outside the given room are deactivated, which cancels their coroutines.
    /// </summary>
    public void Hide(string roomID)
    {
        if (levelIndex != roomID)
        {
            StopAllCoroutines();
            gameObject.SetActive(false);
        }
    }

    public void RestartToStartPosition()
    {
    }
}
