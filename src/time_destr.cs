using UnityEngine;

public class time_destr : MonoBehaviour {
    public float time;

	// Use this for initialization
	void Start () {
        // The object removes itself time seconds after it starts.
        DestroyObject(gameObject, time);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
