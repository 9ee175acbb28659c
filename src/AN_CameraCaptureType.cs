/*
 * Names two camera capture kinds: a small thumbnail or a full-size photo.
 */
using UnityEngine;

public enum AN_CameraCaptureType {
	Thumbnail,
	FullSizePhoto
}
