using UnityEngine;

/// <summary>
/// Implicit values from 0; Both is 2.
/// </summary>
public enum CameraCaptureMode {
	FromCamera,
	FromGallary,
	Both
}
