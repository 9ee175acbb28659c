using UnityEngine;

public class test : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Debug buttons. Show(1) makes the next Hide quit the application.
	/// </summary>
	void OnGUI () {
		if (GUI.Button(new Rect(0f, 0f, 100f, 30f), "Показать"))
		{
			PreloaderPanel.Show(1);
		}
		if (GUI.Button(new Rect(110f, 0f, 100f, 30f), "Спрятать"))
		{
			PreloaderPanel.Hide();
		}
	}
}
