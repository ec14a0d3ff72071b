using UnityEngine;

public class PowerBase : MonoBehaviour
{
	public enum AttackResult 
	{
		SUCCESS = 0,
		CRITSUCCESS,
		MISS,
		INVALID_TARGET_FRIENDLY, 	// can never target a friendly
		INVALID_TARGET_ENEMY,
		INVALID_ATTACK,
		OUT_OF_RANGE,
		NO_LOS,
		BASED,
		IN_COOLDOWN,
		NO_TARGET,
		POWER_OUTWITTED
	};

	public enum Ranges
	{
		MELEE = 0,
		RANGE,
		BOTH,
		ALL
	};

	public enum LifeEvent
	{
		START_CLOSE_ATTACK = 0,
		START_RANGE_ATTACK,
		START_DEFENSE
	}	

	public enum Rule
	{
		PENETRATING_DAMAGE = 0,
		GIVE_ACTION_TOKEN,
		MELEE_SECONDARY,
		RANGED_SECONDARY,
		IGNORE_BREAKAWAY,
		HEAL_NEXT_CLICK,
		IGNORE_HINDERING,
		CANT_REDUCE_DMG_TO_ZERO,
		CAN_MOD_PENETRATING,
		HAS_PLASTICITY,
		HEAL_ATTACK_DMG		
	};
	
	public string m_sTracer = "MFV/Projectiles/tracer";

	protected string m_sDisplayName;
	public Ranges m_range = Ranges.BOTH;
	public bool m_bDebug;

	protected float m_fLife = 0;							// how long the effect has been active
	protected float m_fMaxLife = 0;
	protected float m_fLifeIncrement = -1.0f;				// how long the effect lasts.  
	protected bool m_bLifeStartsOnEvent = false;			// if m_bLifeStartsOnEvent is true, the power will wait until it get's a signal to start before it counts down
	protected bool m_bLifeEventTriggered = false;
	protected LifeEvent[] m_lifeEvents;						// list of all possible events that can trigger a countdown to start	

	protected bool m_bIsClose = false;						// calculated by each power
	protected bool m_bCombine = false;
	protected float m_fCooldownModifier = 1.0f;				// normally 1, unless modified by a power

	// Buffs and Debuffs
	protected short m_iSpeedMod = 0;
	protected short m_iAttackMod = 0;
	protected short m_iDefenseMod = 0;
	protected short m_iOutDamageMod = 0;
	protected short m_iInDamageMod = 0;
	protected short m_iRangeMod = 0;
	protected float m_fFailChance = 0;
	protected float m_fAnimSpeedMod = 1.0f;
	protected float m_fIncomingCritChanceMod = 1.0f;
	protected float m_fOutgoingCritChanceMod = 1.0f;
	protected float m_fIncomingMissChanceMod = 1.0f;
	protected float m_fOutgoingMissChanceMod = 1.0f;
	public bool m_bIgnoreAdjacent = false;
	public bool m_bIgnoreHindering = false;
	public string m_sFigureAnimation = null;
	public string m_sProjectile = string.Empty;
	public bool m_bIgnoreKnockback = false;
	public bool m_bAlwaysBreakaway = false;

	protected bool m_bIgnoreIncapacitate;					// ignores several outwits
	protected bool m_bOverrideRange = false;               // for attacks which target locations not enemies (only blur)
	// for quick lookups when multiple targets
	protected GameObject[] m_currTargets;
	protected int m_iMaxTargets = 0;
	protected int m_iTargetCount = 0;

	protected ArenaManager m_arena = null;

	public EffectManager m_effectManager = new EffectManager();   // For managing all the effects of the power
	public float m_fHitEffectDuration = 2.5f;						// How long the hit effects should run

	// Outwit Effects
	private bool m_bIsOutwitted = false;					// Outwitted
	private float m_fOutwitTimer = 0.0f;					// Outwit timeout
	private float m_fOutwitEffectTime = 0.0f;				// dont want to Spam effects if an attack has multiple strikes
	private float m_fOutwitEffectTimeout = 2.0f;
	public string m_sOutwitEffect = "MFV/Particles/Powers/pwrFx_Outwit";  // Which effect to play when this power is outwitted

