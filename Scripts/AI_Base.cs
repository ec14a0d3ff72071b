/*
 * Runs a computer-controlled combat figure on top of FigureBase, one frame at a time. Update
 * drives everything in a fixed order: the selection timeout, the knockback state, death or
 * surrender handling, base.Update, the token and attack timers, and then, for figures the player
 * does not control, UpdateFigure and UpdateAnimations. UpdateFigure runs a throttled AI tick that
 * tries a queued power, a random special power, a basic attack, or a tile-by-tile move toward the
 * target. The knockback and death paths share the nav agent, the rigidbody and the fade timers.
 * The movement helpers share m_targetPosition and the latched m_bEnemyAware flag.
 */
using UnityEngine;
using System;

/// <summary>
/// Subclasses must override NeedToMove and AttemptToMove, because these versions log an error and
/// return false. Subclasses also supply targets through GetMovementTarget, GetAttackTargetTransform
/// and GetTargetObject, which all return null here.
/// </summary>
public class AI_Base : FigureBase 
{
#region Fields
	
	#region Constants
	
	/// <summary>
	/// A tile chosen by FindEmptyTileNextToTarget returns true at once only when the nav agent's
	/// remaining distance to it is at most this value.
	/// </summary>
	private const float MAX_NAVIGATION_DISTANCE = 20.0f;
	/// <summary>
	/// FindTarget scans no more often than this, in seconds. ApplyKnockback also uses this 0.8 as
	/// the most the landing point may rise above the figure.
	/// </summary>
	private const float NEXT_TARGET_SEARCH_DELAY = 0.8f;
	/// <summary>
	/// If the nav agent never reports arrival, UpdateKnockBack forces the knockback state forward
	/// once this many seconds have passed since ApplyKnockback.
	/// </summary>
	private const float MAX_KNOCKBACK_DURATION = 8.0f;
	/// <summary>
	/// Seconds between AI ticks. Start offsets the first tick by a random amount within one
	/// interval, so figures started on the same frame do not all decide on the same frame.
	/// </summary>
	private const float AICHECK_TICK_INTERVAL = 0.125f;
	/// <summary>
	/// A dead villain's body starts sinking this long after death. Offscreen, this is also the
	/// whole time before the body is destroyed.
	/// </summary>
	private const float BODY_DISAPPEAR_DELAY = 0.33f;
	/// <summary>
	/// Bosses use this both as the extra time before destruction and as the wait before sinking
	/// begins.
	/// </summary>
	private const float BOSS_BODY_DISAPPEAR_DELAY = 2.0f;
	/// <summary>
	/// An enemy's selection ring clears this long after it is selected. Allies use 66 seconds in
	/// Selected instead.
	/// </summary>
	private const float ENEMY_STAYS_SELECTED_TIME = 0.66f;
	private const float SURRENDER_DISAPPEAR_DELAY = 2.0f;
	/// <summary>
	/// UpdateFigure holds the attack timer this long while stun_end plays. Stunned subtracts the
	/// same amount when the figure has a stun_start clip.
	/// </summary>
	private const float STUN_END_DELAY = 0.75f;
	
	#endregion
	
	#region Vars
	
	/// <summary>
	/// States normally run NONE to OLD, using the single legacy clip, or NONE to START, MID,
	/// PLAYEND, END and back to NONE. UpdateKnockBackAnimation and ReachedKnockBackDestination
	/// advance them.
	/// </summary>
	public enum KnockBackState
	{
		KBS_NONE,
		KBS_OLD,
		KBS_START,
		KBS_MID,	
		KBS_PLAYEND,
		KBS_END
	};
	
	/// <summary>
	/// Only ProjectileAttackState reads this enum, and each of its cases currently does nothing.
	/// </summary>
	public enum AttackState
	{
		ATTACK_NONE,
		ATTACK_START,
		ATTACK_MID,
		ATTACK_PLAYEND,
		ATTACK_END
	};
	
	/// <summary>
	/// Holds the absolute time of the next AI tick. UpdateFigure advances it by one interval per
	/// frame instead of resetting it to the current time, so after a stall the ticks catch up at
	/// one per frame.
	/// </summary>
	protected float m_fNextAICheck = 0;
	/// <summary>
	/// SetAttackTarget stores a target here only when it is on another layer. TargetDead and
	/// StartSurrender clear it. UpdateFigure will not retarget to it.
	/// </summary>
	protected GameObject m_goMyAttacker = null;
	/// <summary>
	/// UpdateFigure makes no attack or move decisions until Time.time passes this value.
	/// </summary>
	protected float m_fNewTargetDelay = 0;
	/// <summary>
	/// FindTarget returns null until this time, even when a valid target is in range.
	/// </summary>
	protected float m_fNextFindTargetTime = 0;
	/// <summary>
	/// Holds the next time a dead body that is still animating probes below itself for a ledge or
	/// slope.
	/// </summary>
	protected float m_fNextGravityCheck = 0;
	/// <summary>
	/// Holds the absolute time the fade and sink begin. Zero means no fade is pending.
	/// </summary>
	protected float m_fStartBodyDisappearTime = 0;
	/// <summary>
	/// Records the height at death, so the sinking code can measure how far a physics-driven body
	/// has dropped.
	/// </summary>
	protected float m_fStartBodyHeight = 0;
	/// <summary>
	/// First holds a delay in seconds, then the absolute destroy time once Time.time is added.
	/// FadeMe interpolates alpha between field 49 and this value.
	/// </summary>
	protected float m_fBodyDestroyedTime = 0;
	/// <summary>
	/// Compared with Random.value on each allowed attack. At 0.1, about one attempt in ten tries a
	/// special power first.
	/// </summary>
	protected float m_fChanceToUseSpecPower = 0.1f;
	public float m_MaxAwarenessDistance = 11.0f;
	/// <summary>
	/// Squared awareness radius, set only in Start, so AwareOfTarget can compare sqrMagnitude
	/// directly. Changing m_MaxAwarenessDistance after Start does not update it.
	/// </summary>
	float m_maxAwarenessDistanceSquared;
	private GameObject m_goPlayer = null;
	private Transform m_transformPlayer = null;
	/// <summary>
	/// Holds the absolute time the current selection expires. Zero means no timer is running.
	/// </summary>
	private float m_fSelectionTimer = 0;
	private bool m_bSelected = false;
	/// <summary>
	/// Set once the dead body has been handed to sinking, physics or fading, so that setup runs
	/// only once.
	/// </summary>
	protected bool m_bDelayDestroyed = false;
	/// <summary>
	/// SetTempMovementPosition sets this for villains. While set, it blocks AI decisions and
	/// MoveIntoBoxingDistance, and UpdateFigure clears it once the villain stops moving.
	/// </summary>
	protected bool m_bForcedMove = false;
	protected bool m_bPlayerForcedMove = false;
	/// <summary>
	/// True while a dead body falls under Rigidbody gravity instead of the FigureBase
	/// m_bApplyGravity path.
	/// </summary>
	bool m_bApplyRigidBodyGravity = false;
	bool m_bPlayedShowcase = false;
	protected bool m_bTeleporting = false;
	protected bool m_bIsDummy = false;
	protected bool m_bIgnoreDamage = false;
	/// <summary>
	/// Once a dead body is found on a slope, m_qSlopeRotation is computed once and slerped toward
	/// every probe.
	/// </summary>
	bool m_bDeadOnSlope = false;
	Quaternion m_qSlopeRotation = Quaternion.identity;
	/// <summary>
	/// The first time no clip is playing after spawn, UpdateAnimations starts the click base
	/// rotating and clears this flag.
	/// </summary>
	private bool m_bWasSpawning = true;
	/// <summary>
	/// True when the knockback landing point has nothing below it. In MID this lets the target
	/// height be pulled down as well as up.
	/// </summary>
	bool m_bKnockBackLocOverNothing = false;
	/// <summary>
	/// Holds the position from the previous MID frame. An unchanged position with the nav agent
	/// enabled is treated as a stalled knockback.
	/// </summary>
	Vector3 m_vLastKnockBackPos = Vector3.zero;
	/// <summary>
	/// Holds the nav agent's acceleration from before ApplyKnockback multiplied it by ten. KBS_END
	/// restores it when it is nonzero.
	/// </summary>
	protected float m_fNavAcceleration = 0.0f;
	/// <summary>
	/// These renderers are cached by prepareForFade and faded by FadeMe.
	/// </summary>
	SkinnedMeshRenderer m_skinnedMeshRenderer = null;
	MeshRenderer m_weaponMeshRenderer = null;
	bool m_bHasSurrendered = false;
	bool m_bStunned = false;
	protected bool m_bHasAttacked = false;
	protected bool m_bTakenDamage = false;
	
	KnockBackState m_eKnockBackState = KnockBackState.KBS_NONE;
	AttackState m_eAttackState = AttackState.ATTACK_NONE;
	AttackInfo m_AttackInfo = null;
	string m_strAttackPlayingAnim = null;
	Transform m_tTargetTransform = null;
	
	#endregion
	
#endregion

#region Init
	
	public virtual void Start()
	{
		// Squares the awareness radius here so AwareOfTarget can test range without a square root.
		// For example, a radius of 11 gives 121.
		m_maxAwarenessDistanceSquared = m_MaxAwarenessDistance * m_MaxAwarenessDistance;
		m_iMaxTokens = 1;
		// Spreads the first tick randomly over [0, 0.125) seconds after start.
		m_fNextAICheck = Time.time + UnityEngine.Random.Range(0.0f, AICHECK_TICK_INTERVAL);
		m_vKnockBackLocation = Vector3.zero;
		m_qSlopeRotation = Quaternion.identity;
		Initialize();
	}
	
	/// <summary>
	/// Switches every material on the first skinned mesh, and on the right-hand mesh when a weapon
	/// prefab is set, to an alpha-capable shader, so FadeMe's alpha writes show. The toon detail
	/// shader becomes its tint-alpha variant with a grey tint. Any other shader loses a leading
	/// "Mobile/" and is looked up as "Transparent/" plus its name, so "Mobile/Diffuse" becomes
	/// "Transparent/Diffuse". If no such shader exists, the material keeps its shader. Reading
	/// .materials gives this renderer its own material instances, so other figures are not faded.
	/// </summary>
	private void prepareForFade()
	{
		Shader alphaDetailShader = Shader.Find ("ToonShader1.5/Toon Detail Outline/Perspective/Detail Tint Alpha");
		m_skinnedMeshRenderer = m_myGameObject.GetComponentInChildren<SkinnedMeshRenderer>();
		
		if (m_skinnedMeshRenderer != null)
		{
			foreach (Material material in m_skinnedMeshRenderer.materials)
			{
				string shaderName = material.shader.name;
				
				if (shaderName == "ToonShader1.5/Toon Detail Outline/Perspective/Detail" && alphaDetailShader != null)
				{
					material.shader = alphaDetailShader;
					material.color = new Color(0.6667f, 0.6667f, 0.6667f, 1.0f);
				}
				else
				{
					// Strips the mobile prefix so the name matches the non-mobile shader name
					// under "Transparent/".
					if (shaderName.StartsWith("Mobile/"))
						shaderName = shaderName.Substring("Mobile/".Length);
					
					// A material already on a transparent shader is left unchanged.
					if (!shaderName.StartsWith("Transparent/"))
					{
						Shader newShader = Shader.Find("Transparent/" + shaderName);
						
						if (newShader != null)
						{
							material.shader = newShader;
							material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
						}
					}
				}
			}
		}
		
		m_weaponMeshRenderer = null;
		
		// The weapon is found under the right hand only when a weapon prefab name is set. If the
		// hand has no MeshRenderer, only the body fades.
		if (m_WeaponPrefab != string.Empty)
		{
			Transform rightHand = GetRightHand();
			m_weaponMeshRenderer = rightHand.GetComponentInChildren<MeshRenderer>();
		
			if (m_weaponMeshRenderer != null)
			{
				foreach (Material material in m_weaponMeshRenderer.materials)
				{
					string shaderName = material.shader.name;
				
					if (shaderName == "ToonShader1.5/Toon Detail Outline/Perspective/Detail" && alphaDetailShader != null)
					{
						material.shader = alphaDetailShader;
						material.color = new Color(0.6667f, 0.6667f, 0.6667f, 1.0f);
					}
					else
					{
						if (shaderName.StartsWith("Mobile/"))
							shaderName = shaderName.Substring("Mobile/".Length);
						
						if (!shaderName.StartsWith("Transparent/"))
						{
							Shader newShader = Shader.Find("Transparent/" + shaderName);
							
							if (newShader != null)
							{
								material.shader = newShader;
								material.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
							}
						}
					}
				}
			}
		}
	}
	
#endregion	
	
#region Update Methods
	
