/*
 * A permanent passive giving +2 attack. The second range assignment leaves it at RANGE.
 */
using UnityEngine;

public class TargetPractice : SpecialPowerBase {

	public TargetPractice ()
	{
		
	}

	private void Awake()
	{
		m_activateType = SpecialPowerBase.Type.PERM_PASSIVE;
		m_range = Ranges.MELEE;
		m_iAttackMod = 2;
		m_range = Ranges.RANGE;
	}
	
}
