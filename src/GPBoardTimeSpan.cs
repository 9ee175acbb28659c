using UnityEngine;

public enum GPBoardTimeSpan {
	/// <summary>
	/// Declared in reverse, but the values fix order: TODAY 0, ALL_TIME 2.
	/// </summary>
	ALL_TIME = 2,
	WEEK = 1,
	TODAY = 0
}
