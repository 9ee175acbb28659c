using UnityEngine;

/// <summary>
/// A banner that shows a text for some seconds.
/// </summary>
public class GameInfoPanel : MonoBehaviour
{
    public TextMesh text;

    public void Show(string text, float seconds)
    {
        gameObject.SetActive(true);
        this.text.text = text;
        CancelInvoke("Hide");
        Invoke("Hide", seconds);
    }

    private void Hide()
    {
        gameObject.SetActive(false);
    }
}
