using UnityEngine;

public enum GP_TBM_MatchesSortOrder {
	/// <summary>
	/// Implicit values from 0; most recent first is the default value.
	/// </summary>
	SORT_ORDER_MOST_RECENT_FIRST,
	SORT_ORDER_SOCIAL_AGGREGATION
}
