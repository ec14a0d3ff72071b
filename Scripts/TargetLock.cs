/*
 * An activated power with a life increment of 30 whose life starts at the next close or ranged
 * attack. CANT_REDUCE_DMG_TO_ZERO is the only rule it reports as applicable.
 */
using UnityEngine;

public class TargetLock : SpecialPowerBase {

	public TargetLock ()
	{
		
	}

	private void Awake()
	{
		m_activateType = SpecialPowerBase.Type.ACTIVATED;
		m_fLifeIncrement = 30f;
		m_bLifeStartsOnEvent = true;
		m_lifeEvents = new PowerBase.LifeEvent[2];
		m_lifeEvents[0] = LifeEvent.START_CLOSE_ATTACK;	
		m_lifeEvents[1] = LifeEvent.START_RANGE_ATTACK;
		
	}
	
	public override bool IsPowerRuleApplicable(AttackInfo attack, PowerBase.Rule rule)
	{
		if(rule == PowerBase.Rule.CANT_REDUCE_DMG_TO_ZERO)
		{
			return true;
		}
		return false;
	}
	
}