	public PowerBase() { }

	public bool IsOutwitted {
		get { return m_bIsOutwitted; }
		set { m_bIsOutwitted = value; }
	}

	public float OutwitTimer {
		get { return m_fOutwitTimer; }
		set { m_fOutwitTimer = value; }
	}

	public bool IsCloseAttack {
		// BOTH counts as a close attack here and also as ranged in IsRanged.
		get { return m_range == PowerBase.Ranges.MELEE || m_range == PowerBase.Ranges.BOTH; }
	}


	// Gets reinitialized every player action 
	public virtual void Reset(){
		// Clearing the trigger means an event-gated power must see its event again in each player
		// action.
		m_bLifeEventTriggered = false;
	}

	public virtual bool IsPowerRuleApplicable(AttackInfo attack, Rule rule){
		return false;
	}		

	public virtual bool IsPowerRuleApplicable(Rule rule){
		return false;
	}

	public string GetAnimation(){
		return m_sFigureAnimation;
	}
	public virtual string GetDiagonalAnimation(){
		return m_sFigureAnimation;
	}
	public string GetWeaponEffectName(){
		return m_effectManager.m_weaponEffect;
	}

	/// <summary>
	/// MISS counts as performed, since the attack still plays out, but it is not a damage result.
	/// </summary>
	public static bool IsPerformResult(AttackResult result){
		return (result == AttackResult.SUCCESS || result == AttackResult.CRITSUCCESS || result == AttackResult.MISS);
	}	

	public static bool IsDamageResult(AttackResult result){
		return (result == AttackResult.SUCCESS || result == AttackResult.CRITSUCCESS);
	}	

	// Virtual Functions

	public virtual string GetProjectileName() {
		// An explicit projectile wins. Ranged powers fall back to the tracer, and melee-only
		// powers return the empty string.
		if (m_sProjectile != string.Empty) return m_sProjectile;
		if (IsRanged())	return m_sTracer;
		return m_sProjectile;
	}

	public virtual bool RequiresLOS() {
		return true;
	}

	public virtual bool RequiresRangeCheck() {
		return true;
	}

	public virtual bool IsRanged() {
		return (m_range == Ranges.BOTH || m_range == Ranges.RANGE);
	}

	public virtual bool CanTargetFriendly() {
		return false;
	}

	public virtual bool IsValidTargetTag(string sSourceTag, string sTargetTag) {
		return sTargetTag != sSourceTag;
	}

	public bool IgnoreKnockback {
		get { return m_bIgnoreKnockback; }
	}

	public bool AlwaysBreakaway {
		get { return m_bAlwaysBreakaway; }
	}

	public bool IgnoreIncapacitate {
		get { return m_bIgnoreIncapacitate; }
	}

	public bool OverrideRange {
		get { return m_bOverrideRange; }
	}
	
	public short SpeedMod {
		get { return m_iSpeedMod; }
		set { m_iSpeedMod = value; }
	}

	public virtual AttackResult Activate(FigureBase fbAttacker, FigureBase fbTarget){
		return Activate(fbAttacker.GetGameObject(), fbTarget.GetGameObject());
	}

