/*
 * An activated power with a range modifier of 4 and a life increment of 30. Its life starts when
 * the holder begins either a close or a ranged attack.
 */
using UnityEngine;

public class DeflectorShielding : SpecialPowerBase
{
    private void Awake()
    {
        m_activateType = SpecialPowerBase.Type.ACTIVATED;
        m_fLifeIncrement = 30f;
        m_iRangeMod = 4;

        m_bLifeStartsOnEvent = true;
        m_lifeEvents = new LifeEvent[2];
        m_lifeEvents[0] = LifeEvent.START_CLOSE_ATTACK;
        m_lifeEvents[1] = LifeEvent.START_RANGE_ATTACK;
    }
}
