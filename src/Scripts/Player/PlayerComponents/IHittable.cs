/*
 * Lets an object take damage at a hit position from a damager.
 */
using UnityEngine;

public interface IHittable
{
    void Hit(int damageTaken, Vector3 hitPosition, GameObject damager);
}
