using UnityEngine;

/// <summary>
/// The chat during a match: set phrases by number, or free text while it is on.
/// </summary>
public class MatchChat : MonoBehaviour
{
    public bool isOn;
    public string[] phrases;
    public TextMesh message;

    public void ShowMessage(int phrase)
    {
        ShowMessage(phrases[phrase]);
    }

    public void ShowMessage(string text)
    {
        message.text = text;
    }
}
