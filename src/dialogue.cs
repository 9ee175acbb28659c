/*
 * Fills a yes/no dialog's message and button labels, and each frame scales the dialog by the main
 * camera's current orthographic size relative to the size recorded in Awake.
 */
using UnityEngine;

public class dialogue : MonoBehaviour {
    public TextMesh text;
    public TextMesh yes_text;
    public TextMesh no_text;
    public GameObject yes;
    public GameObject no;
    public float def_size;
    public void set(string _text, string _yes, string _no)
    {
        // Wraps the message into 22-character lines: each inserted break lengthens _text, so
        // stepping by 23 from 22 lands after the next 22 original characters; a 50-character text
        // gets breaks at 22 and 45, giving lines of 22, 22 and 6.
        for (int i = 22; i < _text.Length; i+=23)
        {
            _text = _text.Insert(i, "\n");
        }
        text.text = _text;
        yes_text.text = _yes;
        no_text.text = _no;
      
    }
    void Awake()
    {
        def_size = Camera.main.orthographicSize;
    }
	// Use this for initialization
	void Start () {
	
	}
	
	void LateUpdate () {
        float s = Camera.main.orthographicSize;
        // With def_size 5 and a current size of 7.5, k is 1.5, so the dialog grows by half on x
        // and y while z stays 1.
        float k = s / def_size;
        gameObject.transform.localScale = new Vector3(1f * k, 1f * k, 1f);
	}
}
