/*
 * A pipe the player dashes through from one end to the other. Trigger callbacks track whether the
 * player is inside. While that holds and no pipe dash is running, Update asks the player's dash
 * component to start a pipe dash between the collider's left and right edges. On success it places
 * the enter and exit sounds by dash direction and starts an FMOD snapshot.
 * SetPlayerOnDashPipe(false) ends the run with smoke, the exit sound, the snapshot stopped and a
 * short delay before another dash can begin.
 */
using System.Collections;
using UnityEngine;

public class DashPipe : MonoBehaviour, IActiveObject
{

    [SerializeField]
    private float speedAfterDashPipe = 20f;

    [SerializeField]
    private bool isTransitionPipe;

    [SerializeField]
    private BoxCollider2D topCollider;

    [SerializeField]
    private BoxCollider2D bottomCollider;

    [SerializeField]
    private ParticleSystem smokeParticle;

    [SerializeField]
    private FMODUnity.StudioEventEmitter enterSoundEmitter;

    [SerializeField]
    private FMODUnity.StudioEventEmitter exitSoundEmitter;

    /// <summary>
    /// One snapshot instance is created in Start, reused for every pass and released in OnDestroy.
    /// </summary>
    private FMOD.Studio.EventInstance snapshot;

    private Vector2 leftPos;
    private Vector2 rightPos;

    private float dashDistance;

    string levelIndex;

    /// <summary>
    /// Set by this pipe's trigger, while playerOnDashPipe is set during a running pipe dash.
    /// </summary>
    private bool playerOnDashTrigger = false;
    private bool playerOnDashPipe = false;

    void Start()
    {
        Checkpoint checkpoint = GetComponentInParent<Checkpoint>();
        if (checkpoint != null)
        {
            levelIndex = checkpoint.GetRoomID();
            GameManager.Instance.activeObjects.Add(this);
        }
        if (levelIndex == null)
            Debug.Log("level index not found");
        BoxCollider2D collider = GetComponent<BoxCollider2D>();
        // The top and bottom colliders are centred horizontally on the main collider and made 0.8
        // narrower (width 6 gives 4.8). They keep their own vertical offset and height.
        topCollider.offset = new Vector2(collider.offset.x, topCollider.offset.y);
        topCollider.size = new Vector2(collider.size.x - 0.8f, topCollider.size.y);
        bottomCollider.offset = new Vector2(collider.offset.x, bottomCollider.offset.y);
        bottomCollider.size = new Vector2(collider.size.x - 0.8f, bottomCollider.size.y);
        // The end points are the collider's world left and right edges at the pipe's own height,
        // and their distance is passed as the dash length.
        leftPos = new Vector2(collider.bounds.min.x, transform.position.y);
        rightPos = new Vector2(collider.bounds.max.x, transform.position.y);
        dashDistance = Vector2.Distance(leftPos, rightPos);
        snapshot = FMODUnity.RuntimeManager.CreateInstance("snapshot:/DashPipe");
    }

    private void Update()
    {
        if (playerOnDashTrigger && !playerOnDashPipe)
        {
            // This pipe is passed along with both ends, the length and the exit speed; the sounds
            // and snapshot start only when the call returns true.
            if (Player.Instance.playerDash.StartPipeDash(leftPos, rightPos, dashDistance, speedAfterDashPipe, this))
            {
                // A positive x means left to right, so the enter sound sits at the left end and
                // the exit sound at the right.
                if (Player.Instance.playerDash.GetDashDirection().x > 0)
                {
                    enterSoundEmitter.transform.position = leftPos;
                    exitSoundEmitter.transform.position = rightPos;
                }
                else
                {
                    enterSoundEmitter.transform.position = rightPos;
                    exitSoundEmitter.transform.position = leftPos;
                }
                enterSoundEmitter.Play();
                SetPlayerOnDashPipe(true);
                snapshot.start();
            }
        }
    }

    public void SetPlayerOnDashPipe(bool onDashPipe)
    {
        if (onDashPipe == false)
        {
            PlaySmokeParticle();
            exitSoundEmitter.Play();
            snapshot.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            Player.Instance.DisableActionsForSeconds(0.1f);
            // playerOnDashPipe clears 0.05 s later, so Update cannot start a new pipe dash at once
            // while the player is still in the trigger.
            StartCoroutine(WaitAndSetPlayerOnDashPipeFalse());
        }
        else
        {
            playerOnDashPipe = onDashPipe;
        }
    }

    IEnumerator WaitAndSetPlayerOnDashPipeFalse()
    {
        yield return new WaitForSeconds(0.05f);
        playerOnDashPipe = false;
    }

    void PlaySmokeParticle()
    {
        if (smokeParticle != null)
        {
            // Smoke appears at the exit end for the current dash direction.
            if (Player.Instance.GetDashDirection().x > 0)
                smokeParticle.transform.position = rightPos;
            else
                smokeParticle.transform.position = leftPos;
            smokeParticle.Play();
        }
    }

    #region Triggers

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerOnDashTrigger = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            playerOnDashTrigger = false;
        }
    }

    #endregion Triggers

    #region Gameplay interface

    public void Show(string roomID)
    {
        if (roomID == levelIndex)
        {
            // A transition pipe that the player is still inside keeps its state, so a dash running
            // across a room change is not cut off.
            if (!playerOnDashTrigger || !isTransitionPipe)
            {
                StopAllCoroutines();
                playerOnDashPipe = false;
                playerOnDashTrigger = false;
                snapshot.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            }
        }
    }

    public void Hide(string roomID)
    { }

    public void RestartToStartPosition()
    { }

    #endregion Gameplay interface

    private void OnDestroy()
    {
        snapshot.release();
    }
}
