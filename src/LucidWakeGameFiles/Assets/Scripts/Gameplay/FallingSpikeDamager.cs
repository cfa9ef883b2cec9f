/*
 * Handles the falling spike's contacts. A trigger overlap with any layer in collisionMask deals 1
 * damage to an IHittable on the hit object or its parents, plays the hit particle and a shockwave
 * at the hit object, and calls Destroy on the parent FallingSpike.
 */
using UnityEngine;

public class FallingSpikeDamager : MonoBehaviour
{
    public LayerMask collisionMask;
    private FallingSpike fallingSpike;
    private ParticleSystem hitParticle;

    void Start()
    {
        hitParticle = GetComponentInChildren<ParticleSystem>();
        fallingSpike = GetComponentInParent<FallingSpike>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Tests the object's layer bit against the mask: layer 8 passes only if bit 1 << 8 is set
        // in collisionMask.
        if ((1 << collision.gameObject.layer & collisionMask) != 0)
        {
            IHittable hit = collision.gameObject.GetComponentInParent<IHittable>();
            if (hit != null)
            {
                hit.Hit(1, this.transform.position, this.gameObject);
            }
            if (hitParticle != null)
            {
                hitParticle.transform.position = collision.transform.position;
                ScreenEffectController.Instance.PlayShockwaves(collision.transform.position, 0);
                hitParticle.Play();
            }
            fallingSpike.Destroy();
        }
    }
}
