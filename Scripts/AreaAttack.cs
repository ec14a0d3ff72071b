/*
 * Resolves an activated area power that strikes every opposing figure within a sphere around the
 * source. Activate collects colliders on the opposing layer, keeps those with the opposing tag,
 * and runs a separate hit check for each in AttemptAreaAttack. Targets that are hit and still
 * alive go to the attacker's ApplyAttack with this power. OnHit deals the damage to a struck
 * target and knocks it back unless it died. GetLayerToUse and GetTagToUse pick the opposing side
 * from the source's own layer and tag.
 */
using UnityEngine;

public class AreaAttack : SpecialPowerBase {
	public bool m_bAlwaysKnockback;
	public bool m_bDoDoubleDamage;
	public bool m_bIgnoreDefenses;
	public int	m_iAOERange	=1;
	public bool m_bRequireLOS = true;
	public bool m_bRequireRoll = true;

	public string m_sIconFileName;

	public void Awake() {
		m_activateType = Type.ACTIVATED;
		m_sIconName = m_sIconFileName;
	}

	public override AttackResult Activate(GameObject goSource, GameObject goTarget) {
		FigureBase attackerBase = goSource.GetComponent<FigureBase>();
		
		PlayActivationEffects(attackerBase);
		
		// The range in tiles becomes a world radius; for example, an m_iAOERange of 2 gives 2 ×
		// Utils.TILE_SIZE.
		float fStrikeRadius = m_iAOERange*Utils.TILE_SIZE;
		
		// This stays MISS when no collider qualifies. Otherwise the return value is the result of
		// the last target processed, not a combined result.
		AttackResult resultAttack = AttackResult.MISS;
		
		int iLayer = GetLayerToUse(goSource.layer, true);
		string sTag = GetTagToUse(goSource.tag, true);
		
		// OverlapSphere takes a layer mask, so the single layer index is shifted into its bit.
		Collider[] targetsHit = Physics.OverlapSphere(goSource.transform.position, fStrikeRadius, 1 << iLayer);
		foreach(Collider target in targetsHit) {

            if(!target.gameObject.CompareTag(sTag))
                continue;

            // The goTarget parameter is overwritten here, so every later step uses what
            // Utils.GetParent returns for the collider's object.
            goTarget = Utils.GetParent(target.gameObject);

			resultAttack = AttemptAreaAttack(goSource, goTarget);
			if(resultAttack == AttackResult.SUCCESS || resultAttack == AttackResult.CRITSUCCESS) {
				
				// A range of exactly 1 passes false for the enemy flag, and any larger range
				// passes true.
				bool bTargetAsEnemy = (m_iAOERange > 1);
				FigureBase targetBase = goTarget.GetComponent<FigureBase>();

                if (targetBase && !targetBase.IsDead()) {
                    attackerBase.ApplyAttack(targetBase, this, resultAttack, attackerBase.GetBaseDamageValue(), bTargetAsEnemy);
                }
			}
		}
		return resultAttack;
	}

	private AttackResult AttemptAreaAttack(GameObject goAttacker, GameObject goTarget) {
		FigureBase attackerBase = goAttacker.GetComponent<FigureBase>();
		FigureBase targetBase = goTarget.GetComponent<FigureBase>();
		int iDistFromTargetToSource = Utils.GridDistanceBetween(goAttacker.transform.position, goTarget.transform.position);
		
		// A target beyond the attacker's melee range counts as ranged, so it uses the range checks
		// and the ranged attack and defense values.
		bool bIsRangedAttack = iDistFromTargetToSource > attackerBase.GetMeleeRange();
        bool bRequireRoll = true;

        if (bIsRangedAttack) {
            AttackResult resultRangeChecks = BasicAttack.PerformRangeChecks(attackerBase, targetBase, iDistFromTargetToSource, m_bRequireLOS, bRequireRoll);
			// Any failed check result is returned unchanged, so Activate applies no attack to this
			// target.
			if(resultRangeChecks != AttackResult.SUCCESS)
				return resultRangeChecks;
		} else { 		
            AttackResult resultPassedChecks = BasicAttack.PerformMeleeChecks(attackerBase, targetBase);
            if(resultPassedChecks != AttackResult.SUCCESS)
                return resultPassedChecks;
        }

		//Now we actually make the attack 
        int iAttackRating = BasicAttack.CalculateAttackValue(attackerBase, bIsRangedAttack);

        bool bAddPermBonus = true;
        int iDefenseRating = BasicAttack.CalculateDefenseValue(attackerBase, targetBase, bIsRangedAttack, bAddPermBonus);

        // The crit test runs before the miss test, so a roll that would satisfy both counts as a
        // crit.
        if (BasicAttack.IsCrit(iAttackRating, iDefenseRating, attackerBase, targetBase, bIsRangedAttack)) {
            return AttackResult.CRITSUCCESS;
        } else if (BasicAttack.IsMiss(iAttackRating, iDefenseRating, attackerBase, targetBase, bIsRangedAttack)) {
            return AttackResult.MISS;
        } else {
            return AttackResult.SUCCESS;
        }
	}

	public override bool OnHit(AttackInfo info, GameState gameState, Vector3 vecPosition) {
		bool bWasDead = false;

		// Damage is dealt only when target, attacker and the attacker's GameObject all exist;
		// otherwise bWasDead stays false and the target can still be knocked back.
		if(info.Target && info.Attacker)
			bWasDead = (info.Attacker.gameObject ? info.Target.TakeDamage(info) : false);		

		PlayHitEffects(info.Target, bWasDead, AttackResult.SUCCESS);

		if(!bWasDead) {
			BasicAttack.HandleKnockback(info,m_bAlwaysKnockback);
		}

		return bWasDead;
	}
	
	
	/// <summary>
	/// Players hit the enemy layer, enemies hit the player layer, anything else hits enemies. The
	/// layer number is shifted into a bitmask before it is passed to OverlapSphere.
	/// </summary>
	private int GetLayerToUse(int iSourceLayer, bool bTargetEnemy = true) {
		switch(iSourceLayer) {
		case (int)Layers.PLAYER : 		return (int)Layers.ENEMY;
		case (int)Layers.ENEMY :		return (int)Layers.PLAYER; 
		default : 						return (int)Layers.ENEMY;
		}
	}
	
	/// <summary>
	/// Only the tag "Player" maps to "Enemy". Every other tag, including "Enemy", maps to "Player".
	/// </summary>
	private string GetTagToUse(string sSourceTag, bool bTargetEnemy = true) {  
		if(sSourceTag == "Player")
			return "Enemy"; 
		else
			return "Player";
	}
}
