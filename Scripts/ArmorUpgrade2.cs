/*
 * Armor upgrade that behaves like ArmorUpgrade1 but absorbs 2 damage per charge.
 */
using UnityEngine;

public class ArmorUpgrade2 : ArmorUpgrade1
{
    protected override void Awake()
    {
        // The amount is set before the base setup, which only sets the activation type.
        m_iUpgradeAmt = 2;
        base.Awake();
    }
}
