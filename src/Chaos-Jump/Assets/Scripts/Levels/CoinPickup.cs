/*
 * Runs one collectable coin. Start records its position and room and registers it with
 * GameManager. On player contact, Collect plays the vanish animation, sound and particles. After a
 * short delay the coin flies to the player each frame, and on arrival it adds itself to the UI
 * count and hides. Spawn returns a collected but unsaved coin to its start, so Save must run
 * before a respawn for the pickup to stay collected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class CoinPickup : MonoBehaviour, ICollectable, IActiveObject
{
    public float id;
    /// <summary>
    /// Units per second, used for both the movement step and the progress counter.
    /// </summary>
    float speed =30f;
    [FMODUnity.EventRef]
    public string pickupSound;
    bool collected;
    /// <summary>
    /// When true, Spawn leaves the coin collected, so a pickup survives respawns.
    /// </summary>
    bool saved;
    /// <summary>
    /// True only during the flight to the player, from the end of the 0.75 s wait until the coin
    /// arrives.
    /// </summary>
    bool isActive;
    float progress;
    Vector3 startPos;
    Vector3 coinUIPos;
    Vector3 newPosition;
    SkeletonAnimation skeletonAnimation;
    ParticleSystem[] coinParticleSystems;
    MeshRenderer animRenderer;
    Collider2D collider2d;
    string roomID;
    /// <summary>
    /// Guards Show so the coin joins currentCoins and updates the count at most once.
    /// </summary>
    bool coinAdded;
    // Start is called before the first frame update
    void Start()
    {
        // Captured before any movement; Spawn restores it.
        startPos = transform.position;
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        animRenderer = GetComponentInChildren<MeshRenderer>();
        coinParticleSystems = GetComponentsInChildren<ParticleSystem>();
        collider2d = GetComponent<Collider2D>();
        GameManager.Instance.coins.Add(this);
        GameManager.Instance.activeObjects.Add(this);
        // Requires a Checkpoint on this object or a parent. Show compares this room ID with the
        // one it is given.
        roomID = GetComponentInParent<Checkpoint>().GetRoomID();
    }

    private void OnEnable()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Flight pauses while the player is killed and resumes once IsKilled is false again.
        if (collected && isActive && !Player.Instance.IsKilled)
        {
            newPosition = new Vector3(Player.Instance.GetPlayerPosition().x, Player.Instance.GetPlayerPosition().y, 0);
            // MoveTowards never overshoots. At 30 units/s and 60 fps, each step is 0.5 units, so
            // the 0.1 check below is reached without jitter.
            transform.position = Vector3.MoveTowards(transform.position, newPosition, speed * Time.deltaTime);
            progress += speed * Time.deltaTime;
            // Clearing isActive makes the arrival branch run once. The UI coin is added only here,
            // not in Collect.
            if (Vector2.Distance(transform.position, newPosition) <= 0.1f)
            {
                UIHandler.Instance.AddCoinToUI();
                animRenderer.enabled = false;
                isActive = false;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && !Player.Instance.IsKilled)
        {
            Collect();
        }
    }

    IEnumerator WaitAndStartMoving(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // TimeScale 7 speeds up the idle loop while the coin flies.
        skeletonAnimation.AnimationState.TimeScale = 7f;
        skeletonAnimation.AnimationState.SetAnimation(0, "idl", true);
        // The UI sorting layer draws the coin above level art during the flight.
        animRenderer.sortingLayerName = "UI";
        isActive = true;
    }

    void PlayParticle()
    {
        foreach (ParticleSystem particle in coinParticleSystems)
        {
            particle.Play();
        }
    }

    void PlayAudio()
    {
        AudioUtils.Play(pickupSound, transform.position);
    }

    public void Collect()
    {
        // Makes Collect idempotent. Disabling the collider also stops further trigger calls.
        if (!collected)
        {
            collider2d.enabled = false;
            collected = true;
            // The 0.75 s wait lets the non-looping vanish animation play before the flight starts.
            StartCoroutine(WaitAndStartMoving(0.75f));
            skeletonAnimation.AnimationState.SetAnimation(0, "vanish", false);
            SetAnimationPositionZ(-8);
            PlayAudio();
            PlayParticle();
            GameManager.Instance.FindCollectable(this);
            PlayerStatsHandler.Instance.AddCoin();
        }
    }

    void SetAnimationPositionZ(float newPosZ)
    {
        Vector3 newPos = skeletonAnimation.transform.position;
        newPos.z = newPosZ;
        skeletonAnimation.transform.position = newPos;
    }

    public void Save()
    {
        saved = true;
    }

    public void Spawn()
    {
        // Resets only a coin picked up since the last Save. StopAllCoroutines keeps a pending
        // WaitAndStartMoving from setting isActive after the reset.
        if (collected && !saved)
        {
            collider2d.enabled = true;
            collected = false;
            isActive = false;
            StopAllCoroutines();
            transform.position = startPos;
            animRenderer.sortingLayerName = "FrontOfPlatform";
            animRenderer.enabled = true;
            skeletonAnimation.AnimationState.TimeScale = 1;
            skeletonAnimation.AnimationState.SetAnimation(0, "idl", true);
        }
    }

    public void Show(string roomID)
    {
        if (this.roomID == roomID && !coinAdded)
        {
            GameManager.Instance.currentCoins.Add(this);
            coinAdded = true;
            UIHandler.Instance.UpdateCoinCount();
        }
    }

    public void Hide(string roomID)
    {
    }

    public void RestartToStartPosition()
    {

    }
}
