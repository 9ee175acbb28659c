// A plain stand-in for Stan's Assets' PreviewScreenUtil.
using UnityEngine;

public static class PreviewScreenUtil
{
	// The object's bounds in screen pixels, the object being a unit quad (as the preview images are) under its transform.
	public static Rect getObjectBounds(GameObject go) {
		Vector3 position = go.transform.position, half = go.transform.lossyScale * 0.5f;
		Vector3 min = Camera.main.WorldToScreenPoint(position - half), max = Camera.main.WorldToScreenPoint(position + half);
		return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
	}
}
