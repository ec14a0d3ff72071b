/*
 * Counts boss defeats toward a goal. A defeat counts only when the hero and ally match the
 * parameters, the arena map and difficulty match, and the defeated boss matches the boss parameter
 * or that parameter is empty. SetSession sets map and difficulty validity at match start, while
 * hero validity is rechecked on every report. RequiredHero, RequiredAlly and RequiredBoss expose
 * the same parameters. When order does not matter, either named figure may fill either slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class HeroBossDefeatObj : CountObjective {

    /// <summary>
    /// Positions in the eight-entry parameter array built by InitializeInspectorData. Only HERO and
    /// BOSS are also used as positions in incoming data.
    /// </summary>
    private const int HERO = 0;
    private const int BOSS = 1;
    private const int ALLY = 2;
    private const int ORDER_MATTERS = 3;
    private const int GOAL = 4;
    private const int SURVIVAL = 5;
    private const int KOTH = 6;
    private const int DIFFICULTY = 7;
    public bool m_bValidHero;
    public bool m_bValidMap;
    public bool m_bValidDifficulty;

	public HeroBossDefeatObj()
	{
	}

    
    protected override void SetParameters(ObjectiveDesc data)
    {
        base.SetParameters(data);

        m_iGoal = int.Parse(data[GOAL]);
    }

    public override void ProcessData(ObjectiveData data)
    {
        // Parameters[ORDER_MATTERS] must hold 'true' or 'false' text, or bool.Parse throws.
        m_bValidHero = CheckValidHero(Parameters[HERO], Parameters[ALLY], bool.Parse(Parameters[ORDER_MATTERS]));

        if (!m_bValidHero || 
            !m_bValidMap || 
            !m_bValidDifficulty)
        {
            return;
        }

        // An empty boss parameter accepts any boss.
        bool bValid = Parameters.GenericData[BOSS] == string.Empty;
        if (!bValid)
        {
            string lhs = data[BOSS];
            // Instance names carry '(Clone)'. Everything from it onward is dropped, so
            // 'Villain(Clone)' compares as 'Villain'.
            int iIndex = lhs.IndexOf("(Clone)");
            if (iIndex > -1)
            {
                lhs = lhs.Remove(iIndex);
            }

            bValid = lhs == Parameters.GenericData[BOSS];
        }

        if (bValid)
        {
            UpdateCount(1);
        }
    }

    public override void SetSession(bool bStart, bool bGameOver, bool bSave)
    {
        base.SetSession(bStart, bGameOver, bSave);

        if (bStart)
        {
            ArenaManager pArena = (ArenaManager)GameObject.FindObjectOfType(typeof(ArenaManager));

            m_bValidMap = CheckValidMap(pArena, Parameters[SURVIVAL], Parameters[KOTH]);
            m_bValidDifficulty = CheckValidDifficulty(pArena, Parameters[DIFFICULTY]);
        }
    }


    public static bool DrawInspectorFields(ObjectiveManager manager, ObjectiveDesc objective)
    {
        return false;
    }

    public static void InitializeInspectorData(ObjectiveDesc objective)
    {
        objective.GenericData = new string[] { string.Empty, string.Empty, string.Empty, "true", "1", string.Empty, string.Empty, string.Empty };
        objective[HERO] = string.Empty;
        objective[BOSS] = string.Empty;
        objective[ALLY] = string.Empty;
        objective[ORDER_MATTERS] = "true";
        objective[GOAL] = "1";
        objective[SURVIVAL] = string.Empty;
        objective[KOTH] = string.Empty;
        objective[DIFFICULTY] = Objective.Difficulty.Any.ToString();
    }

    public static ObjectiveData SendData(string sHero, string sAlly, string sBoss)
    {
        ObjectiveData data;
        data = new ObjectiveData();

        data.Type = typeof(HeroBossDefeatObj);

        // The boss goes at index 1 so it lines up with BOSS as read in ProcessData.
        data.GenericData = new string[]{ sHero, sBoss };

        SendToManager(data);
        return data;
    }


    public override string[] RequiredHero()
    {
        // With order fixed, the hero slot takes exactly the hero parameter. Otherwise both names
        // are offered for it.
        if (bool.Parse(Parameters[ORDER_MATTERS]))
        {
            return new string[] { Parameters.GenericData[HERO] };
        }
        return new string[] { Parameters.GenericData[HERO], Parameters.GenericData[ALLY] };
    }

    public override string[] RequiredAlly()
    {
        if (bool.Parse(Parameters[ORDER_MATTERS]))
        {
            return new string[] { Parameters.GenericData[ALLY] };
        }
        return new string[] { Parameters.GenericData[HERO], Parameters.GenericData[ALLY] };
    }


    public override string[] RequiredBoss()
    {
        return new string[] { Parameters.GenericData[BOSS] };
    }
}
