/*
 * Activates its event as soon as a qualifying figure enters, with no countdown. It deactivates
 * when that same figure leaves, and blinks the renderer while the event is active.
 */
using UnityEngine;

// Trigger that will activate something if an enemy (one that matches the requirements) steps on it...
public class AreaEffectTrigger : TriggerBase
{
	public bool m_bDebug = false;
	public float m_fBlinkTime = 0.2f;
	private float m_fBlinkCountdown = -1.0f;
	
	private void OnTriggerEnter (Collider other)
	{
		GameObject parent = GetColliderParent (other);
		
		if (parent == null)
		{
			return;
		}
		
		FigureBase mine = parent.GetComponent<FigureBase>();
		if(!mine)
		{
			return;
		}
		
		if (m_bDebug)
		{
			Debug.Log ("AreaEffectTrigger::OnTriggerEnter: " + parent +
				" m_bIgnoreAllies:" + m_bIgnoreAllies +
				" IsAlly:" + mine.IsAlly() +
				" m_bIgnoreHeroes:" + m_bIgnoreHeroes +
				" IsPlayer:" + mine.IsPlayer() +
				" m_bIgnoreVillains:" + m_bIgnoreVillains +
				" IsVillain:" + mine.IsVillain() +
				" m_bIgnoreOffscreen:" + m_bIgnoreOffscreen +
				" Activator.IsOnscreen:" + mine.IsOnscreen);
		}

		// A figure is rejected if it matches any enabled ignore flag, for example a villain when
		// m_bIgnoreVillains is set.
		if ((m_bIgnoreHeroes && mine.IsPlayer()) || 
			(m_bIgnoreVillains && mine.IsVillain()) ||
			(m_bIgnoreAllies && mine.IsAlly()) ||
			(m_bIgnoreOffscreen && mine.IsOnscreen == false))
		{
			return;
		}
		
		Activator = parent;
		m_fBlinkCountdown = m_fBlinkTime;

		m_myEvent.Activate();
	}
	
	// This gets called when the unit moves off the trigger.
	private void OnTriggerExit (Collider other)
	{
		GameObject parent = GetColliderParent (other);
		if (m_bDebug)
		{
			Debug.Log ("OnTriggerExit " + parent.name + " activator:" + Activator);
		}
		
		// Only the unit recorded as Activator can deactivate the event, so other units leaving the
		// trigger change nothing.
		if (parent == null || parent != Activator)
		{
			return;
		}
		
		m_fBlinkCountdown = -1.0f;
		if (m_fCountdownTime > 0.0f)
		{
			gameObject.renderer.enabled = true;
		}
		Activator = null;
		m_myEvent.Deactivate();
	}
	
	protected override void BlinkerUpdate (float fDeltaTime)
	{
		// Blinking only runs while the event is activated; with m_fBlinkTime 0.2 the renderer
		// toggles on or off every 0.2 s.
		if (m_myEvent.Activated)
		{
			m_fBlinkCountdown -= fDeltaTime;
	
			if (m_fBlinkCountdown <= 0.0f)
			{
				gameObject.renderer.enabled = !gameObject.renderer.enabled;
				m_fBlinkCountdown = m_fBlinkTime;
			}
		}
	}
}
