/*
 * Drives the player-controlled figure: it turns screen hits and gestures into tile moves,
 * teleports, attacks, power activations and orders for an ally, and each frame runs a fixed
 * priority of actions. Three target references are shared by input handling, damage callbacks and
 * Update: m_goAutoAttackFigure, m_goTargetFigure and m_goMyAttacker. A deferred move is also kept
 * in m_vNewTargetPosition, where Vector3.zero means nothing is pending. A KO does not kill
 * outright: it puts the figure into a downed state with a revive countdown and clears the save
 * game. Resurrect restores the save, and HandlePlayerKO is called when the countdown expires.
 * Start must load the saved player before Initialize and the buffs after it.
 */
using UnityEngine;

/// <summary>
/// Player variant of AI_Base; overrides death, damage, targeting and turn setup so that player
/// input and the downed state take priority over the base AI behaviour.
/// </summary>
public sealed class player_ai : AI_Base
{
    /// <summary>
    /// Seconds between KO and the HandlePlayerKO call; KO sets m_fFinalizeDeathTime to Time.time
    /// plus this value.
    /// </summary>
    private const float REVIVE_DELAY = 6f;
    /// <summary>
    /// Base regen interval in seconds; each period is passed through the buff manager's
    /// AdjustHealTime before being added to the countdown.
    /// </summary>
    public float m_fHealTime = 5f;
    public int m_iHealAmount = 1;
    private Texture2D m_timerBarBG;
    private Texture2D m_timerBarFG;
    /// <summary>
    /// Fallback target. It is set by the first performing attack, by damage from an attacker not on
    /// layer 9, and by most missed attacks against this figure, and it is cleared when this figure
    /// dies or the target dies.
    /// </summary>
    private GameObject m_goTargetFigure;
    /// <summary>
    /// Target that Update keeps attacking whenever the figure is off cooldown; SetNewTarget fills
    /// it and an INVALID_TARGET_ENEMY result clears it.
    /// </summary>
    private GameObject m_goAutoAttackFigure;
    /// <summary>
    /// Cached FigureBase for GetValidatedTarget; it is refreshed only when the target object
    /// changes, which avoids a GetComponent call each time.
    /// </summary>
    private FigureBase m_fbTarget;
    /// <summary>
    /// Deferred move destination, with Vector3.zero meaning none; it is stored while firing and
    /// replayed by CanNowMove.
    /// </summary>
    private Vector3 m_vNewTargetPosition;
    /// <summary>
    /// Move destination saved when a ClickableObject becomes m_goMyAttacker, so that Update can put
    /// it back as the pending move while that object is being attacked.
    /// </summary>
    private Vector3 m_vOrigTargetPosition;
    /// <summary>
    /// Temporary move target set by SetTempMovementPosition; Update turns toward it with the nav
    /// agent off and then hands it to SetDestination. Zero means none.
    /// </summary>
    private Vector3 m_vAvoidancePosition;
    /// <summary>
    /// Quaternion.identity is the sentinel for a turn rotation that has not been computed yet.
    /// </summary>
    private Quaternion m_qTargetRotation;
    /// <summary>
    /// Countdown to the next regen tick, decremented by Time.deltaTime.
    /// </summary>
    private float m_fNextHealTime;
    public string m_SpawnAnimLineName;
    /// <summary>
    /// True after the player taps an ally; the next tap is then read as an order for that ally
    /// instead of a player action.
    /// </summary>
    private bool m_bWaitingForAllyTarget;
    // ARENA
    private friendly_ai m_ally;
    /// <summary>
    /// Enemy currently highlighted through Selected; it is deselected before another enemy replaces
    /// it.
    /// </summary>
    private FigureBase m_fbEnemy;
    /// <summary>
    /// Time.time at which the downed state is finalized; -1 means no countdown is running.
    /// </summary>
    private float m_fFinalizeDeathTime = -1f;
    /// <summary>
    /// While true, Update stops counting down toward HandlePlayerKO.
    /// </summary>
    private bool m_bBeingResurrected;
    private PlayerHelper m_PlayerHelper;
    /// <summary>
    /// Downed state between KO and either Resurrect or finalization; IsDead counts it as dead, and
    /// Update skips attacks, regen and the health bar while it is set.
    /// </summary>
    private bool m_bNotDeadYet;

    /// <summary>
    /// Click values read from the save manager at KO, before the save is cleared, and written back
    /// as minimums on Resurrect.
    /// </summary>
    private int  m_iKOLastSavedClickAlly;
    private int  m_iKOLastSavedClickPlayer;

    public override void Start()
    {
        // The first regen tick comes one full m_fHealTime after spawning.
        m_fNextHealTime = m_fHealTime;

        // Did this specifically for the arena
        if (m_bDontSpawnRing) {
            // Drats, is going to force everything to idle01! and I do everywhere else
            // to pop back to idle01 at the end.
            m_sSpawnAnimation = "idle01";
        }

        // Resets the turn sentinel so that the first avoidance move computes a fresh rotation.
        m_qTargetRotation = Quaternion.identity;
        // Initialize current figure, clicks, hp
        if (Utils.GetGameState () && Utils.GetGameState ().IsSaveGame)
        {
            // IsSaveGame is checked on every use, so a fresh game skips both loads and Initialize
            // uses the default click values.
            Utils.GetGameState ().GetGameSaveManager ().LoadPlayer (this);
        }

        // Do this before Initialize because it reads the click count
        // (which we need to load first)...
        Initialize();

        // Now we can load the buffs...
        if (Utils.GetGameState() && Utils.GetGameState().IsSaveGame) {
            // Buffs are applied after Initialize, so they act on the already initialized figure.
            Utils.GetGameState().GetGameSaveManager().LoadBuffs(this);
        }

        // Do this for the arena
        if (m_bDontSpawnRing == false) {
            if (IngameUI.Instance != null) {
                // Registers this figure with the in-game UI only when a UI instance exists.
                IngameUI.Instance.SetPlayer(this);
            }
            // The spawn animation line runs only when a line name is set and the spawn clip exists
            // in m_myAnimation.
            if (m_SpawnAnimLineName != null && m_SpawnAnimLineName != "" && m_myAnimation [m_sSpawnAnimation] != null) {
                GameObject pSpawnAnimObject = ResourceManager.RequestResource(m_SpawnAnimLineName);
                if (pSpawnAnimObject) {
                    AnimationLine pSpawnAnimLine = pSpawnAnimObject.GetComponent<AnimationLine>();
                    if (pSpawnAnimLine) {
                        pSpawnAnimLine.Initialize(this, m_myAnimation); // Fire and forget
                    }
                }
            }
            m_bNoOffscreenPointer = true; // Don't show offscreen pointer for this AI!!!!
            // The helper is created only in this branch; every later use checks it for null, so
            // with m_bDontSpawnRing set all helper calls are skipped.
            m_PlayerHelper = new PlayerHelper();
        }

        // Physics.gravity is global, so this changes gravity for every rigidbody in the scene, not
        // only for this figure.
        Physics.gravity = new Vector3(0.0f, -12 , 0.0f);
    }

