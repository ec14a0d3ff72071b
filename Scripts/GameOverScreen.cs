/*
 * Shows the end of an arena match: a victory or defeat label, the glory earned, achievement rows
 * with this session's progress, and a high-score table after saving the new run. Start drops the
 * result panel in from above, finds the ArenaManager that the three Setup methods read, and
 * schedules a slide 1.2 seconds later. SetGameOverType stores the open positions of the main and
 * achievement panels before moving them off-screen, and Update springs them back to those stored
 * positions once the slide time passes, so SetGameOverType must run before then. Subclasses
 * override PositionHighScore, Start, Update and the Setup methods to change the layout.
 */
using UnityEngine;

public class GameOverScreen : IntermissionScore 
{
	public enum Condition
	{
		VICTORY,
		DEFEAT,
	}
	
	public UILabel 		m_conditionLabel;
	public GameObject	m_mainPanel;
	public GameObject	m_achievementPanel;
	public GameObject	m_navigation;
	public GameObject 	m_resultPanel;
	public GameObject 	m_highScorePanel;
	public UISprite 	m_perfectScoreSprite;
	public UILabel		m_gloryEarnedLabel;
	public GameObject[]	m_highScoreList;

	protected ArenaManager m_arena;
	private Vector3	m_scoreOpen;
	private Vector3	m_achievementOpen;
	/// <summary>
	/// -1 means no slide is pending; Update checks for it exactly and resets to it after sliding
	/// once.
	/// </summary>
	private float m_fSlideTime = -1;

	/// <summary>
	/// Best score in the saved list, set by SetupHighScores; it stays 0 when no GameState is found.
	/// </summary>
	protected int m_iHighScore;	
	
	public void SetGameOverType( Condition type )
	{
		if ( type == Condition.VICTORY )
			m_conditionLabel.text = "VICTORY!";
		else
			m_conditionLabel.text = "DEFEAT!";

        // Show the current score (before our latest score is added).
        m_scoreOpen = m_mainPanel.transform.localPosition;
		// Moves the panel half the scaled width to the left; m_scoreOpen keeps the place Update
		// returns it to.
		m_mainPanel.transform.localPosition = new Vector3( Utils.ScreenRatio()*768f*-.5f,
            m_mainPanel.transform.localPosition.y,
            m_mainPanel.transform.localPosition.z );
		
		// Virtual so a subclass can keep its own high-score layout; the base moves that panel off
		// to the left.
		PositionHighScore();

        // Show the achievements at the end of the arena (achievements from the match are already added, and total will count the latest progress).
		m_achievementOpen = m_achievementPanel.transform.localPosition;
		m_achievementPanel.transform.localPosition = new Vector3( Utils.ScreenRatio()*768f*.5f, 0, 0);

        // Bring the navigation up on top of everything.
		Vector3 vNaviPosition = m_navigation.transform.localPosition;
		// The navigation starts 200 units below its place and tweens back over 0.2 s after a 4 s
		// delay, counted in real time because ignoreTimeScale is set.
		m_navigation.transform.localPosition -= new Vector3(0, 200, 0);
		TweenPosition tNaviTween = TweenPosition.Begin(m_navigation, 0.2f, vNaviPosition);
		tNaviTween.delay = 4.0f;	// These never see this delay value, so it's hardcoded.
		tNaviTween.ignoreTimeScale = true;	
	}

	protected virtual void PositionHighScore()
	{
        // Shift to do off-screen to the left.
		if ( m_highScorePanel != null)
        {
		    m_highScorePanel.transform.localPosition = new Vector3( Utils.ScreenRatio()*768f*-.5f,
                m_highScorePanel.transform.localPosition.y,
                m_highScorePanel.transform.localPosition.z );
        }
	}
	
	protected override void Start()
	{
		base.Start();
		
        // The result panel comes in from the top.
		Vector3 vResultPosition = m_resultPanel.transform.localPosition;
		m_resultPanel.transform.localPosition += new Vector3( 0, 150, 0);
		SpringPosition.Begin( m_resultPanel, vResultPosition, 15);
		
		// Must be found before the Setup calls below, since each of them reads m_arena.
		m_arena = (ArenaManager)FindObjectOfType(typeof(ArenaManager));
		
		//Slide up the mainPanel (this contains High Score Info) and achievementsPanel after BossKO count is shifted
		m_fSlideTime = Time.time + 1.2f;
		
		SetupDisplay();
		SetupAchievements();
		SetupHighScores();
	}
	
