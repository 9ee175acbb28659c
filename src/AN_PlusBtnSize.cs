using UnityEngine;

//https://developers.google.com/+/mobile/android/getting-started

public enum AN_PlusBtnSize {
	/// <summary>
	/// Implicit values from 0; reordering members changes their numbers.
	/// </summary>
	SIZE_SMALL,
	SIZE_MEDIUM,
	SIZE_TALL,
	SIZE_STANDARD
}
