/*
 * Starts an analytics session with the Android key when no agent exists yet, and ends that session
 * when this object is destroyed.
 */
using UnityEngine;

public class FlurryManager : MonoBehaviour
{
	public 		string Flurry_Android_API_Key			= "YOUR_FLURRY_ANDROID_API_KEY";
	public 		string Flurry_IOS_API_Key				= "YOUR_FLURRY_IOS_API_KEY";

	private const string 	FLURRY_PRODUCT_IDS				= "FlurryIDs";
	private bool 			m_bInvalid						= false;

	// Use this for initialization
	void Start()
	{
		// If an agent already exists, this instance neither starts nor ends a session.
		m_bInvalid = FlurryAgent.IsInstantiated();
		if (m_bInvalid)
			return;

		string strAPIKey = null;
		strAPIKey = Flurry_Android_API_Key;
		if (!string.IsNullOrEmpty(strAPIKey))
		{
			FlurryAgent.Instance.onStartSession(strAPIKey);
		}
	}

	void OnDestroy()
	{
		if (!m_bInvalid)
			FlurryAgent.Instance.onEndSession();
	}
}