    public override void Update() {
        // The avoidance turn runs only while alive and not downed; a KO zeroes
        // m_vAvoidancePosition so that no turn resumes afterwards.
        if (m_vAvoidancePosition != Vector3.zero && m_bNotDeadYet == false && m_bDead == false) {
            // The look rotation is computed once per avoidance move, toward the target as seen
            // from the current position.
            if (m_qTargetRotation == Quaternion.identity) {
                Vector3 directionToTarget = m_vAvoidancePosition - m_MyTransform.position;
                m_qTargetRotation = Quaternion.LookRotation(directionToTarget);
            }
            
            // With a Lerp factor of deltaTime*10, at 60 fps each frame covers about a sixth of the
            // remaining angle, which gives a quick ease-out turn.
            m_MyTransform.rotation = Quaternion.Lerp(m_MyTransform.rotation, m_qTargetRotation, Time.deltaTime * 10);
            
            float fAngleDiff = Quaternion.Angle(m_MyTransform.rotation, m_qTargetRotation);
            // Below 10 degrees the nav agent is re-enabled and walks to the target; both sentinels
            // are reset so that this block stops running.
            if (fAngleDiff < 10) {
                m_NavAgent.enabled = true;
                SetDestination(m_vAvoidancePosition, m_sWalkAnimation);
                m_vAvoidancePosition = Vector3.zero;
                m_qTargetRotation = Quaternion.identity;
            }
        }

        // When the helper's Update returns false, the helper is dropped for good.
        if (m_PlayerHelper != null
            && m_PlayerHelper.Update() == false) {
            m_PlayerHelper = null;
        }

        PlayerMovementUpdate ();

        // A forced move suppresses every attack until movement stops, and only then is the flag
        // cleared.
        if (m_bForcedMove) {
            if (!m_bIsMoving) {
                m_bForcedMove = false;
            }
        } else if (m_bNotDeadYet == false && IsDead() == false && IsOnBasicAttackCooldown() == false && m_bIsBeingKnockedBack == false) {
            // The queued power fires only once the auto-attack figure is in its range; until then
            // it stays queued, and m_goMyAttacker or auto-attack cannot run.
            if (m_queuedPower && m_queuedPower.IsTargetInRange(m_myGameObject, m_goAutoAttackFigure)) {
                ActivatePower(m_queuedPower, m_goAutoAttackFigure);
                IngameUI.Instance.EndPowerQueue(this, m_queuedPower);
                m_queuedPower = null;
                PlayerHelper.HasUsedSpecialPower();
            } else if (m_goMyAttacker) {
                // Before each attack on m_goMyAttacker the saved move target is restored as
                // pending; if the attack no longer performs, the object is dropped and the pending
                // move is cleared.
                m_vNewTargetPosition = m_vOrigTargetPosition;
                PowerBase.AttackResult result = BasicAttack(m_goMyAttacker);
                if (PowerBase.IsPerformResult(result) == false) {
                    m_goMyAttacker = null;
                    m_vNewTargetPosition = Vector3.zero;
                }
            } else if ((bool)m_goAutoAttackFigure) {
                PowerBase.AttackResult result = BasicAttack(m_goAutoAttackFigure);
                // An invalid enemy ends auto-attacking; other failing results keep the target so
                // that it is retried next frame.
                if (result == PowerBase.AttackResult.INVALID_TARGET_ENEMY) {
                    m_goAutoAttackFigure = null;
                } else if (PowerBase.IsPerformResult(result)) {
                    // The first performing attack promotes a non-clickable auto-attack target into
                    // m_goTargetFigure; otherwise navigation stops so the figure stands while
                    // attacking, unless a forced move is active.
                    if (m_goTargetFigure == null && (bool)m_goAutoAttackFigure && !m_goAutoAttackFigure.CompareTag("ClickableObject")) {
                        m_goTargetFigure = m_goAutoAttackFigure;

                        if (m_debug && m_goTargetFigure != null) {
                            Debug.Log("m_goTargetFigure now " + m_goTargetFigure.name);
                        }
                    } else if (m_bForcedMove == false) {
                        StopNavMovement ();
                    }
                } else if (result == PowerBase.AttackResult.OUT_OF_RANGE && m_bForcedMove == false) {
                    // Out of range: the figure chases the target and marks the highlighted enemy
                    // as invalid while it closes the distance.
                    m_bEnemyAware = true;
                    AttemptToMoveToTarget(m_goAutoAttackFigure);

                    if (m_fbEnemy) {
                        m_fbEnemy.Selected(true, ClickBase.SelectionType.SELECTED_INVALID_ENEMY);
                    }

                } else if (result == PowerBase.AttackResult.BASED && m_fbEnemy) {
                    m_fbEnemy.Selected(true, ClickBase.SelectionType.SELECTED_INVALID_ENEMY);
                }
            } else if (!IsMoving
                       && m_vNewTargetPosition != Vector3.zero) {
                // When idle with a stored destination, the deferred move is replayed.
                CanNowMove();
            }
        }

        base.Update();

        if (m_bNotDeadYet) {
            // When death animation has finished
            if (m_myAnimation == null || m_myAnimation.IsPlaying(m_sDeathAnimation) == false) {
                if (GetGameState()) {
                    GetGameState ().HandlePlayerDeathAnimationFinished ();
                }
            }

            // The countdown is paused while m_bBeingResurrected is set; BeingResurrected also sets
            // the time to -1.
            if (m_fFinalizeDeathTime > 0
                && m_bBeingResurrected == false) {
                if (m_fFinalizeDeathTime <= Time.time) {
                    if (GetGameState()) {
                        if (GetGameState ().HandlePlayerKO ()) {

                            // We are going to enable turnPlayer
                            // stop the "already died" logic.
                            m_bDead = true;

                            // Setting -1 stops this block; the figure now stays flagged as dead
                            // and downed.
                            m_fFinalizeDeathTime = -1;
                            IngameUI.Instance.HideMessage ();
                        }
                    }
                } else {
                    // The remaining time is rounded for display: 4.6 seconds left shows 5 and 0.4
                    // shows 0.
                    if (GetGameState().IsPlayerVictory == false) {
                        IngameUI.Instance.DisplayCountdown(
                            (int)Mathf.Round (m_fFinalizeDeathTime - Time.time),
                            "Quick, Revive Yourself!",
                            "DEFEATED");
                    } else {
                        IngameUI.Instance.HideScore ();
                    }
                }
            }
        } else {
            DrawHealthBar();

            if (m_myAnimation != null) {
                UpdateAnimations();
            }

            // Regen ticks only while not downed.
            m_fNextHealTime -= Time.deltaTime;
            if (m_fNextHealTime <= 0) {
                // Compensate for elapsed time in Update
                m_fNextHealTime += m_buffManager.AdjustHealTime (m_fHealTime);
                ApplyRegen(m_iHealAmount, base.gameObject, false);
            }
        }
    }
    public void PlayerMovementUpdate() {
        // Public wrapper so callers can drive movement without going through Update.
        MovementUpdate();
    }

