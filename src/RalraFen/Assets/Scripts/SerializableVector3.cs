/*
 * Holds a vector's three components in a [Serializable] class so BinaryFormatter can store it, and
 * converts implicitly to and from Unity's Vector3.
 */
using UnityEngine;

[System.Serializable]
public class SerializableVector3
{
    public float x;
    public float y;
    public float z;

    public SerializableVector3(float x, float y, float z)
    {
        this.x = x;
        this.y = y;
        this.z = z;
    }

    public static implicit operator Vector3(SerializableVector3 vec3)
    {
        return new Vector3(vec3.x, vec3.y, vec3.z);
    }

    public static implicit operator SerializableVector3(Vector3 vec3)
    {
        return new SerializableVector3(vec3.x, vec3.y, vec3.z);
    }
}
