/*
 * A button that persists across scenes and loads the first scene it was started in; while that
 * scene is loaded, it hides itself and disables its collider.
 */
using UnityEngine;

public class SA_BackButton : DefaultPreviewButton {

	public static string firstLevel = string.Empty;

	void Start () {
		// A non-empty firstLevel means another copy has already registered, so this one removes
		// itself.
		if(firstLevel != string.Empty) {
			Destroy(gameObject);
			return;
		}


		DontDestroyOnLoad(gameObject);

		if(firstLevel == string.Empty) {
			firstLevel = Application.loadedLevelName;
		}


	}

	void FixedUpdate() {

		if(Application.loadedLevelName.Equals(firstLevel)) {
			GetComponent<Renderer>().enabled = false;
			GetComponent<Collider>().enabled = false;
		} else {
			GetComponent<Renderer>().enabled = true;
			GetComponent<Collider>().enabled = true;
		}

	}

	protected override void OnClick ()  {
		base.OnClick ();
		GoBack();
	}

	private void GoBack() {
		SA_Singleton<SALevelLoader>.instance.LoadLevel(firstLevel);
	}

}
