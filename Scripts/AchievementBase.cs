/*
 * Tracks one achievement's count against ascending goal thresholds and keeps the best count
 * reached in PlayerPrefs, stored under the concrete type name. IncreaseCount adds to the running
 * and session counts. CheckGoalReached then raises the best, reports a newly crossed goal and
 * saves. Load must run before counting so that the running count resumes from the saved best.
 */
using UnityEngine;

public class AchievementBase : MonoBehaviour
{
	public string m_AchievementName;
	public string m_IconName;
	public string m_Description;
	
	/// <summary>
	/// Goal thresholds, which the goal checks and lookups below read in ascending order.
	/// </summary>
	public int[] m_Goals;
	protected int m_iCount = 0;
	protected int m_iMaxCount = 0;
	protected int m_iSessionCount = 0;
	

	virtual public void IncreaseCount(int iAmount)
	{
		m_iCount += iAmount;
		m_iSessionCount += iAmount;
		
		CheckGoalReached();
	}

	protected void CheckGoalReached()
	{	
		// Only a new best can cross a goal, and only the lowest goal above the old best is tested.
		// With goals {10, 50}, an old best of 8 and a new count of 12, goal 10 is reported. A jump
		// from 8 to 60 also reports only 10.
		if(m_iCount > m_iMaxCount)
		{
			int iMaxCount = m_iMaxCount;
			m_iMaxCount = m_iCount;

			foreach(int iGoal in m_Goals)
			{
				if(iMaxCount < iGoal)
				{
					if(m_iMaxCount >= iGoal)
					{
						StatTracker.ReportAchievementProgress(GetMyType()+"_"+iGoal);
						ReportReached();
					}
					break;
				}
			}
			Save();
		}
	}
	
	virtual protected bool ResetOnArenaStart()
	{
		return false;
	}
	
	public void ResetIfApplicable()
	{
		if(ResetOnArenaStart())
		{
			ResetCount();
		}
	}
	
	void ResetCount()
	{
		m_iCount = 0;
	}
	
	public void DevelopmentReset()
	{
		m_iCount = 0;
		m_iMaxCount = 0;
	}

	public int GetCount()
	{
		return m_iCount;
	}
	
	public int MaxCount
	{
		set{m_iMaxCount = value;}
		get{return m_iMaxCount;}
	}
	
	
	virtual public void GetGoalReached(out int iStep, out int iValue)
	{
		int i;
		for(i=0; i<m_Goals.Length; i++)
		{
			if(m_Goals[i] > m_iMaxCount)
			{
				// With goals {10, 50, 100} and a best of 60, iStep is 1 and iValue is 100. Once
				// every goal is reached, iStep equals the goal count and iValue is -1.
				i--;
				break;
			}
		}
		iStep = i;
		if(i < m_Goals.Length)
		{
			iValue = m_Goals[i+1];
		}
		else{
			iValue = -1;
		}
	}
	
	public int GetNextGoal()
	{
		for(int z=0; z<m_Goals.Length; z++)
		{
			if(m_Goals[z] > m_iMaxCount)
			{
				return m_Goals[z];
			}
		}
		
		return 0;
	}
	
	public int GetLastGoal()
	{
		return m_Goals[m_Goals.Length-1];
	}
	
	virtual public void Load()
	{
		Debug.Log("Ach: " + GetMyType() + " (" + PlayerPrefs.GetInt(GetMyType().ToString(), 0) + ")");
		m_iMaxCount = PlayerPrefs.GetInt(GetMyType().ToString(), 0);
		m_iCount = m_iMaxCount;
	}
	
	virtual public void Save()
	{
		PlayerPrefs.SetInt(GetMyType().ToString(), m_iMaxCount);
	}
	
	virtual public System.Type GetMyType()
	{
		return GetType();
	}
	
	protected void ReportReached()
	{
		if(IngameUI.Instance != null)
		{
			IngameUI.Instance.AchievementCompleted(this);
		}
	}
	
	virtual public void BeginSession()
	{
		m_iSessionCount = 0;
	}
	
	virtual public void EndSession(){}
	
	virtual public int GetSessionCount()
	{
		return m_iSessionCount;
	}
}
