/*
 * Rolls for loot and spawns a prefab at a position. SpawnLootAtLoc passes a percentage roll, then
 * rejects an empty table, a zero position or nearby existing loot. It picks an item by weighted
 * roll, snaps to the tile centre and loads the prefab by path. Loot with no tile under it gets a
 * FallingLoot that drops it away. Otherwise it may get an offscreen pointer and, if it floats, a
 * FallingLoot that settles it above the ground. SetDropChances turns the weights into running
 * totals once, and ChooseItem depends on that.
 */
using UnityEngine;

[System.Serializable]
public class LootItem {
    public string m_sLootName = "PowerupHealth";
    /// <summary>
    /// This holds the item's weight until SetDropChances runs, then the cumulative upper bound of
    /// its roll band.
    /// </summary>
    public int m_iLootChance = 1;

    public string Name {
        get {return m_sLootName;}     
    }
    public int Chance {
        get { return m_iLootChance; }
        set { this.m_iLootChance = value; }
    }
}

public class LootTable : MonoBehaviour {

    public LootItem[] m_loot;
    public int m_iLootChance = 50;

	public string	m_sSpawnEffect = "MFV/Particles/Spawn_PowerUp";
    public string m_bPath = "Items/Powerups/";

	private int		m_iMaxRoll = 0;
	private bool	m_bNeedInit = true;

    public bool     m_bDebug = false;
	
	public int		m_iMinSpawnRange = 3;

    public GameObject SpawnLootAtLoc(Vector3 vSpawnLoc, bool bAddOffscreenPointer = true, bool bDoFallingCheck = true) {
        // The roll is 1 to 99. With the default chance of 50, rolls 1 to 50 pass, which is 50
        // chances in 99.
        int iSpawnChance = Random.Range(1, 100);

        if(iSpawnChance > m_iLootChance) {
            if(m_bDebug) Debug.Log("LootTable initial roll fail: no loot will spawn!");
            
            return null;
        }

        if (m_loot.Length < 1) {
            return null;
        }

        Quaternion quatLootRotation = Quaternion.identity;
        
        // A zero vector is treated as having no spawn location.
        if(vSpawnLoc == Vector3.zero)
            return null;

		if(OtherLootTooClose(vSpawnLoc))
			return null;
		
		GameObject loot;
		string sLootRequest;
		
        // The prefab path is the prefix plus the item name, such as "Items/Powerups/PowerupHealth"
        // with the defaults.
        sLootRequest = m_bPath + ChooseItem();
		
        if (m_bDebug) {
            Debug.Log("LootTable::SpawnLootAtLoc trying to spawn (" + sLootRequest + ") at (" + vSpawnLoc.x + ", " + vSpawnLoc.y + ", " + vSpawnLoc.z + ")");
        }

        //snap to center
        vSpawnLoc = Utils.GetTileCenterPosition(vSpawnLoc);

        float fCurrentHeight = Utils.GetHeightAt(vSpawnLoc,( int)Layers.PLAYER_QUERY);

        bool bShouldFallItem = false;
        float fTweenH = .2f;

        // The loot counts as floating only when the spawn point is more than 0.2 above the
        // measured ground height.
        if(fCurrentHeight + fTweenH < vSpawnLoc.y) {
            if(m_bDebug) Debug.Log("LootTable::SpawnLootAtLoc should drop! old height:"+vSpawnLoc.y+" new height:"+fCurrentHeight);
            bShouldFallItem = true;
        }

		Utils.PlayEffect(m_sSpawnEffect, vSpawnLoc,false,null);

		loot = ResourceManager.RequestResource(sLootRequest);
		
        if(loot == null) {
            if(m_bDebug) Debug.LogWarning("LootTable spawn fail ("+sLootRequest+")");
            return null;
        }
		
        Transform lootTransform = loot.transform;
        lootTransform.position = vSpawnLoc;
        lootTransform.rotation = quatLootRotation;
        
        //should we make it fall?
        float posH = 1.5f;
        // Over empty space, the loot falls with no target height until FallingLoot destroys it
        // below -20, and it gets no offscreen pointer.
        if (bDoFallingCheck && !Utils.IsTileAt(vSpawnLoc, posH)) {
            //add item falling script
            FallingLoot scFallingLoot = (FallingLoot)loot.AddComponent("FallingLoot");

            scFallingLoot.Falling = true;
        } else {

            //should we attach an offscreenpointer
            if (bAddOffscreenPointer) {
                GameObject offscreenPointer = ResourceManager.RequestResource("Items/Arena/OffscreenPointer");
            
                OffscreenPointer scOffscreenPointer;
                scOffscreenPointer = offscreenPointer.GetComponent<OffscreenPointer>();
                scOffscreenPointer.m_myTarget = loot.transform;
                scOffscreenPointer.m_markerType = OffscreenPointer.MarkerType.POWERUP;
                scOffscreenPointer.Text = "POWERUP";
                TriggerBase powerupTrigger = loot.GetComponent<TriggerBase>();
                if (powerupTrigger != null) {
                    powerupTrigger.SetOffscreenPointer(offscreenPointer);
                }
            }

            if(bShouldFallItem) {
                FallingLoot scFallingLoot = (FallingLoot)loot.AddComponent("FallingLoot");
                // Falling stops 0.2 above the ground height, the same margin used in the floating
                // test.
                scFallingLoot.TargetHeight = fCurrentHeight +fTweenH;
                scFallingLoot.UseTargetHeight = true;
                scFallingLoot.Falling = true;
            }
        }

        return loot;
    }

    public string ChooseItem() {
        SetDropChances();
        string chosen_item;

        // The roll runs from 0 to m_iMaxRoll - 1 because the int upper bound is exclusive.
        int roll = Random.Range(0, m_iMaxRoll);

        int i = 0;

        // Weights 1, 3 and 6 become totals 1, 4 and 10. A roll of 0 picks the first item, 1 to 3
        // the second, and 4 to 9 the third. For example, a roll of 4 passes the totals 1 and 4 and
        // stops at the last item.
        do {
            chosen_item = m_loot[i].Name;
            i++;
        } while (i < m_loot.Length && roll >= m_loot[i-1].Chance);

        return chosen_item;
    }

    protected GameObject GetLootItem(string sName) {
        return null;
    }

    protected void SetDropChances() {
        // This runs once per table because it overwrites each Chance with its running total; a
        // second pass would add the totals up again.
        if (!m_bNeedInit) return;

        m_bNeedInit = false;
        m_iMaxRoll = 0;
        for (int i = 0; i < m_loot.Length; i++) {
            m_iMaxRoll += m_loot[i].Chance;
            m_loot[i].Chance = m_iMaxRoll;
        } 
    }
	
	
	// iterate through all active loot and determine if there is one too close
	protected bool OtherLootTooClose(Vector3 vSpawnLoc) {
		// A minimum range below 1 turns the spacing check off.
		if(m_iMinSpawnRange < 1)
			return false;
		
		GameObject []arLoot = GameObject.FindGameObjectsWithTag("Loot");
		
		foreach(GameObject loot in arLoot) {
			
			// The test is strictly less than, so the default of 3 rejects existing loot 0 to 2
			// tiles away.
			if(Utils.GridDistanceBetween(vSpawnLoc, loot.transform.position) < m_iMinSpawnRange) {
				if(m_bDebug) 
					Debug.LogWarning("Other loot too close!!");
				return true;
			}
		}
		
		return false;
	}
}
