using UnityEngine;
using System;


public class SpecialPowerBase : PowerBase
{
	public enum Type { ACTIVATED, PASSIVE, PERM_PASSIVE = 2}
	public enum ActivationTime { IMMEDIATE = 0, QUEUED = 1 }
	
	// Members
	public bool m_bStackable = false;
	
	// how much the power changes the figure's attack or defense mod.  This is the amount to increase BY, not the amount to increase TO.
	private short m_iOrigMod = 0;
	public short OrigMod 
	{
		get { return m_iOrigMod; }
		set { m_iOrigMod = value; }
	}
	
	public bool Stackable {
		get { return m_bStackable; }
	}
	public bool m_bFromItem = false;
	public bool FromItem {
		get { return m_bFromItem; }
		set { m_bFromItem = value; }
	}
	
	protected Type m_activateType = Type.ACTIVATED;
	public Type ActivateType {
		get { return m_activateType; }
		set { m_activateType = value; }
	}
	
	protected ActivationTime m_activationTime = ActivationTime.IMMEDIATE;
	public ActivationTime ActivateTime {
		get { return m_activationTime; }
	}
	
	protected bool m_bNeedsTarget = false;
	public bool NeedsTarget {
		get { return m_bNeedsTarget; }
	}
	
	protected FigureBase m_fbAttacker;
	/// <summary>
	/// The first FigureBase found is cached, so later calls return it even for a different
	/// goAttacker.
	/// </summary>
	public FigureBase GetAttackerFigureBase( GameObject goAttacker)
	{
		if( m_fbAttacker == null)
		{
			m_fbAttacker = goAttacker.GetComponent<FigureBase>();
		}
		return m_fbAttacker;
	}
	
	/// <summary>
	/// Powers with no target are always in range. Ranged reaches (RANGE, BOTH, ALL) ignore
	/// distance. Anything else needs grid distance within the attacker's melee range.
	/// </summary>
	public virtual bool IsTargetInRange( GameObject goAttacker, GameObject goTarget)
	{
		if( !NeedsTarget)
			return true;
		
		if( !goTarget)
			return false;		// we can target something without a selection because we handle the power as a special attack
		
		PowerBase.Ranges range = Range;
		if( range == PowerBase.Ranges.BOTH || range == PowerBase.Ranges.ALL || range == PowerBase.Ranges.RANGE)	// if we can attack both melee and ranged
			return true;
		
		int iDist = Utils.GridDistanceBetween( goAttacker.transform.position, goTarget.transform.position);
		FigureBase fb = GetAttackerFigureBase( goAttacker);
		if( iDist <= fb.GetMeleeRange())
			return true;
		return false;
	}
	

	// VIS - used as the ID for the power, so it must be unique among other powers
	public string m_sIconName;
	
	public string IconName {
		get 
		{
			return m_sIconName; 
		}
	}

	protected string m_buffType = null;
	public  string BuffType {
		get { return m_buffType; }
	}
		
	
	// Methods
	// do stuff when power is activated... just sets a generic timer here
	// this should probably be overridden in subclasses
	public override AttackResult Activate( GameObject goAttacker, GameObject goTarget)
	{
		FigureBase fb = GetAttackerFigureBase( goAttacker);
		if( fb == null || fb.IsDead() )
			return AttackResult.INVALID_ATTACK;
		
		// Adds one increment, capped at two. With increment 5 and life 8: 13, capped to 10.
		// m_fMaxLife then matches the capped value.
		m_fLife += m_fLifeIncrement;
		if( m_fLife > m_fLifeIncrement * 2f )	// can't save up powers
			m_fLife = m_fLifeIncrement * 2;
		m_fMaxLife = m_fLife;

		WaitingForActivation = !m_bLifeStartsOnEvent; // cooldown hasn't been started yet
		
		ActivateBuff( goAttacker);
		
		return AttackResult.SUCCESS;
	}
	
	/// <summary>
	/// Does nothing when the attacker or its FigureBase is missing.
	/// </summary>
	protected void ActivateBuff( GameObject goAttacker)
	{
		if( goAttacker)
		{
			FigureBase fb = GetAttackerFigureBase( goAttacker);
			if( fb)
			{
				fb.ActivateBuff( this);
			}
		}
	}
	
	virtual public void SecondaryActivate( AttackInfo info)
	{		
	}
	
	/// <summary>
	/// Penetrating attacks skip the base resolution and keep their full damage.
	/// </summary>
	public override int ResolveDamage( AttackInfo info, int iDamage)
	{
		if( !info.Penetrating)
			return base.ResolveDamage( info, iDamage);
		else
			return iDamage;
	}
	
	virtual public void QueuedForActivation( GameObject goActivator)
	{
	}
	
	/// <summary>
	/// Only PASSIVE powers are cleared on click; ACTIVATED and PERM_PASSIVE stay.
	/// </summary>
	virtual public bool ClearOnClick()
	{
		bool bClear = false;
		switch( m_activateType)
		{
		case Type.ACTIVATED:
			bClear = false;
			break;
			
		case Type.PERM_PASSIVE:
			bClear = false;
			break;
			
		case Type.PASSIVE:
			bClear = true;
			break;
		}
		return bClear;
	}
	
}
