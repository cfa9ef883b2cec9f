/*
 * Runs a spike trap's load, launch and retract cycle with Spine animations, a Damager and FMOD
 * sounds. A cycle starts in ActivateTrigger, from player contact when useTrigger is set or from a
 * timer started by Show otherwise, and spikeTriggered stops a second cycle from starting while one
 * runs. Coroutines chain the phases: WaitAndSpike turns damage on after loadTime and launches,
 * then WaitToIdle plays the retract, turns damage off and, in timer mode, queues the next cycle
 * after timeToLaunch. The spike adds itself to GameManager's active objects, whose Show and Hide
 * calls carry a room ID; Show resets it in its own room, and Hide stops its coroutines in other
 * rooms.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using FMODUnity;

public class Spike : MonoBehaviour, IActiveObject
{
    [SerializeField] private SkeletonAnimation skeletonAnimation;
    [SerializeField] private AnimationReferenceAsset idleAnimation;
    [SerializeField] private AnimationReferenceAsset loadAnimation;
    [SerializeField] private AnimationReferenceAsset launchAnimation;
    [SerializeField] private AnimationReferenceAsset transitionToIdleAnimation;
    /// <summary>
    /// Seconds from launch until the retract starts; WaitToIdle spends the first 0.25 s of it
    /// holding the launch pose.
    /// </summary>
    [SerializeField] private float waitTime = 2.0f;
    /// <summary>
    /// Pause between cycles, used only when useTrigger is false.
    /// </summary>
    [SerializeField] private float timeToLaunch = 2.0f;
    /// <summary>
    /// Seconds of load animation before damage turns on.
    /// </summary>
    [SerializeField] private float loadTime = 0.3f;
    [SerializeField] private bool useTrigger;
    [SerializeField] private bool isWallSpike;
    /// <summary>
    /// Offset before the first timer-mode cycle after Show; later cycles wait timeToLaunch instead.
    /// </summary>
    [SerializeField] private float delayTime;
    [Header("Audio")]
    [SerializeField] private StudioEventEmitter triggerSoundEmitter;
    [SerializeField] private StudioEventEmitter launchSoundEmitter;
    [SerializeField] private StudioEventEmitter stopSoundEmitter;

    private Damager damager;
    private ParticleSystem smokeParticle;
    /// <summary>
    /// True from ActivateTrigger until the retract in WaitToIdle, and it blocks repeated triggers.
    /// </summary>
    private bool spikeTriggered = false;
    /// <summary>
    /// Room ID of the parent Checkpoint, compared with the ID passed to Show and Hide.
    /// </summary>
    private string levelIndex;

    /// <summary>
    /// Set by the enter and exit callbacks so Update can check for landing while inside the
    /// trigger.
    /// </summary>
    private bool playerOnTrigger = false;


    void Start()
    {
        if(skeletonAnimation == null)
        {
            skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        }

        
        damager = GetComponentInChildren<Damager>();
        smokeParticle = GetComponentInChildren<ParticleSystem>();
        GameManager.Instance.activeObjects.Add(this);

        // Needs a Checkpoint on this object or a parent; without one, GetRoomID is called on null.
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
        
        Init();
    }

    void Update()
    {
        // Covers a player who enters the trigger in the air and then lands inside it.
        if(playerOnTrigger && useTrigger && Player.Instance.controller.collisions.below)
        {
            ActivateTrigger();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Player"))
        {
            playerOnTrigger = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if(collision.CompareTag("Player"))
        {
            playerOnTrigger = false;

            // Leaving the trigger while dashing or in one of these jump states still fires the
            // spike, even if the player never touched the ground inside it.
            if(Player.Instance.IsDashing()
                || Player.Instance.IsPlayerState(Player.PlayerState.DASHJUMP)
                || Player.Instance.IsPlayerState(Player.PlayerState.WALLJUMP)
                || Player.Instance.IsPlayerState(Player.PlayerState.JUMPSTILL))
            {
                ActivateTrigger();
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if(useTrigger && collision.CompareTag("Player"))
        {
            // && binds tighter than ||, so this reads as: wall spike with side contact, or floor
            // spike with ground contact.
            if(isWallSpike && (Player.Instance.controller.collisions.left || Player.Instance.controller.collisions.right)
                || !isWallSpike && Player.Instance.controller.collisions.below)
            {
                ActivateTrigger();
            }
        }
    }

    void ActivateTrigger()
    {
        // Calls during a running cycle are ignored.
        if(!spikeTriggered)
        {
            spikeTriggered = true;
            PlayParticle();
            PlayTriggerSound();
            Player.Instance.RumbleController(0, 0.15f, 0.05f);
            skeletonAnimation.enabled = true;
            // The load animation loops until LaunchSpike replaces it.
            skeletonAnimation.state.SetAnimation(0, loadAnimation, true);
            // Damage stays off during the loadTime wait and turns on only in WaitAndSpike.
            StartCoroutine(WaitAndSpike(loadTime));
        }
    }

    void LaunchSpike()
    {
        PlayLaunchSound();
        PlayParticle();
        // Launch plays once, not looped.
        skeletonAnimation.state.SetAnimation(0, launchAnimation, false);
        StartCoroutine(WaitToIdle(waitTime));
    }

    IEnumerator StartSpike()
    {
        yield return new WaitForSeconds(delayTime);
        ActivateTrigger();
    }

    IEnumerator WaitAndStart(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        ActivateTrigger();
    }

    IEnumerator WaitAndSpike(float loadTime)
    {
        yield return new WaitForSeconds(loadTime);
        damager.ActivateDamage();
        LaunchSpike();
    }

    /// <summary>
    /// Sets the idle pose and calls LateUpdate once so the pose is applied now, then turns the
    /// component off after 0.1 s, leaving the skeleton frozen in idle.
    /// </summary>
    IEnumerator WaitAndDisableSkeletonAnimation(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        skeletonAnimation.enabled = true;
        skeletonAnimation.state.SetAnimation(0, idleAnimation, false);
        skeletonAnimation.LateUpdate();
        yield return new WaitForSeconds(0.1f);
        skeletonAnimation.enabled = false;
    }

    IEnumerator WaitToIdle(float waitTime)
    {
        // After 0.25 s the skeleton component is turned off, freezing the launched pose until the
        // retract.
        yield return new WaitForSeconds(0.25f);
        skeletonAnimation.enabled = false;
        yield return new WaitForSeconds(waitTime - 0.25f);
        skeletonAnimation.enabled = true;
        skeletonAnimation.state.SetAnimation(0, transitionToIdleAnimation, false);

        // Waits for the retract animation's length, then snaps to idle and turns the skeleton off.
        StartCoroutine(WaitAndDisableSkeletonAnimation(transitionToIdleAnimation.Animation.Duration));
        // Cleared before the retract animation ends, so the spike can fire again while it is still
        // retracting.
        spikeTriggered = false;
        damager.DeactivateDamage();
        PlayStopSound();

        // In timer mode the period from one trigger to the next is loadTime + waitTime +
        // timeToLaunch; with the defaults, 0.3 + 2 + 2 = 4.3 s.
        if(!useTrigger)
        {
            StartCoroutine(WaitAndStart(timeToLaunch));
        }
    }

    void PlayTriggerSound()
    {
        triggerSoundEmitter.Play();
    }

    void PlayLaunchSound()
    {
        launchSoundEmitter.Play();
    }

    void PlayStopSound()
    {
        stopSoundEmitter.Play();
    }

    void PlayParticle()
    {
        if(smokeParticle != null)
        {
            smokeParticle.Play();
        }
    }

    void Init()
    {
        // Cancels any cycle in progress so a pending coroutine cannot turn damage back on after
        // the reset.
        StopAllCoroutines();
        spikeTriggered = false;
        damager.DeactivateDamage();
        // With a zero wait this just snaps the skeleton to its idle pose.
        StartCoroutine(WaitAndDisableSkeletonAnimation(0));
    }

    public void Show(string roomID)
    {
        // Only the spike's own room restarts it; in timer mode the first cycle follows after
        // delayTime.
        if(levelIndex == roomID)
        {
            Init();

            if(!useTrigger)
            {
                StartCoroutine(StartSpike());
            }
        }
    }

    public void Hide(string roomID)
    {
        // In any room but its own, the spike stops animating and drops all pending coroutines.
        if(levelIndex != roomID)
        {
            skeletonAnimation.enabled = false;
            StopAllCoroutines();
        }
    }

    public void RestartToStartPosition()
    {
        
    }

    public void TriggerOnContact()
    {

    }
}
