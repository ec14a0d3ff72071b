/*
 * Passive power that sets m_fCooldownModifier to 2 on Awake.
 */
using UnityEngine;

public class Willpower : SpecialPowerBase 
{
	
	
	public void Awake()
	{
		m_activateType = Type.PASSIVE;
		m_fCooldownModifier = 2f;
		m_sIconName = "Willpower";
		

	}
	
}
