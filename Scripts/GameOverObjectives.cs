/*
 * Runs a timed game-over sequence that slides the score, objective and completed-objective panels
 * in from the right, then fades in overlays on objective slots completed this session. Start parks
 * the panels off-screen to the right, fills the objective cards, progress bar and villain pack
 * info, and sets m_fShowTime two seconds ahead. Update steps through the sequence using
 * m_fShowTime, m_bInit and m_bClose: first the score springs to center and the start objectives
 * are shown, three seconds later the completed overlays fade in, and EndTween rearms the timer so
 * a later Update fades them out. A m_fShowTime of zero means the sequence is idle.
 */
using UnityEngine;
using System;

public class GameOverObjectives : GameOverScreen {

	public GameObject m_completedPanel;			//This is always closed

	public ObjectiveCard[] m_currentObjs;		//Always store current objectives
	public ObjectiveCard[] m_completedObjs;		//Recent Objective Completed

	public UISlider m_progress;
	public UISprite[] m_villainIcons;
	public UISprite[] m_villainChecks;
	public UILabel m_villainPackName;

	public UIPanel m_objectiveDisplay;
	public UIPanel m_completedLeft;
	public UIPanel m_completedCenter;
	public UIPanel m_completedRight;

	protected float m_fShowTime;
	protected bool m_bInit;
	protected bool m_bClose;

	/// <summary>
	/// Left and right sit one full 768-unit width, scaled by Utils.ScreenRatio, either side of
	/// center, all at y -20.
	/// </summary>
	protected Vector3 m_vCenterPos = new Vector3(  0f, -20f,  0f);
	protected Vector3 m_vLeftPos   = new Vector3(Utils.ScreenRatio() * 768f * -1f, -20f,0f);
	protected Vector3 m_vRightPos  = new Vector3(Utils.ScreenRatio() * 768f,  -20f, 0f);
	
	// Use this for initialization
	protected override void Start ()
	{
		base.Start();

		m_mainPanel.transform.localPosition = m_vRightPos;
		// The objective display keeps a fixed offset of 240 down and 10 back in z from the main
		// panel; ShowScore springs it with the same offset so the two stay together.
		m_objectiveDisplay.transform.localPosition = m_vRightPos - new Vector3(0f, 240f, 10f);

		m_achievementPanel.transform.localPosition = m_vRightPos;
		m_completedPanel.transform.localPosition = m_vRightPos;

		// Real time since startup is used, so the sequence timing does not depend on
		// Time.timeScale.
		m_fShowTime = Time.realtimeSinceStartup + 2f;

		NGUITools.SetActive(m_mainPanel, true);
		NGUITools.SetActive(m_achievementPanel, true);
		NGUITools.SetActive(m_completedPanel, true);

		Objective[] currentObjs = ObjectiveManager.GetCurrentObjectives();
		int iNumComplete = 0;
		// Completed objectives are counted and skipped so the open ones pack into the front cards:
		// with objectives [done, open, open], i=1 fills card 0 and i=2 fills card 1.
		for (int i=0; i< currentObjs.Length; i++)
		{
			//Show only incomplete objectives
			if (currentObjs[i] != null && currentObjs[i].IsCompleted)
			{
				iNumComplete ++;
				continue;
			}

			if (i >= currentObjs.Length)
			{
				NGUITools.SetActive(m_currentObjs[i - iNumComplete].gameObject, false);
				continue;
			}

			m_currentObjs[i - iNumComplete].SetObjective(currentObjs[i]);
		}

		ObjectiveDesc[] completedObjs = ObjectiveManager.GetCompletedList();
		// Loops over the cards rather than the list, so cards beyond the length of the completed
		// list are hidden.
		for (int i=0; i<m_completedObjs.Length; i++)
		{
			if (i >= completedObjs.Length)
			{
				NGUITools.SetActive(m_completedObjs[i].gameObject, false);
				continue;
			}	

			m_completedObjs[i].SetObjective(completedObjs[i], true);
		}

		//Handle Progress
		int iFullScore = GetMaxScore();
		// A max score of zero would divide by zero, so the bar is shown full; otherwise 690 of
		// 1380 gives 0.5.
		if (iFullScore == 0)
			m_progress.sliderValue = 1f;
		else
			m_progress.sliderValue = (float)m_iTargetScore / (float)iFullScore;


		//Handle Villain Info
		VillainSetDescriptor set = m_arena.GetSetDescriptor();

		//Villain Icons
		for (int i=0; i<set.VillanIcons.Length; i++)
		{
			// Icons past the number of sprite slots are dropped.
			if (i >= m_villainIcons.Length)
				break;

			m_villainIcons[i].spriteName = set.VillanIcons[i];
		}

		//Villain Name
		m_villainPackName.text = set.Name;
	
		//Show Checks
		for (int i=0; i<m_villainChecks.Length; i++)
		{
			//Until the 4 checkmarks are shifted to left side
			if (i <= m_arena.GetBossKOCount() - 1) 
				NGUITools.SetActive(m_villainChecks[i].gameObject, true);
			else
				NGUITools.SetActive(m_villainChecks[i].gameObject, false);
		}
	}

