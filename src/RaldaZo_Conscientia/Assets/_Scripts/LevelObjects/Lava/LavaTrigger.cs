/*
 * While the player stays in this trigger, calls StartMoving on the linked RisingLava on every stay
 * callback, passing the set start position, speed and save flag.
 */
using UnityEngine;

public class LavaTrigger : MonoBehaviour
{
    [SerializeField] private Vector2 startPosition;
    [SerializeField] private RisingLava lava;
    [SerializeField] private float movingSpeed = 3f;
    [SerializeField] private bool saveStartPosition = true;

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            TriggerLava();
        }
    }

    public void TriggerLava()
    {
        lava.StartMoving(startPosition, movingSpeed, saveStartPosition);
    }
}
