/*
 * Moves a projectile along ShootDirection each frame. It first raycasts the distance it is about
 * to cover, so a hit within that step is caught before the projectile passes through.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float Speed = 30f;
    public int Damage = 1;
    public Vector2 ShootDirection;
    public LayerMask hitMask;

    private void Start()
    {
    }

    void Update()
    {
        CheckCollision();

        transform.Translate(ShootDirection * Speed * Time.deltaTime);
    }

    private void CheckCollision()
    {
        RaycastHit2D hit = Physics2D.Raycast(transform.position, ShootDirection, Speed * Time.deltaTime, hitMask);

        // Any collider on hitMask stops the projectile, but damage is applied only when a parent
        // object has an IHittable.
        if (hit.collider != null)
        {
            IHittable hittable = hit.collider.gameObject.GetComponentInParent<IHittable>();

            if (hittable != null)
            {
                hittable.Hit(Damage, hit.point, gameObject);
            }

            ParticleController.Instance.PlayAtPosition(0, hit.point);
            Destroy(gameObject);
        }
    }
}
