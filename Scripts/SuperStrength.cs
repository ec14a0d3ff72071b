/*
 * Passive melee power that sets m_iOutDamageMod to 2; it is set up in the constructor, not Awake.
 */
using UnityEngine;

public class SuperStrength : SpecialPowerBase 
{

	public SuperStrength() 
	{
		m_iOutDamageMod = 2; 
		m_range = Ranges.MELEE;
		m_activateType = Type.PASSIVE;
		
		SetStringIfNull( ref m_sIconName, "Super-Strength");
		
		m_effectManager.OverheadActivationEffect = "MFV/Particles/pwrFx_SuperStrength";
	}
	
	
}
