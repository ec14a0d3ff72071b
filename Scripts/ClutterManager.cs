/*
 * Places arena blocker objects at random spots inside a rotating set of FriendlyStart zones.
 * SpawnClutterWave makes five placements, each taking the next zone in round-robin order, picking
 * a random point inside it and keeping that point only if a tile lies under it. Vector3.zero is
 * the failure value throughout, so a real point at the origin counts as a failed pick. The caller
 * fills m_clutterZones and m_iZoneCount; this class never sets them.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;

public class ClutterManager
{
    public FriendlyStart[] m_clutterZones;
    public int m_iZoneCount;

    public int m_iCurrZoneIndex = 0;
    
    public bool m_bDebug = false;

    public int m_iMaxZones = 4;
    public int MaxZones { get { return m_iMaxZones; } set { m_iMaxZones = value; } }
    
    public int ZoneCount { get { return m_iZoneCount; } set { m_iZoneCount = value; } }

    public void SpawnClutterWave()
    {
        // Five placements per wave, each in the next zone: with two zones the order is 0, 1, 0, 1,
        // 0, and the index carries over into the next wave.
        for (int iClutterSpawnCount = 0;iClutterSpawnCount < 5;iClutterSpawnCount++)
        {
            FriendlyStart clutterZone = GetNextClutterZone();
            Vector3 vSpawnPos = FindSpawnPointInZone(clutterZone);
   
            // just try 1 more time, that should cover our bases
            if (vSpawnPos == Vector3.zero)
                vSpawnPos = FindSpawnPointInZone(clutterZone);
            
            if (vSpawnPos != Vector3.zero)
                SpawnObject(vSpawnPos);
            else
                Debug.LogWarning("ClutterManager failed to get good loc");
        }
    }

    protected FriendlyStart GetNextClutterZone()
    {
        FriendlyStart fsNextZone = null;
        if (m_bDebug)
            Debug.Log("GetNextSpawnLoc curr loc:" + m_iCurrZoneIndex + " total:" + m_iZoneCount);
        // An index past the end wraps back to the first zone; with no zones this returns null and
        // leaves the index alone.
        if (m_iCurrZoneIndex < m_iZoneCount)
        {
            fsNextZone = m_clutterZones[m_iCurrZoneIndex];
        }
        else
        {
            if (m_iZoneCount != 0)
            {
                m_iCurrZoneIndex = 0;
                fsNextZone = m_clutterZones[m_iCurrZoneIndex];
            }
        }
        
        // Advances past the zone just handed out, so m_iCurrZoneIndex names the zone to try next.
        if (fsNextZone != null)
            m_iCurrZoneIndex++;

        return fsNextZone;
    }
    
    protected Vector3 FindSpawnPointInZone(FriendlyStart fsClutterZone)
    {
        Vector3 vGoodPos = Vector3.zero;
        if (fsClutterZone != null)
        {
            vGoodPos = FindRandomPoint(fsClutterZone);
            // Up to two random points are tried per call, and SpawnClutterWave calls this twice,
            // so one placement gets at most four tries.
            if (!Utils.IsTileAt(vGoodPos, 10.0f))
            {
                // try once more
                vGoodPos = FindRandomPoint(fsClutterZone);
            }
            else
            {
                return vGoodPos;
            }
        }
        else
            Debug.LogWarning("ClutterManager::FindSpawnPOintInZone zone was bad");
        
       // Reached after a second try or a null zone; any point with no tile under it becomes the
       // zero failure value.
       if (!Utils.IsTileAt(vGoodPos, 10.0f))
       {
            vGoodPos = Vector3.zero;
       }
        
        return vGoodPos;
    }
            
    protected Vector3 FindRandomPoint(FriendlyStart fsZone)
    {
        Vector3 vZonePos = fsZone.gameObject.transform.position;
        // The half extents leave out one square on each axis, e.g. m_fDrawX 10 and m_fSquareSize 2
        // give offsets within ±4 of the zone center; the height stays at the zone's.
        float fExtentWidth = (fsZone.m_fDrawX - fsZone.m_fSquareSize ) / 2.0f;
        float fExtentHeight = (fsZone.m_fDrawZ - fsZone.m_fSquareSize ) / 2.0f;
        
        vZonePos.x += UnityEngine.Random.Range(-fExtentWidth, fExtentWidth); // center + offset
        vZonePos.z += UnityEngine.Random.Range(-fExtentHeight, fExtentHeight);
        
        return vZonePos;
    }
    
    protected void SpawnObject(Vector3 vLoc)
    {
        // Snaps the point to its tile center so blocks line up with the grid.
        vLoc = Utils.GetTileCenterPosition(vLoc);
        Quaternion pathRotation = Quaternion.identity;
        pathRotation.x = 270.0f;
        
        // If ResourceManager returns null, nothing is placed and no warning is logged.
        GameObject blockHolder = ResourceManager.RequestResource("Items/Blocker/arena_block");
                if (blockHolder != null)
                    blockHolder.transform.position = vLoc;
            
    }
}
