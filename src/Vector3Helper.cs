using System;
using UnityEngine;

public static class Vector3Helper
{
    public static Vector3 Round(Vector3 v, int digits)
    {
        return new Vector3((float)Math.Round(v.x, digits), (float)Math.Round(v.y, digits), (float)Math.Round(v.z, digits));
    }

    // Mirrored to the other player's side of the field.
    public static Vector3 Inverse(Vector3 v)
    {
        return v * -1;
    }
}
