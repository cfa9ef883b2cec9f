/*
 * Calls StartLaser, StopLaser or ToggleLaser on any Laser whose collider enters this trigger,
 * depending on the chosen action.
 */
using UnityEngine;

public class LaserShootTrigger : MonoBehaviour
{
    [SerializeField] private LaserAction laserAction;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the entering collider's own GameObject is searched, so the Laser component must sit
        // on the same object as the collider.
        Laser laser = collision.GetComponent<Laser>();
        if (laser != null)
        {
            if (laserAction == LaserAction.START)
            {
                laser.StartLaser();
            }
            else if (laserAction == LaserAction.STOP)
            {
                laser.StopLaser();
            }
            else if (laserAction == LaserAction.TOGGLE)
            {
                laser.ToggleLaser();
            }
        }
    }

    public enum LaserAction
    {
        START,
        STOP,
        TOGGLE
    }
}
