/*
 * Game services class whose Start and leaderboard overrides all have empty bodies. Loading or
 * showing leaderboards, and posting scores or times, through it has no effect.
 */
using UnityEngine;

public class GooglePlay : RemoteGameServicesBase
{
    private void Start()
    {
    }

    public override void LoadLeaderboardData()
    {
    }

    public override void ShowLeaderboard()
    {
        
    }

    public override void PostLeaderboardScore(string sBoardName, int iScore)
    {
    }

    public override void PostLeaderboardScore(string sBoardName, float fScore)
    {
    }

    public override void PostLeaderboardTime(string sBoardName, string sTime)
    {
    }
}
