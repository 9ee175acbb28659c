/*
 * Wires the subclass's OnClick to the click event of a DefaultPreviewButton on the same object, if
 * there is one.
 */
using UnityEngine;
using UnionAssets.FLE;

abstract public class SAOnClickAction : MonoBehaviour {

	
	void Awake() {
		
		DefaultPreviewButton button =  GetComponent<DefaultPreviewButton>();
		if(button != null) {
			button.addEventListener("click", OnClick);
		}
		
	}

	abstract protected void OnClick ();
	
}
