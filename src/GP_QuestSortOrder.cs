using UnityEngine;

public enum GP_QuestSortOrder {
	/// <summary>
	/// Implicit values from 0; recently updated first is the default value.
	/// </summary>
	SORT_ORDER_RECENTLY_UPDATED_FIRST,
	SORT_ORDER_ENDING_SOON_FIRST
}
