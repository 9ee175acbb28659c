// Plain stand-ins for Stan's Assets' Google Play services: nothing is shown and no server is asked. They record what the
// game asks, and report through the game's callbacks the results that the caller of the stand-in sets.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePlayConnection : MonoBehaviour
{
	// Set by the caller of the stand-in: whether a Google account signs in.
	public static bool signedIn;
	public static Action<GooglePlayConnectionResult> ActionConnectionResultReceived;

	public void connect() {
		if (ActionConnectionResultReceived != null) ActionConnectionResultReceived(new GooglePlayConnectionResult { IsSuccess = signedIn });
	}
}

public class GooglePlayConnectionResult
{
	public bool IsSuccess;
}

public class GooglePlayManager : MonoBehaviour
{
	public GooglePlayerTemplate player = new GooglePlayerTemplate();
}

public class GooglePlayerTemplate
{
	public string name = "";
}

public class GooglePlayInvitationManager : MonoBehaviour
{
	// Raised by the caller of the stand-in, as Google Play would.
	public static Action<GP_Invite> ActionInvitationReceived = delegate { };
	public static Action<GP_Invite> ActionInvitationAccepted = delegate { };
	public bool listening;

	public void RegisterInvitationListener() {
		listening = true;
	}
}

public class GP_Invite
{
	public string Id;
	public GP_Participant Participant = new GP_Participant();
}

public class GP_Participant
{
	public string DisplayName;
}

public class GooglePlayRTM : MonoBehaviour
{
	// Set by the caller of the stand-in: how the invitation screens close.
	public static AdroidActivityResultCodes invitationUIResult = AdroidActivityResultCodes.RESULT_CANCELED;
	public static Action<AndroidActivityResult> ActionInvitationBoxUIClosed;
	public readonly List<string> asked = new List<string>();

	public void LeaveRoom() {
		asked.Add("LeaveRoom");
	}
	public void AcceptInvitation(string invitationId) {
		asked.Add("AcceptInvitation " + invitationId);
	}
	public void DismissInvitation(string invitationId) {
		asked.Add("DismissInvitation " + invitationId);
	}
	public void OpenInvitationInBoxUI() {
		asked.Add("OpenInvitationInBoxUI");
		UIClosed();
	}
	public void OpenInvitationBoxUI(int minPlayers, int maxPlayers) {
		asked.Add("OpenInvitationBoxUI " + minPlayers + " " + maxPlayers);
		UIClosed();
	}
	void UIClosed() {
		if (ActionInvitationBoxUIClosed != null) ActionInvitationBoxUIClosed(new AndroidActivityResult { code = invitationUIResult });
	}
}

public class AndroidActivityResult
{
	public AdroidActivityResultCodes code;
}
