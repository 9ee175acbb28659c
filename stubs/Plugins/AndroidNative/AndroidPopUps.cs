// Plain stand-ins for Stan's Assets' Android pop-ups: each is an object in the scene holding its texts; nothing is shown.
using System;
using UnityEngine;

public class AndroidDialog : MonoBehaviour
{
	// Set by the caller of the stand-in: the button the player presses.
	public static AndroidDialogResult answer = AndroidDialogResult.CLOSED;
	public string title, message, yes, no;
	public Action<AndroidDialogResult> OnComplete = delegate { };

	public static AndroidDialog Create(string title, string message, string yes, string no) {
		AndroidDialog dialog = new GameObject("AndroidDialog").AddComponent<AndroidDialog>();
		dialog.title = title;
		dialog.message = message;
		dialog.yes = yes;
		dialog.no = no;
		return dialog;
	}

	// The answer comes on the frame after the dialog opens, once the game has subscribed.
	void Start() {
		OnComplete(answer);
		Destroy(gameObject);
	}
}

public class AndroidMessage : MonoBehaviour
{
	public string title, message, ok;

	public static AndroidMessage Create(string title, string message) {
		return Create(title, message, "Ok");
	}

	public static AndroidMessage Create(string title, string message, string ok) {
		AndroidMessage shown = new GameObject("AndroidMessage").AddComponent<AndroidMessage>();
		shown.title = title;
		shown.message = message;
		shown.ok = ok;
		return shown;
	}
}