	protected virtual void Update()
	{
        // After a delay of a few seconds, slide things to their final positions.
	    if (m_fSlideTime != -1 && m_fSlideTime <= Time.time)
		{
			SpringPosition.Begin(m_mainPanel.gameObject, m_scoreOpen, 20);
			SpringPosition.Begin(m_achievementPanel.gameObject, m_achievementOpen, 20);

			if ( m_highScorePanel != null )
			{
				// The high-score panel takes the main panel's open x but keeps its own current y.
				Vector3 vPos = m_scoreOpen;				
				vPos.y = m_highScorePanel.transform.localPosition.y;
				// Don't know why the z position is being incorrectly defaulted to zero, so just hard code it
				vPos.z = -1;
				SpringPosition.Begin(m_highScorePanel.gameObject, vPos, 20);
			}
			
			m_fSlideTime = -1;
		}
	}
	
	protected void SetupDisplay()
	{
		// Earned Glory
		int iGloryEarned = m_arena.GetEarnedGlory();
		m_gloryEarnedLabel.text = iGloryEarned.ToString();

        // Each call adds the glory to soft currency and reports it to achievements, so
        // SetupDisplay runs once, from Start.
        CurrencyManager.ChangeSoftMoney(iGloryEarned);

        AchievementMgr.Instance.OnGlory(iGloryEarned);
	}

	protected virtual void SetupAchievements()
	{	
		ArenaManager.ArenaType type = m_arena.m_arenaType;
		AchievementBase[] achievements = null;
		
		AchievementDetails[] details = GetComponentsInChildren<AchievementDetails>();
		int iDetailIdx = 0;
		
		// Only Survival and King of the Hill have lists; any other arena type leaves achievements
		// null, so every detail row is hidden.
		switch (type) 
		{
			case ArenaManager.ArenaType.Survival:
				achievements =  AchievementMgr.Instance.GetSurvivalAchievements().ToArray();
				break;
			case ArenaManager.ArenaType.KingOfTheHill:
				achievements = AchievementMgr.Instance.GetKotHAchievements().ToArray() ;
				break;
		}
		
		if (achievements != null)
		{
			foreach (AchievementBase achievement in achievements)
			{
				// Achievements with no progress this session are skipped, and once every row is
				// used the rest are ignored.
				if (achievement.GetSessionCount() == 0 || iDetailIdx >= details.Length)
					continue;
								
				details[iDetailIdx].SetAchievement(achievement, false, achievement.GetSessionCount().ToString());
				iDetailIdx ++;
			}
		}

		// Hides the rows left unused.
		for (; iDetailIdx < details.Length; iDetailIdx++)
		{
			NGUITools.SetActive(details[iDetailIdx].gameObject, false);
		}
	}
	
	protected virtual void SetupHighScores()
	{	
		// Get GameState
		GameState gameState = FindObjectOfType(typeof(GameState)) as GameState;
		// With no GameState nothing is saved and the high-score rows are left as they are.
		if (!gameState)	return;
		
		ArenaManager.ArenaType arenaType = m_arena.m_arenaType;
		FigureInfo figure2 = FigureManager.Instance.AllyFigure;
        
        // Save the new score to storage, and get back the updated score list.
		int iRanking = ScoreManager.NewScore(Application.loadedLevelName,
            arenaType,
            gameState.CurrentScenario.LevelPackName,
            int.Parse(m_totalScore.text),
            int.Parse(m_bossKOCount.text),
            FigureManager.Instance.MainFigure.Id,
            figure2 != null ? figure2.Id : -1,
            string.Empty);

        // Get the updated score list.
        HighScoreEntry[] arList = ScoreManager.GetHighScoreList(Application.loadedLevelName, arenaType,
            gameState.CurrentScenario.LevelPackName);
		
		// Reads the first entry, so the returned list must not be empty.
		m_iHighScore = arList[0].Score;

        // If this is a perfect score, show the perfect icon.
        if (IsPerfect(m_iTargetScore))
        {
            m_perfectScoreSprite.alpha = 1f;
        }
        else
        {
            m_perfectScoreSprite.alpha = 0f;
        }
			
		// Four rows are picked: always the top entry plus a window around the new rank. Rank 5 in
		// a list of 10 shows 0, 4, 5, 6; rank 9 shows 0, 7, 8, 9; ranks 0 to 2 show the top four.
		int[] indices;
		if (iRanking == -1)		//for GetStarted scores, there is no element in the scoreboard, ugly
		{
			indices = new int[]{0, arList.Length - 2, arList.Length - 1, 1};
			// For an unlisted run the new score is written into arList[1], which is then shown in
			// the last row.
			arList[1] = new HighScoreEntry(m_iTargetScore, string.Empty, FigureManager.Instance.MainFigure.Id, figure2 != null ? figure2.Id : -1);
		}
		else if (iRanking == 0 || iRanking == 1 || iRanking == 2)
		{
			indices = new int[]{0, 1, 2, 3};
		}
		else if (iRanking >= arList.Length - 2)
		{
			indices = new int[]{0, arList.Length - 3, arList.Length - 2, arList.Length - 1};
		}
		else
		{
			indices = new int[]{0, iRanking - 1, iRanking, iRanking + 1};
		}
		
		// indices has four entries, so at most four rows can be filled.
		for (int i = 0; i < m_highScoreList.Length; i++)
		{
			bool bHighlight;
			int iPlace;
			// An unlisted run highlights the last row with place 10 and no other row.
			if (iRanking == -1)
			{
				//This is hard coded. :( We should be looking at the current preset instead.
				if (i == m_highScoreList.Length -1)
				{
					bHighlight = true;
					iPlace = 10;
				}
				else
				{
					bHighlight = false;
					iPlace = indices[i];
				}
			}
			else
			{
				bHighlight = indices[i] == iRanking;
			    iPlace = indices[i];
			}
				
			UpdateHighScoreItem(arList[indices[i]], m_highScoreList[i], bHighlight, iPlace);
		}
	}
	