    protected override void InitTurnIfNeeded() {
        // Turn setup runs only once per turn (m_bNeedTurnInit), only in turn-based games, and only
        // when WhoseTurn matches this figure's ticket.
        if (!m_bNeedTurnInit || GetGameState() == null
            || (GetGameState() && (!GetGameState().IsTurnBased || GetGameState().WhoseTurn != m_iMyTurnTicket))) return;

        Debug.Log(base.gameObject.name + " PlayerAI::InitTurnIfNeeded");
        // A 2 second pause, then the figure waits both for a decision and for its action to
        // complete.
        m_fTurnPause = 2.0f;
        m_bNeedTurnInit = false;

        WaitingForDecision = true;
        WaitingForActionToComplete = true;
    }

    /// <summary>
    /// Classifies a screen hit and dispatches it to one of three paths: a move to a location
    /// (player walk or teleport, or an order for the ally), the ally selection toggle, or an attack
    /// on the hit object. Hits on wall, tile or MoveableObject objects are snapped to a tile and
    /// searched for a figure before that choice is made.
    /// </summary>
    public void HandleUserInput(RaycastHit rcScreenHit, IsometricController.GestureType gesture) {
        bool bMoveableObject = false;
        bool bMoveToLocation = false;
        bool bOutsideOfNavMesh = false;
        bool bNewTarget = false;

        if (FigureBase.m_arenaManager && FigureBase.m_arenaManager.InVictoryState()) {
            return;
        }

        // The name prefix is compared case-insensitively with the invariant culture.
        if (rcScreenHit.transform.name.StartsWith("wall", System.StringComparison.InvariantCultureIgnoreCase)) {
            bOutsideOfNavMesh = true;
        } else if (rcScreenHit.transform.gameObject.layer == 9) {
            // A layer 9 hit counts as a new target only when it is neither this figure's object
            // nor one of its ClickBase objects.
            bNewTarget = rcScreenHit.transform.gameObject != m_myGameObject
                && m_ClickBase.IsMyGameObject(rcScreenHit.transform.gameObject) == false;
        }

        Vector3 vMoveTarget = Vector3.zero;
        // The parent of the hit collider is the default attack or ally target.
        GameObject goTarget = Utils.GetParent(rcScreenHit.collider.gameObject);
        // Because of short-circuiting, bMoveableObject is only assigned when the wall and tile
        // tests fail, so wall and tile hits leave it false.
        if (bOutsideOfNavMesh || rcScreenHit.transform.name.StartsWith("tile", System.StringComparison.InvariantCultureIgnoreCase)
            || (bMoveableObject = rcScreenHit.transform.gameObject.CompareTag("MoveableObject"))) {
            // Not sure I agree with any code depending on this
            vMoveTarget = ConvertScreenHitToTile(rcScreenHit, true);
            FigureBase fbTarget = GetFigureBaseOccupyingPosition(vMoveTarget);
            // A figure found on the tile is kept only when it is player-attackable, is not this
            // figure, and stands within one TILE_SIZE of the snapped point (compared squared).
            if (fbTarget != null && fbTarget.PlayerAttackable()) {
                if (fbTarget != this) {
                    Vector3 fbDiff = vMoveTarget - fbTarget.GetPosition();
                    if (fbDiff.sqrMagnitude > (Utils.TILE_SIZE*Utils.TILE_SIZE)) {
                        fbTarget = null;
                    }
                } else {
                    fbTarget = null;
                }
            }
            if (fbTarget == null) {
                // Otherwise a neighbouring tile's figure is tried, one nearer the camera.
                fbTarget = GetFigureBaseOfNearbyObject(vMoveTarget);
            }
            if (fbTarget == null || fbTarget.IsHero()) {
                // Tapping an ally's square outside ally-target mode lets the ally handle it and
                // ends input handling; in ally-target mode the tap becomes a plain location for
                // the ally to move to.
                if (fbTarget && fbTarget.IsAlly()) {
                    if (m_bWaitingForAllyTarget == false) {
                        fbTarget.SetPlayerTargetedMySquare();

                        if (m_debug)
                            Debug.Log ("HandleUserInput 0");
                        return;
                    }

                    fbTarget = null;
                } else if (fbTarget == null) {
                    // With nothing else found, the nearest living enemy within one tile size is
                    // used.
                    fbTarget = GetFigureInSquare(vMoveTarget, m_fTileSize);
                }

                if (fbTarget == null) {
                    bMoveToLocation = true;
                } else {
                    if (m_debug)
                        Debug.Log("No Move to Pos: " + fbTarget.GetGameObject().transform.name);
                    goTarget = fbTarget.GetGameObject();
                }

                if (m_debug)
                    Debug.Log ("HandleUserInput 1");
            } else {
                // A non-hero figure was found, so the tap becomes an attack on it rather than a
                // move.
                goTarget = fbTarget.GetGameObject();
                if (m_debug)
                    Debug.Log ("HandleUserInput 2");
            }
        }

        if (bMoveToLocation) {
            // In ally-target mode a location tap moves the ally and deselects it instead of moving
            // the player.
            if (m_bWaitingForAllyTarget && m_ally) {
                // FriendlyMoveTo
                m_ally.MoveToLocation(vMoveTarget, true);
                m_ally.Selected(false, ClickBase.SelectionType.SELECTED_ALLY);

                if (m_PlayerHelper != null) {
                    m_PlayerHelper.HasOrderedAlly();  // Ordered ally
                }
            } else if (m_bTeleporting == false) {
                SetMoveTarget(rcScreenHit, bMoveableObject, bOutsideOfNavMesh);
            } else {
                TeleportToTarget(rcScreenHit, bOutsideOfNavMesh);
            }

            // IMPORTANT that we change the allies target mode first so
            // that we can still deselect the ally!
            if (m_bWaitingForAllyTarget == false) {
                // The auto-attack target is cleared only for the player's own move order; ordering
                // the ally leaves the player's current attack target alone.
                m_goAutoAttackFigure = null;
            } else if (m_bWaitingForAllyTarget && m_debug) {
                Debug.Log("Ally target is now false");
            }
            m_bWaitingForAllyTarget = false;

            if (m_debug)
                Debug.Log ("HandleUserInput 3");
        } else if (m_bWaitingForAllyTarget || bNewTarget) {
            if (m_bWaitingForAllyTarget == false) {
                m_bWaitingForAllyTarget = true;

                // The ally component is looked up only once and then cached, so later taps reuse
                // it.
                if (m_ally == null) {
                    m_ally = goTarget.GetComponent<friendly_ai>();
                    if (m_debug) {
                        if (m_ally == null) {
                            Debug.Log("Ally not found?");
                        } else {
                            Debug.Log("Ally selected");
                        }
                    }
                } else if (m_debug) {
                    Debug.Log ("HandleUserInput 4");
                }

                if (m_ally) {
                    m_ally.Selected(true, ClickBase.SelectionType.SELECTED_ALLY);
                }

            } else {
                if (m_debug)
                    Debug.Log ("Ally Deselected");
                m_bWaitingForAllyTarget = false;

                if (m_ally) {
                     m_ally.Selected(false, ClickBase.SelectionType.SELECTED_ALLY);
                }

                // IMPORTANT: do this before goTarget is set to null (below)!!!!
                if (!goTarget.CompareTag("Enemy") && !goTarget.CompareTag("ClickableObject")) {
                    return;
                }

                // The ally gets goTarget as its override, or null when the target figure is not
                // player-attackable; an object without a FigureBase is passed on unchanged.
                if (m_ally != null) {
                    if (goTarget) {
                        FigureBase fbTargetToAttack = goTarget.GetComponent<FigureBase>();
                        if (fbTargetToAttack) {
                            if (fbTargetToAttack.PlayerAttackable()) {
                                ClickBase.SelectionType enemyType = ClickBase.SelectionType.SELECTED_ENEMY;
                                fbTargetToAttack.Selected(true, enemyType);
                            } else {
                                goTarget = null;
                            }
                        }
                    }

                    m_ally.PlayerTargetOverride(goTarget);
                }
            }
        } else {
            // Any other hit, such as an enemy that is not a hero, is treated as a player attack.
            PlayerAttackTargetAt (goTarget, gesture);
        }
    }
    /// <summary>
    /// Handles a tap or drag aimed at an object: a tap is a basic attack, or a retarget when
    /// AutoAttack is on, and a drag activates the attack power. Out-of-range taps start a chase
    /// toward the target.
    /// </summary>
    public void PlayerAttackTargetAt(GameObject goTarget, IsometricController.GestureType gesture) {
        if (m_debug)
            Debug.Log ("PlayerAttackTargetAt 1");

        if (m_PlayerHelper != null) {
            // The fire hint is counted before any checks, so rejected attacks also count.
            m_PlayerHelper.HasFired();
        }
        if (IsOnBasicAttackCooldown() || m_bIsBeingKnockedBack) {
            // During cooldown or knockback, auto-attack mode just retargets; Update attacks once
            // the cooldown ends.
            if (GetGameState() && GetGameState().AutoAttack) {
                 SetNewTarget(goTarget);
            }

            return;
        }

        PowerBase.AttackResult result = PowerBase.AttackResult.INVALID_ATTACK;

        // Only Enemy or ClickableObject tags can be attacked here; other tags are ignored.
        if (!goTarget.CompareTag("Enemy")
            && !goTarget.CompareTag("ClickableObject")) {
            // 7/6: Changed this to include "ClickableObject"
            Debug.Log("not trageting an enemy " + goTarget.transform.name + ": Tag=" + goTarget.tag);
            return;
        }

        if (gesture == IsometricController.GestureType.TAP) {
            if (GetGameState() && GetGameState().AutoAttack) {
                SetNewTarget(goTarget);
            } else {
                // With auto-attack off, a tap attacks immediately; a performing result stops
                // movement and may set the fallback target.
                result = BasicAttack(goTarget);
                if (PowerBase.IsPerformResult(result)) {
                    if (m_bIsMoving)
                        StopMoving();

                    if (m_goTargetFigure == null) {
                        m_goTargetFigure = goTarget;

                        if (m_debug && m_goTargetFigure != null) {
                            Debug.Log("m_goTargetFigure now " + m_goTargetFigure.name);
                        }
                    }
                } else {
                    if (result == PowerBase.AttackResult.OUT_OF_RANGE) {
                        m_bEnemyAware = true;
                        AttemptToMoveToTarget(goTarget);
                        if (m_PlayerHelper != null
                            && IsMoving) {
                            m_PlayerHelper.HasMoved();
                        }
                    }
                }
            }
        } else {
            // Non-tap gestures map to the attack power; unknown gestures give null, and result
            // then stays INVALID_ATTACK.
            PowerBase power = GetPowerToUse(gesture);
            if (power != null) {
                result = power.Activate(m_myGameObject, goTarget);
            }
            // Only SUCCESS counts here, not every performing result; it adds an action token
            // before the animation-then-projectile coroutine starts.
            if (result == PowerBase.AttackResult.SUCCESS) {
                if (m_goTargetFigure == null) {
                    m_goTargetFigure = goTarget;

                    if (m_debug && m_goTargetFigure != null) {
                        Debug.Log("m_goTargetFigure now " + m_goTargetFigure.name);
                    }
                }

                GetActionTokenManager().AddToken(true);
                StartCoroutine(PlayAnimThenProjectile (goTarget, power.m_sFigureAnimation, null, power));
            } else {
                Debug.Log("Attack failed: " + result);
            }
        }

        if (m_debug) {
            Debug.Log("Attack result: " + result);
        }
    }

