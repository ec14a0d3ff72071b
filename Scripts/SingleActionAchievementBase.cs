using UnityEngine;

/// <summary>
/// Best-in-one-action feat. The count restarts with each action; whenever it is at or past the
/// first goal, the larger of it and the saved best is saved.
/// </summary>
public class SingleActionAchievementBase : AchievementBase
{
	protected bool m_bAchieved = false;
	
	public void StartAction()
	{
		m_iCount = 0;
		m_iSessionCount = 0;
		m_bAchieved = false;
	}
	
	public void EndAction()
	{
		CheckGoalComplete();
	}
	
	public override void EndSession ()
	{
		CheckGoalComplete();
	}

	public override void IncreaseCount (int iAmount)
	{
		m_iCount += iAmount;
		m_iSessionCount += iAmount;
		
		CheckGoalComplete();
	}

	void CheckGoalComplete()
	{
		int i;
		for(i=0; i<m_Goals.Length; i++)
		{
			if(m_Goals[i] > m_iCount)
			{
				i--;
				break;
			}
		}
		
		if(i >= 0)
		{
			if(i == m_Goals.Length)
			{
				i--;
			}
			
			// Reports only when the highest goal reached is above the saved best. Example: goals
			// 3,5, best 4, count 5 gives goal 5, and 4 < 5 reports.
			bool bFirstTime = m_iMaxCount < m_Goals[i];
			
			m_iMaxCount = Mathf.Max(m_iMaxCount, m_iCount);
			m_iSessionCount = m_iCount;
			
			Save();
			
			if(bFirstTime)
			{
				m_bAchieved = true;
				ReportReached();
			}
		}
		else if(!m_bAchieved){
			// Below the first goal with nothing achieved, the session count shows zero.
			m_iSessionCount = 0;	//So as not to confuse the player
		}
	}

	public override int GetSessionCount ()
	{
		return base.GetSessionCount ();
	}
}
