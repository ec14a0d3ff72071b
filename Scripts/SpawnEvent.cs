/*
 * Spawns copies of a prefab at its own position and rotation on activation, up to m_iMaxSpawns in
 * total and m_iMaxActive alive at once. Each spawned minion_ai is handed this event, and
 * RecordNPCDeath frees a live slot. Once the total is reached, the event destroys itself.
 */
using UnityEngine;

public class SpawnEvent : Activatable
{
    public int m_iMaxSpawns = 1;
    public int m_iMaxActive = 1;
    public GameObject m_goSpawnObject;
    public GameObject m_goMoveDestination;

    private int m_iSpawnCount = 0;
    private int m_iCurrentActive = 0;

    protected override void Awake()
    {
        base.Awake();
    }

	public override bool Activate()
    {
        if (NeedAnotherSpawn())
        {
            SpawnNpc();
        }

        return base.Activate();
	}


    public override bool Deactivate()
    {
        Destroy(gameObject);

        return base.Deactivate();
    }

    protected void SpawnNpc()
    {
        if (m_goSpawnObject != null)
        {
            GameObject obj = Instantiate(m_goSpawnObject, MyTransform.position, MyTransform.rotation) as GameObject;
            m_iCurrentActive++;
            m_iSpawnCount++;

            minion_ai ai = obj.GetComponent<minion_ai>();
            if (ai)
            {
                // Minions without a minion_ai are never linked back to this event, so their deaths
                // do not free a slot.
                ai.SetSpawnEvent(this);
            }
        }
        
        // With m_iMaxSpawns at 1, the first spawn already destroys the event.
        if (m_iSpawnCount >= m_iMaxSpawns)
        {
            Deactivate();
        }
    }

    protected bool NeedAnotherSpawn()
    {
        // With 3 total and 1 active, a new spawn happens only after the last one has died, until
        // three have spawned.
        return m_iSpawnCount < m_iMaxSpawns && m_iCurrentActive < m_iMaxActive;
    }

    //Need another start timer for survival
    public override bool NeedAnotherCountdown()
    {
        return NeedAnotherSpawn();
    }

    public void RecordNPCDeath()
    {
        m_iCurrentActive--;
    }
}
