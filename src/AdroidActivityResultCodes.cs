using UnityEngine;

/// <summary>
/// Values match Android's Activity result codes, where OK is -1.
/// </summary>
public enum AdroidActivityResultCodes  {
	RESULT_OK=-1,
	RESULT_CANCELED=0,
	RESULT_FIRST_USER=1
}
