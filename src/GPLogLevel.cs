using UnityEngine;

public enum GPLogLevel {
	/// <summary>
	/// Implicit values from 0, ordered from most to least verbose.
	/// </summary>
	VERBOSE,
	INFO,
	WARNING,
	ERROR
}
