/*
 * Stuns figures when the pickup is activated, using the same flow as the other Activatable
 * pickups: find targets, optionally fail when there are none, play effects, Stun, send analytics,
 * then run the base Activate. Targets are the activator alone or the units within tile range,
 * chosen by hero status and the affect flags. Stun handles player figures differently from the
 * others, then Deactivate destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class StunwavePowerup : Activatable {
	public bool m_bAffectActivatorOnly;
	public bool m_bDebug;
	public int	m_fRange		= 5;
	/// <summary>
	/// Both affect flags default to false, so unless one is set in the inspector, a range search
	/// queues no one.
	/// </summary>
	public bool m_bAffectEnemies;
	public bool m_bAffectFriendlies;
	public float m_fStunWaveTime = 3.0f;
	
	private Queue<GameObject>	m_targets;
    public bool m_bFailIfNoTarget = false;
	
	protected override void Awake() {
		m_effects.ActivationSound = "Sounds/powerups/fx_powerup_stunwave";
		m_effects.FloorActivationEffect = "MFV/Particles/Powers/PowerUp_StunWave";
		m_effects.OverheadActivationEffect = "MFV/Particles/text/PowerUp_text_StunWave";
		m_effects.ChestHitEffect = "MFV/Particles/Powers/pwrFx_Incapacitate";
		base.Awake();
    }
    public override bool Activate() {
        FindTargets();
        //added in case there are no valid targets found nearby
        if(m_bFailIfNoTarget && m_targets.Count == 0) {
            return false;
        }
		
		PlayActivationEffects();
		Stun();
		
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
            GameObject activator = gameObject.GetComponent<MineTrigger>().Activator;
            if (activator != null) {
                m_targets.Enqueue(activator);
            }
            else {
                Debug.Log("FindTargets null activator");
            }
		} else {

            GameObject[] units = Utils.GetUnitsInTileRange(this.gameObject, m_fRange);
			
			foreach(GameObject target in units) {
	            if (m_bDebug) {
					Debug.Log("Found "+target.name+" with tag "+target.tag);
				}
				// The hero and non-hero conditions are exclusive, so each unit is queued at most
				// once.
				if((m_bAffectEnemies && !Utils.IsHero(target)) || (m_bAffectFriendlies && Utils.IsHero(target))) {
                    m_targets.Enqueue(target);
				}
            }
        }
    }
	
	protected virtual void Stun() {
		foreach (GameObject target in m_targets) {
            FigureBase fb = target.GetComponent<FigureBase>();

            // Objects without a FigureBase, or that are not figures, are skipped without hit
            // effects.
            if (!fb || !fb.IsFigure()) {
                continue;
            }
			
			// Players get an action token and have their navigation stopped. Other figures get an
			// attack timer of m_fStunWaveTime, 3 seconds by default, and are marked stunned.
			if(fb.IsPlayer()) {
                fb.GetActionTokenManager().AddToken(true);
                fb.StopNavMovement();
			} else {
				fb.SetAttackTimer (m_fStunWaveTime);
				fb.Stunned ();
			}
			
			PlayHitEffects(target);
		}
        Deactivate();
	}
}
