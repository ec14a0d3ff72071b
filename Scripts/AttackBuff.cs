using System;
/// <summary>
///  Attack Bonus
/// </summary>
public class AttackBuff : SpecialPowerBase
{
	/// <summary>
	/// Passive buff for both ranges: attack plus one.
	/// </summary>
	void Awake()
	{
		m_range = Ranges.BOTH;
		m_activateType = Type.PASSIVE;
		m_iAttackMod = 1;
	}
}
