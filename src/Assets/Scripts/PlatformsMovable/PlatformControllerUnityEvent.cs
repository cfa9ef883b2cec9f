/*
 * Turns the sibling PlatformController's waiting state into one-off UnityEvents: platformStopped
 * fires when the platform starts waiting, and platformContinue fires when it stops.
 * platformIsMoving starts false, so a platform that is not waiting on the first frame fires
 * platformContinue once at start.
 */
using UnityEngine;
using UnityEngine.Events;

public class PlatformControllerUnityEvent : MonoBehaviour
{

    public UnityEvent platformStopped;

    public UnityEvent platformContinue;

    private bool platformIsMoving;
    private PlatformController platformController;

    private void Start()
    {
        platformController = GetComponent<PlatformController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (platformController.IsPlatformWaiting() && platformIsMoving)
        {
            platformStopped.Invoke();
            platformIsMoving = false;
        }
        else if (!platformController.IsPlatformWaiting() && !platformIsMoving)
        {
            platformContinue.Invoke();
            platformIsMoving = true;
        }

    }
}
