using System;

/// <summary>
/// Defense Bonus Buff.
/// </summary>
public class DefenseBuff : SpecialPowerBase
{
	void Awake()
	{
		m_range = Ranges.BOTH;
		m_activateType = Type.PASSIVE;
		// Passive buff for both ranges: defense plus one.
		m_iDefenseMod = 1;
	}
}
