using System;

/// <summary>
/// Speed Bonus Buff.
/// </summary>
public class SpeedBuff : SpecialPowerBase
{
	void Awake()
	{
		m_range = Ranges.BOTH;
		m_activateType = Type.PASSIVE;
		// Passive buff for both ranges: speed plus two.
		m_iSpeedMod = 2;
	}
}
