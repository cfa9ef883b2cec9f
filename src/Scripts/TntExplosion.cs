/*
 * Kills the player and explodes the parent DestroyableWall while the player's hitbox overlaps this
 * trigger, unless the player is dashing or stomping or the wall already reports itself destroyed.
 */
using UnityEngine;

public class TntExplosion : MonoBehaviour
{
    private DestroyableWall destroyableWall;

    private void Start()
    {
        destroyableWall = GetComponentInParent<DestroyableWall>();
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("PlayerHitbox"))
        {
            if (!Player.Instance.IsDashing() && !Player.Instance.IsStomping() && !destroyableWall.IsDestroyed())
            {
                destroyableWall.Explode(Player.Instance.GetPlayerPosition(), 10f);
                Player.Instance.KillPlayer();
            }
        }
    }
}
