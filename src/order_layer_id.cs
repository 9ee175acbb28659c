using UnityEngine;

public class order_layer_id : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	if(GetComponent<SpriteRenderer>() != null) {
			// Objects lower on screen get a higher order and draw on top; with width 1080 and
			// screen y 200, the order is 880.
			GetComponent<SpriteRenderer>().sortingOrder = (int) ( Screen.width- Camera.main.WorldToScreenPoint(transform.position).y);
		}
	}
	}
