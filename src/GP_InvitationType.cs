using UnityEngine;

public enum GP_InvitationType {
	/// <summary>
	/// Implicit values from 0; real-time is the default value.
	/// </summary>
	INVITATION_TYPE_REAL_TIME,
	INVITATION_TYPE_TURN_BASED
}
