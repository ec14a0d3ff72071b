using System;
using UnityEngine;

/// <summary> Class for tracking store related progress </summary>
public class StoreObj : CountObjective
{
    /// <summary>
    /// Indices into the event data built by SendData; ID is carried but never read when counting.
    /// </summary>
    private const int ID = 0;
    private const int COUNT = 1;
    private const int INGAME = 2;

    /// <summary> Constructor </summary>
    public StoreObj() { }

    /// <summary> Set name and params </summary>
    /// <param name="objective"> objective data </param>
    protected override void SetParameters(ObjectiveDesc data)
    {
        base.SetParameters(data);

        // Store_Ingame_Buy needs no extra setup; the goal below applies to every store type.
        switch ( data.Type )
        {
            case ObjectiveType.Store_Ingame_Buy:
                break;
        }

        // goal
        m_iGoal = Int32.Parse(data.GenericData[0]);
    }

    /// <summary> Updates objectives data with event data </summary>
    /// <param name="data"> custom data pushed by the event </param>
    public override void ProcessData(ObjectiveData data)
    {
        switch (Parameters.Type)
        {
            case ObjectiveType.Store_Ingame_Buy:
                // Only purchases flagged in-game count, and they add the purchased quantity rather
                // than one, so buying 3 of an item with goal 5 moves the count to 3.
                if( bool.Parse(data[INGAME]))
                    UpdateCount(Int32.Parse(data[COUNT]));
                break;
        }
    }

    /// <summary> Draws ugly unity ui for editing parameters </summary>
    /// <param name="objective"> objective to edit </param>
    /// <returns> true if changes were made </returns>
    static public bool DrawInspectorFields(ObjectiveManager manager, ObjectiveDesc objective)
    {
        // no parameters to edit
        return false;
    }

    /// <summary> Initializes inspector data </summary>
    /// <param name="desc"> objective we want to initialize the data of </param>
    static public void InitializeInspectorData(ObjectiveDesc objective)
    {
        objective.GenericData = new String[] { "0" };
    }

    /// <summary> Send objective update </summary>
    /// <param name="sItemId"> item bought </param>
    /// <param name="iCount"> count of item </param>
    static public ObjectiveData SendData(String sId, int iCount, bool bInGame)
    {
        ObjectiveData objData = new ObjectiveData();
        objData.Type = typeof(StoreObj);
        objData.GenericData = new String[3] { sId, iCount.ToString(), bInGame.ToString() };
        SendToManager(objData);
        return objData;
    }
}
