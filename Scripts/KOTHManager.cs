/*
 * Runs king-of-the-hill zones. Every KingOfTheHillEvent found at Awake goes into a list, and after
 * a short countdown the list is shuffled and the first zone is woken. ActivateNextZone puts the
 * current zone to sleep and wakes the next one. Past the last zone it either starts the arena
 * manager's victory state or wraps to the start, depending on m_bDontReuseZones. At most one zone
 * is awake at a time, the one indexed by m_iCurrentZone.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;


public class KOTHManager : UnityEngine.MonoBehaviour
{
    private KingOfTheHillEvent[] m_zones;

    /// <summary>
    /// Index into m_zones of the awake zone; it can equal m_iZoneCount once every zone has been
    /// used.
    /// </summary>
    private int m_iCurrentZone = 0;

    private bool m_bNeedInit = true;
    
    //The amount of time the intial zone stays active to allow for a countdown
    public float m_fCountdownTime = 2.0f;

    public bool m_bDontReuseZones = true;
    
    public int m_iZoneCount;
    public float m_fDrawSize = 1.5f;

    public string m_sIconName = "mfv_logo.jpg";
    
    public void Awake()
    {
        FindKOTHZones();
    }
    
    public void Update()
    {        
        // m_fCountdownTime itself counts down, so the inspector value changes during play; the
        // first zone wakes on the first frame it is at or below zero.
        if (m_fCountdownTime > 0)
        {
            m_fCountdownTime -= Time.deltaTime;
        }
        else if (m_bNeedInit)
        {
            m_bNeedInit = false;
            ShuffleZones();
            SetZoneActive(m_iCurrentZone);
        }
    }

    public bool ActivateNextZone()
    {
        SetZoneInactive(m_iCurrentZone);

        m_iCurrentZone++;

        // E.g. with three zones, leaving zone 2 makes the index 3; with reuse off this ends the
        // match and the index stays at 3, so the call below returns false.
        if (m_iCurrentZone >= m_iZoneCount)
        {
            if (m_bDontReuseZones)
            {
                if (Utils.GetArenaManager() && Utils.GetGameState())
                {
                    Utils.GetArenaManager().StartVictoryState(); //Match KOTH to VG victory
                    Utils.GetArenaManager().IsVictory = true;
                }
            }

            else
                m_iCurrentZone = 0;
        }

        // Returns false when no zone was woken, which happens at the end of a no-reuse run or when
        // there are no zones.
        return SetZoneActive(m_iCurrentZone);
    }
    
    private bool SetZoneInactive(int iZoneIndex)
    {
        // Out-of-range indices are ignored and reported as false instead of throwing.
        if (iZoneIndex >= m_iZoneCount || iZoneIndex < 0)
            return false;

        m_zones[iZoneIndex].Sleep();
        return true;
    }
    
    private bool SetZoneActive(int iZoneIndex)
    {
        if (iZoneIndex >= m_iZoneCount || iZoneIndex < 0)
            return false;

        m_zones[iZoneIndex].Wake();
        return true;
    }
    
    private void FindKOTHZones()
    {
        // Unity's FindObjectsOfType returns only active objects, so zones that are inactive at
        // Awake are never used.
        m_zones = FindObjectsOfType(typeof(KingOfTheHillEvent)) as KingOfTheHillEvent[];
        m_iZoneCount = m_zones.Length;
    }
    
    protected void ShuffleZones()
    {
        for (int i = m_iZoneCount - 1; i > 0; i--)
        {
            // The integer Random.Range excludes its upper bound, so slot i is always swapped with
            // an earlier slot, never with itself.
            int iRandom = UnityEngine.Random.Range(0,i);
            SwapZones(ref m_zones[i],ref m_zones[iRandom]);
        }
        
     	// After the shuffle, the zone nearest the player is moved to slot 0 so the first zone
     	// woken is the closest one; this step needs at least one zone.
     	GameObject player = Utils.GetGameState() != null ? Utils.GetGameState().PlayerChar : null;
        if (player)
        {
     	    Vector3 playerPos = player.transform.position;
     	    int nearestIndex = 0;
     	    float nearestDistance = Vector3.Distance(playerPos, m_zones[0].gameObject.transform.position);
    
            for (int i = 1; i < m_iZoneCount; i++)
            {
                float d = Vector3.Distance(playerPos, m_zones[i].gameObject.transform.position);
                if (d < nearestDistance)
                {
                    nearestIndex = i;
                    nearestDistance = d;
                }
            }
     	
            if (nearestIndex > 0)
     	        SwapZones(ref m_zones[0],ref m_zones[nearestIndex]);
     	}
    }
    
    protected void SwapZones(ref KingOfTheHillEvent first, ref KingOfTheHillEvent second)
    {
        KingOfTheHillEvent swapTemp = second;
        second = first;
        first = swapTemp;
    }
    
    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawCube(transform.position, new Vector3(m_fDrawSize * 0.8f, m_fDrawSize * 1.8f, m_fDrawSize * 0.8f));
        Gizmos.color = new UnityEngine.Color(1, 0, 0, 0.5f);
        Gizmos.DrawWireCube(transform.position, new Vector3(m_fDrawSize, m_fDrawSize * 2.0f, m_fDrawSize));

        if (m_sIconName.Length > 0)
        {
            // Unity looks the icon file up in the project's Gizmos folder.
            Gizmos.DrawIcon(transform.position, m_sIconName, true);
        }
        
    }
    
} // KOTHManager
