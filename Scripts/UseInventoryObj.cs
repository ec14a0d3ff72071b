using System;
using UnityEngine;

/// <summary> Class for tracking iventory use </summary>
public class UseInventoryObj : CountObjective
{
    public String m_sItemId;

    /// <summary> Constructor </summary>
    public UseInventoryObj() {}

    /// <summary> Set name and params </summary>
    /// <param name="objective"> objective data </param>
    protected override void SetParameters(ObjectiveDesc data)
    {
        base.SetParameters(data);
        m_sItemId = data.GenericData[0];
        m_iGoal = int.Parse( data.GenericData[1] );
        // Only Match_Used_Inventory resets per session; other types accumulate across sessions.
        m_bSession = (data.Type == ObjectiveType.Match_Used_Inventory);
    }

    /// <summary> Updates objectives data with event data </summary>
    /// <param name="data"> custom data pushed by the event </param>
    public override void ProcessData(ObjectiveData data)
    {
        // only count updates for the desired effect type
        if (data.GenericData[0] != m_sItemId) return;

        // update count
        UpdateCount( int.Parse( data.GenericData[1] ) );
    }

    /// <summary> Draws ugly unity ui for editing parameters </summary>
    /// <param name="objective"> objective to edit </param>
    /// <returns> true if changes were made </returns>
    static public bool DrawInspectorFields(ObjectiveManager manager, ObjectiveDesc objective)
    {
        return false;
    }

    /// <summary> Initializes inspector data </summary>
    /// <param name="desc"> objective we want to initialize the data of </param>
    static public void InitializeInspectorData(ObjectiveDesc objective)
    {
        // Defaults are an empty item id and goal 0; with an empty id only events sending an empty
        // id would count.
        objective.GenericData = new String[2] { "", "0" };
    }

    /// <summary> Send objective update </summary>
    /// <param name="sItemId"> fx type used </param>
    /// <param name="iDelta"> change in count </param>
    static public ObjectiveData SendData(String sItemId, int iAmountUsed)
    {
        ObjectiveData objData = new ObjectiveData();
        objData.Type = typeof(UseInventoryObj);
        objData.GenericData = new String[2] { sItemId, iAmountUsed.ToString() };
        SendToManager(objData);
        return objData;
    }
}
