using UnityEngine;

public enum GoogleGender  {
	/// <summary>
	/// Implicit values from 0, so Unknown is the default value.
	/// </summary>
	Unknown,
	Male,
	Female
}
