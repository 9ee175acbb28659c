using UnityEngine;

/// <summary>
/// A Vector3 that goes through JSON.
/// </summary>
public struct SerializableVector3
{
    public float x, y, z;

    public static explicit operator Vector3(SerializableVector3 v)
    {
        return new Vector3(v.x, v.y, v.z);
    }
}
