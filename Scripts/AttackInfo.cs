using UnityEngine;

/// <summary>
/// One resolved attack: who hit whom with which power, the outcome, the damage and whether the
/// damage goes through damage reduction (penetrating).
/// </summary>
public class AttackInfo
{
	private FigureBase m_attacker;
	private FigureBase m_target;
	private PowerBase m_power;
	private PowerBase.AttackResult m_eResult;
	private int m_iDamage;
	private bool m_bPenetrating;

	public AttackInfo(FigureBase attacker, FigureBase target, PowerBase power, PowerBase.AttackResult eResult, int iDamage, bool bPenetrating)
	{
		m_attacker = attacker;
		m_target = target;
		m_power = power;
		m_eResult = eResult;
		m_iDamage = iDamage;
		m_bPenetrating = bPenetrating;
	}

	public FigureBase Attacker
	{
		get { return m_attacker; }
	}

	public FigureBase Target
	{
		get { return m_target; }
	}

	public PowerBase Power
	{
		get { return m_power; }
	}

	public PowerBase.AttackResult Result
	{
		get { return m_eResult; }
		set { m_eResult = value; }
	}

	public int Damage
	{
		get { return m_iDamage; }
	}

	public bool Penetrating
	{
		get { return m_bPenetrating; }
		set { m_bPenetrating = value; }
	}

	// Fires the secondary effect of the attacking power (on impact of its projectile).
	public void ActivateSecondary()
	{
		SpecialPowerBase power = m_power as SpecialPowerBase;
		if (power)
		{
			power.SecondaryActivate(this);
		}
	}
}
