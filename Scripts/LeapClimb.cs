using UnityEngine;

/// <summary>
/// Leap/climb, given for a time by rocket boots: the figure ignores hindering terrain and always
/// breaks away.
/// </summary>
public class LeapClimb : SpecialPowerBase
{
	public override bool IsPowerRuleApplicable(AttackInfo attack, PowerBase.Rule rule)
	{
		return rule == PowerBase.Rule.IGNORE_HINDERING || rule == PowerBase.Rule.IGNORE_BREAKAWAY;
	}
}
