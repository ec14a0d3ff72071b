/*
 * Tracks points for up to four instances keyed by an id string and stores them in PlayerPrefs as
 * '|'-separated records. SendData builds a message of id, points and damaged flag for the manager.
 * ProcessData adds those points to the slot holding that id, or to the first free slot, then calls
 * Completed when the objective type's goal rule is met. SetSession creates four empty slots only
 * if Load restored none.
 */
using UnityEngine;
using System;
using System.Text;
public class KOTHObj : Objective
{
	[Serializable]
	public class KOTHObject
	{
		public string InstanceId;
		public int Points;
		public bool Damaged;
	}

	/// <summary>
	/// Field indices shared by each saved record and by the data that SendData builds, in this same
	/// order.
	/// </summary>
	protected const int ID = 0;
	protected const int POINTS = 1;
	protected const int DAMAGED = 2;

	public KOTHObject[] m_objects;

	// number of points to reach
	protected int m_iGoal;

	public override void Load(string sProperty)
	{
		string playerPrefsKOTHData = PlayerPrefs.GetString(sProperty, string.Empty);
		if (string.IsNullOrEmpty(playerPrefsKOTHData))
		{
			return;
		}
		string[] data = playerPrefsKOTHData.Split('|');

		// Each of the first four '|' segments fills one slot; for example "a.5.False" gives id a,
		// 5 points, not damaged.
		m_objects = new KOTHObject[4];
		for (int i = 0; i < m_objects.Length; ++i)
		{
			string[] values = data[i].Split('.');
			if (values.Length == 0)
			{
				continue;
			}
			m_objects[i] = new KOTHObject();
			m_objects[i].InstanceId = values[ID];
			m_objects[i].Points = int.Parse(values[POINTS]);
			m_objects[i].Damaged = bool.Parse(values[DAMAGED]);
		}
	}

	public override void Save(string sProperty)
	{
		string sData = string.Empty;
		if (m_objects != null)
		{
			foreach (KOTHObject obj in m_objects)
			{
				if (obj == null)
				{
					continue;
				}
				// Bool prints as True or False, which bool.Parse in Load reads back.
				sData += obj.InstanceId + "." + obj.Points + "." + obj.Damaged + '|';
			}
		}
		PlayerPrefs.SetString(sProperty, sData);
	}

	public override void SetSession(bool bStart, bool bGameOver, bool bSave)
	{
		// Leaves in place any slots that Load restored.
		if (m_objects != null && m_objects.Length > 0)
		{
			return;
		}
		m_objects = new KOTHObject[4];
		for (int i = 0; i < 4; ++i)
		{
			m_objects[i] = new KOTHObject();
			m_objects[i].InstanceId = null;
			m_objects[i].Points = 0;
			m_objects[i].Damaged = false;
		}
	}

	protected override void SetParameters(ObjectiveDesc data)
	{
		base.SetParameters(data);
		m_iGoal = int.Parse(data.GenericData[0]);
	}

	public override void ProcessData(ObjectiveData data)
	{
		// This type sums every message into slot 0 and ignores the id.
		if (Parameters.Type == ObjectiveType.KOTH_Match_Points)
		{
			m_objects[0].Points += int.Parse(data[POINTS]);
			if (m_objects[0].Points >= m_iGoal)
			{
				Completed();
			}
			return;
		}

		// Adjust the value
		int desiredIndex = -1;
		// Sentinel for "no free slot"; the loop stops at whichever it meets first, a slot with
		// this id or an empty one.
		int emptyIndex = 100000;
		for (int i = 0; i < m_objects.Length; ++i)
		{
			if (m_objects[i].InstanceId == data[ID])
			{
				desiredIndex = i;
				break;
			}
			else if (string.IsNullOrEmpty(m_objects[i].InstanceId) && i < emptyIndex)
			{
				emptyIndex = i;
				break;
			}
		}
		if (desiredIndex == -1)
		{
			// Only the sentinel exceeds the length, so this drops the message when all four slots
			// hold other ids.
			if (emptyIndex > m_objects.Length)
			{
				return;
			}
			// Create a new instance
			desiredIndex = emptyIndex;
			m_objects[desiredIndex].InstanceId = data[ID];
		}
		// Modify that value
		m_objects[desiredIndex].Points += int.Parse(data[POINTS]);
		// Once a slot is marked damaged, later messages cannot clear it.
		if (!m_objects[desiredIndex].Damaged)
		{
			m_objects[desiredIndex].Damaged = bool.Parse(data[DAMAGED]);
		}
		// Process the totals
		switch (Parameters.Type)
		{
		// Completes only when every slot, unused ones included, has reached the goal.
		case ObjectiveType.KOTH_All_Points:
			{
				foreach (KOTHObject koth in m_objects)
				{
					if (koth.Points < m_iGoal)
					{
						return;
					}
				}
				Completed();
				break;
			}
		// Completes as soon as any undamaged slot reaches the goal.
		case ObjectiveType.KOTH_Single_Points:
			{
				foreach (KOTHObject koth in m_objects)
				{
					if (!koth.Damaged && koth.Points >= m_iGoal)
					{
						Completed();
						break;
					}
				}
			}
			break;
		}
	}

	public override void AutoComplete()
	{
		if (m_objects != null)
		{
			foreach (KOTHObject obj in m_objects)
			{
				if (obj == null)
				{
					continue;
				}
				obj.Damaged = false;
				obj.Points = m_iGoal;
			}
		}
		base.AutoComplete();
	}

	public override float GetProgress()
	{
		try
		{
			if (Parameters.Type == ObjectiveType.KOTH_Match_Points)
			{
				if (m_objects[0] != null && m_iGoal != 0)
				{
					// For example, 30 points toward a goal of 60 gives 0.5.
					return (float)m_objects[0].Points / (float)m_iGoal;
				}
			}
		}
		catch
		{
			// Any exception, such as the slots not existing yet, reports zero progress.
			return 0f;
		}
		return base.GetProgress();
	}

	public static bool DrawInspectorFields(ObjectiveManager manager, ObjectiveDesc objective)
	{
		return false;
	}

	public static void InitializeInspectorData(ObjectiveDesc objective)
	{
		objective.GenericData = new string[]{"0",};
	}

	public static ObjectiveData SendData(string sId, int iPoints, bool bDamaged)
	{
		ObjectiveData data = new ObjectiveData();
		data.Type = typeof(KOTHObj);
		data.GenericData = new string[]{
			sId,
			iPoints.ToString(),
			bDamaged.ToString()
		};
		SendToManager(data);
		return data;
	}
};
