/*
 * When clicked, opens the address held in url through Application.OpenURL.
 */
using UnityEngine;

public class SAOpenUrlOnClick : SAOnClickAction {

	public string url;

	protected override void OnClick () {
		Application.OpenURL (url);
	}
	
}
