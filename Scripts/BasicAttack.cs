using UnityEngine;

/// <summary>
/// The dial combat rules. An attack rolls two six-sided dice and adds the attack value; it hits
/// when that reaches the target's defence value. A natural 12 is a critical hit (it hits whatever
/// the defence, +1 damage), a natural 2 always misses. Crit and miss chance modifiers of powers
/// raise or lower those odds.
/// </summary>
public static class BasicAttack
{
	// Odds of a natural 12 (or 2) on two dice.
	private const float NATURAL_CHANCE = 1f / 36f;
	private const int LOS_IGNORE_MASK = (int)Layers.PLAYER_QUERY;
	private static int m_iLastRoll = 7;

	// The dice total of the last CalculateAttackValue, read by IsCrit and IsMiss.
	public static int LastRoll
	{
		get { return m_iLastRoll; }
	}

	public static PowerBase.Ranges GetRange(bool bRanged)
	{
		return bRanged ? PowerBase.Ranges.RANGE : PowerBase.Ranges.MELEE;
	}

	// Range, base contact (no ranged attacks while adjacent to an enemy, unless sharpshooter) and
	// line of sight to the target's chest.
	public static PowerBase.AttackResult PerformRangeChecks(FigureBase fbAttacker, FigureBase fbTarget, int iDistance, bool bRequireLOS, bool bRequireRoll)
	{
		PowerBase.AttackResult eResult = PerformMeleeChecks(fbAttacker, fbTarget);
		if (eResult != PowerBase.AttackResult.SUCCESS)
		{
			return eResult;
		}
		if (iDistance > fbAttacker.GetModifiedRange())
		{
			return PowerBase.AttackResult.OUT_OF_RANGE;
		}
		if (fbAttacker.GetAttackAbility() != DialSettings.AttackAbility.SHARPSHOOTER && fbAttacker.IsBased())
		{
			return PowerBase.AttackResult.BASED;
		}
		if (bRequireLOS && !Utils.LOSBetween(fbAttacker.GetChestPosition(), fbTarget.GetChestPosition(), fbTarget.GetGameObject(), true, LOS_IGNORE_MASK))
		{
			return PowerBase.AttackResult.NO_LOS;
		}
		return PowerBase.AttackResult.SUCCESS;
	}

	// A live target on the other side, not behind a wall.
	public static PowerBase.AttackResult PerformMeleeChecks(FigureBase fbAttacker, FigureBase fbTarget)
	{
		if (fbAttacker == null || fbAttacker.IsDead())
		{
			return PowerBase.AttackResult.INVALID_ATTACK;
		}
		if (fbTarget == null || fbTarget.IsDead() || fbTarget == fbAttacker)
		{
			return PowerBase.AttackResult.INVALID_TARGET_ENEMY;
		}
		if (fbTarget.IsFigure() && fbAttacker.IsHero() == fbTarget.IsHero())
		{
			return PowerBase.AttackResult.INVALID_TARGET_FRIENDLY;
		}
		if (fbAttacker.IsHero() && !fbTarget.PlayerAttackable())
		{
			return PowerBase.AttackResult.INVALID_TARGET_ENEMY;
		}
		if (fbAttacker.IsWallBetweenPositions(fbAttacker.GetPosition(), fbTarget.GetPosition()))
		{
			return PowerBase.AttackResult.NO_LOS;
		}
		return PowerBase.AttackResult.SUCCESS;
	}

	// Modified attack value plus the roll of two dice.
	public static int CalculateAttackValue(FigureBase fbAttacker, bool bRanged)
	{
		m_iLastRoll = UnityEngine.Random.Range(1, 7) + UnityEngine.Random.Range(1, 7);
		return fbAttacker.GetModifiedAttack(GetRange(bRanged)) + m_iLastRoll;
	}

	// bAddPermBonus adds the target's permanent upgrades (PERM_PASSIVE powers).
	public static int CalculateDefenseValue(FigureBase fbAttacker, FigureBase fbTarget, bool bRanged, bool bAddPermBonus)
	{
		return fbTarget.GetModifiedDefense(GetRange(bRanged), bAddPermBonus);
	}

	public static bool IsCrit(int iAttack, int iDefense, FigureBase fbAttacker, FigureBase fbTarget, bool bRanged)
	{
		float fMod = 1f;
		fbAttacker.AdjustCritChance(ref fMod, GetRange(bRanged), true);
		fbTarget.AdjustCritChance(ref fMod, GetRange(bRanged), false);
		return Chance(m_iLastRoll == 12, fMod);
	}

	public static bool IsMiss(int iAttack, int iDefense, FigureBase fbAttacker, FigureBase fbTarget, bool bRanged)
	{
		float fMod = 1f;
		fbAttacker.AdjustMissChance(ref fMod, GetRange(bRanged), true);
		fbTarget.AdjustMissChance(ref fMod, GetRange(bRanged), false);
		return iAttack < iDefense || Chance(m_iLastRoll == 2, fMod);
	}

	// A natural result whose odds are scaled by fMod: below 1 it may be cancelled, above 1 other
	// rolls may count too. Random is only drawn when fMod is not 1.
	private static bool Chance(bool bNatural, float fMod)
	{
		if (Mathf.Approximately(fMod, 1f))
		{
			return bNatural;
		}
		if (fMod < 1f)
		{
			return bNatural && UnityEngine.Random.value < fMod;
		}
		return bNatural || UnityEngine.Random.value < (fMod - 1f) * NATURAL_CHANCE / (1f - NATURAL_CHANCE);
	}

	// A surviving target is knocked back (one tile per point of damage, at most 3; bosses 1) when
	// the power always knocks back or the target's knockback chance comes up.
	public static void HandleKnockback(AttackInfo info, bool bAlwaysKnockback)
	{
		if (info == null || info.Attacker == null || info.Target == null || info.Target.IsDead())
		{
			return;
		}
		if (info.Power != null && info.Power.IgnoreKnockback)
		{
			return;
		}
		if (!bAlwaysKnockback && (info.Target.MyChanceToBeKB <= 0f || UnityEngine.Random.value >= info.Target.MyChanceToBeKB))
		{
			return;
		}
		int iTiles = info.Target.IsBoss() ? 1 : Mathf.Clamp(info.Damage, 1, 3);
		info.Target.Knockback(info.Target.GetPosition() - info.Attacker.GetPosition(), iTiles);
	}
}
