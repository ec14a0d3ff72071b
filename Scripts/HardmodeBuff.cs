using System;
/// <summary>
/// Buff in hardmode mode
/// </summary>
public class HardmodeBuff : SpecialPowerBase
{
	void Awake()
	{
		m_range = Ranges.BOTH;
		m_activateType = Type.PASSIVE;
		// Hardmode grants plus two attack, defense and speed and plus one damage.
		m_iAttackMod = 2;
		m_iDefenseMod = 2;
		m_iSpeedMod = 2;
		m_iOutDamageMod = 1;
	}
}
