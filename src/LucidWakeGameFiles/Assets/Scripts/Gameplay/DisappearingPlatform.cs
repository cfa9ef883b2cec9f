/*
 * Runs a platform that cycles between solid and gone on a timer. Update adds frame time to
 * tempTime and flips isActive after TimeActive seconds solid or WaitTime seconds gone, calling
 * Show or Disappear to swap the skeleton animations, play sounds and toggle the collider. Spawn
 * restarts the cycle in the gone phase; with activateOnTrigger set, the timer stays stopped after
 * Spawn until StartPlatform runs. The collider turns on only halfway through the reborn animation,
 * and only once the player has left the trigger area. The room system drives Spawn and pausing
 * through Show(roomID) and Hide(roomID).
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class DisappearingPlatform : MonoBehaviour, IActiveObject
{
    /// <summary>
    /// Used only by Spawn, to set how long the first appearance waits.
    /// </summary>
    [SerializeField] private float DelayTime;
    [SerializeField] private float TimeActive = 2f;
    [SerializeField] private float WaitTime = 2f;
    [SerializeField] private AnimationReferenceAsset rebornAnimation;
    [SerializeField] private AnimationReferenceAsset activeIdleAnimation;
    [SerializeField] private AnimationReferenceAsset disappearAnimation;
    [SerializeField] private AnimationReferenceAsset lightIdleAnimation;
    [SerializeField] private Collider2D platformCollider;
    [SerializeField] private bool activateOnTrigger;
    [EventRef]
    [SerializeField] string showSound;
    [EventRef]
    [SerializeField] string disappearSound;

    private SkeletonAnimation skeletonAnimation;
    private bool isActive;
    /// <summary>
    /// Seconds spent in the current phase. Spawn presets it so that the first appearance waits
    /// DelayTime rather than WaitTime.
    /// </summary>
    [SerializeField] private float tempTime = 0;
    private bool stopped = false;
    private bool playerInsidePlatform;
    private string levelIndex; 
    // Start is called before the first frame update
    void Start()
    {
        GameManager.Instance.activeObjects.Add(this);
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        Spawn();
    }

    void Update()
    {
        // While stopped, the timer is frozen in its current phase. Spawn sets it from
        // activateOnTrigger and room Hide sets it.
        if(!stopped)
        {
            tempTime += Time.deltaTime;
            if (isActive)
            {
                if (tempTime >= TimeActive)
                {
                    isActive = false;
                    tempTime = 0;
                    Disappear();
                }
            }
            else if (tempTime >= WaitTime)
            {
                isActive = true;
                tempTime = 0;
                Show();
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            playerInsidePlatform = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            playerInsidePlatform = false;
        }
    }

    /// <summary>
    /// Set the timings of the disappearing platform
    /// </summary>
    /// <param name="delayTime"> The time after which the platform is active </param>
    /// <param name="timeActive"> The active time of the platform </param>
    /// <param name="waitTime"> The time the platform is inactive </param>
    public void SetTimings(float delayTime, float timeActive, float waitTime)
    {
        DelayTime = delayTime;
        TimeActive = timeActive;
        WaitTime = waitTime;
    }

    public void StartPlatform()
    {
        stopped = false;
    }

    public void DestroyPlatform(Vector3 direction, float force)
    {
        Disappear();
    }

    public void Spawn()
    {
        StopAllCoroutines();
        // Starting at WaitTime - DelayTime makes the first Show fire after DelayTime seconds. With
        // WaitTime 2 and DelayTime 0.5, tempTime starts at 1.5 and reaches 2 half a second later.
        // A DelayTime larger than WaitTime starts the timer negative and still gives the same
        // delay.
        tempTime = WaitTime - DelayTime;
        isActive = false;
        // With activateOnTrigger, the cycle waits here until StartPlatform clears the flag.
        stopped = activateOnTrigger;
        skeletonAnimation.enabled = true;
        skeletonAnimation.state.SetAnimation(0, lightIdleAnimation.Animation, true);
        // The platform starts non-solid, showing the light idle animation.
        platformCollider.enabled = false;        
    }

    private void Show()
    {
        // Enabling the collider is deferred to half the reborn animation's length, so the platform
        // turns solid partway through its appearing animation.
        StartCoroutine(WaitAndEnableCollider(rebornAnimation.Animation.Duration * 0.5f));
        skeletonAnimation.state.SetAnimation(0, rebornAnimation.Animation, false);
        // Queued to loop once the one-shot reborn animation ends.
        skeletonAnimation.state.AddAnimation(0, activeIdleAnimation.Animation, true, 0f);
        AudioUtils.Play(showSound, transform.position);
        if (!activateOnTrigger)
        {
            stopped = false;
        }
    }
    private IEnumerator WaitAndEnableCollider(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Keeps waiting while the player overlaps the trigger, so the collider never switches on
        // around them.
        while (playerInsidePlatform)
        {
            yield return null;
        }
        // The platform may have started disappearing during the wait. Without this check, a
        // platform that is gone would turn solid.
        if(isActive)
        {
            platformCollider.enabled = true;
        }
        yield return 0;
    }

    private void Disappear()
    {
        skeletonAnimation.state.SetAnimation(0, disappearAnimation.Animation, false);
        skeletonAnimation.state.AddAnimation(0, lightIdleAnimation.Animation, true, 0f);
        // The collider goes off at the start of the disappear animation, not at its end.
        platformCollider.enabled = false;
        AudioUtils.Play(disappearSound, transform.position);
    }

    public void Show(string roomID)
    {
        if (levelIndex == roomID)
        {
            Spawn();
        }
    }

    public void Hide(string roomID)
    {
        if (levelIndex != roomID)
        {
            stopped = true;
            // Pauses the timer and animation for platforms outside the current room. A later Show
            // with this room calls Spawn to restart the cycle.
            skeletonAnimation.enabled = false;
        }
    }

    public void RestartToStartPosition()
    {
        return;
    }
}
