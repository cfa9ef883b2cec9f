/*
 * Trigger hazard that hits objects on the "PlayerHitbox" layer. OnTriggerEnter2D and
 * OnTriggerStay2D run the same checks: damage switched on, the collider's layer in the mask, and
 * the optional ground-only or wall-only conditions read from Player.Instance's controller
 * collisions. When these pass, Hit is called on the first IHittable in the collider's parents.
 * Enter also moves and plays the child particle and a shockwave at the hit point. Because Stay
 * runs on every physics step of overlap, Hit can be called many times; ActivateDamage and
 * DeactivateDamage switch all of this on and off.
 */
using UnityEngine;

public class Damager : MonoBehaviour
{
    public int Damage = 1;

    public bool DamageActivated = true;

    /// <summary>
    /// Start fills this, so triggers before Start compare against an empty mask and do nothing.
    /// </summary>
    private LayerMask collisionMask;

    public Color particleColor;

    /// <summary>
    /// In this class the flag only spawns a ParticleController effect at this object's position.
    /// </summary>
    public bool DestroyOnCollision;

    /// <summary>
    /// If both this and damageOnlyOnWall are set, either condition allows damage.
    /// </summary>
    public bool damageOnlyOnGround;

    public bool damageOnlyOnWall;

    /// <summary>
    /// The first ParticleSystem on this object or its children; it may be absent.
    /// </summary>
    private ParticleSystem hitParticle;

    private void Start()
    {
        hitParticle = GetComponentInChildren<ParticleSystem>();
        collisionMask = LayerMask.GetMask("PlayerHitbox");
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (DamageActivated)
        {

            // Shift binds tighter than &, so this tests the layer's bit: layer 9 gives 512, which
            // is nonzero only if the mask contains bit 9.
            if ((1 << collision.gameObject.layer & collisionMask) != 0)
            {
                bool damageActivate = false;

                // These conditions read the player's collision state, not the collider that
                // entered.
                if (damageOnlyOnGround || damageOnlyOnWall)
                {
                    if (damageOnlyOnGround && Player.Instance.controller.collisions.below)
                    {
                        damageActivate = true;
                    }
                    else if (damageOnlyOnWall && (Player.Instance.controller.collisions.left || Player.Instance.controller.collisions.right))
                    {
                        damageActivate = true;
                    }
                }
                else
                {
                    damageActivate = true;
                }

                if (damageActivate)
                {
                    // In this way we can access the method Hit() that all objects, that we really want to hit, will have
                    IHittable hittable = collision.gameObject.GetComponentInParent<IHittable>();
                    if (hittable != null)
                    {
                        // This object's position is passed as the source of the hit.
                        hittable.Hit(Damage, transform.position, gameObject);
                        
                    }

                    if (hitParticle != null)
                    {
                        // The particle is moved to the hit collider before playing, so it shows at
                        // the point of contact.
                        hitParticle.transform.position = collision.transform.position;
                        ScreenEffectController.Instance.PlayShockwaves(collision.transform.position, 0);
                        hitParticle.Play();

                    }

                    if (DestroyOnCollision)
                    {
                        ParticleController.Instance.PlayAtPosition(0, transform.position, particleColor);
                    }
                }
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (DamageActivated)
        {

            // Same checks as on entry, but without the particle and shockwave.
            if ((1 << collision.gameObject.layer & collisionMask) != 0)
            {
                bool damageActivate = false;

                if (damageOnlyOnGround || damageOnlyOnWall)
                {
                    if (damageOnlyOnGround && Player.Instance.controller.collisions.below)
                    {
                        damageActivate = true;
                    }
                    else if (damageOnlyOnWall && (Player.Instance.controller.collisions.left || Player.Instance.controller.collisions.right))
                    {
                        damageActivate = true;
                    }
                }
                else
                {
                    damageActivate = true;
                }

                if (damageActivate)
                {
                    // In this way we can access the method Hit() that all objects, that we really want to hit, will have
                    IHittable hittable = collision.gameObject.GetComponentInParent<IHittable>();
                    if (hittable != null)
                    {
                        hittable.Hit(Damage, transform.position, gameObject);
                        
                    }

                    // This can spawn the effect on every physics step of overlap.
                    if (DestroyOnCollision)
                    {
                        ParticleController.Instance.PlayAtPosition(0, transform.position, particleColor);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Re-enables both entry and stay checks.
    /// </summary>
    public void ActivateDamage()
    {
        DamageActivated = true;
        
    }

    public void DeactivateDamage()
    {
        DamageActivated = false;
    }
}
