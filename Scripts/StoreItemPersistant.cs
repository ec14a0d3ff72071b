/*
 * Extends a store item with ownership saved in PlayerPrefs, either as a permanent purchase flag or
 * as a temporary activation stored as the DateTime ticks of its expiry. IsBought first checks an
 * unexpired temporary activation and then the permanent flag. Keys are built from the item id,
 * prefixed with the current universe name unless that universe is DC.
 */
using System;

using UnityEngine;

public class StoreItemPersistant : StoreItemDetails
{
	protected DateTime m_availableUntilDate = DateTime.MinValue;

    public StoreItemPersistant(): base()
    {
    }

	public StoreItemPersistant(string sId, int iName, int iDesc, string sIcon, float fPrice, string sStoreIcon, bool bReal = false)
		:base(sId, iName, iDesc, sIcon, fPrice, sStoreIcon, bReal)
	{
	}

	public StoreItemPersistant(XMLNode xml):base(xml)
	{
	}
	
	public bool IsBought()
	{
		// The expiry is loaded from PlayerPrefs only while the field is still MinValue, so a
		// stored date is read once and then cached.
		if(m_availableUntilDate == DateTime.MinValue)
		{
			string dateSaved = PlayerPrefs.GetString(GetSavedDate(), string.Empty);
			if(!string.IsNullOrEmpty(dateSaved))
			{
				// Throws if the stored string isn't a whole number.
				Int64 dateIn64t = Int64.Parse(dateSaved);
				m_availableUntilDate = new DateTime(dateIn64t);
			}	
		}
		// Uses local time, the same clock SetTemporaryActivation uses to compute the expiry.
		if(m_availableUntilDate != DateTime.MinValue && DateTime.Now < m_availableUntilDate)
		{
			return true;
		}		

		string itemSavedId = GetItemSavedId();
		return PlayerPrefs.GetInt(itemSavedId, 0) > 0;
	}
	
	public void Bought() 
	{
		string itemSavedId = GetItemSavedId();
		PlayerPrefs.SetInt(itemSavedId, 1);
		PlayerPrefs.Save();
	}

    protected string GetItemSavedId()
	{
        // For id "sword", the key is "sword" in DC and "U.sword" in another universe U.
        return ((Utils.CurrentProperty == FigureInfo.UniverseType.DC) ? m_sId : Utils.CurrentProperty.ToString() + "." + m_sId);
	}

    protected string GetSavedDate()
    {
        // For example "sword.tempDate", so temporary and permanent ownership use separate keys.
        return GetItemSavedId() + ".tempDate";
    }

    public void SetTemporaryActivation(int iDays, int iHours)
    {
        // iDays 1 and iHours 12 give an expiry 36 hours from now. A second call replaces the
        // expiry instead of extending it.
        m_availableUntilDate = DateTime.Now + (new TimeSpan(iDays, iHours, 0, 0));
        PlayerPrefs.SetString(GetSavedDate(), m_availableUntilDate.Ticks.ToString());
        PlayerPrefs.Save();
    }
}
