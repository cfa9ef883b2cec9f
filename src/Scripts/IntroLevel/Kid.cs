/*
 * Drives the intro level's character. It reads horizontal input from the first Rewired player,
 * moves with smoothed velocity, picks run, slide or idle Spine animations, and uses the Interact
 * button to collect a sock or go through a door. Sock, door and washer triggers reach it through
 * the static Instance and set flags that Update reads. Input is handled only while inControl is
 * true; collecting and door transitions clear it for their duration. Contact with objects tagged
 * Collider sets wall flags that block movement toward that side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FMODUnity;
using Rewired;
using Spine.Unity;

public class Kid : MonoBehaviour {
    /// <summary>
    /// The single live instance, which the other intro scripts call into.
    /// </summary>
    public static Kid Instance;

    public enum KidState { IDLE, RUN, SLIDE, COLLECT, DOOR }

    [SerializeField]
    private KidState kidState;

    [SerializeField]
    private AnimationReferenceAsset idleAnimation;
    [SerializeField]
    private AnimationReferenceAsset runAnimation;
    [SerializeField]
    private AnimationReferenceAsset slideAnimation;
    [SerializeField]
    private AnimationReferenceAsset collectAnimation;
    [SerializeField]
    private AnimationReferenceAsset openDoorAnimation;

    [SerializeField]
    private float movementSpeed = 10f;
    [SerializeField]
    private float acceleration = 0.5f;

    [Header("Audio")]
    [SerializeField]
    private StudioEventEmitter collectAudioEvent;
    [SerializeField]
    private StudioEventEmitter slideAudioEvent;

    [SpineEvent("", "skeletonAnimation", true, true, false)]
    public string tapEventName;
    [EventRef]
    public string tapEventSound;

    private Rewired.Player playerInput;

    private Vector2 directionalInput;

    private Rigidbody2D rgbd2D;

    private float moveHorizontal;

    /// <summary>
    /// Scratch velocity that Mathf.SmoothDamp keeps between frames; it must persist across calls
    /// for the damping to stay continuous.
    /// </summary>
    private float velocityXSmoothing;
    private float targetVelocityX;
    /// <summary>
    /// Only the x component is ever assigned in this class, so the Translate in Update moves
    /// horizontally.
    /// </summary>
    private Vector2 velocity;

    private SkeletonAnimation skeletonAnimation;

    /// <summary>
    /// Defaults to false, so Update ignores input until SetInControl(true) or one of the coroutines
    /// below turns control on.
    /// </summary>
    private bool inControl;

    private bool canCollect;
    private bool onDoor;
    private bool onWasher;

    private IntroSock sockToCollect;
    private Vector2 spawnPos;

    private float slideTimer;

    private bool onLeftWall;
    private bool onRightWall;

    private void Awake()
    {
        // Keeps the first kid; any later one destroys its whole GameObject at once so Instance
        // stays unique.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            DestroyImmediate(gameObject);
        }
    }

    void Start () {
        rgbd2D = GetComponent<Rigidbody2D>();
        skeletonAnimation = GetComponentInChildren<SkeletonAnimation>();

        playerInput = ReInput.players.GetPlayer(0);

        skeletonAnimation.AnimationState.Event += PlayTapSound;
    }

    private void PlayTapSound(Spine.TrackEntry trackEntry, Spine.Event e)
    {
        if (e.Data.Name == tapEventName)
        {
            FMODUnity.RuntimeManager.PlayOneShot(tapEventSound, transform.position);
        }
    }

    void Update () {
        if (inControl)
        {
            // Interact takes priority. On a frame it is pressed, no movement or animation update
            // runs, even if neither collect nor door applies.
            if (playerInput.GetButtonDown("Interact"))
            {
                // Collecting wins over the door when both flags are set. Velocity is zeroed so the
                // kid does not slide after control returns, and the slide sound is cut.
                if (canCollect)
                {
                    SetState(KidState.COLLECT);
                    StartCoroutine(PlayAnimationWithPlayerNotInControl(collectAnimation));

                    targetVelocityX = 0f;
                    velocity.x = 0f;

                    sockToCollect.Collect();
                    collectAudioEvent.Play();
                    slideAudioEvent.Stop();
                }
                else if (onDoor)
                {
                    // IntroDoor arms this flag only once all its socks are collected;
                    // DoorTransition then teleports to the spawn position given with the flag.
                    SetState(KidState.DOOR);
                    StartCoroutine(DoorTransition());

                    targetVelocityX = 0f;
                    velocity.x = 0f;
                    slideAudioEvent.Stop();
                }
            }
            else
            {
                moveHorizontal = playerInput.GetAxisRaw("Move Horizontal");

                // Pushing into a flagged wall kills speed at once instead of damping it; moving
                // away from the wall is still allowed.
                if (onLeftWall && moveHorizontal < 0f)
                {
                    moveHorizontal = 0f;
                    targetVelocityX = 0f;
                    velocity.x = 0f;
                }
                else if (onRightWall && moveHorizontal > 0f)
                {
                    moveHorizontal = 0f;
                    targetVelocityX = 0f;
                    velocity.x = 0f;
                }
                else
                {
                    // With movementSpeed 10, full right input gives a target of 10, and SmoothDamp
                    // with smoothing time acceleration (0.5 s) eases velocity.x toward it over
                    // several frames.
                    targetVelocityX = moveHorizontal * movementSpeed;
                    velocity.x = Mathf.SmoothDamp(velocity.x, targetVelocityX, ref velocityXSmoothing, acceleration);
                    transform.Translate(velocity * Time.deltaTime);
                }

                if (moveHorizontal != 0)
                {
                    collectAudioEvent.Stop();
                }
                SetAnimation();
            }
        }
    }

    public void SetFaceDir (int direction)
    {
        skeletonAnimation.skeleton.ScaleX = direction;
    }

    IEnumerator DoorTransition ()
    {
        inControl = false;

        // Switches to the looping idle only if it is not already playing, so the idle does not
        // restart from its first frame.
        if (skeletonAnimation.AnimationState.GetCurrent(0).Animation != idleAnimation.Animation)
        {
            skeletonAnimation.AnimationState.SetAnimation(0, idleAnimation.Animation, true);
        }

        Com.LuisPedroFonseca.ProCamera2D.ProCamera2DTransitionsFX.Instance.TransitionExit();
        // The open-door animation is not played here; only its length sets how long the screen
        // transition runs before the teleport.
        yield return new WaitForSeconds(openDoorAnimation.Animation.Duration);

        transform.position = spawnPos;

        Com.LuisPedroFonseca.ProCamera2D.ProCamera2DTransitionsFX.Instance.TransitionEnter();
        SetFaceDir(1);

        inControl = true;
    }

    /// <summary>
    /// Blocks input for one play of the given animation, then returns to looping idle and restores
    /// control.
    /// </summary>
    IEnumerator PlayAnimationWithPlayerNotInControl(Spine.Animation animation)
    {
        inControl = false;

        if (skeletonAnimation.AnimationState.GetCurrent(0).Animation != animation)
        {
            skeletonAnimation.AnimationState.SetAnimation(0, animation, false);
        }
        yield return new WaitForSeconds(animation.Duration);

        skeletonAnimation.AnimationState.SetAnimation(0, idleAnimation, true);

        inControl = true;
    }

    public void SetOnDoor (bool onDoor, Vector2 spawnPosition)
    {
        this.onDoor = onDoor;
        this.spawnPos = spawnPosition;
    }

    public void SetCanCollect (bool canCollect, IntroSock sock)
    {
        this.canCollect = canCollect;
        sockToCollect = sock;
    }

    public void SetOnWasher(bool onWasher)
    {
        this.onWasher = onWasher;
    }

    public void SetInControl (bool control)
    {
        inControl = control;

        if (control)
        {
            InputController.Instance.EnableActionControllerMaps();
        }
        else
        {
            InputController.Instance.EnableMenuControllerMaps();
        }
    }

    private void SetAnimation()
    {
        // There are three cases. Held input means run. No input but a velocity.x magnitude above
        // 0.5 means slide while SmoothDamp decays the speed. Anything else means idle. For
        // example, releasing the stick at speed 10 keeps the slide going until the speed drops
        // under 0.5.
        if (moveHorizontal != 0)
        {
            if (skeletonAnimation.AnimationState.GetCurrent(0).Animation != runAnimation.Animation)
            {
                skeletonAnimation.AnimationState.SetAnimation(0, runAnimation, true);
                slideAudioEvent.Stop();

                slideTimer = 0f;
            }

            SetState(KidState.RUN);
        }
        else if (velocity.x > .5f || velocity.x < -.5f)
        {
            if (skeletonAnimation.AnimationState.GetCurrent(0).Animation != slideAnimation.Animation)
            {
                skeletonAnimation.AnimationState.SetAnimation(0, slideAnimation, true);
                slideAudioEvent.Play();
            }

            slideTimer += Time.deltaTime;

            SetState(KidState.SLIDE);
        }
        else
        {
            if (skeletonAnimation.AnimationState.GetCurrent(0).Animation != idleAnimation.Animation)
            {
                skeletonAnimation.AnimationState.SetAnimation(0, idleAnimation, true);
                slideTimer = 0f;
                slideAudioEvent.Stop();
            }

            SetState(KidState.IDLE);
        }

        if (moveHorizontal > 0)
        {
            SetFaceDir(1);
        }
        else if (moveHorizontal < 0)
        {
            SetFaceDir(-1);
        }
    }

    private void SetState (KidState newState)
    {
        kidState = newState;
    }

    private void StopMovement ()
    {
        targetVelocityX = 0f;
        velocity.x = 0f;
    }

    private void OnCollisionEnter2D (Collision2D collision)
    {
        if (collision.collider.CompareTag("Collider"))
        {
            // The side is judged by x positions. A kid at x 3 against a wall at x 5 gives -2,
            // which means a wall to the right. Equal x sets neither flag.
            if ((transform.position.x - collision.collider.transform.position.x) < 0)
            {
                onRightWall = true;
            }
            else if ((transform.position.x - collision.collider.transform.position.x) > 0)
            {
                onLeftWall = true;
            }
        }
    }

    private void OnCollisionExit2D (Collision2D collision)
    {
        if (collision.collider.CompareTag("Collider"))
        {
            if ((transform.position.x - collision.collider.transform.position.x) < 0)
            {
                onRightWall = false;
            }
            else if ((transform.position.x - collision.collider.transform.position.x) > 0)
            {
                onLeftWall = false;
            }
        }
    }
}
