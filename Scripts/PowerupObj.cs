using System;

/// <summary> Class for tracking powerups collected </summary>
public class PowerupObj : CountObjective
{
    private const int PARAM_GOAL = 0;   // number of powerups to collect
    private const int PARAM_TYPE = 1;   // type of power up to count

    //referencing because the inspector is a pain
    private const int DATA_TYPE = 0;    // index in string array with data

    /// <summary> Constructor </summary>
    public PowerupObj() {}

    /// <summary> Set name and params </summary>
    /// <param name="objective"> objective data </param>
    protected override void SetParameters(ObjectiveDesc data)
    {
        base.SetParameters(data);

        // determine tracking length
        switch (data.Type)
        {
            // Match objectives reset each session while Total objectives keep counting across
            // sessions; any other type leaves m_bSession as the base set it.
            case ObjectiveType.Match_Powerups_Collect: m_bSession = true; break;
            case ObjectiveType.Total_Powerups_Collect: m_bSession = false; break;
        }

        // goal
        m_iGoal = Int32.Parse(data.GenericData[PARAM_GOAL]);
    }

    /// <summary> Updates objectives data with event data </summary>
    /// <param name="data"> custom data pushed by the event </param>
    public override void ProcessData(ObjectiveData data)
    {
        // destroy 'Clone' from the name if it's there
        String powerType = data[DATA_TYPE];
        // Event names may carry the "(Clone)" suffix Unity adds to instantiated objects; Remove
        // cuts from that index to the end, so "Bomb(Clone)" becomes "Bomb" and compares against
        // the configured type.
        int cIndex = powerType.IndexOf("(Clone)");
        if (cIndex > -1) powerType = powerType.Remove(cIndex);

        // quit if not the proper type (unless we're wanting any)
        if (Parameters.Length > PARAM_TYPE && Parameters[PARAM_TYPE] != "Any" && powerType != Parameters[PARAM_TYPE])
            return;

        // update the count
        UpdateCount(1);
    }

    /// <summary> Draws ugly unity ui for editing parameters </summary>
    /// <param name="objective"> objective to edit </param>
    /// <returns> true if changes were made </returns>
    static public bool DrawInspectorFields(ObjectiveManager manager, ObjectiveDesc objective)
    {
        // no params to edit!
        return false;
    }

    /// <summary> Initializes inspector data </summary>
    /// <param name="desc"> objective we want to initialize the data of </param>
    static public void InitializeInspectorData(ObjectiveDesc objective)
    {
        // Defaults are a goal of zero and type "Any", so a new objective counts every powerup
        // until edited.
        objective.GenericData = new String[] { "0", "Any" };
    }

    /// <summary> Send objective update </summary>
    static public ObjectiveData SendData(String sBuff)
    {
        ObjectiveData objData = new ObjectiveData();
        objData.Type = typeof(PowerupObj);
        // The array size is tied to DATA_TYPE so ProcessData always finds the powerup name at that
        // index.
        objData.GenericData = new String[DATA_TYPE + 1] { sBuff };
        SendToManager(objData);
        return objData;
    }
}
