using UnityEngine;

public enum GPAchievementState {
	/// <summary>
	/// Implicit values from 0; STATE_UNLOCKED is the default value.
	/// </summary>
	STATE_UNLOCKED,
	STATE_REVEALED,
	STATE_HIDDEN
}
