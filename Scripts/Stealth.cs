/*
 * Stealth power: once activated it adds 1 to melee defense and 2 to ranged attack, and doubles
 * each bonus while the activating figure stands on hindering terrain.
 */
using UnityEngine;

public class Stealth : SpecialPowerBase 
{
	private FigureBase m_myFig;
	
	public void Awake()
	{
		m_activateType = Type.ACTIVATED;
		m_fLifeIncrement = 5f;
		m_iDefenseMod = 1;
		m_iAttackMod = 2;
		
		SetStringIfNull( ref m_sIconName, "Stealth");
		
		m_effectManager.OverheadActivationEffect = "MFV/Particles/text/text_Stealth";
		m_effectManager.FloorActivationEffect = "MFV/Particles/Powers/pwrFx_Stealth";
		m_effectManager.m_bAttachFloorActivationEffect = true;
		m_effectManager.ActivationSound = "Sounds/powers/fx_sound_power_stealth";
	}
	
	override public AttackResult Activate( FigureBase fbAttacker, FigureBase fbTarget)
	{
		// Stored so the adjust methods can check terrain; until Activate runs, m_myFig is null and
		// the bonus is never doubled.
		m_myFig = fbAttacker;
		
		PlayActivationEffects( fbAttacker);
		return base.Activate( fbAttacker, fbTarget);
	}

	override public void AdjustDefense( ref int iValue, PowerBase.Ranges range)
	{		
		if( range == PowerBase.Ranges.BOTH || range == PowerBase.Ranges.MELEE)
		{
			int iMod = m_iDefenseMod;
			// Example: on hindering terrain, a melee defense of 4 becomes 4 + 1*2 = 6.
			if( m_myFig && m_myFig.OnHinderingTerrain())
				iMod *= 2;
			iValue += iMod;
		}
	}
	
	override public void AdjustAttack( ref int iValue, PowerBase.Ranges range)
	{		
		if( range == PowerBase.Ranges.BOTH || range == PowerBase.Ranges.RANGE)
		{
			int iMod = m_iAttackMod;
			if( m_myFig && m_myFig.OnHinderingTerrain())
				iMod *= 2;
			iValue += iMod;
		}
	}
	
	
}
