using UnityEngine;

/// <summary>
/// The button that confirms the starting formation; it is ready when the local player moves first.
/// </summary>
public class PositionButton : MonoBehaviour
{
    public bool isReady;
}
