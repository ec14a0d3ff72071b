/*
 * Permanent passive armor that hands non-penetrating hits to DamageReduction's logic while it has
 * charges, using up one charge per hit. It sets the base fields to a damage modifier of 2 and a 33
 * percent chance to negate. UpdateBuff reports false once the charges run out.
 */
using UnityEngine;

public class ArmorUpgrade3 : DamageReduction
{
    protected virtual void Awake()
    {
        m_activateType = SpecialPowerBase.Type.PERM_PASSIVE;
        m_iInDamageMod = 2;
        m_iChanceToNegate = 33; // percent
    }

    public override int ResolveDamage(AttackInfo info, int iDamage)
    {
        if ( info.Penetrating || m_iCharges <= 0 )
        {
            return iDamage;
        }

        // The charge is used up before the base resolves the hit, so it is spent whatever that
        // base call does with the damage.
        m_iCharges--;
        DoVisualEffect();

        return base.ResolveDamage(info, iDamage);
    }

    public override bool UpdateBuff(float fDeltatime)
    {
        if (m_iCharges <= 0)
        {
            return false;
        }
        return true;
    }

    private void DoVisualEffect()
    {
        IngameUI.Instance.AddCombatLog( this.gameObject.name + " uses Armor Upgrade to attempt Impervious, charges remaining: " + m_iCharges,
										Color.green
                                       );
    }

    private int m_iCharges = 20;
}
