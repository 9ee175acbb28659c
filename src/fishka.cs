using UnityEngine;

/// <summary>
/// A player's piece: the side that owns it, and whether it is moving.
/// </summary>
public class fishka : MonoBehaviour
{
    public GameSettings.eplayer player;
    public bool isMotion;
}
