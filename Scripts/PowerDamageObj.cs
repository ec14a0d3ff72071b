/*
 * Tracks objectives tied to one power, taking its settings from the description's GenericData and
 * its events from ObjectiveData built by SendData. SendData packs power ID, damage, target count,
 * target name and a boss flag as strings, and ProcessData reads them back by the DATA_ indexes, so
 * both must keep the same order. By objective type it totals damage or healing, completes on one
 * use hitting enough targets, or counts consecutive hits on the same boss.
 */
using UnityEngine;

public class PowerDamageObj : CountObjective
{
	/// <summary>
	/// Indexes into GenericData, in the order InitializeInspectorData builds it.
	/// </summary>
	private const int PARAM_POWERID = 0;
	private const int PARAM_GOAL = 1;
	private const int PARAM_BOSSID = 2;
	
	private const int DATA_POWERID = 0;
	private const int DATA_DAMAGE = 1;
	private const int DATA_TARGETS = 2;
	private const int DATA_TARGETID = 3;
	private const int DATA_ISBOSS = 4;
	
	public bool m_bTargets;
	
	public string m_sLastTarget;
	
	static string[] POWERS = new string[]{
		"Quake",		// 0
		"Poison",		// 1
		"PulseWave",	// 2
		"StealEnergy",	// 3
		"Support",		// 4
		"Incapacitate",	// 5
	};
	
	/// <summary>
	/// PARAM_GOAL must hold an integer, since int.Parse throws otherwise.
	/// </summary>
	protected override void SetParameters(ObjectiveDesc data)
	{
		base.SetParameters(data);
		
		// Set goal to count
		m_iGoal = int.Parse(data.GenericData[PARAM_GOAL]);
		
		if (data.Type == ObjectiveType.Power_Use_Boss)
		{
			// Session limited
			m_bSession = true;
		}
	}
	
	public override void SetSession(bool bStart, bool bGameOver, bool bSave)
	{
		base.SetSession(bStart, bGameOver, bSave);
		
		if (bStart == true && Parameters.Type == ObjectiveType.Power_Use_Boss)
		{
			// Clear progres
			m_iCount = 0;
		}
	}
	
	public override void ProcessData(ObjectiveData data)
	{
		// Events from a different power are ignored for all four types.
		if (data[DATA_POWERID] != Parameters.GenericData[PARAM_POWERID])
		{
			return;
		}

		if (Parameters.Type == ObjectiveType.Power_Damage_Total)
		{
			if (int.Parse(data[DATA_DAMAGE]) > 0)
			{
				UpdateCount( int.Parse(data[DATA_DAMAGE]) );
			}
		}
		else if (Parameters.Type == ObjectiveType.Power_Heal_Total)
		{
			// Negative damage counts as healing: -30 adds 30.
			if (int.Parse(data[DATA_DAMAGE]) < 0)
			{
				UpdateCount( int.Parse(data[DATA_DAMAGE]) * -1 );
			}
		}
		else if (Parameters.Type == ObjectiveType.Power_Single_Targets)
		{
			// One use must reach the goal alone: with a goal of 4, one use hitting 5 targets
			// completes it, two uses of 3 do not.
			if (int.Parse(data[DATA_TARGETS]) >= m_iGoal)
			{
				Completed(false);
			}
		}
		else if (Parameters.Type == ObjectiveType.Power_Use_Boss)
		{
			if (bool.Parse(data[DATA_ISBOSS]) == false)
			{
				return;
			}
			
			// Check for (Clone)
			string sCheck = data[DATA_TARGETID];
			// Unity appends "(Clone)" to instantiated object names; cutting there lets
			// "Boss(Clone)" match a boss ID of "Boss".
			int ind = sCheck.IndexOf("(Clone)");
			if (ind > -1)
			{
				sCheck = sCheck.Remove(ind);
			}
			if (string.IsNullOrEmpty(Parameters[PARAM_BOSSID]) || sCheck == Parameters[PARAM_BOSSID])
			{
				// Consecutive hits on the same boss add one each; switching to another boss
				// restarts the streak.
				if (m_sLastTarget == sCheck)
				{
					UpdateCount(1);
				}
				else
				{
					// Count resets to 1
					m_iCount = 1;
				}

				m_sLastTarget = sCheck;
			}

		}
	}
	
	public static bool DrawInspectorFields(ObjectiveManager manager, ObjectiveDesc objective)
	{
		return false;
	}

	public static void InitializeInspectorData(ObjectiveDesc objective)
	{
		// POWERID, GOAL, BOSSID
		objective.GenericData = new string[]{string.Empty, "0", string.Empty};
	}

	/// <summary>
	/// bool.ToString gives "True" or "False", which bool.Parse in ProcessData reads back.
	/// </summary>
	public static ObjectiveData SendData(string sId, int iDamage, int iTargets, string sTargetId, bool bBoss=false)
	{
		ObjectiveData data = new ObjectiveData();
		data.Type = typeof(PowerDamageObj);
		// ID, damage, targets, targetid, isBoss
		data.GenericData = new string[]{sId, iDamage.ToString(), iTargets.ToString(), sTargetId, bBoss.ToString()};
		
		SendToManager(data);
		
		return data;
	}
}
