/*
 * Decides when to show the rating prompt and records the player's answer. Each main menu visit
 * checks, in order, a delayed first-use time, a one-day reminder and a recent win, and shows at
 * most one prompt. A stored rated version suppresses prompts until APP_VERSION changes. Button
 * callbacks arrive through RateMeListener's static events, store the outcome in PlayerPrefs and
 * report it once to StatTracker.
 */
using UnityEngine;

public class AppRatingManager : MonoBehaviour
{
	static private string APP_ID = "YOUR_APP_ID";
	
	
	//1.0r19 enhanced rating event tracking
	public enum PromptEvent
	{
		RECENT_WIN = 0,
		TIME,
		REMINDER,
		PURCHASE,
		PLAYER_INITIATED,
	}

	//1.0r19 enhanced rating event tracking
	public enum PlayerChoice
	{
		ACCEPT = 0,
		REFUSE,
		REMIND,
	}

	//The stats tracker sometimes reports data on its own thread.  This
	//flag prevents us from accidentally sending the same message multiple
	//times in rapid succession.
	private volatile bool m_bSentStatUpdate = false;
	/// <summary>
	/// The cause of the current prompt, sent along with the player's choice.
	/// </summary>
	private PromptEvent m_iPrompt = PromptEvent.RECENT_WIN;

	private RateMeListener m_ratingListener = null;
	private bool m_bDebug = true;
	
	private string APP_VERSION = "1.1";
	private string APP_RATED_VERSION = "appRating.version";
	private string APP_FIRST_USE_DATE = "appRating.firstusetime";
	private string APP_USE_COUNT = "appRating.usecount";
	private string RECENT_WIN = "appRating.recentwin";
	private string APP_REMINDER_TIME = "appRating.remindertime";

	private int m_iReportDelay = 604800; //7 days
	private int m_iReminderTime = 86400; //1 days
	
	/// <summary>
	/// Minimum use count, built up by IncrementAppUseCount, before the time-based prompt can show.
	/// </summary>
	private int m_iMinPlayCount = 10;
	
	string m_sTitle 	 = "Rate HeroClix TordeRio!";
	string m_sDescription= "Enjoying HeroClix TordeRio? Please take a moment to rate this app. Thank you!";
	string m_sRateButton = "Rate Now";
	string m_sRemindButton = "Remind Me Later";
	string m_sRefuseButton = "Never";
	
	// Use this for initialization
	void Awake ()
	{
		// Reuses a listener already in the scene, or else creates one on a new GameObject so the
		// button callbacks have a receiver.
		m_ratingListener = FindObjectOfType(typeof(RateMeListener)) as RateMeListener;
		if(m_ratingListener == null)
		{
			GameObject rateMeListener = new GameObject("RateMeListener");
			m_ratingListener = rateMeListener.AddComponent<RateMeListener>();
		}
		
		// These events are static, so OnDestroy removes the handlers to stop callbacks reaching a
		// destroyed manager.
		RateMeListener.OnRateClickedEvent += OnRateClicked;
		RateMeListener.OnRemindMeClickedEvent += OnRemindMeClicked;
		RateMeListener.OnCancelClickedEvent += OnCancelClicked;
		
		// The plugin's own remind-me delay is 30 seconds, while the one-day reminder here is
		// tracked separately through APP_REMINDER_TIME.
		RateMe.setRemindMeDelay(new System.TimeSpan(0,0,0,30));
	}

	void OnDestroy()
	{
		RateMeListener.OnRateClickedEvent -= OnRateClicked;
		RateMeListener.OnRemindMeClickedEvent -= OnRemindMeClicked;
		RateMeListener.OnCancelClickedEvent -= OnCancelClicked;
	}

