/*
 * Resets the object's rotation every frame, also in the editor, and unless Fixed turns it around z
 * by four degrees per unit of horizontal distance from x 0, with opposite signs on either side.
 */
using UnityEngine;

[ExecuteInEditMode ()]
public class no_rotate : MonoBehaviour {
    public bool Fixed=false;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        transform.rotation = Quaternion.Euler(Vector3.zero);
        if(!Fixed) {
            // At x 3, r is 12 and is negated to -12 degrees.
            float r = Vector2.Distance(transform.position, new Vector2(0, transform.position.y)) * 4;

            if (transform.position.x > 0)
            {
                r *= -1;
            }

            transform.rotation = Quaternion.Euler(0, 0, r);
        } 
	}
}
