using UnityEngine;

public enum GP_RTM_ParticipantStatus {
	/// <summary>
	/// Implicit values from 0, roughly in invitation-lifecycle order.
	/// </summary>
	STATUS_NOT_INVITED_YET,
	STATUS_INVITED,
	STATUS_JOINED,
	STATUS_DECLINED,
	STATUS_LEFT,
	STATUS_FINISHED,
	STATUS_UNRESPONSIVE
}
