/*
 * A permanent passive giving +2 defense for both melee and ranged attacks.
 */
using UnityEngine;

public class SelfDefenseTraining : SpecialPowerBase {

	public SelfDefenseTraining ()
	{
		
	}

	private void Awake () {
		m_activateType = SpecialPowerBase.Type.PERM_PASSIVE;
		m_range = Ranges.BOTH;
		m_iDefenseMod = 2;

	}
}
