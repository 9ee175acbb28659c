using UnityEngine;

public enum GooglePurchaseState {
	/// <summary>
	/// Explicit values 0 to 2; PURCHASED is the default value.
	/// </summary>
	PURCHASED=0,
	CANCELED=1,
	REFUNDED=2
}