	public override void Update()
	
	{
	// Update the selection timer
		if (m_fSelectionTimer != 0 && m_fSelectionTimer < Time.time)
		{
			// Selection expiry deselects with the ring type that matches the figure's side.
			Selected(false, IsVillain() ? ClickBase.SelectionType.SELECTED_ENEMY : ClickBase.SelectionType.SELECTED_ALLY);
			m_fSelectionTimer = 0;
		}
		
		// Knockback is handled before death, so a pending knockback is resolved or timed out even
		// on the frame the figure dies.
		UpdateKnockBack();
		
		float fElapsedTime = Time.deltaTime;
		
	// Update death animation
		if (m_bDead)
		{
			bool bIsPlaying = false;
		
		// Wait till death animation completes
			if (m_bDelayDestroyed || m_myAnimation == null || !(bIsPlaying = m_myAnimation.IsPlaying(m_sDeathAnimation)) || !m_bIsOnscreen)
			{
			// Body start sinking
				if (!m_bDelayDestroyed)
				{
					m_bDelayDestroyed = true;
					
				// Let us fall if nothing below us
					if (!m_bApplyRigidBodyGravity)
					{
						// With nothing under the chest, the body is handed to Rigidbody gravity so
						// it falls off the ledge. Otherwise its collider is disabled so it can
						// later sink through the floor.
						bool bNothingBelow = Utils.IsNothingAt(GetChestPosition(), true);
						
						if (bNothingBelow)
						{
							Rigidbody component = GetComponent<Rigidbody> ();
							
							if (component)
							{
								component.isKinematic = false;
								component.useGravity = true;
								m_bApplyRigidBodyGravity = true;
								m_bApplyGravity = false;
							}
						}
						else
						{
							CapsuleCollider capsuleCollider = GetComponent<CapsuleCollider> ();
							
							if (capsuleCollider)
							{
								capsuleCollider.enabled = false;
							}
							else
							{
								BoxCollider boxCollider = GetComponent<BoxCollider> ();
								
								if (boxCollider)
								{
									boxCollider.enabled = false;
								}
							}
						}
						
					// Nav agent's gonna die too
						SetNavAgentEnable(false);
					}
					
					if (IsVillain())
					{
						// An onscreen villain is destroyed after 1.83 s, an offscreen one after
						// 0.33 s, and bosses get 2 s more. For example, an onscreen boss is
						// destroyed after 3.83 s and starts sinking after 2 s, so it fades over
						// the remaining 1.83 s.
						m_fBodyDestroyedTime = (m_bIsOnscreen ? 1.83f : BODY_DISAPPEAR_DELAY);
						
						if (IsBoss())
							m_fBodyDestroyedTime += BOSS_BODY_DISAPPEAR_DELAY;
						
						DestroyObject (m_myGameObject, m_fBodyDestroyedTime);
						
						// A body on the ground waits before sinking. A falling physics body starts
						// fading immediately.
						if (!m_bApplyRigidBodyGravity)
						{
							m_fStartBodyDisappearTime = Time.time + (IsBoss() ? BOSS_BODY_DISAPPEAR_DELAY : BODY_DISAPPEAR_DELAY);
						}
						else
						{
							m_fStartBodyDisappearTime = Time.time;
						}
						
						// Converts the delay to an absolute time so FadeMe can interpolate from
						// the start time to this one.
						m_fBodyDestroyedTime += Time.time;
						m_fStartBodyHeight = m_MyTransform.position.y;
						prepareForFade();
					}
					else if (!m_myGameObject.CompareTag ("Player"))
					{
						m_fStartBodyDisappearTime = 0;
					}
					else
					{
						m_fStartBodyDisappearTime = 0;
					}
				}
				else if (m_fStartBodyDisappearTime != 0 && m_fStartBodyDisappearTime < Time.time)
				{
				// Fade the body
					FadeMe();
					Vector3 vDestroyPos = m_MyTransform.position;
				
				// Lower the body till we reach the floor
					if (!m_bApplyRigidBodyGravity || ((m_fStartBodyHeight - vDestroyPos.y) < 0.5f && (Time.time - m_fStartBodyDisappearTime) > 0.5f))
					{
						// A physics body that has not dropped at all is switched back to
						// kinematic. The figure's own gravity takes over if the chest is again
						// over nothing.
						if (m_bApplyRigidBodyGravity && m_fStartBodyHeight - vDestroyPos.y <= float.Epsilon)
						{
							Rigidbody component = GetComponent<Rigidbody> ();
							
							if (component)
							{
								component.isKinematic = true;
								component.useGravity = false;
								m_bApplyRigidBodyGravity = false;
								
							// Let us fall if nothing below us
								if (Utils.IsNothingAt(GetChestPosition(), false))
								{
									m_bApplyGravity = true;
								}
							}
						}
				
						vDestroyPos.y -= fElapsedTime * 0.5f;
						m_MyTransform.position = vDestroyPos;
					}
				}
			}
			else if (bIsPlaying && !m_bApplyGravity && (m_fNextGravityCheck < Time.time) && !m_bApplyRigidBodyGravity)
			{
				m_fNextGravityCheck = Time.time + (m_bDeadOnSlope ? 0.1f : 0.2f);
				
			// Let us see if anything below us may make us fall off any ledge
				Vector3 vMyPoint;
				Vector3 vNormal = Vector3.zero;
				// Heroes never take the ledge fall. For them only the slope tilt applies.
				bool bNothingBelow = (!IsHero() && IsNothingAtPoint(GetChestPosition(), out vMyPoint, out vNormal));
				
				if (bNothingBelow)
				{
					SetNavAgentEnable(false);
					
					Rigidbody component = GetComponent<Rigidbody> ();
					if (component)
					{
						component.isKinematic = false;
						component.useGravity = true;
						m_bApplyRigidBodyGravity = true;
						m_bApplyGravity = false;
					}
					
					// Pushes the next probe 100 s ahead so the fall is not triggered again while
					// physics drops the body.
					m_fNextGravityCheck += 100.0f;
				}
				else if (vNormal != Vector3.up)
				{
					if (!m_bDeadOnSlope)
					{
						Vector3 vDir = m_MyTransform.forward;
						vDir.y = 0.0f;
						
						// A body facing almost straight up or down has too little horizontal
						// facing to tilt, so the slope state is not set.
						if (vDir.sqrMagnitude > 0.1f)
						{
							vDir.Normalize();
							m_bDeadOnSlope = true;
							// Tilts the body's up axis onto the surface normal while keeping its
							// forward facing. The rotation is slerped toward this target at twice
							// the frame time.
							m_qSlopeRotation = Quaternion.FromToRotation(Vector3.up, vNormal) * Quaternion.LookRotation(m_MyTransform.forward);
						}
					}
					
					m_MyTransform.rotation = Quaternion.Slerp(m_MyTransform.rotation, m_qSlopeRotation, fElapsedTime * 2.0f);
				}
			}
		}
		else if (m_bHasSurrendered && m_fStartBodyDisappearTime != 0 && m_fStartBodyDisappearTime < Time.time)
		{
			FadeMe();
		}
		
		base.Update();
		
	// Update the action tokens
		GetActionTokenManager().UpdateTokenTimers(fElapsedTime);
		
	// Update the attack timer
		UpdateAttackTimer(fElapsedTime);
		
		// Figures the player controls get the timers above, but no AI decisions and no automatic
		// animation choice.
		if (IsPlayer())
			return;
		
		// Update the final destination
		UpdateFigure ();
		
		// Update the animations
		if (m_myAnimation != null)
			UpdateAnimations();
	}
	
	/// <summary>
	/// Casts a ray from 10 units above the given point, 30 units down, against the fixed layer
	/// mask. It returns true with zero outputs when nothing is hit, or when the hit object's name
	/// starts with "wall" and the hit point is at or below the figure. A wall hit above the figure
	/// counts as ground, and its point and normal are returned. For example, a chest at y=1 casts
	/// from y=11 down to y=-19.
	/// </summary>
	bool IsNothingAtPoint(Vector3 v3Pos, out Vector3 vPoint, out Vector3 vNormal)
	{
		int iTerrainMask = -62983;
		
		v3Pos.y += 10.0f;
		RaycastHit hitinfo;
		
		bool bIsOnWall = false;
		
		if (!Physics.Raycast(v3Pos, Vector3.down, out hitinfo, 30.0f, iTerrainMask) || (bIsOnWall = hitinfo.transform.name.StartsWith("wall", StringComparison.OrdinalIgnoreCase)) == true)
		{
			if (!bIsOnWall || hitinfo.point.y <= m_MyTransform.position.y)
			{
				vPoint = Vector3.zero;
				vNormal = Vector3.zero;
				return true;
			}
		}
		
		vPoint = hitinfo.point;
		vNormal = hitinfo.normal;
		return false;
	}
	
	/// <summary>
	/// Sets every material's alpha to one minus the clamped fraction of the fade window that has
	/// elapsed. With a start of 10, an end of 11.83 and a current time of 10.915, the fraction is
	/// 0.5 and alpha is 0.5. The weapon fades only when the skinned mesh was found too.
	/// </summary>
	protected void FadeMe ()
	{
		if (m_skinnedMeshRenderer != null)
		{
			float fRatio = (Time.time - m_fStartBodyDisappearTime) / (m_fBodyDestroyedTime - m_fStartBodyDisappearTime);
			fRatio = 1.0f - Mathf.Max(0, Mathf.Min(1, fRatio));		
				
			foreach (Material material in m_skinnedMeshRenderer.materials)
			{
				Color col = material.color;
				col.a = fRatio;
				material.color = col;
			}
			
			if (m_weaponMeshRenderer != null)
			{
				foreach (Material material in m_weaponMeshRenderer.materials)
				{
					Color col = material.color;
					col.a = fRatio;
					material.color = col;
				}
			}
		}
	}
	
