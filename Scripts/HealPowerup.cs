/*
 * Heals figures when the pickup is activated. Activate plays effects, builds a target queue, heals
 * each target, reports the object's name for analytics and then calls the base Activate.
 * FindTargets takes either the activator alone or every hero or villain within grid range,
 * depending on the activator's side. Heal rolls an amount per target and applies it as regen, then
 * calls Deactivate, which destroys the pickup object. OnDestroy also removes the offscreen
 * pointer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HealPowerup : Activatable {
	public bool		m_debug;
	public bool		m_bAffectActivatorOnly = true;
	public float	m_fRange = 1.0f;
	public int	    m_iMinHeal = 1;
    public int	    m_iMaxHeal = 6;
	/// <summary>
	/// The queue is rebuilt on every FindTargets call.
	/// </summary>
	private Queue<GameObject>	m_targets;

	
	protected override void Awake() {
		m_effects.HitSound = "Sounds/powerups/fx_powerup_pickup";
		m_effects.OverheadHitEffect = "MFV/Particles/text/PowerUp_text_Healing";
		m_effects.ChestHitEffect = "MFV/Particles/Powers/PowerUp_Healing_Hit";
        base.Awake();
    }
    public override bool Activate() {
		PlayActivationEffects();
        FindTargets();
		Heal();

        //
        //   Tell game analytics
        //
        PowerupObj.SendData(this.gameObject.name);
        
        //Activate our base class, this sets the target.
        return base.Activate();
    }

    public override bool Deactivate() {
        Destroy(this.gameObject);
        
        return base.Deactivate();
    }

    public void OnDestroy() {
        if (m_offscreenPointer != null) {
            Destroy(m_offscreenPointer);
        }
    }

    protected void FindTargets() {
        m_targets = new Queue<GameObject>();
        
        MineTrigger mt = this.gameObject.GetComponent<MineTrigger>();

        // Without a trigger or an activator, the queue stays empty, so Heal heals no one but still
        // deactivates the pickup.
        if (!mt || !mt.Activator) {
            Debug.LogWarning("HealPowerup::FindTargets failed to get trigger or activator");
            return;
        }
        GameObject activator = mt.Activator;
        if (m_bAffectActivatorOnly) {
            if (activator != null) {
                m_targets.Enqueue(activator);
            } else {
                Debug.Log("FindTargets null activator");
            }
        } else { // Find all owned units
            FigureBase obj = activator.GetComponent<FigureBase>();
            if (!obj) {
                return;
            }
            GameObject[] objList;
            // A villain activator heals the enemy list, and any other activator heals the hero
            // list.
            if (obj.IsVillain()) {
                objList = Utils.GetEnemies();
            } else {
                objList = Utils.GetHeroes();
            }
            foreach (GameObject unit in objList) {
                if (!unit) { continue; }
                if (!unit.transform) { continue; }
                // The activator is at distance 0, so it qualifies whenever it appears in the list.
                if (Utils.GridDistanceBetween(activator.transform.position, unit.transform.position) <= m_fRange) {
                    m_targets.Enqueue(unit);
                }
            }
        }
    }
        
    protected virtual void Heal() {
		foreach (GameObject target in m_targets) {
            FigureBase fb = target.GetComponent<FigureBase>();

            // With m_debug set, a target without a FigureBase is logged, the pickup is deactivated
            // and the loop moves on.
            if (m_debug && fb == null) {
                Debug.LogWarning("FigureBase not found for " + target.name + ", unable to use powerup");
                Deactivate();
                continue;
            }

            int iHealAmt;
			// Random.Range on ints excludes its maximum, so the defaults of 1 and 6 heal 1 to 5.
			// Equal or inverted bounds always heal exactly m_iMinHeal.
			if (m_iMinHeal >= m_iMaxHeal) {
				iHealAmt = m_iMinHeal;
			} else {
				iHealAmt = Random.Range(m_iMinHeal, m_iMaxHeal);
			}

			bool bIgnoreSP = true;

            fb.ApplyRegen(iHealAmt, this.gameObject, bIgnoreSP);
			if(m_debug) Debug.Log("Healing "+target.name+" for "+iHealAmt);

			PlayHitEffects(target);
		}
        Deactivate();
	}
}
