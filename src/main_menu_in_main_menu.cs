/*
 * Runs the main menu's settings panel. Start reads the music and sound settings from PlayerPrefs
 * into mt.music and mt.sound, seeds defaults on first launch, and shows each disable_ overlay only
 * for a setting that is off. Clicks on this object alternate the Animator between the on and off
 * triggers. Clicks on the music or sound objects flip the matching setting, update its overlay and
 * store 1 or 0 back to PlayerPrefs.
 */
using UnityEngine;

public class main_menu_in_main_menu : MonoBehaviour {

    public GameObject sound;
    public GameObject music;

    public GameObject disable_sound;
    public GameObject disable_music;

    /// <summary>
    /// Starts false, so the first click on the panel sends the on trigger.
    /// </summary>
    bool open;

    Animator anim;

    
	// Use this for initialization
	void Start ()
    {
         anim = GetComponent<Animator>();
         // PlayerPrefs.GetInt returns 0 for a missing key, so absent settings read as off until
         // the first-run block sets them.
         if (PlayerPrefs.GetInt("music") == 1) { mt.music = true; } else { mt.music = false; }
         if (PlayerPrefs.GetInt("sound") == 1) { mt.sound = true; } else { mt.sound = false; }
         // A first_run value of 0 means first launch: sound and music are switched on and stored,
         // and 250 coins are stored under money.
         if (PlayerPrefs.GetInt("first_run") == 0) {
             PlayerPrefs.SetInt("first_run", 1);
             mt.sound = true;
             mt.music = true;
             PlayerPrefs.SetInt("sound", 1);
             PlayerPrefs.SetInt("music", 1);
             mt.money = 250;
             PlayerPrefs.SetInt("money", mt.money);
         }

        if (mt.music) { disable_music.SetActive(false); } else { disable_music.SetActive(true);  }
        if (mt.sound) { disable_sound.SetActive(false); } else { disable_sound.SetActive(true);  }

	}
	
	// Update is called once per frame
	void Update () {

        Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        if (Input.GetMouseButtonDown(0))
        {
            // Physics2D.Raycast reports a single hit, so each click acts on at most one of this
            // object, music and sound.
            RaycastHit2D hit = Physics2D.Raycast(mousePosition, Vector3.forward);
            if (hit.collider != null)
            {
                if (hit.collider.gameObject == gameObject)
                {
                    if (open) { open = false; } else { open = true; }

                    if (open)
                    {
                        anim.SetTrigger("on");
                    }
                    else
                    {
                        anim.SetTrigger("off");
                    }
                }
                if (hit.collider.gameObject == music)
                {
                    // With music on, a click sets mt.music false, activates disable_music and
                    // stores music as 0.
                    if (mt.music) { mt.music = false; } else { mt.music = true; }

                    if (mt.music) { disable_music.SetActive(false); } else { disable_music.SetActive(true); }
                    if (mt.music) { PlayerPrefs.SetInt("music", 1); } else { PlayerPrefs.SetInt("music", 0); }
                }
                
                  if (hit.collider.gameObject == sound)
                  {
                      if (mt.sound) { mt.sound = false; } else { mt.sound = true; }

                      if (mt.sound) { disable_sound.SetActive(false); } else { disable_sound.SetActive(true); }
                      if (mt.sound) { PlayerPrefs.SetInt("sound", 1); } else { PlayerPrefs.SetInt("sound", 0); }
                  }
               
            }
        }
	}
}
