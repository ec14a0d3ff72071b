/*
 * Completes when a chosen character finishes a won knockout match on the right difficulty with at
 * least a set number of clicks remaining. At match start, SetSession sets m_bValid from the
 * difficulty and the player's figure. Any ProcessData report naming another character clears it,
 * and at match end SetSession checks the remaining conditions. m_bValid is also saved and loaded
 * as 'True'/'False' text.
 */
using UnityEngine;


public class HeroEndMatchObj : Objective {

    private const int PARAM_CHARACTER = 0;
    private const int PARAM_CLICKS = 1;
    private const int PARAM_DIFFICULTY = 2;

    private const int DATA_CHARACTER = 0;

    private GameState m_state;
    public bool m_bValid;
    private ArenaManager m_arena;

	public HeroEndMatchObj()
	{
	}

    public override void Load(string sProperty)
    {
        string sData = PlayerPrefs.GetString(sProperty);
        if(!string.IsNullOrEmpty(sData))
        {
            m_bValid = bool.Parse(sData);
        }
    }

    public override void Save(string sProperty)
    {
        PlayerPrefs.SetString(sProperty, m_bValid.ToString());
    }

    public override void SetSession(bool bStart, bool bGameOver, bool bSave)
    {
        if (bStart)
        {
            m_state = GameObject.FindObjectOfType(typeof(GameState)) as GameState;
            m_arena = GameObject.FindObjectOfType(typeof(ArenaManager)) as ArenaManager;
            // Without a GameState, the flag keeps its previous or loaded value.
            if (m_state != null)
            {
                m_bValid = CheckValidDifficulty(m_arena, Parameters[PARAM_DIFFICULTY]) &&
                           m_state.PlayerInfo.Prefab == Parameters[PARAM_CHARACTER];
            }
        }
        else
        {
            // Clicks compare inclusively: with the default parameter of 6, six or more clicks
            // remaining completes the objective and five does not.
            if (m_bValid && 
                m_arena.GetArenaType() == ArenaManager.ArenaType.KNOCKOUT && 
                m_arena.IsVictory && 
                m_state.PlayerChar.GetComponent<FigureBase>().GetClicksRemaining() >= int.Parse(Parameters[PARAM_CLICKS]))
            {
                Completed(false);
            }
        }
    }

    public override void ProcessData(ObjectiveData data)
    {
        // Any report for a different character clears the flag until the next match start
        // recomputes it.
        if(data[DATA_CHARACTER] != Parameters[PARAM_CHARACTER])
        {
            m_bValid = false;
        }
    }

    public static bool DrawInspectorFields(ObjectiveManager manager, ObjectiveDesc objective)
    {
        return false;
    }

    public static void InitializeInspectorData(ObjectiveDesc objective)
    {
        objective.GenericData = new string[] { string.Empty, "6", Objective.Difficulty.Any.ToString() };
    }

    public static ObjectiveData SendData(string sCharacter)
    {
        ObjectiveData data;
        data = new ObjectiveData();

        data.Type = typeof(HeroEndMatchObj);

        data.GenericData = new string[] { sCharacter };

        SendToManager(data);
        return data;
    }
}
