/*
 * Turns a Spine-animated object about its Z axis at a steady speed while its room is shown, and
 * resets it to its starting rotation and stops it when another room is shown. It adds itself to
 * GameManager's active objects, which call Show and Hide. Update advances tempTime, which
 * IsObjectStopped compares with waitTime. CalculateRotation holds a waypoint model: an eased turn
 * from lastPoint to each angle in points, with a wait at each.
 */
using UnityEngine;
using Spine.Unity;

public class SpinningObject : MonoBehaviour, IActiveObject
{
    /// <summary>
    /// Degrees per second, used by Update's Rotate and as the base rate in CalculateRotation.
    /// </summary>
    public float speed = 5.0f;
    public float[] points;
    public float waitTime = 1.0f;
    [Range(0,1)]
    public float easeAmount = 0.5f;

    private int currentPointIndex;

    private float lastPoint;
    private float tempTime;
    private float rotatePercent = 0.0f;
    private float distanceBetweenWaypoints;
    private float currentMovementSpeed;

    private Quaternion rotation;

    private SkeletonAnimation skeletonAnimation;

    private bool isMoving;

    private Quaternion startRotation;

    private string levelIndex;

    // Start is called before the first frame update
    void Start()
    {
        levelIndex = GetComponentInParent<Checkpoint>().GetRoomID();

        GameManager.Instance.activeObjects.Add(this);
        skeletonAnimation = GetComponent<SkeletonAnimation>();
        startRotation = transform.rotation;
        Reset();
    }

    // Update is called once per frame
    void Update()
    {
        if(isMoving)
        {
            // Keeps counting while moving, so IsObjectStopped is true only for the first waitTime
            // seconds after a Reset.
            tempTime += Time.deltaTime;
            transform.Rotate(0, 0, speed * Time.deltaTime);
            if(transform.eulerAngles.z > 360)
            {
                transform.eulerAngles = new Vector3(0, 0, transform.eulerAngles.z - 360);
            }
        }
    }

    /// <summary>
    /// Returns lastPoint while waiting, then advances rotatePercent by speed*dt/distance. For
    /// example, turning from 0 to 90 at speed 45 takes 2 s. On reaching 1 it moves to the next
    /// point and restarts the wait; after the last point it wraps to index 0 with lastPoint 0.
    /// </summary>
    Quaternion CalculateRotation()
    {
        tempTime += Time.deltaTime;
        if(IsObjectStopped())
        {
            return Quaternion.Euler(0, 0, lastPoint);
        }

        distanceBetweenWaypoints = Mathf.Abs(lastPoint - points[currentPointIndex]);

        rotatePercent += speed * Time.deltaTime / distanceBetweenWaypoints;

        rotation = Quaternion.Lerp(Quaternion.Euler(0, 0, lastPoint), Quaternion.Euler(0,0,points[currentPointIndex]), Ease(rotatePercent));

        // Angular speed is estimated from the gap between the current and the target rotation, and
        // drives the animation time scale.
        currentMovementSpeed = Quaternion.Angle(transform.rotation, rotation) / Time.deltaTime;
        if(!(float.IsNaN(Time.deltaTime) || Time.deltaTime == 0))
        {
            SetAnimationSpeed(currentMovementSpeed);
        }

        if(rotatePercent >= 1)
        {
            lastPoint = points[currentPointIndex];
            currentPointIndex += 1;
            rotatePercent = 0.0f;
            tempTime = 0.0f;
            if(currentPointIndex >= points.Length)
            {
                lastPoint = 0;
                currentPointIndex = 0;
            }
        }

        return rotation;
    }

    void SetAnimationSpeed(float movementSpeed)
    {
        if(skeletonAnimation != null)
        {
            // At the nominal speed the time scale is 1; moving at half speed gives 0.5.
            skeletonAnimation.timeScale = Mathf.Abs(movementSpeed / speed);

        }
    }

    /// <summary>
    /// True during the wait window after a Reset or a finished segment; SpinningObjectUnityEvent
    /// watches it.
    /// </summary>
    public bool IsObjectStopped()
    {
        return tempTime <= waitTime;
    }

    /// <summary>
    /// Computes x^a/(x^a+(1-x)^a) with a = easeAmount+1, so 0, 0.5 and 1 map to themselves. At
    /// easeAmount 0 it is linear. At a = 1.5 and x = 0.25: 0.125/(0.125+0.650) ≈ 0.161.
    /// </summary>
    float Ease(float x)
    {
        float a = easeAmount + 1;
        return Mathf.Pow(x, a) / (Mathf.Pow(x, a) + Mathf.Pow(1 - x, a));
    }

    /// <summary>
    /// Restores the rotation saved in Start and restarts the waypoint and wait state.
    /// </summary>
    void Reset()
    {
        transform.rotation = startRotation;
        rotatePercent = 0.0f;
        tempTime = 0.0f;
        lastPoint = 0;
        currentPointIndex = 0;
    }

    public void Show(string roomID)
    {
        if(levelIndex == roomID)
        {
            Reset();
            isMoving = true;
        }
    }

    public void Hide(string roomID)
    {
        if(levelIndex != roomID)
        {
            Reset();
            isMoving = false;
        }
    }

    public void RestartToStartPosition()
    {
        
    }
}
