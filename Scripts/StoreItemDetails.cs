/*
 * Describes one store item: id, localized name and description, icon names and price, filled from
 * constructor arguments or an XML node. Once a platform StoreProduct is assigned through Product,
 * Name, Description and DisplayPrice come from that product instead, and the item counts as real
 * money.
 */
using UnityEngine;

public class StoreItemDetails
{
	protected string m_sId;
	protected LocalizedString m_sName;
	protected LocalizedString m_sDescription;
	protected string m_sIcon;
	protected float m_fPrice;
	protected string m_sStoreIcon;
	protected StoreProduct m_product;
	protected string m_displayPrice;
	protected bool m_bIsRealMoney = false;

    /// <summary>
    /// Returned by Charges. It starts at -1.
    /// </summary>
    protected short m_iCount = -1;

	public StoreItemDetails()
	{
	}

	/// <summary>
	/// iName and iDesc are indices into the "inventory" localization table.
	/// </summary>
	public StoreItemDetails(string sId, int iName, int iDesc, string sIcon, float fPrice, string sStoreIcon, bool bReal = false)
	{
		m_sId = sId;
		m_fPrice = fPrice;
		m_sIcon = sIcon;
		m_sStoreIcon = sStoreIcon;

		m_bIsRealMoney = bReal;

		m_sName = Localizer.GetString("inventory",iName);
		m_sDescription = Localizer.GetString("inventory",iDesc);
	}

	public StoreItemDetails(XMLNode xml)
	{
		m_sId = xml.GetValue("@id");
		m_sName = Localizer.GetString("inventory",int.Parse(xml.GetValue("name>0>_text")));
		m_sDescription = Localizer.GetString("inventory",int.Parse(xml.GetValue("desc>0>_text")));
		m_fPrice = float.Parse(xml.GetValue("price>0>_text"));
		m_sIcon = xml.GetValue("gameicon>0>_text");
		m_sStoreIcon = xml.GetValue("storeicon>0>_text");
	}

	public void ReadXML(XMLNode xml)
	{
		m_sId = xml.GetValue("@id");
		m_sName = Localizer.GetString("inventory",int.Parse(xml.GetValue("name>0>_text")));
		m_sDescription = Localizer.GetString("inventory",int.Parse(xml.GetValue("desc>0>_text")));
		m_fPrice = float.Parse(xml.GetValue("price>0>_text"));
		m_sIcon = xml.GetValue("gameicon>0>_text");
		m_sStoreIcon = xml.GetValue("storeicon>0>_text");
		// Resets the real-money flag but keeps any attached product, so Name would still come from
		// that product.
		m_bIsRealMoney = false;
	}

	public string Name
	{
		get 
		{
			// The store product's title takes priority over the localized name.
			if (m_product != null)
			{
				return m_product.title;
			}
			return m_sName.GetCurrentLocalization();
		}

	}


	public string Description
	{
		get
		{
			if (m_product != null)
			{
				return m_product.description;
			}
			return m_sDescription.GetCurrentLocalization();
		}

	}

	public int Charges
	{
		get
		{
			return m_iCount;
		}
	}

	public string Icon
	{
		get { return m_sIcon; }
	}

	public string StoreIcon
	{
		get { return m_sStoreIcon; }
	}

	public float Price
	{
		get 
		{
			if (m_product != null)
			{
				return m_fPrice;
			}
			return m_fPrice;
		}
	}

	public string DisplayPrice
	{
		get 
		{
			if (m_product != null)
			{
				// Uses the product's price string. Without a product, the float is formatted with
				// ToString, so 4.99 becomes "4.99".
				return m_product.price;
			}
			return m_fPrice.ToString();
		}
	}

	public bool RealMoney
	{
		get { return m_bIsRealMoney; }
	}

	public string Id
	{
		get { return m_sId; }
	}

	public StoreProduct Product
	{
		get { return m_product; }
		set 
		{
			m_product = value;
			// Marks the item as real money even when the assigned value is null.
			m_bIsRealMoney = true;
		}
	}
}
