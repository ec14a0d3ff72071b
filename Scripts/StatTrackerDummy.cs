/*
 * Sends gameplay, store and engagement statistics to a stats server as fire-and-forget HTTP GET
 * requests. Each static report method builds a query string from the player id, its own arguments
 * and usually the current universe, turns spaces into underscores and hands a Unity WWW to one
 * shared MonoBehaviour. That component is created lazily, survives scene loads, runs each request
 * as a coroutine and only logs the reply in debug builds. SetMatchData caches the match setup in
 * static fields so ReportGameOver can still send it when the scene objects are gone.
 * GameOverReported lets only the first game-over report through until it is set back to false.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using System.Security.Cryptography;


/// <summary>
/// Static front end. Every report goes through StatDummy, so the first call creates the hidden
/// GameObject.
/// </summary>
public static class StatTracker
{
	/// <summary>
	/// ReportGameOver sends these values by name, for example "&amp;result=WIN_REPLAY", so renaming
	/// a member changes what the server receives.
	/// </summary>
	public enum GameEndCondition
	{
		WIN_REPLAY,		//player triumphed and chose 'Play Again'
		WIN_QUIT,		//player triumphed and chose 'Main Menu' or ended the game in some way
		LOSS_REPLAY,	//player was defeated and chose 'Play Again'
		LOSS_QUIT,		//player was defeated and chose 'Main Menu'
		MIDGAME_QUIT,	//player quit while game was still going on (closed game, chose 'Main Menu')
		MAP_CHANGE,		//player quit while game was still going on (changed maps, decided to play a different mode, etc.)
		UNKNOWN,		//just in case
		PLAYER_WIN,		//player won, but then clicked so many 'Continue' buttons that the 'WIN' stat was overwritten
		PLAYER_DEFEAT,	//player lost, but then clicked so many 'Continue' buttons that the 'LOSS' stat was overwritten
		KOTH_END,		//player won KOTH
		APP_SHUTDOWN,	//the app was shut down or suspended
	};

	/// <summary>
	/// Numeric store locations sent as the "store" parameter. The purchase reports default to
	/// MAIN_MENU_STORE.
	/// </summary>
	public const int INGAME_STORE = 1;
	public const int MAIN_MENU_STORE = 2;
	public const int CHANGE_FIG_SCREEN = 3;
	public const int OBJECTIVE_SCREEN = 4;
	public const int MAIN_PAUSE_SCREEN = 5;
	public const int CONFIG_UNIT_SCREEN = 6;
	public const int GAME_OVERVIEW = 7;
	public const int MULTISCROLL_STORE = 8;
	public const int SELECT_MAP = 9;
	
	
	/// <summary>
	/// Created on first use by StatDummy and reused after that.
	/// </summary>
	static StatTrackerDummy m_dummy = null;

	/// <summary>
	/// Set by ReportGameOver to block later game-over reports. It is cleared only through the
	/// GameOverReported setter.
	/// </summary>
	private static bool m_bGameStatsReported = false;

	// variables to hold the game stats at time of GameOver for reporting, and to be resilient to screens being destroyed
	private static string m_sMap = "(unknown)";
	private static string m_sPlayerFig = "(unknown)";
	private static string m_sAllyFig = "(unknown)";
	private static string m_sVillainPack = "(unknown)";
	/// <summary>
	/// Stays Unknown unless SetMatchData found an ArenaManager.
	/// </summary>
	private static ArenaManager.ArenaType m_gameMode = ArenaManager.ArenaType.Unknown;

	public static void ReportHardCurrencyPurchase(string sProductId, int iQuantity, int iStoreLocation = MAIN_MENU_STORE)
	{
		int iPlayerId = PlayerIdentifier.GetMyIdentifier();

		// The product id goes into the URL unescaped. The only cleanup is the space replacement on
		// the next line, so "Gold Pack" is sent as productid=Gold_Pack.
		string sURL = HostName + "ReportHardCurrencyPurchase.php?playerid=" + iPlayerId + "&productid=" + sProductId + "&quantity=" + iQuantity + "&store=" + iStoreLocation + "&universe=" + Utils.CurrentProperty.ToString();
		// Runs over the whole URL, including the host and the universe name.
		sURL = sURL.Replace(" ", "_");
		WWW www = new WWW(sURL);
		StatDummy.StartRequest(www);
	}

	//reports monetization purchase failure on the stat server
	public static void ReportHardCurrencyPurchaseFailure(string sProductId, int iQuantity , string sErrorMsg, int iStoreLocation = MAIN_MENU_STORE)
	{
		int iPlayerId = PlayerIdentifier.GetMyIdentifier();
		// Only the error message is URL-escaped, so characters such as '&' or '=' in it cannot
		// split the query into extra parameters.
		string sURL = HostName + "ReportHardCurrencyPurchaseFailure.php?playerid=" + iPlayerId + "&productid=" + sProductId + "&quantity=" + iQuantity + "&errormsg=" + WWW.EscapeURL(sErrorMsg) + "&store=" + iStoreLocation + "&universe=" + Utils.CurrentProperty.ToString();
		sURL = sURL.Replace(" ", "_");
		WWW www = new WWW(sURL);
		StatDummy.StartRequest(www);
	}

	public static void ReportSoftCurrencyPurchase(string sProductId, int iQuantity, int iStoreLocation = MAIN_MENU_STORE, bool bAutoGenId = false)
	{
		int iPlayerId = PlayerIdentifier.GetMyIdentifier();
		// Apostrophes are removed from the id before it is placed in the query.
		sProductId = sProductId.Replace("'", string.Empty);
		// The flag is sent as useautogen=1 or 0.
		string sURL = HostName + "ReportSoftCurrencyPurchase.php?playerid=" + iPlayerId + "&productid=" + sProductId + "&quantity=" + iQuantity + "&store=" + iStoreLocation + "&universe=" + Utils.CurrentProperty.ToString() + "&useautogen=" + (bAutoGenId ? 1 : 0);
		sURL = sURL.Replace(" ", "_");
		WWW www = new WWW(sURL);
		StatDummy.StartRequest(www);		
	}

	public static void ReportSoftCurrencyPurchaseFailure(string sProductId, int iQuantity, string sErrorMsg, int iStoreLocation = MAIN_MENU_STORE)
	{
		int iPlayerId = PlayerIdentifier.GetMyIdentifier(); 
		sProductId = sProductId.Replace("'", string.Empty);
		string sURL = HostName + "ReportSoftCurrencyPurchaseFailure.php?playerid=" + iPlayerId + "&productid=" + sProductId + "&iQuantity=" + iQuantity + "&errormsg=" + WWW.EscapeURL(sErrorMsg) + "&store=" + iStoreLocation + "&universe=" + Utils.CurrentProperty.ToString();
		sURL = sURL.Replace(" ", "_");
		WWW www = new WWW(sURL);
		StatDummy.StartRequest(www);
	}
	
	//reports monetization page views on the stat server
	public static void ReportHardCurrencyPageViews(int iNumViews, bool bPurchased)
	{
		int iPlayerId = PlayerIdentifier.GetMyIdentifier();

		string sURL = HostName + "ReportHardCurrencyPageViews.php?playerid=" + iPlayerId + "&numviews=" + iNumViews + "&purchased=" + (bPurchased ? 1 : 0) + "&universe=" + Utils.CurrentProperty.ToString();
		sURL = sURL.Replace(" ", "_");
		WWW www = new WWW(sURL);
		StatDummy.StartRequest(www);
	}

	public static void ReportPageView(int iNumViews, bool bPurchased, string sPageName)
	{
		int iPlayerId = PlayerIdentifier.GetMyIdentifier();

		string sURL = HostName + "ReportPageView.php?playerid=" + iPlayerId + "&numviews=" + iNumViews + "&purchased=" + (bPurchased ? 1 : 0) + "&pagename=" + sPageName + "&universe=" + Utils.CurrentProperty.ToString();
		sURL = sURL.Replace(" ", "_");
		WWW www = new WWW(sURL);
		StatDummy.StartRequest(www);
	}

	public static void ReportDockFigActivation(string sFigName, string sBuildName, string sUniverse, bool bIsPlayer)
	{
		int iPlayerId = PlayerIdentifier.GetMyIdentifier();

		string sURL = HostName + "ReportDockFigActivation.php?playerid=" + iPlayerId + "&figname=" + sFigName + "&buildname=" + sBuildName + "&universe=" + sUniverse + "&isplayer=" + (bIsPlayer ? 1 : 0) + "&universe=" + Utils.CurrentProperty.ToString();
		sURL = sURL.Replace(" ", "_");
		WWW www = new WWW(sURL);
		StatDummy.StartRequest(www);
	}

	//Record data about the game setup (fig and map)
	public static void SetMatchData()
	{
		// FindObjectOfType searches the loaded scene and returns null if none exists. Any object
		// that isn't found leaves its cached fields as they were.
		GameState game = UnityEngine.Object.FindObjectOfType(typeof(GameState)) as GameState;
		ArenaManager arena = UnityEngine.Object.FindObjectOfType(typeof(ArenaManager)) as ArenaManager;
		if (game)
		{
			if (game.PlayerChar) m_sPlayerFig = game.PlayerChar.name;
			// "NONE" records that the match had no ally, as opposed to "(unknown)".
			if (game.AllyChar) m_sAllyFig = game.AllyChar.name; else m_sAllyFig = "NONE";
			// Assumes CurrentScenario is set whenever a GameState exists.
			m_sMap = game.CurrentScenario.m_sScenarioName;
		}

		if (arena)
		{
			m_sVillainPack = arena.LevelPackName;
			m_gameMode = arena.GetArenaType();
		}
	}

	/* 
	the player has finished a match (won or lost), and has arrived at the final
	screen where he/she can choose to replay, or change match.

	Record that we've arrived here. This tells us what fig won or lost, so we can
	balance the figures
	*/

	public static bool GameOverReported
	{
		get { return m_bGameStatsReported; }
		set { m_bGameStatsReported = value; }
	}

	public static void ReportGameOver(GameEndCondition iResult)
	{
		// Returning here avoids two scene searches once a result has been sent. The overload
		// checks the flag again for direct callers.
		if (GameOverReported) return; //for now only report the final game result
		GameState game = UnityEngine.Object.FindObjectOfType(typeof(GameState)) as GameState;
		ArenaManager arena = UnityEngine.Object.FindObjectOfType(typeof(ArenaManager)) as ArenaManager;

		ReportGameOver(game,arena, iResult);
	}

	public static void ReportGameOver(GameState game, ArenaManager arena, GameEndCondition iResult)
	{
		if (GameOverReported) return; //for now only report the final game result
		// The flag is set before anything else, so even if a later step throws, no second report
		// for this game is sent.
		GameOverReported = true;
		int iPlayerId = PlayerIdentifier.GetMyIdentifier();
		// setup the information needed to report here

		//initialize data with the last-known game setup (fig and map)
		string sMap = m_sMap;
		string sPlayerFig = m_sPlayerFig;
		string sAllyFig = m_sAllyFig;
		string sVillainPack = m_sVillainPack;
		// -1 stays in the URL for level, wave, score and glory when no ArenaManager is passed,
		// marking them as unknown.
		int iHighestLevelReached = -1;
		int iHighestWaveReached = -1;
		int iScore = -1;
		int iGlory = -1;
		// The live values below override the cached ones, so the cache matters only when game or
		// arena is null.
		ArenaManager.ArenaType arenaType = m_gameMode;

		if (game) //update the game data with current values
		{
			if (game.PlayerChar) sPlayerFig = game.PlayerChar.name;
			if (game.AllyChar) sAllyFig = game.AllyChar.name; else sAllyFig = "NONE";
			sMap = game.CurrentScenario.m_sScenarioName;
		}

		if (arena) //update the arena data with current values
		{
			sVillainPack = arena.LevelPackName;
			iScore = arena.GetTotalScore();
			iGlory = arena.GetEarnedGlory();
			arenaType = arena.GetArenaType();
			iHighestLevelReached = arena.CurrentLevel;
			iHighestWaveReached = arena.CurrentWave;
		}

		string sVersion = BundleInfo.Version();
		// Enum values are added by name, so the URL carries, for example, "&result=LOSS_QUIT".
		string sURL = HostName + "ReportGamePlayed.php?playerid=" + iPlayerId +
		"&mapname=" + sMap + "&playerfig=" + sPlayerFig +
		"&allyfig=" + sAllyFig + "&result=" + iResult +
		"&villainpack=" + sVillainPack + "&highestlevel=" + iHighestLevelReached +
		"&wavenum=" + iHighestWaveReached + "&score=" + iScore + "&glory=" + iGlory +
		"&mode=" + arenaType + "&universe=" + Utils.CurrentProperty.ToString() + "&version=" + sVersion;
		
		sURL = sURL.Replace(" ", "_");
		WWW www = new WWW(sURL);
		StatDummy.StartRequest(www);
	}

	public static void ReportRatingEvent(AppRatingManager.PromptEvent iPrompt, AppRatingManager.PlayerChoice iChoice)
	{
		int iPlayerId = PlayerIdentifier.GetMyIdentifier();
		// Unlike most reports here, no space replacement is done on this URL.
		string sURL = HostName + "ReportRatingEvent.php?playerid=" + iPlayerId + "&prompt=" + iPrompt + "&choice=" + iChoice + "&universe=" + Utils.CurrentProperty.ToString();
		WWW www = new WWW(sURL);
		StatDummy.StartRequest(www);
	}

	public static void ReportDownloadResult(string sResult)
	{
		int iPlayerId = PlayerIdentifier.GetMyIdentifier();
		string sURL = HostName + "ReportDownloadResult.php?playerid=" + iPlayerId + "&result=" + sResult + "&universe=" + Utils.CurrentProperty.ToString();
		WWW www = new WWW(sURL);
		StatDummy.StartRequest(www);
	}

	public static void ReportAchievementProgress(string sAchievementType)
	{
		int iPlayerId = PlayerIdentifier.GetMyIdentifier();
		string sURL = HostName + "ReportAchievementProgress.php?playerid=" + iPlayerId + "&achievement=" + sAchievementType + "&property=" + Utils.CurrentProperty.ToString();
		WWW www = new WWW(sURL);
		StatDummy.StartRequest(www);
	}

	public static void ReportSocialShare(string sPlatform, string sContent)
	{
		int iPlayerId = PlayerIdentifier.GetMyIdentifier();
		// No universe parameter is sent with this report.
		string sURL = HostName + "ReportSocialShare.php?playerid=" + iPlayerId + "&platform=" + sPlatform + "&content=" + sContent;
		sURL = sURL.Replace(" ", "_");
		WWW www = new WWW(sURL);
		StatDummy.StartRequest(www);
	}

    public static void ReportBonusClaimed(int iStep, BonusEntry prize)
    {
        int iPlayerId = PlayerIdentifier.GetMyIdentifier();
        // prize.Type is sent by its enum name. Spaces in DisplayName become underscores.
        string sURL = HostName + "ReportBonusClaimed.php?playerid=" + iPlayerId + "&step=" + iStep + "&desc=" + prize.DisplayName + "&type=" + prize.Type + "&univers=" + Utils.CurrentProperty.ToString();
        sURL = sURL.Replace(" ", "_");
        WWW www = new WWW(sURL);
        StatDummy.StartRequest(www);
    }

    public static void RecordPushIdentifier(string sId)
    {
        // Platform name from the Unity enum, for example "Android".
        string sPlatform = UnityEngine.Application.platform.ToString();
        int iPlayerId = PlayerIdentifier.GetMyIdentifier();
        string sURL = HostName + "RecordUserGcmIdentifier.php?playerid=" + iPlayerId + "&gcmid=" + sId + "&platform=" + sPlatform + "&appid=" + BundleInfo.Identifier();
        sURL = sURL.Replace(" ", "_");
        WWW www = new WWW(sURL);
        StatDummy.StartRequest(www);
    }

	public static void RecordObjectiveCompletion(ObjectiveDesc objectiveDesc, bool bWasPaidObjective)
	{
		int iPlayerId = PlayerIdentifier.GetMyIdentifier();
		int iNumRubies = 0;

		// amtpaid is 0 unless the objective was paid for, in which case it carries the objective's
		// SkipCost.
		if (bWasPaidObjective)
			iNumRubies = objectiveDesc.SkipCost;

		string sObjectiveID = objectiveDesc.Name.Replace("'", string.Empty);

		// Falls back to the reward type's name when the reward has an empty display name.
		string sObjectiveAward = objectiveDesc.Reward.DisplayName != string.Empty ? objectiveDesc.Reward.DisplayName : objectiveDesc.Reward.Type.ToString();
		sObjectiveAward = sObjectiveAward.Replace("'", string.Empty);

		string sURL = HostName + "RecordObjectiveCompletion.php?playerid=" + iPlayerId + "&objectiveid=" + sObjectiveID + "&awardName=" + sObjectiveAward + "&awardAmt=" + objectiveDesc.Reward.Amount + "&amtpaid=" + iNumRubies + "&universe=" + Utils.CurrentProperty.ToString();
		sURL = sURL.Replace(" ", "_");
		WWW www = new WWW(sURL);
		StatDummy.StartRequest(www);
	}

    public static void LogCurrencyEvent(int iStartVal, int iEndVal, string sAction, string sStartProperty, string sEndProperty)
    {
        int playerId = PlayerIdentifier.GetMyIdentifier();
        string sUUID = BundleInfo.Identifier();

        // sStartProperty is sent as "olduniverse" and sEndProperty as "universe", so a currency
        // change across universes reports both.
        string sURL = HostName + "LogCurrencyEvent.php?playerid=" + playerId + "&startval=" + iStartVal + "&endval=" + iEndVal + "&action=" + sAction + "&olduniverse=" + sStartProperty + "&appid=" + sUUID + "&universe=" + sEndProperty;
        sURL = sURL.Replace(" ", "_");
        WWW www = new WWW(sURL);
        StatDummy.StartRequest(www);
    }

	public static StatTrackerDummy StatDummy
	{
		get 
		{
			// Unity's overloaded == also treats a destroyed component as null, so a new GameObject
			// is made if the old one was destroyed.
			if (m_dummy == null)
			{
				GameObject dummyObj = new GameObject("StatDummy");
				m_dummy = dummyObj.AddComponent(typeof(StatTrackerDummy)) as StatTrackerDummy;
				
			}
			
			return m_dummy;
		}
	}

	public static string HostName
	{
		// Reading the host name creates the component if it doesn't exist yet.
		get { return StatDummy.HostName; }
	}
}

