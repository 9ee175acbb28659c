/*
 * Persistent object that connects to Google Play, listens for game invitations and checks a
 * published version number. A received invitation opens a yes/no dialog once per invitation id;
 * LateUpdate handles clicks on it, and both that "yes" and an invitation accepted through the
 * Google Play UI reset mt's match state, load "test" and accept the invitation. The connection
 * result and the version check set mt.offline, which blocks invitations and drives the status
 * label shown only in the menu scenes. After an outdated version is found, a later successful
 * connection no longer clears mt.offline.
 */
using UnityEngine;
using System.Collections;

public class invite_event : MonoBehaviour {
 private string id_invation;
 public bool old_version = false;
 public int version;
 public string market;
 public TextMesh status;
 public dialogue dialog;
 // Use this for initialization
 void Awake () {
  // The dialog starts hidden until an invitation arrives.
  DontDestroyOnLoad(gameObject);
  dialog.gameObject.SetActive(false);
 }

 void Start() {

      SA_Singleton<GooglePlayInvitationManager>.instance.RegisterInvitationListener();

      SA_Singleton<GooglePlayRTM>.instance.LeaveRoom ();
 
 GooglePlayInvitationManager.ActionInvitationReceived += OnInvite;
  GooglePlayInvitationManager.ActionInvitationAccepted += OnAccept;
  // Assigned with = rather than +=, so it replaces any handler set earlier.
  GooglePlayConnection.ActionConnectionResultReceived = ActionConnectionResultReceived;
     



         SA_Singleton<GooglePlayConnection>.instance.connect();
         SA_Singleton<GooglePlayInvitationManager>.instance.RegisterInvitationListener();



         // The version check runs as a coroutine alongside the connection attempt.
         StartCoroutine(chekversion());
 }

 //при участии
        void OnAccept (GP_Invite gp) {
            // While offline, an accepted invitation is ignored.
            if(!mt.offline) {
            mt.config_game = true;
           
            mt.isClient  = false;
            mt.isServer  = false;
         mt.vsfriend = true;

 mt.start_game = false;
 mt.step = 0;
  mt.select = false;
  mt.score_blue = 0;
  mt.score_red = 0;
 mt.workout = false;
 
mt.ai = false;
mt.CurrentPlayer = mt.eCurrentPlayer.blue;
PreloaderPanel.Hide();
 Application.LoadLevel ("test");
    
SA_Singleton<GooglePlayRTM>.instance.AcceptInvitation(gp.Id);
   

            }
            

          
        }

 //при получении приглашения
        void OnInvite( GP_Invite gp) {
         // Repeated notices for the same id are ignored; a new id replaces the stored one, which
         // the dialog buttons later use.
         if(id_invation != gp.Id && !mt.offline) {
          id_invation = gp.Id;
       dialog.set( gp.Participant.DisplayName+" приглашает вас в игру","Принять","Отмна");
      dialog.gameObject.SetActive(true);
        }
            
           
        }

 void ActionConnectionResultReceived(GooglePlayConnectionResult result) {
           

             // A failed connection sets offline; a successful one registers the listener again and
             // clears offline only if the version check has not marked the game outdated.
             if( !result.IsSuccess) {
            mt.offline = true;
        }

            if(result.IsSuccess) {
        SA_Singleton<GooglePlayInvitationManager>.instance.RegisterInvitationListener();
        
        if (!old_version) {
                mt.offline = false;
                 }   
              
            }

            
           
        }


 void LateUpdate () {

 
        if (UnityEngine.Input.GetMouseButtonDown(0))
        {
            // RaycastAll lets the dialog buttons react even when other colliders overlap them.
            RaycastHit2D[] hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(UnityEngine.Input.mousePosition), Vector3.forward);
            foreach (RaycastHit2D ray in hits)
            {
                if (ray.collider != null)
                {

                    // "Yes" resets the same state as OnAccept, also clears findgame, and accepts
                    // the stored invitation id.
                    if (ray.collider.gameObject == dialog.yes)
                    {
                      dialog.gameObject.SetActive(false);
         PreloaderPanel.Hide();
         
      mt.config_game = true;
          
            mt.isClient  = false;
            mt.isServer  = false;

 mt.start_game = false;
 mt.step = 0;
  mt.select = false;
  mt.score_blue = 0;
  mt.score_red = 0;
 mt.workout = false;
 
mt.ai = false;
mt.findgame = false;
mt.CurrentPlayer = mt.eCurrentPlayer.blue;
 mt.vsfriend = true;

 Application.LoadLevel ("test");
 
  
  SA_Singleton<GooglePlayRTM>.instance.AcceptInvitation(id_invation);

                    }

                    // "No" hides the dialog and dismisses the stored invitation.
                    if (ray.collider.gameObject == dialog.no)
                    {
                     dialog.gameObject.SetActive(false);
                     SA_Singleton<GooglePlayRTM>.instance.DismissInvitation(id_invation);

                    }

                

                }
            }
        }

  // The status label shows only in the main_menu and main_menu_v3 scenes.
  if(Application.loadedLevelName == "main_menu" || Application.loadedLevelName == "main_menu_v3") {
   status.gameObject.SetActive(true);
  } else {
   status.gameObject.SetActive(false);
  }

  if(mt.offline) {    
     status.text = "Offline";
  }

  if(!mt.offline) {    
     status.text ="Online - "+SA_Singleton<GooglePlayManager>.instance.player.name;
  }
 }

 IEnumerator  chekversion () {

   WWW www = new WWW("http://updates.example/promotion/version.txt");
        yield return www;

  int serverVersion;
  // The reply must be a whole number; anything else falls to the offline branch.
  if(www.error == null && int.TryParse(www.text, out serverVersion)) {
  // Any published version different from the local one counts as an update, older or newer.
  if(serverVersion != version && !mt.offline)  {

    AndroidDialog dialog = AndroidDialog.Create("Update", "The new version is available", "Update", "Offline");
       dialog.OnComplete += OnInvDialogComplete;
       // old_version keeps a later successful connection from switching the game back online.
       mt.offline = true;
       old_version = true;
           
      }
 } else {

  // A failed download or a reply that is no version marks the game offline, and warns only if it was online before.
  if(!mt.offline) {
  AndroidMessage mes = AndroidMessage.Create("Internet", "No Internet connection","Offline");
   mt.offline = true;
     }

 }
   
 }

 /// <summary>
 /// YES opens the market link; NO leaves the game offline.
 /// </summary>
 void OnInvDialogComplete(AndroidDialogResult result) {
       switch(result) {

         case AndroidDialogResult.YES:
         Application.OpenURL(market);
         break;
         case AndroidDialogResult.NO:

           break;

       }
     }

 // Update is called once per frame
 void Update () {


 }
}
