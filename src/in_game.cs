/*
 * Controls a leave-game dialog from clicks. Clicking this object toggles the dialog and fires its
 * Animator's on trigger when it opens, and clicking no hides it. Clicking yes calls
 * ads.show_inter, leaves the room through the GooglePlayRTM singleton and loads the main_menu
 * scene.
 */
using UnityEngine;

public class in_game : MonoBehaviour {

    public GameObject yes;
    public GameObject no;

    public GameObject dialog;
    
    
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            RaycastHit2D[] Hits;
            // RaycastAll returns every collider under the cursor, so overlapping targets each
            // react to the same click.
            Hits = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector3.forward);
                
                
                foreach(RaycastHit2D hit in Hits)
            {
                if (hit.collider != null)
                {
                 
                    if (hit.collider.gameObject == yes)
                    {
                        ads.show_inter();
                        SA_Singleton<GooglePlayRTM>.instance.LeaveRoom();
                        Application.LoadLevel("main_menu");
                    }
                    if (hit.collider.gameObject == no)
                    {

                        dialog.SetActive(false);

                    }
                    if (hit.collider.gameObject == gameObject)
                    {

                        // Closing only deactivates the dialog; the on trigger is set only when the
                        // dialog becomes active.
                        dialog.SetActive(!dialog.activeSelf);
                        if (dialog.activeSelf)
                        {
                            dialog.GetComponent<Animator>().SetTrigger("on");
                        }

                    }
                }
            }
        }
    }
}
