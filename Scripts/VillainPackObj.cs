using System.Collections.Generic;
using UnityEngine;

/// <summary> Objective for defeating villain packs </summary>
public class VillainPackObj : Objective
{
    private const int PARAM_HERO1 = 0;
    private const int PARAM_HERO2 = 1;
    private const int PARAM_HERO3 = 2;
    private const int PARAM_DIFFICULTY = 3;
	private const int PARAM_SURVIVAL = 4;
	private const int DATA_BOSS = 0;    // index in data with dying boss name

    private bool m_bRightMap;
    private bool m_bRightDifficulty;
    private ArenaManager m_arena;
    private GameState m_state;

    public bool[] m_heroDefeats;    // hero defeated

    /// <summary> Constructor </summary>
    public VillainPackObj() {}

    /// <summary> Loads progress </summary>
    public override void Load( string sProperty )
    {
        // Always allocated before reading, so a missing or partial save leaves the unread slots
        // false.
        m_heroDefeats = new bool[3];
        string sData = PlayerPrefs.GetString( sProperty, string.Empty );
        if ( string.IsNullOrEmpty( sData ))
            return;
        // Saved format is three "|"-separated bools such as "True|False|True"; extra fields are
        // ignored and an unparsable field loads as false.
        string [] data = sData.Split('|');
        for( int i = 0; i < data.Length && i < m_heroDefeats.Length; ++i )
        {
            try{ m_heroDefeats[i] = bool.Parse(data[i]);}
            catch { m_heroDefeats[i] = false; }
        }
    }

    /// <summary> Save progress </summary>
    public override void Save( string sProperty )
    {
        // Without this check Save would index a null array when called before Load or session
        // start.
        if( m_heroDefeats != null )
            PlayerPrefs.SetString( sProperty, m_heroDefeats[0] + "|" + m_heroDefeats[1] + "|" + m_heroDefeats[2] );
    }

    /// <summary> Clear the progress </summary>
    public override void SetSession( bool bStart, bool bGameOver, bool bSave )
    {
        if ( bStart )
        {
            if ( m_heroDefeats == null )
                m_heroDefeats = new bool[3];
            m_arena = Object.FindObjectOfType(typeof(ArenaManager)) as ArenaManager;
            m_state = Object.FindObjectOfType(typeof(GameState)) as GameState;

            // Map and difficulty are checked once at session start; both flags gate ProcessData
            // and completion for the whole session.
            m_bRightDifficulty = CheckValidDifficulty( m_arena, Parameters[ PARAM_DIFFICULTY ] );
            // The empty string is passed because no session data exists yet at start.
            m_bRightMap = CheckValidMap( m_arena, Parameters[ PARAM_SURVIVAL ], string.Empty );     // empty as session not started
        }
        else
        {
            // wrong map/dif
            if ( !m_bRightDifficulty || !m_bRightMap )
                return;

            // all heroes defeated, and round over
			if ( !m_arena.IsVictory )
				return;

            // check for completion
            switch( Parameters.Type )
            {
                // Any villain pack completes on any victorious session on the right map and
                // difficulty, whatever the defeat flags hold.
                case ObjectiveType.Villain_Pack_Any:
                    Completed( false ); 
                    break;

                case ObjectiveType.Villain_Pack_Single:
                case ObjectiveType.Villain_Pack_Trio:
                    {
                        // all boxes checked, we're done
                        if ( m_heroDefeats[0] && m_heroDefeats[1] && m_heroDefeats[2] )
                            Completed( false );
                    }
                    break;
            }
        }
    }

    /// <summary> sets progress based on params </summary>
    public override void AutoComplete()
    {
        // set the items we need
        if(m_heroDefeats != null && m_heroDefeats.Length > 0)
        {
            m_heroDefeats[0] = true;
            m_heroDefeats[1] = true;
            m_heroDefeats[2] = true;
        }
        base.AutoComplete();
    }

