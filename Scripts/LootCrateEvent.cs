/*
 * Crate that spawns loot from its LootTable at its own position when activated. It then
 * deactivates and, by default, destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LootCrateEvent : Activatable
{
    public bool m_DestroyGameObject = true;
    public LootTable m_lootTable;

    private GameObject m_myGameObject;
    private Queue<GameObject> m_targets;

    /// <summary>
    /// This does not call base.Awake. The object cached here supplies the spawn position used by
    /// ApplyEffect.
    /// </summary>
    protected override void Awake()
    {
        m_myGameObject = gameObject;
    }

    public override bool Activate()
    {
        ApplyEffect();

        return base.Activate();
    }

    public override bool Deactivate()
    {
        if (m_DestroyGameObject)
        {
            Destroy(gameObject);
        }

        return base.Deactivate();
    }

    protected virtual void ApplyEffect()
    {
        if(m_lootTable != null)
        {
            m_lootTable.SpawnLootAtLoc(m_myGameObject.transform.position, true, true);
        }
        else
        {
            Debug.Log("LootCrate - No loot table found!");
        }

        // Deactivate is called whether or not loot spawned, so a crate without a table is still
        // used up.
        Deactivate();
    }
}
