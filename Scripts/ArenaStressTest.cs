/*
 * Runs a stress test on top of ArenaManager by spawning waves of one minion type at the villain
 * spawn points and showing a live count of those minions on screen. Update waits until the game
 * state reports the player loaded, then finds the villain spawn locations and spawns the first
 * wave. After that, a countdown spawns a new wave every m_fWaveInterval seconds. Spawns raise
 * m_iMinionCount and matching deaths lower it, and StressTestDisplay writes the count into a
 * GUIText it creates on first use.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;

public class ArenaStressTest : ArenaManager
{
    public float m_fWaveInterval = 3.0f;
    public int m_iMinionsPerSpawnPoint = 1;
    
    protected string m_sMinionName;
    
    public string m_sFigName = "VG_Soldier_Melee";
    
    protected int m_iMinionCount = 0;
    private float m_fSpawnIntervalRemaining = 0;
    private GUIText m_stressTestDisplay = null;
    private GameState m_gamestate = null;

    void Awake()
    {
        // Copied once here, so changing m_sFigName after Awake does not change what Spawn or
        // RecordNPCDeath use.
        m_sMinionName = m_sFigName;
    }

    public override void Update()
    {
        if (m_bNeedInit 
            && GetGameState()
            && GetGameState().PlayerLoaded)
        {
            // Cleared first so this setup branch runs only once; FindVillainSpawnLocs has to come
            // before Spawn so SpawnVillain has locations to pick from.
            m_bNeedInit = false;
            FindVillainSpawnLocs();
            Spawn();
            StressTestDisplay();
            return;
        }

        // The countdown runs on every frame that does not take the setup branch, including frames
        // before the player has loaded.
        m_fSpawnIntervalRemaining -= Time.deltaTime;
        if (m_fSpawnIntervalRemaining <= 0)
        {
            // Reset to the full interval before Spawn is tried, so a wave dropped while paused
            // still waits a whole interval for the next one.
            m_fSpawnIntervalRemaining = m_fWaveInterval;
            Spawn();
            StressTestDisplay();
        }  
    }
    
    private void Spawn()
    {
        if (m_gamestate == null)
            Utils.GetGameState(out m_gamestate);

        if (m_gamestate && m_gamestate.IsPaused())
            return;

        // Spawn
        int numToSpawn = m_iMinionsPerSpawnPoint * VillainSpawnCount;
        // One ArenaEnemy holding only the minion name is reused for every spawn attempt in the
        // wave.
        ArenaEnemy thisEnemy = new ArenaEnemy();
        thisEnemy.m_sEnemyName = m_sMinionName;
        Debug.Log("st name:" + thisEnemy.EnemyName);

        // Makes m_iMinionsPerSpawnPoint times VillainSpawnCount attempts, e.g. 2 per point and 5
        // points give 10; only attempts that SpawnVillain reports as placed raise m_iMinionCount.
        for (; numToSpawn > 0; numToSpawn--)
            if (SpawnVillain(thisEnemy))
            {
                if (m_bDebug)
                    Debug.Log("Spawning mc:" + m_iMinionCount + " needed:" + numToSpawn);
                m_iMinionCount += 1;
            }
    }

    private void StressTestDisplay()
    {
        if (m_stressTestDisplay == null)
        {
            var stdisplay = new GameObject("stressTest_display");
            // Created on first use; a GUIText reads its transform's x and y as screen fractions,
            // so (0.004, 0.9) with an upper-left anchor puts the text near the top-left corner.
            m_stressTestDisplay = stdisplay.AddComponent("GUIText") as GUIText;

            m_stressTestDisplay.transform.Translate(0.004f, 0.9f, 0);
            m_stressTestDisplay.anchor = TextAnchor.UpperLeft;
        }

        if (m_stressTestDisplay)
        {
            var info = "Enemies on the map: " + m_iMinionCount;
            m_stressTestDisplay.text = info;
        }
    }

    public override int RecordNPCDeath(string sName, bool bCountKillForScore = true)
    {
        if (m_bDebug)
            Debug.Log("Stress Test RecordNPCDeath for" + sName + " " + m_iMinionCount);
        // Keeps the text before the first '(', e.g. "VG_Soldier_Melee(Clone)" gives
        // "VG_Soldier_Melee", so instance names with a suffix still match.
        string[] split = sName.Split(new char[] { '(' });
        // The test is whether the minion name contains that prefix, so any NPC whose prefix is a
        // substring of the minion name also lowers the count.
        if (m_sMinionName != null && m_sMinionName.Contains(split[0]))
            m_iMinionCount--;

        return 0;
    }
    
    
} // ArenaStressTest