	/// <summary>
	/// Once per AI tick, decides whether to fire a queued power, attack, or move. MovementUpdate
	/// and DrawHealthBar still run every frame, whether or not a tick is due.
	/// </summary>
	protected void UpdateFigure()
	{
	// Let us delay our next AI check a little
		if (m_fNextAICheck < Time.time && !m_bIsDummy)
		{
			// Only one tick is taken per frame, even when the figure is several intervals behind.
			m_fNextAICheck += AICHECK_TICK_INTERVAL;
			
		// Don't attack or move if paused
			bool bIsPaused = false;
			
			if (GetGameState() && GetGameState().IsPaused())
			{
				bIsPaused = true;
			}
		
		// Check if we are still forcibly moving
			if (m_bForcedMove && !m_bIsMoving && IsVillain())
			{
				m_bForcedMove = false;
			}
			
			// The stun ends once the attack timer lapses. If stun_end exists, it queues that clip
			// and holds the attack timer 0.75 s longer, and no decision is made on this tick.
			if (m_bStunned && !IsAttackTimerSet())
			{
				m_bStunned = false;
				
				if (m_myAnimation["stun_end"] != null)
				{
					QueueAnim("stun_end");
					SetAttackTimer(STUN_END_DELAY);
				}
			}
			else if (!bIsPaused && !m_bHasSurrendered && Time.time > m_fNewTargetDelay && !m_bIsFiring && !m_bDead && !m_bIsBeingKnockedBack && !m_bForcedMove && !m_bPlayerForcedMove && !m_bStunned)
			{
				PowerBase.AttackResult eResult = PowerBase.AttackResult.OUT_OF_RANGE;
				
				// A queued power is used only when the current target is in its range. eResult
				// stays OUT_OF_RANGE when it is not tried.
				if (m_queuedPower)
				{
					GameObject goTarget = GetAttackTarget();
					
					if (goTarget && m_queuedPower.IsTargetInRange(m_myGameObject, goTarget))
					{
						eResult = ActivatePower(m_queuedPower, goTarget);
						
						if (PowerBase.IsPerformResult(eResult))
						{
							IngameUI.Instance.EndPowerQueue(this, m_queuedPower);
							m_queuedPower = null;
						}
					}
				}
				
				// Falls through to AttackIfAllowed unless the queued power produced the enum's
				// default value. If the attack does not perform either, the result decides the
				// next step. Note that eResult is reassigned inside the condition.
				if (eResult != default(PowerBase.AttackResult) && !PowerBase.IsPerformResult(eResult = AttackIfAllowed()))
				{
					// OUT_OF_RANGE always moves closer. NO_LOS moves closer on one roll in 8 for
					// heroes and one in 32 for others, so blocked figures mostly wait.
					int iChances = (IsHero() ? 8 : 32);
					
					bool bMoveCloser = (eResult == PowerBase.AttackResult.NO_LOS && UnityEngine.Random.Range(0, iChances) == 0 || eResult == PowerBase.AttackResult.OUT_OF_RANGE);
						
					if (bMoveCloser)
					{
						// Offscreen, non-player targets are dropped on 30 rolls in 32 instead of
						// being chased. The player target is always chased.
						if (!IsOnscreen && UnityEngine.Random.Range(0, 32) < 30 && GetAttackTarget() != GetPlayerObject())
						{
							InvalidateTarget(GetAttackTarget());
						}
						else
						{
							bool bSelectNew = true;
							
							// On one roll in 50 while moving, the figure switches to the closest
							// visible target, unless that target is its current attacker. When it
							// switches, it does not move this tick.
							if (IsMoving && UnityEngine.Random.Range(0, 50) == 1)
							{
								GameObject goClosestTarget = FindTarget();
								
								if (goClosestTarget != m_goMyAttacker && goClosestTarget)
								{
									SetAttackTarget(goClosestTarget);
									
									if (m_debug)	
										Debug.Log("Updating Attack target");
										
									bSelectNew = false;
								}
							}
							
							if (bSelectNew && NeedToMove())
							{
								AttemptToMove();
								
								// A successful move holds the attack timer for one second.
								if (IsMoving)
								{
									SetAttackTimer(1.0f);
								}
							}
						}
					}
					else if (eResult == PowerBase.AttackResult.INVALID_TARGET_ENEMY)
					{
						InvalidateTarget(GetAttackTarget());
					}
				}
			}
		}
		
		MovementUpdate();
		DrawHealthBar();
	}
	
	private void UpdateKnockBack()
	{
		// A pending knockback is started only from the idle state and outside an attack animation.
		// Otherwise the flag stays set, and it is retried next frame.
		if (m_bNeedToApplyKnockback && m_eKnockBackState == KnockBackState.KBS_NONE)
		{
			if (!m_bInAttackAnim)
			{
				ApplyKnockback ();
				m_bNeedToApplyKnockback = false;
			}
		}
		else if (m_bIsBeingKnockedBack && Time.time > m_fKnockBackEndTime)
		{
		// We (maybe) should have reached our destination by now, call the state change if we haven't
		// because our Nav Agent might have not updated its status
			if (m_eKnockBackState == KnockBackState.KBS_MID)
			{
				m_eKnockBackState = KnockBackState.KBS_PLAYEND;
			}
			else if (m_eKnockBackState != KnockBackState.KBS_PLAYEND && m_eKnockBackState != KnockBackState.KBS_END)
			{
				m_eKnockBackState = KnockBackState.KBS_NONE;
				StopNavMovement();
				m_targetPosition = m_MyTransform.position;
			}
		}
		else if (m_bReorientateMe)
		{
			// A zero reorientation direction turns the figure fully around. The destination is
			// then set to its own position so it stays put.
			if (m_vKnockBackReorientateDir.sqrMagnitude == 0.0f)
			{
				m_MyTransform.rotation = Quaternion.LookRotation (-m_MyTransform.forward);
			}
			
			SetDestination(m_MyTransform.position);
			m_bReorientateMe = false;
		}
	}
	
	/// <summary>
	/// Advances the knockback state by one step per call from UpdateAnimations. It returns false
	/// only for a state outside the enum.
	/// </summary>
	bool UpdateKnockBackAnimation()
	{
		bool bUpdateKBAnimation = true;
		
		switch (m_eKnockBackState)
		{
		case KnockBackState.KBS_NONE:
			{
				// The legacy single-clip knockback uses a plain destination. Otherwise
				// knockback_start is played and nav-agent rotation is locked, so the facing set by
				// ApplyKnockback is kept while the figure slides.
				if (m_myAnimation[m_sKnockBackAnimationOld] != null)
				{
					m_eKnockBackState = KnockBackState.KBS_OLD;
					SetDestination(m_vKnockBackLocation);
					m_vKnockBackLocation = Vector3.zero;
				}
				else
				{
				// Knockback
					m_eKnockBackState = KnockBackState.KBS_START;
					SetDestination (m_vKnockBackLocation, "knockback_start");
					NavAgentDisableRotation();
				}
			
			// Update the final position
				m_vKnockBackLocation = Vector3.zero;
			}
			break;
			
		case KnockBackState.KBS_OLD:
			{
				m_myAnimation.Play(m_sKnockBackAnimationOld);
			}
			break;
			
		case KnockBackState.KBS_START:
			{
				// MID begins when knockback_start finishes. knockback_mid is played only if the
				// figure has that clip.
				if (!m_myAnimation.IsPlaying("knockback_start"))
				{
					string strAnimationName = "knockback_mid";
					
					if (m_myAnimation[strAnimationName] != null)
					{
						m_myAnimation.Play(strAnimationName, PlayMode.StopAll);
					}
					
					m_eKnockBackState = KnockBackState.KBS_MID;
				}
			}
			break;
			
		case KnockBackState.KBS_MID:
			{
				string strAnimationName = "knockback_mid";
				
				if (m_myAnimation[strAnimationName] != null)
				{
					m_myAnimation.Play(strAnimationName);
				}
				
			// No movement - don't know how that happened
				if (!IsMoving || (NavAgentEnabled() && m_vLastKnockBackPos == m_MyTransform.position))
				{
					ReachedKnockBackDestination();
					Debug.LogWarning("No knockback movement?");
				}
				
				m_vLastKnockBackPos = m_MyTransform.position;
			
			// Ensure we don't end up going up or down through solid stuff
				int iTerrainMask = 62982;
				float fOldTargetY = Utils.GetHeightAt(m_MyTransform.position, 10.0f, iTerrainMask);
				
				// If the ground under the figure differs from its height by more than 0.1, the
				// target height is raised to the ground. It is lowered only when the landing point
				// has nothing below it.
				if (Mathf.Abs(fOldTargetY - m_MyTransform.position.y) > 0.1f)
				{
					if (fOldTargetY > m_MyTransform.position.y || m_bKnockBackLocOverNothing)
						m_targetPosition.y = fOldTargetY;
				}
			}
			break;
			
		case KnockBackState.KBS_PLAYEND:
			{
				string strAnimationName = "knockback_end";
				
				// A figure that died mid-knockback skips the knockback_end clip but still goes on
				// to END.
				if (!m_bDead && m_myAnimation[strAnimationName] != null)
				{
					m_myAnimation.Play(strAnimationName, PlayMode.StopAll);
				}
				
				m_eKnockBackState = KnockBackState.KBS_END;
			}
			break;
			
		case KnockBackState.KBS_END:
			{
				string strAnimationName = "knockback_end";
				
				// Leaves END only when the knockback_end clip exists and has finished, or when the
				// figure is offscreen.
				if ((m_myAnimation[strAnimationName] != null && !m_myAnimation.IsPlaying(strAnimationName)) || !IsOnscreen)
				{
					m_bIsBeingKnockedBack = false;
				
					if (!m_bDead)
					{
						// Offscreen figures skip the end clip, so an idle clip is started
						// directly.
						if (!IsOnscreen)
						{
							if (m_bUseIdleRangedWeapon)
							{
								m_myAnimation.Play("r_idle01");
							}
							else
							{
								m_myAnimation.Play("idle01");
							}	
						}
						
					// Set our nav agent acceleration back
						if (NavAgentEnabled() && m_fNavAcceleration != 0.0f)
						{
							m_NavAgent.acceleration = m_fNavAcceleration;
						}
						else
						{
							SetNavAgentEnable(true);
						}
						
						// An invalid path after landing first tries snapping to the ground under
						// the figure. If the path is still invalid, ordinary figures are killed,
						// while heroes and bosses only log a warning.
						if (NavAgentEnabled() && m_NavAgent.pathStatus == NavMeshPathStatus.PathInvalid)
						{
						// Make sure we are not floating above the terrain and have a valid nav agent destination
							int iTerrainMask = 62982;
							float fHeightAt = Utils.GetHeightAt(m_MyTransform.position, 10.0f, iTerrainMask);
							
							if (Mathf.Abs(fHeightAt - m_MyTransform.position.y) > 0.1f)
							{
								Vector3 vNewPosn = m_MyTransform.position;
								vNewPosn.y = fHeightAt;
								m_MyTransform.position = vNewPosn;
								SetDestination(m_MyTransform.position);
							}
							
						// Only Heroes or Boss should get back up now
							if (m_NavAgent.pathStatus == NavMeshPathStatus.PathInvalid)
							{
								if (!IsHero() && !IsBoss())
								{
									InstantKillMe();
								}
								else
								{
									Debug.LogWarning("Knockback to invalid destination");
								}
							}
						}
					}
					
					if (m_debug)	
						Debug.Log("KBS_END");
					
					m_eKnockBackState = KnockBackState.KBS_NONE;
				}
			}
			break;
			
		default:
			bUpdateKBAnimation = false;
			break;
		}
		
		return bUpdateKBAnimation;
	}
	
