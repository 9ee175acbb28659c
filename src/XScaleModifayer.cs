/*
 * Rescales the object uniformly so its width from PreviewScreenUtil.getObjectBounds becomes
 * XMaxSize percent of the screen width; this runs on Awake and, unless calulateStartOnly is set,
 * on every physics step.
 */
using UnityEngine;

public class XScaleModifayer : MonoBehaviour {


	public bool scaleDownOnly = false;
	public bool calulateStartOnly = false;
	public float XMaxSize = 10f;

	// Use this for initialization
	void Awake () {
		Calculate();
	}
	
	void FixedUpdate () {
		if(!calulateStartOnly) {
			Calculate();
		}
	}


	public void Calculate() {
		Rect imageRect = PreviewScreenUtil.getObjectBounds(gameObject);

		float maxSize = Screen.width / 100f * XMaxSize;
		// With scaleDownOnly set, objects already narrower than the target are left untouched.
		if(imageRect.width < maxSize && scaleDownOnly) {
			return;
		}

		// On a 1000-wide screen with XMaxSize 10 the target is 100, so a bounds width of 200 gives
		// df 0.5 and halves the scale.
		float df = maxSize / imageRect.width;
		transform.localScale *= df;
	}
}
