/*
 * Serializable position, velocity and rotation of the player, stored as SerializableVector3.
 */
using UnityEngine;

[System.Serializable]
public class PlayerData
{
    public SerializableVector3 Position;
    public SerializableVector3 Velocity;
    public SerializableVector3 Rotation;
}
