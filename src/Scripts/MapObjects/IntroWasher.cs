/*
 * Tells the kid singleton whether an object tagged Kid is inside this trigger, setting the washer
 * flag on entry and clearing it on exit.
 */
using UnityEngine;

public class IntroWasher : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Kid"))
        {
            Kid.Instance.SetOnWasher(true);
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Kid"))
        {
            Kid.Instance.SetOnWasher(false);
        }
    }
}
