using UnityEngine;

public enum GP_RTM_PackageType {
	/// <summary>
	/// Implicit values from 0; RELIABLE is the default value.
	/// </summary>
	RELIABLE,
	UNRELIABLE
}
