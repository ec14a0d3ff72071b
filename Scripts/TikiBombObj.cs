using System;

/// <summary> Class for tracking tiki bomb count </summary>
public class TikiBombObj : CountObjective
{
    /// <summary> Constructor </summary>
    public TikiBombObj() { }

    /// <summary> Set name and params </summary>
    /// <param name="objective"> objective data </param>
    protected override void SetParameters(ObjectiveDesc data)
    {
        base.SetParameters(data);
        // The goal comes from the first data entry; with the default "0" the objective has no
        // count to reach.
        m_iGoal = int.Parse(data.GenericData[0]);
    }

    /// <summary> Updates objectives data with event data </summary>
    /// <param name="data"> custom data pushed by the event </param>
    public override void ProcessData(ObjectiveData data)
    {
        // update count
        UpdateCount( int.Parse( data[0] ) );
    }

    /// <summary> Draws ugly unity ui for editing parameters </summary>
    /// <param name="objective"> objective to edit </param>
    /// <returns> true if changes were made </returns>
    static public bool DrawInspectorFields(ObjectiveManager manager, ObjectiveDesc objective)
    {
        // no params
        return false;
    }

    /// <summary> Initializes inspector data </summary>
    /// <param name="desc"> objective we want to initialize the data of </param>
    static public void InitializeInspectorData(ObjectiveDesc objective)
    {
        objective.GenericData = new String[1] { "0" };
    }

    /// <summary> Send objective update </summary>
    /// <param name="iDelta"> change in count </param>
    static public ObjectiveData SendData(int iDelta)
    {
        ObjectiveData objData = new ObjectiveData();
        objData.Type = typeof (TikiBombObj);
        // The delta is sent as text and parsed back with int.Parse in ProcessData.
        objData.GenericData = new String[1] { iDelta.ToString() };
        SendToManager(objData);
        return objData;
    }
}
