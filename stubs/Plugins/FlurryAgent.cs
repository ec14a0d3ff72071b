// Stand-in for the FlurryAgent analytics wrapper (Flurry Android agent singleton), written for this build: sessions are only logged.
using UnityEngine;

public class FlurryAgent
{
	private static FlurryAgent s_instance;

	public static bool IsInstantiated() { return s_instance != null; }

	public static FlurryAgent Instance
	{
		get
		{
			if (s_instance == null) s_instance = new FlurryAgent();
			return s_instance;
		}
	}

	public void onStartSession(string apiKey) { Debug.Log("FlurryAgent: start session"); }

	public void onEndSession() { Debug.Log("FlurryAgent: end session"); }
}