	public virtual AttackResult Activate(GameObject goAttacker, GameObject goTarget) {
		// The outwit check runs before any target check, so an outwitted power reports
		// POWER_OUTWITTED even when the target is missing or invalid.
		if (IsOutwitted) return AttackResult.POWER_OUTWITTED;

		if (goTarget == null) return AttackResult.INVALID_TARGET_ENEMY;
		// By default any tag different from the attacker's is a valid target, so same-tag figures
		// are rejected.
		if (!IsValidTargetTag(goAttacker.transform.tag, goTarget.transform.tag)) return AttackResult.INVALID_TARGET_ENEMY;

		int iGridDistance = Utils.GridDistanceBetween(goAttacker.transform.position, goTarget.transform.position);
		// A grid distance of 0 or 1 counts as close, so adjacent attacks never fail with
		// OUT_OF_RANGE, whatever the attacker's modified range.
		m_bIsClose = iGridDistance <= 1;
		if (!m_bIsClose) {  // dont range check close attacks ever
			FigureBase attacker = goAttacker.GetComponent<FigureBase>();
			// The range is inclusive: with a modified range of 5, a target 5 cells away passes and
			// one 6 cells away returns OUT_OF_RANGE.
			if (attacker.GetModifiedRange() < iGridDistance) {
				return AttackResult.OUT_OF_RANGE;
			}
		}

		FigureBase target = goTarget.GetComponent<FigureBase>();
		// A target without a FigureBase, or one that is dead, is rejected as INVALID_TARGET_ENEMY
		// before line of sight is traced.
		if (target == null || target.IsDead()) return AttackResult.INVALID_TARGET_ENEMY;
		int layerMask = 62982;
		// Line of sight is traced from the attacker's position to the target's chest, not to its
		// feet.
		if (!Utils.LOSBetween(goAttacker.transform.position, target.GetChestPosition(), goTarget, true, layerMask)){
			return AttackResult.NO_LOS;
		}
		return AttackResult.SUCCESS;
	}

	// goal is to re-make a call we already made to see if anything changed and we are now invalid
	// used only for attacks that take longer than the normal time for a click, when
	// animations delay the effect
	public virtual AttackResult RevalidateAttackRange(FigureBase fbAttacker, FigureBase fbTarget, bool bRanged, bool bIgnoreAdjacent = true){
		return AttackResult.SUCCESS;
	}

	public virtual bool OnHit(GameObject goAttacker, GameObject goTarget, GameState gameState, Vector3 vecPosition) {
		return false;  // means do not update power in effect list
	}

	public virtual bool OnHit(AttackInfo info, GameState gameState, Vector3 vecPosition){
		return false;
	}

	public float Duration {
		get { return m_fLifeIncrement; }
		// Setting the duration also restarts the current life at that full value.
		set { m_fLifeIncrement = value; m_fLife = m_fLifeIncrement; }
	}
	
	public float MaxLife {
		get { return m_fMaxLife; }
	}
	
	public virtual bool UpdateBuff(float fDeltatime) {
		// Returning true keeps the power in the effect list. An event-gated power stays alive and
		// does not count down until CheckLifeEvent fires.
		if (m_bLifeStartsOnEvent && !m_bLifeEventTriggered) return true;  // power hasnt started its count down yet, stay active
		// A duration of -1 marks a persistent effect that never expires here.
		if (Duration == -1) {
			return true; 	// persistent, only goes when attacker or target leaves world
		}

		m_fLife -= fDeltatime;
		// Life is clamped at zero. For example, 0.5 left with a delta of 0.8 gives 0, and the
		// method returns false.
		if (m_fLife < 0) m_fLife = 0;

		return (m_fLife > 0);
	}

	public float CurrLife {
		get { return m_fLife; }
		set { m_fLife = value; }
	}

	public float LifeLeft {
		get { return Mathf.Max(0, m_fMaxLife - m_fLife); }
	}

	public float LifeRatio {
		get { return m_fLife / m_fMaxLife; }
	}

	public bool CheckLifeEvent(LifeEvent lifeEvent){
		// Only the first matching event flips the trigger. It then stays set until Reset clears it
		// at the next player action.
		if (m_bLifeStartsOnEvent && !m_bLifeEventTriggered) {
			foreach(LifeEvent ev in m_lifeEvents){
				if (ev == lifeEvent) {
					m_bLifeEventTriggered = true;
					break;
				}
			}
		}
		// This is true for powers that are not event-gated, or once the gating event has arrived.
		return (!m_bLifeStartsOnEvent || m_bLifeEventTriggered);
	}

	public bool WaitingForActivation {
		get { return m_bLifeStartsOnEvent && !m_bLifeEventTriggered; }
		// The setter writes the trigger flag directly, so assigning true here starts the
		// countdown.
		set { m_bLifeEventTriggered = value; }
	}

