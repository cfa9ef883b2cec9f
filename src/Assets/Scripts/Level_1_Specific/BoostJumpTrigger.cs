/*
 * Turns the player's boost jump on while the player is inside this trigger and off when the player
 * leaves it.
 */
using UnityEngine;

public class BoostJumpTrigger : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            Player.Instance.EnableBoostJump();
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.CompareTag("Player"))
        {
            Player.Instance.DisableBoostJump();
        }
    }
}
