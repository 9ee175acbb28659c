/*
 * Extension methods that move a GameObject or Transform to one of nine screen anchors plus a pixel
 * offset. Every overload forwards to DoScreenPlacement, using Vector2.zero when no offset is given
 * and Camera.main when no camera is given. The camera's screen-to-world conversion supplies the
 * new position, and the target keeps its depth relative to the camera.
 */
using UnityEngine;

static public class ScreenPlacementExtension  {

	static public void ScreenPlacement(this GameObject target, ScreenPosition position) {
		DoScreenPlacement(target.transform, position, Vector2.zero, Camera.main);
	}
	
	static public void ScreenPlacement(this GameObject target, ScreenPosition position, Camera renderingCamera) {
		DoScreenPlacement(target.transform, position, Vector2.zero, renderingCamera);
	}
	
	static public void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge) {
		DoScreenPlacement(target.transform, position, pixelsFromEdge, Camera.main);
	}
	
	static public void ScreenPlacement(this GameObject target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera) {
		DoScreenPlacement(target.transform, position, pixelsFromEdge, renderingCamera);
	}


	static public void ScreenPlacement(this Transform target, ScreenPosition position) {
		DoScreenPlacement(target.transform, position, Vector2.zero, Camera.main);
	}
	
	static public void ScreenPlacement(this Transform target, ScreenPosition position, Camera renderingCamera) {
		DoScreenPlacement(target.transform, position, Vector2.zero, renderingCamera);
	}
	
	static public void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge) {
		DoScreenPlacement(target.transform, position, pixelsFromEdge, Camera.main);
	}
	
	static public void ScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera) {
		DoScreenPlacement(target.transform, position, pixelsFromEdge, renderingCamera);
	}
	
	/// <summary>
	/// Builds a screen point in pixels, with the origin at the bottom-left, converts it to world
	/// space with the camera and assigns the result to the target.
	/// </summary>
	static private void DoScreenPlacement(this Transform target, ScreenPosition position, Vector2 pixelsFromEdge, Camera renderingCamera) {
		
		Vector3 pos = Vector3.zero;
		// ScreenToWorldPoint reads z as the distance from the camera; with the camera at z = -10
		// and the target at z = 0, z is 10, so for a camera facing along +z the target stays in
		// its own depth plane.
		float z = -renderingCamera.transform.position.z + target.position.z;
		
		
		// Offsets move inward from the anchored edges: x goes rightward from the left edge or
		// centre and leftward from the right edge, and y goes downward from the top or centre and
		// upward from the bottom.
		switch(position) {
			
			
		case ScreenPosition.UpperLeft:
			pos = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x,  Screen.height - pixelsFromEdge.y, z));
			break;
			
			
		case ScreenPosition.UpperMiddle:
			// Screen.width / 2 is integer division, so an odd width such as 801 puts the centre at
			// 400.
			pos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2 + pixelsFromEdge.x,  Screen.height - pixelsFromEdge.y, z));
			break;
			
		case ScreenPosition.UpperRight:
			// For an 800 x 600 screen and pixelsFromEdge (20, 10), this gives the screen point
			// (780, 590).
			pos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x,  Screen.height - pixelsFromEdge.y, z));
			break;
			
		case ScreenPosition.Left:
			pos = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x,  Screen.height / 2 - pixelsFromEdge.y, z));
			break;
			
		case ScreenPosition.Middle:
			pos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2 + pixelsFromEdge.x,  Screen.height / 2 - pixelsFromEdge.y, z));
			break;
			
		case ScreenPosition.Right:
			pos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x,  Screen.height / 2 - pixelsFromEdge.y, z));
			break;
			
			
			
			
		case ScreenPosition.LowerLeft:
			pos = renderingCamera.ScreenToWorldPoint(new Vector3(pixelsFromEdge.x,  pixelsFromEdge.y, z));
			break;
			
			
		case ScreenPosition.LowerMiddle:
			pos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width / 2 + pixelsFromEdge.x,  pixelsFromEdge.y, z));
			break;
			
		case ScreenPosition.LowerRight:
			pos = renderingCamera.ScreenToWorldPoint(new Vector3(Screen.width - pixelsFromEdge.x,  pixelsFromEdge.y, z));
			break;
			
			
		}
		
		
		// A position that matches no case leaves pos at Vector3.zero, so the target moves to the
		// world origin.
		target.transform.position = pos;
	}
	
	
	
}
