/*
 * Teleport power, queued rather than immediate: when it is queued, an activator with an AI_Base
 * enters teleport mode. Activate only plays effects and sets Duration. It never reports a target
 * as in range.
 */
using UnityEngine;

public class Teleport : SpecialPowerBase 
{
	
	
	public void Awake()
	{
		m_activateType = Type.ACTIVATED;
		m_activationTime = ActivationTime.QUEUED;
		
		SetStringIfNull( ref m_sIconName, "Phasing");
		m_effectManager.OverheadActivationEffect = "MFV/Particles/text/text_Teleport";
		m_effectManager.FloorActivationEffect = "MFV/Particles/Powers/pwrFx_Teleport";
		m_effectManager.m_bAttachActivationEffect = false;
		m_effectManager.FloorHitEffect = "MFV/Particles/Powers/pwrFx_Teleport";
		
	}
	
	
	override public AttackResult Activate( GameObject goAttacker, GameObject goTarget)
	{
		AttackResult rResult = AttackResult.INVALID_ATTACK;
		FigureBase fbAttacker = null;
		
		// A null attacker returns INVALID_ATTACK before any effect plays.
		if( goAttacker == null)
			return rResult;
		
		fbAttacker = goAttacker.GetComponent<FigureBase>();
				
		PlayActivationEffects( fbAttacker);
		
		Duration = 1f; // used to flag activation
		rResult = AttackResult.SUCCESS;
		return rResult;
	}
	
	override public bool IsTargetInRange( GameObject goAttacker, GameObject goTarget)
	{
		// can't hit enemy with Teleport power
		return false;
	}
	
	override public void QueuedForActivation( GameObject goActivator)
	{
		AI_Base ai = goActivator.GetComponent<AI_Base>();
		// Activators without an AI_Base component get nothing here.
		if( ai)
		{
			ai.InitiateTeleportMode();
		}
	}
	
}
