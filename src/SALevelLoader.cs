/*
 * Keeps this object alive across scene loads, and loads a scene by name or reloads the current
 * one.
 */
using UnityEngine;

public class SALevelLoader : SA_Singleton<SALevelLoader> {
	
	private Texture2D bg;
	
	void Awake() {
		DontDestroyOnLoad (gameObject);
	
	}

	public void LoadLevel(string name) {
		Application.LoadLevel (name);
	}

	public void Restart() {
		Application.LoadLevel (Application.loadedLevelName);
	}


}
