/*
 * Switches between three store tabs, position, flags and premium, when their 2D colliders are
 * clicked. Each tab owns a content object (c_po, c_f, c_pre) and a dis_ object, and the tabs field
 * picks which single pair is shown. Start applies the tab set in the inspector once; Update then
 * raycasts each click, updates tabs, and reapplies the same visibility and label colours every
 * frame.
 */
using UnityEngine;
// store tabs controler

public class store_tabs : MonoBehaviour {

	public GameObject position;
	public GameObject flags;
	public GameObject premium;
	public GameObject c_po;
	public GameObject c_f;
	public GameObject c_pre;
	public GameObject dis_position;
	public GameObject dis_flags;
	public GameObject dis_premium;
	public TextMesh Tposition;
	public TextMesh Tflags;
	public TextMesh Tpremium;
	public Color32 c_enab;
	public Color32 c_disab;


	/// <summary>
	/// The selected tab; the value set in the inspector decides which tab shows first.
	/// </summary>
	public enum e_tabs{position,flags,premium};
	public e_tabs tabs;

	// Use this for initialization
	void Start () 
	{
		switch (tabs)
		{
		case e_tabs.position:
			 dis_position.SetActive(true);
			 dis_flags.SetActive(false);
			 dis_premium.SetActive(false);
			 c_po.SetActive(true);
			 c_f.SetActive(false);
			 c_pre.SetActive(false);
			break;
			
		case e_tabs.flags:
			 dis_position.SetActive(false);
			 dis_flags.SetActive(true);
			 dis_premium.SetActive(false);
			c_po.SetActive(false);
			c_f.SetActive(true);
			c_pre.SetActive(false);
			break;
		
		case e_tabs.premium:
			 dis_position.SetActive(false);
			 dis_flags.SetActive(false);
			 dis_premium.SetActive(true);
			c_po.SetActive(false);
			c_f.SetActive(false);
			c_pre.SetActive(true);
			break;
		
		}

		// Each label's colour follows whether its dis_ object is active after the switch, so
		// c_enab marks the selected tab and c_disab marks the others.
		if(dis_position.activeSelf)
		{
			Tposition.color=c_enab;
		}
		else
		{
			Tposition.color=c_disab;
		}

		if(dis_flags.activeSelf)
		{
			Tflags.color=c_enab;
		}
		else
		{
			Tflags.color=c_disab;
		}

		if(dis_premium.activeSelf)
		{
			Tpremium.color=c_enab;
		}
		else
		{
			Tpremium.color=c_disab;
		}
	}
	
	// Update is called once per frame
	void Update () 
	{

		// Converts the mouse position to world space; the 2D raycast from that point along
		// Vector3.forward then hits the collider under the cursor.
		Vector3 touchPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		if (Input.GetMouseButtonDown(0)) 
		{
			RaycastHit2D hit = Physics2D.Raycast (touchPosition, Vector3.forward);

			if (hit.collider != null)
			{
				// Clicking a tab selects it and sets reset on its card_sort, even when that tab is
				// already selected.
				if(hit.collider.gameObject == position){tabs = e_tabs.position; c_po.GetComponent<card_sort>().reset = true;}
				if(hit.collider.gameObject == flags){tabs = e_tabs.flags; c_f.GetComponent<card_sort>().reset = true;}
				if(hit.collider.gameObject == premium){tabs = e_tabs.premium; c_pre.GetComponent<card_sort>().reset = true;}
			}
		}


		switch (tabs)

		{
		case e_tabs.position:

			dis_position.SetActive(true);
			dis_flags.SetActive(false);
			dis_premium.SetActive(false);
			c_po.SetActive(true);
			c_f.SetActive(false);
			c_pre.SetActive(false);
			break;

			
		case e_tabs.flags:
			dis_position.SetActive(false);
			dis_flags.SetActive(true);
			dis_premium.SetActive(false);
			c_po.SetActive(false);
			c_f.SetActive(true);
			c_pre.SetActive(false);
			break;
			
		case e_tabs.premium:

			dis_position.SetActive(false);
			dis_flags.SetActive(false);
			dis_premium.SetActive(true);
			c_po.SetActive(false);
			c_f.SetActive(false);
			c_pre.SetActive(true);
			break;
		}

		if(dis_position.activeSelf)
		{
			Tposition.color=c_enab;
		}
		else
		{
			Tposition.color=c_disab;
		}

		if(dis_flags.activeSelf)
		{
			Tflags.color=c_enab;
		}
		else
		{
			Tflags.color=c_disab;
		}

		if(dis_premium.activeSelf)
		{
			Tpremium.color=c_enab;
		}
		else
		{
			Tpremium.color=c_disab;
		}
	}
}
