using System;

/// <summary> Class for tracking player reviving gameplay progress </summary>
public class ReviveObj : CountObjective
{
    /// <summary> Constructor </summary>
    public ReviveObj() {}

    /// <summary> Set name and params </summary>
    /// <param name="objective"> objective data </param>
    protected override void SetParameters(ObjectiveDesc data)
    {
        base.SetParameters(data);

        // always session based
        m_bSession = true;

        // goal
        if (Parameters.Type == ObjectiveType.Revive_Use)
            m_iGoal = int.Parse(Parameters[0]);
        else
            m_iGoal = 1;
    }

    /// <summary> Updates objectives data with event data </summary>
    /// <param name="data"> custom data pushed by the event </param>
    public override void ProcessData(ObjectiveData data)
    {
        // For Revive_Ally, events whose flag parses false are ignored; any other type counts every
        // revive event.
        if (Parameters.Type == ObjectiveType.Revive_Ally && !Boolean.Parse(data[0]))
            return;

        UpdateCount(1);
    }

    /// <summary> Draws ugly unity ui for editing parameters </summary>
    /// <param name="objective"> objective to edit </param>
    /// <returns> true if changes were made </returns>
    static public bool DrawInspectorFields(ObjectiveManager manager, ObjectiveDesc objective)
    {
        // no editable fields
        return false;
    }


    /// <summary> Initializes inspector data </summary>
    /// <param name="desc"> objective we want to initialize the data of </param>
    static public void InitializeInspectorData(ObjectiveDesc objective)
    {
        objective.GenericData = new String[] { "1" };
    }

    /// <summary> Send objective update </summary>
    static public ObjectiveData SendData(bool bAlly)
    {
        ObjectiveData objData = new ObjectiveData();
        objData.Type = typeof(ReviveObj);
        // The flag travels as "True" or "False", which Boolean.Parse in ProcessData reads back.
        objData.GenericData = new String[1] { bAlly.ToString() };
        SendToManager(objData);
        return objData;
    }
}
