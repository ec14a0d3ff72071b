/*
 * Damages figures with dice rolls when the pickup is activated. Activate builds a target queue and
 * can fail when it is empty. Otherwise it plays effects, runs Strike, reports to analytics and
 * calls the base Activate. FindTargets takes the activator alone or the units within tile range,
 * filtered by the Enemy tag and the two affect flags. Strike brackets the hits with the
 * achievement manager's BeginOrbitalStrike and EndAttack. It gives each living target an
 * armour-ignoring hit from the activator's figure, then Deactivate destroys the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OrbitalPowerup : Activatable {
    public bool m_bAffectActivatorOnly = false;
    public bool m_debug;
    public bool m_bFailIfNoTarget = false;
    private FigureBase m_fbSource;

    public int m_iHowManyDice = 3;
	/// <summary>
	/// Despite the prefix, this is a whole number of tiles passed to GetUnitsInTileRange.
	/// </summary>
	public int	m_fRange = 5;
	public bool m_bAffectEnemies = true;
	public bool m_bAffectFriendlies = true;

	private Queue<GameObject>	m_targets;


	protected override void Awake() {
		m_effects.ActivationSound = "Sounds/powerups/fx_powerup_orbitalstrike";
		m_effects.FloorActivationEffect = "MFV/Particles/Powers/pwrFx_PulseWave";
		m_effects.OverheadActivationEffect = "MFV/Particles/text/PowerUp_text_OrbitalStrength";
		m_effects.ChestHitEffect = "MFV/Particles/hits/FX_Hit_B White";
		base.Awake();
	}
    public override bool Activate() {
        FindTargets();
        //added in case there are no valid targets found nearby
        if(m_bFailIfNoTarget && m_targets.Count == 0) {
            return false;
        }

        PlayActivationEffects();
        Strike();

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
		
		if(m_bAffectActivatorOnly) {
            // This expects a MineTrigger on the same object.
            GameObject activator = gameObject.GetComponent<MineTrigger>().Activator;
            if (activator != null) {
                m_targets.Enqueue(activator);
            }
            else {
                Debug.LogWarning("ORBITAL STRIKE FindTargets null activator");
            }
		} else {

            GameObject[] units = Utils.GetUnitsInTileRange(this.gameObject, m_fRange);
			
			foreach(GameObject target in units) {
	            if (m_debug) {
					Debug.Log("Found "+target.name+" with tag "+target.tag);
				}
				// Any tag other than "Enemy" counts as friendly. The two tests are exclusive, so
				// each unit is queued at most once.
				bool bIsEnemy = (target.tag == "Enemy");
				
				if(m_bAffectEnemies && bIsEnemy) {
                    m_targets.Enqueue(target);
				}
				
				if(m_bAffectFriendlies && !bIsEnemy) {
					m_targets.Enqueue(target);
				}
            }
        }
    }
	
	protected virtual void Strike() {
        AchievementMgr achMgr = FindObjectOfType(typeof(AchievementMgr)) as AchievementMgr;
        achMgr.BeginOrbitalStrike();
        foreach (GameObject target in m_targets) {
            FigureBase fb = target.GetComponent<FigureBase>();

            if (m_debug && fb == null) {
                Debug.LogWarning("FigureBase not found for " + target.name + ", unable to use powerup");
                Deactivate();
                return;
            }

            // The damage is rolled before the Source check below.
            int damage = RollDice(m_iHowManyDice);
            
            bool ignoreArmor = true;
            // Without a source figure, the loop stops for all remaining targets, but EndAttack and
            // Deactivate still run.
            if (Source == null) break;
            FigureBase attackingFigure = target.GetComponent<FigureBase>();
            if (!attackingFigure.IsDead()) { 
                // The hit carries no power, a SUCCESS result and the ignore-armour flag.
                AttackInfo info = new AttackInfo(Source, attackingFigure, null, PowerBase.AttackResult.SUCCESS, damage, ignoreArmor);
                fb.TakeDamage(info);
                if(m_debug) Debug.Log("Orbital Strike gives "+damage+" damage to "+target.name);

                PlayHitEffects(target);
            }
		}
        achMgr.EndAttack();
        Deactivate();
	}

	protected int RollDice(int iNumDice) {
		int iDamage = 0;

		for(int i =0;i<iNumDice;i++) {
			// Random.Range(1,7) yields 1 to 6, so the default 3 dice deal 3 to 18.
			iDamage += Random.Range(1,7);
		}

		return iDamage;
	}
    /// <summary>
    /// This resolves to the trigger activator's FigureBase on first use and caches it. It returns
    /// null while there is no trigger or activator, and the setter can override it.
    /// </summary>
    public FigureBase Source {
        get { 
            if (m_fbSource == null) {
                MineTrigger mt = this.gameObject.GetComponent<MineTrigger>();
                if (mt != null && mt.Activator) {
                    m_fbSource = mt.Activator.GetComponent<FigureBase>();
                }
                else { return null; }
            }
            return m_fbSource; 
        }
        set { m_fbSource = value; }
    }
}
