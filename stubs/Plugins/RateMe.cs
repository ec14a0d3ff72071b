// Stand-in for the ioPixel RateMe app-rating plug-in (RateMe, RateMeListener), written for this build: no device, so no rating dialog is shown.
using System;
using UnityEngine;

public static class RateMe
{
	private const string FUTURE_ASK_DATE = "rateme-plugin-futureaskdate";

	public static void setRemindMeDelay(TimeSpan delay) { }

	public static int getUnixTime()
	{
		return (int)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}

	public static void resetState()
	{
		PlayerPrefs.DeleteKey(FUTURE_ASK_DATE);
	}

	public static void askToRate(string appId, string title, string message, string rateButton, string remindButton, string cancelButton)
	{
		Debug.Log("RateMe: no rating dialog in this build (" + title + ")");
	}
}

// The native dialog answers by message to the GameObject "RateMeListener".
public class RateMeListener : MonoBehaviour
{
	public static event Action OnRateClickedEvent;
	public static event Action OnRemindMeClickedEvent;
	public static event Action OnCancelClickedEvent;

	public void OnRateClicked(string sMessage) { if (OnRateClickedEvent != null) OnRateClickedEvent(); }

	public void OnRemindMeClicked(string sMessage) { if (OnRemindMeClickedEvent != null) OnRemindMeClickedEvent(); }

	public void OnCancelClicked(string sMessage) { if (OnCancelClickedEvent != null) OnCancelClickedEvent(); }
}
