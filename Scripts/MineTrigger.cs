using UnityEngine;

// Trigger that will activate something if an enemy (one that matches the requirements) steps on it...
public class MineTrigger : TriggerBase
{
	public bool m_bDebug = false;
	public bool m_bRequireOrderForAlly = false;

	public string m_sCountdownSound = string.Empty;
	
	private float m_fBlinkCountdown = -1.0f;
	public float m_fBlinkTime = 0.2f;
	
	protected override void StartCountdown ()
	{
		Utils.PlayEffect (m_sCountdownSound, gameObject.transform.position, false, null);
		base.StartCountdown();
	}
	
	protected virtual void OnTriggerEnter (Collider other)
	{
		if (m_bCountdownActive && Activator != null)
		{
			return;
		}
		
		// Activator is assigned before filtering and set back to null when the unit is rejected.
		Activator = GetColliderParent (other);
		
		if (m_bDebug)
		{
			// The debug log reads Activator.tag before the null check below.
			string tag = Activator.tag;
			Debug.Log (other.gameObject.name + " entered trigger " + gameObject.name + ", tag was " + tag);
		}
		
		if (Activator == null)
		{
			return;
		}
		
		FigureBase figurebase = Activator.GetComponent<FigureBase>();
		if (figurebase == null)
		{
			return;
		}
		
		// Player units go through the hero filter only; other non-heroes go through the villain
		// and offscreen filters.
		if(figurebase.IsPlayer())
		{
			if (m_bIgnoreHeroes)
			{
				Activator = null;
			}
		}
		
		else if(!Utils.IsHero(Activator))
		{
			if (m_bIgnoreVillains || (m_bIgnoreOffscreen && figurebase.IsOnscreen == false))
			{
				Activator = null;
			}
		}
		
		// Allies only get live if they are specifically ordered onto the trigger
		else if(figurebase.IsAlly())
		{
			// An ally passes only if it was ordered onto this tile, or if allies are not ignored.
			if(m_bIgnoreAllies && !figurebase.HasPlayerOrderedMoveHere(transform.position))
			{
				Activator = null;
			}
			else if((m_bIgnoreAllies && m_bIgnoreOrderedAllies))
			{
				Activator = null;
			}
		}
		
		
		if (Activator == null)
		{
			if (m_bDebug)
			{
				Debug.Log("MINE TRIGGER: Wrong activator: "+figurebase.name+" m_bIgnoreAllies:"+m_bIgnoreAllies+" m_bIgnoreHeroes:"+m_bIgnoreHeroes+" m_bIgnoreVillains:"+m_bIgnoreVillains+" m_bIgnoreOffscreen:"+m_bIgnoreOffscreen+" Activator.IsOnscreen:"+figurebase.IsOnscreen);
			}
			return;
		}

		// If this is a hero and the default, then need to check to see if we should be blocked.
		if (Utils.IsHero(Activator) && (Activator.CompareTag ("Untagged")))
		{
			// First, get the AI.
			friendly_ai ai = Activator.GetComponent<friendly_ai>();
			if (ai == null || (!ai.HasPlayerOrderedMoveHere(transform.position) && (m_bRequireOrderForAlly)))
			{
				Activator = null;
				return;
			}
		}

		// Blinking starts at the same moment as the countdown, so the first toggle comes after
		// m_fBlinkTime.
		m_fBlinkCountdown = m_fBlinkTime;
		StartCountdown ();
		PlayAnimation (m_sAnim);
	}
	
	// This gets called when the unit moves off the trigger.
	protected virtual void OnTriggerExit (Collider other)
	{
		GameObject parent = GetColliderParent (other);
		if (parent == null || parent != Activator)
		{
			return;
		}
		
		// Events that are not cancelled on exit keep counting; only the activator is released.
		if (m_myEvent.DontCancelOnExit)
		{
			Activator = null;
			return;
		}
		
		// Stopping the blink, showing the renderer and stopping the countdown together restore the
		// idle look.
		m_fBlinkCountdown = -1.0f;
		if (gameObject.renderer)
		{
			gameObject.renderer.enabled = true;
		}
		Activator = null;
		base.StopCountdown ();
	}
	
	protected override void BlinkerUpdate (float fDeltaTime)
	{
		if (m_bCountdownActive)
		{
			m_fBlinkCountdown -= fDeltaTime;
	
			if (m_fBlinkCountdown <= 0.0f)
			{
				if (gameObject.renderer)
				{
					gameObject.renderer.enabled = !gameObject.renderer.enabled;
				}
				m_fBlinkCountdown = m_fBlinkTime;
			}
		}
	}
}
