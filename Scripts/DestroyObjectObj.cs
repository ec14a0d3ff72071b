/*
 * Counts destroyed objects toward a goal taken from the first parameter. SendData passes each
 * destruction through the manager to ProcessData. For ordinary types each message adds one and
 * session handling is left to the base class. The no-destroy type counts nothing: it clears a flag
 * when the session starts, and when it ends it completes only if nothing was destroyed and a
 * knockout arena was won.
 */
using UnityEngine;

public class DestroyObjectObj : CountObjective
{
    /// <summary>
    /// Set once any object is destroyed. For the no-destroy type this blocks completion.
    /// </summary>
    public bool m_bCalled;

    public DestroyObjectObj()
    {
    }

    protected override void SetParameters(ObjectiveDesc data)
    {
        base.SetParameters(data);

        // int.Parse throws on non-numeric text; InitializeInspectorData seeds "0".
        m_iGoal = int.Parse(data.GenericData[0]);
        switch (data.Type)
        {
            case ObjectiveType.Objects_Session:
            case ObjectiveType.Objects_NoDestroy:
                // Both types count only within one session.
                m_bSession = true;
                break;
        }
    }

    public override void ProcessData(ObjectiveData data)
    {
        // The no-destroy type records the destruction but never counts it.
        if (Parameters.Type != ObjectiveType.Objects_NoDestroy)
        {
            UpdateCount(1);
        }
        m_bCalled = true;
    }

    public override void SetSession(bool bStart, bool bGameOver, bool bSave)
    {
        if (Parameters.Type != ObjectiveType.Objects_NoDestroy)
        {
            base.SetSession(bStart, bGameOver, bSave);
        }
        else if (bStart)
        {
            m_bCalled = false;
        }
        else if (!m_bCalled)
        {
            // With no ArenaManager in the scene, the no-destroy objective cannot complete this
            // session.
            ArenaManager pArena = GameObject.FindObjectOfType(typeof(ArenaManager)) as ArenaManager;
            if (pArena == null)
            {
                return;
            }

            // Both conditions are needed: a won survival arena, for example, does not complete it.
            if (pArena.GetArenaType() == ArenaManager.ArenaType.KNOCKOUT && pArena.IsVictory)
            {
                Completed(false);
            }
        }

    }

    public static bool DrawInspectorFields(ObjectiveManager manager, ObjectiveDesc objective)
    {
        return false;
    }

    public static void InitializeInspectorData(ObjectiveDesc objective)
    {
        objective.GenericData = new string[] { "0" };
    }

    public static ObjectiveData SendData(string sName)
    {
        ObjectiveData data;
        data = new ObjectiveData();

        data.Type = typeof(DestroyObjectObj);
        data.GenericData = new string[] { sName };
        SendToManager(data);
        return data;
    }

}
