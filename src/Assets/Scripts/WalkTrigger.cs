/*
 * Starts the player's walk when a Player-tagged collider enters this 2D trigger and stops it when
 * it leaves.
 */
using UnityEngine;

public class WalkTrigger : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            Player.Instance.StartWalk();
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            Player.Instance.StopWalk();
        }
    }
}
