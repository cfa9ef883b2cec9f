/*
 * Drives the player's Spine skeleton from the player state. UpdateAnimations looks up the
 * AnimationObject for the current state and picks a clip only when that object changes. When the
 * clip differs from the last one played, it either plays a transition clip from the dictionary and
 * queues the target behind it, or sets the target directly. It then applies the state's speed
 * scaled by Time.timeScale and flips the skeleton to match the facing direction. The remaining
 * methods pause, resume or queue animations and set alpha, outline and sorting layer.
 */
using Spine;
using Spine.Unity;
using UnityEngine;
using cakeslice;

public class PlayerAnimationController : MonoBehaviour
{
    #region CLASSES
    /// <summary>
    /// One entry per player state. animationAsset holds alternative clips, and one is chosen at
    /// random on entry. For LIGHTDASH it must hold seven clips, ordered from steepest upward to
    /// steepest downward dash.
    /// </summary>
    [System.Serializable]
    public class AnimationObject 
    {
        public Player.PlayerState playerState;
        public AnimationReferenceAsset[] animationAsset;
        public bool useLeftRight;
        public string name = "set name to Animation";
        public float animationSpeed = 1;
        public bool loop = true;
    }
    #endregion
    [Header("Visuals")]
    public SkeletonAnimation skeletonAnimation;
    [Header("Animation")]
    public AnimationTransitionDictionary transitions;
    public AnimationObject[] AnimationObjects;
    private AnimationObject currentAnimation;
    private AnimationObject transitionAnimation;
    /// <summary>
    /// Compared by reference with currentAnimation to detect that the state's AnimationObject
    /// changed since the last UpdateAnimations call.
    /// </summary>
    private AnimationObject previousAnimation;

    /// <summary>
    /// Kept between calls, so the same clip is retained while the AnimationObject stays the same.
    /// previousTargetAnimation is the clip chosen on the previous call and decides whether the
    /// track is replaced.
    /// </summary>
    public AnimationReferenceAsset targetAnimation;
    public AnimationReferenceAsset previousTargetAnimation;

    

    private MeshRenderer meshRenderer;
    private SkeletonAnimationColor animationColor;
    private Outline outline;
    private Player player;
    private Controller2D controller;

    private Player.PlayerState previousState;
    private int previousFaceDir;

    void Start()
    {
        // Resolved before the MeshRenderer lookup below, which reads from this skeleton.
        if(skeletonAnimation == null)
            skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();

        player = GetComponent<Player>();
        controller = GetComponent<Controller2D>();
        meshRenderer = skeletonAnimation.GetComponent<MeshRenderer>();
        animationColor = GetComponentInChildren<SkeletonAnimationColor>();
        outline = GetComponentInChildren<Outline>();

        // Must run before any GetTransition or StartOnFrame call in UpdateAnimations.
        transitions.Init();

        previousFaceDir = player.GetFaceDir();

      
    }

