/*
 * Tracks, per character name, which of three build slots has been used, and at match end completes
 * the objective if the player won and any tracked character has all three slots marked. Slots are
 * marked in two ways: ProcessData marks one from data sent through SendData, and Update marks the
 * player's and ally's current builds once per fresh session. Save stores the list in PlayerPrefs
 * and Load rebuilds it. SetSession must run at match start so that m_state is found before Update
 * or the end-of-match check reads it.
 */
using System.Collections.Generic;
using UnityEngine;

/*
         * Class: 	BuildObj
         * Desc:	This class tracks which of the three builds each character
         *          has used. It completes when a match is won and a tracked
         *          character has used all three builds.
         * Params:  (0) the character to track; empty means any character.
         *          
         *          Build_Match_Character - the tracked builds are cleared
         *              at the start of every match.
         *          
         */
public class BuildObj : Objective {

    private const int PARAM_CHARACTER = 0;

    /// <summary>
    /// Positions inside ObjectiveData, as SendData packs them: the character name first, then the
    /// build slot.
    /// </summary>
    private const int DATA_CHARACTER = 0;
    private const int DATA_BUILD = 1;

    [System.Serializable]
    public class CharDef
    {
        public string Name;
        /// <summary>
        /// Holds three entries, one per build slot, indexed by the build index reported for the
        /// figure.
        /// </summary>
        public bool[] BuildsUsed;
    }
    private GameState m_state;
    public List<CharDef> m_characters;
    /// <summary>
    /// Starts true so Update does nothing until SetSession begins a fresh, non-resumed session.
    /// Update sets it back after one recording, so each session records the starting builds only
    /// once.
    /// </summary>
    private bool m_bInit = true;


    public BuildObj()
    {

    }

    void Update()
    {
        // Waits until both the player and the ally figures exist, so a match with no ally never
        // reaches this recording step.
        if(!m_bInit && m_state.PlayerChar != null && m_state.AllyChar != null)
        {
            if (IsTracked(m_state.PlayerInfo.Prefab))
            {
                CharDef def = GetCharacter(m_state.PlayerInfo.Prefab);
                // GetCurrentBuildIndex is used directly as the array index, so it must be 0, 1 or
                // 2.
                def.BuildsUsed[m_state.PlayerChar.GetComponent<FigureBase>().GetCurrentBuildIndex()] = true;
            }
            if (IsTracked(m_state.AllyInfo.Prefab))
            {
                CharDef def = GetCharacter(m_state.AllyInfo.Prefab);
                def.BuildsUsed[m_state.AllyChar.GetComponent<FigureBase>().GetCurrentBuildIndex()] = true;
            }
            m_bInit = true;
        }
    }

    public override void Load(string sProperty)
    {
        // The list is replaced even when nothing is stored, so a missing key leaves an empty list
        // rather than null.
        m_characters = new List<CharDef>();
        string sData = PlayerPrefs.GetString(sProperty, string.Empty);
        if (string.IsNullOrEmpty(sData))
        {
            return;
        }

        // Each character is stored as one record such as 'Name,True,False,True' ended by '|'. The
        // trailing '|' leaves an empty last piece, which is skipped below.
        string[] characters = sData.Split('|');
        foreach (string info in characters)
        {
            if(string.IsNullOrEmpty(info))
            {
                continue;
            }
            string[] array = info.Split(',');
            CharDef def = new CharDef();
            def.BuildsUsed = new bool[3];
            def.Name = array[0];
            // bool.Parse accepts the 'True'/'False' text that Save writes.
            def.BuildsUsed[0] = bool.Parse(array[1]);
            def.BuildsUsed[1] = bool.Parse(array[2]);
            def.BuildsUsed[2] = bool.Parse(array[3]);
            m_characters.Add(def);
        }

    }

