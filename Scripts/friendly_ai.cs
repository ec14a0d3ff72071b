/*
 * Drives an allied figure that follows the player character, steps out of the player's way and
 * fights whatever attacks it or the player targets. Each unpaused Update first finishes any
 * pending avoidance turn: it rotates toward a temporary spot, then re-enables the nav agent and
 * walks there. Otherwise it decides whether to step aside (trap damage, the player targeting its
 * square, or standing close in front of the player). It then either resumes a stored destination,
 * attacks, or follows the player and adopts a target. Damage callbacks and player orders
 * (MoveToLocation, PlayerTargetOverride, SetPlayerTargetedMySquare) only set fields that the next
 * Update consumes, and base.Update runs after the ally logic.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public sealed class friendly_ai : AI_Base
{
	private const float NEXT_MOVE_DELAY = 1f;
	/// <summary>
	/// Added to Time.time and stored in m_fNewTargetDelay whenever the ally adopts the player's
	/// validated target.
	/// </summary>
	private const float NEW_TARGET_DELAY = 0.66f;
	private const float PLAYER_POS_CHECK_DELAY = 0.5f;
	private const float HEAL_TIME_DELAY = 10f;
	/// <summary>
	/// Squared leash radius set in Awake, 7.5 * 7.5 = 56.25, so it can be compared with
	/// sqrMagnitude without a square root.
	/// </summary>
	private float m_fMaxDistFromPlayerSqrd;
	private float m_fNextMoveTime;
	private float m_maxDistanceFromPlayer = 7.5f;
	private player_ai m_sPlayerAI;
	public GameObject m_goPlayersTarget;
	private FigureBase m_fbTarget;
	/// <summary>
	/// Set by TakeDamage when there is no attacker; the next Update reads it once and clears it,
	/// which triggers a move out of the way.
	/// </summary>
	private bool m_bTrapDamage;
	private bool m_bMovingToTarget;
	/// <summary>
	/// One-shot request from SetPlayerTargetedMySquare; Update consumes it and forces a move out of
	/// the way.
	/// </summary>
	private bool m_bPlayerTargetedMySquare;
	/// <summary>
	/// Time gate for AttemptToMove, advanced in 0.5 s steps; OnDamage pulls it just into the past
	/// so the next check fires at once.
	/// </summary>
	private float m_NextPlayerPositionCheck;
	/// <summary>
	/// For 1 s after a too-close check, later too-close frames set bMovePlayersWay instead of
	/// re-rolling, which suppresses every other decision that frame.
	/// </summary>
	private float m_fNextMoveOutOfTheWayCheck;
	public bool m_bDebug2;
	public string m_SpawnAnimLineName;
	private Vector3 m_vOrigTargetPosition;
	
	/// <summary>
	/// Vector3.zero means no avoidance is pending; a non-zero value keeps Update in the
	/// rotate-then-walk path.
	/// </summary>
	private Vector3 m_vAvoidancePosition;
	
	/// <summary>
	/// Destination to resume once a forced move ends; Vector3.zero means there is nothing to
	/// resume.
	/// </summary>
	private Vector3 m_vNewTargetPosition;
	
	/// <summary>
	/// Quaternion.identity marks that the avoidance rotation has not been computed yet.
	/// </summary>
	private Quaternion m_qTargetRotation;
	
	/// <summary>
	/// Applies saved ally state before base.Start when a save game is loaded. It then registers
	/// with the in-game UI and, if a spawn line is named and its clip exists, hands the animation
	/// to that AnimationLine. With m_bDontSpawnRing set, the spawn clip becomes "idle01" and UI
	/// registration is skipped. The first AI check is pushed 3 s later.
	/// </summary>
	public override void Start()
	{
		if (this.m_bDontSpawnRing)
		{
			this.m_sSpawnAnimation = "idle01";
		}
		if (Utils.GetGameState() && Utils.GetGameState().IsSaveGame)
		{
			Utils.GetGameState().GetGameSaveManager().LoadAlly(this);
		}
		base.Start();
		if (!this.m_bDontSpawnRing && IngameUI.Instance != null)
		{
			IngameUI.Instance.SetAlly(this);
			if (!string.IsNullOrEmpty(this.m_SpawnAnimLineName) && this.m_myAnimation[this.m_sSpawnAnimation] != null)
			{
				GameObject storyLine = ResourceManager.RequestResource( this.m_SpawnAnimLineName );
				if (storyLine)
				{
					AnimationLine animLine = storyLine.GetComponent("AnimationLine") as AnimationLine;
					
					if (animLine)
					{
						animLine.Initialize(this, this.m_myAnimation);
					}
				}
			}
		}
		this.m_qTargetRotation = Quaternion.identity;
		this.m_fNextAICheck += 3f;
	}
	
	/// <summary>
	/// Runs before Start. Marks the ally as enemy-aware, precomputes the squared leash, caches
	/// player_ai (logging when it is absent) and schedules the first player-position check 0.5 s
	/// ahead.
	/// </summary>
	private void Awake()
	{
		this.m_bEnemyAware = true;
		this.m_fMaxDistFromPlayerSqrd = this.m_maxDistanceFromPlayer * this.m_maxDistanceFromPlayer;
		if (this.GetPlayerAI() == null)
		{
			UnityEngine.Debug.Log("Failed to find player_ai script attached to playable character " + (base.m_MyTransform == null ? "Null Transform" : base.m_MyTransform.name));
		}
		this.m_NextPlayerPositionCheck = Time.time + 0.5f;
	}
	public override void Update()
	{
		if (!this.m_bDead && GetGameState() && !GetGameState().IsPaused())
		{
			if (this.m_vAvoidancePosition != Vector3.zero)
			{
				// The look rotation is computed once per avoidance and reset to identity after
				// arrival, so a new avoidance recomputes it.
				if (this.m_qTargetRotation == Quaternion.identity)
				{
					Vector3 forward = this.m_vAvoidancePosition - this.m_MyTransform.position;
					this.m_qTargetRotation = Quaternion.LookRotation(forward);
				}
				// With a lerp factor of deltaTime * 10 (about 0.17 per frame at 60 fps), each
				// frame closes part of the remaining angle. Within 10 degrees, the agent is
				// re-enabled and walks to the spot.
				this.m_MyTransform.rotation = Quaternion.Lerp(this.m_MyTransform.rotation, this.m_qTargetRotation, Time.deltaTime * 10f);
				float ang = Quaternion.Angle(this.m_MyTransform.rotation, this.m_qTargetRotation);
				if (ang < 10f)
				{
					this.m_NavAgent.enabled = true;
					this.SetDestination(this.m_vAvoidancePosition, this.m_sWalkAnimation);
					this.m_vAvoidancePosition = Vector3.zero;
					this.m_bForcedMove = false;
					this.m_qTargetRotation = Quaternion.identity;
				}
			}
			else
			{
				Transform playerTransform = GetPlayerTransform();
				// Returning here also skips base.Update for this frame.
				if (playerTransform == null)
				{
					return;
				}
				// Points from the ally to the player despite its name; its squared length is used
				// for the distance tests below.
				Vector3 playerToAlly = playerTransform.position - this.m_MyTransform.position;
				bool bMoveOutOfWay = this.m_bTrapDamage;
				this.m_bTrapDamage = false;
				bool bMovePlayersWay = false;
				// Targeting the ally's square wins over the too-close test. That test compares
				// squared distance with 2.3 plus half the height offset: a player 1 unit above
				// gives 2.8, about 1.67 units.
				if (this.m_bPlayerTargetedMySquare)
				{
					bMoveOutOfWay = true;
					this.m_bPlayerTargetedMySquare = false;
				}
				else if (playerToAlly.sqrMagnitude < TooCloseToPlayerDistance() + playerToAlly.y / 2f)
				{
					if (this.m_fNextMoveOutOfTheWayCheck > Time.time)
					{
						bMovePlayersWay = true;
					}
					else
					{
						float myAngleToTarget = GetMyAngleToTarget(playerTransform.TransformDirection(Vector3.forward));
						if (this.m_sPlayerAI == null || this.m_sPlayerAI.IsMoving)
						{
							// While the player moves (or no player_ai is found), a result under
							// -0.2 triggers the move. A stationary player uses the stricter -0.75
							// on about 8 of 9 checks (Range(0, 9) yields 0..8), and only while the
							// attacker is absent or out of range.
							bMoveOutOfWay |= (myAngleToTarget < -0.2f);
						}
						else if (UnityEngine.Random.Range(0, 9) != 1)
						{
							if (this.m_goMyAttacker == null || !IsInRange(this.m_goMyAttacker.transform.position))
							{
								bMoveOutOfWay |= (myAngleToTarget < -0.75f);
							}
						}
						if (bMoveOutOfWay && this.m_debug)
						{
							UnityEngine.Debug.Log(" bMoveOutOfWay:" + bMoveOutOfWay + ". Angle = " + myAngleToTarget);
						}
						this.m_fNextMoveOutOfTheWayCheck = Time.time + 1f;
					}
				}
				bool shouldFind = false;
				if (!bMoveOutOfWay && !bMovePlayersWay && !IsMoving)
				{
					// Targets are refreshed only while the ally is idle and its target is missing,
					// dead, or both figures are offscreen.
					if (this.m_goPlayersTarget == null || !ValidateTarget(this.m_goPlayersTarget) || (!IsOnscreen && !m_fbTarget.IsOnscreen))
					{
						// Beyond the leash (7.5 units) but within twice its squared value (112.5,
						// about 10.6 units), the ally looks for an enemy. shouldFind then asks it
						// to walk back to the player when it has no target or is offscreen.
						if (playerToAlly.sqrMagnitude > this.m_fMaxDistFromPlayerSqrd)
						{
							if (playerToAlly.sqrMagnitude < this.m_fMaxDistFromPlayerSqrd * 2f)
							{
								this.m_goPlayersTarget = FindTarget();
							}
							shouldFind = (this.m_goPlayersTarget == null || !IsOnscreen);
						}
					}
				}
				// Candidates are tried in order: the tile 1.25 units ahead, then four quarter-turn
				// directions, then the ally's own tile centre, then an empty tile next to the
				// player's destination or the ally's position.
				if (bMoveOutOfWay)
				{
					bool found = false;
					Vector3 newPosition;
					// normalized keeps the raw offset for distance comparisons, normalized2 is its
					// unit direction, and playerToAlly is flipped to point away from the player.
					Vector3 normalized = playerToAlly;
					Vector3 normalized2 = normalized;
					normalized2.Normalize();
					playerToAlly.Normalize();
					playerToAlly = -playerToAlly;
					Quaternion rotation = Quaternion.AngleAxis(90f, Vector3.up);
					// A player-ordered destination is stored so it can be resumed after stepping
					// aside.
					if (this.m_bPlayerForcedMove)
					{
						this.m_vNewTargetPosition = GetTargetDestination();
					}
					Vector3 myTestPos = this.m_MyTransform.position + this.m_MyTransform.forward * 1.25f;
					if (GetTileCenterIndex(myTestPos) != GetTileCenterIndex(playerTransform.position))
					{
						Vector3 playerToMyTest = playerTransform.position - GetTileCenterPosition(myTestPos);
						// A candidate must lie outside the player's tile and farther from the
						// player than the ally is now.
						if (playerToMyTest.sqrMagnitude > normalized.sqrMagnitude && MoveToTargetIfAvailable(myTestPos, myTestPos, this.m_targetPosition))
						{
							found = true;
						}
					}
					if (!found)
					{
						// Zero to three quarter turns, so the first direction tried is random.
						for (int randomDirectionCheck = UnityEngine.Random.Range(0, 4); randomDirectionCheck > 0; randomDirectionCheck--)
						{
							playerToAlly = rotation * playerToAlly;
						}
						for (int i = 0; i < 4 && !found; i++)
						{
							myTestPos = this.m_MyTransform.position + playerToAlly * this.m_fTileSize;
							Vector3 playerToMyTest = playerTransform.position - myTestPos;
							if (playerToMyTest.sqrMagnitude > normalized.sqrMagnitude)
							{
								newPosition = playerToMyTest;
								newPosition.Normalize();
								// Dot < 0.9 needs the candidate's bearing to the player to differ
								// from the ally's current bearing by more than about 26 degrees,
								// so the ally sidesteps rather than backing straight off.
								if (Vector3.Dot(newPosition, normalized2) < 0.9f && MoveToTargetIfAvailable(myTestPos, myTestPos, this.m_targetPosition))
								{
									found = true;
									break;
								}
							}
							playerToAlly = rotation * playerToAlly;
						}
					}
					if (!found && !GetPlayerAI().IsMoving)
					{
						// Recentering on its own tile is only tried while the player is stationary
						// and the ally itself occupies the spot.
						FigureBase figureStandingInSpot = GetFigureBaseOccupyingPosition(this.m_MyTransform.position);
						if (figureStandingInSpot == this)
						{
							myTestPos = GetTileCenterPosition(this.m_MyTransform.position);
							Vector3 playerToMyTest = playerTransform.position - myTestPos;
							if (playerToMyTest.sqrMagnitude > normalized.sqrMagnitude && MoveToTargetIfAvailable(myTestPos, myTestPos, this.m_targetPosition))
							{
								found = true;
							}
						}
					}
					if (!found)
					{
						if (GetPlayerAI().GetTargetPosition() != Vector3.zero)
						{
							myTestPos = GetPlayerAI().GetTargetPosition();
						}
						else
						{
							myTestPos = this.m_MyTransform.position;
						}
						if (!FindEmptyTileNextToTarget(myTestPos, myTestPos, this.m_targetPosition))
						{
							UnityEngine.Debug.Log("Ally nowhere to run too");
							bMoveOutOfWay = false;
							shouldFind = false;
							this.m_vNewTargetPosition = Vector3.zero;
						}
						else
						{
							found = true;
						}
					}
					// If no spot was found, bMoveOutOfWay ends false while m_bForcedMove is true,
					// so the forced branch below runs this same frame.
					bMoveOutOfWay = found;
					this.m_bForcedMove = true;
				}
				if (!bMoveOutOfWay && !bMovePlayersWay)
				{
					if (this.m_bForcedMove || this.m_bPlayerForcedMove)
					{
						if (!this.m_bIsMoving)
						{
							bool bShouldSkipMove = this.m_bPlayerForcedMove;
							this.m_bForcedMove = false;
							this.m_bPlayerForcedMove = false;
							if (this.m_debug)
							{
								UnityEngine.Debug.Log("m_bForcedMove = false");
							}
							if (this.m_vNewTargetPosition != Vector3.zero)
							{
								this.MoveToLocation(this.m_vNewTargetPosition, false);
								this.m_vNewTargetPosition = Vector3.zero;
								this.m_bPlayerForcedMove = bShouldSkipMove;
							}
						}
					}
					else
					{
						if (this.m_goMyAttacker && IsOnscreen)
						{
							if (this.m_bDebug2)
							{
								UnityEngine.Debug.Log("    Have attack target");
							}
							PowerBase.AttackResult attackResult = PowerBase.AttackResult.NO_TARGET;
							// A queued power is tried first; a performing result ends the UI queue
							// for it.
							if (this.m_queuedPower)
							{
								GameObject attackTarget = GetAttackTarget();
								if (attackTarget && this.m_queuedPower.IsTargetInRange(this.m_myGameObject, attackTarget))
								{
									attackResult = ActivatePower(this.m_queuedPower, attackTarget);
									if (PowerBase.IsPerformResult(attackResult))
									{
										IngameUI.Instance.EndPowerQueue(this, this.m_queuedPower);
										this.m_queuedPower = null;
									}
								}
							}
							if (!PowerBase.IsPerformResult(attackResult))
							{
								if (!PowerBase.IsPerformResult(attackResult = AttackIfAllowed()))
								{
									// A zero m_targetPosition means no destination. The ally only
									// closes in on NO_LOS or OUT_OF_RANGE, and about once in 100
									// frames (Range(0, 100) == 1) it may switch to a freshly found
									// target.
									if (this.m_targetPosition.sqrMagnitude == 0f && this.m_goMyAttacker)
									{
										if (attackResult == PowerBase.AttackResult.NO_LOS || attackResult == PowerBase.AttackResult.OUT_OF_RANGE)
										{
											Transform walkToTransform = this.m_goMyAttacker.transform;
											Vector3 targetPosition = walkToTransform.position - this.m_MyTransform.position;
											if (UnityEngine.Random.Range(0, 100) == 1 && IsOnscreen)
											{
												GameObject target = this.FindTarget();
												if (target != this.m_goMyAttacker && target)
												{
													this.m_goMyAttacker = target;
												}
											}
											MoveToGameObject(this.m_goMyAttacker, this.m_goMyAttacker.transform, targetPosition, 0f);
											if (this.m_debug)
											{
												UnityEngine.Debug.Log("MoveToGameObject " + attackResult);
											}
										}
									}
									if (attackResult == PowerBase.AttackResult.INVALID_TARGET_ENEMY)
									{
										if (this.m_debug)
										{
											UnityEngine.Debug.Log("MoveToGameObject failed");
										}
										this.m_goMyAttacker = null;
									}
								}
								else
								{
									if (this.m_debug)
									{
										UnityEngine.Debug.Log("    AttackIfAllowed = " + attackResult);
									}
								}
							}
						}
						else
						{
							if (shouldFind)
							{
								if (this.m_debug)
								{
									UnityEngine.Debug.Log("MoveToGameObject 2");
								}
								Vector3 playerToAlly2 = playerTransform.position - this.m_MyTransform.position;
								MoveToGameObject(GetPlayerObject(), playerTransform, playerToAlly2, 0f);
								this.UpdateMovetime();
							}
							else
							{
								if (!IsOnBasicAttackCooldown())
								{
									GameObject playerTarget = null;
									// An existing player target is kept untouched. Only without
									// one does the ally adopt the player's validated target, which
									// also starts the 0.66 s new-target delay.
									if (GetPlayerAI() != null && (this.m_goPlayersTarget || ValidateTarget(this.m_goPlayersTarget) || (playerTarget = GetPlayerAI().GetValidatedTarget()) != null))
									{
										if (playerTarget != null)
										{
											this.m_goPlayersTarget = playerTarget;
											this.m_fNewTargetDelay = Time.time + NEW_TARGET_DELAY;
											if (this.m_goPlayersTarget && this.m_debug)
											{
												UnityEngine.Debug.Log("Friendly setting target to " + m_goPlayersTarget.name);
											}
										}
									}
									else
									{
										// Onscreen, the ally searches for its own target unless it
										// is mid-walk toward one. Otherwise it follows the player,
										// though offscreen only when more than 7.5 units away.
										if (IsOnscreen && (!this.m_bMovingToTarget || this.m_goPlayersTarget != null || this.m_NavAgent == null || this.m_NavAgent.remainingDistance <= 0f))
										{
											this.m_goPlayersTarget = FindTarget();
											if (this.m_bDebug2)
											{
												UnityEngine.Debug.Log("    m_goPlayersTarget" + this.m_goPlayersTarget);
											}
										}
										else
										{
											bool movePlayersWay = true;
											if (!IsOnscreen)
											{
												movePlayersWay = (Vector3.Distance(this.m_MyTransform.position, playerTransform.position) > 7.5f);
											}
											if (movePlayersWay)
											{
												MoveToGameObject(GetPlayerObject(), playerTransform, playerToAlly, 0f);
												this.m_bMovingToTarget = false;
												if (m_bDebug2)
												{
													UnityEngine.Debug.Log("    MoveToGameObject");
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		else
		{
			if (this.m_debug && !this.m_bDead && this.GetGameState() && !this.GetGameState().IsPaused())
			{
				UnityEngine.Debug.Log("m_bPlayerSelectedLocation = " + this.m_bForcedMove + "m_bIsMoving = " + this.m_bIsMoving);
			}
		}
		base.Update();
		// Debug builds move a marker to each new destination, lifted 0.1 so it sits above the
		// floor.
		if (this.m_debug && this.m_vOrigTargetPosition != this.m_targetPosition && this.m_targetPosition != Vector3.zero)
		{
			GameObject location = ResourceManager.RequestResource("MFV/Particles/marker2");
			if (location)
			{
				Vector3 newTargetPosition = this.m_targetPosition;
				newTargetPosition.y += 0.1f;
				location.transform.position = newTargetPosition;
			}
			this.m_vOrigTargetPosition = this.m_targetPosition;
		}
	}
	/// <summary>
	/// Compared against squared distances, so 2.3 equals about 1.52 units.
	/// </summary>
	private float TooCloseToPlayerDistance()
	{
		return 2.3f;
	}
	/// <summary>
	/// Every 0.5 s while there is no attacker, walks toward the player's valid target; it always
	/// returns false. The gate is advanced by 0.5 rather than reset to Time.time, so a gate left
	/// far behind fires on consecutive calls until it catches up.
	/// </summary>
	protected override bool AttemptToMove()
	{
		bool bCheckTempPosition = false;
		if (this.m_goMyAttacker == null && this.m_NextPlayerPositionCheck < Time.time)
		{
			this.m_NextPlayerPositionCheck += 0.5f;
			if (this.m_goPlayersTarget && ValidateTarget(this.m_goPlayersTarget))
			{
				AttemptToMoveToTarget(this.m_goPlayersTarget);
			}
		}
		return bCheckTempPosition;
	}
	/// <summary>
	/// True when there is no destination or at least 1 s has passed since UpdateMovetime.
	/// </summary>
	private bool TimeToMove()
	{
		return this.m_targetPosition.sqrMagnitude == 0f || Time.time > this.m_fNextMoveTime;
	}
	/// <summary>
	/// Starts the 1 s move delay only while a destination exists.
	/// </summary>
	private void UpdateMovetime()
	{
		if (this.m_targetPosition.sqrMagnitude != 0f)
		{
			this.m_fNextMoveTime = Time.time + 1f;
		}
	}
	/// <summary>
	/// No destination always needs a move. Otherwise a move is needed unless the destination is
	/// adjacent to the player's localPosition or the player is missing.
	/// </summary>
	protected override bool NeedToMove()
	{
		if (this.m_targetPosition.sqrMagnitude == 0f)
		{
			return true;
		}
		Transform playerTransform = GetPlayerTransform();
		return (!playerTransform || !AreInAdjacentSquares(this.m_targetPosition, playerTransform.localPosition));
	}
	/// <summary>
	/// Claims the tile first and fails if it is taken. It stores the current destination for
	/// resumption and disables the nav agent, so Update turns toward vTempMovePos before walking.
	/// </summary>
	public override bool SetTempMovementPosition(Vector3 vTempMovePos)
	{
		if (!this.TakeTilePositionIfAvailable(vTempMovePos))
		{
			return false;
		}
		this.m_vNewTargetPosition = this.m_targetPosition;
		this.m_bForcedMove = true;
		this.m_NavAgent.ResetPath();
		this.m_NavAgent.enabled = false;
		this.m_vAvoidancePosition = vTempMovePos;
		return true;
	}
	/// <summary>
	/// Snaps the request to a tile centre, claims it and marks the move as player-ordered. A ray
	/// cast 20 units down from 5 above the tile, with the inverted layer mask, gets the surface
	/// normal and flags walls by name prefix. The height is then restored before the marker is
	/// placed.
	/// </summary>
	public bool MoveToLocation(Vector3 vNewLocation, bool bDisplayMarker = true)
	{
		Vector3 tileCenter = GetTileCenterPosition(vNewLocation);
		if (this.MoveToTargetIfAvailable(tileCenter, this.m_MyTransform.position, this.m_targetPosition))
		{
			this.m_bPlayerForcedMove = true;
			Vector3 vNormal = Vector3.zero;
			bool bDistubMarkers = false;
			RaycastHit rayHit;
			int layerMask = 62982;
			layerMask = ~layerMask;
			float rayDistance = 20f;
			tileCenter.y += rayDistance / 4f;
			if (Physics.Raycast(tileCenter, Vector3.down, out rayHit, rayDistance, layerMask))
			{
				vNormal = rayHit.normal;
				if (rayHit.transform.name.StartsWith("wall", System.StringComparison.InvariantCultureIgnoreCase))
				{
					bDistubMarkers = true;
				}
			}
			tileCenter.y -= rayDistance / 4f;
			if (bDisplayMarker)
			{
				this.AddMovementMarker(tileCenter, vNormal, bDistubMarkers);
			}
			if (this.m_debug)
			{
				UnityEngine.Debug.Log("MoveToLocation");
			}
			return true;
		}
		return false;
	}
	public override bool HasPlayerOrderedMove
	{
		get
		{
			return this.m_bPlayerForcedMove;
		}
	}
	/// <summary>
	/// A disabled or missing agent counts as heading here, since avoidance is in progress.
	/// Otherwise the agent's destination must be within 2.3 units.
	/// </summary>
	public override bool HasPlayerOrderedMoveHere(Vector3 vPosition)
	{
		return this.m_bPlayerForcedMove && ((this.m_NavAgent == null || !this.m_NavAgent.enabled) || Vector3.Distance(vPosition, this.m_NavAgent.destination) < 2.3f);
	}
	public override bool IsAlly()
	{
		return true;
	}
	/// <summary>
	/// Caches player_ai from the player transform on first success; it returns null until a player
	/// exists.
	/// </summary>
	private player_ai GetPlayerAI()
	{
		if (this.m_sPlayerAI == null && GetPlayerTransform())
		{
			this.m_sPlayerAI = GetPlayerTransform().GetComponent("player_ai")as player_ai;
		}
		return this.m_sPlayerAI;
	}
	/// <summary>
	/// A first hit makes AttemptToMove run on its next call.
	/// </summary>
	protected override void OnDamage(bool bFirstHit)
	{
		if (bFirstHit)
		{
			this.m_NextPlayerPositionCheck = Time.time - 0.01f;
		}
	}
	/// <summary>
	/// Layer 9 attackers are ignored. The first attacker sticks, but while moving a different one
	/// replaces it in 97 of 100 rolls (0..99 &lt;= 96), and only if it is within one grid step. The
	/// UI is told whether the click count rose after base handling.
	/// </summary>
	public override bool TakeDamage(int iDmgAmt, GameObject goAttacker)
	{
		if (goAttacker && goAttacker.layer != 9)
		{
			if (this.m_goMyAttacker == null)
			{
				this.m_goMyAttacker = goAttacker;
			}
			else if (this.m_bIsMoving && goAttacker != this.m_goMyAttacker && UnityEngine.Random.Range(0, 100) <= 96)
			{
				int dist = Utils.GridDistanceBetween(m_MyTransform.position, goAttacker.transform.position);
				if (dist <= 1)
				{
					this.m_goMyAttacker = goAttacker;
				}
			}
		}
		int previousClickCount = this.m_iCurrentClick;
		bool bReturnValue = base.TakeDamage(iDmgAmt, goAttacker);
		if (previousClickCount != this.m_iCurrentClick)
		{
			IngameUI.Instance.NewClick(this, previousClickCount < this.m_iCurrentClick);
		}
		if (goAttacker == null)
		{
			this.m_bTrapDamage = true;
		}
		return bReturnValue;
	}
	/// <summary>
	/// Adopts the attacker of a missed attack only when the ally has none, again ignoring layer 9.
	/// </summary>
	public override void AttackAgainstMeMissed(GameObject goAttacker)
	{
		if (goAttacker && goAttacker.layer != 9 && this.m_goMyAttacker == null)
		{
			this.m_goMyAttacker = goAttacker;
		}
	}
	/// <summary>
	/// The player's target is preferred; the player is the fallback to follow.
	/// </summary>
	protected override GameObject GetMovementTarget()
	{
		if (this.m_goPlayersTarget)
		{
			return this.m_goPlayersTarget;
		}
		return GetPlayerObject();
	}
	protected override Transform GetAttackTargetTransform()
	{
		if (this.m_goPlayersTarget)
		{
			return this.m_goPlayersTarget.transform;
		}
		return null;
	}
	/// <summary>
	/// The attacker is preferred over the player's target. A target on the ally's own layer is
	/// cleared first, so null is returned.
	/// </summary>
	public override GameObject GetAttackTarget()
	{
		if (this.m_goMyAttacker)
		{
			if (this.m_goMyAttacker.layer == m_myGameObject.layer)
			{
				this.m_goMyAttacker = null;
			}
			return this.m_goMyAttacker;
		}
		if (this.m_goPlayersTarget && this.m_goPlayersTarget.layer == m_myGameObject.layer)
		{
			this.m_goPlayersTarget = null;
		}
		return this.m_goPlayersTarget;
	}
	/// <summary>
	/// Layer 9 objects are rejected as attack targets.
	/// </summary>
	public override void SetAttackTarget(GameObject goNewTarget)
	{
		if (goNewTarget && goNewTarget.layer != 9)
		{
			this.m_goMyAttacker = goNewTarget;
		}
	}
	/// <summary>
	/// Sets both targets, walking only when out of range. Passing null clears both.
	/// </summary>
	public void PlayerTargetOverride(GameObject goTarget)
	{
		this.m_goPlayersTarget = goTarget;
		this.m_goMyAttacker = goTarget;
		if (goTarget != null)
		{
			Vector3 movementVector = this.m_goMyAttacker.transform.position - m_MyTransform.position;
			if (!IsInRange(this.m_goMyAttacker.transform.position))
			{
				MoveToGameObject(goTarget, goTarget.transform, movementVector, 0f);
			}
		}
	}
	/// <summary>
	/// Clears every reference to a dead object, and stops movement if it was the boxing target.
	/// </summary>
	protected override void InvalidateTarget(GameObject goDeadGameObject)
	{
		if (goDeadGameObject == this.m_goMyAttacker)
		{
			this.m_goMyAttacker = null;
		}
		if (goDeadGameObject == this.m_goPlayersTarget)
		{
			this.m_goPlayersTarget = null;
		}
		if (goDeadGameObject == this.m_goMovingToBoxingTarget)
		{
			this.StopMoving();
			this.m_goMovingToBoxingTarget = null;
		}
	}
	/// <summary>
	/// A spot more than 2.3 squared from the player passes. A spot closer than the ally is pulled 1
	/// unit away from the player and passes if it lies over 2.3 squared from the ally. Failing
	/// that, the ally's own tile centre is used when it is farther from the player. Other spots are
	/// refused behind a wall, and on an occupied tile they fall back to the ally's tile centre
	/// unless that is farther from the enemy.
	/// </summary>
	public override bool ValidateNewBoxingPosition(Vector3 vNewPos, Vector3 vEnemyPos, out Vector3 vCompromisePos)
	{
		vCompromisePos = vNewPos;
		Transform playerTransform = GetPlayerTransform();
	if (playerTransform == null)
	{
			return false;
	}
	
		Vector3 playerToPositonNew = playerTransform.position - vNewPos;
		if (playerToPositonNew.sqrMagnitude > this.TooCloseToPlayerDistance())
		{
			return true;
		}
		Vector3 playerToThis = playerTransform.position - this.m_MyTransform.position;
		if (playerToPositonNew.sqrMagnitude < playerToThis.sqrMagnitude)
		{
			playerToPositonNew.Normalize();
			vNewPos -= playerToPositonNew;
			playerToPositonNew = m_MyTransform.position - vNewPos;
			if (playerToPositonNew.sqrMagnitude > this.TooCloseToPlayerDistance())
			{
				vCompromisePos = vNewPos;
				return true;
			}
			vNewPos = GetTileCenterPosition(m_MyTransform.position);
			playerToPositonNew = playerTransform.position - vNewPos;
			if (playerToPositonNew.sqrMagnitude > playerToThis.sqrMagnitude)
			{
				vCompromisePos = vNewPos;
				return true;
			}
			return false;
		}
		else
		{
			if (this.IsWallBetweenPositions(vEnemyPos, vNewPos))
			{
				if (UnityEngine.Debug.isDebugBuild)
				{
					UnityEngine.Debug.Log("ValidateNewBoxingPosition WallBetweenPositions");
				}
				return false;
			}
			if (this.IsTileOccupied(vNewPos, true, 40964))
			{
				Vector3 tileCenter = GetTileCenterPosition(m_MyTransform.position);
				Vector3 enemyToNewPosition = vEnemyPos - tileCenter;
				Vector3 enemyToMyPostion = vEnemyPos - m_MyTransform.position;
				if (enemyToNewPosition.sqrMagnitude > enemyToMyPostion.sqrMagnitude)
				{
					return false;
				}
				vCompromisePos = tileCenter;
				return true;
			}
			return true;
		}
	}
	/// <summary>
	/// Only raises the flag; Update performs the move on its next frame.
	/// </summary>
	public override void SetPlayerTargetedMySquare()
	{
		this.m_bPlayerTargetedMySquare = true;
	}
	/// <summary>
	/// Caches the FigureBase in m_fbTarget and fetches it again only for a different object. It
	/// returns false for null, a missing FigureBase or a dead figure.
	/// </summary>
	public bool ValidateTarget(GameObject goTarget)
	{
		if (this.m_fbTarget == null || this.m_fbTarget.GetGameObject() != goTarget)
		{
			if (goTarget == null)
			{
				return false;
			}
			this.m_fbTarget = (goTarget.GetComponent("FigureBase") as FigureBase);
		}
		if (this.m_fbTarget == null || this.m_fbTarget.IsDead())
		{
			return false;
		}
		return true;
	}
	/// <summary>
	/// Reports a KO under the player's target name for the ally's own figure kills, then clears
	/// that target before base handling.
	/// </summary>
	protected override void TargetDead(bool bMyKill, bool bBossKilled, GameObject goDeadGameObject, bool bIsFigure)
	{
		if (bMyKill && bIsFigure)
		{
			if (this.m_goPlayersTarget != null)
			{
				EnemyKOObj.SendData(this.m_goPlayersTarget.name, bBossKilled, goDeadGameObject != null ? goDeadGameObject.GetComponent<AI_Base>().HasAttacked : false, false);
			}
		}
		else
		{
			UnityEngine.Debug.Log(" Not OnKill " + goDeadGameObject.name);
		}
		if (this.m_goPlayersTarget == goDeadGameObject)
		{
			this.m_goPlayersTarget = null;
		}
		base.TargetDead(bMyKill, bBossKilled, goDeadGameObject, bIsFigure);
	}
}
