using UnityEngine;

public enum GPConnectionState {
	/// <summary>
	/// Implicit values from 0, ordered from unconfigured to connected.
	/// </summary>
	STATE_UNCONFIGURED,
	STATE_DISCONNECTED,
	STATE_CONNECTING,
	STATE_CONNECTED
}
