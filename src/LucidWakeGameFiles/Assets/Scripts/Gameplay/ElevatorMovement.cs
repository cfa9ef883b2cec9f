/*
 * Runs a cable car that the player rides by holding its handle. While the player stays in the
 * trigger in the ONWALLHANDLE state, StartMoving shakes the camera and plays start sounds, and
 * after waitTimeBeforeMoving the WaitAndMove coroutine sets speed to activeSpeed. Update then
 * advances timeStep, the fraction of the line from spawnPos to endPos already covered. When
 * timeStep passes either end, Stop either turns the car back down at deactiveSpeed or, back at the
 * start, calls Init to return to idle. Each phase swaps the skeleton animations and starts or
 * stops matching audio emitters, all of which are null-checked.
 */
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using Com.LuisPedroFonseca.ProCamera2D;

public class ElevatorMovement : MonoBehaviour, IActiveObject
{
    // cable car
    [SerializeField] private Vector2 spawnPos;
    /// <summary>
    /// spawnPos and endPos are entered as offsets from the object's position and turned into world
    /// positions in Start. With the object at (10,0), the default endPos (0,3) makes the car travel
    /// to (10,3).
    /// </summary>
    [SerializeField] private Vector2 endPos = new Vector2(0, 3);
    [SerializeField] private float activeSpeed = 6f;
    [SerializeField] private float deactiveSpeed = 3f;
    [SerializeField] private float waitTimeBeforeMoving = 0.15f;
    /// <summary>
    /// When true, the handle cannot be grabbed during the climb until Stop at the top or Init sets
    /// canGrab again. When false, canGrab stays true throughout.
    /// </summary>
    [SerializeField] private bool resetHandleOnlyWhenUp = true;

    //cable simulation
    [SerializeField] private AnimationReferenceAsset idleAnimation;
    [SerializeField] private AnimationReferenceAsset shakeAnimation;
    [SerializeField] private AnimationReferenceAsset boostAnimation;
    [SerializeField] private AnimationReferenceAsset returnAnimation;
    [SerializeField] private SkeletonAnimation skeletonAnimation;
    [SerializeField] private SkeletonAnimation vipuAnimation;
    [SerializeField] private SkeletonAnimation[] chainAnimations;
    /// <summary>
    /// Higher values make the move one-shot repeat more often; see PlayAudio.
    /// </summary>
    [SerializeField] private float audioSpeedModifier = 2f;


    // wheel display
    [SerializeField] private GameObject wheelGameObject;
    
    private Vector2 startPos;
    /// <summary>
    /// Fraction of the path covered, 0 at spawnPos and 1 at endPos. Passing either bound ends the
    /// current leg in Stop.
    /// </summary>
    private float timeStep;
    private float distance;
    private bool isMoving = false;
    private bool canGrab = false;
    /// <summary>
    /// Signed speed in world units per second: positive moves toward endPos, negative moves back
    /// toward spawnPos.
    /// </summary>
    private float speed;
    private bool playerOnPlatform;
    /// <summary>
    /// Set once a climb has begun, so that the per-step trigger callback does not restart it. It is
    /// cleared at the top and in Init.
    /// </summary>
    private bool movingStarted;

    private string levelIndex;

    [HeaderAttribute("Audio")]
    [SerializeField] private StudioEventEmitter activateSoundEmitterOneShot;
    [SerializeField] private StudioEventEmitter stopSoundEmitterOneShot;
    [SerializeField] private StudioEventEmitter resetSoundEmitterOneShot;
    [SerializeField] private StudioEventEmitter moveAudioEmitterOneShot;
    [SerializeField] private StudioEventEmitter wheelMoveUpAudioEmitterLoop;
    [SerializeField] private StudioEventEmitter wheelMoveDownAudioEmitterLoop;
    [SerializeField] private StudioEventEmitter wheelStartMoveUpStudioEmitterOneShot;
    [SerializeField] private StudioEventEmitter wheelStopMoveUpStudioEmitterOneShot;
    [SerializeField] private StudioEventEmitter wheelStartMoveDownStudioEmitterOneShot;
    [SerializeField] private StudioEventEmitter wheelStopMoveDownStudioEmitterOneShot;
    [SerializeField] private StudioEventEmitter chainMoveUpAudioEmitterLoop;
    [SerializeField] private StudioEventEmitter chainMoveDownAudioEmitterLoop;

