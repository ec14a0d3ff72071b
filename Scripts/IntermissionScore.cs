/*
 * Pause screen shown between rounds. When it starts, it fills its labels with the ArenaManager's
 * score and KO counts. Exit and Replay each look up GameState, record a win or loss from
 * IsPlayerVictory with StatTracker, and then unpause. Exit then quits, and Replay reloads the
 * current scene through the load screen.
 */
using UnityEngine;
using System.Text; // Encoding namespace

public class IntermissionScore : PauseScreen
{
    public UILabel m_totalScore;
    public UILabel m_minionKOCount;
    public UILabel m_bossKOCount;

	/// <summary>
	/// Set once in Start. Nothing here counts up to it, so the label shows the final value at once.
	/// </summary>
	protected int m_iTargetScore = 0; 	// stop score for smooth countup

    // Use this for initialization
	protected virtual void Start () 
    {
		// Start expects an ArenaManager in the scene. Without one, am is null and the calls below
		// throw.
		ArenaManager am = FindObjectOfType(typeof(ArenaManager)) as ArenaManager;
		m_iTargetScore = am.GetTotalScore();
        m_totalScore.text = m_iTargetScore.ToString();
        m_minionKOCount.text = am.GetMinionKOCount().ToString();
        m_bossKOCount.text = am.GetBossKOCount().ToString();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
    public void OpenChangeForce( GameObject button )
    {
        Menu.OpenChangeForce();
    }
    public void OpenStore(GameObject button)
    {
        Menu.OpenStore(true, null, false);
    }
    public void Resume(GameObject button)
    {
        Menu.ResumeGame();
    }

    public void Exit(GameObject button)
    {
        ((GameState)FindObjectOfType(typeof(GameState))).PauseGame(false, false, 0.3f);
        StatTracker.GameEndCondition stat = StatTracker.GameEndCondition.UNKNOWN;
        GameState gs = FindObjectOfType(typeof(GameState)) as GameState;
        // A missing GameState is reported as a loss, so stat never stays UNKNOWN.
        if (gs && gs.IsPlayerVictory)
        {
            stat = StatTracker.GameEndCondition.WIN_QUIT;
        }
        else
        {
            stat = StatTracker.GameEndCondition.LOSS_QUIT;
        }
        
        StatTracker.ReportPageView(
            1, false, stat.ToString());
        Menu.QuitGame();
    }
    public void Replay(GameObject button)
    {
        GameState gs = (GameState)FindObjectOfType(typeof(GameState));
        StatTracker.GameEndCondition stat = StatTracker.GameEndCondition.UNKNOWN;
        if (gs && gs.IsPlayerVictory)
        {
            stat = StatTracker.GameEndCondition.WIN_REPLAY;
        }
        else
        {
            stat = StatTracker.GameEndCondition.LOSS_REPLAY;
        }
        StatTracker.ReportPageView(
            1, false, stat.ToString());
        // Without a GameState the replay is still reported, but no scene is loaded.
        if (gs)
        {
            gs.PauseGame(false, true, 0.3f);
            gs.ResetLevel();
            // The current scene name is stored as NextLevel before the scene at LoadScreenId is
            // loaded.
            gs.NextLevel = Application.loadedLevelName;

            Application.LoadLevel(gs.LoadScreenId);
        }
    }
}
