using UnityEngine;

// MESSAGE_TYPE
public enum GP_RTM_MessageType {
	/// <summary>
	/// Implicit values from 0; Reliable is the default value.
	/// </summary>
	Reliable,
	Unreliable
}
