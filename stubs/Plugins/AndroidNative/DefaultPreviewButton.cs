// A plain stand-in for Stan's Assets' DefaultPreviewButton: a click on its collider fires "click".
using System.Collections.Generic;
using UnityEngine;
using UnionAssets.FLE;

public class DefaultPreviewButton : MonoBehaviour
{
	readonly List<KeyValuePair<string, EventHandlerFunction>> listeners = new List<KeyValuePair<string, EventHandlerFunction>>();

	public void addEventListener(string eventName, EventHandlerFunction handler) {
		listeners.Add(new KeyValuePair<string, EventHandlerFunction>(eventName, handler));
	}

	protected virtual void OnClick() {
		foreach (var listener in listeners.ToArray()) {
			if (listener.Key == "click") listener.Value();
		}
	}

	void OnMouseDown() {
		OnClick();
	}
}