    /// <summary> Updates objectives data with event data </summary>
    /// <param name="data"> custom data pushed by the event </param>
    public override void ProcessData(ObjectiveData data)
    {
        if (!m_bRightMap || !m_bRightDifficulty)
            return;

        // Always no if dying boss is the 'wrong' hero
        string sBoss = m_state.PlayerInfo.Prefab;
        // The name compared is the current player's prefab, not the name in the event data, so a
        // Single objective only counts while playing as its first hero.
        if (Parameters.Type == ObjectiveType.Villain_Pack_Single && sBoss != Parameters[PARAM_HERO1])
            return;

        // one of the trio has bit the dust
        if (Parameters.Type == ObjectiveType.Villain_Pack_Trio)
        {
            // Trio sets the flag of whichever listed hero matches; a prefab matching none leaves
            // the flags unchanged.
            if (sBoss == Parameters[PARAM_HERO1])
                m_heroDefeats[0] = true;
            else if (sBoss == Parameters[PARAM_HERO2])
                m_heroDefeats[1] = true;
            else if (sBoss == Parameters[PARAM_HERO3])
                m_heroDefeats[2] = true;
        }

        // INTENTIONAL: this will also mean 'any' villain defeat
        //              at which case, find the first boolean still unset and set it
        else if (!m_heroDefeats[0])
            m_heroDefeats[0] = true;
        else if (!m_heroDefeats[1])
            m_heroDefeats[1] = true;
        else if (!m_heroDefeats[2])
            m_heroDefeats[2] = true;
    }

    /// <summary> Draws ugly unity ui for editing parameters </summary>
    /// <param name="objective"> objective to edit </param>
    /// <returns> true if changes were made </returns>
    static public bool DrawInspectorFields(ObjectiveManager manager, ObjectiveDesc objective)
    {
        // no other parameters
        return false;
    }

    /// <summary> Initializes inspector data </summary>
    /// <param name="desc"> objective we want to initialize the data of </param>
    static public void InitializeInspectorData(ObjectiveDesc objective)
    {
        objective.GenericData = new string[5];
        objective[PARAM_HERO1] = string.Empty;
        objective[PARAM_HERO2] = string.Empty;
        objective[PARAM_HERO3] = string.Empty;
        objective[PARAM_SURVIVAL] = string.Empty;
        // Slot 3 holds difficulty and defaults to Any; the hero slots and the survival map slot
        // start empty.
        objective[PARAM_DIFFICULTY] = Difficulty.Any.ToString();
    }

    /// <summary> Send objective update </summary>
    /// <param name="sBoss"> character prefab of boss </param>
    static public ObjectiveData SendData(string  sBoss)
    {
        ObjectiveData data = new ObjectiveData();
        data.Type = typeof(VillainPackObj);
        data.GenericData = new string[1];
        data.GenericData[DATA_BOSS] = sBoss;
        Objective.SendToManager(data);
        return data;
    }

    /// <summary> List heroes player may need to play as to achieve this objective </summary>
    public override string[]RequiredHero()
    {
        List<string> heroes = new List<string>();
        // Empty hero slots are skipped, so the result can hold zero to three names.
        if (!string.IsNullOrEmpty(Parameters[PARAM_HERO1]))
            heroes.Add(Parameters[PARAM_HERO1]);
        if (!string.IsNullOrEmpty(Parameters[PARAM_HERO2]))
            heroes.Add(Parameters[PARAM_HERO2]);
        if (!string.IsNullOrEmpty(Parameters[PARAM_HERO3]))
            heroes.Add(Parameters[PARAM_HERO3]);
        return heroes.ToArray();
    }

    /// <summary> List maps player may need to play as to achieve this objective </summary>
    public override string[] RequiredMap()
    {
		// An empty survival slot means no map requirement, returned as an empty array rather than
		// null.
		if(string.IsNullOrEmpty(Parameters[PARAM_SURVIVAL]))
			return new string[0];
		string [] map = { Parameters[PARAM_SURVIVAL] };
        return map;
    }
}
