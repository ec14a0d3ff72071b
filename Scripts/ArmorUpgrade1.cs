/*
 * Gives a permanent passive armor buff that takes a fixed amount off each non-penetrating hit
 * while it has charges left. ResolveDamage lowers the damage and uses up one charge per hit.
 * UpdateBuff reports whether any charges remain.
 */
using UnityEngine;

public class ArmorUpgrade1 : SpecialPowerBase
{
    protected virtual void Awake()
    {
        m_activateType = SpecialPowerBase.Type.PERM_PASSIVE;
    }

    public override int ResolveDamage(AttackInfo info, int iDamage)
    {
        // Penetrating attacks and an empty charge pool pass the damage through unchanged and use
        // no charge.
        if (info.Penetrating || m_iCharges <= 0)
        {
            return iDamage;
        }
        // With the default amount of 1 and 20 charges, a 3-point hit becomes 2 and the charges
        // drop to 19.
        iDamage -= m_iUpgradeAmt;
        m_iCharges--;
        DoVisualEffect();
        return iDamage;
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
        // This runs after the decrement, so the log shows the count left after this hit.
        IngameUI.Instance.AddCombatLog( this.gameObject.name + " uses Armor Upgrade to avoid " + m_iUpgradeAmt + " damage, charges remaining: " + m_iCharges,
                                        Color.green
                                       );
    }

    private int m_iCharges = 20;
    protected int m_iUpgradeAmt = 1;
}
