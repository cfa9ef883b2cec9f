/*
 * Lends the player a reset jump while they stand in the pickup's trigger. Entering marks the
 * pickup active and calls EnableResetJump, and leaving undoes both. While the pickup is active,
 * Update waits for the player to reach RESETJUMP, then plays the action, reborn and idle
 * animations in turn with a particle burst.
 */
using UnityEngine;
using Spine.Unity;

public class ReJumpPickup : MonoBehaviour
{
    [SerializeField]
    private AnimationReferenceAsset idleAnimation = default;
    [SerializeField]
    private AnimationReferenceAsset activeAnimation = default;
    [SerializeField]
    private AnimationReferenceAsset actionAnimation = default;
    [SerializeField]
    private AnimationReferenceAsset rebornAnimation = default;
    private SkeletonAnimation skeletonAnimation;
    private ParticleSystem jumpParticles;
    private bool active;

    private void Start()
    {
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        jumpParticles = GetComponentInChildren<ParticleSystem>();
    }

    private void Update()
    {
        if (active && Player.Instance.playerState == Player.PlayerState.RESETJUMP)
        {
            // Cleared first, so the sequence plays once per entry rather than on every frame the
            // state lasts.
            active = false;

            if (skeletonAnimation != null)
            {
                skeletonAnimation.state.SetAnimation(0, actionAnimation, false);
                // Queued with no delay after the action clip, and the idle clip loops until the
                // player enters again.
                skeletonAnimation.state.AddAnimation(0, rebornAnimation, false, 0);
                skeletonAnimation.state.AddAnimation(0, idleAnimation, true, 0);

                if (jumpParticles != null)
                {
                    jumpParticles.Play();
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            active = true;
            Player.Instance.EnableResetJump();

            if (skeletonAnimation != null)
            {
                skeletonAnimation.state.SetAnimation(0, activeAnimation, true);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            active = false;
            Player.Instance.DisableResetJump();

            // Returns to idle only if the active loop is still playing, so an action or reborn
            // clip already under way is not cut off.
            if (skeletonAnimation != null && skeletonAnimation.state.GetCurrent(0).Animation == activeAnimation.Animation)
            {
                skeletonAnimation.state.SetAnimation(0, idleAnimation, true);
            }
        }
    }
}