	// given whether we succeeded, what was the outcome
	public AttackResult ResolveAttackSuccess(AttackInfo info) {
		if (m_fFailChance > 0) {
			// Random.value can reach 1, so a fail chance of 1 always misses and 0.25 misses about
			// a quarter of the time. This can turn a hit or a crit into a MISS, never the other
			// way round.
			if (Random.value <= m_fFailChance) return AttackResult.MISS;
		}
		return info.Result;
	}
	
	public virtual bool ResolveKO(bool bIsKO) {
		return bIsKO;
	}

	public virtual int ResolveDamage(AttackInfo info, int iDamage) {
		// Penetrating damage skips this power's reduction unless the power grants
		// CAN_MOD_PENETRATING. Otherwise damage 4 with an incoming mod of 1 becomes 3.
		if (info.Penetrating && !IsPowerRuleApplicable(info, Rule.CAN_MOD_PENETRATING)) return iDamage;
		return iDamage - m_iInDamageMod;
	}

	public void AdjustSpeed(ref float fValue) {
		fValue += m_iSpeedMod;
	}

	public virtual void AdjustAttack(ref int iValue, Ranges range) {
		// The bonus applies when either side is BOTH or both ranges match. A MELEE power does not
		// change a RANGE value, and the reverse holds too.
		if (Range == Ranges.BOTH || range == Ranges.BOTH || Range == range) {
			iValue += m_iAttackMod;
		}
	}

	public virtual void AdjustDefense(ref int iValue, Ranges range) {
		if (Range == Ranges.BOTH || range == Ranges.BOTH || Range == range) {
			iValue += m_iDefenseMod;
		}
	}

	public virtual void AdjustDamage(ref int iValue, Ranges range) {
		if (Range == Ranges.BOTH || range == Ranges.BOTH || Range == range) {
			iValue += m_iOutDamageMod;
		}
	}

	public virtual void AdjustRange(ref int iValue) {
		iValue += m_iRangeMod;
	}

	public virtual void AdjustCooldownDelta(ref float fDeltaTime) {
		// A modifier of 0.5 halves how fast the cooldown advances each frame, and 2 doubles it.
		fDeltaTime *= m_fCooldownModifier;	
	}	

	public virtual float AdjustHealTime(float fTime) {
		return fTime;
	}
	
	public virtual void AdjustAnimSpeed(ref float fSpeed, Ranges range) {
		if (Range == Ranges.BOTH || range == Ranges.BOTH || Range == range) {
			fSpeed *= m_fAnimSpeedMod;
		}
	}

	public virtual void AdjustIncomingCritChance(ref float fChance, Ranges range) {
		if (Range == Ranges.BOTH || range == Ranges.BOTH || Range == range) {
			fChance *= m_fIncomingCritChanceMod;
		}
	}

	public virtual void AdjustOutgoingCritChance(ref float fChance, Ranges range) {
		if (Range == Ranges.BOTH || range == Ranges.BOTH || Range == range) {
			fChance *= m_fOutgoingCritChanceMod;
		}
	}

	public virtual void AdjustOutgoingMissChance(ref float fChance, Ranges range) {
		if (Range == Ranges.BOTH || range == Ranges.BOTH || Range == range) {
			fChance *= m_fOutgoingMissChanceMod;
		}
	}

	public virtual void AdjustIncomingMissChance(ref float fChance, Ranges range) {
		if (Range == Ranges.BOTH || range == Ranges.BOTH || Range == range) {
			fChance *= m_fIncomingMissChanceMod;
		}
	}

	public virtual int AdjustNumTargets(int iTargets) {
		return iTargets;
	}

	public virtual FigureBase ChangeTarget(AttackInfo attack) {
		return attack.Target;
	}

	public void PlayImmediateEffects(FigureBase fbSource) {
		m_effectManager.PlayImmediateEffects(fbSource);
	}

	public void PlayActivationEffects(FigureBase fbSource) {
		m_effectManager.PlayActivationEffects(fbSource);
	}

	public void PlayHitEffects(FigureBase fbSource, bool bIsKO = false, AttackResult iResult = AttackResult.SUCCESS) {
		m_effectManager.PlayHitEffects(fbSource, bIsKO, iResult);
	}
	
