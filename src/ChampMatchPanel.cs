using UnityEngine;

/// <summary>
/// The championship match panel: the connection state and the opponent.
/// </summary>
public class ChampMatchPanel : MonoBehaviour
{
    public bool isLoser;
    public TextMesh connState;
    public TextMesh userName;
    public GameObject connecting;

    public void ResetState()
    {
        connState.text = string.Empty;
        connecting.SetActive(false);
    }

    public void SetConnState(string state)
    {
        connState.text = state;
    }

    public void SetConnect()
    {
        connecting.SetActive(true);
    }

    public void SetUser()
    {
        userName.text = GameSettings.user2.name;
    }
}
