using UnityEngine;

/// <summary>
/// The starting formation of a side; for the opponent's side it is the opponent's choice, mirrored.
/// </summary>
public class manager_position : MonoBehaviour
{
    public int position;

    public void SetReverPos(int position)
    {
        this.position = position;
    }
}
