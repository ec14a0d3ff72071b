using UnityEngine;

/// <summary>
/// Takes m_iInDamageMod off each hit that does not penetrate, and with m_iChanceToNegate percent
/// negates such a hit entirely.
/// </summary>
public class DamageReduction : SpecialPowerBase
{
	public int m_iChanceToNegate = 0;

	public override int ResolveDamage(AttackInfo info, int iDamage)
	{
		if (!info.Penetrating && Random.Range(0, 100) < m_iChanceToNegate)
		{
			return 0;
		}
		return base.ResolveDamage(info, iDamage);
	}
}
