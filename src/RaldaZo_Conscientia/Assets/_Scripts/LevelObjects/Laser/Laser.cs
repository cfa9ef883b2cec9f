/*
 * Runs a Spine-animated laser whose beam exists only between two named Spine events. StartLaser
 * queues the idle-to-shoot then looping shoot animations, and StopLaser queues shoot-to-idle then
 * idle. HandleEvent reacts to the start and stop events by switching the graphics, damager, trail,
 * particles and sound on or off. While started with raycastTarget set, Update casts a ray each
 * frame and moves the mask, damager, trail and particles to the hit point. The laser registers
 * with the GameManager's active objects and is reset or silenced through Show and Hide by room ID.
 * It can also drive one skeleton from oppositeLasers in step with itself, moving to the next one
 * at each stop.
 */
using FMODUnity;
using Spine;
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;
using Rewired.Integration.UnityUI;

public class Laser : MonoBehaviour, IActiveObject
{
    public GameObject laserGraphics;
    public AnimationReferenceAsset idleAnimation;
    public AnimationReferenceAsset shootAnimation;
    public AnimationReferenceAsset idleToShootAnimation;
    public AnimationReferenceAsset shootToIdleAnimation;

    public SkeletonAnimation[] oppositeLasers;

    public string startEventName = "start";
    public string stopEventName = "stop";
    public float rayDistance = 15f;

    [SerializeField] private bool shootOnSpawn;
    public bool raycastTarget = false;
    public LayerMask collisionMask;

    public Transform laserStartPos;
    public GameObject spriteMask;

    public int laserIndex;

    public TrailRenderer laserTrail;

    [Header("Audio")]
    [SerializeField] private bool muteAudio;
    [SerializeField] private List<StudioEventEmitter> laserStartSoundEmitters;
    [SerializeField] private List<StudioEventEmitter> laserSoundEmitters;
    [SerializeField] private List<StudioEventEmitter> laserStopSoundEmitters;
    [SerializeField] private StudioEventEmitter impactSoundEmitter;
    [SerializeField] private StudioEventEmitter impactStopSoundEmitter;
    private bool playImpactSound;

    private Rigidbody2D rgbd2D;
    private bool laserStarted;
    private bool isActive;

    private Collider2D lastCollider;

    private string levelIndex;
    private ParticleSystem[] hitParticles;
    private SkeletonAnimation skeletonAnimation;
    private Damager damager;
    private BoxCollider2D damagerCollider;

    void Start()
    {
        // Start needs a Checkpoint in the parents; its room ID is the value Show and Hide compare
        // against.
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
        hitParticles = GetComponentsInChildren<ParticleSystem>();
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        damager = GetComponentInChildren<Damager>();
        damagerCollider = damager.gameObject.GetComponent<BoxCollider2D>();
        rgbd2D = GetComponent<Rigidbody2D>();
        // The impact sounds are used only when no opposite lasers are assigned.
        if (oppositeLasers.Length == 0)
        {
            playImpactSound = true;
        }
        if (laserGraphics != null)
        {
            laserGraphics.SetActive(false);
        }
        if (damager != null)
        {
            damager.gameObject.SetActive(false);
        }
        if (skeletonAnimation)
        {
            skeletonAnimation.AnimationState.Event += HandleEvent;
            skeletonAnimation.AnimationState.Start += delegate (TrackEntry trackEntry)
            {
            };

            skeletonAnimation.AnimationState.End += delegate (TrackEntry trackEntry)
            {
            };
        }
    }

