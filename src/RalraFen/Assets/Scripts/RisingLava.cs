/*
 * Runs a lava surface that rises once StartMoving is called. The lava snaps to the start position,
 * shakes the camera, waits briefly, then climbs at movingSpeed until amountMoved passes
 * moveDistance. A later StartMoving that finds the lava rising below the new start height makes it
 * catch up faster for a while. Show and Hide reset or stop it depending on whether the given room
 * ID is its own.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RisingLava : MonoBehaviour, IActiveObject
{
    public enum MovingState { WAITING, MOVING, TRANSITIONING }
    [SerializeField]
    private MovingState movingState = default;
    [SerializeField]
    private float movingSpeed = 3f;

    [SerializeField]
    private float waitTimeBeforeMoving = 0.5f;
    [SerializeField]
    private float moveDistance = 50;
    [SerializeField]
    private List<GameObject> roomProps = default;
    [SerializeField]
    private StudioEventEmitter lavaAudioEmitter = default;
    [SerializeField]
    private bool useRubberbanding = true;
    private bool isMoving = false;
    private bool isTransitioning = false;
    private float transitionDistance;
    private float amountTransitioned;
    private float transitionSpeed;
    private string roomID;
    private float amountMoved;
    private Vector3 startPos;
    private bool triggered = false;

    // Use this for initialization
    private void Start()
    {
        // Requires a parent Checkpoint, whose room ID decides which Show and Hide calls apply
        // here.
        roomID = GetComponentInParent<Checkpoint>().GetRoomID();
        GameManager.Instance.activeObjects.Add(this);
        startPos = transform.localPosition;
    }

    // Update is called once per frame
    void Update()
    {
        if (isTransitioning)
        {
            // amountMoved keeps counting at movingSpeed during a transition, so the lava stops at
            // the same moment it otherwise would, only higher up.
            amountTransitioned += transitionSpeed * Time.deltaTime;
            amountMoved += movingSpeed * Time.deltaTime;
            movingState = MovingState.TRANSITIONING;
            transform.localPosition += transitionSpeed * Vector3.up * Time.deltaTime;

            if (amountTransitioned > transitionDistance)
            {
                // isMoving stays true, so the next frame falls back to normal rising.
                isTransitioning = false;
            }
        }
        else if (isMoving)
        {
            amountMoved += movingSpeed * Time.deltaTime;
            transform.localPosition += movingSpeed * Vector3.up * Time.deltaTime;
            movingState = MovingState.MOVING;

            // amountMoved starts at the start y, so with no transition the lava stops near local y
            // = moveDistance; for example, start y 10 with moveDistance 50 gives a 40-unit climb.
            if (amountMoved > moveDistance)
            {
                StopMoving();
            }
        }

        lavaAudioEmitter.transform.position = new Vector2(Player.Instance.GetPlayerPosition().x, lavaAudioEmitter.transform.position.y);
    }

    public void StartMoving(Vector2 startPosition, float speed, bool saveStartPosition)
    {
        if (saveStartPosition)
        {
            startPos = startPosition;
        }

        SetMovingSpeed(speed);

        // Rubberbanding applies only while the lava is already rising and sits below the requested
        // start height.
        if (!isTransitioning && isMoving && transform.localPosition.y < startPosition.y && useRubberbanding)
        {
            SetTransitionMovingSpeed(startPosition.y - transform.localPosition.y);
        }

        // triggered blocks a second start during the wait, and the coroutine clears it once rising
        // begins.
        if (!triggered && !isMoving)
        {
            isTransitioning = false;
            triggered = true;
            transform.localPosition = startPosition;
            amountMoved = startPosition.y;
            movingState = MovingState.WAITING;
            StartCoroutine(WaitAndStartMoving(waitTimeBeforeMoving));
        }
    }

    private void SetTransitionMovingSpeed(float distance)
    {
        // Gaps under 1 unit are ignored. A larger gap is covered in the same time as the start
        // delay: 6 units behind with a 0.5 s wait gives 12 units per second.
        if (distance >= 1f)
        {
            transitionDistance = distance;
            isTransitioning = true;
            movingState = MovingState.TRANSITIONING;
            amountTransitioned = 0f;
            transitionSpeed = distance / waitTimeBeforeMoving;
        }
    }

    private void SetMovingSpeed(float speed)
    {
        movingSpeed = speed;
    }

    public void SetRoomProps(int roomIndex)
    {
        for (int i = 0; i < roomProps.Count; i++)
        {
            // Keeps only the current room and its neighbours on: roomIndex 3 enables props 2, 3
            // and 4, and roomIndex 0 enables 0 and 1.
            if (i == roomIndex || i == roomIndex - 1 || i == roomIndex + 1)
            {
                roomProps[i].SetActive(true);
            }
            else
            {
                roomProps[i].SetActive(false);
            }
        }
    }

    IEnumerator WaitAndStartMoving(float waitTime)
    {
        ProCamera2DShake.Instance.Shake(2);
        yield return new WaitForSeconds(waitTime);
        lavaAudioEmitter.Play();
        isMoving = true;
        triggered = false;
        ProCamera2DShake.Instance.ConstantShake(1);
    }

    public void StopMoving()
    {
        movingState = MovingState.WAITING;
        isMoving = false;
        isTransitioning = false;
        ProCamera2DShake.Instance.StopConstantShaking(0.3f);
        lavaAudioEmitter.Stop();
    }

    public void Show(string roomID)
    {
        if (roomID == this.roomID)
        {
            transform.localPosition = startPos;
            StopMoving();
        }
    }

    public void Hide(string roomID)
    {
        if (roomID != this.roomID)
        {
            StopMoving();
        }
    }

    public void RestartToStartPosition()
    {
    }
}
