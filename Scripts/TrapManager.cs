/*
 * Places traps on scene markers named "TrapSpawnLoc", working one NavMesh layer name at a time.
 * Initialize runs once: it collects up to m_iMaxTrapLocs markers and their distinct layer names
 * and sets those layers' costs to 1. It must run before the other public methods, since it creates
 * m_layerNames. InitLevel removes the previous traps and shuffles the order of the layer names.
 * Each InitWave takes the next layer name, raises that layer's path cost to 5, and spawns a trap
 * at every unused marker in that layer, marking each one used. Spawned traps stay in m_traps until
 * RemoveTraps destroys them and clears the used flags.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using System;
using UnityEngine;

public class TrapManager : UnityEngine.MonoBehaviour
{
    public bool m_bDebug = false;
    public string m_sTrapPath = "Items/Traps/";
        
    public LootTable m_trapTable;

    /// <summary>
    /// Every trap spawned since the last RemoveTraps, held here so it can be destroyed later.
    /// </summary>
    protected LinkedList<GameObject> m_traps = new LinkedList<GameObject>();

    /// <summary>
    /// Fixed at m_iMaxTrapLocs slots; only the first m_iTrapLocCount slots are filled.
    /// </summary>
    private FriendlyStart[] m_trapSpawnLocs;
    private BetterList<string> m_layerNames;


    private bool m_bNeedInit = true;
    
    /// <summary>
    /// Next position in m_layerNames for GetNextLayerName; InitLevel does not reset it, so it
    /// carries across levels.
    /// </summary>
    private int m_iLayerNameIndex;
    protected int m_iTrapLocCount = 0;
    protected int m_iCurrentTrapLoc = 0;
    protected int m_iTrapCount = 0;
    protected int m_iTrapHitCount = 0;
    public int m_iMinTrapsNeededInWave;
    public int m_iMaxTrapsNeededInWave;
    private bool m_bDontWrapLayerName = true;
    public int m_iMaxTrapLocs = 10;
    public int m_iMinTrapDistance = 3;

    public void Initialize()
    {
        // Later calls return at once, so markers that appear after the first call are never picked
        // up.
        if (!m_bNeedInit)
            return;
        
        m_layerNames = new BetterList<string>();
        m_bNeedInit = false;
        m_iTrapCount = 0;
        FindTrapSpawnLocs();
        GetSpawnLocLayerNames();
        ResetLayerCosts();
    }
    
    public void InitLevel()
    {
  		RemoveTraps();
        ShuffleLayerNames();
    }
    
    // Instantiate a bunch of traps 
    public void InitWave()
    {
        string sLayerName = GetNextLayerName();
        if (sLayerName == null || sLayerName == string.Empty)
            return;
        
        if ( m_bDebug )
            Debug.Log("TrapManager::InitWave using layer " + sLayerName);
        
       // A cost of 5 makes NavMesh agents prefer routes around this layer's area; ResetLayerCosts
       // sets it back to 1.
       SetLayerCost( sLayerName, 5.0f );

       // The lookup also marks each returned marker used, so a marker holds at most one trap until
       // RemoveTraps.
       BetterList<FriendlyStart> spawnLocs = GetSpawnPointsByLayerName(sLayerName);
       foreach ( FriendlyStart spawnLoc in spawnLocs )
       {
           if ( SpawnTrapFromFriendlyStart(spawnLoc) )
               m_iTrapCount++;
       }
    }

    private bool SpawnTrap(Vector3 vSpawnLoc)
    {
        GameObject oTrap = null;
        // The trap is chosen before the location check, so a rejected location still uses up a
        // loot-table draw.
        string sTrapToSpawn = m_sTrapPath + ChooseTrap();

        // Vector3.zero marks a missing location, so a point exactly at the origin is rejected.
        if ( vSpawnLoc == Vector3.zero )
        {
            if ( m_bDebug )
                Debug.Log("TrapManager::SpawnTrap got bad loc");
            return false;
        }
        
        if ( m_bDebug )
            Debug.Log("Will spawn trap: " + sTrapToSpawn + " at " + vSpawnLoc);
        
        oTrap = ResourceManager.RequestResource(sTrapToSpawn);

        if (oTrap != null)
        {
            Transform trapTransform = oTrap.transform;
            trapTransform.position = vSpawnLoc;
            trapTransform.rotation = UnityEngine.Quaternion.identity;
				
            // Tracked so that RemoveTraps can destroy it.
            m_traps.AddLast(oTrap);
            return true;
        }
        if ( m_bDebug )
            Debug.Log("TrapManager::SpawnTrap unable to load " + sTrapToSpawn);
        
        return false;
    }
    
    private bool SpawnTrapFromFriendlyStart(FriendlyStart spawnLoc)
    {
        GameObject oTrap = null;
        string sTrapToSpawn;
        
        // A marker's own PrefabName overrides the loot table; a null or empty name falls back to
        // ChooseTrap.
        if ( spawnLoc.PrefabName != null
             && spawnLoc.PrefabName != string.Empty )
        {
            sTrapToSpawn = m_sTrapPath + spawnLoc.PrefabName;
        }
        else
            sTrapToSpawn = m_sTrapPath + ChooseTrap();

        // The same zero-location rule as in SpawnTrap applies to the marker's start location.
        if ( spawnLoc.GetStartLoc() == Vector3.zero )
        {
            if ( m_bDebug )
                Debug.Log("TrapManager::SpawnTrap got bad loc");
            return false;
        }
        
        if ( m_bDebug )
            Debug.Log("Will spawn trap: " + sTrapToSpawn + " at " + spawnLoc.GetStartLoc() );
        
        oTrap = ResourceManager.RequestResource(sTrapToSpawn);

        if (oTrap != null)
        {
            Transform trapTransform = oTrap.transform;
            trapTransform.position = spawnLoc.GetStartLoc();
            trapTransform.rotation = UnityEngine.Quaternion.identity;
				
            m_traps.AddLast(oTrap);
            return true;
        }
        if ( m_bDebug )
            Debug.Log("TrapManager::SpawnTrap unable to load " + sTrapToSpawn);
        
        return false;
    }
    
    public void RemoveTraps()
    {
        {
            LinkedListNode<GameObject> next;
            for (var i = m_traps.First; i != null; i = next)
            {
                // Next is read before Remove because a removed node no longer links to its
                // neighbours.
                next = i.Next;
                // Unity's Destroy takes effect at the end of the frame, so the objects remain for
                // the rest of this one.
                Destroy(i.Value);
                m_traps.Remove(i);
            }
        }
        
        // Runs before m_iCurrentTrapLoc is zeroed, since it uses that index as its bound.
        ReplacePlugs();
       m_iCurrentTrapLoc = 0;

       // Frees every marker so later waves can use it again.
       for (int iTL = 0;iTL < m_iTrapLocCount;iTL++)
           m_trapSpawnLocs[iTL].IsUsed = false;
       
       ResetLayerCosts();
    }

    private void ResetLayerCosts()
    {
        int iLayerIndex = -1;
        foreach ( string layerName in m_layerNames )
        {
            // Unknown names give -1 and are skipped.
            iLayerIndex = NavMesh.GetNavMeshLayerFromName(layerName);
            if ( iLayerIndex >= 0 )
                NavMesh.SetLayerCost(iLayerIndex, 1.0f);
        }
    }
    
    public void ReplacePlugs()
    {
        // Reactivates markers from index 1 up to, but not including, m_iCurrentTrapLoc; slot 0 is
        // not touched.
        int i = 1;
        while (i < m_iCurrentTrapLoc)
        {
            if(m_trapSpawnLocs[i] != null)
                m_trapSpawnLocs[i].gameObject.SetActive(true);
            i++;
        }
    }
    
    private Vector3 GetTrapSpawnLoc()
    {
        FriendlyStart nextSpawnLoc = null;
        // Walks forward over used markers; the index only moves ahead, so markers behind it are
        // not looked at again until RemoveTraps resets it.
        while ( m_iCurrentTrapLoc < m_iTrapLocCount && nextSpawnLoc == null )
        {
            if ( m_trapSpawnLocs[m_iCurrentTrapLoc].IsUsed ) 
                m_iCurrentTrapLoc++;
            else
                nextSpawnLoc = m_trapSpawnLocs[m_iCurrentTrapLoc];
        }

        // Claims the marker and moves past it; when every marker from the index onward is used,
        // the zero failure value is returned.
        if ( nextSpawnLoc != null )
        {
            nextSpawnLoc.IsUsed = true;
            m_iCurrentTrapLoc++;
            return nextSpawnLoc.GetStartLoc();
        }
        
        return Vector3.zero;
    }
    
    private BetterList<Vector3> GetTrapSpawnLocsByLayerName(string sLayerName)
    {
        FriendlyStart nextSpawnLoc = null;
        int i = 0;
        
        BetterList<Vector3> spawnLocs;
        spawnLocs = new BetterList<Vector3>();
        
        // Null slots are skipped, and each matching free marker is marked used as a side effect of
        // the lookup.
        while ( i < m_iTrapLocCount)
        {
            if (m_trapSpawnLocs[i] == null  )
            {
                i++;
                continue;
            }
            
            if ( m_trapSpawnLocs[i].m_sLayerName == sLayerName
                 && m_trapSpawnLocs[i].IsUsed == false )
            {
                nextSpawnLoc = m_trapSpawnLocs[i];
                nextSpawnLoc.IsUsed = true;
                spawnLocs.Add(nextSpawnLoc.GetStartLoc());
            }
            
            i++;
        }
        return spawnLocs;
    }
    
    private BetterList<FriendlyStart> GetSpawnPointsByLayerName(string sLayerName)
    {
        FriendlyStart nextSpawnLoc = null;
        int i = 0;
        
        BetterList<FriendlyStart> spawnLocs;
        spawnLocs = new BetterList<FriendlyStart>();
        
        // Same scan as GetTrapSpawnLocsByLayerName, but it returns the markers themselves, so
        // their PrefabName stays available.
        while ( i < m_iTrapLocCount)
        {
            if (m_trapSpawnLocs[i] == null  )
            {
                i++;
                continue;
            }
            
            if ( m_trapSpawnLocs[i].m_sLayerName == sLayerName
                 && m_trapSpawnLocs[i].IsUsed == false )
            {
                nextSpawnLoc = m_trapSpawnLocs[i];
                nextSpawnLoc.IsUsed = true;
                spawnLocs.Add(nextSpawnLoc);
            }
            
            i++;
        }
        return spawnLocs;
    }
    
    private string GetNextLayerName()
    {
        // After the last name the index is reset to 0 below, so this guard returns null only when
        // there are no layer names at all.
        if ( m_bDontWrapLayerName
            && m_iLayerNameIndex >= m_layerNames.size )
        {
            return null;
        }

        string sLayerName = m_layerNames[m_iLayerNameIndex];
        m_iLayerNameIndex++;
        

        // E.g. with three names, successive calls return slots 0, 1, 2, 0, 1, and so on.
        if (  m_iLayerNameIndex >= m_layerNames.size )
        { 
            m_iLayerNameIndex = 0;
        }
        return sLayerName;
    }
    
    private string ChooseTrap()
    {
        // Used when no loot table is assigned.
        string sTrap = "SpikeTrap_improved";
        if (m_trapTable != null)
        {
            sTrap = m_trapTable.ChooseItem();
        }
        return sTrap;
    }
    
    private void FindTrapSpawnLocs()
    {
        m_trapSpawnLocs = new FriendlyStart[m_iMaxTrapLocs];
        GameObject goSpawnLoc;
        m_iTrapLocCount = 0;
        FriendlyStart[] oSpawnLocs = FindObjectsOfType(typeof(FriendlyStart)) as FriendlyStart[];
        foreach (FriendlyStart oSpawnLoc in oSpawnLocs)
        {

            goSpawnLoc = oSpawnLoc.gameObject;
            
            // Markers are matched by exact object name; any beyond m_iMaxTrapLocs are dropped, in
            // whatever order Unity returns them.
            if ( goSpawnLoc.name == "TrapSpawnLoc"
                 && m_iTrapLocCount < m_iMaxTrapLocs )
            {
                m_trapSpawnLocs[m_iTrapLocCount] = oSpawnLoc;
                if ( m_bDebug )
                    Debug.Log("Found trap spawn loc (" + oSpawnLoc.GetStartLoc().x + "," + oSpawnLoc.GetStartLoc().z + ") to index " + m_iTrapLocCount + " layername:" + oSpawnLoc.m_sLayerName);
                m_iTrapLocCount++;
            }
        }
    }

    private void GetSpawnLocLayerNames()
    {
        foreach ( FriendlyStart oSpawnLoc in m_trapSpawnLocs )
        {
            // Keeps distinct non-empty names in first-seen order and skips the array's empty
            // slots.
            if ( oSpawnLoc != null
                 && m_layerNames != null
                 && !m_layerNames.Contains(oSpawnLoc.m_sLayerName)
                 && oSpawnLoc.m_sLayerName != null
                 && oSpawnLoc.m_sLayerName != string.Empty )
            {
                m_layerNames.Add(oSpawnLoc.m_sLayerName);
            }
            
        }
        
        if ( m_bDebug )
            Debug.Log("TrapManager found " + m_layerNames.size + " unique layer names.");
    }
    
    protected void ShuffleLayerNames()
    {
        for (int i = m_layerNames.size - 1; i > 0; i--)
        {
            // As with the zones, the exclusive upper bound means each slot is swapped with an
            // earlier one.
            int iRandom = UnityEngine.Random.Range(0,i);
            SwapLayerNamesByIndex(i, iRandom);
        }
    }

    protected void SwapLayerNamesByIndex(int iFirstIndex, int iSecondIndex)
    {
        string temp = m_layerNames[iSecondIndex];
        m_layerNames[iSecondIndex] = m_layerNames[iFirstIndex];
        m_layerNames[iFirstIndex] = temp;
    }
    
    
    protected void ShuffleTrapLocs()
    {
        for (int i = m_iTrapLocCount - 1; i > 0; i--)
        {
            int iRandom = UnityEngine.Random.Range(0,i);
            SwapSpawnLoc(ref m_trapSpawnLocs[i],ref m_trapSpawnLocs[iRandom]);
        }
    }
    
    protected void SwapSpawnLoc(ref FriendlyStart first, ref FriendlyStart second)
    {
        FriendlyStart swapTemp = second;
        second = first;
        first = swapTemp;
    }


    
    public int MinTrapsInWave { get { return m_iMinTrapsNeededInWave; } set { m_iMinTrapsNeededInWave = value; } }
	public int MaxTrapsInWave { get { return m_iMaxTrapsNeededInWave; } set { m_iMaxTrapsNeededInWave = value; } }

    private bool IsTrapAtLoc(Vector3 vLoc)
    {
        // Set this to what ever trap layers you need
        int iLayerMask = (1 << (int)Layers.PLAYER) | (1 << (int)Layers.ENEMY);
        // Inverting the mask makes the occupancy test look at every layer except player and enemy.
        iLayerMask = ~iLayerMask;
        
        return Utils.IsTileOccupied(vLoc, iLayerMask);
    }
	
	private bool TooCloseToTheLastTrap()
    {
        // At index 0 there is no previous marker, so the check ends here rather than reading slot
        // -1.
        if (m_iCurrentTrapLoc == 0)
            return false;
        
        Vector3 vThisLoc = m_trapSpawnLocs[m_iCurrentTrapLoc].GetStartLoc();
        Vector3 vLastLoc = m_trapSpawnLocs[m_iCurrentTrapLoc-1].GetStartLoc();
        // True when the two markers are closer than m_iMinTrapDistance in grid distance, e.g. 2
        // apart with a minimum of 3.
        return Utils.GridDistanceBetween(vThisLoc,vLastLoc) < m_iMinTrapDistance;
    }
    
    private void SetLayerCost(string sLayerName, float fCost)
    {
        int iLayerIndex = NavMesh.GetNavMeshLayerFromName(sLayerName);
        if ( iLayerIndex >= 0 )
            NavMesh.SetLayerCost(iLayerIndex, fCost);
    }
    
            
}
