using UnityEngine;

public enum GP_TBM_MatchTurnStatus {
	/// <summary>
	/// Implicit values from 0; invited is the default value.
	/// </summary>
	MATCH_TURN_STATUS_INVITED,
	MATCH_TURN_STATUS_MY_TURN,
	MATCH_TURN_STATUS_THEIR_TURN,
	MATCH_TURN_STATUS_COMPLETE
}
