/*
 * Turns SpinningObject's IsObjectStopped state into UnityEvents that fire on change: objectStopped
 * once when it becomes true, and objectContinueMovement once when it becomes false.
 */
using UnityEngine;
using UnityEngine.Events;

public class SpinningObjectUnityEvent : MonoBehaviour
{
    public UnityEvent objectStopped;
    public UnityEvent objectContinueMovement;

    private SpinningObject spinningObject;

    /// <summary>
    /// Starts false, so if the object is already moving on the first frame, objectContinueMovement
    /// fires at once.
    /// </summary>
    private bool objectIsMoving;

    // Start is called before the first frame update
    void Start()
    {
        spinningObject = GetComponent<SpinningObject>();
    }

    // Update is called once per frame
    void Update()
    {
        if(spinningObject.IsObjectStopped() && objectIsMoving)
        {
            objectStopped.Invoke();
            objectIsMoving = false;
        }
        else if(!spinningObject.IsObjectStopped() && !objectIsMoving)
        {
            objectContinueMovement.Invoke();
            objectIsMoving = true;
        }
    }
}
