using UnityEngine;

// Trigger that will activate something if an enemy (one that matches the requirements) steps on it...
public class StoryTrigger : TriggerBase
{
	private void OnTriggerEnter (Collider other)
	{
		// Every entry logs a message unconditionally, and the activator is replaced by each new
		// collider.
		m_activator = GetColliderParent (other);
		
		string tag = m_activator.tag;
		Debug.Log (other.gameObject.name + " entered trigger, tag was " + tag);
		
		// Filtering is by tag only; unlike mines, there is no ally or offscreen check.
		if ((m_bIgnoreHeroes && m_activator.CompareTag ("Player")) || 
			(m_bIgnoreVillains && m_activator.CompareTag ("Enemy")))
		{
			Debug.Log ("Wrong activator");
			m_activator = null;
			return;
		}
		
		m_myEvent.Activate();
	}
	
	// This gets called when the unit moves off the trigger.
	private void OnTriggerExit (Collider other)
	{
	}
}