    /// <summary>
    /// Moves the enemy highlight to goTarget and makes it the auto-attack target, showing targets
    /// that fail validation as invalid.
    /// </summary>
    private void SetNewTarget(GameObject goTarget) {
        if (m_fbEnemy) {
            m_fbEnemy.Selected(false, ClickBase.SelectionType.SELECTED_ENEMY);
        }

        m_fbEnemy = goTarget.GetComponent<FigureBase>();
        if (m_fbEnemy) {
            // A figure the player cannot attack is not highlighted, and the method returns before
            // m_goAutoAttackFigure is assigned, so the previous auto-attack target stays.
            if (m_fbEnemy.PlayerAttackable() == false) {
                m_fbEnemy = null;
                // ALL: Ok, we are always going to select the enemy we are trying to attack and show
                //      his health bar.
                return;
            }

            ClickBase.SelectionType enemyType = ClickBase.SelectionType.SELECTED_ENEMY;

            PowerBase.AttackResult attackResult = ValidateTarget (m_fbEnemy);
            if (attackResult != PowerBase.AttackResult.SUCCESS) {
                enemyType = ClickBase.SelectionType.SELECTED_INVALID_ENEMY;

                if (m_debug) {
                    Debug.Log ("ValidateTarget: " + attackResult);
                }
            }

            m_fbEnemy.Selected(true, enemyType);
        }
        // An object with no FigureBase is still stored as the auto-attack target, just without a
        // highlight.
        m_goAutoAttackFigure = goTarget;

        if (m_debug && m_goAutoAttackFigure != null) {
            Debug.Log("m_goAutoAttackFigure now " + m_goAutoAttackFigure.name);
        }
    }

