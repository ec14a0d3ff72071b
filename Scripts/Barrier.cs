/*
 * Shields its owner with a pool of charges that absorbs damage point for point. Activate refills
 * the pool and adds this power as an effect on the figure. ResolveDamage then drains the pool on
 * each qualifying hit, and UpdateBuff reports false once the pool is empty. m_fLife mirrors the
 * remaining charges.
 */
using UnityEngine;

public class Barrier : SpecialPowerBase {
    private int m_iCurrCharges;

    public int m_iMaxCharges = 10;

    public bool m_bModPenetrating = false;
	
	
	public void Awake() {

		// The life value starts at the full charge count, so it tracks the remaining charges once
		// ResolveDamage updates it.
		m_fLifeIncrement = m_iMaxCharges;

        m_activateType = Type.ACTIVATED;
        SetStringIfNull(ref m_sIconName, "Barrier");
		
		m_effectManager.FloorActivationEffect = "MFV/Particles/Powers/pwrFx_Barrier";
		m_effectManager.m_bAttachFloorActivationEffect = true;
		m_effectManager.OverheadActivationEffect = "MFV/Particles/text/text_Barrier";
		m_effectManager.ActivationSound = "Sounds/powers/fx_sound_power_barrier";

	}

    public override AttackResult Activate(GameObject goAttacker, GameObject goTarget) {
        FigureBase fbAttacker = goAttacker.GetComponent<FigureBase>();
        if(fbAttacker) {
            m_iCurrCharges = m_iMaxCharges;
            fbAttacker.AddEffect(this);			
            PlayActivationEffects(fbAttacker);
            return base.Activate(goAttacker, goTarget);
        }
        return AttackResult.INVALID_ATTACK;
    }

    public override bool UpdateBuff(float fDeltaTime) {
        if (m_iCurrCharges <= 0) {
            return false;
        }
        return true;
    }
    public override int ResolveDamage(AttackInfo info, int iDamage) {
        // An empty barrier passes damage through untouched.
        if (m_iCurrCharges <= 0) { return iDamage; }
        
        // Penetrating hits bypass the barrier unless m_bModPenetrating is set.
        if (m_bModPenetrating || !info.Penetrating) {
            // With 10 charges, a 13-damage hit lets 3 through and empties the pool; a 4-damage hit
            // is fully absorbed and leaves 6 charges.
            if (iDamage >= m_iCurrCharges) {
				iDamage-=m_iCurrCharges;
                if (m_bDebug) Debug.Log("Barrier will reduce damage by " + m_iCurrCharges);
                m_iCurrCharges = 0;
            } else {
                m_iCurrCharges -= iDamage;
                if (m_bDebug) Debug.Log("Barrier will reduce damage by " + iDamage);
                iDamage = 0;
            }
            m_fLife = m_iCurrCharges;
        }
        return iDamage;
    }
}
