/*
 * Rounds both components of a vector to a number of decimal digits, ties to even.
 */
using System;
using UnityEngine;

public static class Vector2Helper
{
    public static Vector2 Round(Vector2 v, int digits)
    {
        return new Vector2((float)Math.Round(v.x, digits), (float)Math.Round(v.y, digits));
    }
}
