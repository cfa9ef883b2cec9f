/*
 * Object that reacts to a hit position and force and reports whether dashing destroys it.
 */
using UnityEngine;

public interface IDestroyable
{
    void HitDestroyableObject(Vector3 hitPosition, float force);
    bool CanBeDestroyedWithDash();
}
