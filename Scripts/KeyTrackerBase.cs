/*
 * Counts distinct string keys, such as scenario ids checked by IsScenarioCompleted. The count is
 * the number of unique keys, and the keys are saved as one '|'-separated string under the type
 * name.
 */
using UnityEngine;
using System.Collections.Generic;

public class KeyTrackerBase : AchievementBase
{
	List<string> m_keys = null;
	
	public void AddKey(string sKey)
	{
		//Ignore dupes
		if(m_keys.Contains(sKey))
		{
			return;
		}

		m_keys.Add(sKey);
		
		m_iCount++;
		m_iSessionCount++;
		
		CheckGoalReached();
	}
	
	public bool HasKey(string sKey)
	{
		return m_keys.Contains(sKey);
	}
	
	public override void Load ()
	{
		string sKeysList = PlayerPrefs.GetString(GetMyType().ToString(), string.Empty);
		if(sKeysList.Length == 0)
		{
			m_keys = new List<string>();
		}
		else{
			// A key containing '|' would be read back as several keys.
			m_keys = new List<string>(sKeysList.Split("|".ToCharArray()));
			m_iCount = m_keys.Count;
			m_iMaxCount = m_iCount;
		}
	}
	
	public override void Save ()
	{
		//Separate by |
		if(m_keys.Count == 0)
		{
			return;
		}
		string sKeys = m_keys[0];
		for(int i=1; i<m_keys.Count; i++)
		{
			sKeys += "|" + m_keys[i];
		}
		PlayerPrefs.SetString(GetMyType().ToString(), sKeys);
		PlayerPrefs.Save();
	}
}
