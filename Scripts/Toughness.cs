/*
 * Passive power that sets m_iInDamageMod to 1 in its constructor.
 */
using UnityEngine;

public class Toughness : SpecialPowerBase 
{
	
	public Toughness() 
	{ 
		m_iInDamageMod = 1;
		m_sIconName = "Toughness";
		m_activateType = Type.PASSIVE;
	}
	
}
