using System;
using UnityEngine;

public partial class BuffManager
{
    // Whether any buff in force (not outwitted) carries the rule; attack may be null.
    public bool IsRuleApplicable(AttackInfo attack, PowerBase.Rule rule)
    {
        for (int i = 0; i < m_activeBuffs.size; i++)
        {
            SpecialPowerBase power = m_activeBuffs[i];
            if (power && !power.IsOutwitted && (power.IsPowerRuleApplicable(attack, rule) || power.IsPowerRuleApplicable(rule)))
            {
                return true;
            }
        }
        return false;
    }

    // The first active buff of exactly this power type, or null.
    public SpecialPowerBase GetBuffByType(Type powerType)
    {
        for (int i = 0; i < m_activeBuffs.size; i++)
        {
            if (m_activeBuffs[i] && m_activeBuffs[i].GetType() == powerType)
            {
                return m_activeBuffs[i];
            }
        }
        return null;
    }

    // The heal interval after every buff in force has scaled it (e.g. regeneration halves it).
    public float AdjustHealTime(float fTime)
    {
        for (int i = 0; i < m_activeBuffs.size; i++)
        {
            SpecialPowerBase power = m_activeBuffs[i];
            if (power && !power.IsOutwitted)
            {
                fTime = power.AdjustHealTime(fTime);
            }
        }
        return fTime;
    }
}