	public void PlayEffect(string sEffectName, AttackInfo info, GameState gameState, Vector3 vecPosition, bool bAttachToSource = false) {
		Utils.PlayEffect(sEffectName, vecPosition, bAttachToSource, info.Target.GetGameObject().transform);
	}

	public bool Combines {
		get { return m_bCombine; }
	}

	public virtual Ranges Range {
		get { return m_range; }
	}
	
	// only one effect per target, sometimes easier to quick check different targets inside a power for this condition
	protected bool NewEffectTarget(GameObject goUnit) {
		// Only the first m_iTargetCount entries are searched, so stale entries beyond that count
		// are ignored.
		for (int a = 0; a < m_iTargetCount; a++) {
			if (m_currTargets[a] == goUnit) {
				return false;
			}
		}
		return true;
	}
	
	protected void AddEffectTarget(GameObject goUnit) {
		// Targets beyond m_iMaxTargets are silently dropped. m_currTargets must already hold at
		// least m_iMaxTargets slots.
		if (m_iTargetCount >= m_iMaxTargets) return;
		
		m_currTargets[m_iTargetCount] = goUnit;
		++m_iTargetCount;
	}

	// By default, outwitted powers dont get any additional time.  If the power is already outwitted
	// before the external outwitter tries to outwit it, the power will keep its current amount of 
	// outwit time left.  This rule can be changed by overriding in the outwitted power.
	public virtual bool SetOutwitted(float fOutwitTime) {
		// Re-outwitting an already outwitted power returns false and leaves its remaining timer
		// unchanged.
		if (m_bIsOutwitted) return false; //  keep current time
		m_fOutwitTimer = fOutwitTime;
		m_bIsOutwitted = true;
		return true;
	}

	public virtual bool UpdateOutwit(float fDeltaTime) {
		if (!IsOutwitted) return false;

		OutwitTimer -= fDeltaTime;
		// The flag clears as soon as the timer reaches zero or below, and false is returned in the
		// same call.
		if (OutwitTimer <= 0) {
			IsOutwitted = false;
			return false;
		}
		return true;
	}

	public virtual void PlayOutwitEffect(FigureBase fbTarget) {
		float fCurrTime = Time.time;
		// Plays are throttled to one per 2 seconds, so an attack with several strikes shows one
		// effect. The timestamp is recorded before the null check, so a call with a null target
		// still uses up that window.
		if (fCurrTime < m_fOutwitEffectTime + m_fOutwitEffectTimeout) return;
		m_fOutwitEffectTime = fCurrTime;

		if (fbTarget == null) return;
		Vector3 vecArchedHips = fbTarget.GetChestPosition();
		Utils.PlayEffect(m_sOutwitEffect, vecArchedHips, true, fbTarget.transform);
	}

	// Some powers cannot take one of the override type mods (cant have two inwitteds in effect)  
	// They should implement this function to tell the source to take what would have been
	// new bonus and add it to any current bonus
	public void IncreaseExistingBuffs(short iMod) {
		// Only mods that are already nonzero grow. For example, attack 2 and defense 0 with an
		// iMod of 1 become attack 3 and defense 0.
		if (m_iSpeedMod != 0) m_iSpeedMod += iMod;
		if (m_iAttackMod != 0) m_iAttackMod += iMod;
		if (m_iDefenseMod != 0) m_iDefenseMod += iMod;
		if (m_iOutDamageMod != 0) m_iOutDamageMod += iMod;
		if (m_iInDamageMod != 0) m_iInDamageMod += iMod;
		if (m_iRangeMod != 0) m_iRangeMod+= iMod;
	}

	public string DisplayName {
		get { return m_sDisplayName; }
	}

	protected ArenaManager GetArenaManager() {
		if (m_arena == null) {
			// The scene search runs only until an ArenaManager is found, and after that the cached
			// one is reused.
			m_arena =  FindObjectOfType(typeof(ArenaManager)) as ArenaManager;
		}
		return m_arena;
	}

	protected void SetStringIfNull(ref string sTargetString, string sDefaultVal) {
		// Both null and empty values are replaced by the default.
		if (sTargetString == null || sTargetString == string.Empty) {
			sTargetString = sDefaultVal;
		}
	}
}
