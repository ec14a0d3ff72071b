/*
 * Sets this powerup to ranged reach with an outgoing damage modifier of 1, and sets its pickup
 * sound and overhead text on Awake.
 */
using UnityEngine;

public class ChainPowerup : SpecialPowerBase {

	public int	m_iTargetIncrease;

	// Use this for initialization
	public void Awake () {
		m_range = Ranges.RANGE;
		m_iOutDamageMod = 1;

		m_effectManager.HitSound = "Sounds/powerups/fx_powerup_pickup";
		m_effectManager.OverheadActivationEffect = "MFV/Particles/text/PowerUp_text_ChainBlast";
	}
	
}
