using UnityEngine;

/*
 * Class: 	CriticalHitObj
 * Desc:	This class is used to check how many critical hits
 *          the player has done throughout all arenas/time played.
 * Params:  iGoals (0) - goal of critical hits to complete
 */
public class CriticalHitObj : CountObjective
{

    public CriticalHitObj()
    {
    }

    protected override void SetParameters(ObjectiveDesc data)
    {
        base.SetParameters(data);

        // Goal is GenericData[0]. It must parse as an int or SetParameters throws.
        m_iGoal = int.Parse(data.GenericData[0]);
    }

    public override void ProcessData(ObjectiveData data)
    {
        // data[0] is the number of critical hits in this report, so one report can add several.
        UpdateCount(int.Parse(data[0]));
    }

    public static bool DrawInspectorFields(ObjectiveManager manager, ObjectiveDesc objective)
    {
        return false;
    }

    public static void InitializeInspectorData(ObjectiveDesc objective)
    {
        objective.GenericData = new string[] { "0" };
    }

    /// <summary>
    /// Reports iDelta critical hits to the objective manager as text.
    /// </summary>
    public static ObjectiveData SendData(int iDelta)
    {
        ObjectiveData data;
        data = new ObjectiveData();

        data.Type = typeof(CriticalHitObj);
        data.GenericData = new string[] {iDelta.ToString()};
        SendToManager(data);
        return data;
    }

}
