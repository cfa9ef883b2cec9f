/*
 * Runs a laser with no animation that fires the whole time its room is shown. Show activates the
 * object and starts the beam, and Hide deactivates it and stops the beam. While started,
 * RaycastCollision moves the mask, damager, trail and hit particles to the first hit along the
 * object's local up axis each frame, and stretches the damager's box to the beam length. StopAudio
 * silences the laser for good, because nothing here clears that flag.
 */
using FMODUnity;
using Spine.Unity;
using UnityEngine;
using Rewired.Integration.UnityUI;

public class LaserConstant : MonoBehaviour, IActiveObject
{
    public GameObject laserGraphics;
    public GameObject spriteMask;
    public GameObject damager;
    public ParticleSystem[] hitParticles;

    public float rayDistance = 15f;

    public Transform laserStartPos;
    public LayerMask collisionMask;

    public TrailRenderer laserTrail;

    [Header("Audio")]
    [SerializeField] private bool playOnlyImpactAudio;
    [SerializeField] private StudioEventEmitter laserSoundEmitter;
    [SerializeField] private StudioEventEmitter impactSoundEmitter;

    private Rigidbody2D rgbd2D;
    private bool laserStarted;
    private bool isActive;

    private Collider2D lastCollider;

    private string levelIndex;
    private BoxCollider2D damagerCollider;
    private bool audioStopped;

    void Start()
    {
        if (laserGraphics != null)
        {
            laserGraphics.SetActive(false);
        }
        rgbd2D = GetComponent<Rigidbody2D>();
        if (damager == null)
        {
            // If no damager is assigned, the GameObject of the first child Damager is used. Its
            // BoxCollider2D is the box that gets resized.
            damager = GetComponentInChildren<Damager>().gameObject;
        }
        damagerCollider = damager.GetComponent<BoxCollider2D>();
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
    }

    void Update()
    {
       if (laserStarted)
        {
            RaycastCollision();
        }
    }

    private void RaycastCollision()
    {
        Vector2 direction = transform.rotation * Vector3.up;
        RaycastHit2D hit = Physics2D.Raycast(laserStartPos.position, direction, rayDistance, collisionMask);

        if (hit.collider != null)
        {
            spriteMask.transform.position = hit.point;
            damager.transform.position = hit.point;
            // The height is the distance from the transform to the hit point; for a hit 4 units
            // away the box is 4 tall with a y offset of -2.
            SetDamagerCollider(Vector2.Distance(transform.position, hit.point));
            // On a change of collider, the trail is cleared and stops emitting for that frame. On
            // the next frame, hitting the same collider takes the else branch and turns emitting
            // back on.
            if (hit.collider != lastCollider && lastCollider != null)
            {
                if (laserTrail != null)
                {
                    laserTrail.emitting = false;
                    laserTrail.Clear();
                }
            }
            else
            {
                if (laserTrail != null)
                {
                    laserTrail.emitting = true;
                }
            }

            if (laserTrail != null)
            {
                laserTrail.transform.position = hit.point;
            }
            lastCollider = hit.collider;

            // Particle systems keep their own z and are turned to face along the surface normal.
            for (int i = 0; i < hitParticles.Length; i++)
            {
                hitParticles[i].transform.position = new Vector3(hit.point.x, hit.point.y, hitParticles[i].transform.position.z);
                hitParticles[i].transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
            }
        }
    }

    private void SetDamagerCollider(float newColliderHeight)
    {
        damagerCollider.size = new Vector2(damagerCollider.size.x, newColliderHeight);
        damagerCollider.offset = new Vector2(damagerCollider.offset.x, -newColliderHeight / 2f);
    }

    private void StartLaser()
    {
        laserGraphics.SetActive(true);
        laserStarted = true;
        StartParticles();
        StartSound();
        // The raycast runs right away so the beam end is placed in the same frame the graphics
        // appear, before the next Update.
        RaycastCollision();
    }

    private void StopLaser()
    {
        laserGraphics.SetActive(false);
        laserStarted = false;
        StopParticles();
        StopSound();
    }

    private void StartSound()
    {
        // Once StopAudio has run, starting the laser plays no sound. playOnlyImpactAudio leaves
        // out the beam loop but keeps the impact sound.
        if (!audioStopped)
        {
            if (laserSoundEmitter != null && !playOnlyImpactAudio)
            {
                laserSoundEmitter.Play();
            }
            if (impactSoundEmitter != null)
            {
                impactSoundEmitter.Play();
            }
        }
    }

    private void StopSound()
    {
        if (laserSoundEmitter != null && !playOnlyImpactAudio)
        {
            laserSoundEmitter.Stop();
        }
        if (impactSoundEmitter != null)
        {
            impactSoundEmitter.Stop();
        }
    }

    /// <summary>
    /// Sets a latch that StartSound checks, then stops whatever is playing now.
    /// </summary>
    public void StopAudio()
    {
        audioStopped = true;
        StopSound();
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

    public void Show(string roomID)
    {
        if (roomID == levelIndex)
        {
            // The object is activated before StartLaser, so the graphics and particles turn on
            // under an active parent.
            this.gameObject.SetActive(true);
            StartLaser();
        }
    }

    public void Hide(string roomID)
    {
        if (roomID != levelIndex)
        {
            this.gameObject.SetActive(false);
            StopLaser();
        }
    }

    public void RestartToStartPosition()
    {
    }
}
