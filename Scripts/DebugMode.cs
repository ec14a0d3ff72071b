/*
 * Turns the arena into a test setup. It makes a GameState when the scene has none, makes the
 * player ignore damage once the player exists, and fills each wave with one dummy of every
 * distinct enemy in the level pack. Each NPC death lowers a counter, and when that counter reaches
 * zero the whole set is spawned again.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using UnityEngine;

public class DebugMode : ArenaManager
{
    public GameObject m_testFigureToUse = null;

    protected int m_iEnemies;
    protected bool m_bInit;

    public override void Start()
    {
        // The GameState is created before base.Start runs so the base setup finds one; the player
        // character defaults to "Ironman" unless a test figure is assigned, in which case that
        // object's name is used.
        if (FindObjectOfType(typeof(GameState)) == null)
        {
            GameObject gMap = new GameObject("Game State");
            GameState game_state = gMap.AddComponent<GameState>();
            if (m_testFigureToUse == null)
                game_state.PlayerCharName = "Ironman";
            else
                game_state.PlayerCharName = m_testFigureToUse.gameObject.name;
        }

        base.Start();
    }
    
    
    public override void Update()
    {
        base.Update();
        // m_fbPlayer can still be null for some frames, so the one-time damage switch waits until
        // it is set.
        if (!m_bInit && m_fbPlayer != null)
        {
            m_bInit = true;
            m_fbPlayer.IgnoreDamage = true;
        }
    }

    public override int RecordNPCDeath(string sName, bool bCountKillForScore= true)
    {
        // Every death counts here, whatever its name or score flag.
        m_iEnemies--;
        if (m_iEnemies <= 0)
            FillWave();

        return 0;
    }

    protected override void FillWave()
    {
        List<ArenaEnemy> enemies = GetLevelPack().GetUniqueEnemies();
        ArenaWave wave = m_currLevel.CurrentWave;
        
        Debug.Log("DebugMode >> FillWave >> " + enemies.Count);

        ShuffleVillainSpawnLocs();
        
        // Counts every listed enemy whether or not SpawnVillain placed it, and books all of them
        // against the wave's first enemy entry.
        m_iEnemies = 0;
        foreach (ArenaEnemy thisEnemy in enemies)
        {
            SpawnVillain(thisEnemy);
            wave.Enemies[0].CurrAlive += 1;
            wave.Enemies[0].CountInWave += 1;
            m_iEnemies++;
        }
    }
    
    protected override bool SpawnVillain(ArenaEnemy enemy)
    {
        String sPrefabPath;
        bool bIsBoss = enemy.IsBoss;
        if (bIsBoss)
            sPrefabPath = m_sBossPath + enemy.EnemyName;
        else
            sPrefabPath = m_sVillainPath + enemy.EnemyName;
        
        FriendlyStart oNextVillainSpawnLoc = GetNextVillainSpawnLoc();
        if (oNextVillainSpawnLoc != null)
        {
            Vector3 vLoc = oNextVillainSpawnLoc.GetStartLoc();
            Quaternion qRotation = oNextVillainSpawnLoc.GetStartRotation();

            GameObject go = Instantiate(Resources.Load(sPrefabPath), vLoc, qRotation) as GameObject;
            minion_ai thisChar = go.GetComponent<minion_ai>();
            // Spawned as unaware dummies; the extra click HP equals the level index, so the first
            // level adds none.
            thisChar.EnemyAware = false;
            thisChar.IsDummy = true;
            thisChar.PermClickHp += m_levelPack.CurrentLevelNum;
            return true;
        }
        
        return false;
    }
    
}
