using System;
using UnityEngine;

public partial class BuffManager
{

    private FigureBase m_unit;
    /// <summary>
    /// Buffs that currently apply to the unit; entries can be destroyed objects, so every access
    /// checks validity first.
    /// </summary>
    private BetterList<SpecialPowerBase> m_activeBuffs;
    private bool m_bNeedLifeEventUpdate = false;	// Set to true if there is a need to update the scene every tick

    public BuffManager(FigureBase unit)
    {
        m_activeBuffs = new BetterList<SpecialPowerBase>();
        m_unit = unit;
    }

    /// <summary>
    /// Updates this instance.
    /// </summary>
    /// <param name="fDelta">F delta.</param>
    public void Update(float fDelta)
    {
        // For all active buffs
        for (int i = 0; i < m_activeBuffs.size; i++)
        {
            // Removal below decrements i so the next element, shifted into this slot, is not
            // skipped.
            SpecialPowerBase power = m_activeBuffs[i];

            // Is this power valid?
            if (!power)
            {
                continue;
            }

            // Check if we are supposed to update the outwit counter
            if (power.IsOutwitted)
            {
                // We can only update the outwit if this power is NOT supplied by the unit type
                // because we will always need a special power as default meaning resources will go waste if we update the counter every time
                if (m_unit.GetAttackPower() != power &&
                    m_unit.GetDefensePower() != power &&
                    m_unit.GetSpeedPower() != power &&
                    m_unit.GetDamagePower() != power)
                {
                    power.UpdateOutwit(fDelta);
                }
            }

            if (power.WaitingForActivation)
            {
                // Stays set once raised; nothing here clears it.
                m_bNeedLifeEventUpdate = true;	// Ask this unit to perform an animation every frame
            }

            // Actually update the amount of time remaining of this power. If it expires remove it(4 check for depleted attackpower)
            if (!power.UpdateBuff(fDelta))
            {
                // if this power comes from a item we need to remove it from the gamestate to not get permanent stat raises
                if (power.FromItem && Utils.GetGameState() != null)
                {
                    // An item buff that expires is also taken out of the inventory, otherwise the
                    // stat raise would stay permanent.
                    Utils.GetGameState().RemoveInventoryPower(power, true);
                }

                if (m_unit.m_debug)
                    Debug.Log(m_unit.gameObject.name + " Remove buff: " + power.GetType().ToString() + "(" + (m_activeBuffs.size - 1) + ")");
                m_activeBuffs.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Copies the item buffs to a target buff manager.
    /// </summary>
    /// <param name="targetBuffMgr">Target buff manager.</param>
    public void CopyItemBuffs(BuffManager targetBuffMgr)
    {
        for (int i = 0; i < m_activeBuffs.size; i++)
        {
            SpecialPowerBase power = m_activeBuffs[i];

            // Is this power valid?
            if (!power)
                continue;

            // Check if this is an item buff
            if (power.FromItem)
            {
                // add the buff to the target buffmaanger
                targetBuffMgr.AddBuff(power);
            }
        }
    }

    /// <summary>
    /// When the unit is hit by an attack we need to check all passive powers if we are going to keep them or not
    /// </summary>
    public void ClearPassiveBuffs()
    {
        for (int i = 0; i < m_activeBuffs.size; i++)
        {
            if ((m_activeBuffs[i]) && m_activeBuffs[i].ClearOnClick())
            {
                // Step back one so the element shifted into this index is still checked.
                m_activeBuffs.RemoveAt(i);
                i--;
            }
        }
    }


    /// <summary>
    /// Adds a buff to a gameobject
    /// </summary>
    /// <param name="power"></param>
    public void AddBuff(SpecialPowerBase power)
    {
        if (power)
        {
            // if the power is not stackable remove any existing instance if the power already exists
            if (!power.Stackable)
            {
                // Non-stackable powers keep only the newest instance of their type.
                RemovePowerIfExists(power.GetType());
            }

            if (power.WaitingForActivation)
            {
                m_bNeedLifeEventUpdate = true;		// Ask this unit to perform an animation every frame
            }

            m_activeBuffs.Add(power);


            if (m_unit.m_debug)
                Debug.Log(power + " added (" + power.GetType() + ") time:" + power.Duration + "(" + m_activeBuffs.size + ")");
        }
    }
    private void RemovePowerIfExists(Type powerType)
    {
        // we need to find the existing instance of this power if existing
        for (int i = 0; i < m_activeBuffs.size; i++)
        {
            if (m_activeBuffs[i] && m_activeBuffs[i].GetType() == powerType)
            {
                // remove it
                m_activeBuffs.RemoveAt(i);
                // Only the first match is removed; stacked duplicates of the type remain.
                break;
            }
        }
    }

    /// <summary>
    /// Determines if power exists on this unit.
    /// </summary>
    /// <returns><c>true</c> if power exists on this unit; otherwise, <c>false</c>.</returns>
    /// <param name="sType">Powertype.</param>
    public bool DoesPowerExist(Type sType)
    {
        // only one of this power type is permitted
        for (int i = 0; i < m_activeBuffs.size; i++)
        {
            if (m_activeBuffs[i] && m_activeBuffs[i].GetType() == sType)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Removes a buff from this instance.
    /// </summary>
    /// <param name="power">Power.</param>
    public void RemoveBuff(PowerBase power)
    {
        // Removes by type, not by instance, so any one power of the same class may go.
        RemovePowerIfExists(power.GetType());
    }


    /// <summary>
    /// Adjusts the last attack to become a penetrating one if needed
    /// </summary>
    /// <param name="attack">Attack.</param>
    public void AdjustMakePenetrating(ref AttackInfo attack)
    {
        if (IsRuleApplicable(attack, PowerBase.Rule.PENETRATING_DAMAGE))
        {
            attack.Penetrating = true;
        }
    }

    public FigureBase Unit
    {
        get
        {
            return m_unit;
        }
    }

    public void SavePermBuffs()
    {
        if (m_activeBuffs.size > 0 && Utils.GetGameState() != null)
        {
            GameSaveManager saveManager = Utils.GetGameState().GetGameSaveManager();

            for (int i = 0; i < m_activeBuffs.size; i++)
            {
                if (m_activeBuffs[i] && m_activeBuffs[i].ActivateType == SpecialPowerBase.Type.PERM_PASSIVE)
                {
                    // Only the class name is saved, so the power's state is not persisted.
                    saveManager.SaveBuff(m_activeBuffs[i].GetType().Name);
                }
            }
        }
    }
}
