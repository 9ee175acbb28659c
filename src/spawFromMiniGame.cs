using UnityEngine;

/// <summary>
/// The mini-game's step counter.
/// </summary>
public class spawFromMiniGame : MonoBehaviour
{
    public static spawFromMiniGame instance;
    public int steps;

    void Awake()
    {
        instance = this;
    }

    public void AddSteps(int count)
    {
        steps += count;
    }
}
