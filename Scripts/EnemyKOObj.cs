/*
 * Counts enemy KOs reported through SendData, with the objective type choosing which KOs count:
 * non-boss, boss, KOs made while the player side is undamaged, or one-shot KOs. At match start,
 * SetSession decides once whether the arena's map and difficulty meet the parameters, and
 * ProcessData drops every report while either check fails. An optional enemy type parameter
 * narrows counting to one enemy. RequiredMap and RequiredBoss expose the map and enemy parameters.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * Class: 	EnemyKOObj
 * Desc:	This class counts enemy KOs - minions, bosses, quick minion KOs
 *          or single attack KOs, depending on the objective type.
 *          Please note:  this cannot have fractional count goals!
 * Params:  iGoal:  (0) Total amount needing to KO to complete object.
 *                  Survival -   (1): default set to 0 if not included, otherwise
 *                              specific to entering arena.
 *                  King of Hill -   (4): default set to 0 if not included, otherwised
 *                              specific to KOTH setting entering arena.
 * */
public class EnemyKOObj : CountObjective {

    /// <summary>
    /// Positions inside ObjectiveData, matching the order in which SendData packs them.
    /// </summary>
    private const int ID = 0;
    private const int ISBOSS = 1;
    private const int HASHIT = 2;
    private const int ONESHOT = 3;

    /// <summary>
    /// Parameter positions do not follow declaration order: type sits at 3 and the KOTH map at 4,
    /// matching the five-entry array built in InitializeInspectorData.
    /// </summary>
    private const int PARAM_GOAL = 0;
    private const int PARAM_SURVIVAL = 1;
    private const int PARAM_KOTH = 4;
    private const int PARAM_DIFFICULTY = 2;
    private const int PARAM_TYPE = 3;

    /// <summary>
    /// Both start true and are recomputed at each match start.
    /// </summary>
    private bool m_bRightType = true;
    private bool m_bRightDifficulty = true;

    private static int m_iAttackCount;
    private GameState m_state;

    public EnemyKOObj()
	{
	}

    protected override void SetParameters(ObjectiveDesc data)
    {
        base.SetParameters(data);

        m_iGoal = int.Parse(data.GenericData[PARAM_GOAL]);

        // Quick minion KOs count within a single match, so this type turns on the base class's
        // per-session reset and end-of-match check.
        if (data.Type == ObjectiveType.Total_Quick_Minion_KO)
        {
            m_bSession = true;
        }
    }

    public override void SetSession(bool bStart, bool bGameOver, bool bSave)
    {
        // The base class handles the per-session count reset and the end-of-match completion
        // first.
        base.SetSession(bStart, bGameOver, bSave);

        if (bStart)
        {
            ArenaManager pArena = (ArenaManager)GameObject.FindObjectOfType(typeof(ArenaManager));
            m_state = (GameState)GameObject.FindObjectOfType(typeof(GameState));
            m_bRightType = CheckValidMap(pArena, Parameters[PARAM_SURVIVAL], Parameters[PARAM_KOTH]);
            m_bRightDifficulty = CheckValidDifficulty(pArena, Parameters[PARAM_DIFFICULTY]);
        }
    }

    public override void ProcessData(ObjectiveData data)
    {
        if(!m_bRightType || !m_bRightDifficulty)
        {
            return;
        }

        // KOed enemies report their instance name, so the type parameter gets '(Clone)' appended:
        // a parameter 'Grunt' matches only 'Grunt(Clone)'.
        if (!string.IsNullOrEmpty(Parameters[PARAM_TYPE]) && 
            data[ID] != Parameters[PARAM_TYPE] + "(Clone)")
        {
            return;
        }

        // Any objective type not listed falls through without counting.
        switch (Parameters.Type)
        {
            case ObjectiveType.Total_Minion_KO:
                if (!bool.Parse(data[ISBOSS]))
                {
                    UpdateCount(1);
                }
                break;
            case ObjectiveType.Total_Boss_KO:
                if (bool.Parse(data[ISBOSS]))
                {
                    UpdateCount(1);
                }
                break;
            case ObjectiveType.Total_Quick_Minion_KO:
                // Counts only if neither the player nor a present ally has taken damage. Matches
                // without an ally check the player alone.
                if (!m_state.PlayerChar.GetComponent<AI_Base>().HasTakenDamage &&
                    (m_state.AllyChar == null || !m_state.AllyChar.GetComponent<AI_Base>().HasTakenDamage))
                {
                    UpdateCount(1);
                }
                break;
			case ObjectiveType.Single_Attack_KO:
				// Only the one-shot flag is read for this type; the boss flag is not checked.
				if(bool.Parse(data[ONESHOT]))
				{
					UpdateCount(1);
				}
				break;
		}
    }

    public static bool DrawInspectorFields(ObjectiveManager manager, ObjectiveDesc objective)
    {
        return false;
    }

    public static void InitializeInspectorData(ObjectiveDesc objective)
    {
        // Five entries make every parameter index up to 4 exist. Difficulty defaults to Any.
        objective.GenericData = new string[]{ "0", string.Empty, string.Empty, string.Empty, string.Empty };
        objective[PARAM_GOAL] = "0";
        objective[PARAM_SURVIVAL] = string.Empty;
        objective[PARAM_KOTH] = string.Empty;
        objective[PARAM_TYPE] = string.Empty;
        objective[PARAM_DIFFICULTY] = Objective.Difficulty.Any.ToString();
    }

    public static ObjectiveData SendData(string sId, bool bBoss, bool bHitFriendly, bool bOneShot = false)
    {
        ObjectiveData data;
        data = new ObjectiveData();

        data.Type = typeof(EnemyKOObj);
        data.GenericData = new string[] {sId, bBoss.ToString(), bHitFriendly.ToString(), bOneShot.ToString()};
        SendToManager(data);
        return data;
    }

    public static void StartAttack()
    {
    }


    public override string[] RequiredMap()
    {
        List<string> list = new List<string>();

        // The Length checks let shorter parameter arrays work. An empty result means no map is
        // required.
        if (Parameters.Length > PARAM_SURVIVAL && !string.IsNullOrEmpty(Parameters[PARAM_SURVIVAL]))
        {
            list.Add(Parameters[PARAM_SURVIVAL]);
        }

        if (Parameters.Length > PARAM_KOTH && !string.IsNullOrEmpty(Parameters[PARAM_KOTH]))
        {
            list.Add(Parameters[PARAM_KOTH]);
        }

        return list.ToArray();
    }


    public override string[] RequiredBoss()
    {
        // Without an enemy type, the base class answer is used. Otherwise the type name is
        // returned without the '(Clone)' suffix.
        if (string.IsNullOrEmpty(Parameters[PARAM_TYPE]))
        {
            return base.RequiredBoss();
        }
        return new string[] { Parameters[PARAM_TYPE] };
    }
}
