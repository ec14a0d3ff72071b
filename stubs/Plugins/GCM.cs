// Stand-in for the GCM push plug-in (unity-gcm, customised with HandleMessage), written for this build: no push server, so the device stays unregistered.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GCM
{
	private static Action<string> s_onError;
	private static Action<Dictionary<string, object>> s_onMessage;
	private static Action<string> s_onRegistered;

	// As the plug-in does: the device's answers arrive by message to the GameObject "GCMReceiver".
	public static void Initialize()
	{
		if (GameObject.Find("GCMReceiver") != null) return;
		GameObject go = new GameObject("GCMReceiver");
		go.AddComponent<GCMReceiver>();
		UnityEngine.Object.DontDestroyOnLoad(go);
	}

	internal static void OnError(string sId) { if (s_onError != null) s_onError(sId); }
	internal static void OnMessage(Dictionary<string, object> table) { if (s_onMessage != null) s_onMessage(table); }
	internal static void OnRegistered(string sId) { if (s_onRegistered != null) s_onRegistered(sId); }

	public static bool IsRegistered() { return false; }

	public static void Register(params string[] senderIds)
	{
		Debug.Log("GCM: no push service in this build; not registered");
	}

	public static void SetErrorCallback(Action<string> callback) { s_onError = callback; }

	public static void SetMessageCallback(Action<Dictionary<string, object>> callback) { s_onMessage = callback; }

	public static void SetRegisteredCallback(Action<string> callback) { s_onRegistered = callback; }

	public static void SetUnregisteredCallback(Action<string> callback) { }

	public static void SetDeleteMessagesCallback(Action<int> callback) { }

	// The customised plug-in showed the text on the device; here it goes to the log.
	public static void HandleMessage(string sText)
	{
		Debug.Log(sText);
	}
}

// Receives what the device would send (here: typed commands): a message is its JSON payload.
public class GCMReceiver : MonoBehaviour
{
	public void OnError(string sErrorId) { GCM.OnError(sErrorId); }

	public void OnMessage(string sJson) { GCM.OnMessage(Json.JsonReader.Deserialize<Dictionary<string, object>>(sJson) ?? new Dictionary<string, object>()); }

	public void OnRegistered(string sRegistrationId) { GCM.OnRegistered(sRegistrationId); }
}
