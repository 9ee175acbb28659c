using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The players' photos by login; null when a player has none.
/// </summary>
public static class PhotoCache
{
    public static Dictionary<string, Sprite> photos = new Dictionary<string, Sprite>();

    public static void AddPhoto(string login, Sprite photo)
    {
        photos[login] = photo;
    }
}
