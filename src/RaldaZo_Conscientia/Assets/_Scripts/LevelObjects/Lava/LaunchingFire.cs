/*
 * Runs a fire trap through a fixed cycle. Triggering plays smoke, a sound, a rumble and a looping
 * load animation; after loadTime the fire launches and turns damage on; after waitTime it goes
 * back to idle and turns damage off. With useTrigger, the player sets it off by touching it;
 * otherwise Show starts it after delayTime and each cycle schedules the next after timeToLaunch.
 * fireTriggered blocks a new start until WaitToIdle clears it, and StopAllCoroutines in
 * ActivateTrigger and Init cancels any step still waiting. Once the return to idle has finished,
 * the skeleton is disabled, leaving it frozen on the idle pose.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using Rewired.Integration.UnityUI;

public class LaunchingFire : MonoBehaviour, IActiveObject
{
    [SerializeField] private SkeletonAnimation skeletonAnimation;
    [SerializeField] private AnimationReferenceAsset idleAnimation;
    [SerializeField] private AnimationReferenceAsset loadAnimation;
    [SerializeField] private AnimationReferenceAsset launchAnimation;
    [SerializeField] private AnimationReferenceAsset transitionToIdleAnimation;

    [SerializeField] private bool useTrigger;
    [SerializeField] private bool isWallFire;
    [SerializeField] private float delayTime = 0f;
    [SerializeField] private float waitTime = 2f;
    [SerializeField] private float timeToLaunch = 2f;
    [SerializeField] private float loadTime = 0.3f;

    [Header("Audio")]
    [SerializeField] private FMODUnity.StudioEventEmitter triggerSoundEmitter;
    [SerializeField] private FMODUnity.StudioEventEmitter fireSoundEmitter;
    [SerializeField] private FMODUnity.StudioEventEmitter stopSoundEmitter;

    private Damager damager;
    private ParticleSystem smokeParticle;

    private bool fireTriggered;
    private bool isActive;
    private string levelIndex;
    private bool playerOnTrigger;

    void Start()
    {
        if (skeletonAnimation == null)
        {
            skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        }
        damager = GetComponentInChildren<Damager>();
        smokeParticle = GetComponentInChildren<ParticleSystem>();
        GameManager.Instance.activeObjects.Add(this);
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
    }

    /// <summary>
    /// Covers a player who is already inside the trigger and then lands. Here the trap is set off
    /// only in trigger mode, and only when the player touches ground.
    /// </summary>
    void Update()
    {
        if (playerOnTrigger && useTrigger)
        {
            if (Player.Instance.controller.collisions.below)
            {
                ActivateTrigger();
            }
        }
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerOnTrigger = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerOnTrigger = false;
            // Leaving the trigger while dashing or in one of these jump states still sets off the
            // fire, so the player can't pass through in the air without triggering it.
            if (Player.Instance.IsDashing() || Player.Instance.IsPlayerState(Player.PlayerState.DASHJUMP) || 
                Player.Instance.IsPlayerState(Player.PlayerState.WALLJUMP) || Player.Instance.IsPlayerState(Player.PlayerState.JUMPSTILL))
            {
                ActivateTrigger();
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        // A wall fire needs the player touching a side, and a floor fire needs the player on the
        // ground. Unlike Update, this check does not look at useTrigger.
        if (collision.CompareTag("Player") && ((isWallFire && (Player.Instance.controller.collisions.left || Player.Instance.controller.collisions.right)) ||
            (!isWallFire && Player.Instance.controller.collisions.below)))
        {
            ActivateTrigger();
        }
    }

    private void ActivateTrigger()
    {
        if (!fireTriggered)
        {
            // Pending coroutines are cancelled so a scheduled WaitAndStart or a skeleton disable
            // can't run in the middle of the new cycle.
            StopAllCoroutines();
            fireTriggered = true;
            PlayParticle();

            this.PlayTriggerSound();
            Player.Instance.RumbleController(0, 0.2f, 0.05f);
            
            // The skeleton may have been disabled by WaitAndDisableSkeletonAnimation, so it is
            // turned back on before the load animation is set.
            skeletonAnimation.enabled = true;
            skeletonAnimation.state.SetAnimation(0, loadAnimation, true);

            this.StartCoroutine(WaitAndLaunch(loadTime));
        }
    }

    private void LaunchFire()
    {
        damager.ActivateDamage();
        this.PlayFireSound();
        PlayParticle();

        skeletonAnimation.state.SetAnimation(0, launchAnimation, false);
        this.StartCoroutine(WaitToIdle(waitTime));
    }

    private IEnumerator StartFire()
    {
        yield return new WaitForSeconds(delayTime);
        ActivateTrigger();
    }

    private IEnumerator WaitAndStart(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        ActivateTrigger();
    }

    private IEnumerator WaitAndLaunch(float loadTime)
    {
        yield return new WaitForSeconds(loadTime);
        LaunchFire();
    }

    private IEnumerator WaitAndDisableSkeletonAnimation(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        skeletonAnimation.enabled = true;
        skeletonAnimation.state.SetAnimation(0, idleAnimation, false);
        // LateUpdate is called by hand so the mesh shows the idle pose before the component is
        // disabled 0.1 seconds later.
        skeletonAnimation.LateUpdate();
        yield return new WaitForSeconds(0.1f);
        skeletonAnimation.enabled = false;
    }

    /// <summary>
    /// With loadTime 0.3, waitTime 2 and timeToLaunch 2, a trigger at 0 s launches at 0.3 s, goes
    /// back to idle at 2.3 s, and in timed mode triggers again at 4.3 s.
    /// </summary>
    private IEnumerator WaitToIdle(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        skeletonAnimation.state.SetAnimation(0, transitionToIdleAnimation, false);
        // The disable is delayed by the transition clip's length so that clip finishes before the
        // skeleton is frozen on idle.
        this.StartCoroutine(WaitAndDisableSkeletonAnimation(transitionToIdleAnimation.Animation.Duration));
        // Clearing the flag here ends the cycle and allows the next trigger. This happens before
        // the transition animation has finished.
        fireTriggered = false;
        damager.DeactivateDamage();
        PlayStopSound();

        if (!useTrigger)
        {
            this.StartCoroutine(WaitAndStart(timeToLaunch));
        }
    }

    private void PlayTriggerSound()
    {
        if (stopSoundEmitter != null)
        {
            stopSoundEmitter.Stop();
        }
        if (triggerSoundEmitter != null)
        {
            triggerSoundEmitter.Play();
        }
    }

    private void PlayFireSound()
    {
        if (triggerSoundEmitter != null)
        {
            triggerSoundEmitter.Stop();
        }
        if (fireSoundEmitter != null)
        {
            fireSoundEmitter.Play();
        }
    }

    private void PlayStopSound()
    {
        if (fireSoundEmitter != null)
        {
            fireSoundEmitter.Stop();
        }
        if (stopSoundEmitter != null)
        {
            stopSoundEmitter.Play();
        }
    }

    private void PlayParticle()
    {

        if (smokeParticle != null)
        {
            smokeParticle.Play();
        }
    }

    private void Init()
    {
        StopAllCoroutines();
        fireTriggered = false;
        damager.DeactivateDamage();
        if (fireSoundEmitter != null)
        {
            fireSoundEmitter.Stop();
        }
        // StartCoroutine cannot run on an inactive GameObject, so the snap to idle is done only
        // when the object is active in the hierarchy.
        if (this.gameObject.activeInHierarchy)
        {
            this.StartCoroutine(WaitAndDisableSkeletonAnimation(0));
        }
    }

    public void Show(string roomID)
    {
        if (levelIndex == roomID)
        {
            Init();
            if (!useTrigger)
            {
                // In timed mode, each room entry restarts the cycle, first waiting delayTime.
                this.StartCoroutine(StartFire());
            }
        }
    }

    public void Hide(string roomID)
    {
    }

    public void RestartToStartPosition()
    {
    }
}
