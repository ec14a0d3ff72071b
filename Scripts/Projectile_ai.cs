/*
 * Base behaviour for pooled projectiles. Initialize binds the attacker, target, power and weapon,
 * then computes an aim point and a chest-height offset. It then calls the virtual hooks
 * RotateTowardsTarget, AdjustSpeed and SetStartPosition. Update does nothing until Initialize has
 * run. Each frame it retargets, moves through MovementUpdate and spins. When the target position
 * is zero or the target has died, it resolves the hit: CanSpawnEffect gates SpawnEffect, and after
 * that the projectile either heads back to the thrower or returns to the pool once CanDestroySelf
 * allows it.
 */
using UnityEngine;

public class Projectile_ai : FigureBase
{
	public enum RotationAxis
    {
		AXIS_NO_ROTATION = 0,
		AXIS_UP,
		AXIS_FORWARD,
		AXIS_RIGHT
	};
	
    // data
    public RotationAxis m_rotationAxis;
    public float m_angularSpeed;
    public bool m_ReturnToThrower = false;
	public float m_fSpeed = 30.0f;
	/// <summary>
	/// -99 is a sentinel: the first Reset captures the inspector speeds, and later Resets restore
	/// them.
	/// </summary>
	protected float m_fSpeedReset = -99.0f;
    protected float m_angularSpeedReset = -99.0f;

	protected GameObject m_goTarget;
	protected GameObject m_goAttacker;
	protected Transform m_transformTarget;
	protected FigureBase m_fbTarget;
	protected PowerBase m_attackPower;
	
	private Vector3 m_vecOrigTargetPos;
		
	private AttackInfo m_attack = null;
	
	protected bool m_bMiss = false;
	protected bool m_bInitialized = false;
	protected bool m_bFollowTarget = false;
	protected bool m_bSpawningEffect = false;
	
	protected float m_fTargetHeight = 0.0f;
	
	protected Transform m_transformWeapon = null;
	
	private bool m_bReturningToThrower = false;
	
	private bool m_bDestroyNextTick = false;
	
	// Use this for initialization
	public virtual void Start () 
    {
		// Projectiles opt out of the hash map and do not need a ticket.
		m_bUseHashMap = false;
		m_bNeedsTicket = false;

		IsMoving = true;
	}
	
	public virtual void Reset () 
    {
		if( m_fSpeedReset == -99.0f )
		{
			m_fSpeedReset = m_fSpeed;
		}
		m_fSpeed = m_fSpeedReset;
		if( m_angularSpeedReset == -99.0f )
		{
			m_angularSpeedReset = m_angularSpeed;
		}
		m_angularSpeed = m_angularSpeedReset;
		m_bMiss = false;
		m_bInitialized = false;
		m_bFollowTarget = false;
		m_bSpawningEffect = false;
		m_fTargetHeight = 0;
		m_transformWeapon = null;
		m_bReturningToThrower = false;
		m_bDestroyNextTick = false;
		m_attack = null;
	}

	public void Initialize(GameObject goAttacker, GameObject goTarget, PowerBase attackPower, bool bFollowtarget, Transform transformWeapon)
	{
		m_bNoOffscreenPointer = true;
		
		m_goTarget = goTarget;
		m_transformTarget = m_goTarget.transform;
		m_attackPower = attackPower;
		
		m_bNeedsTicket = false;
		
		m_bFollowTarget = bFollowtarget;
		
		m_transformWeapon = transformWeapon;
		
		Initialize();
		
		m_goAttacker = goAttacker;
		m_targetPosition = m_transformTarget.position;
		
		// On a miss, the aim is flattened to the horizontal and pushed one tile past the target.
		// For example, a target 3 units east lands at 3 plus the tile size east.
		if( m_bMiss )
		{
			Vector3 targetDirection = (m_targetPosition - m_MyTransform.position);
			targetDirection.y = 0;
			targetDirection.Normalize();
			
			m_targetPosition += targetDirection * m_fTileSize;
		}
		
		m_fbTarget = m_goTarget.GetComponent( "FigureBase" ) as FigureBase;
		if( m_fbTarget )
		{
			// For a target above the attacker, the chest offset is used. Otherwise the chest
			// offset is shifted by a random amount in [-0.5, 0.25]. The result is clamped to at
			// least 0.1. A target without a FigureBase gets a height of 2.
			if( m_targetPosition.y > goAttacker.transform.position.y + .1f )
				m_fTargetHeight = m_fbTarget.GetChestHeightOffset();
			else
				m_fTargetHeight = m_fbTarget.GetChestHeightOffset() - Random.Range(0.0f, 0.75f) + 0.25f;

			
			if( m_fTargetHeight < 0.1f )
			{
				m_fTargetHeight = 0.1f;
			}
		}
		else
		{
			m_fTargetHeight = 2;
		}

		m_vecOrigTargetPos = m_targetPosition;
		
		RotateTowardsTarget();
		
		// AdjustSpeed needs the target and attacker fields set above. SetStartPosition runs after
		// m_bInitialized becomes true.
		AdjustSpeed();
		
		m_bInitialized = true;
		
		SetStartPosition();
	}
	
	protected virtual void SetStartPosition()
	{
		
	}
	
	public void Initialize(AttackInfo info, bool bProjectilesTrackTarget, Transform transformWeapon)
	{
		// The follow flag passed in applies during the inner Initialize (including AdjustSpeed).
		// Afterwards it is replaced by !m_bMiss.
		m_bMiss = (info.Result == PowerBase.AttackResult.MISS);
		Initialize(info.Attacker.gameObject, info.Target.gameObject, info.Power, bProjectilesTrackTarget, transformWeapon );
		
		m_attack = info;
		
		m_bFollowTarget = !m_bMiss;
	}
	
