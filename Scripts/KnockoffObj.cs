/*
 * Adds one to the count for every message it receives, whatever the message contains. The goal and
 * the session flag come from the first two fields of the description.
 */
using UnityEngine;
using System;
public class KnockoffObj : CountObjective
{
	public override void ProcessData (ObjectiveData data)
	{
		UpdateCount(1);
	}
	public static bool DrawInspectorFields(ObjectiveManager manager, ObjectiveDesc objective)
	{
		return false;
	}

	public static void InitializeInspectorData(ObjectiveDesc objective)
	{
		objective.GenericData = new string[]{"0", "false"};
	}

	public static ObjectiveData SendData(string sId)
	{
		ObjectiveData data = new ObjectiveData();
		data.Type = typeof(KnockoffObj);
		data.GenericData = new string[]{sId};
		SendToManager(data);
		return data;
	}

	protected override void SetParameters (ObjectiveDesc data)
	{
		base.SetParameters (data);
		m_iGoal = int.Parse(data.GenericData[0]);
		// The second field must be a bool string such as "false", the value
		// InitializeInspectorData sets.
		m_bSession = bool.Parse(data[1]);
	}
}