    /// <summary>
    /// Maps a gesture to a power: TAP gives the basic attack, the four drags give GetAttackPower,
    /// and any other gesture gives null.
    /// </summary>
    private PowerBase GetPowerToUse(IsometricController.GestureType gesture) {
        if (m_debug) {
            Debug.Log(this.name + " gesture was " + gesture);
        }

        PowerBase pbPower = null;
        switch (gesture) {
            case IsometricController.GestureType.TAP:
                pbPower = m_basicAttack;
                break;
            case IsometricController.GestureType.DRAG_LEFT:
            case IsometricController.GestureType.DRAG_RIGHT:
            case IsometricController.GestureType.DRAG_UP:
            case IsometricController.GestureType.DRAG_DOWN:
                pbPower = GetAttackPower();
                break;
        }

        Debug.Log ("GetPowerToUse " + (pbPower == null));

        return pbPower;
    }
    /// <summary>
    /// Walks the player to the tapped tile, or stores the tile for later while firing; ignored
    /// during knockback or while downed. Always drops m_goMyAttacker first.
    /// </summary>
    public void SetMoveTarget(RaycastHit rcScreenHit, bool bMoveableObject = false, bool bOutsideOfNavMesh = false) {
        m_goMyAttacker = null;
        if (m_PlayerHelper != null) {
            m_PlayerHelper.HasMoved();
        }
        if (m_bIsBeingKnockedBack == false && m_bNotDeadYet == false) {
            Vector3 vNewTargetLocation = ConvertScreenHitToTile(rcScreenHit, true);
            // The same-tile check only ends the method when no move is in progress and the figure
            // already sits exactly on its tile centre; otherwise the move goes ahead and
            // re-centres the figure.
            if (m_targetPosition == Vector3.zero &&
                GetTileCenterIndex(vNewTargetLocation) == GetTileCenterIndex(m_MyTransform.position)) {
                if (m_debug) {
                    Debug.Log("Already in that square" + GetTileCenterIndex(vNewTargetLocation) + " == " + GetTileCenterIndex(m_MyTransform.position));
                }
                if (Vector3.Distance(m_MyTransform.position, GetTileCenterPosition(m_MyTransform.position)) < float.Epsilon) {
                    if (m_debug) {
                        Debug.Log("At My Location?");
                    }
                    return;
                }
            }

            // While firing, the tile is stored and CanNowMove replays it once the figure is idle.
            if (m_bIsFiring || (ActuallyFiring && m_bInAttackAnim)) {
                m_vNewTargetPosition = vNewTargetLocation;
                if (m_debug) {
                    Debug.Log("Storing Movement");
                }
            } else {
                if (bOutsideOfNavMesh) {
                    // Outside the nav mesh the raw hit point replaces the snapped tile.
                    vNewTargetLocation = rcScreenHit.point;
                }
                NewMoveLocation(vNewTargetLocation, rcScreenHit.normal, bOutsideOfNavMesh);

                if (GetMovingBuff()) {
                    GetMovingBuff().Activate(m_myGameObject, null);
                }
            }
            if (m_debug) {
                Debug.Log("Post NewMoveLocation");
            }

            // Moving away while based triggers breakaway unless a buff grants IGNORE_BREAKAWAY.
            if (IsBased(false) && m_buffManager.IsRuleApplicable(null, PowerBase.Rule.IGNORE_BREAKAWAY) == false) {
                ApplyBreakaway();
            }
        }
    }

