/*
 * Trigger on the player's feet that tells the parent PlayerJump when a parry target is beneath
 * them. Entering a collider tagged ParryObject passes that object on only if it reports active,
 * and leaving any such collider clears the parry state with null.
 */
using UnityEngine;

public class PlayerFeetCollider : MonoBehaviour
{
    PlayerJump playerJump;
    private void Start()
    {
        playerJump = GetComponentInParent<PlayerJump>();
    }
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("ParryObject"))
        {
            ParryObject parryObject = collision.GetComponent<ParryObject>();
            if (parryObject.IsActive())
            {
                playerJump.SetParry(true, parryObject);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("ParryObject"))
        {
            playerJump.SetParry(false, null);
        }
    }
}
