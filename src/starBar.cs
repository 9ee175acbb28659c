using UnityEngine;

/// <summary>
/// The star bar of the match display; each match starts it empty.
/// </summary>
public class starBar : MonoBehaviour
{
    public static starBar instance;
    public int stars;

    void Awake()
    {
        instance = this;
    }

    public void ResetSystem()
    {
        stars = 0;
    }
}