    /// <summary>
    /// Uses the same same-tile and firing checks as SetMoveTarget, but relocates through Teleport
    /// and applies no moving buff, helper call or breakaway.
    /// </summary>
    public void TeleportToTarget(RaycastHit rcScreenHit, bool bOutsideOfNavMesh = false) {
        m_goMyAttacker = null;
        if (m_bIsBeingKnockedBack == false) {
            Vector3 vNewTargetLocation = ConvertScreenHitToTile(rcScreenHit, true);
            if (m_targetPosition == Vector3.zero &&
                GetTileCenterIndex(vNewTargetLocation) == GetTileCenterIndex(m_MyTransform.position)) {
                if (m_debug) {
                    Debug.Log("Already in that square" + GetTileCenterIndex(vNewTargetLocation) + " == " + GetTileCenterIndex(m_MyTransform.position));
                }
                if (Vector3.Distance(m_MyTransform.position, GetTileCenterPosition(m_MyTransform.position)) < float.Epsilon) {
                    if (m_debug) {
                        Debug.Log("At My Location?");
                    }
                    return;
                }
            }

            if (m_bIsFiring || (ActuallyFiring && m_bInAttackAnim)) {
                m_vNewTargetPosition = vNewTargetLocation;
                if (m_debug) {
                    Debug.Log("Storing Movement");
                }
            } else {
                if (bOutsideOfNavMesh) {
                    vNewTargetLocation = rcScreenHit.point;
                }
                Teleport (vNewTargetLocation);

            }
            if (m_debug) {
                Debug.Log("Post NewMoveLocation");
            }
        }
    }

    /// <summary>
    /// Line-of-sight test from one unit above vSourcePos to the tile-snapped hit point, using the
    /// layer mask constant shown. The hit object is passed along unless bIgnoreTargetCheck is set.
    /// </summary>
    public bool IsScreenTouchLOS(Vector3 vSourcePos, RaycastHit rcScreenHit, bool bIgnoreTargetCheck = false) {
        vSourcePos.y += 1;

        Vector3 vTargetPos = ConvertScreenHitToTile(rcScreenHit, true);
        if (m_debug) {
            Debug.Log("IsScreenTouchLOS Hit " + rcScreenHit.transform.name + ": x=" + vTargetPos.x + "(" + rcScreenHit.point.x + "), z=" + vTargetPos.z + "(" + rcScreenHit.point.z + ") ");
        }
        GameObject goTarget = null;
        // If player not allowed to actually attack it, doesn't set gae target so we can check
        if (bIgnoreTargetCheck == false) {
             goTarget = rcScreenHit.transform.gameObject;
        }

        return Utils.LOSBetween(vSourcePos, vTargetPos, goTarget, true, 49668);
    }

    // bCompensate is brutal, I'm not sure if I can turn it off or not
    private Vector3 ConvertScreenHitToTile(RaycastHit rcScreenHit, bool bCompensate) {
        Vector3 vPos = new Vector3();
        vPos.x = (int)(rcScreenHit.point.x / m_fTileSize) * m_fTileSize;
        if (bCompensate) {
            if (vPos.x <= 0) {
                vPos.x -= 1.25f;
            } else {
                vPos.x += 3.75f;
            }
        }
        vPos.y = rcScreenHit.point.y;
        vPos.z = (int)(rcScreenHit.point.z / m_fTileSize) * m_fTileSize;
        if (bCompensate) {
            if (vPos.z <= 0) {
                vPos.z -= 1.25f;
            } else {
                vPos.z += 3.75f;
            }
        }

        return vPos;
    }

    private void DrawActionCooldown() {
    }
    public override bool TakeDamage(int iDmgAmt, GameObject goAttacker) {
        if (m_goTargetFigure == null) {
            // An attacker becomes the fallback target only if none is set and it is not on layer
            // 9.
            if (goAttacker && goAttacker.layer != 9) {
                m_goTargetFigure = goAttacker;

                if (m_debug && m_goTargetFigure != null) {
                    Debug.Log("m_goTargetFigure now " + m_goTargetFigure.name);
                }
            }
        }

        if (m_debug) {
            Debug.Log(this.name + " taking damage: " + iDmgAmt + " to " + CurrentClickHP);
        }
        // The click before damage is compared with the one after to detect a click change, which
        // refreshes the UI and may trigger the low-health hint.
        int iPreviousClick = m_iCurrentClick;
        bool bIsDead = base.TakeDamage(iDmgAmt, goAttacker);
        if (bIsDead) {
            m_goTargetFigure = null;
        } else if (iPreviousClick != m_iCurrentClick) {
            IngameUI.Instance.NewClick(this, true);
            // Fewer than two clicks remaining counts as low health.
            if (GetClicksRemaining() < 2 && m_PlayerHelper != null) {
                m_PlayerHelper.HasLowHealth(); // Low health
            }
        }

        return bIsDead;
    }

    protected override void KO(GameObject goAttacker, bool bRemoveFigure = true) {
        // Re-entry guard: a KO while already downed is ignored.
        if (m_bNotDeadYet) {
            return;
        }
        bool bDeathAnimExists = true;
        // The death clip plays once if it exists. If the clip is missing, base.KO is told to
        // remove the figure; if there is no Animation at all, or the clip is already playing,
        // removal is skipped.
        if (m_myAnimation && !m_myAnimation.IsPlaying(m_sDeathAnimation)) {
            if (m_myAnimation[m_sDeathAnimation] != null) {
                m_myAnimation.Play (m_sDeathAnimation);
                m_myAnimation.wrapMode = WrapMode.Once;
            } else {
                bDeathAnimExists = false;
            }
        }

        Debug.Log (" Player KO (" + bDeathAnimExists + ")");
        base.KO (goAttacker, bDeathAnimExists == false);
        m_vAvoidancePosition = Vector3.zero;
        m_fFinalizeDeathTime = Time.time + REVIVE_DELAY;
        // The base KO's dead flag is overridden so that the figure stays in the downed state until
        // the countdown or a resurrection resolves it.
        m_bDead = false;
        m_bNotDeadYet = true;

        // The player just died, shut off the save game so that it is not persisted
        // accross app restarts, while the player is on his down point
        if (Utils.GetGameState ()) {
            // The save values are read before ClearSaveGame, so Resurrect can restore them.
            m_iKOLastSavedClickPlayer = Utils.GetGameState ().GetGameSaveManager ().GetPlayerClick ();
            m_iKOLastSavedClickAlly = Utils.GetGameState ().GetGameSaveManager ().GetAllyClick ();

            Utils.GetGameState ().GetGameSaveManager ().ClearSaveGame ();
        }
    }

