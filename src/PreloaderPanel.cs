/*
 * Static state for a preloader overlay object: Show activates it, records an exit action and
 * reloads the config if the connection flag was off; Hide deactivates it, clears the first-run
 * flag, then quits or loads a scene as Show requested.
 */
using UnityEngine;

public static class PreloaderPanel {

	static GameObject P = GameObject.Find("ValraTia");
	static bool show_ = true; 
	public static bool IsShown{
		get{return show_;}
		set{Debug.Log("Preloader Show: " + value); show_=value;}
	}
	static int param =0;
	static string scene_return;

	public static bool _isConnection = true;
	public static bool isConnection{
		get{return _isConnection;}
		set{Debug.Log("Preloader Connection: " + value); _isConnection=value;}
	}

	public static void Show(int _param=0,string _scene_return="") {
		P.SetActive (true);
		IsShown = true;
		scene_return = _scene_return;
		if (!isConnection) {
			isConnection = true;
			P.GetComponent<valratia>().LoadConfig();
		}
		param = _param;
		P.GetComponent<valratia> ().setSpriteExit ();
	}

	public static void Hide(){
		P.SetActive (false);
		IsShown = false;
		first = false;
		// Show(1) makes Hide quit the application.
		if (param == 1) {
			Application.Quit();
		}

		if (scene_return != string.Empty && scene_return!=null) Application.LoadLevel(scene_return);
	}
	static bool first=true;
	/// <summary>
	/// Stays true until Hide is first called.
	/// </summary>
	public static bool isFirst(){
		return first;
	}
	public static bool isShow(){
		return IsShown;
	}
}
