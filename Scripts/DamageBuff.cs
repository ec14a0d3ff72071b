using System;
 
/// <summary>
/// Damage Bonus Buff.
/// </summary>
public class DamageBuff : SpecialPowerBase
{
	void Awake()
	{
		m_range = Ranges.BOTH;
		m_activateType = Type.PASSIVE;
		// Passive buff for both ranges: outgoing damage plus one.
		m_iOutDamageMod = 1;
	}
}
