/*
 * Reading text returns the text of the first TextMesh found on this object or its children, or
 * empty when there is none; writing sets every such TextMesh to the value.
 */
using UnityEngine;

public class SA_Label : MonoBehaviour {


	public string text {

		get {
			if(gameObject == null) {
				return string.Empty;
			}

			TextMesh mesh =  gameObject.GetComponentInChildren<TextMesh>();
			if(mesh != null) {
				return mesh.text;
			}

			return string.Empty;
		}


		set {
			if(gameObject == null) {
				return;
			}

			TextMesh[] texts =  gameObject.GetComponentsInChildren<TextMesh>();

			foreach(TextMesh mesh in texts) {
				if(mesh != null) {
					mesh.text = value;
				}
			}
		}

	}
}
