using UnityEngine;

public enum GP_TBM_MatchStatus {
	/// <summary>
	/// Implicit values from 0; auto-matching is the default value.
	/// </summary>
	MATCH_STATUS_AUTO_MATCHING,
	MATCH_STATUS_ACTIVE,
	MATCH_STATUS_COMPLETE,
	MATCH_STATUS_EXPIRED,
	MATCH_STATUS_CANCELED
}
