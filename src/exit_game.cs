/*
 * Each frame, on a left-button press, casts a 2D ray along +z from the cursor's world point; if
 * the first hit is this object, the main camera's object is deactivated and PreloaderPanel.Show(1,
 * "") is called.
 */
using UnityEngine;

public class exit_game : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		if(Input.GetMouseButtonDown(0))
		{					
			RaycastHit2D hit = Physics2D.Raycast(mousePosition, Vector3.forward);
			if(hit.collider != null)
			{
				if(hit.collider.gameObject == gameObject)
				{
                    Camera.main.gameObject.SetActive(false);
                    PreloaderPanel.Show(1, "");
                }
			}
		}
	}
}