	/// <summary>
	/// Labels named "Name Label" get the one-based place joined straight to the name, so place 2
	/// and name ABC give "3ABC"; every other label gets the score. Sprites are matched by exact
	/// child name and any not found are skipped.
	/// </summary>
	private void UpdateHighScoreItem(HighScoreEntry entry, GameObject item, bool bHighlight, int iPlace)
	{
		UILabel[] labels = item.GetComponentsInChildren<UILabel>();
		foreach (UILabel label in labels)
		{
			if (label.name == "Name Label")
				label.text = (iPlace + 1) + string.Empty + entry.Name;
			else
				label.text = (entry.Score).ToString();
		}
		
		UISprite figureSprite = null;
		UISprite figure2Sprite = null;
		UISprite highlightSprite = null;
		UISprite perfectSprite = null;
		UISprite[] sprites = item.GetComponentsInChildren<UISprite>();
		foreach (UISprite sprite in sprites)
		{
			if (sprite.name == "Main Icon")
				figureSprite = sprite;
			else if (sprite.name == "Ally Icon")
				figure2Sprite = sprite;
			else if (sprite.name == "Perfect")
				perfectSprite = sprite;
			else if (sprite.name == "Highlight")
				highlightSprite = sprite;
		}

		// Figure
		if (figureSprite)
		{
			// A figure id of -1 means no figure and hides the icon.
			if (entry.MainFigure == -1)
				figureSprite.alpha = 0f;
			else
			{
				figureSprite.alpha = 1f;
				FigureInfo info = FigureManager.GetFigureInfo(entry.MainFigure);
				if (info != null)
					figureSprite.spriteName = info.IconName;
			}
		}
		
		// Figure2
		if (figure2Sprite)
		{
			if (entry.AllyFigure == -1)
				figure2Sprite.alpha = 0f;
			else
			{
				figure2Sprite.alpha = 1f;
				FigureInfo info = FigureManager.GetFigureInfo(entry.AllyFigure);
				if (info != null)
					figure2Sprite.spriteName = info.IconName;
			}
		}
		
		if (perfectSprite)
		{
			if (IsPerfect(entry.Score))
				perfectSprite.alpha = 1f;
			else
				perfectSprite.alpha = 0f;
		}

		// Highlight
		if (highlightSprite)
		{
			if (bHighlight)
				NGUITools.SetActive(highlightSprite.gameObject, true);
			else
				NGUITools.SetActive(highlightSprite.gameObject, false);
		}
	}

    /// <summary>
    /// King of the Hill is never perfect; other modes count a score at or above the difficulty's
    /// threshold, and an unrecognised difficulty always counts as perfect.
    /// </summary>
    private bool IsPerfect(int iScore)
    {
        VillainSetDescriptor.Difficulty eDif = m_arena.GetLevelPackDifficulty();
		if (m_arena.GetArenaType() == ArenaManager.ArenaType.KingOfTheHill )
		{
			return false;
		}
        else if (eDif == VillainSetDescriptor.Difficulty.EASY && iScore < 1445)
        {
            return false;
        }
        else if (eDif == VillainSetDescriptor.Difficulty.MEDIUM && iScore < 3165)
        {
            return false;
        }
        else if (eDif == VillainSetDescriptor.Difficulty.HARD && iScore < 6193)
        {
            return false;
        }

        return true;
    }
}
