using UnityEngine;

public enum GPAchievementType {
	/// <summary>
	/// Implicit values from 0; TYPE_STANDARD is the default value.
	/// </summary>
	TYPE_STANDARD,
	TYPE_INCREMENTAL
}