	// Update is called once per frame
	public override void Update () {
		
		if( m_bInitialized == false )
			return;

		

		// Retarget priority: the weapon when returning, then the live target plus the height
		// offset when following a hit, then the original aim point.
		if(m_bReturningToThrower && m_transformWeapon != null)
		{
			m_targetPosition = m_transformWeapon.position;
		}
		else
		if( m_bFollowTarget && m_transformTarget && !m_bMiss )
		{
			m_targetPosition = m_transformTarget.position;
			m_targetPosition.y += m_fTargetHeight;
		}
		else
		{
			m_targetPosition = m_vecOrigTargetPos;
		}
		
		MovementUpdate();
		
		if( m_rotationAxis != RotationAxis.AXIS_NO_ROTATION )
        {
			RotateProjectile();
		}
		
		if( m_targetPosition.sqrMagnitude == 0.0f || 
		    (m_fbTarget && m_fbTarget.IsDead() && m_ReturnToThrower == false))
        {
			
			// A returning projectile notifies the attacker once and sets m_bDestroyNextTick, so
			// later ticks fall through to the pool branch.
			if( m_bReturningToThrower && !m_bDestroyNextTick )
			{
				m_fbTarget = m_goAttacker.GetComponent( "FigureBase" ) as FigureBase;
				if( m_fbTarget )
				{
					m_fbTarget.ThrownWeaponRetreived();
				}
				m_bDestroyNextTick = true;
			}
			else
			if( m_bSpawningEffect && CanDestroySelf() || 
			    (m_fbTarget && m_fbTarget.IsDead() && m_ReturnToThrower == false))
            { 
				// return to pool
				ResourceManager.ReturnToPool( this.gameObject );
			}
			else
			if( CanSpawnEffect() )
            {
				SpawnEffect();
				// Return-to-thrower reuses this projectile at 1.5 times the captured base speed,
				// aimed at the weapon.
				if(m_ReturnToThrower && m_bReturningToThrower == false && m_transformWeapon != null)
				{
					m_bReturningToThrower = true;
					m_targetPosition = m_transformWeapon.position;
					m_fSpeed = m_fSpeedReset * 1.5f;
					IsMoving = true;
				} 
				else // happens when it is a normal projectile
				if( CanDestroySelf() )
				{	// return to pool					
					ResourceManager.ReturnToPool( this.gameObject );
				}
			}
		}
	}
	
	private void SpawnEffect()
    {
		m_bSpawningEffect = true;
		
		if( (m_bFollowTarget == false) && (m_transformTarget != null ))
		{
			// 3.125 is 2.5² / 2. If a non-following projectile's target has moved more than about
			// 1.77 units from the original aim, no hit is applied.
			if( (m_vecOrigTargetPos - m_transformTarget.position).sqrMagnitude > 3.125f ) // ~approx (2.5f *2.5f/2)
            {
				if( Debug.isDebugBuild )
				{
					Debug.Log("Projectile SpawnEffect Miss");
				}
				// MISS
				return;
			}
		}
		// Without AttackInfo, the power's OnHit is given GameObjects. With AttackInfo, a damage
		// result applies the hit and its secondary effect, and any other result plays miss effects
		// and notifies the target.
		if( m_attack == null )
		{
			if( m_attackPower && m_goTarget )
            {	
				m_attackPower.OnHit(m_goAttacker, m_goTarget, GetGameState(), m_MyTransform.position);
			}
        }
		else
		{
			if( PowerBase.IsDamageResult(m_attack.Result))
			{
				m_attack.Power.OnHit(m_attack, GetGameState(), m_MyTransform.position);
				m_attack.ActivateSecondary();
			}
			else
			{
				m_attack.Power.PlayHitEffects(m_attack.Target, false, PowerBase.AttackResult.MISS);
				m_attack.Target.AttackAgainstMeMissed(m_goAttacker);
			}
		}
	}

	private void RotateProjectile()
    {
		if( m_angularSpeed == 0.0f )
			return;
		
		// Rotation is m_angularSpeed degrees per second about the chosen axis.
		switch( m_rotationAxis )
		{			
		case RotationAxis.AXIS_UP:
			m_MyTransform.Rotate( m_MyTransform.up * Time.deltaTime * m_angularSpeed );
            break;
		case RotationAxis.AXIS_FORWARD:
			m_MyTransform.Rotate( Vector3.forward * Time.deltaTime * m_angularSpeed, Space.Self );
			break;
		case RotationAxis.AXIS_RIGHT:
			m_MyTransform.Rotate( Vector3.right * Time.deltaTime * m_angularSpeed, Space.Self  );
			break;
		default:
            break;
		}
	
	}
	
	protected override bool IamRotating()
    {
		return (m_rotationAxis != RotationAxis.AXIS_NO_ROTATION );
	}
	
	public bool IsReturnToThrower() 
	{
		return (m_ReturnToThrower);						   
	}
	
	protected bool IsMiss()
	{
		return m_bMiss;
	}

	//-----------------------------------------
	// Virtual methods for derived classes
	//-----------------------------------------
	public virtual void AdjustSpeed() 
	{
	}

	public virtual bool CanSpawnEffect()
	{
		return true;
	}
	
	public virtual bool CanDestroySelf()
	{
		return true;
	}
	
	public override float GetBaseSpeed()
	{
		return m_fSpeed;
	}
	
	public override bool IsFigure()
    {
		return false;
	}
}
