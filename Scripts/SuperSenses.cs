/*
 * Passive power that sets m_fFailChance to 0.33 and its icon name.
 */
using UnityEngine;

public class SuperSenses : SpecialPowerBase 
{
	
	public void Awake()
	{
		m_activateType = Type.PASSIVE;
		m_fFailChance = 0.33f;
		
		SetStringIfNull( ref m_sIconName, "Super-Senses");
	}
	
	
}
