using UnityEngine;

/// <summary>
/// Reports game events to an analytics server with a GET request; nothing is sent while disabled.
/// </summary>
public static class bbAnalyticsUtility {

	public static bool enabled = false;
	public static string url = string.Empty;
	public static string gameID = string.Empty;

	public static void Send(string argAction) {
		Send(argAction, string.Empty, string.Empty);
	}

	public static void Send(string argAction, string argLabel, string argValue) {
		if (!enabled) {
			return;
		}
		// The request starts on construction and nobody waits for its answer.
		new WWW(url + "?g=" + gameID + "&a=" + WWW.EscapeURL(argAction) + "&l=" + WWW.EscapeURL(argLabel) + "&v=" + WWW.EscapeURL(argValue));
	}
}
