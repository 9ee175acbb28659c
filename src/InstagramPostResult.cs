using UnityEngine;

public enum InstagramPostResult {
	/// <summary>
	/// Implicit values from 0; RESULT_OK is the default value.
	/// </summary>
	RESULT_OK,
	NO_APPLICATION_INSTALLED,
	USER_CANCELLED,
	SYSTEM_VERSION_ERROR,
	INTERNAL_EXCEPTION
}