    /// <summary>
    /// Interval between move one-shots, and the time since the last one.
    /// </summary>
    float audioRate;
    float tempTime;

    private void Start()
    {
        // Converts the inspector offsets to world space. This relies on running exactly once, as
        // Start does.
        spawnPos = (Vector2)transform.position + spawnPos;
        endPos = (Vector2)transform.position + endPos;
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
    }

    void Update()
    {
        if (isMoving)
        {
            distance = Vector2.Distance(spawnPos, endPos);
            // timeStep grows by speed / distance each second, so speed is in world units. With
            // distance 3 and activeSpeed 6 the climb takes 0.5 s, and the return at deactiveSpeed
            // 3 takes 1 s.
            timeStep += Time.deltaTime * speed / distance;
            // Vector2.Lerp clamps its factor, so a frame that overshoots shows the car exactly at
            // the end point.
            transform.position = Vector2.Lerp(spawnPos, endPos, timeStep);
            this.PlayAudio();
            // Stop runs only after timeStep leaves 0..1, so each leg overshoots by at most one
            // frame's step before Stop handles it.
            if (timeStep > 1 || timeStep < 0)
            {
                Stop();
            }
        }
       
    }
    // Returns true if handle is in correct position
    public bool CanGrab()
    {
        // canGrab is true while idle and after reaching the top. StartMoving clears it only when
        // resetHandleOnlyWhenUp is set.
        return canGrab;
    }
    private void ChangeDirection()
    {
        speed *= -1;
    }

    #region Audio
    private void PlayAudio()
    {
        // With speed 0 the interval would be infinite, so no move sound is scheduled.
        if (speed != 0)
        {
            // The interval is 1 / (|speed| * audioSpeedModifier). activeSpeed 6 with modifier 2
            // gives a one-shot every 1/12 s; deactiveSpeed 3 gives one every 1/6 s.
            audioRate = 1 / (Mathf.Abs(speed) * audioSpeedModifier);
            if (tempTime >= audioRate)
            {
                if (moveAudioEmitterOneShot != null)
                {
                    moveAudioEmitterOneShot.Play();
                }
                tempTime = 0;
            }
            tempTime += Time.deltaTime;
        }
    }
    #endregion

