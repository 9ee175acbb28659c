using System;
using UnityEngine;

/// <summary>
/// The "yesno" and "ok" dialog: a tap on its ok or no button raises OnResult once and closes it.
/// </summary>
public class MessageDialog : MonoBehaviour
{
    public enum eresult { ok, no }
    public event Action<eresult> OnResult;

    public TextMesh title;
    public TextMesh text;
    public TextMesh okLabel;
    public TextMesh noLabel;
    public GameObject ok;
    public GameObject no;
    private bool answered;

    public void SetWin(string title, string text)
    {
        this.title.text = title;
        this.text.text = text;
    }

    public void SetWin(string title, string text, string okLabel, string noLabel)
    {
        SetWin(title, text);
        this.okLabel.text = okLabel;
        this.noLabel.text = noLabel;
    }

    // With onlyOk the dialog shows just its ok button.
    public void SetWin(string title, string text, bool onlyOk)
    {
        SetWin(title, text);
        if (no != null)
            no.SetActive(!onlyOk);
    }

    void Update()
    {
        if (answered || !Input.GetMouseButtonDown(0))
            return;
        foreach (RaycastHit2D hit in Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector3.forward))
        {
            if (hit.collider.gameObject == ok)
                Answer(eresult.ok);
            else if (hit.collider.gameObject == no)
                Answer(eresult.no);
        }
    }

    private void Answer(eresult result)
    {
        answered = true;
        if (OnResult != null)
            OnResult(result);
        Destroy(gameObject);
    }
}
