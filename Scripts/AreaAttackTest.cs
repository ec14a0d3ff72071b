/*
 * Fires a delayed pulse that damages units around this tile, timed by the inherited random pause
 * timer. Each time an animation is requested and no unit stands on the trigger's own tile, a
 * coroutine waits about 1.5 seconds, plays activation effects above the trigger, then deals 3
 * damage to each living figure within 2 tiles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AreaAttackTest : AnimatedTrigger
{
	float m_fCount = 0;
	
	public float m_fHeight = 3.0f;
	
	EffectManager m_effectManager = new EffectManager();
	
	/// <summary>
	/// The effect names are set before base.Awake so they are in place before the pause timer
	/// starts.
	/// </summary>
	protected override void Awake()
	{
		m_effectManager.ChestHitEffect = "MFV/Particles/hits/FX_Hit_B PulseWave";
		m_effectManager.OverheadActivationEffect = "MFV/Particles/powers/pwrFx_PulseWave";
		m_effectManager.OverheadCritEffect = "MFV/Particles/text/CritHit";
		m_effectManager.OverheadMissEffect = "MFV/Particles/text/text_Poof";
		
		base.Awake();
	}
	
	protected override void PlayAnimation (string sAnimation)
	{
		if (IsBlocked())
		{
			return;
		}
		
		StartCoroutine(AreaEffect());
		
		base.PlayAnimation (sAnimation);
	}
	
	protected bool IsBlocked()
	{
		GameObject[] goTargets = Utils.GetUnitsInTileRange(gameObject, 0);
		return goTargets == null ? false : true;
	}
	
	protected IEnumerator AreaEffect()
	{	
		// m_fCount rises by 0.1 every 0.1 s, so the loop runs about fifteen times before the
		// pulse; it is reset afterwards for the next pulse.
		while (m_fCount < 1.5)
		{
			m_fCount += 0.1f;
			yield return new WaitForSeconds(0.1f);
		}
	
		m_fCount = 0;
		m_effectManager.PlayActivationEffects(gameObject, transform, transform.position.y + m_fHeight, transform.position.y + m_fHeight, false);
		
		int iRange = 2;
		
		GameObject[] goTargets = Utils.GetUnitsInTileRange(gameObject, iRange);
		
		if (goTargets != null && goTargets.Length > 0)
		{
			int iDamage = 3;
			foreach (GameObject target in goTargets)
			{
				FigureBase fbTarget = target.GetComponent<FigureBase>();
				
				if (fbTarget && !fbTarget.IsDead())
				{
					bool bIsUnitKO = fbTarget.TakeDamage(iDamage, gameObject);
					m_effectManager.PlayHitEffects(fbTarget, bIsUnitKO, PowerBase.AttackResult.SUCCESS);
				}
			}
		}
	}

	// Doing this empty turns it off.
	protected override void OnTriggerEnter (Collider other)
	{
	}	
}
