/*
 * Shows a text bubble the first time the kid enters this trigger and hides it on every exit, so it
 * never reappears after the first visit.
 */
using UnityEngine;

public class IntroShowTextBubble : MonoBehaviour
{
    [SerializeField]
    private GameObject textBubble;

    private bool triggered;

    void OnTriggerEnter2D (Collider2D collision)
    {
        if (!triggered && collision.CompareTag("Kid"))
        {
            triggered = true;
            textBubble.SetActive(true);
        }
    }

    private void OnTriggerExit2D (Collider2D collision)
    {
        if (collision.CompareTag("Kid"))
        {
            textBubble.SetActive(false);
        }
    }
}