    void Update()
    {
        if (raycastTarget && laserStarted)
        {
            // The beam runs along the object's local up axis; for example, a 90° rotation about z
            // turns (0,1,0) into (-1,0,0), so the ray points left.
            Vector2 direction = transform.rotation * Vector3.up;
            RaycastHit2D hit = Physics2D.Raycast(laserStartPos.position, direction, rayDistance, collisionMask);

            // With no hit, nothing is moved, so the mask, damager and particles keep their last
            // hit positions.
            if (hit.collider != null)
            {
                spriteMask.transform.position = hit.point;
                damager.transform.position = hit.point;
                // The length is measured from the transform, not from laserStartPos. A hit 6 units
                // away gives a height of 6 and a y offset of -3, so the box runs from the hit
                // point back 6 units along the damager's local down axis.
                SetDamagerCollider(Vector2.Distance(transform.position, hit.point));
                // When the beam moves onto a different collider, the trail is cleared so it
                // doesn't draw a streak between the two surfaces. Update never turns emitting back
                // on; only the start event does.
                if (hit.collider != lastCollider && lastCollider != null)
                {
                    if (laserTrail != null)
                    {
                        laserTrail.emitting = false;
                        laserTrail.Clear();
                    }
                }

                if (laserTrail != null)
                {
                    laserTrail.transform.position = hit.point;
                }
                lastCollider = hit.collider;

                for (int i = 0; i < hitParticles.Length; i++)
                {
                    hitParticles[i].transform.position = new Vector3(hit.point.x, hit.point.y, hitParticles[i].transform.position.z);
                    // Each particle system keeps its own z and is turned so its up axis matches
                    // the surface normal.
                    hitParticles[i].transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
                }
            }
        }
    }

    private void SetDamagerCollider(float newColliderHeight)
    {
        damagerCollider.size = new Vector2(damagerCollider.size.x, newColliderHeight);
        damagerCollider.offset = new Vector2(damagerCollider.offset.x, -newColliderHeight / 2f);
    }

