/*
 * Fires the Animator's Bounce trigger once when the player stands on this platform inside its
 * trigger. triggered is cleared only when the player leaves, so another bounce needs a fresh
 * entry.
 */
using UnityEngine;

public class PlatformBounce : MonoBehaviour
{
    public bool triggered;

    private Animator animator;

    private void Start()
    {
        animator = GetComponent<Animator>();
    }

    void Update()
    {
        
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && Player.Instance.controller.collisions.below && !triggered)
        {
            triggered = true;
            animator.SetTrigger("Bounce");
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            triggered = false;
        }
    }
}
