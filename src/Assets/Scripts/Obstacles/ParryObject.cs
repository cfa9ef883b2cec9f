/*
 * Runs a breakable target that a dashing player hits to parry. The hit stops the dash, bounces the
 * player upward, refills dash and double jump, freezes time briefly and deactivates the target.
 * After respawnTime the target returns with a respawn animation; if a roll animation is still
 * playing, WaitAndRespawn only sets active and WaitRollAnimationToFinish spawns it when the roll
 * ends. Spawn, used by Show and RestartToStartPosition, restores the target instantly unless it is
 * meant to appear through CinematicSpawn first.
 */
using Com.LuisPedroFonseca.ProCamera2D; 
using Spine.Unity;
using System.Collections;
using UnityEngine;

public class ParryObject : MonoBehaviour, IActiveObject
{
    [SerializeField]
    private AnimationReferenceAsset idleActiveAnimation;
    [SerializeField]
    private AnimationReferenceAsset actionAnimation;
    [SerializeField]
    private AnimationReferenceAsset idleNotActiveAnimation;
    [SerializeField]
    private AnimationReferenceAsset rollNotActiveAnimation;
    [SerializeField]
    private AnimationReferenceAsset respawnAnimation;
    /// <summary>
    /// A negative value disables respawning after a parry.
    /// </summary>
    [SerializeField]
    private float respawnTime = 2f;
    /// <summary>
    /// Real-time length of the freeze during which Time.timeScale is zero.
    /// </summary>
    [SerializeField]
    private float stopTime = 0.05f;
    [SerializeField]
    private bool spawnWithCinematic = false;
    [Header("Audio")]
    [SerializeField]
    private FMODUnity.StudioEventEmitter parryAudioEmitter;
    [SerializeField]
    private FMODUnity.StudioEventEmitter rollAudioEmitter;
    [SerializeField]
    private FMODUnity.StudioEventEmitter spawnAudioEmitter;

    /// <summary>
    /// Set by CinematicSpawn, and lets Spawn restore a cinematic-only target afterwards.
    /// </summary>
    private bool spawned;

    private SkeletonAnimation skeletonAnimation;
    private SpriteRenderer[] pieceSprites;
    private ParticleSystem ps;
    private Collider2D parryCollider;
    private Renderer parryRenderer;

    private string levelIndex;

    /// <summary>
    /// True while the target can be parried. Roll only plays while it is false.
    /// </summary>
    private bool active = false;
    /// <summary>
    /// Tells WaitAndRespawn to leave the spawn to WaitRollAnimationToFinish.
    /// </summary>
    private bool rollAnimationActive = false;

    private void Start()
    {
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        parryCollider = GetComponent<Collider2D>();
        parryRenderer = GetComponentInChildren<Renderer>();
        ps = GetComponentInChildren<ParticleSystem>();
        pieceSprites = GetComponentsInChildren<SpriteRenderer>();
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
    }

    public void Parry()
    {
        Destroy();
        Player.Instance.SetDashReady();
        Player.Instance.SetDoubleJumpReady();
        skeletonAnimation.AnimationState.SetAnimation(0, actionAnimation, false);
        skeletonAnimation.AnimationState.AddAnimation(0, idleNotActiveAnimation, true, 0f);
        parryAudioEmitter.Play();
        // The freeze runs on the Player's coroutine runner, so StopAllCoroutines here, in Spawn,
        // in SpawnWithAnimation or in Hide cannot cancel it and leave timeScale at zero.
        Player.Instance.StartCoroutine(StopTimeForSeconds(stopTime));
        if (respawnTime >= 0f)
        {
            StartCoroutine(WaitAndRespawn(respawnTime));
        }
    }

    public void Roll()
    {
        if (!active)
        {
            skeletonAnimation.AnimationState.SetAnimation(0, rollNotActiveAnimation, false);
            rollAnimationActive = true;
            rollAudioEmitter.Play();
            StartCoroutine(WaitRollAnimationToFinish(rollNotActiveAnimation.Animation.Duration));
        }
    }

    /// <summary>
    /// If a respawn came due during the roll, active is already true and the spawn happens now.
    /// Otherwise the inactive idle loop resumes.
    /// </summary>
    IEnumerator WaitRollAnimationToFinish(float animationDuration)
    {
        yield return new WaitForSeconds(animationDuration);
        rollAnimationActive = false;
        if (active)
        {
            SpawnWithAnimation();
        }
        else
        {
            skeletonAnimation.AnimationState.SetAnimation(0, idleNotActiveAnimation, true);
        }
    }

