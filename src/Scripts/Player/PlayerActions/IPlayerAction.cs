/*
 * Player actions map velocity and facing direction to a new velocity.
 */
using UnityEngine;

public interface IPlayerAction
{
    Vector2 UpdateAction(Vector2 velocity, int faceDir);
    void Reset();
}
