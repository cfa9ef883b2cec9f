/*
 * A crusher that moves back and forth between its spawn point and spawn plus endPos. Coroutines
 * step a small state machine. WaitAndStartAction idles and cues start audio, then sets ACTION, and
 * Update lerps to the far end at moveSpeedAction. On arrival ChangeDirection swaps the endpoints
 * and WaitAndStartReturn holds in HIT; DoReturn then sets RETURN, Update lerps back at
 * moveSpeedReturn, and the cycle repeats. Audio uses either one FMOD event driven by a "Crusher"
 * parameter or separate start, hit and stop emitters. Show respawns it in its room and Hide
 * freezes it elsewhere.
 */
using System.Collections;
using System.Collections.Generic;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class Crusher : MonoBehaviour, IActiveObject
{
    /// <summary>
    /// Offset from the spawn position to the far end, in world units.
    /// </summary>
    [SerializeField]
    private Vector2 endPos = new Vector2(5f, 0f);

    [SerializeField]
    private float moveSpeedAction = 5f;

    [SerializeField]
    private float moveSpeedReturn = 2f;

    [SerializeField]
    private float waitTimeBeforeAction = 1f;

    [SerializeField]
    private float waitTimeAfterAction = 1f;

    [SerializeField]
    private bool moveAtStart = false;

    /// <summary>
    /// Resized in Awake to the main collider's width minus 0.05.
    /// </summary>
    [SerializeField]
    List<BoxCollider2D> horizontalColliders;

    [SerializeField]
    List<BoxCollider2D> verticalColliders;

    [Header("Audio")]

    [SerializeField]
    private StudioEventEmitter audioEventEmitter;

    [SerializeField]
    private StudioEventEmitter startAudioEvent;

    [SerializeField]
    private StudioEventEmitter hitAudioEvent;

    [SerializeField]
    private StudioEventEmitter stopAudioEvent;

    [SerializeField]
    private bool useFullAudioEvent = false;

    [SerializeField]
    private bool disableSoundEvents = false;

    /// <summary>
    /// Update moves the crusher only in ACTION and RETURN; IDLE and HIT are waits run by
    /// coroutines.
    /// </summary>
    private MoveState moveState = MoveState.IDLE;

    private BoxCollider2D boxCollider;

    private Vector2 spawnPos;

    /// <summary>
    /// These are swapped by ChangeDirection after each leg, so Update always lerps from
    /// startPosGlobal to endPosGlobal.
    /// </summary>
    private Vector2 startPosGlobal;
    private Vector2 endPosGlobal;

    /// <summary>
    /// Lerp progress along the current leg, from 0 to 1.
    /// </summary>
    private float timeStep = 0;
    private float distance;

    string levelIndex;

    private bool isActive = false;

    private void Awake()
    {
        spawnPos = transform.position;
        SetStartPositions();

        boxCollider = GetComponent<BoxCollider2D>();

        // Each horizontal child collider takes the main collider's width less 0.05 and keeps its
        // own height; a width of 3 gives 2.95.
        foreach (BoxCollider2D collider in horizontalColliders)
        {
            float newSizeX = boxCollider.size.x;
            newSizeX -= 0.05f;
            collider.size = new Vector2(newSizeX, collider.size.y);

        }

        foreach (BoxCollider2D collider in verticalColliders)
        {
            float newSizeY = boxCollider.size.y;
            newSizeY -= 0.05f;
            collider.size = new Vector2(collider.size.x, newSizeY);
        }
    }

    void Start()
    {
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
    }

    void Update()
    {
            
        if (moveState == MoveState.ACTION)
        {
            if (timeStep <= 1)
            {
                // Speed becomes lerp progress by dividing by the leg length. At speed 5 over 5
                // units with 0.02 s frames, timeStep grows by 0.02 per frame, so a leg takes about
                // one second.
                distance = Vector2.Distance(startPosGlobal, endPosGlobal);
                timeStep += (Time.deltaTime * moveSpeedAction) / distance;
                transform.position = Vector2.Lerp(startPosGlobal, endPosGlobal, timeStep);
            }
            else
            {
                // StartCoroutine runs WaitAndStartReturn up to its first yield at once. moveState
                // is therefore already HIT on the next frame, and this branch does not repeat.
                ChangeDirection();
                StartCoroutine(WaitAndStartReturn());
            }
        }
        else if (moveState == MoveState.RETURN)
        {
            if (timeStep <= 1)
            {
                distance = Vector2.Distance(startPosGlobal, endPosGlobal);
                timeStep += (Time.deltaTime * moveSpeedReturn) / distance;
                transform.position = Vector2.Lerp(startPosGlobal, endPosGlobal, timeStep);

            }
            else
            {
                if (!disableSoundEvents)
                {
                    if (useFullAudioEvent)
                    {
                        // The full event gets parameter 0 on stop, 1 at the hit, 2 on return and 3
                        // when the return ends.
                        SetAudioEventParameter(3);
                    }
                    else
                    {
                        if (hitAudioEvent != null)
                            hitAudioEvent.Stop();
                        if (stopAudioEvent != null)
                            stopAudioEvent.Play();
                    }
                }
                ChangeDirection();
                // WaitAndStartAction sets IDLE before its first yield, so this branch also runs
                // only once per arrival.
                StartCoroutine(WaitAndStartAction());
            }
        }
    }

    void SetAudioEventParameter(float newValue)
    {
        audioEventEmitter.SetParameter("Crusher", newValue);
    }

    void ChangeDirection()
    {
        // Snaps to the exact endpoint, because timeStep overshoots 1 on the last frame.
        transform.position = endPosGlobal;
        timeStep = 0f;
        Vector2 tmp = startPosGlobal;
        startPosGlobal = endPosGlobal;
        endPosGlobal = tmp;
    }

    public void StartMoving()
    {
        // The guard keeps repeated calls from restarting the cycle; Spawn, Hide and
        // RestartToStartPosition clear isActive.
        if (!isActive)
        {
            StopAllCoroutines();
            StartCoroutine(WaitAndStartAction());
            isActive = true;
        }
    }

    void DoNextAction()
    {
        if (moveState == MoveState.IDLE)
        {

        }
        else if (moveState == MoveState.ACTION)
        {

        }
        else if (moveState == MoveState.HIT)
        {

        }
        else if (moveState == MoveState.RETURN)
        {

        }
    }

    IEnumerator DoAction()
    {
        SetMoveState(MoveState.ACTION);
        yield return null;
    }

    IEnumerator DoReturn()
    {
        SetMoveState(MoveState.RETURN);
        if (useFullAudioEvent && !disableSoundEvents)
            SetAudioEventParameter(2);
        yield return null;
    }

    // Going into action
    IEnumerator WaitAndStartAction()
    {
        SetMoveState(MoveState.IDLE);
        // Audio is cued 0.2 s before motion while the total pause stays waitTimeBeforeAction. A
        // value of 1 gives 0.8 s of silence, then 0.2 s with the start sound.
        yield return new WaitForSeconds(waitTimeBeforeAction - 0.2f);
        StopAudioEvents();
        if (!disableSoundEvents)
        {
            if (useFullAudioEvent)
            {
                audioEventEmitter.Play();
            }
            else
            {
                if (stopAudioEvent != null)
                    stopAudioEvent.Stop();
                if (startAudioEvent != null)
                    startAudioEvent.Play();
            }
        }
        yield return new WaitForSeconds(0.2f);

        // DoAction only sets ACTION; Update does the moving.
        StartCoroutine(DoAction());

    }

    // Returning
    IEnumerator WaitAndStartReturn()
    {
        SetMoveState(MoveState.HIT);
        if (!disableSoundEvents)
        {
            if (useFullAudioEvent)
            {
                SetAudioEventParameter(1);
            }
            else
            {
                if (startAudioEvent != null)
                    startAudioEvent.Stop();
                if (hitAudioEvent != null)
                    hitAudioEvent.Play();
            }
        }

        yield return new WaitForSeconds(waitTimeAfterAction);

        StartCoroutine(DoReturn());
    }

    #region Spawning

    void SetStartPositions()
    {
        transform.position = spawnPos;
        // Both ends are recomputed from spawnPos, so a respawned cycle always heads first toward
        // spawn plus endPos.
        startPosGlobal = transform.position;
        endPosGlobal = (Vector2)transform.position + endPos;
    }

    public void Spawn()
    {
        StopAudioEvents();
        StopAllCoroutines();
        SetStartPositions();
        SetMoveState(MoveState.IDLE);
        timeStep = 0;
        isActive = false;
        // Turns Update back on after Hide disabled it.
        enabled = true;
        if (moveAtStart)
            StartMoving();
    }

    #endregion Spawning

    void SetMoveState(MoveState newState)
    {
        moveState = newState;
    }

    IEnumerator ReturnToStartPos()
    {
        // If the current leg starts at spawn, the ends are swapped and progress is mirrored (0.3
        // becomes 0.7). The crusher keeps its position and heads back to spawn from there.
        if (spawnPos == startPosGlobal)
        {
            startPosGlobal = endPosGlobal;
            endPosGlobal = spawnPos;
            timeStep = 1 - timeStep;
        }

        SetMoveState(MoveState.RETURN);

        while (timeStep <= 1)
        {
            distance = Vector2.Distance(startPosGlobal, endPosGlobal);
            timeStep += (Time.deltaTime * moveSpeedReturn) / distance;
            transform.position = Vector2.Lerp(startPosGlobal, endPosGlobal, timeStep);
            yield return null;
        }
        // ChangeDirection leaves startPosGlobal at spawn, ready for a normal action leg.
        ChangeDirection();
        SetMoveState(MoveState.IDLE);
    }

    enum MoveState
    {
        IDLE,
        ACTION,
        HIT,
        RETURN
    }

    #region AudioEvents

    /// <summary>
    /// In full mode the single event stops and its parameter resets to 0. In split mode all three
    /// emitters stop, skipping any that are unassigned.
    /// </summary>
    void StopAudioEvents()
    {
        if (!disableSoundEvents)
        {
            if (useFullAudioEvent)
            {
                audioEventEmitter.Stop();
                SetAudioEventParameter(0);
            }
            else
            {
                if (startAudioEvent != null)
                    startAudioEvent.Stop();
                if (stopAudioEvent != null)
                    stopAudioEvent.Stop();
                if (hitAudioEvent != null)
                    hitAudioEvent.Stop();
            }
        }
    }

    #endregion AudioEvents

    #region Gameplay interface

    public void Show(string roomID)
    {
        if (roomID == levelIndex)
            Spawn();
    }

    public void Hide(string roomID)
    {
        if (roomID != levelIndex)
        {
            // Disabling the component stops Update, so the crusher stays where it is while its
            // room is not shown.
            isActive = false;
            enabled = false;
            StopAudioEvents();
            StopAllCoroutines();
        }
    }

    /// <summary>
    /// Restarts from the current position. Position, moveState and timeStep are left as they are.
    /// </summary>
    public void RestartToStartPosition()
    {
        StopAudioEvents();
        StopAllCoroutines();
        enabled = true;
        isActive = false;
        if (moveAtStart)
            StartMoving();
    }

    #endregion Gameplay interface
}
