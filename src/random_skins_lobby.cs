/*
 * Lobby sprite that, in friend games or with sta set, shows the player's active skin from the
 * "active_premium" preference; otherwise it swaps to a random flag on about one frame in twenty.
 */
using UnityEngine;

public class random_skins_lobby : MonoBehaviour {
public skins_sprites spk;
public bool sta= false;
	// Use this for initialization
	void Start () {
         if(mt.vsfriend) {
           sta = true;
         } 
		if(sta) {
		bool pre = true;
		int id = 0;
		if(PlayerPrefs.GetString("active_premium") != string.Empty) {
			if(PlayerPrefs.GetString("active_premium") == "none") { 
				pre = false;
			} else {
				// "premium_3" gives index 2 of spk.premium; a suffix that is not a number makes
				// int.Parse throw.
				string s = PlayerPrefs.GetString("active_premium").Replace("premium_", string.Empty);
				id = int.Parse(s)-1;
			}

		} else {

			pre = false;

		}
		



			if(pre) {
			GetComponent<SpriteRenderer>().sprite = spk.premium[id];
				} else {
		// Without an active premium skin, id stays 0, so the first flag is shown.
		GetComponent<SpriteRenderer>().sprite = spk.flags[id];
				}
		}

	}
	
	// Update is called once per frame
	void Update () {
		if(!sta) {
		// The int overload excludes 20, so this hits one time in twenty.
		if(Random.Range(0,20) == 0) {
			GetComponent<SpriteRenderer>().sprite = spk.flags[Random.Range(0,spk.flags.Length)];

				}
			}
	}
}
