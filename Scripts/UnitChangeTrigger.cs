using UnityEngine;

// Watches to see if a unit the player ordered onto this tile arrives, then opens
// the figure editor for that unit after a short delay.
public class UnitChangeTrigger : TriggerBase
{
	public float m_waitToLaunchTime = 0.5f;
	private float m_fLaunchTime = -1.0f;
	
	private void OnTriggerEnter (Collider other)
	{		
		GameObject activator = GetColliderParent (other);
		
		string tag = activator.tag;
		if (tag == "Enemy")
		{
			return;
		}
			
		// Only units with an AI and a pending player move order qualify; enemies are rejected
		// first by tag.
		AI_Base ai = activator.GetComponent<AI_Base>();
		if(ai == null || !ai.HasPlayerOrderedMove)
		{
			return;
		}
		
		// Compares tile indices, so any destination inside this tile counts as ordered here.
		if(Utils.GetTileCenterIndex(ai.GetTargetDestination()) != Utils.GetTileCenterIndex(this.gameObject.transform.position))
		{
			return; // Weren't ordered to this tile.
		}
		
		// A launch time above zero marks a pending launch; -1 means idle.
		m_activator = activator;
		m_fLaunchTime = Time.time + m_waitToLaunchTime;
	}
	
	/// <summary>
	/// Replaces the base Update entirely, so no countdowns or interval logic run for this trigger.
	/// </summary>
	protected override void Update()
	{
		if(m_fLaunchTime > 0 && m_fLaunchTime <= Time.time)
		{
			IngameUI.Instance.OpenEditFigure(m_activator);
			// Reset after opening so the editor launches once per qualifying entry.
			m_fLaunchTime = -1;
		}
	}
}