    public override void Save(string sProperty)
    {
        string sData = string.Empty;
        if (m_characters != null)
        {
            foreach (CharDef character in m_characters)
            {
                // Concatenating a bool gives 'True' or 'False', which Load reads back.
                sData += character.Name + "," + character.BuildsUsed[0] + "," + character.BuildsUsed[1] + "," + character.BuildsUsed[2] + "|";
            }
        }

        PlayerPrefs.SetString(sProperty, sData);
    }

    public override void SetSession(bool bStart, bool bGameOver, bool bSave)
    {
        if (bStart)
        {
            m_state = (GameState)GameObject.FindObjectOfType(typeof(GameState));
            // bSave marks a resumed session. Only a fresh session re-arms Update and, for the
            // per-match type, forgets builds recorded in earlier matches.
            if (!bSave)
            {
                {
                    m_bInit = false;
                    if (Parameters.Type == ObjectiveType.Build_Match_Character)
                    {
                        m_characters.Clear();
                    }
                }
            }
        }
        else
        {
            foreach (CharDef character in m_characters)
            {
                // One fully built character is enough, and the return keeps Completed to a single
                // call per match end.
                if (m_state.IsPlayerVictory && character.BuildsUsed[0] && character.BuildsUsed[1] && character.BuildsUsed[2])
                {
                    Completed(false);
                    return;
                }
            }
        }
    }

    public override void AutoComplete()
    {
        if (m_characters == null)
        {
            return;
        }

        // Marks every slot of the characters already in the list. Characters not yet seen are not
        // added, and nothing here calls Completed.
        foreach (CharDef character in m_characters)
        {
            character.BuildsUsed[0] = true;
            character.BuildsUsed[1] = true;
            character.BuildsUsed[2] = true;
        }
    }

    public override void ProcessData(ObjectiveData data)
    {
        // When a character parameter is set, data for any other character is dropped.
        if (!string.IsNullOrEmpty(Parameters[PARAM_CHARACTER]) &&
            data[DATA_CHARACTER] != Parameters[PARAM_CHARACTER])
        {
            return;
        }

        CharDef def = GetCharacter(data[DATA_CHARACTER]);
        // The slot text is parsed to an int and used as an index into the three-entry array.
        def.BuildsUsed[int.Parse(data[DATA_BUILD])] = true;
    }

    /// <summary>
    /// True when the character parameter is empty or matches the name with the ally suffix removed.
    /// </summary>
    private bool IsTracked(string sName)
    {
        string sTracked = Parameters[PARAM_CHARACTER];
        if (string.IsNullOrEmpty(sTracked))
        {
            return true;
        }
        // Everything from the suffix onward is dropped, so 'Hero_ally(Clone)' compares as 'Hero'.
        int iIndex = sName.IndexOf("_ally(Clone)");
        if (iIndex > -1)
        {
            sName = sName.Remove(iIndex);
        }
        return sName == sTracked;
    }

    private CharDef GetCharacter(string sName)
    {
        // Uses the same suffix stripping as IsTracked, so the player and ally instances of a
        // character share one entry. An unknown name gets a new entry with all three slots false.
        int iIndex = sName.IndexOf("_ally(Clone)");
        if(iIndex > -1)
        {
            sName = sName.Remove(iIndex);
        }

        foreach (CharDef character in m_characters)
        {
            if (character.Name == sName)
            {
                return character;
            }
        }

        CharDef def = new CharDef();
        def.Name = sName;
        def.BuildsUsed = new bool[3];
        m_characters.Add(def);
        return def;
    }

    public static bool DrawInspectorFields(ObjectiveManager manager, ObjectiveDesc objective)
    {
        return false;
    }

    public static void InitializeInspectorData(ObjectiveDesc objective)
    {
        // A single empty parameter means there is no character filter.
        objective.GenericData = new string[] { string.Empty };
    }

    public static ObjectiveData SendData(string sCharacter, int iBuildSlot)
    {
        ObjectiveData data;
        data = new ObjectiveData();

        data.Type = typeof(BuildObj);
        // The build slot travels as text and is parsed back in ProcessData.
        data.GenericData = new string[] { sCharacter, iBuildSlot.ToString() };
        SendToManager(data);
        return data;
    }
}
