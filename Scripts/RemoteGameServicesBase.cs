using UnityEngine;

/// <summary>
/// Base for the service back ends. Every call here is a no-op that a subclass overrides; only the
/// login flag has working state.
/// </summary>
public class RemoteGameServicesBase : MonoBehaviour
{

    //This variable is set after login and used to check if the player is logged in

    public bool m_bPlayerAuthenticated = false;


    //First in - shows the login screen and attempts to log the player in to google game services
    public virtual void AuthenticatePlayer()
    {
    }

    //Use this to check wether the player logged in or not
    //set and updated by the authenticate routine and returns true/false 
    public virtual bool IsPlayerLoggedIn()
    {
        // Stays false until a subclass's authenticate routine sets m_bPlayerAuthenticated.
        return m_bPlayerAuthenticated;
    }

    //Get the leaderboard info from Google - the player avatar, the scores and any other relevant info
    public virtual void LoadLeaderboardData()
    {

    }

    //Launches the leaderboard screen
    public virtual void ShowLeaderboard()
    {
     }

    //Posts a int score to the leaderboard, MUST upload score as it is a integer value
    public virtual void PostLeaderboardScore(string sBoardName, int iScore)
    {
    }

    //Posts a float score to the leaderboard, remember float is actually a string so scores will not be sorted correctly
    public virtual void PostLeaderboardScore(string sBoardName, float fScore)
    {

    }

    /// <summary>
    /// Posts a time given as a string; the base does nothing with it.
    /// </summary>
    public virtual void PostLeaderboardTime(string sBoardName, string sTime)
    {

    }

    //get all achievements from the server
    public virtual void LoadAchievementData()
    {

    }

    //Update the progress of an achievement
    public virtual void PostAchievementProgress()
    {

    }

}
