/*
 * Passive strength buff whose life begins on a close or ranged attack event. AdjustDamage writes
 * to the combat log and adds m_iDamageMod to the damage, whatever the range.
 */
using UnityEngine;

public class StrengthPowerup : SpecialPowerBase {
	public int		m_iDamageMod = 1;

	// Use this for initialization
	public void Awake () {

		m_activateType      = Type.PASSIVE;

		m_effectManager.HitSound = "Sounds/powerups/fx_powerup_pickup";
		m_effectManager.OverheadActivationEffect = "MFV/Particles/text/PowerUp_text_Strength";
		m_effectManager.ChestHitEffect = "MFV/Particles/Powers/PowerUp_Strength";

		m_bLifeStartsOnEvent = true;
		m_lifeEvents = new LifeEvent[2];
		m_lifeEvents[0] = LifeEvent.START_CLOSE_ATTACK;
		m_lifeEvents[1] = LifeEvent.START_RANGE_ATTACK;
	}

	public override void AdjustDamage(ref int iValue, Ranges range) {
        IngameUI.Instance.AddCombatLog("STRENGTH increases damage by " + m_iDamageMod + "!", Color.green);
        // With the default modifier of 1, a 3-damage hit becomes 4.
        iValue += m_iDamageMod;
	}
	
}
