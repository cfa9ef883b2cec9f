/*
 * A breakable zone that aims the player's dash at its centre. Entering the trigger turns it on,
 * shows an arrow that Update rotates every frame, and registers it with the player through
 * SetDashZone; leaving turns it off. Action, when the player is in LIGHTDASH, breaks it: the
 * collider goes off, glass pieces are flung and later hidden, and WaitAndRespawn calls Reset after
 * respawnTime. Show resets it in its own room, and Hide deactivates the whole GameObject
 * elsewhere.
 */
using System.Collections;
using System.Collections.Generic;
using FMODUnity;
using Spine.Unity;
using UnityEngine;

public class DashZone : MonoBehaviour, IActiveObject
{
    [SerializeField]
    private float respawnTime = 5f;

    [SerializeField]
    private GameObject arrow;

    [SerializeField]
    private GameObject dashZoneLight;

    [SerializeField]
    private AnimationReferenceAsset offAnimation;

    [SerializeField]
    private AnimationReferenceAsset onAnimation;

    [SerializeField]
    private AnimationReferenceAsset actionAnimation;

    [SerializeField]
    private List<Rigidbody2D> glassPieces;

    [Header("Audio")]

    [SerializeField]
    private StudioEventEmitter onSound;

    [SerializeField]
    private StudioEventEmitter offSound;

    [SerializeField]
    private StudioEventEmitter destroySound;

    /// <summary>
    /// Start positions in the same order as glassPieces; RestartToStartPosition pairs the two lists
    /// by index.
    /// </summary>
    private List<Vector2> glassPieceStartPos;

    private SkeletonAnimation skeletonAnimation;

    ParticleSystem ps;

    private Collider2D zoneCollider;

    string levelIndex;

    private DashZoneState dashZoneState;

    private enum DashZoneState
    {
        OFF,
        ON,
        ACTION
    }

    /// <summary>
    /// True while the player is inside an intact zone, and drives the arrow update.
    /// </summary>
    private bool isActive = false;

    /// <summary>
    /// Set by Action and cleared only by Reset; while it is set, the trigger callbacks ignore the
    /// player.
    /// </summary>
    private bool isDestroyed = false;

    private Vector2 dashDirection;

    private void Start()
    {
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();
        ps = GetComponentInChildren<ParticleSystem>();
        zoneCollider = GetComponent<Collider2D>();
        arrow.SetActive(false);

        glassPieceStartPos = new List<Vector2>();
        foreach (Rigidbody2D piece in glassPieces)
        {
            glassPieceStartPos.Add(piece.transform.position);
        }
    }

    private void Update()
    {
        if (isActive)
            SetArrowRotation();
    }

    public void Action()
    {
        // The state check keeps a break from running twice before the collider is off.
        if (Player.Instance.IsPlayerState(Player.PlayerState.LIGHTDASH) && dashZoneState != DashZoneState.ACTION)
        {
            dashZoneState = DashZoneState.ACTION;
            isDestroyed = true;
            zoneCollider.enabled = false;
            ExplodePieces();
            SetAnimation();
            arrow.SetActive(false);
            dashZoneLight.SetActive(false);
            isActive = false;
            ps.Stop();
            // Unregisters from the player before the respawn wait starts.
            Player.Instance.SetDashZone(false, this);
            StartCoroutine(WaitAndRespawn(respawnTime));
            onSound.Stop();
            destroySound.Play();
        }
    }

    private void SetAnimation()
    {
        switch (dashZoneState)
        {
            case DashZoneState.OFF:
                // OFF lets a break animation play to its end rather than cutting straight to the
                // off loop.
                if (skeletonAnimation.AnimationState.GetCurrent(0).Animation != actionAnimation.Animation)
                    skeletonAnimation.AnimationState.SetAnimation(0, offAnimation.Animation, true);
                break;

            case DashZoneState.ON:
                skeletonAnimation.AnimationState.SetAnimation(0, onAnimation.Animation, true);
                break;

            case DashZoneState.ACTION:
                skeletonAnimation.AnimationState.SetAnimation(0, actionAnimation.Animation, false);
                break;
        }
    }

