/*
 * Keeps an ordered list of arena levels, the index of the current one, and each level's share of
 * overall progress. Initialize must run before progress is requested, since it sets that share and
 * initializes each level. IncrementLevel steps through the levels and wraps to the first, and
 * GetUniqueEnemies merges the enemy sets of all levels.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using UnityEngine;

public class LevelPack : MonoBehaviour
{
    public ArenaLevel[] m_levels;
    protected int       m_iLevelIndex;
    protected float     m_fIncrement;

    // Return true if we wrapped
    public bool IncrementLevel()
    {
        // Past the last level the index returns to 0, and true tells the caller the pack wrapped.
        m_iLevelIndex++;
        if (m_iLevelIndex >= m_levels.Length)
        {
            m_iLevelIndex = 0;
            return true;
        }

        return false;
    }

    public void Initialize()
    {
        m_iLevelIndex = 0;
        // Each level's share of the whole, e.g. 4 levels give 0.25.
        m_fIncrement = 1.0f / m_levels.Length;

        // Initialize each level
        foreach (var level in m_levels)
        {
            level.Initialize();
        }
    }

    public ArenaLevel CurrentLevel
    {
        get { return m_levels[m_iLevelIndex]; }
    }

    public int MaxLevelIndex
    {
        // Returns the number of levels, which is one past the last valid index.
        get { return m_levels.Length; }
    }
    
    public int CurrentLevelNum
    {
        get { return m_iLevelIndex;}
    }

    public void SetLevelByIndex(int iIndex)
    {
        // There is no range check; CurrentLevel indexes with whatever is stored here.
        m_iLevelIndex = iIndex;
    }
    
    public float GetProgressPct(bool bRecovery, bool bIntermission)
    {
        // Do calculation whether recovery is enabled or not. Since recovery bonus will cause pass % to go above 100
        float fNextLevelIncrement = CurrentLevel.GetProgressPct(bIntermission) * m_fIncrement;
        // Completed levels plus the current level's fraction of its share, e.g. level index 2 of 4
        // at 0.5 gives 0.5 + 0.125 = 0.625.
        float fCurrentAmount = m_iLevelIndex / (float)m_levels.Length;
        return fCurrentAmount + fNextLevelIncrement;
    }

    public List<ArenaEnemy> GetUniqueEnemies()
    {
        Dictionary<string, ArenaEnemy> enemySet = new Dictionary<string, ArenaEnemy>();
        
        foreach (var levelFile in m_levels)
        {
            Dictionary<string, ArenaEnemy> levelEnemies = levelFile.GetUniqueEnemies();
            foreach (var i in levelEnemies)
            {
                // When several levels share a key, the entry from the earliest level is kept.
                if(!enemySet.ContainsKey(i.Key))
                    enemySet.Add(i.Key, i.Value);
            }
        }
        
        List<ArenaEnemy> result = new List<ArenaEnemy>(enemySet.Count);
        foreach (KeyValuePair<string, ArenaEnemy> i in enemySet)
        {
            result.Add(i.Value);
        }
        return result;
    }
}
