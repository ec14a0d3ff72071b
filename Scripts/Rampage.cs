/*
 * An activated melee power with a life increment of 30 that starts on a close attack. While it is
 * active, AdjustDamage adds a random 1 or 2 to melee damage and logs the bonus under the
 * attacker's name. Activate records the attacker for that log.
 */
using System;
using UnityEngine;

public class Rampage : SpecialPowerBase
{
    private int m_iMinDamMod = 1;
    private int m_iMaxDamMod = 3;

    private GameObject m_myGameObject;

    private void Awake()
    {
        m_activateType = SpecialPowerBase.Type.ACTIVATED;
        m_range = Ranges.MELEE;
        m_fLifeIncrement = 30f;

        m_bLifeStartsOnEvent = true;
        m_lifeEvents = new LifeEvent[1];
        m_lifeEvents[0] = LifeEvent.START_CLOSE_ATTACK;
    }

    public override PowerBase.AttackResult Activate(GameObject goAttacker, GameObject goTarget)
    {
        // Stored so AdjustDamage can name the attacker. AdjustDamage depends on Activate having
        // run first.
        m_myGameObject = goAttacker;
        return base.Activate(goAttacker, goTarget);
    }

    public override void AdjustDamage(ref int iValue, PowerBase.Ranges range)
    {
        // Only damage of this power's range, melee, is changed. Other ranges pass through.
        if (range != this.Range)
        {
            return;
        }

        // The integer Random.Range excludes its upper bound, so with 1 and 3 the bonus is 1 or 2.
        int iMod = UnityEngine.Random.Range(m_iMinDamMod, m_iMaxDamMod);
        iValue += iMod;
        DoVisualEffect(m_myGameObject, iMod);
    }

    protected void DoVisualEffect(GameObject figure, int iAmt)
    {
        IngameUI.Instance.AddCombatLog( figure.gameObject.name + " uses RAMPAGE to increase damage by " + iAmt + " points",
                                        Color.green
                                       );
    }
}