	/// <summary>
	/// Chooses a looping clip only when nothing is playing and the figure is not dead, knocked
	/// back, attacking or surrendered. While a clip plays during a knockback, it advances the
	/// knockback state instead.
	/// </summary>
	protected void UpdateAnimations()
	{
		bool bAnimsPlaying = m_myAnimation.isPlaying;
		
	// Play appropriate correct looping animation without blending
		if (!bAnimsPlaying && !m_bDead && !m_bIsBeingKnockedBack && !m_bInAttackAnim && !m_bHasSurrendered)
		{
		// We spawned in the clickbase?
			if (m_bWasSpawning)
			{
				m_bClickBaseRotating = true;
				m_bWasSpawning = false;
			}
		
			// Walking needs a nav agent, the moving flag and a walk clip. Otherwise a stun, ranged
			// idle or idle clip is chosen, in that order of priority.
			if (m_NavAgent != null && m_bIsMoving && m_myAnimation[m_sWalkAnimation] != null)
			{
				if (m_bIsBeingKnockedBack && UpdateKnockBackAnimation ())
				{
					if (m_debug)
						Debug.Log("Playing Knockback anim");
				}
				else
				{
					m_myAnimation.Play(m_sWalkAnimation);
					
					if (m_debug)
						Debug.Log("Playing " + m_sWalkAnimation);
				}
			}
			else if (m_bStunned)
			{
				if (m_myAnimation["stun_mid"] != null)
				{
					m_myAnimation.Play("stun_mid");
				}
				else
				{
					m_myAnimation.Play("stun");
				}
				
				if (m_debug)
					Debug.Log("Playing stun");

			}
			else if (m_bUseIdleRangedWeapon)
			{
				m_myAnimation.Play("r_idle01");
				
				if (m_debug)	
					Debug.Log("Playing r_idle01");

			}
			else if (m_myAnimation["idle"] != null)
			{
				m_myAnimation.Play("idle");
			}
			else if (IngameUI.Instance != null)
			{
				// When the in-game UI exists, idle03 plays on one roll in 100. Otherwise idle02
				// plays on one roll in 4, and idle01 plays in the remaining cases.
				if (m_myAnimation["idle03"] != null && UnityEngine.Random.Range(0, 100) == 0)
				{
					m_myAnimation.Play("idle03");
				}
				else if (m_myAnimation["idle02"] != null && UnityEngine.Random.Range(0, 4) == 0)
				{
					m_myAnimation.Play("idle02");
				}
				else if (m_myAnimation["idle01"] != null)
				{
					m_myAnimation.Play("idle01");
				}
			}
			else if (!m_bPlayedShowcase && m_myAnimation["showcase"] != null)
			{
				m_myAnimation.Play("showcase");
				m_bPlayedShowcase = true; // Only do this once
			}
			else if (m_myAnimation["idle01"] != null)
			{
				m_myAnimation.Play("idle01");
			}
		}
		else if (m_bIsBeingKnockedBack && !m_bDead && m_NavAgent != null && HaveKnockBackAnim() )
		{
			UpdateKnockBackAnimation ();
		}
	}

	/// <summary>
	/// Returns false while a knockback location is still pending, because UpdateKnockBackAnimation
	/// has not consumed it yet. Otherwise it returns true. OLD ends the knockback at once with an
	/// optional reorientation. MID and earlier states move to PLAYEND. Without a knockback clip, it
	/// simply clears the knockback flag.
	/// </summary>
	protected override bool ReachedKnockBackDestination()
	{
		if (m_vKnockBackLocation != Vector3.zero)
		{
			return false;
		}
	
		bool bHaveKnockBackAnim = HaveKnockBackAnim();
		
		if (bHaveKnockBackAnim)
		{
			OnHinderingTerrain();
		
			if (m_eKnockBackState == KnockBackState.KBS_OLD)
			{
				m_bIsBeingKnockedBack = false;
				m_eKnockBackState = KnockBackState.KBS_NONE;
				
				if (m_vKnockBackReorientateDir.sqrMagnitude > 0.0f)
				{
					m_vKnockBackReorientateDir.Normalize ();
					m_MyTransform.rotation = Quaternion.LookRotation(m_vKnockBackReorientateDir);
					m_vKnockBackReorientateDir = Vector3.zero;
				}
				
				if (m_debug)	
					Debug.Log("bHaveKnockBackAnim = false KBS_OLD");
			}
			else if (m_eKnockBackState == KnockBackState.KBS_MID)
			{
				m_eKnockBackState = KnockBackState.KBS_PLAYEND;
				
				if (m_debug)	
					Debug.Log("ReachedKnockBackDestination ");
			}
			else if (m_eKnockBackState != KnockBackState.KBS_PLAYEND && m_eKnockBackState != KnockBackState.KBS_END)
			{
				m_eKnockBackState = KnockBackState.KBS_PLAYEND;
				m_vKnockBackLocation = Vector3.zero;
				
				if (m_debug)	
					Debug.Log("bHaveKnockBackAnim = false 2" + m_eKnockBackState);
			}
		}
		else
		{
			if (m_debug)	
				Debug.Log("bHaveKnockBackAnim = false");
			
			m_bIsBeingKnockedBack = false;
		}
		
		return true;
	}

	/// <summary>
	/// Starts a knockback toward m_vKnockBackLocation. It does nothing when the displacement is
	/// zero, when a knockback is already running, or when the figure is dead. With knockback clips,
	/// the location is adjusted, the nav agent may be disabled, and the state machine carries the
	/// figure there. Without them, the figure jumps straight to the location.
	/// </summary>
	void ApplyKnockback()
	{
		bool bHaveKnockBackAnim = HaveKnockBackAnim();
	
		m_goMovingToBoxingTarget = null;
	
		if (m_bUseHashMap)
		{
			RemoveTileCenterPosition();
		}
		
		m_bKnockBackLocOverNothing = false;
		
		Vector3 vDiffToOldPosn = m_vKnockBackLocation - m_MyTransform.position;
		
		if (vDiffToOldPosn.sqrMagnitude == 0.0f || m_bIsBeingKnockedBack || m_bDead)
		{
			if (m_debug)	
				Debug.Log("ApplyKnockback failed: " + m_bIsBeingKnockedBack);
			
			return;
		}
		
		// This starts the 8 s deadline that UpdateKnockBack uses to force the state forward.
		m_fKnockBackEndTime = Time.time + MAX_KNOCKBACK_DURATION;
		
		if (bHaveKnockBackAnim)
		{
			m_bIsBeingKnockedBack = true;
			
			if (m_debug)	
				Debug.Log("m_bIsBeingKnockedBack = true " + Time.time);
				
			m_eKnockBackState = KnockBackState.KBS_NONE;
			Vector3 testVec = m_vKnockBackLocation;
			// The ray uses every layer outside the fixed mask. The landing height is taken from
			// the hit object's transform plus 0.5, not from the hit point.
			int iTerrainMask = 62982;
			testVec.y += 5;
			RaycastHit raycastHit;
			LayerMask mask = iTerrainMask;
			mask = ~mask;
			float dist = 100.0f;
			
			if (Physics.Raycast(testVec, Vector3.down, out raycastHit, dist, mask))
			{
				testVec.y = raycastHit.transform.position.y + 0.5f;
			}
			else
			{
				testVec.y -= 5.0f;
				
			// This shouldn't happen
				if (testVec.y > m_MyTransform.position.y + NEXT_TARGET_SEARCH_DELAY)
				{
					testVec.y = m_MyTransform.position.y;
				}
			}
		
			// A landing no more than 0.8 above the figure disables the nav agent, so the slide is
			// not held to the nav mesh. A higher landing keeps the agent.
			if (testVec.y <= m_MyTransform.position.y + NEXT_TARGET_SEARCH_DELAY)
			{
				bool bUseNavAgent = true;
				
				// For heroes and bosses, a landing not on an object named "tile" is moved one tile
				// further along the push if that tile is free. Failing that, it moves one tile
				// back. Failing both, the figure stays where it is.
				if (IsHero () || IsBoss())
				{
					bool bOutOfRange = false;
					
					if (raycastHit.transform != null)
					{
						if (!raycastHit.transform.name.StartsWith("tile", StringComparison.OrdinalIgnoreCase))
						{
							bOutOfRange = true;
						}
					}
					else
					{
						bOutOfRange = true;
					}
					
					if (bOutOfRange)
					{
						bUseNavAgent = true;
							
						Vector3 vDest = vDiffToOldPosn;
						vDest.Normalize();
						Vector3 oldVec = testVec;
						testVec += vDest * m_fTileSize;
						
						if (Physics.Raycast(testVec, Vector3.down, out raycastHit, dist, mask)
							&& raycastHit.transform.name.StartsWith("tile")
							&& !IsTileOccupied(testVec, true, 40964))
						{
							vDest.y = 0.0f;
							m_vKnockBackLocation += vDest * m_fTileSize;
						}
						else
						{
							testVec = oldVec - vDest * m_fTileSize;
							
							if (Physics.Raycast(testVec, Vector3.down, out raycastHit, dist, mask)
								&& raycastHit.transform.name.StartsWith("tile", StringComparison.OrdinalIgnoreCase))
							{
								vDest.y = 0.0f;
								m_vKnockBackLocation -= vDest * m_fTileSize;
							}
							else
							{
								m_vKnockBackLocation = m_MyTransform.position;
							}
						}
						
						if (bUseNavAgent)
						{
							TakeTilePositionIfAvailable(m_vKnockBackLocation);
						}
					}
				}
				
				if (bUseNavAgent)
				{
					SetNavAgentEnable(false);			
				}
			}
			else
			{
			// We have a Nav Mesh place to go
				Debug.Log("Knockback on NavMesh");
			}
		
		// Speed our nav agent up if we are using it
			if (NavAgentEnabled())
			{
				// Saves the acceleration so KBS_END can restore it. For example, 8 becomes 80 for
				// the knockback.
				m_fNavAcceleration = m_NavAgent.acceleration;
				m_NavAgent.acceleration = m_fNavAcceleration * 10.0f;
			}
		
			m_bIsMoving = true;
			
			// The legacy clip faces the push direction. The other clips face back toward where the
			// push came from.
			if (m_myAnimation[m_sKnockBackAnimationOld] != null)
			{
				m_MyTransform.rotation = Quaternion.LookRotation(vDiffToOldPosn);
			}
			else
			{
				m_MyTransform.rotation = Quaternion.LookRotation(-vDiffToOldPosn);
			}
			
			NavAgentDisableRotation();
		}
		else
		{
			if (m_debug)	
				Debug.Log("bHaveKnockBackAnim == false");
			
			m_MyTransform.rotation = Quaternion.LookRotation(-vDiffToOldPosn);
			m_MyTransform.position = m_vKnockBackLocation;
			
			if (m_debug)	
				Debug.Log("m_MyTransform.position now " + m_MyTransform.position.x + ", " + m_MyTransform.position.z);
			
			m_goMovingToBoxingTarget = null;
			m_targetPosition = m_vKnockBackLocation;
			m_vKnockBackLocation = Vector3.zero;
		}
		
		this.IsMoving = true;
		
		// With clips, the pending location is claimed. Without them, the location was already
		// cleared into m_targetPosition, so that is used instead.
		Vector3 vLandingPos = bHaveKnockBackAnim ? m_vKnockBackLocation : m_targetPosition;
		TakeTilePositionIfAvailable(vLandingPos);

		m_bKnockBackLocOverNothing = Utils.IsNothingAt(vLandingPos, true);
	}
	
	protected override float GetKnockBackSpeed()
	{
		// The start phase moves at 37.5 units per second, and every other phase at 50.
		if (m_eKnockBackState == KnockBackState.KBS_START)
			return 37.5f;
		
		return 50.0f;
	}

	#endregion

#region AI Methods

	// abstract method...
	protected virtual bool NeedToMove()
	{
		// UpdateFigure calls this whenever it decides to move closer. Reaching this base version
		// only logs an error.
		Debug.LogError("Base_ai NeedToMove called");
		return false;
	}

	// abstract method...
	protected virtual bool AttemptToMove()
	{
		Debug.LogError("Base_ai AttemptToMove called");
		return false;
	}

	/// <summary>
	/// Returns true when a move was attempted, not when it succeeded. It moves only when the figure
	/// is aware of the target and the two are either not in adjacent squares or separated by a
	/// wall.
	/// </summary>
	protected bool AttemptToMoveToTarget( GameObject goTarget )
	{
	    Transform transformTarget = (goTarget) ? goTarget.transform : null;
		
	    bool bMoved = false;
		
		if (transformTarget != null)
		{	
			float fAngleDot = 0.0f;
			Vector3 vRayDirectionToTarget;
			bool bAware = AwareOfTarget(transformTarget, out vRayDirectionToTarget, out fAngleDot);
	
			if (bAware && (!AreInAdjacentSquares( m_MyTransform.localPosition, transformTarget.localPosition) || IsWallBetweenPositions(m_MyTransform.localPosition, transformTarget.localPosition)))
			{
				bMoved = true;
			
				bool bMoveReturn = MoveToGameObject(goTarget, transformTarget, vRayDirectionToTarget, fAngleDot);
				// If a move fails while already moving within 7.5 units of the target, the figure
				// stops, except for the player.
				if (IsMoving == true && bMoveReturn == false)
				{
					if (Vector3.Distance(transformTarget.position, m_MyTransform.position ) < 7.5f)
					{
						if (IsPlayer() == false)	
							StopNavMovement ();
						if (m_debug)	
							Debug.Log ("Can't get closer");
					}
					else
					{
						if (m_debug)	
							Debug.Log ("get closer");
					}
				}
			
				// Each attempt also activates the moving buff, if the figure has one.
				if (GetMovingBuff())
				{
					GetMovingBuff().Activate(m_myGameObject, null);
				}
			
				if (m_debug && bMoved)	
					Debug.Log ("AttemptToMoveToTarget " + bMoveReturn);
			}
			else if (m_debug)
				Debug.Log ("AttemptToMoveToTarget failed");
		}
		else
		{
			if (m_debug)
				Debug.Log ("AttemptToMoveToTarget failed - no target");
		}
		
		return bMoved;
	}

