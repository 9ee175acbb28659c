/*
 * Keeps this object deactivated at start and on every frame while GameSettings.videoAdEnable is
 * false.
 */
using UnityEngine;

public class noVideoAd : MonoBehaviour {

	// Use this for initialization
	void Start () {
		if (!GameSettings.videoAdEnable) {
			gameObject.SetActive (false);
		}
	}
	void Update() {
		if (!GameSettings.videoAdEnable) {
			gameObject.SetActive (false);
		}
	}
}