    /// <summary>
    /// Returns the car to idle at spawnPos. It becomes grabbable and stationary, every skeleton is
    /// enabled and looping idle at normal speed, and every looped emitter is stopped. Called after
    /// the return leg and when this room is shown.
    /// </summary>
    private void Init()
    {
        transform.position = spawnPos;
        timeStep = 0;
        isMoving = false;
        canGrab = true;
        movingStarted = false;
        skeletonAnimation.enabled = true;
        skeletonAnimation.AnimationState.SetAnimation(0, idleAnimation.Animation, true);
        skeletonAnimation.AnimationState.TimeScale = 1;
        if(vipuAnimation != null)
        {
            vipuAnimation.enabled = true;
            // These animation names are looked up by string and must exist in the skeleton data.
            vipuAnimation.AnimationState.SetAnimation(0, "Vipu_Idl", true);
            vipuAnimation.AnimationState.TimeScale = 1f;
        }

        for (int i = 0; i < chainAnimations.Length; i++)
        {
            chainAnimations[i].enabled = true;
            chainAnimations[i].AnimationState.SetAnimation(0, "Chain_Idl", true);
            chainAnimations[i].AnimationState.TimeScale = 1f;
        }

        if (chainMoveUpAudioEmitterLoop != null)
        {
            chainMoveUpAudioEmitterLoop.Stop();
        }
        if (chainMoveDownAudioEmitterLoop != null)
        {
            chainMoveDownAudioEmitterLoop.Stop();
        }

        if (wheelMoveUpAudioEmitterLoop != null)
        {
            wheelMoveUpAudioEmitterLoop.Stop();
        }
        if (wheelMoveDownAudioEmitterLoop != null)
        {
            wheelMoveDownAudioEmitterLoop.Stop();
        }

    }
    void Stop()
    {
        
        if (timeStep > 1)
        {
            // At the top, timeStep is clamped to 1. isMoving stays true with a negative speed, so
            // Update immediately carries the car back down at deactiveSpeed.
            timeStep = 1;
            speed = -deactiveSpeed;
            isMoving = true;
            // Clearing movingStarted here lets a player still holding the handle restart the climb
            // during the descent.
            movingStarted = false;
            playerOnPlatform = false;
            canGrab = true;
            skeletonAnimation.enabled = true;
            skeletonAnimation.AnimationState.SetAnimation(0, idleAnimation.Animation, true);
            skeletonAnimation.AnimationState.TimeScale = 1;
            if (stopSoundEmitterOneShot != null)
            {
                stopSoundEmitterOneShot.Play();
            }
            if (chainMoveUpAudioEmitterLoop != null)
            {
                chainMoveUpAudioEmitterLoop.Stop();
            }
            if (chainMoveDownAudioEmitterLoop != null)
            {
                chainMoveDownAudioEmitterLoop.Play();
            }
            if (wheelMoveUpAudioEmitterLoop != null)
            {
                wheelMoveUpAudioEmitterLoop.Stop();
            }
            if (wheelMoveDownAudioEmitterLoop != null)
            {
                wheelMoveDownAudioEmitterLoop.Play();
            }

            if (wheelStartMoveDownStudioEmitterOneShot != null)
            {
                wheelStartMoveDownStudioEmitterOneShot.Play();
            }
            if (wheelStopMoveUpStudioEmitterOneShot != null)
            {
                wheelStopMoveUpStudioEmitterOneShot.Play();
            }

            if (vipuAnimation != null)
            {
                vipuAnimation.AnimationState.SetAnimation(0, "Vipu_Left", true);
                // The vipu and chain animations play at deactiveSpeed / activeSpeed, for example 3
                // / 6 = 0.5, to match the slower return.
                vipuAnimation.AnimationState.TimeScale = (deactiveSpeed / activeSpeed);
            }

            for (int i = 0; i < chainAnimations.Length; i++)
            {
                chainAnimations[i].AnimationState.SetAnimation(0, "Chain_Rotate_Left", true);
                chainAnimations[i].AnimationState.TimeScale = (deactiveSpeed / activeSpeed);
            }

        }
        else if (timeStep < 0)
        {
            // Back at the start, the arrival sounds play, then Init snaps the car to spawnPos and
            // returns it to idle.
            if (resetSoundEmitterOneShot != null)
            {
                resetSoundEmitterOneShot.Play();
            }
            if (wheelStopMoveDownStudioEmitterOneShot != null)
            {
                wheelStopMoveDownStudioEmitterOneShot.Play();
            }
            Init();
        }
    }