	/// <summary>
	/// Once m_bEnemyAware is latched, the figure is always aware and the dot is 0. Otherwise it
	/// needs a facing dot above -0.2 and a distance inside the radius. For example, with a radius
	/// of 11, a target at offset (6,0,8) has a squared distance of 100, which is under 121, so it
	/// is in range.
	/// </summary>
	bool AwareOfTarget( Transform transformTarget, out Vector3 vRayDirectionToTarget, out float fAngleDot)
	{
		vRayDirectionToTarget = transformTarget.localPosition - m_MyTransform.localPosition;
		
		bool bAware = m_bEnemyAware;
		
		if (!bAware)
		{
			fAngleDot = GetMyAngleToTarget (vRayDirectionToTarget);
			
			bool bFacingTarget = fAngleDot > -0.2f;
			bool bInAwareRange = vRayDirectionToTarget.sqrMagnitude < m_maxAwarenessDistanceSquared;
			
			bAware = bFacingTarget && bInAwareRange;
		}
		else
		{
			fAngleDot = 0.0f;
		}
		
		return bAware;
	}
	
	/// <summary>
	/// Tries to attack the current target and reports the outcome. It returns NO_TARGET without a
	/// target. It returns INVALID_TARGET_ENEMY when the figure is neither aware nor in melee range,
	/// which makes UpdateFigure drop that target.
	/// </summary>
	protected PowerBase.AttackResult AttackIfAllowed()
	{
		PowerBase.AttackResult eAttack = PowerBase.AttackResult.INVALID_TARGET_ENEMY;
		GameObject goTarget = GetAttackTarget();
	    
		if (goTarget == null)
		{
			return PowerBase.AttackResult.NO_TARGET;
		}
	
	    Transform transformTarget = goTarget.transform;

		    if (transformTarget != null)
	    {
		    float fAngleDot = 0.0f;
			Vector3 vRayDirectionToTarget;
			
			bool bAware = AwareOfTarget(transformTarget, out vRayDirectionToTarget, out fAngleDot);
			
			bool bInMeleeRange = AreInAdjacentSquares(m_MyTransform.localPosition, transformTarget.localPosition);
			
		// Only attack the player from out of melee when on screen
			if (!m_bIsOnscreen && bAware && !bInMeleeRange && goTarget == GetPlayerObject())
			{
				return PowerBase.AttackResult.OUT_OF_RANGE;
			}
			
			if (bAware || bInMeleeRange)
			{
				eAttack = PowerBase.AttackResult.OUT_OF_RANGE;
				
				/*
				* Special Power Activation	
				*/
				
				if (UnityEngine.Random.value <= m_fChanceToUseSpecPower)
				{
					eAttack = UseSpecialPower(goTarget);
				}
		
			// We didn't use a special power - go for a basic attack
				if (eAttack != default(PowerBase.AttackResult))
				{
					eAttack = BasicAttack(goTarget);
					
					if (PowerBase.IsPerformResult(eAttack))
					{
						m_bEnemyAware = true;
						int iGridDist = Utils.GridDistanceBetween(m_MyTransform.position, transformTarget.position);
						
						// After a successful ranged attack, the figure claims its own free tile
						// and stops there, so it holds position instead of closing in.
						if (iGridDist > this.GetMeleeRange() && GetFigureBaseOccupyingPosition(m_MyTransform.position) == null &&
							TakeTilePositionIfAvailable(m_MyTransform.position))
						{
							SetDestination(m_MyTransform.position, string.Empty);
						}
						
						m_bHasAttacked = true;
					}
					else if (eAttack == PowerBase.AttackResult.BASED && goTarget == GetAttackTarget() )
					{
						if (m_debug)
							Debug.Log("Converting BASED to OUT_OF_RANGE");
						
						eAttack = PowerBase.AttackResult.OUT_OF_RANGE;
					}
					else if (eAttack == PowerBase.AttackResult.INVALID_TARGET_ENEMY)
					{
						InvalidateTarget(goTarget);
					}
					else if (eAttack == PowerBase.AttackResult.NO_LOS)
					{
						// Attack what is blocking our LOS to the player if thats okay
						if (goTarget)
						{
							int iMask = 26118;
							GameObject goLOSObject = Utils.GetObjectLOSBetween(m_MyTransform.position, goTarget.transform.position, goTarget, iMask);
							
							// Only a blocker on a nonzero layer different from the attacker's own
							// may be attacked. Heroes attack it on only one roll in four, and only
							// if it is a FigureBase the player may attack.
							if (goLOSObject != null && goLOSObject != goTarget && goLOSObject.layer != m_myGameObject.layer)
							{
								bool bValid = (goLOSObject.layer != 0 );
								
								if (bValid && IsHero())
								{
									if (UnityEngine.Random.value < 0.25f)
									{
										FigureBase figureBase = goLOSObject.GetComponent<FigureBase>();
										
										if (figureBase)
										{
											bValid = figureBase.PlayerAttackable();
										}
										else
										{
											bValid = false;
										}
									}
									else
									{
										bValid = false;
									}
								}
								
								if (bValid)
								{
									PowerBase.AttackResult eAttempt = BasicAttack(goLOSObject);
									if ( PowerBase.IsPerformResult(eAttempt))
									{
										return eAttempt;
									}
								}
							}
						}
						
						return PowerBase.AttackResult.NO_LOS;
					}

				}
				else
				{
					m_bHasAttacked = true;
				}
			}
		}
	    else if (m_debug)
		{
			Debug.Log( "AttackIfAllowed no transform" );
		}
		
		return eAttack;
	}
	
	/// <summary>
	/// Picks the tile one tile short of the target, along the line from the figure, and sets it as
	/// the destination if it is free. For example, with a tile size of 2, the figure at (4,0,0) and
	/// the target at (10,0,0), the goal is (8,0,0), snapped to the tile center. Without line of
	/// sight, it tries to work around the blocking wall. It returns false whenever no destination
	/// was set.
	/// </summary>
	public bool MoveToGameObject( GameObject goTarget, Transform transformTarget, Vector3 rayDirectionToTarget, float angleDot=0.0f)
	{
		bool bSuccess = true;
		Vector3 vChestPos = MyTransform.position;
		vChestPos.y += 0.5f;
		GameObject goWallHit = null;
		
		// Line of sight is assumed when the figure is aware and has a nav agent. Otherwise a ray
		// from half a unit above the figure's feet decides.
		bool bLos = (m_bEnemyAware &&  m_NavAgent != null) || HasLosToTarget (vChestPos, goTarget, rayDirectionToTarget, m_MaxAwarenessDistance, out goWallHit);
		
		if (bLos || IsHero() == true)
		{
			Vector3 awayFromTargetDir = transformTarget.position - vChestPos;
			awayFromTargetDir.y = 0.0f;
			awayFromTargetDir.Normalize ();
			Vector3 vPreviousTarget = m_targetPosition;
			m_targetPosition = transformTarget.position;
			
			m_targetPosition -= (awayFromTargetDir * m_fTileSize);
			m_targetPosition = GetTileCenterPosition(m_targetPosition);
			
			bool bTargetTileAvailable = bLos && !IsTileOccupied(m_targetPosition, false, 40964);
			
			// If the same free tile as before is chosen, the current path is left alone.
			if (bTargetTileAvailable && vPreviousTarget == m_targetPosition)
			{
				// We are picking the same target, but we think we still have LOS, so don't disturb it
			}
			else
			{
				// The tile must also be within 2 units of the figure's height.
				bool bNotOccupied = bTargetTileAvailable && Mathf.Abs(m_targetPosition.y - m_MyTransform.position.y) < 2.0f && TakeTilePositionIfAvailable(m_targetPosition);
				
				if (bNotOccupied)
				{
					SetDestination(m_targetPosition);
	
					if (m_debug)	
						Debug.Log("MoveToGameObject success");
				}
				else if (vPreviousTarget.sqrMagnitude == 0 && rayDirectionToTarget.sqrMagnitude > 8 && (IsDamaged() || UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f) || IsAlly() || IsBoss())
				{
					if (!FindEmptyTileNextToTarget(transformTarget.position, m_targetPosition, vPreviousTarget))
					{
						// Nowhere to go, so orientate myself away from where my target is
						if (vPreviousTarget.sqrMagnitude == 0 && angleDot < 1.0f && rayDirectionToTarget.sqrMagnitude < 5)
						{
							RotateTowardsPosition(transformTarget.position);
						}
						
						m_targetPosition = vPreviousTarget;
						
						if (m_debug)	
							Debug.Log("MoveToGameObject failed 2");
						
						bSuccess = false;
					}
				}
				else
				{
					// On a first move, a figure close to the target only turns to face it. The
					// previous target is kept while moving and cleared otherwise.
					if (vPreviousTarget.sqrMagnitude == 0 && angleDot < 1.0f && rayDirectionToTarget.sqrMagnitude < 5  && transformTarget != null)
					{
						RotateTowardsPosition (transformTarget.position);
						
						if (m_debug)
							Debug.Log ("MoveToGameObject failed Orientating2");
					}
					else if (m_debug)	
						Debug.Log("MoveToGameObject failed 3");
					
					if (IsMoving)
					{
						m_targetPosition = vPreviousTarget;
					}
					else
					{
						m_targetPosition = Vector3.zero;
					}
					bSuccess = false;
				}
			}
		}
		else if (m_bEnemyAware && goWallHit != null) // No LOS?
		{
			// Work our way around the wall
			Vector3 vPreviousTarget = m_targetPosition;
			
			if (!FindEmptyTileNextToTargetNoLos(transformTarget.position, goWallHit.transform.position, m_targetPosition))
			{
				m_targetPosition = vPreviousTarget;
				
				if (m_debug)
					Debug.Log ("MoveToGameObject failed 4");
					
				bSuccess = false;
			}
			else if (m_debug)	
				Debug.Log("MoveToGameObject success");
		}
		else // No LOS?
		{		
			if (m_debug)	
				Debug.Log("MoveToGameObject failed 5");
				
			bSuccess = false;
		}
		
		if (IsMoving && GetMovingBuff())
		{
			GetMovingBuff().Activate(m_myGameObject, null);
		}
		
		return bSuccess;
	}

	/// <summary>
	/// Returns true when the ray hits the target, and also when it hits nothing within maxRange.
	/// Awareness is latched only on an actual hit on the target. Any other object hit is returned
	/// as the blocker.
	/// </summary>
	bool HasLosToTarget(Vector3 sourcePos, GameObject targetObj, Vector3 rayToTarget, float maxRange, out GameObject gameObjectHit)
	{
		bool bLos = true;
		gameObjectHit = null;

		RaycastHit hitInfo;
		
		int iMask = GetRayCastMask();

		// If we can see the target, move towards them
		bool bHit = Physics.Raycast(sourcePos, rayToTarget, out hitInfo, maxRange, iMask);
		if (bHit)
		{
			bLos = (hitInfo.collider.gameObject == targetObj);
			
			if (!bLos)
			{
				gameObjectHit = hitInfo.collider.gameObject;
			}
				
			if (bLos)
			{
				m_bEnemyAware = true;
			}
		}
			
		return bLos;
	}
	
