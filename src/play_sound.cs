/*
 * Plays aclip once, offset_time seconds after Start: as a one-shot at the origin, or with loop
 * through an added looping AudioSource. With mt.sound off nothing plays, but play is still set.
 */
using UnityEngine;

public class play_sound : MonoBehaviour {
	public AudioClip aclip;
	public float offset_time = 0;
	public bool play = false;
	public bool loop = false;
	public float volume = 1;
	// Use this for initialization
	void Start () {
		// The delay becomes an absolute time; an offset of 2 at Time.time 5 gives 7.
		offset_time = Time.time + offset_time;
		if (loop) {
			gameObject.AddComponent<AudioSource>().clip = aclip;
		GetComponent<AudioSource>().loop = true;
			}
	}
	
	// Update is called once per frame
	void Update () {
	
		if (Time.time > offset_time && !play){
			if(!loop) { 
			if (mt.sound) {

				AudioSource.PlayClipAtPoint(aclip, Vector3.zero, volume);
			}
			}
				 else {
				if (mt.sound) {
					
					GetComponent<AudioSource>().Play();
				}
			}
			play = true;

		}
	
		}
	}
