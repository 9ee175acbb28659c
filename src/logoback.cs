using UnityEngine;

public class logoback : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Kept 3 seconds until the preloader is first hidden, then removed at once.
		if(PreloaderPanel.isFirst()){
			DestroyObject(gameObject,3);
		}
		if(!PreloaderPanel.isFirst()){
			DestroyObject(gameObject,0);
		}
	}
	
	// Update is called once per frame
	void Update () {
	}
}