public class StatTrackerDummy : MonoBehaviour
{
	/// <summary>
	/// Public and serialized, but the component made by StatDummy is added at runtime and so starts
	/// with this default.
	/// </summary>
	public string HOST = "http://stats.example/";

	public string HostName
	{
		get { return HOST; }
	}
	
	void Start()
	{
		// Keeps the GameObject alive across scene loads, so coroutines for pending requests aren't
		// stopped by a scene change.
		DontDestroyOnLoad(this);
	}
	
	public void StartRequestFromString(string sUrl)
	{
		// Applies the same space-to-underscore rule as the static helpers.
		sUrl = sUrl.Replace(" ", "_");
		WWW www = new WWW(sUrl);
		StartRequest(www);
	}

	public void StartRequest(WWW www)
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("StatTrackerDummy www " + www.url);
		}
		// The coroutine belongs to this component and stops if its GameObject is destroyed.
		StartCoroutine(SendRequest(www));
	}

	public IEnumerator SendRequest(WWW www)
	{
		// Suspends until the download finishes or fails.
		yield return www;
        // Outside debug builds the result is ignored, and failed requests are not retried.
        if (Debug.isDebugBuild)
        {
            if (www.error == null)
            {
                if (Debug.isDebugBuild && www.text != string.Empty)
                {
                    Debug.Log("StatTrackerDummy::SendRequest response: " + www.text);
                }
            }
            else
            {
                Debug.Log("StatTrackerDummy::SendRequest error: " + www.error);
            }
        }
	}
}
