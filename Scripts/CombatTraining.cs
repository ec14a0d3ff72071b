/*
 * A permanent passive power that sets a melee attack modifier of 2.
 */
using UnityEngine;

public class CombatTraining : SpecialPowerBase
{
    private void Awake()
    {
        m_activateType = SpecialPowerBase.Type.PERM_PASSIVE;
        m_range = Ranges.MELEE;
        m_iAttackMod = 2;
    }
}
