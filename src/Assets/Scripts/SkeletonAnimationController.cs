/*
 * Plays Spine animations on track 0, chosen by index into the animations array. StartAnimation
 * queues element 0 to loop after the chosen clip, so element 0 acts as the idle loop.
 */
using Spine.Unity;
using UnityEngine;

public class SkeletonAnimationController : MonoBehaviour
{
    public AnimationReferenceAsset[] animations; 
    SkeletonAnimation skeletonAnimation;

    void Start()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();
    }

    public void StartAnimation(int animationIndex)
    {
        skeletonAnimation.state.SetAnimation(0, animations[animationIndex], false);
        skeletonAnimation.state.AddAnimation(0, animations[0], true, 0);
    }

    public void PlayAnimation(int animationIndex)
    {
        skeletonAnimation.state.SetAnimation(0, animations[animationIndex], false);
    }

    public void AddAnimation(int animationIndex)
    {
        // Queued to loop with zero delay, after whatever is already on track 0.
        skeletonAnimation.state.AddAnimation(0, animations[animationIndex], true, 0);
    }
}
