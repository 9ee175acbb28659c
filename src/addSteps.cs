/*
 * Shows a button once Unity Ads is initialized and has an ad ready, plays an ad when the button is
 * clicked, and adds five steps through spawFromMiniGame after a finished view.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class addSteps : MonoBehaviour 
{
	public GameObject button;
	/// <summary>
	/// Set after a finished view so that the button is not shown again.
	/// </summary>
	public bool isShowed;

	// Use this for initialization
	void Start () 
	{
		
	}
	void Update()
	{
		if (Advertisement.isInitialized)
		{
			if(Advertisement.IsReady() && (!button.activeSelf && !isShowed))
			{
				button.SetActive(true);
			}

			if( Input.GetMouseButtonDown(0) && !GameSettings.cliclLock)
			{
				// Collects the 2D hits at the pointer's world position, and any hit on the button
				// starts the ad.
				RaycastHit2D[] hits = Physics2D.RaycastAll ( Camera.main.ScreenToWorldPoint (Input.mousePosition), Vector3.forward);

				foreach(RaycastHit2D hit in hits)
				{
					if(hit.collider != null)
					{
						if(hit.collider.gameObject == button)
						{
							if(Advertisement.IsReady())
							{
								button.GetComponent<Animator>().SetTrigger("push");
								var opt = new ShowOptions();
								opt.resultCallback += result;
								Advertisement.Show(null,opt);
							}
							else
							{
								button.GetComponent<Animator>().SetTrigger("error");
							}
						}
					}
				}
			}

		}
		else
		{
			if(button.activeSelf)
			{
				button.SetActive(false);
			}
		}
	}

	void result(ShowResult obj)
	{
		// Skipped or failed views grant nothing and leave the button in place.
		if(obj == ShowResult.Finished)
		{
			spawFromMiniGame.instance.AddSteps(5);
			isShowed = true;
			button.SetActive (false);
		}
	}

}