    /// <summary>
    /// Sound and particles are tied to laserGraphics being assigned, while the damager is switched
    /// on its own. Without a damager, only a log message is written.
    /// </summary>
    void HandleEvent(TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == startEventName)
        {
            if (laserGraphics != null)
            {
                laserGraphics.SetActive(true);
                StartLaserSound();
                StartParticles();
            }
            if (laserTrail != null)
            {
                laserTrail.emitting = true;
            }

            if (damager != null)
            {
                damager.gameObject.SetActive(true);
            }
            else
            {
                Debug.Log("Add Damager object to GameObject!");
            }
        }
        if (e.Data.Name == stopEventName)
        {
            if (laserGraphics != null)
            {
                laserGraphics.SetActive(false);
                PlayStopLaserSound();
                StopParticles();
            }
            if (laserTrail != null)
            {
                laserTrail.Clear();
                laserTrail.emitting = false;
            }
            if (damager != null)
            {
                damager.gameObject.SetActive(false);
            }
            else
            {
                Debug.Log("Add Damager object to GameObject!");
            }
        }
    }

    private void StartParticles()
    {
        if (hitParticles != null)
        {
            for (int i = 0; i < hitParticles.Length; i++)
            {
                hitParticles[i].Play();
            }
        }
    }

    private void StopParticles()
    {
        if (hitParticles != null)
        {
            for (int i = 0; i < hitParticles.Length; i++)
            {
                hitParticles[i].Stop();
            }
        }
    }

    /// <summary>
    /// The start sounds and the looping beam sounds play together. The impact sound joins them only
    /// when playImpactSound was set in Start.
    /// </summary>
    private void StartLaserSound()
    {
        if (!muteAudio)
        {
            foreach (StudioEventEmitter soundEmitter in laserStartSoundEmitters)
            {
                soundEmitter.Play();
            }
            foreach (StudioEventEmitter soundEmitter in laserSoundEmitters)
            {
                soundEmitter.Play();
            }
            if (playImpactSound)
            {
                impactSoundEmitter.Play();
            }
        }
    }

    private void PlayStopLaserSound()
    {
        if (!muteAudio)
        {
            // The looping sounds are stopped before the one-shot stop sounds play, so the two
            // don't overlap.
            StopLaserSounds();

            foreach (StudioEventEmitter soundEmitter in laserStopSoundEmitters)
            {
                soundEmitter.Play();
            }
            if (playImpactSound)
            {
                impactStopSoundEmitter.Play();
            }
        }
    }

    private void StopLaserSounds()
    {
        if (!muteAudio)
        {
            foreach (StudioEventEmitter soundEmitter in laserSoundEmitters)
            {
                soundEmitter.Stop();
            }
            if (playImpactSound)
            {
                impactSoundEmitter.Stop();
            }
        }
    }

    /// <summary>
    /// laserStarted is set at once, so Update starts raycasting before the start event shows the
    /// beam. AddAnimation with delay 0 queues the looping shoot to follow the transition on track
    /// 0.
    /// </summary>
    public void StartLaser()
    {
        if (!laserStarted)
        {
            laserStarted = true;
            skeletonAnimation.state.SetAnimation(0, idleToShootAnimation, false);
            skeletonAnimation.state.AddAnimation(0, shootAnimation, true, 0);
            StartOppositeLasers();
        }
    }

    public void StopLaser()
    {
        if (laserStarted)
        {
            laserStarted = false;
            // The opposite laser is stopped only while track 0 still plays shoot or idle-to-shoot,
            // meaning this laser was in its firing phase.
            if (shootAnimation.Animation == skeletonAnimation.AnimationState.GetCurrent(0).Animation
                || idleToShootAnimation.Animation == skeletonAnimation.AnimationState.GetCurrent(0).Animation)
            {
                StopOppositeLasers();
            }
            skeletonAnimation.state.SetAnimation(0, shootToIdleAnimation, false);
            skeletonAnimation.state.AddAnimation(0, idleAnimation, true, 0);
        }
    }

    public void ToggleLaser()
    {
        if (laserStarted)
        {
            StopLaser();
        }
        else
        {
            StartLaser();
        }
    }

    /// <summary>
    /// The opposite skeleton is driven with this laser's own animation assets, so the assets must
    /// exist on its skeleton data too.
    /// </summary>
    private void StartOppositeLasers()
    {
        if (oppositeLasers.Length != 0)
        {
            oppositeLasers[laserIndex].state.SetAnimation(0, idleToShootAnimation, false);
            oppositeLasers[laserIndex].state.AddAnimation(0, shootAnimation, true, 0);
        }
    }

    private void StopOppositeLasers()
    {
        if (oppositeLasers.Length != 0)
        {
            oppositeLasers[laserIndex].state.SetAnimation(0, shootToIdleAnimation, false);
            oppositeLasers[laserIndex].state.AddAnimation(0, idleAnimation, true, 0);
            // After stopping, the index moves to the next opposite laser and wraps; with 3
            // entries, index 2 becomes 3 and is reset to 0.
            laserIndex++;
            if (laserIndex >= oppositeLasers.Length)
            {
                laserIndex = 0;
            }
        }
    }

    /// <summary>
    /// Spawn puts the laser back to idle with its effects off and the skeleton enabled again. It
    /// restarts firing only when shootOnSpawn is set.
    /// </summary>
    public void Spawn()
    {
        skeletonAnimation.enabled = true;
        laserStarted = false;
        laserGraphics.SetActive(false);
        damager.gameObject.SetActive(false);
        skeletonAnimation.state.SetAnimation(0, idleAnimation, true);
        StopLaserSounds();
        StopParticles();
        if (laserTrail != null)
        {
            laserTrail.emitting = false;
            laserTrail.Clear();
        }

        if (oppositeLasers.Length != 0)
        {
            // Only the opposite laser at the current index is set back to idle, and this happens
            // before the index is reset to 0.
            oppositeLasers[laserIndex].state.SetAnimation(0, idleAnimation, true);
        }
        laserIndex = 0;

        if (shootOnSpawn)
        {
            StartLaser();
        }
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
            // Whether the beam was visible is read before the graphics are hidden, so the stop
            // sound plays only if the laser was actually firing.
            bool firing = laserGraphics.activeSelf;
            // Turning off the skeleton freezes its animation, so no more start or stop events
            // arrive until Spawn turns it back on.
            skeletonAnimation.enabled = false;
            laserStarted = false;
            laserGraphics.SetActive(false);
            if (firing)
            {
                PlayStopLaserSound();
            }
            StopParticles();
        }
    }

    public void RestartToStartPosition()
    {
    }
}
