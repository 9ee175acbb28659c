/*
 * Deactivates this game object at start when GameSettings.ratemeEnable is false.
 */
using UnityEngine;

public class RatemeController : MonoBehaviour {

    // Use this for initialization
    void Start () {
        if (!GameSettings.ratemeEnable) {
            gameObject.SetActive (false);
        }
    }
}
