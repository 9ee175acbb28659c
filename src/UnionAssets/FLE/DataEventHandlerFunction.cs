using UnityEngine;

namespace  UnionAssets.FLE
{
	/// <summary>
	/// Handlers either take no arguments or receive a single CEvent.
	/// </summary>
	public delegate void EventHandlerFunction ();
	public delegate void DataEventHandlerFunction (CEvent e);
}
