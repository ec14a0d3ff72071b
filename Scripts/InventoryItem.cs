/*
 * An inventory item that a figure can use and that stores a per-item count in PlayerPrefs. The
 * count key depends on Utils.CurrentProperty, and the constructor and Save build it the same way.
 * Use attaches or reuses the named SpecialPowerBase component on the actor and activates it. On
 * success it lowers and saves the count, then sends a use event. CanUse checks the first player
 * for a non-stackable power that is already active.
 */
using System;
using UnityEngine;

public class InventoryItem : StoreItemDetails
{
    private string m_sPowerName;
    private SpecialPowerBase.Type m_activation;
    private bool m_bSingleUse;
    /// <summary>
    /// Set by Use after a successful activation and cleared by Reset. For single-use or passive
    /// items it blocks activating again.
    /// </summary>
    private bool m_bAlreadyUsed;

    /// <summary>
    /// Only set once Use has found or added a power, so it stays null until then.
    /// </summary>
    private Type m_powerType;

    ///////////////////////////////////////////////////////////
    // CONSTRUCTOR
    ///////////////////////////////////////////////////////////
    public InventoryItem(string sId, int iName, int iDesc, string sIcon, string sPower, SpecialPowerBase.Type activation, float fPrice, bool bSingleUse, string sStoreIcon)
        : base(sId, iName, iDesc, sIcon, fPrice, sStoreIcon, false)
    {
        m_sPowerName = sPower;
        m_activation = activation;
        m_bSingleUse = bSingleUse;

        // The DC property uses the plain "power." prefix, and other properties prefix the property
        // name. A missing key reads as a count of 0.
        string sDomain = "power." + sId;
        if (Utils.CurrentProperty != FigureInfo.UniverseType.DC)
        {
            sDomain = Utils.CurrentProperty.ToString() + ".power" + sId;
        }
        m_iCount = (short)PlayerPrefs.GetInt(sDomain, 0);
    }

    public void Reset()
    {
        m_bAlreadyUsed = false;
    }

    public void Save(bool bPush = true)
    {
        string sDomain = "power." + m_sId;
        if (Utils.CurrentProperty != FigureInfo.UniverseType.DC)
        {
            sDomain = Utils.CurrentProperty.ToString() + ".power" + m_sId;
        }
        PlayerPrefs.SetInt(sDomain, m_iCount);
        if (bPush)
        {
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Use an item - could be self power-up or power-up to use on another figure.
    /// </summary>
    /// <param name="actor">Player who is using the item.</param>
    /// <param name="other">Opponent, if applicable.</param>
    public SpecialPowerBase Use(FigureBase actor, FigureBase other = null)
    {
        // The power is looked up by component type name. The item only works if m_sPowerName names
        // a SpecialPowerBase subclass.
        SpecialPowerBase bSpecialPower = actor.GetComponent(m_sPowerName) as SpecialPowerBase;
        // A single-use or passive item that has already been used returns the existing power
        // without activating it again or spending a charge.
        if (m_bSingleUse || Activation == SpecialPowerBase.Type.PASSIVE)
        {
            if (m_bAlreadyUsed)
            {
                return bSpecialPower;
            }
        }

        // If an arena exists and reports the player dead, nothing is used. Without an arena this
        // check is skipped.
        ArenaManager arena = (ArenaManager)UnityEngine.Object.FindObjectOfType(typeof(ArenaManager));
        if (arena && arena.PlayerDead())
        {
            return null;
        }

        if (bSpecialPower == null)
        {
            // A first use adds the component. Marking it FromItem for passive items lets the count
            // be spent below.
            bSpecialPower = actor.gameObject.AddComponent(m_sPowerName) as SpecialPowerBase;
            if (Activation == SpecialPowerBase.Type.PASSIVE)
            {
                bSpecialPower.FromItem = true;
            }
        }
        else
        {
            // A reused component is reset first. A non-stackable passive that the buff manager
            // already holds is then refused, and no charge is spent.
            bSpecialPower.Reset();
            if (!bSpecialPower.m_bStackable && Activation == SpecialPowerBase.Type.PASSIVE && actor.GetBuffManager().DoesPowerExist(bSpecialPower.GetType()))
            {
                return null;
            }
        }

        if (bSpecialPower != null)
        {
            m_powerType = bSpecialPower.GetType();

            // A failed activation returns null before m_bAlreadyUsed or the count changes, so the
            // charge is kept.
            if (bSpecialPower.Activate(actor.gameObject, other == null ? null : other.gameObject) != PowerBase.AttackResult.SUCCESS)
            {
                return null;
            }

            m_bAlreadyUsed = true;
            // The count never goes below zero here. Passive powers not added by an item still
            // activate but spend no charge.
            if (m_iCount > 0)
            {
                if (bSpecialPower.m_bFromItem || Activation != SpecialPowerBase.Type.PASSIVE)
                {
                    m_iCount--;
                    // Save with the default push writes PlayerPrefs to disk after every use.
                    Save();
                }
            }

            // The use event is sent even when no charge was spent.
            UseInventoryObj.SendData(m_sId, 1);
        }
        else
        {
            Debug.LogWarning("InventoryItem::Use() Bad Item? " + m_sPowerName);
        }

        return bSpecialPower;
    }

    public bool CanUse()
    {
        // Only the first entry of the players array is checked. A null array means the item cannot
        // be used.
        GameObject[] lCharacters = Utils.GetPlayers();
        if (lCharacters == null)
        {
            return false;
        }

        FigureBase actor = lCharacters[0].GetComponent<FigureBase>();
        SpecialPowerBase power = actor.GetComponent(m_sPowerName) as SpecialPowerBase;
        // With no component yet there is nothing to stack against, so the item is usable.
        if (power == null)
        {
            return true;
        }
        else if (!power.m_bStackable && actor.GetBuffManager().DoesPowerExist(power.GetType()))
        {
            return false;
        }

        return true;
    }

    public Type PowerType
    {
        get { return m_powerType; }
    }

    public SpecialPowerBase.Type Activation
    {
        get { return m_activation; }
    }

    public bool SingleUse
    {
        get { return m_bSingleUse; }
    }

    public string PowerName
    {
        get { return m_sPowerName; }
    }

    /// <summary>
    /// Availability comes only from the stored count, not from m_bAlreadyUsed.
    /// </summary>
    public bool IsAvailable()
    {
        return (m_iCount > 0);
    }

    public void AddCharges(int iDelta)
    {
        // The delta is cast to short, so values beyond the short range wrap before they are added.
        // Nothing is saved here.
        m_iCount += (short)iDelta;
    }
}
