/*
 * Support power: on activation it scans figures within m_iRange tiles and picks the living figure
 * on the attacker's side, possibly the attacker itself, with the highest CurrentClick. It heals
 * that figure by m_iDiceCount d6 through ApplyRegen and plays hit effects on it. It returns MISS
 * when no figure qualifies.
 */
using UnityEngine;


/*********************************************************
 * Support
 * 
 * How:   On activation, finds the allied figure with the highest click within range and heals them with 3d6.
 * 
*********************************************************/

public class Support : SpecialPowerBase 
{
	public int m_iRange = 3;
	public int m_iDiceCount = 3;
	
	// Use this for initialization
	public void Awake () 
	{
		m_activateType = Type.ACTIVATED;
		
		SetStringIfNull( ref m_sIconName, "Support");
		

		m_effectManager.OverheadHitEffect = m_effectManager.OverheadActivationEffect;
		m_effectManager.ChestHitEffect = "MFV/Particles/Powers/pwrFx_Support";
		m_effectManager.HitSound = "Sounds/powers/fx_sound_power_support";
	}
		
	override public AttackResult Activate( GameObject goAttacker, GameObject goTarget)
	{
		FigureBase fbTarget = null;
		
		FigureBase fbAttacker = goAttacker.GetComponent<FigureBase>();
		
		PlayActivationEffects( fbAttacker);
		
		GameObject[] findObjects = Utils.GetUnitsInTileRange( goAttacker, m_iRange);
		
		if (findObjects.Length > 0)
		{
			for (int i = 0; i < findObjects.Length; i++)
			{
				FigureBase fig = findObjects[i].GetComponent<FigureBase>();
				
				if (fig.IsHero() != fbAttacker.IsHero() || fig.IsDead())
				{
					continue;
				}
				else
				{
					// Strict greater-than keeps the first figure found when clicks tie.
					if (fbTarget == null || fig.CurrentClick() > fbTarget.CurrentClick())
						fbTarget = fig;
				}

			}
			
		}
		
		if (fbTarget != null)
		{
			int iValue = RollD6( m_iDiceCount);
			if( fbTarget.IsHero())
			{
				// Only for hero targets, reports the heal as negative damage; a roll of 11 sends
				// -11.
				PowerDamageObj.SendData( "Support", iValue * -1, 1, string.Empty, false);
			}
			string sOldHitEffect = m_effectManager.OverheadHitEffect;
			// When the attacker heals itself, the overhead hit effect would repeat the activation
			// effect already shown, so it is blanked for this one play and restored right after.
			if( fbTarget == fbAttacker && m_effectManager.OverheadHitEffect == m_effectManager.OverheadActivationEffect)
			{
				m_effectManager.ForceOverheadHitEffect(string.Empty);
			}
			PlayHitEffects( fbTarget, false, AttackResult.SUCCESS);
			m_effectManager.OverheadHitEffect = sOldHitEffect;
			fbTarget.ApplyRegen( iValue, gameObject, true);
			
			return AttackResult.SUCCESS;
		}
		
		return AttackResult.MISS;
	}
	
	private int RollD6( int iHowMany)
	{
		int retval = 0;
		
		for (int i = 0; i < iHowMany; i++)
		{
			// Integer Random.Range excludes the upper bound, so each die gives 1 to 6 and three
			// dice give 3 to 18.
			retval += Random.Range(1, 7);
		}
		
		return retval;
	}
}
