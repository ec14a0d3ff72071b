/*
Class for managing the backend of the store
*/
using UnityEngine;
using System.Collections.Generic;



[AddComponentMenu("TordeRio Elite/Inventory/Store Inventory")]
public class StoreInventory {

    /// <summary>
    /// Name of the localized string table loaded in Initialize.
    /// </summary>
    public const string STRINGS = "inventory";
    /// <summary>
    /// Null until Initialize runs. GetItems and GetInventoryItemByClassName initialize on demand;
    /// the other readers do not.
    /// </summary>
    private static List<InventoryItem> m_items = null;

    public static void Initialize()
    {
        Localizer.LoadStrings(STRINGS, "strings");

        // Each call rebuilds the list and discards earlier items. The add order is the store order
        // used by GetItemAtIndex, nine items in all.
        m_items = new List<InventoryItem>();

        m_items.Add(GetItemByClassName("MedkitItem"));
        m_items.Add(GetItemByClassName("ReviveItem"));
        m_items.Add(GetItemByClassName("CombatTraining"));
        m_items.Add(GetItemByClassName("SelfDefenseTraining"));
        m_items.Add(GetItemByClassName("TargetPractice"));
        m_items.Add(GetItemByClassName("UpgradedWeaponry"));
        m_items.Add(GetItemByClassName("OrbitalStrikeComm"));
        m_items.Add(GetItemByClassName("StunGrenade"));
        m_items.Add(GetItemByClassName("HeroicFortitude"));
    }

    public static InventoryItem GetItemAtIndex(int iIndex)
    {
        if (m_items == null)
        {
            return null;
        }
        // Out-of-range indexes clamp to the ends: with nine items, -2 gives item 0 and 12 gives
        // item 8.
        if( iIndex < 0)
        {
            iIndex = 0;
        }
        else if( iIndex >= m_items.Count )
        {
            iIndex = m_items.Count - 1;
        }
        return m_items[iIndex];
    }

    public static InventoryItem[] GetItems()
    {
        if (m_items == null)
        {
            Initialize();
        }

        // Returns a fresh array, so changing it does not change the store list.
        return m_items.ToArray();
    }

    public static InventoryItem GetItem(string sId)
    {
        // Matches on Id. If nothing matches, the result is null.
        foreach (InventoryItem item in m_items)
        {
            if (item.Id == sId)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Reports zero before Initialize instead of reading the null list.
    /// </summary>
    public static int ItemCount
    {
        get 
        { 
            if(m_items != null)
            {
                return m_items.Count;
            }
            return 0;
        }
    }
	
	/// <summary>
	/// Searches only the items Initialize put in the store, matching on PowerName rather than Id.
	/// </summary>
	public static InventoryItem GetInventoryItemByClassName(string sClassName)
	{
        InventoryItem[] items = GetItems();

        foreach (InventoryItem item in items)
        {
			if (item.PowerName == sClassName)
			{
				return item;
			}
		}
        return null;
	}
	
    /// <summary>
    /// Builds a new item on every call and knows more class names than Initialize puts in the
    /// store. Unknown names give null.
    /// </summary>
    public static InventoryItem GetItemByClassName(string sClassName)
    {
		// Every item built here gets this flag as false.
		bool bPlayback = false;
        switch (sClassName)
        {
            case "MedkitItem":
			return new InventoryItem("item1", 0, 5, "equipment_MedKit", "MedkitItem", SpecialPowerBase.Type.ACTIVATED, 15.0f, bPlayback, "equipment_MedKit");
            case "CombatTraining":
			return new InventoryItem("item2", 1, 6, "equipment_CombatTraining", "CombatTraining", SpecialPowerBase.Type.PASSIVE, 10.0f, bPlayback, "equipment_CombatTraining");
            case "SelfDefenseTraining":
			return new InventoryItem("item3", 2, 7, "equipment_SelfDefenceTraining", "SelfDefenseTraining", SpecialPowerBase.Type.PASSIVE, 10.0f, bPlayback, "equipment_SelfDefenceTraining");
            case "TargetPractice":
			return new InventoryItem("item4", 3, 8, "equipment_TargetPractice", "TargetPractice", SpecialPowerBase.Type.PASSIVE, 10.0f, bPlayback, "equipment_TargetPractice");
            case "UpgradedWeaponry":
			return new InventoryItem("item5", 4, 9, "equipment_UpgradedWeaponry", "UpgradedWeaponry", SpecialPowerBase.Type.PASSIVE, 20.0f, bPlayback, "equipment_UpgradedWeaponry");
            case "OrbitalStrikeComm":
			return new InventoryItem("item6", 10, 11, "equipment_OrbitalStrike", "OrbitalStrikeComm", SpecialPowerBase.Type.ACTIVATED, 25.0f, bPlayback, "equipment_OrbitalStrike");
            case "StunGrenade":
			return new InventoryItem("item7", 12, 13, "equipment_StunGrenade", "StunGrenade", SpecialPowerBase.Type.ACTIVATED, 10.0f, bPlayback, "equipment_StunGrenade");
            // Apart from HeroicFortitude, the names from here through LuckyCoin are not added by
            // Initialize, so store lookups will not find them.
            case "RocketBoots":
			return new InventoryItem("item8", 14, 15, "equipment_RocketBoots", "RocketBoots", SpecialPowerBase.Type.ACTIVATED, 500.0f, bPlayback, "equipment_RocketBoots");
            case "Rampage":
			return new InventoryItem("item9", 16, 17, "equipment_Rampage", "Rampage", SpecialPowerBase.Type.ACTIVATED, 800.0f, bPlayback, "equipment_Rampage");
            case "TargetLock":
			return new InventoryItem("item10", 18, 19, "equipment_TargetLock", "TargetLock", SpecialPowerBase.Type.ACTIVATED, 1000.0f, bPlayback, "equipment_TargetLock");
            case "DeflectorShielding":
			return new InventoryItem("item11", 20, 21, "equipment_DeflectorShielding", "DeflectorShielding", SpecialPowerBase.Type.ACTIVATED, 100.0f, bPlayback, "equipment_DeflectorShielding");
            case "ArmorUpgrade1":
			return new InventoryItem("item12", 22, 23, "equipment_Armor1", "ArmorUpgrade1", SpecialPowerBase.Type.PASSIVE, 200.0f, bPlayback, "equipment_Armor1");
            case "ArmorUpgrade2":
			return new InventoryItem("item13", 24, 25, "equipment_Armor2", "ArmorUpgrade2", SpecialPowerBase.Type.PASSIVE, 500.0f, bPlayback, "equipment_Armor2");
            case "ArmorUpgrade3":
			return new InventoryItem("item14", 26, 27, "equipment_Armor3", "ArmorUpgrade3", SpecialPowerBase.Type.PASSIVE, 800.0f, bPlayback, "equipment_Armor3");
			case "HeroicFortitude":
			return new InventoryItem("item15", 30, 31, "equipment_HeroicFortitude", "HeroicFortitude", SpecialPowerBase.Type.PASSIVE, 20.0f, bPlayback, "equipment_HeroicFortitude");
			case "LuckyCoin":
			return new InventoryItem("item16", 28, 29, "equipment_LuckyCoin", "LuckyCoin", SpecialPowerBase.Type.ACTIVATED, 20.0f, bPlayback, "equipment_LuckyCoin");
            case "ReviveItem":
                return new InventoryItem("item17", 53, 54, "equipment_Revive", "ReviveItem", SpecialPowerBase.Type.ACTIVATED, 30.0f, bPlayback, "equipment_Revive");
            default:
                return null;
        }
        
    }
}
