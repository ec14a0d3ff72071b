using UnityEngine;

/// <summary>
/// This class handles all the calls for game services that we might use.
/// 
/// The GameObject where this component is placed on shouldn't be destroyed!
/// </summary>
public class Leaderboard
{
	// GameObject where our leaderboard component resides
	private static RemoteGameServicesBase m_leaderboard;
	
	// strings that will be help against site API
	public static string HighScoreBoard  = "HighScoreBoard";
	
	public Leaderboard()
	{
	}
	/// <summary>
	/// Created on first access: a new GameObject named "Leaderboard" gets a GooglePlay component,
	/// and every static call reaches the service through this one shared instance.
	/// </summary>
	private static RemoteGameServicesBase Instance
	{
		get
		{
			if (m_leaderboard == null)
			{
              GameObject go = new GameObject("Leaderboard");
              // The as-cast yields null if AddComponent returns something that isn't GooglePlay;
              // the null checks in the callers then skip the work.
              m_leaderboard = go.AddComponent(typeof(GooglePlay)) as GooglePlay;     //instantiate Google and give so the API can access it 
			}
			
			return m_leaderboard;
		}
	}
	
	public static void AuthenticatePlayer()
	{
				if(Instance != null)
						Instance.AuthenticatePlayer();								//go and authenticate the player
	}
	
	public static bool PlayerLoggedIn()
	{
				if(Instance != null)
					return Instance.IsPlayerLoggedIn();
				// Reports false when no service instance is available, not just when the player
				// has not signed in.
				return false;
	}
	
	// gets the high score from the Leadboard
	public void LoadLeaderboardData()
	{
		if (Instance != null)
			Instance.LoadLeaderboardData();
	}
	
	// Shows the leader
	public void ShowLeaderboard()
	{
		if (Instance != null)
			Instance.ShowLeaderboard();
	}
	
	
	// the score must be an integer value, e.g total placed rock or total points or julian previously time etc
	// for the time please use the vaue TIME
	public static void PostLeaderboardScore( string sBoardName,int iScore)			
	{
		if (Instance != null)
			Instance.PostLeaderboardScore(sBoardName,iScore);
	}
	
    public void PostLeaderboardScore(string sBoardName, float fScore)
    {
        if (Instance != null)
            Instance.PostLeaderboardScore(sBoardName, fScore);
    }


	/// <summary>
	/// The time arrives as a string and is passed on unchanged; its format is left to the service
	/// subclass.
	/// </summary>
	public void PostLeaderboardTime( string sBoardName, string sTime)
	{
		if (Instance != null)
			Instance.PostLeaderboardTime(sBoardName,sTime);
    }

	// Get all achievements
	public void LoadAchievementData()
	{
		if (Instance != null)
			Instance.LoadAchievementData();
	}
	
	// In case there is already an accomplished achievement 
	public void PostAchievementProgress()
	{
		if (Instance != null)
			Instance.PostAchievementProgress();
	}
	
}
