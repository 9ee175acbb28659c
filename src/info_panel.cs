/*
 * Watches for a click on button; it then leaves the Google Play real-time room, clears mt's match
 * flags and both scores, and loads main_menu.
 */
using UnityEngine;

public class info_panel : MonoBehaviour {
	public TextMesh text;
	public GameObject button;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 mp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		if(Input.GetMouseButtonDown(0)) {
			
			RaycastHit2D ray = Physics2D.Raycast(mp, Vector3.forward);
			
			// Physics2D.Raycast returns only the first collider hit, so the click counts only when
			// button is topmost under the pointer.
			if(ray.collider != null && ray.collider.gameObject == button) {


		                   SA_Singleton<GooglePlayRTM>.instance.LeaveRoom();
                		 mt.isServer  = false;
                         mt.isClient =false;
                         mt.start_game = false;
                         mt.score_blue = 0;
                          mt.score_red = 0;
                          mt.select = false;
                         
                        Application.LoadLevel("main_menu");
                		
                }

         }

	}
}
