/*
 * Store button for one item of a kind (position, flags or premium), with its state kept in
 * PlayerPrefs: the value under id is read as 1 for owned and 2 for owned and active, and the keys
 * "active_position", "active_flags" and "active_premium" hold the selected id of each kind. A
 * click buys the item if mt.money covers cost, or selects it if already owned; without enough
 * money the button's Animator gets trigger "on". Every second frame each card re-reads its kind's
 * active key, so selecting one card turns the others off, and redraws its sprite and label.
 */
using UnityEngine;

public class store_cards : MonoBehaviour {

 public enum  etype {position, flags, premium};

 public string id;
 public int cost;
 public GameObject button;
 public TextMesh button_text;
 public Sprite sp_buy;
 public Sprite sp_noUsed;
 public Sprite sp_active;

 public bool isUnlock =false;
 public bool isActive = false;
 public SpriteRenderer sp;

 public etype type;
 public AudioClip a_click;
 public AudioClip a_cash;

	// Use this for initialization
	void Start () {

		sp = button.GetComponent<SpriteRenderer>();

		// An empty value means never bought; any stored value must be a number, or int.Parse
		// throws.
		if(PlayerPrefs.GetString (id) != string.Empty) {
			if(int.Parse (PlayerPrefs.GetString (id)) == 1) {
				isUnlock = true;
			} 

          if(int.Parse (PlayerPrefs.GetString (id)) == 2) {
              isUnlock = true;

              isActive = true;
          }  

		}

      
	
	}
	
	// Update is called once per frame
	void Update () {
     if(!isUnlock && !isActive) {
      button_text.text = cost.ToString("# ##0");
     }

		if(Input.GetMouseButtonDown(0)) {
			RaycastHit2D ray = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition),Vector3.forward);
			if(ray.collider != null && ray.collider.gameObject == button) {

				if(!isUnlock) {
					// Money equal to cost is enough; the new balance is saved under "money".
					if(mt.money >= cost) {
						mt.money-=cost;
						isUnlock = true;
						PlayerPrefs.SetInt("money", mt.money);
						PlayerPrefs.SetString(id, "2");
						sp.sprite = sp_active;
						isActive =true;
						button_text.text = "select";

						if(type == store_cards.etype.flags) {
							PlayerPrefs.SetString ("active_flags",id);
						}
						if(type == store_cards.etype.position) {
							PlayerPrefs.SetString ("active_position",id);
						}
						if(type == store_cards.etype.premium) {
							PlayerPrefs.SetString ("active_premium",id);
						}

						// Flags and premium exclude each other: choosing one sets the other kind's
						// active key to "none".
						if(type == store_cards.etype.flags) {
							PlayerPrefs.SetString ("active_flags",id);
							PlayerPrefs.SetString ("active_premium","none");
						}
						if(type == store_cards.etype.premium) {
							PlayerPrefs.SetString ("active_premium",id);
							PlayerPrefs.SetString ("active_flags","none");
						}



						if(mt.sound){ AudioSource.PlayClipAtPoint(a_cash,Vector3.zero);}

					} else {

                   button.GetComponent<Animator>().SetTrigger("on");

					}
				}

				// After a purchase isActive is already true, so this branch only selects an item
				// that was owned but inactive.
				if(isUnlock && !isActive) {

					if(mt.sound){ AudioSource.PlayClipAtPoint(a_click,Vector3.zero);}

					isActive =true;
			
						if(type == store_cards.etype.position) {
							PlayerPrefs.SetString ("active_position",id);
						}
						if(type == store_cards.etype.flags) {
							PlayerPrefs.SetString ("active_flags",id);
							PlayerPrefs.SetString ("active_premium","none");
						}
						if(type == store_cards.etype.premium) {
							PlayerPrefs.SetString ("active_premium",id);
							PlayerPrefs.SetString ("active_flags","none");
						}
					
				}

			}

		}

		// Every second frame the active state is rebuilt from PlayerPrefs, so a card picked
		// elsewhere turns this one off.
		if(Time.frameCount%2 == 0) {

		if(type == store_cards.etype.flags) {

			if(PlayerPrefs.GetString("active_flags") != id) {
                               isActive = false;

                        } else {
                            isActive = true;
                        }

			}

			if(type == store_cards.etype.position) {
			
            if(PlayerPrefs.GetString ("active_position") != id) {
                               isActive = false;
                               
                        } else {
                            isActive=true;
                        }

			}

			if(type == store_cards.etype.premium) {
			
            if(PlayerPrefs.GetString ("active_premium") != id) {
                               isActive = false;
                              
                        } else {
                            isActive=true;
                        }

			}

			if(type == store_cards.etype.premium && PlayerPrefs.GetString ("active_premium") == "none") {   isActive = false;  }
			if(type == store_cards.etype.flags && PlayerPrefs.GetString ("active_flags") == "none") {  isActive = false;  }

          



			// An owned card that is no longer selected is saved as "1", so a stored "2" no longer
			// marks it active at the next Start.
			if(!isActive && isUnlock) {
				sp.sprite = sp_noUsed;
				PlayerPrefs.SetString (id,"1");
				 button_text.text = "select";
                    button_text.color = new Color32(255,255,255,255);
			}
			if(!isActive && !isUnlock ) {
				sp.sprite = sp_buy;
				button_text.text = cost.ToString("# ##0");
                   button_text.color = new Color32(255,255,255,255);
			}

			// The active card shows "active" in black text; the other states use white.
			if(isActive && isUnlock) {
				sp.sprite = sp_active;
				button_text.text = "active";

				button_text.color = new Color32(0,0,0,255);
			}
		}


	}
}