	/// <summary>
	/// Returns the inverse of a fixed set chosen by the figure's layer: one set for layer 10,
	/// another for layer 9, and 4 otherwise. Raycasts with this mask therefore hit every layer
	/// except that set.
	/// </summary>
	int GetRayCastMask()
	{
		int iRecurseDepth = 4;
		
		if (m_myGameObject && m_myGameObject.layer == 10)	
		{
			iRecurseDepth = 58372;
		}
		else if (m_myGameObject && m_myGameObject.layer == 9)
		{
			iRecurseDepth = 57860;
		}
		
		return ~(iRecurseDepth);
	}
	
	protected GameObject GetPlayerObject()
	{
	
	// Cache the player object when we need it
		if (!m_goPlayer)
		{
			m_goPlayer = GameObject.FindWithTag("Player");
		}
		
		return m_goPlayer;
	}
	
	protected Transform GetPlayerTransform()
	{
	
	// Cache the player object transform when we need it
		if (!m_transformPlayer && GetPlayerObject())
		{
			m_transformPlayer = GetPlayerObject().transform;
		}
		
		return m_transformPlayer;
	}
	
	protected virtual GameObject GetTargetObject()
	{
		return null;
	}
	
	/// <summary>
	/// Spawns the pooled marker 0.1 above the tile. Off the nav mesh, it uses the tile center of
	/// the agent's destination, or the raw destination when that tile center has nothing below it.
	/// When a surface normal other than the marker's up is given, the marker is moved toward the
	/// isometric camera, or up 0.4 when there is no game state.
	/// </summary>
	protected void AddMovementMarker(Vector3 vTileCenterPos, Vector3 vNormal, bool bOutsideOfNavMesh)
	{
		vTileCenterPos.y += 0.1f;
		
		Vector3 vCenteredPoint;
		
		if (bOutsideOfNavMesh && NavAgentEnabled())
		{
			Vector3 vCenter = GetTileCenterPosition(m_NavAgent.destination);
			
			if (Utils.IsNothingAt(vCenter, true) == true)
			{
				vCenteredPoint = m_NavAgent.destination;
			}
			else
			{
				vCenteredPoint = vCenter;
			}
		}
		else
		{
			vCenteredPoint = vTileCenterPos;
		}
		
		GameObject goMarker = ResourceManager.RequestPooledResource("MFV/Particles/marker1", vCenteredPoint, false, false, null);
		
		if (goMarker == null)
		{
			if (m_debug)	
				Debug.Log("Failed to load marker");
			
			return;
		}
		
		if (m_debug)	
			Debug.Log("loaded marker");
		
		if (vNormal.sqrMagnitude != 0 && vNormal != goMarker.transform.up)
		{
			vTileCenterPos = goMarker.transform.position;
			
			if (GetGameState())
			{
				vTileCenterPos += GetGameState().GetDirectionToIsometricCamera() / 1.2f;
			}
			else
			{
				vTileCenterPos.y += 0.4f;
			}
			
			goMarker.transform.position = vTileCenterPos;

		}
	}
	
	/// <summary>
	/// A zero target position means no move is in progress, so there is nothing to stop. Otherwise
	/// the figure re-targets to the center of its own tile.
	/// </summary>
	protected void StopMoving()
	{
		if (m_targetPosition.sqrMagnitude == 0)	
	    	return;
	
		if (MoveToTargetIfAvailable (GetTileCenterPosition (m_MyTransform.position), m_MyTransform.position, m_targetPosition))
		{
			if (m_debug)	
			Debug.Log ("Stopped Moving");
		}
		else
		{
			if (m_debug)	
			Debug.Log ("Stop Moving Failed");
		}
	}
	
	/// <summary>
	/// Sets a destination at the tile center of vTargetPos, or teleports there in teleport mode. It
	/// refuses the attack target's own tile and occupied tiles. Before awareness, it also refuses a
	/// straight path blocked by a wall, or by any object when there is no nav agent.
	/// </summary>
	protected bool MoveToTargetIfAvailable(Vector3 vTargetPos, Vector3 startPos, Vector3 vecOrig)
	{
		RaycastHit hit;
		Transform targetTransform = GetAttackTargetTransform();
		
		if (targetTransform != null)
		{	
			int iIndex = GetTileCenterIndex(targetTransform.position);
			int iThisIndex = GetTileCenterIndex(vTargetPos);
			
			if (iThisIndex == iIndex)
			{
				if (m_debug)	
					Debug.Log ("Location is on top of target");
				
				return false;
			}
		}
		
		if (!m_bEnemyAware)
		{
			Vector3 vSelfToTarget = vTargetPos - startPos;
			int iRayCastMask = GetRayCastMask();
			float rayDist = vSelfToTarget.magnitude;
			
			if (rayDist > 0.0f && Physics.Raycast(startPos, vSelfToTarget, out hit, rayDist, iRayCastMask) && hit.collider.gameObject != GetTargetObject())
			{
				// A ray that hits the figure's own collider only logs, and the move is still
				// allowed.
				if (hit.collider.gameObject == m_MyTransform.gameObject)
				{
					Debug.Log ("Hit myself!");
				}
				else if (m_NavAgent == null || hit.transform.name.StartsWith("wall", StringComparison.OrdinalIgnoreCase))
				{
					Vector3 compPos = new Vector3(vTargetPos.x, vTargetPos.y, vTargetPos.z);
					if (m_debug)	
						Debug.Log("Move hit:" + hit.collider.gameObject.name + ": x=" + (int)compPos.x + ", z=" + (int)compPos.z);
					return false;
				}
			
				if (m_debug)	
					Debug.Log("No hit:" + hit.collider.gameObject.name + ": x=" + (int)vTargetPos.x + ", z=" + (int)vTargetPos.z);
			}
		}
		
		vTargetPos = GetTileCenterPosition(vTargetPos);
		
		if (IsTileOccupied(vTargetPos, true, 40964))
		{
			if (m_debug)	
				Debug.Log("Tile Occupied");
			
			return false;
		}
		
		if (m_bTeleporting)
		{
			this.Teleport(vTargetPos);
			return true;
		}
		
		if (SetDestinationIfAvailable(vTargetPos))
		{
			if (m_debug)	
				Debug.Log("Target selected");
			
			return true;
		}
		else
		{
			if (m_debug)
			{
				int iX = 0;
				int iY = 0;
				GetTileIndexes(vTargetPos, out iX, out iY);
				Debug.Log("Occupied: x=" + iX + ", z=" + iY);
			}
		}
		
		return false;
	}

	/// <summary>
	/// Finds a free tile around the target, starting beside the side the figure approaches from.
	/// The approach direction is the index in Utils.AdjacentTiles of the step from the target's
	/// tile to vecMovePos. It is 0 when they share a tile, and the search fails when no entry
	/// matches within a tile of height. Returns true when any candidate accepts the move, even when
	/// the resulting path is longer than MAX_NAVIGATION_DISTANCE.
	/// </summary>
	protected bool FindEmptyTileNextToTarget(Vector3 vecCurEnemyPos, Vector3 vecMovePos, Vector3 vecOrigTarget)
	{
		Vector3 vMyPos = GetTileCenterPosition(m_MyTransform.position);
		
		// Raises the ray start one unit above the figure's tile center for the wall check in
		// MoveToTargetIfAvailable.
		vMyPos.y++;

		Vector3 vecAdjPos = GetTileCenterPosition(vecCurEnemyPos);
		int iCurEnemyIndexX;
		int iCurEnemyIndexY;
		GetTileIndexes(vecAdjPos, out iCurEnemyIndexX, out iCurEnemyIndexY);

		int iNewEnemyIndexX;
		int iNewEnemyIndexY;
		GetTileIndexes(vecMovePos, out iNewEnemyIndexX, out iNewEnemyIndexY);
		
		int iDiffX = iNewEnemyIndexX - iCurEnemyIndexX;
		int iDiffZ = iNewEnemyIndexY - iCurEnemyIndexY;

		// Find Direction we are coming from
		int iDir;
		if (iDiffX == 0 && iDiffZ == 0)
		{
			iDir = 0;
		}
		else
		{
			for (iDir = 0; iDir < 8; ++iDir)
			{
				if (Utils.AdjacentTiles[iDir].iDiffX == iDiffX && Utils.AdjacentTiles[iDir].iDiffZ == iDiffZ &&
					Mathf.Abs(vecAdjPos.y - vecMovePos.y) < m_fTileSize)
				{
					break;
				}
			}
		}
		
		if (iDir == 8)
		{
			return false;
		}
		
		bool bSuccess = false;
		Vector3 vAdjTilePos;
		
		// Find a straight line direction
		int iAdj;
		
		bool bIsWall;
		// Tries offsets of 1, 2 and 3 each way around the eight directions, wrapping modulo 8. For
		// example, a direction of 2 tries 1, 3, 0, 4, 7 and 5 in that order, then 6 as the
		// opposite side, and finally 2 itself.
		for (iAdj = 1; iAdj < 4; ++iAdj)
		{
			vAdjTilePos = vecAdjPos;
			
			int iTempDir = iDir - iAdj;
			
			if (iTempDir < 0)
				iTempDir += 8;
			
			vAdjTilePos.x += m_fTileSize * Utils.AdjacentTiles[iTempDir].iDiffX;
			vAdjTilePos.z += m_fTileSize * Utils.AdjacentTiles[iTempDir].iDiffZ;
			vAdjTilePos = GetTileCenterPosition(vAdjTilePos);
			
			if (m_debug)	
				Debug.Log("Diff L " + iTempDir + ": " + vAdjTilePos.x + ", " + vAdjTilePos.z);
			
			// If there is a wall in the way, don't go there
			bIsWall = IsWallBetweenPositions(vAdjTilePos, vecAdjPos);
			
			if (!bIsWall)
			{
			// Try and move to the ground again, in case we are off the nav mesh and just left it
				if (Mathf.Abs(vAdjTilePos.y - m_MyTransform.position.y) > 0.1f)
					vAdjTilePos.y = Utils.GetHeightAt(vAdjTilePos, 57348);
			}
			
			// A candidate must have no wall between it and the target's tile, must still be
			// adjacent to that tile after snapping, and must be accepted by
			// MoveToTargetIfAvailable.
			if (!bIsWall && Utils.ArePointsAdjacent(vAdjTilePos, vecAdjPos) && MoveToTargetIfAvailable(vAdjTilePos, vMyPos, vecOrigTarget))
			{
				
				if (m_debug)	
					Debug.Log("Enemy moving to L: " + iTempDir + " (" + iAdj + ")");
		
				// Try and get closer if we are not close enough
				if (m_NavAgent)
				{
					if (m_debug)
						Debug.Log("m_targetPosition: " + vAdjTilePos.x + "," + vAdjTilePos.y + "," + vAdjTilePos.z);
						
					if (m_NavAgent.remainingDistance <= MAX_NAVIGATION_DISTANCE)
						return true;
						
					if (m_debug)
						Debug.Log("Too far " + m_NavAgent.remainingDistance);
				}
				
				bSuccess = true;
				break;
			}

			// Do the opposite way!
			vAdjTilePos = vecAdjPos;
			
			int iTempDirPlus = iDir + iAdj;
			
			if (iTempDirPlus >= 8)
				iTempDirPlus -= 8;
			
			vAdjTilePos.x += m_fTileSize * Utils.AdjacentTiles[iTempDirPlus].iDiffX;
			vAdjTilePos.z += m_fTileSize * Utils.AdjacentTiles[iTempDirPlus].iDiffZ;
			vAdjTilePos = GetTileCenterPosition(vAdjTilePos);
			
			if (m_debug)	
				Debug.Log("Diff R " + iTempDirPlus + ": " + vAdjTilePos.x + ", " + vAdjTilePos.z);
			
			// If there is a wall in the way, don't go there
			bIsWall = IsWallBetweenPositions(vAdjTilePos, vecAdjPos);
			
			if (!bIsWall)
			{
				float fVadjPos = vAdjTilePos.y;
				float myPosY = m_MyTransform.position.y;
				if (Mathf.Abs(fVadjPos - myPosY) > 0.1f)
				{
				// Try and move to the ground again, in case we are off the nav mesh and just left it
					vAdjTilePos.y = Utils.GetHeightAt(vAdjTilePos, 57348);
				}
			}
			
			if (!bIsWall && Utils.ArePointsAdjacent(vAdjTilePos, vecAdjPos) && MoveToTargetIfAvailable(vAdjTilePos, vMyPos, vecOrigTarget))
			{
				if (m_debug)	
					Debug.Log("Enemy moving to R: " + iTempDirPlus + "( " + iAdj + ")");
		
				if (m_NavAgent)
				{
					try
					{
						if (m_debug)
							Debug.Log("m_targetPosition: " + vAdjTilePos.x + "," + vAdjTilePos.y + "," + vAdjTilePos.z);
						
						if (m_NavAgent.remainingDistance <= MAX_NAVIGATION_DISTANCE)
							return true;
		
						if (m_debug)
							Debug.Log("Too far " + m_NavAgent.remainingDistance);
					}
					
					catch (System.Exception e)
					{
						Debug.Log(e.Message + ": " + vAdjTilePos.x + "," + vAdjTilePos.y + "," + vAdjTilePos.z);
					}
				}
				
				bSuccess = true;
				break;
			}
		}
		
		// The loop has run through every side offset, so iDir+4, the far side of the target, is
		// tried next, and then the approach direction itself. Neither of these is checked for
		// adjacency.
		if (iAdj == 4)
		{
			// Straight ahead position
			vAdjTilePos = vecAdjPos;
			
			int iTempDirPlus = iDir + iAdj;
			
			if (iTempDirPlus >= 8)
				iTempDirPlus -= 8;
			
			vAdjTilePos.x += m_fTileSize * Utils.AdjacentTiles[iTempDirPlus].iDiffX;
			vAdjTilePos.z += m_fTileSize * Utils.AdjacentTiles[iTempDirPlus].iDiffZ;
			vAdjTilePos = GetTileCenterPosition(vAdjTilePos);
			
			if (m_debug)	
				Debug.Log("Diff E " + iTempDirPlus + ": " + vAdjTilePos.x + ", " + vAdjTilePos.z);
			
			bIsWall = IsWallBetweenPositions(vAdjTilePos, vecAdjPos);
			
			if (!bIsWall && MoveToTargetIfAvailable(vAdjTilePos, vMyPos, vecOrigTarget))
			{
				if (m_debug)	
					Debug.Log("Enemy moving to E: " + iTempDirPlus + "( " + iAdj + ")");
		
				if (m_NavAgent)
				{
					try
					{
						if (m_debug)
							Debug.Log("m_targetPosition: " + vAdjTilePos.x + "," + vAdjTilePos.y + "," + vAdjTilePos.z);
						
						if (m_NavAgent.remainingDistance <= MAX_NAVIGATION_DISTANCE)
							return true;
						
						if (m_debug)
							Debug.Log("Too far " + m_NavAgent.remainingDistance);
					}
					
					catch (System.Exception e)
					{
						Debug.Log(e.Message + ": " + vAdjTilePos.x + "," + vAdjTilePos.y + "," + vAdjTilePos.z);
					}
				}
				
				bSuccess = true;
			}
			else
			{
				vAdjTilePos = vecAdjPos;
				
				iTempDirPlus = iDir;
				
				vAdjTilePos.x += m_fTileSize * Utils.AdjacentTiles[iTempDirPlus].iDiffX;
				vAdjTilePos.z += m_fTileSize * Utils.AdjacentTiles[iTempDirPlus].iDiffZ;
				vAdjTilePos = GetTileCenterPosition(vAdjTilePos);
				
				if (m_debug)	
					Debug.Log("Diff E2 " + iTempDirPlus + ": " + vAdjTilePos.x + ", " + vAdjTilePos.z);

				// If there is a wall in the way, don't go there
				bIsWall = IsWallBetweenPositions(vAdjTilePos, vecAdjPos);
				
				if (!bIsWall && MoveToTargetIfAvailable(vAdjTilePos, vMyPos, vecOrigTarget))
				{
					if (m_debug)	
						Debug.Log("Enemy moving to E: " + iTempDirPlus + "( " + iAdj + ")");
			
					if (m_NavAgent)
					{
						try
						{
							if (m_debug)
								Debug.Log("m_targetPosition: " + vAdjTilePos.x + "," + vAdjTilePos.y + "," + vAdjTilePos.z);
							
							if (m_NavAgent.remainingDistance <= MAX_NAVIGATION_DISTANCE)
								return true;
							
							if (m_debug)
								Debug.Log("Too far " + m_NavAgent.remainingDistance);
						}
						
						catch (System.Exception e)
						{
							Debug.Log(e.Message + ": " + vAdjTilePos.x + "," + vAdjTilePos.y + "," + vAdjTilePos.z);
						}
					}
					
					bSuccess = true;
				}
			}
		}
		
		if (!bSuccess)
		{
			if (m_debug)	
				Debug.Log("No valid tile");
		}
		
		return bSuccess;
	}