    /// <summary>
    /// WaitForSecondsRealtime is needed because a scaled wait never finishes while timeScale is
    /// zero. Afterwards the scale is set to 1, not back to any earlier value.
    /// </summary>
    IEnumerator StopTimeForSeconds(float waitTime)
    {
        Time.timeScale = 0f;
        yield return new WaitForSecondsRealtime(waitTime);
        Time.timeScale = 1f;
        ProCamera2DShake.Instance.Shake(0);
        ShowSprites(false);
    }

    IEnumerator WaitAndRespawn(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        if (!rollAnimationActive)
        {
            SpawnWithAnimation();
        }
        else
        {
            active = true;
        }
    }

    /// <summary>
    /// StopAllCoroutines cancels any pending respawn or roll wait, so the spawn cannot run twice.
    /// The respawn animation is queued to flow into the active idle loop.
    /// </summary>
    private void SpawnWithAnimation()
    {
        StopAllCoroutines();
        PlayParticles();
        spawnAudioEmitter.Play();
        skeletonAnimation.enabled = true;
        skeletonAnimation.AnimationState.SetAnimation(0, respawnAnimation, false);
        skeletonAnimation.AnimationState.AddAnimation(0, idleActiveAnimation, true, 0f);
        parryCollider.enabled = true;
        parryRenderer.enabled = true;
        active = true;
        ShowSprites(false);
    }

    private void Spawn()
    {
        // Spawns unless spawnWithCinematic is set and the target has neither been spawned by
        // CinematicSpawn nor had cutscenes skipped in the options. Unlike SpawnWithAnimation, it
        // plays no particles, sound or respawn animation.
        if ((spawnWithCinematic && spawned) || (spawnWithCinematic && GameOptions.Instance.GetSkipCutscenes()) || !spawnWithCinematic)
        {
            StopAllCoroutines();
                skeletonAnimation.enabled = true;
                skeletonAnimation.AnimationState.SetAnimation(0, idleActiveAnimation, true);
                parryCollider.enabled = true;
                parryRenderer.enabled = true;
                active = true;
                ShowSprites(false);
        }
    }

    public void CinematicSpawn()
    {
        SpawnWithAnimation();
        spawned = true;
    }

    /// <summary>
    /// The renderer stays on, so the action animation that Parry sets afterwards is still drawn;
    /// only the collider and the active flag change.
    /// </summary>
    public void Destroy()
    {
        PlayParticles();
        active = false;
        parryCollider.enabled = false;
    }

    /// <summary>
    /// Every call in this class passes false, which hides all child SpriteRenderers cached in
    /// Start.
    /// </summary>
    private void ShowSprites(bool show)
    {
        for (int i = 0; i < pieceSprites.Length; i++)
        {
            pieceSprites[i].enabled = show;
        }
    }

    private void PlayParticles()
    {
        if (ps != null)
        {
            ps.Play();
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // Only these six dash states trigger a parry; a plain touch does nothing.
            if (Player.Instance.IsPlayerState(Player.PlayerState.DASH) 
                || Player.Instance.IsPlayerState(Player.PlayerState.SHORTDASH) 
                || Player.Instance.IsPlayerState(Player.PlayerState.DASHUP) 
                || Player.Instance.IsPlayerState(Player.PlayerState.SHORTDASHUP)
                || Player.Instance.IsPlayerState(Player.PlayerState.SHORTDASHDIAGONAL)
                || Player.Instance.IsPlayerState(Player.PlayerState.DASHDIAGONAL))
            {
                Player.Instance.StopDash();
                Player.Instance.SetPlayerState(Player.PlayerState.JUMPPAD);
                // Keeps the horizontal velocity and sets the vertical velocity to 7 for the
                // bounce.
                Player.Instance.SetVelocity(new Vector2(Player.Instance.GetVelocity().x, 7f));
                Player.Instance.CanControlMovement(true);
                Parry();
                Player.Instance.DisableParry();
            }
        }
    }

    public bool IsActive()
    {
        return active;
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
            // Parks the target outside its room. A freeze already running on the Player is left to
            // finish.
            StopAllCoroutines();
            parryRenderer.enabled = false;
            skeletonAnimation.enabled = false;
        }
    }

    public void RestartToStartPosition()
    {
        Spawn();
    }
}
