/*
 * Menu button that, once clicked, plays a click sound and loads scene after 0.2 s, first setting
 * mt's mode flags for game_mode. In friends mode the delayed load is cancelled and the Google Play
 * invitation UI opens instead; acu loads the scene when that UI closes with RESULT_OK or
 * RESULT_FIRST_USER. findmatch while offline shows a message and re-arms the button. pushed blocks
 * further clicks while a load is pending.
 */
using UnityEngine;

public class open_game : MonoBehaviour {
	public string scene;
	public AudioClip click;
	bool pushed = false;
	public enum game_modes {none, training, findmatch, friends,twoplayers};
	public game_modes game_mode = game_modes.none;

	// Use this for initialization
	void Start () {
        // Each time the menu starts, friend-game state is cleared and any room is left.
        mt.vsfriend = false;
        SA_Singleton<GooglePlayRTM>.instance.LeaveRoom();
        // Assigned with =, so this replaces any earlier handler for the invitation UI closing.
        GooglePlayRTM.ActionInvitationBoxUIClosed = acu;
	}

 void acu(AndroidActivityResult act)
    {
        // Other result codes leave the menu open, and the button is already re-armed by the
        // friends case.
        if (act.code == AdroidActivityResultCodes.RESULT_OK || act.code == AdroidActivityResultCodes.RESULT_FIRST_USER)
        {

            pushed = true;
            Invoke("load", 0.2f);
           
            mt.vsfriend = true;
           

        }

    }



    /// <summary>
    /// YES opens the invitation inbox and NO the invite UI with arguments 1, 1, each after leaving
    /// the room.
    /// </summary>
    void boxi(AndroidDialogResult result)
    {
       



        switch (result)
        {


            case AndroidDialogResult.YES:

                SA_Singleton<GooglePlayRTM>.instance.LeaveRoom();
                mt.start_game = false;

                SA_Singleton<GooglePlayRTM>.instance.OpenInvitationInBoxUI();


                break;
            case AndroidDialogResult.NO:

                SA_Singleton<GooglePlayRTM>.instance.LeaveRoom();
                mt.start_game = false;

                SA_Singleton<GooglePlayRTM>.instance.OpenInvitationBoxUI(1, 1);

                break;
        }

       

    }


	// Update is called once per frame
	void Update () {
		Vector3 mp = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		if(Input.GetMouseButtonDown(0) && !pushed) {
		
			RaycastHit2D ray = Physics2D.Raycast(mp, Vector3.forward);
			
			// Physics2D.Raycast returns only the first collider hit, so this object must be
			// topmost under the pointer.
			if(ray.collider != null && ray.collider.gameObject == gameObject) {
				pushed  = true;
				if (click != null && mt.sound) {
					AudioSource.PlayClipAtPoint(click, Vector2.zero);
				}
                // The load is scheduled before the mode switch so the cases below can cancel it.
                Invoke("load", 0.2f);
				if(game_mode != game_modes.none) {
					mt.config_game = true;

           SA_Singleton<GooglePlayRTM>.instance.LeaveRoom();

                  
					switch(game_mode) {
					case game_modes.friends:

           // Friends mode loads nothing here; the scene opens only through acu once the invitation
           // UI succeeds.
           CancelInvoke("load");
                        pushed = false;
                        mt.ai = false;
                        mt.workout = false;
                        mt.start_game = false;
                        mt.findgame = false;
						if(!mt.offline) {

                        SA_Singleton<GooglePlayRTM>.instance.LeaveRoom();

                        mt.start_game = false;
           
                        SA_Singleton<GooglePlayRTM>.instance.OpenInvitationBoxUI(1, 1);



						} else {
							AndroidMessage mes = AndroidMessage.Create("Info",
							"No connection to the Internet or you're not logged in Google account");


						}

						break;
					case game_modes.findmatch:

						// Online findmatch keeps the pending load and leaves with findgame set.
						if(!mt.offline) {
                          SA_Singleton<GooglePlayRTM>.instance.LeaveRoom();

                          mt.vsfriend  = false;
                        mt.start_game = false;
                        mt.findgame = true;
                        mt.ai = false;
                        mt.workout = false;

                     
                    


						} else {
							AndroidMessage mes = AndroidMessage.Create("Info",
							"No connection to the Internet or you're not logged in Google account");
                            // When offline the findmatch button does not leave the menu and is re-armed.
                            CancelInvoke("load");
                            pushed = false;

						}

						break;
					// Training sets both workout and ai; twoplayers below sets workout with ai
					// off.
					case game_modes.training:
                        mt.start_game = false;
                        mt.findgame = false;
                        mt.vsfriend = false;
                        mt.workout = true;
                        mt.ai = true;
						break;
					case game_modes.twoplayers:
                    
                        mt.start_game = false;
                        mt.findgame = false;
                        mt.vsfriend = false;
                        mt.workout = true;
                        mt.ai = false;

						break;
					}
				}
			}
		}
	}

	void load() {
		Application.LoadLevel (scene);

	}

}