	/// <summary>
	/// Tries to step around a wall that blocks sight. It first tries the tile one tile back from
	/// the wall toward the figure, unless that is the figure's own tile. It then tries the figure's
	/// own position moved by the z part and then by the x part of the direction to the wall. For
	/// example, a direction of (0.6,0,0.8) with a tile size of 2 tries offsets of (0,0,1.6) and
	/// then (1.2,0,0), each snapped to a tile center.
	/// </summary>
	protected bool FindEmptyTileNextToTargetNoLos(Vector3 vecCurEnemyPos, Vector3 vecWallPos, Vector3 vecOrigTarget)
	{
		Vector3 vMyPos = GetTileCenterPosition(m_MyTransform.position);
		
		vMyPos.y++;
		
		vecWallPos = GetTileCenterPosition(vecWallPos);
		
		Vector3 diffDir = vecWallPos - vMyPos;
		diffDir.y = 0.0f;
		diffDir.Normalize();
		
		// Move around the wall
		Vector3 vFinalDir = diffDir;
		
		vFinalDir *= m_fTileSize;
		vecWallPos -= vFinalDir;
		
		int iIndex = GetTileCenterIndex(vecWallPos);
		int iMyIndex = GetTileCenterIndex(m_MyTransform.position);
		
		if (iIndex != iMyIndex)
		{
			if (m_debug)	
				Debug.Log("In FindEmptyTileNextToTargetNoLos: " + vecWallPos.x + "," + vecWallPos.z + " : " + vMyPos.x + "," + vMyPos.z);
			
			if (MoveToTargetIfAvailable (GetTileCenterPosition (vecWallPos), vMyPos, vecOrigTarget))
			{
				if (m_debug)	
					Debug.Log((m_myGameObject ? m_myGameObject.name : "null") + " moving to Empty square next to wall");
			
				return true;
			}
		}
		
		vFinalDir = diffDir;
		vFinalDir.x = 0;
		if (vFinalDir.sqrMagnitude != 0)
		{
			if (m_debug)	
				Debug.Log("In FindEmptyTileNextToTargetNoLos 2: " + vecWallPos.x + "," + vecWallPos.z + " : " + vMyPos.x + "," + vMyPos.z);
			
			vFinalDir *= m_fTileSize;
			vecWallPos = vMyPos + vFinalDir;
			
			if (MoveToTargetIfAvailable (GetTileCenterPosition (vecWallPos), vMyPos, vecOrigTarget))
			{
				if (m_debug)	
					Debug.Log( "Enemy moving to Empty square next to wall 2");
			
				return true;
			}
		}
			
		vFinalDir = diffDir;
		vFinalDir.z = 0.0f;
		if (vFinalDir.sqrMagnitude != 0)
		{					
			if (m_debug)	
				Debug.Log("In FindEmptyTileNextToTargetNoLos 3: " + vecWallPos.x + "," + vecWallPos.z + " : " + vMyPos.x + "," + vMyPos.z);
			
			vFinalDir *= m_fTileSize;
			vecWallPos = vMyPos + vFinalDir;
			
			if (MoveToTargetIfAvailable (GetTileCenterPosition (vecWallPos), vMyPos, vecOrigTarget))
			{
				if (m_debug)	
					Debug.Log(  "Enemy moving to Empty square next to wall 3");
			
				return true;
			}
		} 
		else
		{
			if (m_debug)	
				Debug.Log("In FindEmptyTileNextToTargetNoLos 4: " + diffDir.x + "," + diffDir.z + " : " + vMyPos.x + "," + vMyPos.z);
		}
		
		return false;
	}
	
	protected virtual GameObject GetMovementTarget()
	{
		return null;
	 }
	
	protected virtual void InvalidateTarget(GameObject goDeadGameObject)
	{
	}
	
	protected virtual Transform GetAttackTargetTransform()
	{
		return null;
	 }
	
	/// <summary>
	/// The attack target and the movement target are the same object here. Subclasses choose it
	/// through GetMovementTarget.
	/// </summary>
	public override GameObject GetAttackTarget()
	{
	    return GetMovementTarget();
	}
	
	public override void SetAttackTarget(GameObject goNewTarget)
	{
		// A target on the figure's own layer is ignored, so allies never become the stored
		// attacker.
		if (goNewTarget.layer != m_myGameObject.layer)
		{
			m_goMyAttacker = goNewTarget;
			
			if (goNewTarget != null && IsPlayer())
			{
				Debug.Log("Setting m_goMyAttacker 1");
			}
		}
	}
	
	public Transform MyTransform
	{
		get
		{
			if (m_MyTransform == null)
			{
				m_MyTransform = this.transform;
			}
			
			return m_MyTransform;
		}
	}

	/// <summary>
	/// Returns the closest live FigureBase, on layer 9 or 10 but not the figure's own layer, that
	/// the figure is aware of and has line of sight to. Each collider is climbed to its root object
	/// first. The search radius is half of CurrentBuild.m_range times 3.75, or 3.75 when the range
	/// is 0. For example, a range of 4 gives 7.5. During the 0.8 s cooldown it returns null.
	/// </summary>
	protected GameObject FindTarget()
	{
		if (m_fNextFindTargetTime > Time.time)
			return null;
	
		GameObject newTarget = null;
		Vector3 vNewDiff = Vector3.zero;
		
		// Start off with max range...
		float range = CurrentBuild.m_range/2;
		if (CurrentBuild.m_range == 0)
			range = 1;
		
		range *= 3.75f;
		m_fNextFindTargetTime = Time.time + NEXT_TARGET_SEARCH_DELAY;
		Collider[] hitColliders = Physics.OverlapSphere(m_MyTransform.position, range);
		foreach (Collider go in hitColliders)
		{
			if (go == null || go.gameObject == null)
				continue;
				
			
			GameObject goParent = go.gameObject;
			
			while (goParent.transform.parent != null && goParent.transform.parent.gameObject != null)
			{
				goParent = goParent.transform.parent.gameObject;
			}
			
			if (goParent.layer == 10 || goParent.layer == 9)
			{
				if (m_myGameObject.layer != goParent.layer)
				{
				float fAngleDot = 0.0f;
				Vector3 vRayDirectionToTarget;
				
				bool bAware = AwareOfTarget(goParent.transform, out vRayDirectionToTarget, out fAngleDot);
				
				if (bAware)
				{
					GameObject goWallHit;					
					bool bLos = HasLosToTarget (m_MyTransform.position, goParent, vRayDirectionToTarget, m_MaxAwarenessDistance, out goWallHit);
					
					if (bLos)
					{					
						FigureBase fb = goParent.GetComponent<FigureBase>();
			
						// Only if we haven't selected a new target yet
						if (fb && !fb.IsDead())
						{
							if (m_debug)	
								Debug.Log (m_myGameObject.name + " found target " + goParent.name);
							
							// Use the first target that we see initially
							if (newTarget == null)
							{
								newTarget = goParent;
								vNewDiff = m_MyTransform.position - goParent.transform.position;
							}
							else
							{
							// Otherwise, check if there is another target closer
								Vector3 compare = m_MyTransform.position - goParent.transform.position;
								// Replaces the chosen target only when strictly closer. Among
								// equally distant targets, the first one found wins.
								if (compare.sqrMagnitude < vNewDiff.sqrMagnitude)
								{
									newTarget = goParent;
									vNewDiff = compare;
									Debug.Log ("FindTarget: " + compare.magnitude);
								}
							}
						}
					}
				}
	        }
			}
		}

		return newTarget;
	}
	