	// Update is called once per frame
	protected override void Update () 
	{
		// Zero means idle; a positive value is the real time at which the next step runs.
		if (m_fShowTime > 0f && Time.realtimeSinceStartup >= m_fShowTime)
		{
			// The order of branches matters: the first due tick initialises, then m_bClose (set by
			// EndTween) is tested before the switch step.
			if (!m_bInit)
			{
				ShowScore();
				ShowStartObjectives();

				m_fShowTime = Time.realtimeSinceStartup + 3f;
			}
			else if (m_bClose)
			{
				CloseTween();
				m_bClose = false;

				m_fShowTime = 0f;
			}
			else
			{
				SwitchCompletedObjectives();

				m_fShowTime = 0f;
			}
		}
	}

	/// <summary>
	/// Left empty so SetGameOverType does not move m_highScorePanel for this screen.
	/// </summary>
	protected override void PositionHighScore()
	{
	}

	protected void ShowScore()
	{
		SpringPosition.Begin(m_mainPanel, m_vCenterPos, 15f);
		SpringPosition.Begin(m_objectiveDisplay.gameObject, m_vCenterPos - new Vector3(0f, 240f, 10f), 15f);
		SpringPosition.Begin(m_achievementPanel, m_vRightPos, 15f);
		SpringPosition.Begin(m_completedPanel, m_vRightPos, 15f);		
	}

	protected void ShowHighScore()
	{
		SpringPosition.Begin(m_mainPanel, m_vLeftPos, 15f);
		SpringPosition.Begin(m_achievementPanel, m_vCenterPos, 15f);
		SpringPosition.Begin(m_completedPanel, m_vRightPos, 15f);
	}

	protected void ShowCompleted()
	{
		SpringPosition.Begin(m_mainPanel, m_vLeftPos, 15f);
		SpringPosition.Begin(m_achievementPanel, m_vLeftPos, 15f);
		SpringPosition.Begin(m_completedPanel, m_vCenterPos, 15f);		
	}

	private void ShowStartObjectives()
	{
		//Three Slots that Shows objectives when the battle has started
		Objective[] currObjs = ObjectiveManager.GetCurrentObjectives();
		// Each slot shows the session snapshot entry if that slot was completed this session,
		// otherwise the current objective; all three arrays are read at indices 0 to 2.
		ObjectiveDesc[] sessionObjs = ObjectiveManager.GetSessionSnapshot();
		bool[] slot = ObjectiveManager.GetSlotCompletion();
		
		NGUITools.SetActive(m_completedLeft.gameObject, false);
		NGUITools.SetActive(m_completedCenter.gameObject, false);
		NGUITools.SetActive(m_completedRight.gameObject, false);
		
		//Initialize		
		//Left Slot
		if (slot[0])
		{
			m_currentObjs[0].SetObjective(sessionObjs[0], true);
		}
		else
		{
			m_currentObjs[0].SetObjective(currObjs[0]);
		}

		//Center Slot
		if (slot[1])
		{
			m_currentObjs[1].SetObjective(sessionObjs[1], true);
		}
		else
		{
			m_currentObjs[1].SetObjective(currObjs[1]);
		}
		
		//Right Slot
		if (slot[2])
		{
			m_currentObjs[2].SetObjective(sessionObjs[2], true);
		}
		else
		{
			m_currentObjs[2].SetObjective(currObjs[2]);
		}

		m_bInit = true;
	}