    public void UpdateAnimations()
    {
        int randomIndex = 0;
        float animationSpeed = 1.0f;

        // Falls back to the first AnimationObject when no entry matches the state.
        currentAnimation = GetAnimation(player.playerState);

         //Pick a random animation clip based on the target state
        if (player.playerState == Player.PlayerState.LIGHTDASH && previousAnimation != currentAnimation) 
        {
            Vector2 dashDirection = player.GetDashDirection();

            // Buckets the dash direction's y component into indices 0 to 6. For example, y = 0.7
            // gives index 1, y = 0 gives index 3, and y = -0.95 gives index 6. The direction is
            // read only on entering the dash, so steering mid-dash does not change the clip.
            if (dashDirection.y > 0.9f)
            {
                targetAnimation = currentAnimation.animationAsset[0];
            } else if (dashDirection.y > 0.6f)
            {
                targetAnimation = currentAnimation.animationAsset[1];
            }
            else if (dashDirection.y > 0.15f)
            {
                targetAnimation = currentAnimation.animationAsset[2];
            }
            else if (dashDirection.y > -0.15f)
            {
                targetAnimation = currentAnimation.animationAsset[3];
            }
            else if (dashDirection.y > -0.6f)
            {
                targetAnimation = currentAnimation.animationAsset[4];
            }
            else if (dashDirection.y > -0.9f)
            {
                targetAnimation = currentAnimation.animationAsset[5];
            } else
            {
                targetAnimation = currentAnimation.animationAsset[6];
            }

           
        }
        else if (previousAnimation != currentAnimation)
        {
            // The integer Random.Range excludes the upper bound. With three clips the index is 0,
            // 1 or 2.
            randomIndex = Random.Range(0, currentAnimation.animationAsset.Length);
            targetAnimation = currentAnimation.animationAsset[randomIndex];
        }

        animationSpeed = currentAnimation.animationSpeed;
        previousAnimation = currentAnimation;

        // False on most calls, because targetAnimation changes only when the AnimationObject
        // changes. Two states that resolve to the same clip also do not restart it.
        bool shouldUpdate = previousTargetAnimation != targetAnimation;

        if (shouldUpdate)
        {
            Spine.Animation transition = null;

            // No transition is looked up while previousTargetAnimation is null, as before the
            // first clip has been played.
            if (transitions != null && previousTargetAnimation != null)
            {
                transition = transitions.GetTransition(previousTargetAnimation, targetAnimation);
            }

            if (transition != null)
            {
                // The current entry's time is read before it is replaced. This lets transitions
                // flagged by StartOnFrame continue from the same point instead of starting at
                // zero.
                float animTime = skeletonAnimation.state.GetCurrent(0).TrackTime;
                TrackEntry trackEntry = skeletonAnimation.AnimationState.SetAnimation(0, transition, false);
              
                if(transitions.StartOnFrame(transition))
                    trackEntry.TrackTime = animTime;

                // A delay of 0 queues the target clip to follow the transition clip on track 0.
                skeletonAnimation.AnimationState.AddAnimation(0, targetAnimation, currentAnimation.loop, 0f);
            }
            else
            {
                skeletonAnimation.AnimationState.SetAnimation(0, targetAnimation, currentAnimation.loop);
            }
        }

        // Set on every call, so global slow motion also slows the skeleton. For example, a speed
        // of 1.5 with a timeScale of 0.5 gives 0.75. This also overwrites any pause from
        // StopAnimation on the next update.
        skeletonAnimation.AnimationState.TimeScale = animationSpeed * Time.timeScale;

        previousTargetAnimation = targetAnimation;

        CheckSpriteDirectionAndFlipSprite(player.GetFaceDir());
    }

    public void StopAnimation()
    {
        skeletonAnimation.AnimationState.TimeScale = 0;
    }

    public void ContinueAnimation()
    {
        // Restores a scale of 1 rather than the state's speed. The next UpdateAnimations call
        // reapplies the correct value.
        skeletonAnimation.AnimationState.TimeScale = 1;
    }

    /// <summary>
    /// Queues the first clip of the state's entry behind the current one. It does not touch
    /// targetAnimation or previousAnimation, so the next UpdateAnimations may replace it.
    /// </summary>
    public void SetAnimationToQueue(Player.PlayerState playerState)
    {
        AnimationObject animation = GetAnimation(playerState);

        skeletonAnimation.AnimationState.AddAnimation(0, animation.animationAsset[0], animation.loop, 0f);
    }

    private AnimationObject GetAnimation(Player.PlayerState playerState)
    {
        for(int i = 0; i < AnimationObjects.Length; i++)
        {
            if(playerState == AnimationObjects[i].playerState)
            {
                return AnimationObjects[i];
            }
        }

        return AnimationObjects[0];
    }


    

    private void CheckSpriteDirectionAndFlipSprite(int faceDir)
    {
        // Any faceDir other than 1 is treated as facing left and flips the skeleton.
        if(faceDir == 1)
        {
            skeletonAnimation.Skeleton.FlipX = false;
        } else
        {
            skeletonAnimation.Skeleton.FlipX = true;
        }
    }

    public void SetAnimationAlpha(float alpha, bool enableOutline)
    {
        animationColor.alpha = alpha;
        outline.enabled = enableOutline;
    }

    public void SetAnimationSortingLayer(string layerName)
    {
        meshRenderer.sortingLayerName = layerName ;
    }

   

}
