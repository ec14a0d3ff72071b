// Stand-in for the GCM push plug-in (unity-gcm, customised with HandleMessage), written for this build: no push server, so the device stays unregistered.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GCM
{
	private static Action<string> s_onError;
	private static Action<Dictionary<string, object>> s_onMessage;
	private static Action<string> s_onRegistered;
	private static Action<string> s_onUnregistered;
	private static Action<int> s_onDeleteMessages;

	public static void Initialize() { }

	public static bool IsRegistered() { return false; }

	public static void Register(params string[] senderIds)
	{
		Debug.Log("GCM: no push service in this build; not registered");
	}

	public static void SetErrorCallback(Action<string> callback) { s_onError = callback; }

	public static void SetMessageCallback(Action<Dictionary<string, object>> callback) { s_onMessage = callback; }

	public static void SetRegisteredCallback(Action<string> callback) { s_onRegistered = callback; }

	public static void SetUnregisteredCallback(Action<string> callback) { s_onUnregistered = callback; }

	public static void SetDeleteMessagesCallback(Action<int> callback) { s_onDeleteMessages = callback; }

	// The customised plug-in showed the text on the device; here it goes to the log.
	public static void HandleMessage(string sText)
	{
		Debug.Log(sText);
	}
}
