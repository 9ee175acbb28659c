using UnityEngine;

/// <summary>
/// Implicit values from 0; ANNOTATION_NONE is the default value.
/// </summary>
public enum AN_PlusBtnAnnotation {
	ANNOTATION_NONE,
	ANNOTATION_BUBBLE,
	ANNOTATION_INLINE
}
