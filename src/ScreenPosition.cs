using UnityEngine;

/// <summary>
/// Nine positions, row by row from upper left; Middle is 4.
/// </summary>
public enum ScreenPosition {
	UpperLeft,
	UpperMiddle,
	UpperRight,
	Left,
	Middle,
	Right,
	LowerLeft,
	LowerMiddle,
	LowerRight				
}
