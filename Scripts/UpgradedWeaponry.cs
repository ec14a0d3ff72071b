/*
 * A permanent passive adding 1 to outgoing damage on ranged attacks.
 */
using UnityEngine;

public class UpgradedWeaponry : SpecialPowerBase {

	
	public UpgradedWeaponry ()
	{
		
	}

	private void Awake () {
		m_activateType = SpecialPowerBase.Type.PERM_PASSIVE;
		m_range = Ranges.RANGE;
		m_iOutDamageMod = 1;

	}
}