    /// <summary>
    /// Stops the KO countdown and hides the countdown message while a resurrection is under way.
    /// </summary>
    public override void BeingResurrected()
    {
        m_bBeingResurrected = true;
        m_fFinalizeDeathTime = -1;
        IngameUI.Instance.HideMessage();
    }

    public override void Resurrect() {
        // The countdown is cancelled before the base resurrect.
        m_fFinalizeDeathTime = -1;
        base.Resurrect();
        m_bBeingResurrected = false;
        m_bNotDeadYet = false;

        // Player was resurrected, put the save game back in place
        if (Utils.GetGameState()) {
            GameSaveManager gsm = Utils.GetGameState().GetGameSaveManager();
            if (gsm != null) {
                // The game is saved first, then the click values captured at KO are applied as
                // minimums.
                gsm.SaveGame (m_arenaManager);
                gsm.SaveMinPlayerClick (m_iKOLastSavedClickPlayer);
                gsm.SaveMinAllyClick (m_iKOLastSavedClickAlly);
            }
        }
    }

    /// <summary>
    /// Returns the auto-attack target, or else the fallback target, skipping ClickableObject-tagged
    /// objects; null when neither qualifies.
    /// </summary>
    public GameObject GetTarget() {
        // When valid, we are going to give preference always to our autoattack figure if not null
        if ((bool)m_goAutoAttackFigure && !m_goAutoAttackFigure.CompareTag("ClickableObject")) {
            return m_goAutoAttackFigure;
        } else if ((bool)m_goTargetFigure && m_goTargetFigure != m_goAutoAttackFigure && !m_goTargetFigure.CompareTag("ClickableObject")) {
            return m_goTargetFigure;
        }

        return null;
    }

    /// <summary>
    /// Like GetTarget, but also requires a FigureBase that is alive.
    /// </summary>
    public GameObject GetValidatedTarget() {
        GameObject goTarget = GetTarget();
        if (goTarget == null) {
            return null;
        }
        
        if (m_fbTarget == null || m_fbTarget.GetGameObject() != goTarget) {
            m_fbTarget = goTarget.GetComponent<FigureBase>();
        }
        
        if (m_fbTarget == null || m_fbTarget.IsDead()) {
            return null;
        }
        
        return goTarget;
    }

    protected override bool DoProjectilesFollowTarget() {
        return true;
    }

    public override void AttackAgainstMeMissed(GameObject goMyAttacker)
    {
        if (m_debug) {
            Debug.Log ("Player AttackAgainstMeMissedResult");
        }

        // Random.Range with integer bounds excludes the upper bound, so this gives 0 to 4 and
        // adopts the attacker 4 times in 5, and only when no fallback target is set.
        if (Random.Range (0, 5) != 0 && m_goTargetFigure == null) {
            m_goTargetFigure = goMyAttacker;

            if (m_debug && m_goTargetFigure != null) {
                Debug.Log("m_goTargetFigure now " + m_goTargetFigure.name);
            }
        }
    }

    /// <summary>
    /// Reserves the tile and records the current destination in m_vNewTargetPosition. It then
    /// switches off navigation, and Update turns the figure toward the tile before walking there.
    /// Returns false when the tile is taken.
    /// </summary>
    public override bool SetTempMovementPosition(Vector3 vTempMovePos)
    {
        if (TakeTilePositionIfAvailable (vTempMovePos) == false) {
            return false;
        }

        m_vNewTargetPosition = m_targetPosition; // set this so we can revert once the temp move is complete
        m_bForcedMove = true;
        m_bPlayerForcedMove = false;

        // Imagine you are running and hit a "temp move" ability??? yah, messed up
        m_NavAgent.ResetPath ();
        m_NavAgent.enabled = false;
        m_vAvoidancePosition = vTempMovePos;

        return true;
    }

    private void NewMoveLocation(Vector3 vNewTargetLocation, Vector3 vNormal, bool bOutsideOfNavMesh = false) {
        m_vNewTargetPosition = Vector3.zero;

        Vector3 vTargetPos = GetTileCenterPosition(vNewTargetLocation);
        // This is true when the tile is empty or held by another figure, so the marker is skipped
        // only when this figure already occupies it.
        bool bTargetOccupied = (GetFigureBaseOccupyingPosition(vTargetPos) != this);
        if (SetDestinationIfAvailable(vTargetPos) && bTargetOccupied) {
            AddMovementMarker(vTargetPos, vNormal, bOutsideOfNavMesh);
        } else {
            if (m_debug) {
                Debug.Log("NewMoveLocation falied");
            }
        }

        // The move is flagged as player-ordered even when no destination was set.
        m_bPlayerForcedMove = true;
    }

    public bool IsFiring() {
        return m_bIsFiring;
    }

    /// <summary>
    /// Replays a stored deferred move unless knocked back, then clears it.
    /// </summary>
    protected override void CanNowMove() {
        if (m_vNewTargetPosition != Vector3.zero && m_bIsBeingKnockedBack == false) {
            NewMoveLocation(m_vNewTargetPosition, Vector3.zero);
            m_vNewTargetPosition = Vector3.zero;
        }
    }

    protected override void TargetDead(bool bMyKill, bool bBossKilled, GameObject goDeadGameObject, bool bIsFigure) {
        // Kill data is sent only for this figure's own kills of figures; the dead object is
        // expected to have an AI_Base.
        if (bMyKill && bIsFigure) {
            AI_Base ai = goDeadGameObject.GetComponent<AI_Base>(); // OK!
            EnemyKOObj.SendData(goDeadGameObject.name, bBossKilled, ai.HasAttacked, ai.HasTakenDamage == false);
        } else {
            if (m_debug) {
                Debug.Log(" Not OnKill " + goDeadGameObject.name);
            }
        }

        InvalidateTarget(goDeadGameObject);
        base.TargetDead(bMyKill, bBossKilled, goDeadGameObject, bIsFigure);
    }

