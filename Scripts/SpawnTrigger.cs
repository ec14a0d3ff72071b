/*
 * Handles units entering a spawn area. After filtering by the Player and Enemy tags, an Area
 * trigger starts the inherited countdown, and an IntervalOnArea trigger activates its event at
 * once.
 */
using UnityEngine;

// Trigger that will activate something if an enemy (one that matches the requirements) steps on it...
public class SpawnTrigger : TriggerBase
{
	public bool m_bDebug = false;
	
	private void OnTriggerEnter (Collider other)
	{
		if (m_triggerType != TriggerType.Area && m_triggerType != TriggerType.IntervalOnArea)
		{
			return;
		}
		
		Activator = GetColliderParent (other);
		
		if (m_bDebug)
		{
			string tag = Activator.tag;
			Debug.Log (other.gameObject.name + " entered spawn trigger, tag was " + tag);
		}
		
		if ((m_bIgnoreHeroes && Activator.CompareTag ("Player")) || 
			(m_bIgnoreVillains && Activator.CompareTag ("Enemy")))
		{
			if (m_bDebug)
			{
				Debug.Log ("Wrong activator for spawn trigger");
			}

			Activator = null;
			return;
		}
		
		// OnAwake and Interval triggers were rejected on entry; the base class Awake starts those.
		if (m_triggerType == TriggerType.Area)
		{
			StartCountdown ();
		}
		else if (m_triggerType == TriggerType.IntervalOnArea)
		{
			m_myEvent.Activate();
		}
	}
	
	private void OnTriggerExit (Collider other)
	{
	}
}
