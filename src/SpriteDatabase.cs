using System;
using UnityEngine;

/// <summary>
/// The sprites the match needs by name: the photo placeholder and the photo patterns.
/// </summary>
public class SpriteDatabase : MonoBehaviour
{
    public static SpriteDatabase Instance;
    public Sprite PhotoNormal;
    public Sprite[] patterns;

    void Awake()
    {
        Instance = this;
    }

    // The named pattern as base64 PNG text for sending; empty when there is none.
    public static string GetSpriteString(string name)
    {
        foreach (Sprite pattern in Instance.patterns)
            if (pattern.name == name)
                return Convert.ToBase64String(pattern.texture.EncodeToPNG());
        return string.Empty;
    }
}
