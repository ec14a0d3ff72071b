/*
 * An activated power for both ranges with a life increment of 5. It sets the incoming crit and
 * outgoing miss chance modifiers to 0.5 and the incoming miss and outgoing crit modifiers to 2.
 * Its life starts on a close attack, a ranged attack or a defense.
 */
using UnityEngine;

public class LuckyCoin : SpecialPowerBase
{
    private void Awake()
    {
        m_range = Ranges.BOTH;
        m_activateType = SpecialPowerBase.Type.ACTIVATED;
        m_fLifeIncrement = 5f;
        m_fIncomingCritChanceMod = 0.5f;
        m_fIncomingMissChanceMod = 2f;
        m_fOutgoingCritChanceMod = 2f;
        m_fOutgoingMissChanceMod = 0.5f;

        m_bLifeStartsOnEvent = true;
        m_lifeEvents = new LifeEvent[3];
        m_lifeEvents[0] = LifeEvent.START_CLOSE_ATTACK;
        m_lifeEvents[1] = LifeEvent.START_RANGE_ATTACK;
        m_lifeEvents[2] = LifeEvent.START_DEFENSE;
    }
}
