/*
 * Lays out the child objects of this transform as a horizontal row of cards and lets the player
 * drag the row sideways, with a drift that fades out after release. Update reads the pointer each
 * frame, moves every card by the pointer's change while curX stays strictly between 0 and -max,
 * and reduces the leftover velocity ofix by 0.005 a frame. LateUpdate refreshes the money label
 * and destroys the gift object once the "gift" preference is 1. Setting reset from outside shifts
 * the whole row so the first card sits at x 0.
 */
using UnityEngine;
using System.Collections.Generic;

public class card_sort : MonoBehaviour {
public List<GameObject> cards;
public Vector2 old_mp;
public float curX =0f;
public float width;
public float max = 0f;
public TextMesh money;
public GameObject gift;
public bool reset = false;
public float ofix = 0;
	// Use this for initialization
	void Start () {
	cards = new List<GameObject>();
       foreach(Transform child in transform) {
        cards.Add(child.gameObject);
    }

       // Cards are spaced width apart from an x of 0.3; with width 2 they sit at 0.3, 2.3 and 4.3.
       for(int i =0; i < cards.ToArray().Length; i++) {
        cards[i].transform.localPosition = new Vector3( (i*width)+0.3f, 0,0);
    }
     // The row may scroll left until the third card from the end reaches the start, so at least
     // three children are needed or this index is out of range.
     max = cards[cards.ToArray().Length-3].transform.localPosition.x;
	
	}
	
	// Update is called once per frame
	void LateUpdate () {

if(money != null) {
          // The format puts a literal space before the last three digits, so 12345 shows as "12
          // 345".
          money.text = mt.money.ToString("# ##0");
          if(PlayerPrefs.GetInt("gift") == 1) {
            Object.Destroy(gift);
            }
        }

	}

	void Update () {
		Vector2 mp  = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		bool detec = false;
		RaycastHit2D ray = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition),Vector3.forward);
		// Pointer input only counts while the ray hits a collider tagged "scrol".
		if(ray.collider != null &&   ray.collider.tag == "scrol"){
		  detec = true;

		} 

		if(Input.GetMouseButtonDown(0) && detec) {
			old_mp = mp;
		}

		if(Input.GetMouseButtonUp(0) && detec) {
					// On release, the last frame's pointer movement becomes the drift velocity
					// ofix.
					ofix = mp.x-old_mp.x;
				}
				
				if(ofix >0 || ofix < 0) {


					if(!Input.GetMouseButton(0)) {
		
						curX += ofix;
			
					if(curX > 0) {
						curX = 0;
						
					}
			
			
					if(curX < -max) {
						curX = -max;
				
				}

				// At either bound the cards stay put while curX is clamped.
				if(curX <0 && curX > -max) {
					
					for(int i =0; i < cards.ToArray().Length; i++) {

			cards[i].transform.localPosition =  new Vector3( cards[i].transform.localPosition.x+ofix,
			 cards[i].transform.localPosition.y, 0);

				}
				

				}

			    if (ofix >0) {

			    	ofix -=0.005f;
			    	
			    	} 
			    if (ofix <0) { 

			    	ofix +=0.005f;
			    	 
					}
				// A drift starting at 0.1 loses 0.005 a frame and is snapped to 0 inside ±0.05,
				// after about ten frames.
				if(ofix <0.05f && ofix > -0.05f) {  ofix =0;  }   

			}
		}

		if(Input.GetMouseButton(0) && detec) {

		
			// old_mp is moved to mp at the end of each dragging frame, so rene is the movement
			// since the previous frame.
			float rene = mp.x-old_mp.x;

			
			curX+=rene;
			

			
			if(curX > 0) {
				curX = 0;
				
			}
			
			
			if(curX < -max) {
				curX = -max;
				
			}
			
			if(curX <0 && curX > -max) {
				
				for(int i =0; i < cards.ToArray().Length; i++) {

			cards[i].transform.localPosition =  new Vector3( cards[i].transform.localPosition.x+rene,
			 cards[i].transform.localPosition.y, 0);

				}
				

				}
			
			// Resynchronises curX with the first card, less its 0.3 start, so clamping follows the actual row position.
			curX = cards[0].transform.localPosition.x - 0.3f;
			old_mp = mp;

		}

		if(reset) {
	// Subtracting the first card's x from every card keeps their spacing.
	float mi = cards[0].transform.localPosition.x;

		   for(int i =0; i < cards.ToArray().Length; i++) {

			cards[i].transform.localPosition =  new Vector3(cards[i].transform.localPosition.x-mi ,
			 cards[i].transform.localPosition.y, 0);

				}
			
         reset = false;
		}
	}
}
