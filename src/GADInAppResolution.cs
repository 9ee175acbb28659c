using UnityEngine;

public enum GADInAppResolution {
	/// <summary>
	/// Implicit values from 0; RESOLUTION_SUCCESS is the default value.
	/// </summary>
	RESOLUTION_SUCCESS,
	RESOLUTION_FAILURE,
	RESOLUTION_INVALID_PRODUCT,
	RESOLUTION_CANCELLED
}
