using UnityEngine;
using System;

/// <summary>
/// One click of a combat dial: the four combat values and the power shown on each of them.
/// </summary>
[Serializable]
public class ClickSetting
{
	public int m_Speed = 8;
	public int m_AttackValue = 9;
	public int m_DefenseValue = 16;
	public int m_DamageValue = 2;
	public SpecialPowerBase m_SpeedPower;
	public SpecialPowerBase m_AttackPower;
	public SpecialPowerBase m_DefensePower;
	public SpecialPowerBase m_DamagePower;
}

/// <summary>
/// One build of a figure: its dial (m_Clicks, spent from the first to the last), range in tiles
/// and combat abilities.
/// </summary>
[Serializable]
public class DialSettings
{
	public enum BuildType
	{
		HEAVY_ARMOR,
		HIGH_SPEED,
		LEADER,
		MELEE_BRUTE,
		RANGED_AREA,
		RANGED_SINGLE,
		USE_DEFAULT
	}

	public enum SpeedAbility { NORMAL, FLYING, SWIMMING, TRANSPORTER }
	public enum AttackAbility { NORMAL, DUO, SHARPSHOOTER }
	public enum DefenseAbility { NORMAL, INDOMITABLE }
	public enum DamageAbility { NORMAL, TINY, GIANT, COLOSSAL }

	public BuildType m_buildType = BuildType.LEADER;
	public int m_range = 0;
	public ClickSetting[] m_Clicks = new ClickSetting[0];
	public SpeedAbility m_speedAbility = SpeedAbility.NORMAL;
	public AttackAbility m_attackAbility = AttackAbility.NORMAL;
	public DefenseAbility m_defenseAbility = DefenseAbility.NORMAL;
	public DamageAbility m_damageAbility = DamageAbility.NORMAL;

	// e.g. HEAVY_ARMOR gives "build_heavy_armor".
	public string GetBuildIconName()
	{
		return "build_" + m_buildType.ToString().ToLowerInvariant();
	}

	// Prefix of the build button sprites; callers append "BTN_UP", "BTN_DOWN" or "TAG".
	public string GetBuildButtonIconName()
	{
		return m_buildType.ToString() + "_";
	}
}
