using UnityEngine;

/// <summary>
/// The end-of-match screen, with its marks for a win, the opponent leaving and a rematch asked.
/// </summary>
public class EndLevelPanel : MonoBehaviour
{
    public SpriteRenderer userIco2;
    public GameObject win, userLeft, revans;

    public void Win()
    {
        win.SetActive(true);
    }

    public void UserLeft()
    {
        userLeft.SetActive(true);
    }

    public void Revans()
    {
        revans.SetActive(true);
    }
}
