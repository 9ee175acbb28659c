using UnityEngine;

public enum GPCollectionType {
	/// <summary>
	/// Implicit values from 0; GLOBAL is the default value.
	/// </summary>
	GLOBAL,
	FRIENDS
}