    void SetArrowRotation()
    {
        // Vector from the player to the zone centre, with the arrow angle taken from atan2 of it.
        // A player directly left of the zone gives (d,0), which is 0 degrees and points right.
        dashDirection = transform.position - Player.Instance.GetPlayerPosition();
        Quaternion rotation = Quaternion.AngleAxis(Mathf.Atan2(dashDirection.y, dashDirection.x) * Mathf.Rad2Deg, Vector3.forward);
        arrow.transform.rotation = rotation;
    }

    void ExplodePieces()
    {
        foreach (Rigidbody2D piece in glassPieces)
        {
            piece.gameObject.SetActive(true);
            piece.isKinematic = false;
            piece.freezeRotation = false;
            Vector3 pieceDir = (piece.transform.position - transform.position).normalized;
            // Each piece is pushed outward from the centre with a random impulse of 2 to 10 and
            // spun by up to 30 either way.
            piece.AddForce(pieceDir * Random.Range(2f, 10f), ForceMode2D.Impulse);
            piece.AddTorque(Random.Range(-30f, 30f));
            // Pieces fall freely for 2 s plus the 0.5 s counted by the loop in FadeOutPiece. They
            // are then frozen, hidden and moved back to where they were when the break began.
            StartCoroutine(FadeOutPiece(piece, piece.transform.position, 2f, 0.5f));
        }
    }

    public IEnumerator FadeOutPiece(Rigidbody2D piece, Vector2 spawnPos, float delayTime, float fadeTime)
    {
        yield return new WaitForSeconds(delayTime);
        float elapsedTime = 0f;
        while (elapsedTime < fadeTime)
        {
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        piece.isKinematic = true;
        piece.freezeRotation = true;
        piece.gameObject.SetActive(false);
        piece.transform.position = spawnPos;
    }

    public IEnumerator WaitAndRespawn(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Reset stops every coroutine, so a respawnTime under 2.5 s cuts piece fades short.
        // RestartToStartPosition still returns the pieces.
        Reset();
    }

    public Vector2 GetDashDirection()
    {
        // Unit vector from the player toward the zone centre, updated only while isActive.
        return dashDirection.normalized;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && !isDestroyed)
        {
            isActive = true;
            arrow.SetActive(true);
            Player.Instance.SetDashZone(true, this);
            dashZoneState = DashZoneState.ON;
            SetAnimation();
            ps.Play();
            onSound.Play();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && !isDestroyed)
        {
            isActive = false;
            arrow.SetActive(false);
            Player.Instance.SetDashZone(false, this);
            dashZoneState = DashZoneState.OFF;
            SetAnimation();
            onSound.Stop();
            offSound.Play();
        }
    }

    private void Reset()
    {
        StopAllCoroutines();
        onSound.Stop();
        // Reactivates the GameObject that Hide may have turned off.
        gameObject.SetActive(true);
        zoneCollider.enabled = true;
        dashZoneState = DashZoneState.OFF;
        skeletonAnimation.AnimationState.SetAnimation(0, offAnimation.Animation, true);
        isActive = false;
        isDestroyed = false;
        arrow.SetActive(false);
        dashZoneLight.SetActive(true);
        ps.Play();
        RestartToStartPosition();
    }

    #region Gameplay interface

    public void Show(string roomID)
    {
        if (levelIndex == roomID)
            Reset();
    }

    public void Hide(string roomID)
    {
        if (levelIndex != roomID)
        {
            // Deactivating the GameObject stops its coroutines, including a pending respawn; Show
            // restores it later through Reset.
            gameObject.SetActive(false);
            RestartToStartPosition();
        }
    }

    public void RestartToStartPosition()
    {
        // Each piece goes back to its recorded start, hidden, kinematic and with rotation frozen,
        // ready for the next break.
        for (int i = 0; i < glassPieces.Count; i++)
        {
            glassPieces[i].transform.position = glassPieceStartPos[i];
            glassPieces[i].gameObject.SetActive(false);
            glassPieces[i].isKinematic = true;
            glassPieces[i].freezeRotation = true;
        }
    }

    #endregion Gameplay interface
}
