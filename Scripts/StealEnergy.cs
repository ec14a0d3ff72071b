using UnityEngine;


/*********************************************************
 * Steal Energy
 * 
 * Heals attacker from the damage of a successful attack.
 * 
*********************************************************/

public class StealEnergy : SpecialPowerBase 
{
	
	// Use this for initialization
	void Awake () 
	{
		SetStringIfNull( ref m_sIconName, "Steal-Energy");
		m_activateType = Type.ACTIVATED;
		
		m_effectManager.ChestActivationEffect = "MFV/Particles/Powers/pwrFx_StealEnergy";
		m_effectManager.OverheadActivationEffect = "MFV/Particles/text/text_StealEnergy";
		m_effectManager.ChestHitEffect = "MFV/Particles/Powers/pwrFx_StealEnergy_Hit";
		m_effectManager.HitSound = "Sounds/powers/fx_sound_power_stealEnergy";
		m_fLifeIncrement = 5f;
	}
	
	// to be used with instantiated object
	override public AttackResult Activate( FigureBase fbAttacker, FigureBase fbTarget)
	{
		// Effects play before the base activation runs with the same figures.
		PlayActivationEffects( fbAttacker);
		return base.Activate( fbAttacker, fbTarget);
	}
	
	override public bool ClearOnClick()
	{
		return false;  // keep it until next round
	}
	
	/// <summary>
	/// HEAL_ATTACK_DMG is the only rule this power answers true for; every other rule is refused.
	/// </summary>
	override public bool IsPowerRuleApplicable(PowerBase.Rule rule)
	{
		if (rule == PowerBase.Rule.HEAL_ATTACK_DMG)
			return true;
		else
			return false;
	}
}
