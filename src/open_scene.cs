/*
 * Button that loads scene 0.2 s after a click; with returned it records the current scene in
 * mt.back_scene, and as a return button it loads mt.back_scene instead.
 */
using UnityEngine;

public class open_scene : MonoBehaviour {
	public string scene;
	public AudioClip click;
	bool pushed = false;
	public bool returned = false;
	public bool return_button = false;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 mp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		if(Input.GetMouseButtonDown(0) && !pushed) {
			
			RaycastHit2D ray = Physics2D.Raycast(mp, Vector3.forward);
			
			if(ray.collider != null && ray.collider.gameObject == gameObject) {
				// pushed stays true, so later clicks are ignored until the scene changes.
				pushed  = true;
		
				if (click != null && mt.sound) {
					AudioSource.PlayClipAtPoint(click, Vector2.zero);
				}
				Invoke("load", 0.2f);
				// Both settings run before load fires, since Invoke delays it.
				if(returned) {
					mt.back_scene = Application.loadedLevelName ;
				}

				if(return_button) {
					scene = mt.back_scene;
					// With no scene recorded yet, the return button goes to main_menu.
					if(mt.back_scene == null) {
						scene = "main_menu";
					}

				}


			} 
		} 
	
	}

	void load() {
		Application.LoadLevel (scene);
		
	} 

}