    void StartMoving()
    {
        ProCamera2DShake.Instance.Shake("SmallExplosion");
        Player.Instance.RumbleController(0, 0.2f, 0.1f);
        movingStarted = true;
        if (resetHandleOnlyWhenUp)
        {
            canGrab = false;
        }
        // The car holds its current position during the short shake before WaitAndMove sets it
        // moving again.
        isMoving = false;
        if (chainMoveDownAudioEmitterLoop != null)
        {
            chainMoveDownAudioEmitterLoop.Stop();
        }
        if (wheelMoveDownAudioEmitterLoop != null)
        {
            wheelMoveDownAudioEmitterLoop.Stop();
        }
        if(activateSoundEmitterOneShot != null)
        {
            activateSoundEmitterOneShot.Play();
        }  
        if (wheelStartMoveUpStudioEmitterOneShot != null)
        {
            wheelStartMoveUpStudioEmitterOneShot.Play();
        }
        skeletonAnimation.AnimationState.SetAnimation(0, shakeAnimation.Animation, true);
        skeletonAnimation.AnimationState.TimeScale = 1;
        // The climb starts only after this delay. A Show or Hide in between cancels it through
        // StopAllCoroutines.
        StartCoroutine(WaitAndMove(waitTimeBeforeMoving));
    }

    IEnumerator WaitAndMove(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Resumes from the current timeStep, so a grab during the descent climbs from wherever the
        // car is.
        speed = activeSpeed;
        isMoving = true;
        playerOnPlatform = true;
        for (int i = 0; i < chainAnimations.Length; i++)
        {
            chainAnimations[i].AnimationState.SetAnimation(0, "Chain_Rotate_Right", true);
            chainAnimations[i].AnimationState.TimeScale = 1;
        }
        if (vipuAnimation != null)
        {
            vipuAnimation.AnimationState.SetAnimation(0, "Vipu_Right", true);
            vipuAnimation.AnimationState.TimeScale = 1;
        }
        if (chainMoveUpAudioEmitterLoop != null)
        {
            chainMoveUpAudioEmitterLoop.Play();
        }
        if (wheelMoveUpAudioEmitterLoop != null)
        {
            wheelMoveUpAudioEmitterLoop.Play();
        }
        skeletonAnimation.AnimationState.SetAnimation(0, boostAnimation.Animation, true);
        skeletonAnimation.AnimationState.TimeScale = 1;
    }


    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            // This callback fires every physics step while the player overlaps, so movingStarted
            // keeps a single grab from calling StartMoving repeatedly.
            if (Player.Instance.playerState == Player.PlayerState.ONWALLHANDLE && !movingStarted)
            {
                StartMoving();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            if (playerOnPlatform)
            {
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // Before play, endPos is still an offset and must be added to the position. After Start it
        // is already a world position.
        if (!Application.isPlaying)
        {
            Gizmos.DrawSphere(transform.position + (Vector3)endPos, 0.1f);
        }
        else
        {
            Gizmos.DrawSphere(endPos, 0.1f);
        }
    }

    public void Show(string roomID)
    {
        if (levelIndex == roomID)
        {
            // Cancelling first keeps a pending WaitAndMove from setting the car moving after Init
            // resets it.
            StopAllCoroutines();
            Init();
        }
    }

    public void Hide(string roomID)
    {
        // Freezes the car where it is, silences the looped emitters and disables every skeleton.
        // Show for this room later calls Init to reset it.
        if (levelIndex != roomID)
        {
            StopAllCoroutines();
            isMoving = false;
            if (chainMoveUpAudioEmitterLoop != null)
            {
                chainMoveUpAudioEmitterLoop.Stop();
            }
            if (chainMoveDownAudioEmitterLoop != null)
            {
                chainMoveDownAudioEmitterLoop.Stop();
            }
            if (wheelMoveUpAudioEmitterLoop != null)
            {
                wheelMoveUpAudioEmitterLoop.Stop();
            }
            if (wheelMoveDownAudioEmitterLoop != null)
            {
                wheelMoveDownAudioEmitterLoop.Stop();
            }
            skeletonAnimation.enabled = false;
            if (vipuAnimation != null)
            {
                vipuAnimation.enabled = false;
            }
            for (int i = 0; i < chainAnimations.Length; i++)
            {
                chainAnimations[i].enabled = false;
            }
        }
    }

    public void RestartToStartPosition()
    {
        return;
    }
}