	/// <summary>
	/// For each completed slot, activates its overlay and fades it from alpha 0 to 1 over 0.25 s;
	/// EndTween is named as the finish callback of each tween, so it runs once per faded slot.
	/// </summary>
	private void SwitchCompletedObjectives()
	{				
		/*Switch Routine */
		bool[] slot = ObjectiveManager.GetSlotCompletion();			
		
		if (slot[0])
		{
			NGUITools.SetActive(m_completedLeft.gameObject, true);

			TweenAlpha tween = TweenAlpha.Begin(m_completedLeft.gameObject, 0.25f, 1f);
			tween.from = 0f;
			tween.ignoreTimeScale = true;

			tween.eventReceiver = gameObject;
			tween.callWhenFinished = "EndTween";
		}
		
		if (slot[1])
		{
			NGUITools.SetActive(m_completedCenter.gameObject, true);

			TweenAlpha tween = TweenAlpha.Begin(m_completedCenter.gameObject, 0.25f, 1f);
			tween.from = 0f;
			tween.ignoreTimeScale = true;

			tween.eventReceiver = gameObject;
			tween.callWhenFinished = "EndTween";
		}
		
		if (slot[2])
		{
			NGUITools.SetActive(m_completedRight.gameObject, true);

			TweenAlpha tween = TweenAlpha.Begin(m_completedRight.gameObject, 0.25f, 1f);
			tween.from = 0f;
			tween.ignoreTimeScale = true;

			tween.eventReceiver = gameObject;
			tween.callWhenFinished = "EndTween";
		}
	}

	/// <summary>
	/// Rearms the timer two seconds out with m_bClose set, so the next due Update calls CloseTween
	/// and then goes idle; it also switches each completed slot's card to the current objective.
	/// </summary>
	private void EndTween()
	{
		//Some completed lifetime
		m_fShowTime = Time.realtimeSinceStartup + 2f;

		//Close next frame
		m_bClose = true;
		
		Objective[] currObjs = ObjectiveManager.GetCurrentObjectives();
		bool[] slot = ObjectiveManager.GetSlotCompletion();

		//Switch completed objs one by one
		if (slot[0])
		{
			NGUITools.SetActive(m_completedLeft.gameObject, true);
			m_currentObjs[0].SetObjective(currObjs[0]);
		}
		
		if (slot[1])
		{
			NGUITools.SetActive(m_completedCenter.gameObject, true);
			m_currentObjs[1].SetObjective(currObjs[1]);
		}
		
		if (slot[2])
		{
			NGUITools.SetActive(m_completedRight.gameObject, true);
			m_currentObjs[2].SetObjective(currObjs[2]);
		}
	}	

	/// <summary>
	/// Fades out over one second only the overlays whose alpha is above zero; no finish callback is
	/// set, so nothing follows this step.
	/// </summary>
	private void CloseTween()
	{
		/* Completed Objectives Routine */
		if (m_completedLeft.alpha > 0f)
		{
			TweenAlpha tween = TweenAlpha.Begin(m_completedLeft.gameObject, 1f, 0f);
			tween.from = 1f;
			tween.ignoreTimeScale = true;
		}

		if (m_completedCenter.alpha > 0f)
		{
			TweenAlpha tween = TweenAlpha.Begin(m_completedCenter.gameObject, 1f, 0f);
			tween.from = 1f;
			tween.ignoreTimeScale = true;
		}

		if (m_completedRight.alpha > 0f)
		{
			TweenAlpha tween = TweenAlpha.Begin(m_completedRight.gameObject, 1f, 0f);
			tween.from = 1f;
			tween.ignoreTimeScale = true;
		}
	}

	/// <summary>
	/// King of the Hill uses the best saved score (m_iHighScore from SetupHighScores) as the full
	/// bar; other modes use a fixed per-difficulty maximum, and any other difficulty returns zero,
	/// which Start shows as a full bar.
	/// </summary>
	private int GetMaxScore()
    {
        VillainSetDescriptor.Difficulty eDif = m_arena.GetLevelPackDifficulty();
		if (m_arena.GetArenaType() == ArenaManager.ArenaType.KingOfTheHill)
			return m_iHighScore;
		else if (eDif == VillainSetDescriptor.Difficulty.EASY)
        {
			return 867;
        }
        else if (eDif == VillainSetDescriptor.Difficulty.MEDIUM)
        {
            return 1380;
        }
        else if (eDif == VillainSetDescriptor.Difficulty.HARD)
        {
            return 2713;
        }

        return 0;
    }
}
