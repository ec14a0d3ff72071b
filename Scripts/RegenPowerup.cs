/*
 * Passive regeneration buff. AdjustHealTime scales heal timers by m_fRateMult. Once per
 * accumulated second, UpdateBuff rolls m_fNextClickChance and grants one point of regen when the
 * figure's current click HP equals its permanent click HP.
 */
using UnityEngine;

public class RegenPowerup : SpecialPowerBase {
    private float m_fNextCheck;
    private FigureBase m_fbPlayer;

	public float	m_fRateMult = 0.5f;
    public float m_fNextClickChance = 0.2f; 

	public void Awake() {
		
        m_activateType      = Type.PASSIVE;

		m_effectManager.HitSound = "Sounds/powerups/fx_powerup_pickup";
		m_effectManager.OverheadActivationEffect = "MFV/Particles/text/PowerUp_text_Regeneration";
		m_effectManager.ChestHitEffect = "MFV/Particles/Powers/PowerUp_Healing_Hit";
        m_fNextCheck = 1.0f;
    }
    
	public override float AdjustHealTime(float fTime) {
		// With the default 0.5, a 4-second heal timer becomes 2 seconds.
		return fTime*m_fRateMult;
	}
    
    public override bool UpdateBuff(float fDeltatime) {
        m_fNextCheck -= fDeltatime;
        if (m_fNextCheck <= 0.0f) {
            // Adding a second instead of resetting keeps the checks on whole-second steps when
            // frame times vary.
            m_fNextCheck += 1.0f;
            if (Random.value <= m_fNextClickChance) {
                if (m_fbPlayer == null) {
                    m_fbPlayer = this.GetComponent<FigureBase>();
                }
                if (m_fbPlayer != null && m_fbPlayer.CurrentClickHP == m_fbPlayer.PermClickHp) {
                    m_fbPlayer.ApplyRegen(1, this.gameObject, true);
                }
            }
        }
		
        base.UpdateBuff(fDeltatime);
        
        // This always reports the buff as still active, whatever the base class returns.
        return true;
    }
}
