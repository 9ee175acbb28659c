/*
 * Keeps the object at its starting offset from its parent and, unless Fixed, shifts it sideways by
 * its distance from x 0 times mul, with the sign set by its side.
 */
using UnityEngine;

public class fixed_postion : MonoBehaviour {
    public Vector3 start_pos = new Vector3(0,0);
    public bool Fixed = false;
    public float mul;
	// Use this for initialization
	void Start () {
        start_pos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update () {
        transform.position = transform.parent.transform.position + start_pos;
        if (!Fixed) {
            // At x 2 with mul 0.5, r is 1 and becomes -1, so the object ends at x 1.
            float r = Vector2.Distance(transform.position, new Vector2(0,transform.position.y))*mul;
           
            if(transform.position.x > 0) {
                r *= -1;
            }
           

            transform.position = transform.parent.transform.position + start_pos+ new Vector3(r,0);
        }
	}
}
