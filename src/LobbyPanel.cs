using UnityEngine;

/// <summary>
/// The lobby of a random or friend match: the search state and the opponent found.
/// </summary>
public class LobbyPanel : MonoBehaviour
{
    public bool Dismiss;
    public TextMesh state;
    public TextMesh userName;

    public void SetUser()
    {
        userName.text = GameSettings.user2.name;
    }
}
