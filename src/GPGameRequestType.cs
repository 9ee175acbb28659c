using UnityEngine;

public enum GPGameRequestType {
	/// <summary>
	/// Numbering starts at 1, so the default value 0 names no member.
	/// </summary>
	TYPE_GIFT = 1,
	TYPE_WISH = 2
}
