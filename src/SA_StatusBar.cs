/*
 * Mirrors one string into a title and a shadow TextMesh; the static text property finds an
 * SA_StatusBar in the scene and reads or writes through it, returning empty or doing nothing when
 * none exists.
 */
using UnityEngine;

public class SA_StatusBar : MonoBehaviour {


	public TextMesh title;
	public TextMesh shadow;
	
	public void SetText(string text) {
		title.text = text;
		shadow.text = text;
	}


	public static string text {

		get {
			SA_StatusBar bar = GameObject.FindObjectOfType<SA_StatusBar>();
			if(bar == null) {
				return string.Empty;
			}

			return bar.title.text;
		}


		set  {
			SA_StatusBar bar = GameObject.FindObjectOfType<SA_StatusBar>();
			if(bar == null) {
				return;
			}

			bar.SetText(value);
		}

	}
}