    /// <summary>
    /// Clears every target reference that points to the dead object, so no stale target survives in
    /// any of the three slots.
    /// </summary>
    protected override void InvalidateTarget(GameObject goDeadGameObject)
    {
        if (goDeadGameObject == m_goMyAttacker) {
            m_goMyAttacker = null;
        }
        if (goDeadGameObject == m_goTargetFigure) {
            m_goTargetFigure = null;
        }
        if (goDeadGameObject == m_goAutoAttackFigure) {
            m_goAutoAttackFigure = null;
        }
    }

    public override bool IsPlayer() {
        return true;
    }

    // Used by buffs/powers to default to actual attack if none provided
    public override GameObject GetAttackTarget() {
        if (m_goAutoAttackFigure != null) {
            return m_goAutoAttackFigure;
        }
        if (m_goTargetFigure != null) {
            return m_goTargetFigure;
        }

        return null;
    }

    /// <summary>
    /// Checks the 8 tiles around vTarget and returns a non-hero figure on a tile that is nearer the
    /// camera than vTarget. The tile must have no wall between it and vTarget, and the figure must
    /// stand within one TILE_SIZE of vTarget. Each match lowers the distance bar, so the last match
    /// is also the one closest to the camera; null when the camera position is unavailable.
    /// </summary>
    private FigureBase GetFigureBaseOfNearbyObject(Vector3 vTarget) {
        Vector3 vDir;
        FigureBase fbBestMatch = null;
        if (GetGameState() == null
            || GetGameState().GetIsometricCameraPosition(out vDir) == false) {
            return null;
        }

        // When GetFigure at a certain point can't find a figure, see if there is one within the 8 surrounding tiles that is closer
        Vector3 vPosition;
        Vector3 vDiff = vDir - vTarget;
        for (int i = 0; i < 8; ++i) {
            vPosition = vTarget;
            vPosition.x += m_fTileSize * Utils.AdjacentTiles[i].iDiffX;
            vPosition.z += m_fTileSize * Utils.AdjacentTiles[i].iDiffZ;
            vPosition = GetTileCenterPosition(vPosition);

            Vector3 vDiffChecker = vDir - vPosition;
            if (vDiffChecker.sqrMagnitude < vDiff.sqrMagnitude) {
                bool bWalled = IsWallBetweenPositions(vPosition, vTarget);
                if (bWalled == false) {
                    FigureBase fbFigure = GetFigureBaseOccupyingPosition(vPosition);
                    // Hmmmm I don't want to select the hero?
                    if (fbFigure && fbFigure.IsHero() == false) {
                        if ((vTarget - fbFigure.GetPosition()).sqrMagnitude < (Utils.TILE_SIZE*Utils.TILE_SIZE)) {
                            fbBestMatch = fbFigure;
                            vDiff = vDiffChecker;
                        } else {
                            if (m_debug) {
                                Debug.Log (" fbTarget is not close " + i + ": " + fbFigure.GetPosition().x + ", " + fbFigure.GetPosition().z);
                            }
                        }
                    } else {
                        if (m_debug && fbFigure != this) {
                            Debug.Log (" fbTarget is null or is a Hero " + (fbFigure ? fbFigure.transform.name : "null") + ": " + vPosition.x + ", " + vPosition.z);
                        }
                    }
                } else {
                    if (m_debug) {
                        Debug.Log (" walled " + i + ": " + vPosition.x + ", " + vPosition.z);
                    }
                }
            }
        }
        return fbBestMatch;
    }

    public override void SetAttackTarget(GameObject goNewTarget) {
        // Null targets and layer 9 objects are ignored, with only a log line.
        if (goNewTarget && goNewTarget.layer != 9) {
            if (goNewTarget.CompareTag("ClickableObject")) {
                // A clickable object goes to m_goMyAttacker and the current destination is saved
                // for restoring later.
                m_goMyAttacker = goNewTarget;
                m_vOrigTargetPosition = m_targetPosition;
            } else {
                if (m_goAutoAttackFigure == null) {
                    if (m_debug) {
                        Debug.Log("Player SetAttackTarget m_goAutoAttackFigure == null");
                    }
                    // An empty auto-attack slot first takes the old fallback target, so it is not
                    // lost when the new target replaces it.
                    m_goAutoAttackFigure = m_goTargetFigure;
                }
                m_goTargetFigure = goNewTarget;
            }
        } else {
            Debug.Log("Player SetAttackTarget");
        }
    }

    /// <summary>
    /// Returns the nearest living enemy strictly within fRange of vTargetPosition. dt starts as
    /// (fRange, 0, 0), so its squared length is fRange². With fRange 5, an enemy 3 away qualifies
    /// (9 &lt; 25), and later enemies must then be closer than 3.
    /// </summary>
    public FigureBase GetFigureInSquare(Vector3 vTargetPosition, float fRange) {
        GameObject[] goEnemys = Utils.GetEnemies();
        if (goEnemys == null) {
            return null;
        }

        FigureBase fbTarget = null;
        Vector3 dt = Vector3.zero;
        dt.x = fRange;
        foreach (GameObject goEnemy in goEnemys) {
            if (goEnemy == null) {
                continue;
            }
            Vector3 playerDiff = vTargetPosition - goEnemy.transform.position;
            if (playerDiff.sqrMagnitude < dt.sqrMagnitude) {
                FigureBase fbEnemy = goEnemy.GetComponent<FigureBase>();
                if (fbEnemy && !fbEnemy.IsDead()) {
                    fbTarget = fbEnemy;
                    dt = playerDiff;
                }
            }
        }

        return fbTarget;
    }

    public override bool HasPlayerOrderedMove {
        get { return m_bPlayerForcedMove; }
    }

    public bool IsWaitingForAlly() {
        return m_bWaitingForAllyTarget;
    }

    public bool IsNotYetDead {
        get { return m_bNotDeadYet; }
    }

    /// <summary>
    /// A downed player counts as dead here, so callers of IsDead treat the downed state as death.
    /// </summary>
    public override bool IsDead() {
        return m_bDead || IsNotYetDead;
    }
}
