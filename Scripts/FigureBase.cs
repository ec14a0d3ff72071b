/*
 * Models a piece on the tile grid. Its health is a click index on the current build's dial plus
 * hit points within that click, and damage and healing move the index. Each time the click
 * changes, the old click's passive powers are cleared from the buff manager and the new click's
 * powers are added. Attacks run through the static BasicAttack class for target checks and dice,
 * are packed into an AttackInfo and finished in ResolveAttack, which hands them to the power's
 * OnHit or applies damage and knockback here. A static tile map shared by every instance records
 * which figure holds each tile: figures claim a tile on Initialize, on moves and on Resurrect, and
 * give it up on KO or destroy. Initialize sets m_bInitialized, which changes how SetBuildByIndex
 * and PermClickHp behave, and Update does not call MovementUpdate, which has to be called
 * separately.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Everything that stands on the tile grid: figures (AI_Base), projectiles and objects. Holds the
/// combat dial (builds of clicks; damage spends clicks, the last one spent is a KO), the combat
/// values and powers, tile occupancy, movement, knockback, action tokens and the buffs.
/// </summary>
public class FigureBase : MonoBehaviour
{
	/// <summary>
	/// A move counts as finished within this distance (OnArrived); MoveIntoBoxingDistance also uses
	/// it as its tolerance.
	/// </summary>
	private const float ARRIVE_DISTANCE = 0.1f;
	/// <summary>
	/// The distance from a melee target's position at which MoveIntoBoxingDistance places the
	/// attacker.
	/// </summary>
	private const float BOXING_DISTANCE = 1.6f;
	/// <summary>
	/// The lowest value StartAttack sets on the attack timer; IsOnBasicAttackCooldown stays true
	/// while the timer runs.
	/// </summary>
	private const float ATTACK_DELAY = 0.5f;
	/// <summary>
	/// IsAttacking stays true for at least this long after an attack animation starts.
	/// PlayAnimThenProjectile also waits this long before it launches a projectile when it is given
	/// an animation.
	/// </summary>
	private const float MIN_ATTACK_ANIM_TIME = 0.3f;
	/// <summary>
	/// Seconds of hindering that each SetHindering call grants, counted from that call.
	/// </summary>
	private const float HINDER_TIME = 1.0f;
	/// <summary>
	/// Fall acceleration in units per second squared, used by ApplyGravity.
	/// </summary>
	private const float GRAVITY = 12.0f;
	/// <summary>
	/// Layers skipped by the ground height query, and by the wall raycast after the mask is
	/// inverted.
	/// </summary>
	private const int WALL_IGNORE_MASK = (int)Layers.PLAYER_QUERY;

	// Who stands on which tile (Utils.GetTileCenterIndex), for figures that use the map.
	private static Dictionary<int, FigureBase> m_tileMap = new Dictionary<int, FigureBase>();
	/// <summary>
	/// Shared by every figure. The first Initialize that finds it null looks it up in the scene,
	/// and KO reports villain deaths to it.
	/// </summary>
	public static ArenaManager m_arenaManager;

	/// <summary>
	/// Turns on Debug.Log output for damage, KOs, basic attacks and power activations.
	/// </summary>
	public bool m_debug = false;

	// Cached components
	public Transform m_MyTransform;
	public GameObject m_myGameObject;
	public Animation m_myAnimation;
	public NavMeshAgent m_NavAgent;
	/// <summary>
	/// Null while no ring is shown. SetupClickRing also sets it back to null when the ring setup
	/// produces no transform.
	/// </summary>
	[System.NonSerialized] public ClickBase m_ClickBase;
	/// <summary>
	/// Created lazily by GetBuffManager, so code that runs before Initialize can still use it.
	/// GetActiveBuffs checks m_effects against this manager.
	/// </summary>
	[System.NonSerialized] public BuffManager m_buffManager;

	// Dial
	public List<DialSettings> m_builds = new List<DialSettings>();
	/// <summary>
	/// An index into m_builds. CurrentBuild returns null when the index is out of range, and then
	/// every dial value falls back to 0 or NORMAL.
	/// </summary>
	public int m_iCurrentBuild = 0;
	/// <summary>
	/// The click where the figure starts and where it returns on Resurrect. ApplyRegen does not
	/// heal past it unless told to.
	/// </summary>
	public int m_iStartingClick = 0;
	/// <summary>
	/// 0 is the first click. A value equal to MaxClickIndex means the figure is knocked out.
	/// </summary>
	public int m_iCurrentClick = 0;
	/// <summary>
	/// Hit points left on the current click: from 1 to PermClickHp while the figure is alive, 0
	/// after a KO.
	/// </summary>
	public float m_iCurrentClickHp = 0;
	/// <summary>
	/// Read and written through PermClickHp, which keeps it at 1 or more.
	/// </summary>
	public int m_iPermClickHp = 1;
	/// <summary>
	/// False until Initialize has clamped the click. Until then, SetBuildByIndex only stores the
	/// index and PermClickHp refills the click HP.
	/// </summary>
	[System.NonSerialized] private bool m_bInitialized = false;

	// Look and presentation
	public string m_portraitName = string.Empty;
	public string m_WeaponPrefab = string.Empty;
	public string m_sWalkAnimation = "walk";
	public string m_sDeathAnimation = "death";
	public string m_sSpawnAnimation = "spawn";
	public string m_sKnockBackAnimationOld = "knockback";
	public string m_sVictoryAnimation = "victory";
	/// <summary>
	/// Height of the figure, returned by GetFigureHeight and GetHeight.
	/// </summary>
	public float m_fFigureHeight = 2.0f;
	/// <summary>
	/// Chest offset used for screen tests, line of sight and wall rays.
	/// </summary>
	public float m_fChestHeight = 1.2f;
	public bool m_bDontSpawnRing = false;
	public bool m_bNoOffscreenPointer = false;
	public bool m_bInMainMenu = false;
	public bool m_bUseIdleRangedWeapon = false;
	public bool m_bClickBaseRotating = false;
	/// <summary>
	/// Refreshed each Update from the chest position and set to true when there is no main camera.
	/// Ranged basic attacks launch a projectile only while it is true.
	/// </summary>
	public bool m_bIsOnscreen = true;
	private StatFloater m_statFloater;
	/// <summary>
	/// Makes sure AddOffscreenPointer runs once, on the first Update after IngameUI exists.
	/// </summary>
	private bool m_bPointerChecked = false;

	// Tile grid
	public float m_fTileSize = Utils.TILE_SIZE;
	/// <summary>
	/// When false, the tile map is skipped: TakeTilePositionIfAvailable always succeeds and nothing
	/// is recorded.
	/// </summary>
	public bool m_bUseHashMap = true;
	/// <summary>
	/// The tile this figure claimed. A map entry counts as occupied only while both of these still
	/// match it (GetFigureBaseOccupyingPosition).
	/// </summary>
	[System.NonSerialized] private bool m_bHasTile = false;
	[System.NonSerialized] private int m_iTileIndex = 0;

	// Movement and knockback
	public Vector3 m_targetPosition = Vector3.zero;
	/// <summary>
	/// Set by SetDestination and cleared on arrival or by StopNavMovement. The turn hand-off in
	/// Update waits while it is true.
	/// </summary>
	public bool m_bIsMoving = false;
	/// <summary>
	/// While set, Update pulls the figure down; ApplyGravity clears it on reaching the ground.
	/// </summary>
	public bool m_bApplyGravity = false;
	/// <summary>
	/// The melee target to face once the boxing step arrives; OnArrived and StopNavMovement clear
	/// it.
	/// </summary>
	public GameObject m_goMovingToBoxingTarget;
	public bool m_bIsBeingKnockedBack = false;
	public bool m_bNeedToApplyKnockback = false;
	/// <summary>
	/// Knockback stores the destination tile centre, a facing pointing back along the push, and
	/// this flag. Nothing in this class moves the figure there; KO clears the flag.
	/// </summary>
	public Vector3 m_vKnockBackLocation = Vector3.zero;
	public Vector3 m_vKnockBackReorientateDir = Vector3.zero;
	public float m_fKnockBackEndTime = 0;
	public bool m_bReorientateMe = false;
	/// <summary>
	/// A chance from 0 to 1, compared against Random.value by BasicAttack.HandleKnockback. At 0 or
	/// below, only an always-knockback power pushes the figure.
	/// </summary>
	public float m_fMyChanceToBeKB = 0f;
	private bool m_bNavRotationDisabled = false;
	/// <summary>
	/// A Time.time stamp; OnHinderingTerrain is true until then.
	/// </summary>
	private float m_fHinderedUntil = 0;
	/// <summary>
	/// Downward speed gathered while falling; reset to 0 on landing.
	/// </summary>
	private float m_fFallSpeed = 0;

	// Combat state
	public bool m_bDead = false;
	public bool m_bEnemyAware = false;
	public bool m_bInAttackAnim = false;
	public bool m_bIsFiring = false;
	public float m_fAttackTimer = 0;
	/// <summary>
	/// The number of tokens that counts as full; ActionTokenManager.IsFull clamps it to the range 1
	/// to MAX_TOKENS.
	/// </summary>
	public int m_iMaxTokens = ActionTokenManager.MAX_TOKENS;
	/// <summary>
	/// The power behind basic attacks. ResolveAttack applies its damage directly instead of going
	/// through OnHit as for other powers.
	/// </summary>
	public PowerBase m_basicAttack;
	/// <summary>
	/// Cleared on KO, stun, victory and intermission.
	/// </summary>
	public SpecialPowerBase m_queuedPower;
	/// <summary>
	/// Created lazily by GetActionTokenManager.
	/// </summary>
	[System.NonSerialized] private ActionTokenManager m_actionTokens;
	/// <summary>
	/// Powers added through AddEffect, including each click's passive powers. GetActiveBuffs drops
	/// entries the buff manager no longer holds.
	/// </summary>
	[System.NonSerialized] private List<SpecialPowerBase> m_effects = new List<SpecialPowerBase>();
	private bool m_bIgnoreAllDamage = false;
	private bool m_bHasBeenHit = false;
	/// <summary>
	/// The attack clip being played, or null when none was found. Update uses it to decide when the
	/// attack animation is over.
	/// </summary>
	private string m_sAttackAnim = null;
	private float m_fAttackAnimEnd = 0;
	/// <summary>
	/// An animation waiting for the current one to finish. Update plays it once nothing is playing,
	/// and PlayAnimUntilDone discards it.
	/// </summary>
	private string m_sQueuedAnim = null;
	/// <summary>
	/// Delayed damage that builds up across SetDamageTimer calls. The time is set by the first call
	/// while nothing is pending.
	/// </summary>
	private int m_iTimedDamage = 0;
	private float m_fTimedDamageTime = 0;
	/// <summary>
	/// Told about villain deaths in KO.
	/// </summary>
	private SpawnEvent m_spawnEvent;
	private GameState m_gameState;

	// Turns
	public bool m_bNeedsTicket = true;
	/// <summary>
	/// Set when a ticket is claimed and after each completed turn. InitTurnIfNeeded is an empty
	/// hook here.
	/// </summary>
	public bool m_bNeedTurnInit = false;
	/// <summary>
	/// The turn ticket claimed from GameState, or -1 when no ticket has been claimed.
	/// </summary>
	public int m_iMyTurnTicket = -1;
	/// <summary>
	/// Counts down in Update; the turn is not handed on until it reaches 0.
	/// </summary>
	public float m_fTurnPause = 0;
	private bool m_bWaitingForDecision = false;
	private bool m_bWaitingForActionToComplete = false;

#region Init

	/// <summary>
	/// Caches the components first, because the steps after it read the transform and the
	/// animation. It then clamps the starting click into the dial, places the figure on the tile
	/// map, sets up the ring, stat floater and turn ticket, and finally adds the click's passive
	/// powers.
	/// </summary>
	public void Initialize()
	{
		m_MyTransform = transform;
		m_myGameObject = gameObject;
		if (m_myAnimation == null)
		{
			m_myAnimation = GetComponentInChildren<Animation>();
		}
		if (m_NavAgent == null)
		{
			m_NavAgent = GetComponent<NavMeshAgent>();
		}
		if (m_arenaManager == null)
		{
			m_arenaManager = FindObjectOfType(typeof(ArenaManager)) as ArenaManager;
		}
		GetBuffManager();

		// With 5 clicks and a starting click of 7, the figure starts on click 4. Without a dial
		// MaxClickIndex is 1, so the figure starts on click 0.
		m_iCurrentClick = Mathf.Clamp(m_iStartingClick, 0, MaxClickIndex() - 1);
		// A click HP copied in before Start (GameState.ReplaceUnit) is kept.
		if (m_iCurrentClickHp <= 0 || m_iCurrentClickHp > PermClickHp)
		{
			m_iCurrentClickHp = PermClickHp;
		}
		m_bInitialized = true;

		// Objects claim their tile themselves; projectiles never do.
		if (m_bUseHashMap && IsFigure())
		{
			// Fails quietly when another figure already holds the tile.
			TakeTilePositionIfAvailable(m_MyTransform.position);
		}
		if (!m_bDontSpawnRing && IsFigure())
		{
			SetupClickRing();
		}
		if (!m_bDontSpawnRing && IsFigure() && IngameUI.Instance != null)
		{
			m_statFloater = IngameUI.Instance.RequestStatFloater(this);
		}
		if (m_bNeedsTicket && IsFigure() && GetGameState())
		{
			// m_bNeedTurnInit lets the turn setup run on a later Update.
			m_iMyTurnTicket = GetGameState().ClaimNextAvailableTicket();
			m_bNeedTurnInit = true;
		}
		// Runs after m_bInitialized is set, so the PermClickHp and build setters called by the
		// powers take the initialized path.
		SetPassivePowers();
	}

	/// <summary>
	/// Lazily created, so it exists no matter which member is called first.
	/// </summary>
	public BuffManager GetBuffManager()
	{
		if (m_buffManager == null)
		{
			m_buffManager = new BuffManager(this);
		}
		return m_buffManager;
	}

	/// <summary>
	/// Lazily created with this figure as its owner, so token wear goes through
	/// AdjustCooldownDelta.
	/// </summary>
	public ActionTokenManager GetActionTokenManager()
	{
		if (m_actionTokens == null)
		{
			m_actionTokens = new ActionTokenManager(this);
		}
		return m_actionTokens;
	}

	/// <summary>
	/// Cached after the first lookup that succeeds; a null result is looked up again on the next
	/// call.
	/// </summary>
	protected GameState GetGameState()
	{
		if (m_gameState == null)
		{
			m_gameState = Utils.GetGameState();
		}
		return m_gameState;
	}

	/// <summary>
	/// Frees the tile so the static map keeps no destroyed figure (GetFigureBaseOccupyingPosition
	/// also drops stale entries). It also returns the ring to the pool and destroys the stat
	/// floater.
	/// </summary>
	protected virtual void OnDestroy()
	{
		RemoveTileCenterPosition();
		RemoveClickRing();
		if (m_statFloater)
		{
			Destroy(m_statFloater.gameObject);
		}
	}

	// Marked as LootTable marks loot, once Start has settled m_bNoOffscreenPointer (player_ai sets it after Initialize).
	private void AddOffscreenPointer()
	{
		// Checked at the first Update after IngameUI exists, not in Initialize, so a flag set
		// between Initialize and that Update still counts.
		if (m_bNoOffscreenPointer)
		{
			return;
		}
		OffscreenPointer pointer = ResourceManager.RequestResource("Items/Arena/OffscreenPointer").GetComponent<OffscreenPointer>();
		pointer.m_myTarget = transform;
		// The marker type is chosen in order: player, ally, boss, other figure, and anything else
		// counts as an object.
		pointer.m_markerType = IsPlayer() ? OffscreenPointer.MarkerType.PLAYER : IsAlly() ? OffscreenPointer.MarkerType.ALLY
			: IsBoss() ? OffscreenPointer.MarkerType.BOSS : IsFigure() ? OffscreenPointer.MarkerType.MINION : OffscreenPointer.MarkerType.OBJECT;
	}

#endregion

#region Update

	/// <summary>
	/// Each frame this advances buffs, onscreen state, the end of the attack animation, queued
	/// animations, gravity, delayed damage and the turn hand-off. It does not move the figure.
	/// </summary>
	public virtual void Update()
	{
		float fElapsed = Time.deltaTime;
		if (!m_bPointerChecked && IngameUI.Instance != null)
		{
			m_bPointerChecked = true;
			AddOffscreenPointer();
		}
		// Buff time uses the same frame delta as everything else here.
		GetBuffManager().Update(fElapsed);
		UpdateOnscreen();

		// The attack animation (or a short minimum without one) holds the figure in its attack.
		if (m_bInAttackAnim && Time.time >= m_fAttackAnimEnd
			&& (m_myAnimation == null || string.IsNullOrEmpty(m_sAttackAnim) || !m_myAnimation.IsPlaying(m_sAttackAnim)))
		{
			m_bInAttackAnim = false;
			m_sAttackAnim = null;
		}
		// The queued animation starts only once nothing at all is playing on the Animation
		// component.
		if (m_sQueuedAnim != null && m_myAnimation != null && !m_myAnimation.isPlaying)
		{
			m_myAnimation.Play(m_sQueuedAnim);
			m_sQueuedAnim = null;
		}
		if (m_bApplyGravity)
		{
			ApplyGravity(fElapsed);
		}
		// The pending amount is cleared before TakeDamage, so a SetDamageTimer call made during
		// the damage starts a new timer instead of adding to the amount being applied.
		if (m_iTimedDamage != 0 && Time.time >= m_fTimedDamageTime)
		{
			int iDamage = m_iTimedDamage;
			m_iTimedDamage = 0;
			TakeDamage(iDamage, null);
		}

		if (m_fTurnPause > 0)
		{
			m_fTurnPause -= fElapsed;
		}
		InitTurnIfNeeded();
		// In turn-based play the turn passes once the chosen action has played out.
		if (m_bWaitingForActionToComplete && !m_bWaitingForDecision && m_fTurnPause <= 0 && !IsAttacking && !m_bIsMoving && GetGameState())
		{
			m_bWaitingForActionToComplete = false;
			GetGameState().TurnCompleteForTicket(m_iMyTurnTicket);
			// The next Update can then set up the following turn.
			m_bNeedTurnInit = true;
		}
	}

	/// <summary>
	/// A point counts as onscreen when it is in front of the camera (z &gt; 0) and inside the
	/// screen rectangle in pixels.
	/// </summary>
	private void UpdateOnscreen()
	{
		Camera cam = Camera.main;
		if (cam == null || m_MyTransform == null)
		{
			m_bIsOnscreen = true;
			return;
		}
		Vector3 vScreen = cam.WorldToScreenPoint(GetChestPosition());
		m_bIsOnscreen = vScreen.z > 0 && vScreen.x >= 0 && vScreen.x <= Screen.width && vScreen.y >= 0 && vScreen.y <= Screen.height;
	}

	/// <summary>
	/// Speed builds up over the fall: after 0.5 s the figure falls at 6 units per second. Landing
	/// snaps it to the ground height and ends the fall.
	/// </summary>
	private void ApplyGravity(float fElapsed)
	{
		Vector3 vPos = m_MyTransform.position;
		// The ground height comes from Utils.GetHeightAt, with the wall-ignore layers skipped.
		float fGround = Utils.GetHeightAt(vPos, 1.0f, WALL_IGNORE_MASK);
		m_fFallSpeed += GRAVITY * fElapsed;
		vPos.y -= m_fFallSpeed * fElapsed;
		if (vPos.y <= fGround)
		{
			vPos.y = fGround;
			m_fFallSpeed = 0;
			m_bApplyGravity = false;
		}
		m_MyTransform.position = vPos;
	}

	// Keeps the click ring under the figure.
	protected void DrawHealthBar()
	{
		// Must be called each frame by whoever draws the figure, because Update does not call it.
		if (m_ClickBase != null && m_MyTransform != null)
		{
			m_ClickBase.SetPosition(m_MyTransform.position);
			if (m_bClickBaseRotating)
			{
				m_ClickBase.Orientate();
			}
		}
	}

	/// <summary>
	/// An empty hook, called every Update before the turn hand-off check.
	/// </summary>
	protected virtual void InitTurnIfNeeded()
	{
	}

	public int TurnTicket
	{
		get { return m_iMyTurnTicket; }
	}

	public bool WaitingForDecision
	{
		set { m_bWaitingForDecision = value; }
	}

	public bool WaitingForActionToComplete
	{
		set { m_bWaitingForActionToComplete = value; }
	}

#endregion

#region Identity

	public virtual bool IsPlayer()
	{
		return false;
	}

	public virtual bool IsAlly()
	{
		return false;
	}

	/// <summary>
	/// Side checks in combat compare this value: two figures are enemies when exactly one of them
	/// is a hero.
	/// </summary>
	public bool IsHero()
	{
		return IsPlayer() || IsAlly();
	}

	/// <summary>
	/// Tag-based, not the opposite of IsHero: an object may be neither. KO reports deaths to spawn
	/// events and the arena only for villain figures.
	/// </summary>
	public virtual bool IsVillain()
	{
		return gameObject.CompareTag("Enemy");
	}

	public virtual bool IsBoss()
	{
		return false;
	}

	public virtual void SetIsBoss()
	{
	}

	/// <summary>
	/// A subclass that returns false is left out of the tile map in Initialize, the click ring,
	/// turn tickets, KO notices and the side checks of melee targeting.
	/// </summary>
	public virtual bool IsFigure()
	{
		return true;
	}

	public virtual bool PlayerAttackable()
	{
		return true;
	}

	public virtual bool IsDead()
	{
		return m_bDead;
	}

	// Dead past any revive.
	public bool IsNotRevivableDead()
	{
		return m_bDead;
	}

	public GameObject GetGameObject()
	{
		// Falls back to gameObject before Initialize has cached it.
		return m_myGameObject ? m_myGameObject : gameObject;
	}

	public Vector3 GetPosition()
	{
		return (m_MyTransform ? m_MyTransform : transform).position;
	}

	public bool EnemyAware
	{
		set { m_bEnemyAware = value; }
	}

	public float MyChanceToBeKB
	{
		get { return m_fMyChanceToBeKB; }
		set { m_fMyChanceToBeKB = value; }
	}

	public bool DontSpawnClickRing
	{
		set { m_bDontSpawnRing = value; }
	}

	/// <summary>
	/// While true, TakeDamage(int, ...) ignores every hit and returns false.
	/// </summary>
	public virtual bool IgnoreDamage
	{
		get { return m_bIgnoreAllDamage; }
		set { m_bIgnoreAllDamage = value; }
	}

	public bool IsOnscreen
	{
		get { return m_bIsOnscreen; }
	}

	public void SetSpawnEvent(SpawnEvent spawnEvent)
	{
		m_spawnEvent = spawnEvent;
	}

	public virtual bool HasPlayerOrderedMove
	{
		get { return false; }
	}

	public virtual bool HasPlayerOrderedMoveHere(Vector3 vPosition)
	{
		return false;
	}

	public virtual void SetPlayerTargetedMySquare()
	{
	}

	public virtual void Selected(bool bSelected, ClickBase.SelectionType eSelection)
	{
		if (m_ClickBase != null)
		{
			m_ClickBase.ClickRingSelected(bSelected, eSelection);
		}
	}

#endregion

#region Dial

	public DialSettings CurrentBuild
	{
		get { return GetBuildByIndex(m_iCurrentBuild); }
	}

	/// <summary>
	/// Returns null for a null list or an index out of range; CurrentBuild relies on this.
	/// </summary>
	public DialSettings GetBuildByIndex(int iIndex)
	{
		return (m_builds != null && iIndex >= 0 && iIndex < m_builds.Count) ? m_builds[iIndex] : null;
	}

	public int GetCurrentBuildIndex()
	{
		return m_iCurrentBuild;
	}

	/// <summary>
	/// Only builds in m_builds are accepted; any other build is ignored.
	/// </summary>
	public void SetBuild(DialSettings build)
	{
		int iIndex = m_builds.IndexOf(build);
		if (iIndex >= 0)
		{
			SetBuildByIndex(iIndex);
		}
	}

	/// <summary>
	/// Before Initialize this only stores the index. After it, the click is capped to the new dial
	/// and the passive powers are swapped: on click 6, switching to a 4-click build lands on click
	/// 3.
	/// </summary>
	public void SetBuildByIndex(int iIndex)
	{
		if (GetBuildByIndex(iIndex) == null)
		{
			return;
		}
		m_iCurrentBuild = iIndex;
		if (m_bInitialized)
		{
			m_iCurrentClick = Mathf.Min(m_iCurrentClick, MaxClickIndex() - 1);
			OnClickChanged();
		}
	}

	// The build of that type becomes current; USE_DEFAULT keeps the current build.
	public void SetDefaultBuild(DialSettings.BuildType eType)
	{
		// Otherwise the first build of the given type wins. When no build has that type, nothing
		// changes.
		if (eType == DialSettings.BuildType.USE_DEFAULT)
		{
			return;
		}
		for (int i = 0; i < m_builds.Count; i++)
		{
			if (m_builds[i] != null && m_builds[i].m_buildType == eType)
			{
				SetBuildByIndex(i);
				return;
			}
		}
	}

	public int CurrentClick()
	{
		return m_iCurrentClick;
	}

	/// <summary>
	/// 0 when there is no build or no clicks, unlike MaxClickIndex, which is at least 1.
	/// </summary>
	public int GetMaxClicks()
	{
		DialSettings build = CurrentBuild;
		return (build != null && build.m_Clicks != null) ? build.m_Clicks.Length : 0;
	}

	// A figure without a dial still has one click to lose.
	private int MaxClickIndex()
	{
		return Mathf.Max(1, GetMaxClicks());
	}

	/// <summary>
	/// With 5 clicks on click 2, 3 remain. After a KO the current click equals the click count, so
	/// 0 remain.
	/// </summary>
	public int GetClicksRemaining()
	{
		return Mathf.Max(0, GetMaxClicks() - m_iCurrentClick);
	}

	public float CurrentClickHP
	{
		get { return m_iCurrentClickHp; }
	}

	// Hit points of one click.
	public int PermClickHp
	{
		get { return m_iPermClickHp; }
		// Once initialized, the click in use gains or loses the change in hit points. With old 3,
		// new 5 and current 2, it gets 4. With old 3, new 2 and current 3, it gets 2. The floor of
		// 1 means lowering the value never spends a click.
		set
		{
			int iOld = m_iPermClickHp;
			m_iPermClickHp = Mathf.Max(1, value);
			// Tougher clicks: the click in use gains (or loses) the same hit points.
			if (!m_bInitialized)
			{
				m_iCurrentClickHp = m_iPermClickHp;
			}
			else if (!m_bDead)
			{
				m_iCurrentClickHp = Mathf.Clamp(m_iCurrentClickHp + m_iPermClickHp - iOld, 1, m_iPermClickHp);
			}
		}
	}

	/// <summary>
	/// Negative values become 0. The value is read by Initialize, Resurrect and ApplyRegen.
	/// </summary>
	public int StartingClick
	{
		set { m_iStartingClick = Mathf.Max(0, value); }
	}

	/// <summary>
	/// The index is clamped, so on the KO index (one past the end) this returns the last click's
	/// settings.
	/// </summary>
	protected ClickSetting GetCurrentClickSetting()
	{
		DialSettings build = CurrentBuild;
		if (build == null || build.m_Clicks == null || build.m_Clicks.Length == 0)
		{
			return null;
		}
		return build.m_Clicks[Mathf.Clamp(m_iCurrentClick, 0, build.m_Clicks.Length - 1)];
	}

	// Moves along the dial by iDelta clicks (positive = towards the KO click).
	public void ChangeClick(int iDelta)
	{
		// Also ignored after a KO, so a dead figure is never moved back up the dial here.
		if (m_bDead || iDelta == 0)
		{
			return;
		}
		int iMax = MaxClickIndex();
		// A negative delta stops at click 0. Reaching or passing MaxClickIndex is a KO.
		int iNewClick = Mathf.Clamp(m_iCurrentClick + iDelta, 0, iMax);
		if (iNewClick >= iMax)
		{
			InstantKillMe();
			return;
		}
		m_iCurrentClick = iNewClick;
		// Any step to a new click starts that click at full hit points.
		m_iCurrentClickHp = PermClickHp;
		OnClickChanged();
		if (m_ClickBase != null)
		{
			// The ring is rebuilt only when one exists, so a figure without a ring does not get
			// one here.
			SetupClickRing();
		}
	}

	// Passive powers belong to a click: those of the old click go, those of the new one come.
	private void OnClickChanged()
	{
		// Clearing comes first. Otherwise the new click's powers would join the old ones, and
		// stackable powers would pile up.
		GetBuffManager().ClearPassiveBuffs();
		SetPassivePowers();
	}

	/// <summary>
	/// ACTIVATED powers are skipped here because they fire only through ActivatePower. All other
	/// types go into the effect list and the buff manager.
	/// </summary>
	public void SetPassivePowers()
	{
		ClickSetting click = GetCurrentClickSetting();
		if (click == null)
		{
			return;
		}
		SpecialPowerBase[] powers = { click.m_SpeedPower, click.m_AttackPower, click.m_DefensePower, click.m_DamagePower };
		foreach (SpecialPowerBase power in powers)
		{
			if (power && power.ActivateType != SpecialPowerBase.Type.ACTIVATED)
			{
				AddEffect(power);
			}
		}
	}

	/// <summary>
	/// True once any click has been lost or the current click has lost any hit points.
	/// </summary>
	public bool IsDamaged()
	{
		return m_iCurrentClick > 0 || m_iCurrentClickHp < PermClickHp;
	}

	// Damage in hit points: each PermClickHp lost spends a click; spending the last click is a KO.
	// Returns true when the figure is knocked out.
	public virtual bool TakeDamage(int iDmgAmt, GameObject goAttacker)
	{
		// Non-positive amounts and dead or damage-ignoring figures return false with no side
		// effects.
		if (m_bDead || IsDead() || IgnoreDamage || iDmgAmt <= 0)
		{
			return false;
		}
		if (IngameUI.Instance != null)
		{
			IngameUI.Instance.CreateDamageFloater(this, iDmgAmt);
		}
		bool bFirstHit = !m_bHasBeenHit;
		m_bHasBeenHit = true;
		int iMax = MaxClickIndex();
		int iOldClick = m_iCurrentClick;

		// Overflow spills into later clicks. With PermClickHp 3, on click 1 with 2 HP, 6 damage
		// gives -4, then click 2 with -1, then click 3 with 2, where the loop stops. When the
		// damage runs past the last click, the index reaches iMax without a refill, which is a KO.
		m_iCurrentClickHp -= iDmgAmt;
		while (m_iCurrentClickHp <= 0 && m_iCurrentClick < iMax)
		{
			if (m_ClickBase != null)
			{
				m_ClickBase.ClickRingRemove();
			}
			m_iCurrentClick++;
			if (m_iCurrentClick < iMax)
			{
				m_iCurrentClickHp += PermClickHp;
			}
		}

		bool bKO = m_iCurrentClick >= iMax;
		if (bKO)
		{
			m_iCurrentClickHp = 0;
			// Powers may prevent the KO (e.g. HeroicFortitude heals instead).
			foreach (SpecialPowerBase power in GetActiveBuffs(true))
			{
				bKO = power.ResolveKO(bKO);
			}
			// A prevented KO leaves the figure on the last click with 1 hit point, unless a power
			// has already moved the click.
			if (!bKO && m_iCurrentClick >= iMax)
			{
				m_iCurrentClick = iMax - 1;
				m_iCurrentClickHp = 1;
			}
		}

		if (!bKO)
		{
			// A lost click swaps the passive powers; damage within one click only updates the
			// ring.
			if (m_iCurrentClick != iOldClick)
			{
				OnClickChanged();
			}
			else if (m_ClickBase != null)
			{
				m_ClickBase.ClickRingShowDamage();
			}
		}
		// Runs on a KO as well, before KO itself.
		OnDamage(bFirstHit);
		if (m_debug)
		{
			Debug.Log(name + " takes " + iDmgAmt + " damage, click " + m_iCurrentClick + "/" + iMax + (bKO ? " KO" : ""));
		}
		if (bKO)
		{
			KO(goAttacker);
		}
		return bKO;
	}

	// An attack's damage after the target's damage reduction (unless penetrating).
	public bool TakeDamage(AttackInfo info)
	{
		// Reductions happen here; the int overload then spends the clicks and handles the KO.
		if (info == null || m_bDead || IsDead())
		{
			return false;
		}
		FigureBase fbAttacker = info.Attacker;
		int iDamage = info.Damage;
		// Each active buff, permanent ones included, first gets START_DEFENSE and then may change
		// the running damage in list order.
		foreach (SpecialPowerBase power in GetActiveBuffs(true))
		{
			power.CheckLifeEvent(PowerBase.LifeEvent.START_DEFENSE);
			iDamage = power.ResolveDamage(info, iDamage);
		}
		// A rule on the attacker keeps a damaging attack at 1 or more: 2 damage reduced to 0
		// becomes 1. An attack with 0 damage to begin with stays at 0.
		if (fbAttacker && info.Damage > 0 && iDamage < 1 && fbAttacker.GetBuffManager().IsRuleApplicable(info, PowerBase.Rule.CANT_REDUCE_DMG_TO_ZERO))
		{
			iDamage = 1;
		}
		// Nothing reaches the figure, and the attacker is told the hit did nothing.
		if (iDamage <= 0)
		{
			if (fbAttacker)
			{
				fbAttacker.NoDamageToTarget();
			}
			return false;
		}
		bool bKO = TakeDamage(iDamage, fbAttacker ? fbAttacker.GetGameObject() : null);
		// The attacker heals the damage left after reductions. Healing still stops at the
		// attacker's starting click.
		if (fbAttacker && !fbAttacker.IsDead() && fbAttacker.GetBuffManager().IsRuleApplicable(info, PowerBase.Rule.HEAL_ATTACK_DMG))
		{
			fbAttacker.ApplyRegen(iDamage, GetGameObject(), false);
		}
		return bKO;
	}

	// iDmgAmt is taken fTimeDelay seconds from now (e.g. once blown away by an explosion).
	public virtual void SetDamageTimer(int iDmgAmt, float fTimeDelay)
	{
		// Only the first pending amount sets the time, and later amounts land with it. 2 damage at
		// t=10 with a 1 s delay, plus 3 damage at t=10.5 with a 1 s delay, gives 5 damage at t=11.
		if (m_iTimedDamage == 0)
		{
			m_fTimedDamageTime = Time.time + fTimeDelay;
		}
		m_iTimedDamage += iDmgAmt;
	}

	// Heals hit points (the sign of iAmount is ignored), giving back clicks. Healing stops at the
	// starting click unless bIgnoreStartingClick.
	public void ApplyRegen(int iAmount, GameObject goSource, bool bIgnoreStartingClick)
	{
		// A KO sets m_bDead, so a knocked-out figure cannot heal here; Resurrect brings it back.
		if (m_bDead || iAmount == 0)
		{
			return;
		}
		int iMax = MaxClickIndex();
		// The floor is the lower of the starting click and the current click. Starting on 2 and
		// sitting on 4, healing stops at 2. Sitting on 1, the floor stays at 1.
		int iFloor = bIgnoreStartingClick ? 0 : Mathf.Min(m_iStartingClick, m_iCurrentClick);
		int iOldClick = m_iCurrentClick;
		m_iCurrentClickHp += Mathf.Abs(iAmount);
		// Hit points above PermClickHp pay for one click each. With PermClickHp 3, on click 3 with
		// 1 HP, healing 5 gives 6, then click 2 with 3; 3 is not above 3, so the loop stops. On
		// the KO index, any positive amount steps back without paying.
		while (m_iCurrentClick > iFloor && (m_iCurrentClick >= iMax ? m_iCurrentClickHp > 0 : m_iCurrentClickHp > PermClickHp))
		{
			if (m_iCurrentClick < iMax)
			{
				m_iCurrentClickHp -= PermClickHp;
			}
			m_iCurrentClick--;
		}
		// Healing beyond the floor or beyond the first click is lost.
		m_iCurrentClickHp = Mathf.Min(m_iCurrentClickHp, PermClickHp);
		if (m_iCurrentClick != iOldClick)
		{
			OnClickChanged();
			if (m_ClickBase != null)
			{
				SetupClickRing();
			}
			// Only heroes report the regained click to IngameUI.
			if (IngameUI.Instance != null && IsHero())
			{
				IngameUI.Instance.NewClick(this, false);
			}
		}
		else if (m_ClickBase != null && m_iCurrentClickHp >= PermClickHp)
		{
			m_ClickBase.ClickRingShowFull();
		}
	}

	/// <summary>
	/// An empty hook; bFirstHit is true on the first damage since spawn or Resurrect.
	/// </summary>
	protected virtual void OnDamage(bool bFirstHit)
	{
	}

	// One click of damage (debug menu); true when it knocked the figure out.
	public bool ClickUnit(GameObject goAttacker)
	{
		return TakeDamage(PermClickHp, goAttacker);
	}

	/// <summary>
	/// Passes no attacker to KO, so no figure receives bMyKill.
	/// </summary>
	protected void InstantKillMe()
	{
		if (m_bDead)
		{
			return;
		}
		m_iCurrentClick = MaxClickIndex();
		m_iCurrentClickHp = 0;
		KO(null);
	}

	// Off the board: stops, plays the death animation, tells every figure (the attacker with
	// bMyKill) and the arena. bRemoveFigure also frees its tile and click ring.
	protected virtual void KO(GameObject goAttacker, bool bRemoveFigure = true)
	{
		// m_bDead is set before anything else, so calls that come back into KO while it broadcasts
		// return at once.
		if (m_bDead)
		{
			return;
		}
		m_bDead = true;
		m_iCurrentClick = MaxClickIndex();
		m_iCurrentClickHp = 0;
		m_queuedPower = null;
		m_bInAttackAnim = false;
		m_bIsFiring = false;
		m_bNeedToApplyKnockback = false;
		StopNavMovement();
		// The death clip is not restarted when it is already playing.
		if (m_myAnimation && !string.IsNullOrEmpty(m_sDeathAnimation) && m_myAnimation[m_sDeathAnimation] != null && !m_myAnimation.IsPlaying(m_sDeathAnimation))
		{
			m_myAnimation.Play(m_sDeathAnimation, PlayMode.StopAll);
		}
		if (bRemoveFigure)
		{
			RemoveTileCenterPosition();
			RemoveClickRing();
		}
		// Gives the turn ticket back so the dead figure gets no more turns.
		if (m_bNeedsTicket && IsFigure() && GetGameState())
		{
			GetGameState().RemoveTicket(m_iMyTurnTicket);
		}

		GameObject goMe = GetGameObject();
		FigureBase fbAttacker = goAttacker ? goAttacker.GetComponent<FigureBase>() : null;
		bool bBoss = IsBoss();
		bool bFigure = IsFigure();
		if (m_debug)
		{
			Debug.Log(name + " KO by " + (goAttacker ? goAttacker.name : "nothing"));
		}
		// Scans the scene on every KO. Every other figure-type FigureBase hears of the death, and
		// the attacker's call carries bMyKill = true.
		foreach (FigureBase fb in FindObjectsOfType(typeof(FigureBase)))
		{
			if (fb && fb != this && fb.IsFigure())
			{
				fb.TargetDead(fb == fbAttacker, bBoss, goMe, bFigure);
			}
		}
		// The loop skips non-figures, so a projectile or object that dealt the blow is told
		// separately.
		if (fbAttacker && !fbAttacker.IsFigure())
		{
			fbAttacker.TargetDead(true, bBoss, goMe, bFigure);
		}
		// Spawn events, the arena and achievements count only villain figures; achievements also
		// need a known attacker.
		if (bFigure && IsVillain())
		{
			if (m_spawnEvent)
			{
				m_spawnEvent.RecordNPCDeath();
			}
			if (m_arenaManager)
			{
				m_arenaManager.RecordNPCDeath(name);
			}
			if (AchievementMgr.Instance && fbAttacker)
			{
				AchievementMgr.Instance.OnKill(bBoss, fbAttacker.IsPlayer());
			}
		}
	}

	/// <summary>
	/// An empty hook, called by KO for each other figure and for an attacker that is not a figure.
	/// </summary>
	protected virtual void TargetDead(bool bMyKill, bool bBossKilled, GameObject goDeadGameObject, bool bIsFigure)
	{
	}

	public virtual void BeingResurrected()
	{
	}

	// Back on the board at the starting click with full hit points.
	public virtual void Resurrect()
	{
		// m_bHasBeenHit is reset so the next hit counts as a first hit again. Knockback is
		// cleared, and the nav agent is turned on again.
		m_bDead = false;
		m_bHasBeenHit = false;
		m_iCurrentClick = Mathf.Clamp(m_iStartingClick, 0, MaxClickIndex() - 1);
		m_iCurrentClickHp = PermClickHp;
		m_bIsBeingKnockedBack = false;
		SetNavAgentEnable(true);
		if (m_bUseHashMap)
		{
			TakeTilePositionIfAvailable(GetPosition());
		}
		if (!m_bDontSpawnRing && IsFigure())
		{
			SetupClickRing();
		}
		// Clears whatever the buff manager still holds as passive and adds the starting click's
		// powers.
		OnClickChanged();
		if (m_myAnimation && m_myAnimation["idle01"] != null)
		{
			m_myAnimation.Play("idle01", PlayMode.StopAll);
		}
	}

	// Shows the dial under the figure; without the ring resource there is no ring.
	private void SetupClickRing()
	{
		// A figure with no clicks gets no ring.
		if (GetMaxClicks() <= 0)
		{
			return;
		}
		if (m_ClickBase == null)
		{
			m_ClickBase = new ClickBase();
		}
		m_ClickBase.ClickRingSetup(this);
		if (m_ClickBase.GetMyTransform() == null)
		{
			m_ClickBase = null;
		}
	}

	/// <summary>
	/// The ring object goes back to the resource pool, not to Destroy.
	/// </summary>
	private void RemoveClickRing()
	{
		if (m_ClickBase != null)
		{
			GameObject goRing = m_ClickBase.Destroy();
			if (goRing)
			{
				ResourceManager.ReturnToPool(goRing);
			}
			m_ClickBase = null;
		}
	}

	/// <summary>
	/// Stops moving, drops any queued power and plays the victory clip.
	/// </summary>
	public void OnVictory()
	{
		StopNavMovement();
		m_queuedPower = null;
		PlayFanfare();
	}

	/// <summary>
	/// Clears the tokens and the attack timer, so the figure starts the next phase able to act at
	/// once.
	/// </summary>
	public void StartIntermission()
	{
		StopNavMovement();
		m_queuedPower = null;
		m_fAttackTimer = 0;
		GetActionTokenManager().Clear();
	}

	public void PlayFanfare()
	{
		if (m_myAnimation && !string.IsNullOrEmpty(m_sVictoryAnimation) && m_myAnimation[m_sVictoryAnimation] != null)
		{
			m_myAnimation.Play(m_sVictoryAnimation, PlayMode.StopAll);
		}
	}

#endregion

#region Combat values

	/// <summary>
	/// Each base value is read from the current click and is 0 when there is none.
	/// </summary>
	public int GetBaseAttackValue()
	{
		ClickSetting click = GetCurrentClickSetting();
		return click != null ? click.m_AttackValue : 0;
	}

	public int GetBaseDefenseValue()
	{
		ClickSetting click = GetCurrentClickSetting();
		return click != null ? click.m_DefenseValue : 0;
	}

	public int GetBaseDamageValue()
	{
		ClickSetting click = GetCurrentClickSetting();
		return click != null ? click.m_DamageValue : 0;
	}

	public virtual float GetBaseSpeed()
	{
		ClickSetting click = GetCurrentClickSetting();
		return click != null ? click.m_Speed : 0;
	}

	/// <summary>
	/// Every active buff, permanent ones included, adjusts the value in list order. Attack and
	/// defence are not clamped and may end up below 0.
	/// </summary>
	public int GetModifiedAttack(PowerBase.Ranges eRange)
	{
		int iValue = GetBaseAttackValue();
		foreach (SpecialPowerBase power in GetActiveBuffs(true))
		{
			power.AdjustAttack(ref iValue, eRange);
		}
		return iValue;
	}

	// bAddPermBonus: include permanent upgrades (PERM_PASSIVE powers).
	public int GetModifiedDefense(PowerBase.Ranges eRange, bool bAddPermBonus = true)
	{
		int iValue = GetBaseDefenseValue();
		foreach (SpecialPowerBase power in GetActiveBuffs(bAddPermBonus))
		{
			power.AdjustDefense(ref iValue, eRange);
		}
		return iValue;
	}

	/// <summary>
	/// Unlike attack and defence, damage never goes below 0.
	/// </summary>
	public int GetModifiedDamage(PowerBase.Ranges eRange)
	{
		int iValue = GetBaseDamageValue();
		foreach (SpecialPowerBase power in GetActiveBuffs(true))
		{
			power.AdjustDamage(ref iValue, eRange);
		}
		return Mathf.Max(0, iValue);
	}

	/// <summary>
	/// Truncates toward zero: 3.7 becomes 3, and negative values become 0.
	/// </summary>
	public int GetModifiedSpeed()
	{
		return Mathf.Max(0, (int)GetModifiedSpeedValue());
	}

	/// <summary>
	/// Kept as a float for movement speed; GetModifiedSpeed rounds it down for display and rules.
	/// </summary>
	private float GetModifiedSpeedValue()
	{
		float fValue = GetBaseSpeed();
		foreach (SpecialPowerBase power in GetActiveBuffs(true))
		{
			power.AdjustSpeed(ref fValue);
		}
		return fValue;
	}

	// Tiles reachable by ranged attacks; never less than the melee range.
	public int GetModifiedRange()
	{
		// A build range of 0 (or no build) still gives 1, because of the melee floor.
		DialSettings build = CurrentBuild;
		int iValue = build != null ? build.m_range : 0;
		foreach (SpecialPowerBase power in GetActiveBuffs(true))
		{
			power.AdjustRange(ref iValue);
		}
		return Mathf.Max(GetMeleeRange(), iValue);
	}

	/// <summary>
	/// Always 1 tile, so ranged attacks start at a grid distance of 2.
	/// </summary>
	public int GetMeleeRange()
	{
		return 1;
	}

	/// <summary>
	/// Measured in grid steps from Utils.GridDistanceBetween, not in world units.
	/// </summary>
	public bool IsInRange(Vector3 vPosition)
	{
		return Utils.GridDistanceBetween(GetPosition(), vPosition) <= GetModifiedRange();
	}

	/// <summary>
	/// Token wear runs through this, so a buff that doubles the delta makes action tokens wear off
	/// twice as fast.
	/// </summary>
	public float AdjustCooldownDelta(float fDeltaTime)
	{
		foreach (SpecialPowerBase power in GetActiveBuffs(true))
		{
			power.AdjustCooldownDelta(ref fDeltaTime);
		}
		return fDeltaTime;
	}

	/// <summary>
	/// The attacker adjusts with bOutgoing true and the target with false, both on one shared
	/// multiplier that BasicAttack starts at 1.
	/// </summary>
	public void AdjustCritChance(ref float fChance, PowerBase.Ranges eRange, bool bOutgoing)
	{
		foreach (SpecialPowerBase power in GetActiveBuffs(true))
		{
			if (bOutgoing)
			{
				power.AdjustOutgoingCritChance(ref fChance, eRange);
			}
			else
			{
				power.AdjustIncomingCritChance(ref fChance, eRange);
			}
		}
	}

	public void AdjustMissChance(ref float fChance, PowerBase.Ranges eRange, bool bOutgoing)
	{
		foreach (SpecialPowerBase power in GetActiveBuffs(true))
		{
			if (bOutgoing)
			{
				power.AdjustOutgoingMissChance(ref fChance, eRange);
			}
			else
			{
				power.AdjustIncomingMissChance(ref fChance, eRange);
			}
		}
	}

	/// <summary>
	/// Each ability falls back to NORMAL when there is no current build.
	/// </summary>
	public DialSettings.SpeedAbility GetSpeedAbility()
	{
		return CurrentBuild != null ? CurrentBuild.m_speedAbility : DialSettings.SpeedAbility.NORMAL;
	}

	public DialSettings.AttackAbility GetAttackAbility()
	{
		return CurrentBuild != null ? CurrentBuild.m_attackAbility : DialSettings.AttackAbility.NORMAL;
	}

	public DialSettings.DefenseAbility GetDefenseAbility()
	{
		return CurrentBuild != null ? CurrentBuild.m_defenseAbility : DialSettings.DefenseAbility.NORMAL;
	}

	public DialSettings.DamageAbility GetDamageAbility()
	{
		return CurrentBuild != null ? CurrentBuild.m_damageAbility : DialSettings.DamageAbility.NORMAL;
	}

	public SpecialPowerBase GetSpeedPower()
	{
		ClickSetting click = GetCurrentClickSetting();
		return click != null ? click.m_SpeedPower : null;
	}

	public SpecialPowerBase GetAttackPower()
	{
		ClickSetting click = GetCurrentClickSetting();
		return click != null ? click.m_AttackPower : null;
	}

	public SpecialPowerBase GetDefensePower()
	{
		ClickSetting click = GetCurrentClickSetting();
		return click != null ? click.m_DefensePower : null;
	}

	public SpecialPowerBase GetDamagePower()
	{
		ClickSetting click = GetCurrentClickSetting();
		return click != null ? click.m_DamagePower : null;
	}

	// The speed power that fires when the figure starts to move (an activated one).
	protected SpecialPowerBase GetMovingBuff()
	{
		SpecialPowerBase power = GetSpeedPower();
		return (power && power.ActivateType == SpecialPowerBase.Type.ACTIVATED) ? power : null;
	}

	// The power used for ranged attacks, null for a melee-only figure.
	protected PowerBase GetRangedAttack()
	{
		// An attack power that is itself ranged takes priority.
		SpecialPowerBase power = GetAttackPower();
		if (power && power.IsRanged())
		{
			return power;
		}
		// Otherwise a figure with a range beyond melee uses its basic attack for ranged attacks.
		return GetModifiedRange() > GetMeleeRange() ? m_basicAttack : null;
	}

#endregion

#region Buffs and powers

	// Powers in effect on this figure (the buff manager drops them when they run out).
	private List<SpecialPowerBase> GetActiveBuffs(bool bIncludePerm)
	{
		// Entries are pruned by type: an entry stays while the buff manager holds any power of the
		// same type. Destroyed powers are removed too.
		BuffManager buffs = GetBuffManager();
		m_effects.RemoveAll(power => !power || !buffs.DoesPowerExist(power.GetType()));
		List<SpecialPowerBase> active = new List<SpecialPowerBase>(m_effects.Count);
		foreach (SpecialPowerBase power in m_effects)
		{
			// Outwitted powers are always left out, and PERM_PASSIVE ones only on request. A new
			// list is returned, so powers may change m_effects while a caller loops over it.
			if (!power.IsOutwitted && (bIncludePerm || power.ActivateType != SpecialPowerBase.Type.PERM_PASSIVE))
			{
				active.Add(power);
			}
		}
		return active;
	}

	/// <summary>
	/// A power that is not stackable replaces every entry of the same type in m_effects, and it is
	/// also registered with the buff manager.
	/// </summary>
	public void AddEffect(SpecialPowerBase power)
	{
		if (!power)
		{
			return;
		}
		if (!power.Stackable)
		{
			m_effects.RemoveAll(effect => !effect || effect.GetType() == power.GetType());
		}
		m_effects.Add(power);
		GetBuffManager().AddBuff(power);
	}

	/// <summary>
	/// Same as AddEffect.
	/// </summary>
	public void ActivateBuff(SpecialPowerBase power)
	{
		AddEffect(power);
	}

	// Without a target, a power that needs one aims at the current attack target.
	public PowerBase.AttackResult ActivatePower(SpecialPowerBase power, GameObject goTarget = null)
	{
		// Checked in order: a missing power or dead user, outwitting, a needed target, then range.
		// Each check returns its own result before Activate runs.
		if (!power || m_bDead || IsDead())
		{
			return PowerBase.AttackResult.INVALID_ATTACK;
		}
		if (power.IsOutwitted)
		{
			return PowerBase.AttackResult.POWER_OUTWITTED;
		}
		if (goTarget == null && power.NeedsTarget)
		{
			goTarget = GetAttackTarget();
			if (goTarget == null)
			{
				return PowerBase.AttackResult.NO_TARGET;
			}
		}
		if (!power.IsTargetInRange(GetGameObject(), goTarget))
		{
			return PowerBase.AttackResult.OUT_OF_RANGE;
		}
		// The player's power is one attack for the single-attack KO feat (as OrbitalPowerup's strike).
		bool bSingleAttack = IsPlayer() && AchievementMgr.Instance;
		// BeginAttack and EndAttack bracket the activation, so everything the power hits counts as
		// one attack.
		if (bSingleAttack)
		{
			AchievementMgr.Instance.BeginAttack();
		}
		PowerBase.AttackResult eResult = power.Activate(GetGameObject(), goTarget);
		if (bSingleAttack)
		{
			AchievementMgr.Instance.EndAttack();
		}
		// Only results that count as performed turn the figure, play the animation, take a token
		// (restarting the held ones) and end the wait for a turn decision.
		if (PowerBase.IsPerformResult(eResult))
		{
			if (goTarget && goTarget != GetGameObject())
			{
				RotateTowardsPosition(goTarget.transform.position);
			}
			PlayAttackAnimation(power.GetAnimation());
			GetActionTokenManager().AddToken(true);
			m_bWaitingForDecision = false;
			if (m_debug)
			{
				Debug.Log(name + " activates " + power.IconName + ": " + eResult);
			}
		}
		return eResult;
	}

	/// <summary>
	/// Stores the power and tells it that it is queued; activating it is left to other code.
	/// </summary>
	public void QueuePowerForActivation(SpecialPowerBase power)
	{
		if (!power)
		{
			return;
		}
		m_queuedPower = power;
		power.QueuedForActivation(GetGameObject());
	}

	// Moving off an adjacent enemy: the breakaway slows the figure for a while.
	protected void ApplyBreakaway()
	{
		// The component is reused when present, so a second breakaway activates the same buff
		// again.
		BreakawayBuff buff = GetComponent<BreakawayBuff>();
		if (buff == null)
		{
			buff = gameObject.AddComponent<BreakawayBuff>();
		}
		buff.Activate(GetGameObject(), null);
	}

#endregion

#region Attacks

	/// <summary>
	/// True during the attack animation or while a projectile is being prepared. The turn hand-off
	/// waits for it.
	/// </summary>
	public bool IsAttacking
	{
		get { return m_bInAttackAnim || m_bIsFiring; }
	}

	/// <summary>
	/// Same as IsAttacking.
	/// </summary>
	public bool ActuallyFiring
	{
		get { return IsAttacking; }
	}

	protected void SetFiring(bool bFiring)
	{
		m_bIsFiring = bFiring;
	}

	/// <summary>
	/// Overwrites the timer; StartAttack takes the larger value itself before calling this.
	/// </summary>
	public void SetAttackTimer(float fTime)
	{
		m_fAttackTimer = fTime;
	}

	/// <summary>
	/// The timer counts down only when this is called; Update does not call it.
	/// </summary>
	protected void UpdateAttackTimer(float fElapsed)
	{
		if (m_fAttackTimer > 0)
		{
			m_fAttackTimer = Mathf.Max(0, m_fAttackTimer - fElapsed);
		}
	}

	protected bool IsAttackTimerSet()
	{
		return m_fAttackTimer > 0;
	}

	// All action tokens taken: no attack or power until one wears off.
	public bool IsOnAttackCooldown()
	{
		return GetActionTokenManager().IsFull(m_iMaxTokens);
	}

	/// <summary>
	/// A basic attack is blocked by either the timer or full tokens. Powers check only tokens.
	/// </summary>
	protected bool IsOnBasicAttackCooldown()
	{
		return IsAttackTimerSet() || IsOnAttackCooldown();
	}

	// The two token sliders: time left on each token (0..1).
	public void GetTokenState(ref float fToken1, ref float fToken2)
	{
		fToken1 = GetActionTokenManager().GetTokenRatio(0);
		fToken2 = GetActionTokenManager().GetTokenRatio(1);
	}

	/// <summary>
	/// Returns null in this class; ActivatePower then reports NO_TARGET for powers that need a
	/// target.
	/// </summary>
	public virtual GameObject GetAttackTarget()
	{
		return null;
	}

	public virtual void SetAttackTarget(GameObject goNewTarget)
	{
	}

	protected virtual bool AllowedToChangeTarget()
	{
		return true;
	}

	public virtual void AttackAgainstMeMissed(GameObject goMyAttacker)
	{
	}

	protected virtual void NoDamageToTarget()
	{
	}

	protected virtual bool DoProjectilesFollowTarget()
	{
		return false;
	}

	// Whether this figure could attack the target now, and if not why (range, base contact,
	// line of sight, side).
	public PowerBase.AttackResult ValidateTarget(FigureBase fbTarget)
	{
		// Beyond melee distance the range checks run, and they include the melee checks first. The
		// global:: prefix is needed because this class has a method named BasicAttack, which hides
		// the static class.
		if (fbTarget == null)
		{
			return PowerBase.AttackResult.INVALID_TARGET_ENEMY;
		}
		int iDistance = Utils.GridDistanceBetween(GetPosition(), fbTarget.GetPosition());
		if (iDistance > GetMeleeRange())
		{
			return global::BasicAttack.PerformRangeChecks(this, fbTarget, iDistance, true, true);
		}
		return global::BasicAttack.PerformMeleeChecks(this, fbTarget);
	}

	// Attack value plus two dice against the target's defence; a hit deals the damage value
	// (+1 on a critical hit) at once.
	protected PowerBase.AttackResult BasicAttack(GameObject goTarget)
	{
		// The checks come in order: target, own death, target validity, cooldown. Each returns its
		// own result before the dice are rolled.
		if (goTarget == null)
		{
			return PowerBase.AttackResult.NO_TARGET;
		}
		if (m_bDead || IsDead())
		{
			return PowerBase.AttackResult.INVALID_ATTACK;
		}
		FigureBase fbTarget = goTarget.GetComponent<FigureBase>();
		PowerBase.AttackResult eResult = ValidateTarget(fbTarget);
		if (eResult != PowerBase.AttackResult.SUCCESS)
		{
			return eResult;
		}
		if (IsOnBasicAttackCooldown())
		{
			return PowerBase.AttackResult.IN_COOLDOWN;
		}

		bool bRanged = Utils.GridDistanceBetween(GetPosition(), fbTarget.GetPosition()) > GetMeleeRange();
		PowerBase.Ranges eRange = global::BasicAttack.GetRange(bRanged);
		// Every active buff hears that a ranged or close attack is starting.
		foreach (SpecialPowerBase power in GetActiveBuffs(true))
		{
			power.CheckLifeEvent(bRanged ? PowerBase.LifeEvent.START_RANGE_ATTACK : PowerBase.LifeEvent.START_CLOSE_ATTACK);
		}
		// This roll sets BasicAttack.LastRoll, which IsCrit and IsMiss read, so it has to come
		// before them.
		int iAttack = global::BasicAttack.CalculateAttackValue(this, bRanged);
		int iDefense = global::BasicAttack.CalculateDefenseValue(this, fbTarget, bRanged, true);
		// The crit check comes first, so a natural 12 hits even below the defence. With attack 7
		// against defence 17, a roll of 5 gives 12 and misses, while a roll of 12 gives 19 and is
		// a crit.
		if (global::BasicAttack.IsCrit(iAttack, iDefense, this, fbTarget, bRanged))
		{
			eResult = PowerBase.AttackResult.CRITSUCCESS;
		}
		else if (global::BasicAttack.IsMiss(iAttack, iDefense, this, fbTarget, bRanged))
		{
			eResult = PowerBase.AttackResult.MISS;
		}

		// Runs on a miss too, so a missed attack still costs a token and plays the animation.
		StartAttack(goTarget, bRanged);
		// A damage value of 2 becomes 3 on a crit. On a miss it is computed but ResolveAttack
		// never applies it.
		int iDamage = GetModifiedDamage(eRange) + (eResult == PowerBase.AttackResult.CRITSUCCESS ? 1 : 0);
		AttackInfo info = new AttackInfo(this, fbTarget, m_basicAttack, eResult, iDamage, false);
		// Passed by ref, so buffs may replace the whole AttackInfo with a penetrating one.
		GetBuffManager().AdjustMakePenetrating(ref info);
		if (m_debug)
		{
			Debug.Log(name + " attacks " + goTarget.name + ": " + iAttack + " (roll " + global::BasicAttack.LastRoll + ") vs " + iDefense + " = " + eResult);
		}
		ResolveAttack(info);
		if (eResult == PowerBase.AttackResult.CRITSUCCESS && IsPlayer())
		{
			CriticalHitObj.SendData(1);
		}
		// After a melee attack on a target that survives, the attacker steps in to boxing
		// distance.
		if (!bRanged && !fbTarget.IsDead())
		{
			MoveIntoBoxingDistance(goTarget);
		}
		return eResult;
	}

	// An area power's hit on one target (AreaAttack); bTargetAsEnemy makes the target turn on
	// this figure.
	public void ApplyAttack(FigureBase fbTarget, PowerBase power, PowerBase.AttackResult eResult, int iDamage, bool bTargetAsEnemy)
	{
		// Returns without effect for a missing or dead target.
		if (!fbTarget || fbTarget.IsDead())
		{
			return;
		}
		// Crits add 1, as in BasicAttack.
		if (eResult == PowerBase.AttackResult.CRITSUCCESS)
		{
			iDamage++;
		}
		AttackInfo info = new AttackInfo(this, fbTarget, power, eResult, iDamage, false);
		GetBuffManager().AdjustMakePenetrating(ref info);
		if (power)
		{
			// The power decides the final result, for example turning a hit into a miss.
			info.Result = power.ResolveAttackSuccess(info);
		}
		if (bTargetAsEnemy && fbTarget.AllowedToChangeTarget())
		{
			fbTarget.SetAttackTarget(GetGameObject());
		}
		ResolveAttack(info);
	}

	// Damage results hit through the power (OnHit), a basic attack hits directly and may knock
	// back; a miss tells the target.
	private void ResolveAttack(AttackInfo info)
	{
		// The damage branch covers every result that PowerBase.IsDamageResult accepts; any other
		// result is treated as a miss.
		FigureBase fbTarget = info.Target;
		if (PowerBase.IsDamageResult(info.Result))
		{
			if (info.Power && info.Power != m_basicAttack)
			{
				// Powers other than the basic attack deal their damage through OnHit, with no hit
				// effects or knockback from here.
				info.Power.OnHit(info, GetGameState(), fbTarget.GetChestPosition());
				return;
			}
			bool bKO = fbTarget.TakeDamage(info);
			if (info.Power)
			{
				info.Power.PlayHitEffects(fbTarget, bKO, info.Result);
			}
			if (!bKO)
			{
				// A surviving target is knocked back only by chance (bAlwaysKnockback is false).
				global::BasicAttack.HandleKnockback(info, false);
			}
		}
		else
		{
			if (info.Power)
			{
				info.Power.PlayHitEffects(fbTarget, false, PowerBase.AttackResult.MISS);
			}
			fbTarget.AttackAgainstMeMissed(GetGameObject());
			NoDamageToTarget();
		}
	}

	// Faces the target, plays the attack animation and takes an action token.
	private void StartAttack(GameObject goTarget, bool bRanged)
	{
		// Turns the figure toward the target before the attack plays.
		RotateTowardsPosition(goTarget.transform.position);
		string sAnim = null;
		if (m_basicAttack != null)
		{
			sAnim = m_basicAttack.GetAnimation();
		}
		if (string.IsNullOrEmpty(sAnim))
		{
			// Without a clip name from the basic attack, a default ranged or melee name is used.
			sAnim = bRanged ? "r_attack01" : "attack01";
		}
		PlayAttackAnimation(sAnim);
		GetActionTokenManager().AddToken(true);
		// A longer timer already running is kept.
		SetAttackTimer(Mathf.Max(m_fAttackTimer, ATTACK_DELAY));
		m_bEnemyAware = true;
		m_bWaitingForDecision = false;
		// The hit is already resolved when this runs; the projectile only shows it, and it is
		// skipped when the attacker is offscreen.
		if (bRanged && m_basicAttack != null && IsOnscreen)
		{
			StartCoroutine(PlayAnimThenProjectile(goTarget, null, null, m_basicAttack));
		}
	}

	/// <summary>
	/// The attack state starts even when the clip does not exist. Update then ends it after the
	/// minimum time, because m_sAttackAnim stays null.
	/// </summary>
	private void PlayAttackAnimation(string sAnim)
	{
		m_bInAttackAnim = true;
		m_fAttackAnimEnd = Time.time + MIN_ATTACK_ANIM_TIME;
		m_sAttackAnim = null;
		if (m_myAnimation && !string.IsNullOrEmpty(sAnim) && m_myAnimation[sAnim] != null)
		{
			m_myAnimation.Play(sAnim, PlayMode.StopAll);
			m_sAttackAnim = sAnim;
		}
	}

	// Plays the attack animation, then launches the power's projectile from the right hand (the
	// attack itself is already resolved; the projectile shows it).
	public IEnumerator PlayAnimThenProjectile(GameObject goTarget, string sAnim, AttackInfo info, PowerBase power)
	{
		// Firing keeps IsAttacking true, so the turn hand-off waits until the projectile is out.
		SetFiring(true);
		if (!string.IsNullOrEmpty(sAnim))
		{
			PlayAttackAnimation(sAnim);
			yield return new WaitForSeconds(MIN_ATTACK_ANIM_TIME);
		}
		string sProjectile = power != null ? power.GetProjectileName() : null;
		// Skipped if the target is gone, the attacker died during the wait, or the power has no
		// projectile.
		if (goTarget && !m_bDead && !string.IsNullOrEmpty(sProjectile))
		{
			Transform tHand = GetRightHand();
			GameObject goProjectile = ResourceManager.RequestPooledResource(sProjectile, tHand.position, false);
			Projectile_ai projectile = goProjectile ? goProjectile.GetComponent<Projectile_ai>() : null;
			if (projectile)
			{
				// The projectile comes from the pool, so it is reset before use.
				projectile.Reset();
				projectile.IsMoving = true;
				// A projectile that carries an AttackInfo is set up from that info; otherwise from
				// attacker, target and power.
				if (info != null)
				{
					projectile.Initialize(info, DoProjectilesFollowTarget(), tHand);
				}
				else
				{
					projectile.Initialize(GetGameObject(), goTarget, power, DoProjectilesFollowTarget(), tHand);
				}
			}
		}
		// Firing ends even when no projectile was launched.
		SetFiring(false);
	}

	/// <summary>
	/// Ends firing for a thrown weapon.
	/// </summary>
	public void ThrownWeaponRetreived()
	{
		SetFiring(false);
	}

	// Base contact: an opposing figure (or, with bIncludeObjects, an attackable object) in an
	// adjacent square with no wall between.
	public bool IsBased(bool bIncludeObjects = true)
	{
		// Scans every FigureBase in the scene. A dead figure or one farther than one grid step
		// cannot make base contact.
		Vector3 vPos = GetPosition();
		foreach (FigureBase fb in FindObjectsOfType(typeof(FigureBase)))
		{
			if (fb == null || fb == this || fb.IsDead() || !AreInAdjacentSquares(vPos, fb.GetPosition()))
			{
				continue;
			}
			// Other figures count when they are on the other side. Objects count only for heroes,
			// only when they are player-attackable and only with bIncludeObjects.
			bool bOpposing = fb.IsFigure() ? fb.IsHero() != IsHero() : (bIncludeObjects && fb.PlayerAttackable() && IsHero());
			if (bOpposing && !IsWallBetweenPositions(vPos, fb.GetPosition()))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Stopping also drops the queued power and the wait for a turn decision.
	/// </summary>
	public virtual void Stunned()
	{
		StopNavMovement();
		m_queuedPower = null;
		m_bWaitingForDecision = false;
	}

	// Pushed iTiles tiles along vDirection; stops before walls and occupied tiles.
	public void Knockback(Vector3 vDirection, int iTiles)
	{
		// The push is flattened to the ground plane before the checks, so a straight vertical push
		// does nothing.
		vDirection.y = 0;
		if (m_bDead || iTiles <= 0 || vDirection.sqrMagnitude == 0)
		{
			return;
		}
		vDirection.Normalize();
		Vector3 vStart = GetTileCenterPosition(GetPosition());
		Vector3 vLocation = vStart;
		// Each step is measured from the starting tile centre. With 3 tiles and a wall before the
		// second step, the figure ends one tile out; an occupied tile stops it the same way.
		for (int i = 1; i <= iTiles; i++)
		{
			Vector3 vNext = GetTileCenterPosition(vStart + vDirection * (m_fTileSize * i));
			if (IsWallBetweenPositions(vLocation, vNext) || IsTileOccupied(vNext))
			{
				break;
			}
			vLocation = vNext;
		}
		// No knockback is recorded when the push ends on the figure's own tile.
		if (GetTileCenterIndex(vLocation) == GetTileCenterIndex(GetPosition()))
		{
			return;
		}
		m_vKnockBackLocation = vLocation;
		m_vKnockBackReorientateDir = -vDirection;
		m_bNeedToApplyKnockback = true;
	}

	// A push (explosions): a loose rigidbody flies, anything else is knocked back.
	public void ApplyForce(Vector3 vForce)
	{
		// A figure with a Rigidbody is thrown by physics and does not use the tile grid.
		Rigidbody body = GetComponent<Rigidbody>();
		if (body)
		{
			body.isKinematic = false;
			body.useGravity = true;
			body.AddForce(vForce, ForceMode.Impulse);
		}
		else
		{
			// The force's size in tiles becomes the push distance: a magnitude of 6 with a tile
			// size of 2 pushes 3 tiles.
			Knockback(vForce, Mathf.RoundToInt(vForce.magnitude / m_fTileSize));
		}
	}

	/// <summary>
	/// True when either the newer start clip or the older knockback clip exists.
	/// </summary>
	protected virtual bool HaveKnockBackAnim()
	{
		return m_myAnimation && (m_myAnimation["knockback_start"] != null || (!string.IsNullOrEmpty(m_sKnockBackAnimationOld) && m_myAnimation[m_sKnockBackAnimationOld] != null));
	}

	/// <summary>
	/// Knockback moves use this speed instead of the figure's speed (see GetMoveSpeed).
	/// </summary>
	protected virtual float GetKnockBackSpeed()
	{
		return 50.0f;
	}

	/// <summary>
	/// Ends the knockback state; OnArrived calls it when a knockback move arrives.
	/// </summary>
	protected virtual bool ReachedKnockBackDestination()
	{
		m_bIsBeingKnockedBack = false;
		return true;
	}

#endregion

#region Tile grid

	/// <summary>
	/// These helpers pass through to Utils, so every figure shares one grid.
	/// </summary>
	public Vector3 GetTileCenterPosition(Vector3 vPosition)
	{
		return Utils.GetTileCenterPosition(vPosition);
	}

	public int GetTileCenterIndex(Vector3 vPosition)
	{
		return Utils.GetTileCenterIndex(vPosition);
	}

	public void GetTileIndexes(Vector3 vPosition, out int iX, out int iZ)
	{
		Utils.GetTileIndexes(vPosition, out iX, out iZ);
	}

	/// <summary>
	/// One grid step or less, so diagonal neighbours count as adjacent whenever GridDistanceBetween
	/// reports them as 1.
	/// </summary>
	public bool AreInAdjacentSquares(Vector3 vPosA, Vector3 vPosB)
	{
		return Utils.GridDistanceBetween(vPosA, vPosB) <= 1;
	}

	// A wall (an object named "wall...") between the two points at chest height.
	public bool IsWallBetweenPositions(Vector3 vPosA, Vector3 vPosB)
	{
		// Both points are raised to chest height so the ray passes over the floor.
		vPosA.y += m_fChestHeight;
		vPosB.y += m_fChestHeight;
		Vector3 vDir = vPosB - vPosA;
		RaycastHit hit;
		// Only the nearest hit is tested, and it counts as a wall only when its name starts with
		// "wall".
		return vDir.sqrMagnitude > 0 && Physics.Raycast(vPosA, vDir, out hit, vDir.magnitude, ~WALL_IGNORE_MASK)
			&& hit.transform != null && hit.transform.name.StartsWith("wall", System.StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Entries whose figure is destroyed or has moved to another tile are removed on the way.
	/// </summary>
	public FigureBase GetFigureBaseOccupyingPosition(Vector3 vPosition)
	{
		int iIndex = Utils.GetTileCenterIndex(vPosition);
		FigureBase fb;
		if (m_tileMap.TryGetValue(iIndex, out fb))
		{
			if (fb && fb.m_bHasTile && fb.m_iTileIndex == iIndex)
			{
				return fb;
			}
			m_tileMap.Remove(iIndex);
		}
		return null;
	}

	/// <summary>
	/// The figure's own tile never counts as occupied for itself.
	/// </summary>
	public bool IsTileOccupied(Vector3 vPosition)
	{
		FigureBase fb = GetFigureBaseOccupyingPosition(vPosition);
		return fb != null && fb != this;
	}

	// bCheckColliders also counts any other collider (outside iIgnoreMask) standing on the tile.
	public bool IsTileOccupied(Vector3 vPosition, bool bCheckColliders, int iIgnoreMask)
	{
		// The tile map is checked first; colliders are only a fallback.
		if (IsTileOccupied(vPosition))
		{
			return true;
		}
		if (!bCheckColliders)
		{
			return false;
		}
		Vector3 vCenter = GetTileCenterPosition(vPosition);
		vCenter.y += 1f;
		// The sphere sits one unit above the tile centre with a radius of 0.4 tiles. Colliders
		// that belong to this figure are skipped.
		foreach (Collider hit in Physics.OverlapSphere(vCenter, m_fTileSize * 0.4f, ~iIgnoreMask))
		{
			if (hit && Utils.GetParent(hit.gameObject) != GetGameObject())
			{
				return true;
			}
		}
		return false;
	}

	// Claims the tile under vPosition (and frees the one held before) unless another figure has it.
	public bool TakeTilePositionIfAvailable(Vector3 vPosition)
	{
		// With the map off, every tile counts as free and nothing is recorded.
		if (!m_bUseHashMap)
		{
			return true;
		}
		if (IsTileOccupied(vPosition))
		{
			return false;
		}
		// The old tile is released before the new one is recorded, so a figure never holds two
		// tiles.
		RemoveTileCenterPosition();
		m_iTileIndex = Utils.GetTileCenterIndex(vPosition);
		m_tileMap[m_iTileIndex] = this;
		m_bHasTile = true;
		return true;
	}

	/// <summary>
	/// The entry is removed only if it still points to this figure, so a figure that took over the
	/// tile keeps it.
	/// </summary>
	public void RemoveTileCenterPosition()
	{
		FigureBase fb;
		if (m_bHasTile && m_tileMap.TryGetValue(m_iTileIndex, out fb) && fb == this)
		{
			m_tileMap.Remove(m_iTileIndex);
		}
		m_bHasTile = false;
	}

	// Standing on hindering terrain (marked by what the figure bumped into): slower moves.
	public bool OnHinderingTerrain()
	{
		// Hindering ends on its own after HINDER_TIME, and the IGNORE_HINDERING rule cancels it.
		return Time.time < m_fHinderedUntil && !GetBuffManager().IsRuleApplicable(null, PowerBase.Rule.IGNORE_HINDERING);
	}

	/// <summary>
	/// Each call extends the hindering to HINDER_TIME from now.
	/// </summary>
	public void SetHindering()
	{
		m_fHinderedUntil = Time.time + HINDER_TIME;
	}

#endregion

#region Movement

	/// <summary>
	/// Setting it by hand does not touch the nav agent.
	/// </summary>
	public bool IsMoving
	{
		get { return m_bIsMoving; }
		set { m_bIsMoving = value; }
	}

	public Vector3 GetTargetPosition()
	{
		return m_targetPosition;
	}

	/// <summary>
	/// The figure's own position when it is not moving.
	/// </summary>
	public Vector3 GetTargetDestination()
	{
		return m_bIsMoving ? m_targetPosition : GetPosition();
	}

	/// <summary>
	/// A zero target means no destination, which is why arrival and stopping reset it to zero.
	/// </summary>
	protected bool HasDestination()
	{
		return m_bIsMoving && m_targetPosition.sqrMagnitude != 0;
	}

	public bool NavAgentEnabled()
	{
		return m_NavAgent != null && m_NavAgent.enabled;
	}

	public void SetNavAgentEnable(bool bEnable)
	{
		if (m_NavAgent != null)
		{
			m_NavAgent.enabled = bEnable;
		}
	}

	/// <summary>
	/// Stays in effect until a SetDestination made while the figure is not being knocked back.
	/// </summary>
	public void NavAgentDisableRotation()
	{
		m_bNavRotationDisabled = true;
		if (m_NavAgent != null)
		{
			m_NavAgent.updateRotation = false;
		}
	}

	// Walks to vPosition; sAnim is the animation to walk with (empty for none).
	public void SetDestination(Vector3 vPosition, string sAnim = null)
	{
		// Stores the target and starts the move; MovementUpdate does the moving and the arrival
		// check.
		m_targetPosition = vPosition;
		m_bIsMoving = true;
		m_bWaitingForDecision = false;
		// During knockback, the rotation setting is left as it is.
		if (!m_bIsBeingKnockedBack)
		{
			m_bNavRotationDisabled = false;
			if (m_NavAgent != null)
			{
				m_NavAgent.updateRotation = true;
			}
		}
		if (NavAgentEnabled())
		{
			m_NavAgent.speed = GetMoveSpeed();
			m_NavAgent.SetDestination(vPosition);
		}
		// Null means the walk clip and an empty string means no clip. No clip is played during an
		// attack animation.
		if (sAnim == null)
		{
			sAnim = m_sWalkAnimation;
		}
		if (m_myAnimation && !string.IsNullOrEmpty(sAnim) && m_myAnimation[sAnim] != null && !m_bInAttackAnim)
		{
			m_myAnimation.Play(sAnim);
		}
	}

	/// <summary>
	/// Claims the destination tile before moving, so two figures cannot head for the same tile.
	/// </summary>
	public bool SetDestinationIfAvailable(Vector3 vPosition)
	{
		if (!TakeTilePositionIfAvailable(vPosition))
		{
			return false;
		}
		SetDestination(vPosition);
		return true;
	}

	/// <summary>
	/// Also forgets the boxing target, so the figure does not turn toward it.
	/// </summary>
	public void StopNavMovement()
	{
		if (NavAgentEnabled())
		{
			m_NavAgent.ResetPath();
		}
		m_bIsMoving = false;
		m_targetPosition = Vector3.zero;
		m_goMovingToBoxingTarget = null;
	}

	/// <summary>
	/// Speed is at least 1 and is halved on hindering terrain: 8 becomes 4, and 0 becomes 1, then
	/// 0.5.
	/// </summary>
	private float GetMoveSpeed()
	{
		if (m_bIsBeingKnockedBack)
		{
			return GetKnockBackSpeed();
		}
		float fSpeed = Mathf.Max(1f, GetModifiedSpeedValue());
		return OnHinderingTerrain() ? fSpeed * 0.5f : fSpeed;
	}

	// Moves towards m_targetPosition (the nav agent walks while it is on; without it the figure is
	// moved here) and ends the move on arrival.
	public void MovementUpdate()
	{
		// Does nothing unless a move is in progress.
		if (!m_bIsMoving || m_MyTransform == null)
		{
			return;
		}
		Vector3 vPos = m_MyTransform.position;
		Vector3 vToTarget = m_targetPosition - vPos;
		float fStep = GetMoveSpeed() * Time.deltaTime;
		// With the agent on, the agent walks the path. Height is ignored for the arrival test,
		// because the agent's height may differ from the target's.
		if (NavAgentEnabled())
		{
			m_NavAgent.speed = GetMoveSpeed();
			if (m_NavAgent.destination != m_targetPosition)
			{
				m_NavAgent.SetDestination(m_targetPosition);
			}
			vToTarget.y = 0;
		}
		else if (vToTarget.magnitude > fStep)
		{
			vPos += vToTarget.normalized * fStep;
			m_MyTransform.position = vPos;
			vToTarget = m_targetPosition - vPos;
		}
		else
		{
			m_MyTransform.position = m_targetPosition;
			vToTarget = Vector3.zero;
		}

		Vector3 vFacing = vToTarget;
		vFacing.y = 0;
		// Faces along the horizontal direction of travel unless turning is blocked or a turn is in
		// progress.
		if (!m_bNavRotationDisabled && !IamRotating() && vFacing.sqrMagnitude > 0.0001f)
		{
			m_MyTransform.rotation = Quaternion.LookRotation(vFacing);
		}
		// Arrival within ARRIVE_DISTANCE ends the move.
		if (vToTarget.magnitude <= ARRIVE_DISTANCE)
		{
			OnArrived();
		}
	}

	/// <summary>
	/// Clears the move first, then ends any knockback, faces a melee target and swaps the walk clip
	/// for an idle clip.
	/// </summary>
	private void OnArrived()
	{
		m_bIsMoving = false;
		m_targetPosition = Vector3.zero;
		if (NavAgentEnabled())
		{
			m_NavAgent.ResetPath();
		}
		if (m_bIsBeingKnockedBack)
		{
			ReachedKnockBackDestination();
		}
		if (m_goMovingToBoxingTarget)
		{
			RotateTowardsPosition(m_goMovingToBoxingTarget.transform.position);
			m_goMovingToBoxingTarget = null;
		}
		if (m_myAnimation && m_myAnimation.IsPlaying(m_sWalkAnimation))
		{
			// The idle clip is chosen by m_bUseIdleRangedWeapon.
			m_myAnimation.Play(m_bUseIdleRangedWeapon ? "r_idle01" : "idle01");
		}
		// An empty hook, called after every arrival.
		CanNowMove();
	}

	// One step of the move towards vPosition.
	public void MoveToPosition(Vector3 vPosition)
	{
		// Moves the transform directly and ignores the nav agent and m_bIsMoving.
		Vector3 vToTarget = vPosition - m_MyTransform.position;
		float fStep = GetMoveSpeed() * Time.deltaTime;
		m_MyTransform.position = vToTarget.magnitude > fStep ? m_MyTransform.position + vToTarget.normalized * fStep : vPosition;
	}

	/// <summary>
	/// An empty hook, called by OnArrived.
	/// </summary>
	protected virtual void CanNowMove()
	{
	}

	/// <summary>
	/// Returning true stops MovementUpdate from turning the figure toward its target.
	/// </summary>
	protected virtual bool IamRotating()
	{
		return false;
	}

	/// <summary>
	/// Turns the figure at once, in the ground plane only; a point at the figure's own position
	/// leaves it as it was.
	/// </summary>
	public void RotateTowardsPosition(Vector3 vPosition)
	{
		Vector3 vDir = vPosition - m_MyTransform.position;
		vDir.y = 0;
		if (vDir.sqrMagnitude > 0.0001f)
		{
			m_MyTransform.rotation = Quaternion.LookRotation(vDir);
		}
	}

	/// <summary>
	/// Unlike RotateTowardsPosition, height is kept, so the figure may tilt toward a target above
	/// or below it.
	/// </summary>
	public void RotateTowardsTarget()
	{
		Vector3 vDir = m_targetPosition - m_MyTransform.position;
		if (vDir.sqrMagnitude > 0.0001f)
		{
			m_MyTransform.rotation = Quaternion.LookRotation(vDir);
		}
	}

	// Dot of the figure's facing with vDirection (1 facing it, -1 facing away).
	protected float GetMyAngleToTarget(Vector3 vDirection)
	{
		// Returns 1 when either direction is flat zero, so a figure with no clear facing counts as
		// facing its target.
		Vector3 vForward = m_MyTransform.forward;
		vForward.y = 0;
		vDirection.y = 0;
		if (vForward.sqrMagnitude == 0 || vDirection.sqrMagnitude == 0)
		{
			return 1f;
		}
		return Vector3.Dot(vForward.normalized, vDirection.normalized);
	}

	// Steps in close to a melee target (validated by ValidateNewBoxingPosition).
	protected virtual void MoveIntoBoxingDistance(GameObject goTarget, bool bPlayWalkAnim = false)
	{
		// Does nothing during knockback or another move, or for a dead figure.
		if (!goTarget || m_bIsBeingKnockedBack || m_bIsMoving || m_bDead)
		{
			return;
		}
		Vector3 vEnemyPos = goTarget.transform.position;
		Vector3 vAway = GetPosition() - vEnemyPos;
		vAway.y = 0;
		// Does nothing when the attacker is already within boxing distance plus the arrival
		// tolerance.
		if (vAway.magnitude <= BOXING_DISTANCE + ARRIVE_DISTANCE)
		{
			return;
		}
		// With the target 4 units away, the new spot is 1.6 units from the target on the line back
		// toward the attacker, at the attacker's height.
		Vector3 vNewPos = vEnemyPos + vAway.normalized * BOXING_DISTANCE;
		vNewPos.y = GetPosition().y;
		Vector3 vCompromisePos;
		if (!ValidateNewBoxingPosition(vNewPos, vEnemyPos, out vCompromisePos))
		{
			return;
		}
		// Moves only when the spot is more than the arrival tolerance away and its tile can be
		// claimed. An empty clip name means the step plays no walk animation.
		if ((vCompromisePos - GetPosition()).sqrMagnitude > ARRIVE_DISTANCE * ARRIVE_DISTANCE && TakeTilePositionIfAvailable(vCompromisePos))
		{
			SetDestination(vCompromisePos, bPlayWalkAnim ? m_sWalkAnimation : string.Empty);
			m_goMovingToBoxingTarget = goTarget;
		}
	}

	/// <summary>
	/// The base version accepts the spot as it is, as long as no wall stands between it and the
	/// enemy.
	/// </summary>
	public virtual bool ValidateNewBoxingPosition(Vector3 vNewPos, Vector3 vEnemyPos, out Vector3 vCompromisePos)
	{
		vCompromisePos = vNewPos;
		return !IsWallBetweenPositions(vEnemyPos, vNewPos);
	}

#endregion

#region Animation and body

	/// <summary>
	/// GetFigureHeight and GetHeight return the same value.
	/// </summary>
	public float GetFigureHeight()
	{
		return m_fFigureHeight;
	}

	public float GetHeight()
	{
		return m_fFigureHeight;
	}

	public float GetChestHeightOffset()
	{
		return m_fChestHeight;
	}

	/// <summary>
	/// The point that line of sight, projectiles and onscreen tests aim at.
	/// </summary>
	public Vector3 GetChestPosition()
	{
		return GetPosition() + Vector3.up * m_fChestHeight;
	}

	// A child transform by name, anywhere below the figure.
	public Transform GetFigureComponent(string sName)
	{
		foreach (Transform child in GetComponentsInChildren<Transform>())
		{
			if (child.name == sName)
			{
				return child;
			}
		}
		return null;
	}

	/// <summary>
	/// Matches common right-hand bone names without regard to case. It falls back to the figure's
	/// root, so projectiles always have a start point.
	/// </summary>
	protected Transform GetRightHand()
	{
		foreach (Transform child in GetComponentsInChildren<Transform>())
		{
			string sName = child.name.ToLowerInvariant();
			if (sName.Contains("r hand") || sName.Contains("righthand") || sName.Contains("hand_r"))
			{
				return child;
			}
		}
		return transform;
	}

	public string GetSpawnAnimationName()
	{
		return m_sSpawnAnimation;
	}

	public bool IsAnimationPlaying(string sAnim)
	{
		return m_myAnimation && !string.IsNullOrEmpty(sAnim) && m_myAnimation.IsPlaying(sAnim);
	}

	// Plays once the current animation has finished.
	protected void QueueAnim(string sAnim)
	{
		// Ignored when the clip does not exist. When nothing is playing, the clip starts at once.
		if (m_myAnimation == null || m_myAnimation[sAnim] == null)
		{
			return;
		}
		if (m_myAnimation.isPlaying)
		{
			m_sQueuedAnim = sAnim;
		}
		else
		{
			m_myAnimation.Play(sAnim);
		}
	}

	/// <summary>
	/// Drops any queued clip, so QueueAnim cannot override this one later.
	/// </summary>
	public void PlayAnimUntilDone(string sAnim, bool bStopOthers)
	{
		if (m_myAnimation == null || string.IsNullOrEmpty(sAnim) || m_myAnimation[sAnim] == null)
		{
			return;
		}
		m_sQueuedAnim = null;
		if (bStopOthers)
		{
			m_myAnimation.Play(sAnim, PlayMode.StopAll);
		}
		else
		{
			m_myAnimation.Play(sAnim);
		}
	}

#endregion
}
