/*
 * Keeps this object deactivated at start and on every frame while GameSettings.innapEnable is
 * false.
 */
using UnityEngine;

public class noInapp : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (!GameSettings.innapEnable) {
			gameObject.SetActive (false);
		}
	}
	void Update() {
		if (!GameSettings.innapEnable) {
			gameObject.SetActive (false);
		}
	}
}