	/// <summary>
	/// Clears the stored attacker, and stops any movement toward a boxing target that has just
	/// died.
	/// </summary>
	protected override void TargetDead(bool bMyKill, bool bBossKilled, GameObject goDeadGameObject, bool bIsFigure)
	{
		if (goDeadGameObject == m_goMyAttacker)
		{
			m_goMyAttacker = null;
		}
		
		if (goDeadGameObject == m_goMovingToBoxingTarget)
		{
			StopNavMovement();
		}
	}

	/// <summary>
	/// Returns MISS when nothing was tried. Allies only fire their queued power when the target is
	/// in its range. Other figures must be within their modified grid range. They pick the attack
	/// or damage power on a coin toss, and use it only when it is off cooldown, not passive and has
	/// an icon name. A ranged power is used beyond melee range, and a close-attack power within it.
	/// </summary>
	PowerBase.AttackResult UseSpecialPower(GameObject goTarget)
	{
		PowerBase.AttackResult eAttempt = PowerBase.AttackResult.MISS;
		
		if (IsAlly())
		{
		// Fire off the queued Power if we can
			if (m_queuedPower && m_queuedPower.IsTargetInRange(m_myGameObject, goTarget))
			{
				eAttempt = ActivatePower(m_queuedPower, goTarget);
				
				if (PowerBase.IsPerformResult(eAttempt))
				{
					IngameUI.Instance.EndPowerQueue(this, m_queuedPower);
					m_queuedPower = null;
				}
			}
			
			return eAttempt;
		}
		
	// Get distance to target - ensure we are in range to attack
		int iDist = Utils.GridDistanceBetween(m_MyTransform.position, goTarget.transform.position);
		int iModifiedRange = this.GetModifiedRange();
		
		if (iDist > iModifiedRange)
			return eAttempt;
		
	// Choose which special power to use
		SpecialPowerBase powerTarget;
		
		if (UnityEngine.Random.Range (0, 2) == 1)
		{
			powerTarget = GetAttackPower ();
		}
		else
		{
			powerTarget = GetDamagePower ();
		}
		
	// Check if the power is off cooldown and activate it at the opponent if we are in range 
		if (powerTarget)
		{
	    if (powerTarget.CurrLife == 0.0f && powerTarget.ActivateType != SpecialPowerBase.Type.PASSIVE && powerTarget.IconName != null)
			{
				if ((powerTarget.IsRanged () && iDist > GetMeleeRange()) || iDist <= GetMeleeRange() && (powerTarget.IsCloseAttack == true) )
				{
					eAttempt = ActivatePower (powerTarget, goTarget);
					
					if (PowerBase.IsPerformResult (eAttempt))
					{
						IngameUI.Instance.EndPowerQueue(this, m_queuedPower);
						m_queuedPower = null;
						
						if (m_debug)	
							Debug.Log(m_myGameObject.name + " activated " + powerTarget.IconName);

						IngameUI.Instance.AddCombatLog(base.name + " activates power " + powerTarget.IconName, ((this.IsVillain()) ? Color.yellow : Color.green ));
					}
				}
			}
		}
		
		return eAttempt;
	}
	
#endregion

#region Properties - backing fields and other vars
	
	public bool IsDummy
	{
		get
		{
			return m_bIsDummy;
		}
		set
		{
			m_bIsDummy = value;
		}
	}
	
	public override bool IgnoreDamage
	{
		get
		{
			return m_bIgnoreDamage;
		}
		set
		{
			m_bIgnoreDamage = value;
		}
	}
	
	/// <summary>
	/// Re-selecting while a selection timer is running does not refresh the ring, but it does
	/// restart the timer. Allies stay selected 66 s and enemies 0.66 s. Update later deselects
	/// them.
	/// </summary>
	public override void Selected(bool bSelected, ClickBase.SelectionType eSelection)
	{
		m_bSelected = bSelected;
		
		if (m_ClickBase != null)
		{
			if (!m_bSelected || m_fSelectionTimer == 0)
			{
				m_ClickBase.ClickRingSelected (m_bSelected, eSelection);
			}
		}
		
		if (m_bSelected)
		{
			m_fSelectionTimer = Time.time + ((eSelection == ClickBase.SelectionType.SELECTED_ALLY) ? 66.0f : ENEMY_STAYS_SELECTED_TIME);
		}
		else
		{
			m_fSelectionTimer = 0;
		}
	}
	
	public bool ForcedMove
	{
		get
		{
			return m_bForcedMove;
		}
	}
	
	protected override void MoveIntoBoxingDistance(GameObject goTarget, bool bPlayWalkAnim = false)
	{
		// If we are moving forcibly, ignore trying to get closer to the target
		if (!m_bForcedMove)
			base.MoveIntoBoxingDistance (goTarget, bPlayWalkAnim);
	}
	
	public float ChanceToUseSpecPower
	{
		get
		{
			return m_fChanceToUseSpecPower;
		}
		
		set
		{
			m_fChanceToUseSpecPower = value;
		}
	}
	
	/// <summary>
	/// Returns false without effect while damage is ignored. A dummy wakes up and becomes aware on
	/// any hit. m_bTakenDamage is updated only when the base call returns false, and then records
	/// whether the amount was positive.
	/// </summary>
	public override bool TakeDamage(int iDmgAmt, GameObject goAttacker)
	{
		if (m_bIgnoreDamage)
		{
			return false;
		}
		
		// After this hit the figure is no longer a dummy, so UpdateFigure starts running AI ticks
		// for it.
		if (IsDummy == true) // A dummy wakes up once it is hit
		{
			m_bIsDummy = false;
			m_bEnemyAware = true;
		}
		
		bool bResult = base.TakeDamage (iDmgAmt, goAttacker);
		
		if (!bResult)
		{
			m_bTakenDamage = iDmgAmt > 0;
		}
		
		return bResult;
	}
	
	void UpdateAttack ()
	{
		if (!m_bInAttackAnim )
			return;

		if ( m_bIsFiring)
		{
			ProjectileAttackState();
		}
		else
		{
			ImmediateAttackState();
		}
	}

    /// <summary>
    /// Setting the firing flag blocks AI decisions in UpdateFigure until it is cleared.
    /// </summary>
    void InitProjectileAttackState(AttackInfo info)
	{
		SetFiring(true);
		m_bInAttackAnim = true;
		m_AttackInfo = info;
		m_eAttackState = AttackState.ATTACK_START;
	}

	void InitImmediateAttackState(AttackInfo info)
	{
		m_bInAttackAnim = true;
		m_AttackInfo = info;
	}

    void ProjectileAttackState()
	{
		if (m_AttackInfo == null)
		{
			m_eAttackState = AttackState.ATTACK_NONE;
			return;
		} 
	    switch (m_eAttackState)
		{
		case AttackState.ATTACK_START:
			break;

		case AttackState.ATTACK_MID:
			break;
			
		case AttackState.ATTACK_PLAYEND:
			break;
				
		case AttackState.ATTACK_END:
			break;
		}
	}

	void ImmediateAttackState()
	{
	}

	/// <summary>
	/// Claims the tile first and returns false if it is taken. The nav agent's path is cleared and
	/// the agent is toggled around the turn, so the new facing takes hold. A villain that then
	/// moves is marked as forced, which suspends its AI until it stops.
	/// </summary>
	public virtual bool SetTempMovementPosition(Vector3 vTempMovePos)
	{
		// Kill our current movement
		if (!TakeTilePositionIfAvailable(vTempMovePos))
			return false;
		
		m_NavAgent.ResetPath();
		m_NavAgent.enabled = false;
		RotateTowardsPosition(vTempMovePos);
		m_NavAgent.enabled = true;
		// New movement
		SetDestination(vTempMovePos, m_sWalkAnimation);
		
		if (this.IsMoving && IsVillain())
			m_bForcedMove = true;
		
		return true;
	}
	
	/// <summary>
	/// Stops the current move. The next move accepted by MoveToTargetIfAvailable then calls
	/// Teleport instead of pathing.
	/// </summary>
	public void InitiateTeleportMode()
	{
		StopMoving();
		m_bTeleporting = true;
	}
	
	/// <summary>
	/// With a queued power, it is activated first with no target. If that does not perform, the
	/// method returns with teleport mode still on. Otherwise the figure jumps to the tile center,
	/// holds there, activates the power on itself, clears the queue and leaves teleport mode.
	/// </summary>
	protected void Teleport(Vector3 vTarget)
	{
		SpecialPowerBase teleportPower = m_queuedPower;
		
		if (teleportPower)
		{
			PowerBase.AttackResult eResult = ActivatePower(m_queuedPower, null);
		
		// If the attack fails, teleport power may not be activated
			if (!PowerBase.IsPerformResult(eResult))
			{
				return;
			}
		}
		
		if (IsMoving)
		{
			StopNavMovement();
		}
		
		m_MyTransform.position = GetTileCenterPosition(vTarget);
		
		SetDestination(m_MyTransform.position);
		
		if (teleportPower)
		{
			teleportPower.Activate(m_myGameObject, null);
			
			IngameUI.Instance.EndPowerQueue(this, m_queuedPower);
			m_queuedPower = null;
		}
		
		m_bTeleporting = false;
	}
	
	/// <summary>
	/// Prefers the plain stun clip. bStunStart is tested only when "stun" is missing. Without
	/// either clip, the stun flag stays false. With stun_start, the attack timer is shortened by
	/// the 0.75 s that UpdateFigure later holds for stun_end.
	/// </summary>
	public override void Stunned()
	{
		bool bStunStart = false;
		
		base.Stunned();
		
		if (m_myAnimation)
		{
			if (m_myAnimation["stun"] != null || (bStunStart = m_myAnimation["stun_start"] != null))
			{
				m_bStunned = true;
				
				if (bStunStart)
				{
					PlayAnimUntilDone("stun_start", true);
					m_fAttackTimer -= STUN_END_DELAY;
				}
				else
				{
					PlayAnimUntilDone("stun", true);
				}
			}
		}
	}
	
	/// <summary>
	/// Runs once per figure and never when it is dead. The object is destroyed 2 s after the call,
	/// and the fade runs from 1 s to 2 s. For example, surrendering at t=10 fades from 11 to 12,
	/// reaching alpha 0.5 at 11.5.
	/// </summary>
	public void StartSurrender()
	{
		if (m_bDead || m_bHasSurrendered)
			return;
		
		m_bHasSurrendered = true;
		StopMoving();
		m_goMyAttacker = null;
		
		if (m_myAnimation != null && m_myAnimation["surrender"] != null)
		{
			QueueAnim("surrender");
		}
		else
		{
			QueueAnim("idle01");
		}
		
		m_fBodyDestroyedTime = SURRENDER_DISAPPEAR_DELAY;
		DestroyObject (m_myGameObject, m_fBodyDestroyedTime);
		m_fStartBodyDisappearTime = Time.time + 1.0f;
		m_fBodyDestroyedTime += Time.time;
		prepareForFade();
	}
	
	public bool HasAttacked
	{
		get
		{
			return m_bHasAttacked;
		}
	}
	
	public bool HasTakenDamage
	{
		get
		{
			return m_bTakenDamage;
		}
	}

#endregion
}
