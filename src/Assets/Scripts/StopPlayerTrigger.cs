/*
 * Calls Player.StopChapterEnd whenever an object tagged Player enters this trigger.
 */
using UnityEngine;

public class StopPlayerTrigger : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(collision.CompareTag("Player"))
        {
            Player.Instance.StopChapterEnd();
        }
    }
}