	public void MainMenuChecks()
	{
		if(m_bDebug)Debug.Log("AppRatingManager::MainMenuChecks Start");
		if(FindObjectOfType(typeof(GameState)) == null)
		{
			//No game state
			return;
		}	

		int iAppUseCount = PlayerPrefs.GetInt(APP_USE_COUNT, 0);
		int iCurrentTime = RateMe.getUnixTime();

		//Day conditional
		int iFirstUse = PlayerPrefs.GetInt(APP_FIRST_USE_DATE, iCurrentTime + 1);
		//if FirstUse not set this will postpone until next call
		if(iCurrentTime >= iFirstUse && iAppUseCount >= m_iMinPlayCount)
		{
			if(m_bDebug)Debug.Log("AppRatingManager::MainMenuChecks time condition");
			AskToRateCurrentVersion(PromptEvent.TIME);
			// After the time prompt the date moves 604800 × 520 = 314,496,000 seconds, about ten
			// years, ahead, so in practice this branch does not come back.
			PlayerPrefs.SetInt(APP_FIRST_USE_DATE, iCurrentTime + m_iReportDelay*520);
			PlayerPrefs.Save();
			return;
		}

		//Reminder check
		int iReminderTime = PlayerPrefs.GetInt(APP_REMINDER_TIME, iCurrentTime + 1);
		if(iReminderTime > 0 && iCurrentTime >= iReminderTime + m_iReminderTime)
		{
			if(m_bDebug)Debug.Log("AppRatingManager::MainMenuChecks reminder condition");
			AskToRateCurrentVersion(PromptEvent.REMINDER);
			PlayerPrefs.SetInt(APP_REMINDER_TIME, 0);
			PlayerPrefs.Save();
			return;
		}

		//Recently won
		int iRecentWin = PlayerPrefs.GetInt(RECENT_WIN, 0);
		if(iRecentWin > 0)
		{
			if(m_bDebug)Debug.Log("AppRatingManager::MainMenuChecks win condition");
			// Cleared before asking, so one win prompts only once.
			SetRecentWin(0);
			AskToRateCurrentVersion(PromptEvent.RECENT_WIN);
			return;
		}

		if(m_bDebug)Debug.Log("AppRatingManager::MainMenuChecks complete");
	}

	public void AskToRateCurrentVersion(PromptEvent iPrompt, bool bIgnoreVersionCheck = false)
	{
		if(m_bDebug)Debug.Log("AppRatingManager::AskToRateCurrentVersion start");
		if(!bIgnoreVersionCheck && HasRatedCurrentVersion( ))
		{
			if(m_bDebug)Debug.Log("AppRatingManager::AskToRateCurrentVersion already rated current version");
			return;
		}
		// The cause is kept for analytics and the sent flag is reset, so this prompt's answer is
		// reported exactly once.
		m_iPrompt = iPrompt;
		m_bSentStatUpdate = false;
		
		RateMe.resetState();
		RateMe.askToRate(APP_ID, m_sTitle, m_sDescription, m_sRateButton, m_sRemindButton, m_sRefuseButton);
		if(m_bDebug)Debug.Log("AppRatingManager::AskToRateCurrentVersion complete");
	}

	public void IncrementAppUseCount()
	{
		int iUseCount = PlayerPrefs.GetInt(APP_USE_COUNT, 0);
		
		PlayerPrefs.SetInt(APP_USE_COUNT, iUseCount+1);
		PlayerPrefs.Save();
	}
	
	public void SetFirstUse()
	{
		//Day check
		int iFirstUse = PlayerPrefs.GetInt(APP_FIRST_USE_DATE, 0);
		// Only the first call counts, which fixes the time prompt at first use plus seven days.
		if(iFirstUse == 0)	//Not set
		{
			PlayerPrefs.SetInt(APP_FIRST_USE_DATE, RateMe.getUnixTime() + m_iReportDelay);
			PlayerPrefs.Save();
		}
	}

	public void SetRecentWin(int iWinCount=1)
	{
		PlayerPrefs.SetInt(RECENT_WIN, iWinCount);
	}
	
	public bool HasRatedCurrentVersion( )
	{
		string sRatedVersion = PlayerPrefs.GetString(APP_RATED_VERSION, "NONE");

		// Case-insensitive match against the version saved by OnRateClicked, where the "NONE"
		// default means no version has been rated.
		if(string.Compare(APP_VERSION, sRatedVersion, System.StringComparison.OrdinalIgnoreCase) == 0)
		{
			return true;
		}
		
		return false;
	}
	
	private void OnRateClicked()
	{
		// Storing this version suppresses further prompts until APP_VERSION changes, unless a
		// caller passes bIgnoreVersionCheck.
		PlayerPrefs.SetString(APP_RATED_VERSION, APP_VERSION);
		
		//1.0r19: Analytics handling
		if(!m_bSentStatUpdate)
		{
			m_bSentStatUpdate = true;
			StatTracker.ReportRatingEvent(m_iPrompt, PlayerChoice.ACCEPT);
		}
	}
	
	private void OnRemindMeClicked()
	{
		int iCurrentTime = RateMe.getUnixTime();

		// Stores the click time, and MainMenuChecks prompts again once m_iReminderTime seconds
		// have passed since then.
		PlayerPrefs.SetInt(APP_REMINDER_TIME, iCurrentTime);

		//1.0r19: Analytics handling
		if(!m_bSentStatUpdate)
		{
			m_bSentStatUpdate = true;
			StatTracker.ReportRatingEvent(m_iPrompt, PlayerChoice.REMIND);
		}
	}
	
	private void OnCancelClicked()
	{
		//1.0r19: Analytics handling
		if(!m_bSentStatUpdate)
		{
			m_bSentStatUpdate = true;
			StatTracker.ReportRatingEvent(m_iPrompt, PlayerChoice.REFUSE);
		}
	}
}
