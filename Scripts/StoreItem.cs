using UnityEngine;

using ie.FileIO;

/// <summary>
/// Individual store item.
/// </summary>
public class StoreItem : MonoBehaviour
{
	public UISprite		m_sprite;					// For setting the icon of the store item
	public UISprite		m_background;				// The background of the store item
	public UILabel		m_label;					// For setting the title of the store item
	public UILabel		m_cost;						// For setting the cost of the store item
	public UILabel		m_invCount;					// For setting the number of current charges of the store item
	public UILabel		m_description;				// For setting the mini description (title 1 space)
	private InventoryItem	m_item;
	private bool		m_bInit;
	
	// Use this for initialization
	private void Start ()
	{
		UICheckbox checkbox = GetComponent<UICheckbox>();
		if(checkbox != null)
		{
			// Assumes a UIGrid and a StoreScreen above this item; either missing throws here.
			checkbox.radioButtonRoot = NGUITools.FindInParents<UIGrid>(gameObject).gameObject.transform;
			checkbox.eventReceiver = NGUITools.FindInParents<StoreScreen>(gameObject).gameObject;
		}
		
		// An Item set before Start is displayed now; later sets refresh immediately via m_bInit.
		if(m_item != null)
		{
			UpdateDisplay();
		}
		
		m_bInit = true;
	}
	
	
	/// <summary>
	/// Updates the display information from the overview store.
	/// </summary>
	public void UpdateDisplay()
	{
		// Update the display if it exists.
		if(m_label != null)
		{
			m_label.text = m_item.Name;
		}
		
		if(m_cost != null)
		{
			m_cost.text = m_item.Price.ToString();
		}
		
		if(m_invCount != null)
		{
			m_invCount.text = m_item.Charges.ToString();
		}
		
		if(m_description != null)
		{
			m_description.text = m_item.Description;
		}
		
		// Unlike the labels, m_sprite is not null-checked and must be assigned.
		m_sprite.spriteName = m_item.StoreIcon;
		
		// Remove the clone for cleaner looking names
		name = m_item.Name;	
	}
	
	/// <summary>
	/// Sets/Gets the item for displaying
	/// </summary>
	public InventoryItem Item
	{
		get
		{
			return m_item;
		}
		
		set
		{
			m_item = value;
			// Before Start, the display is deferred so Start can finish wiring first.
			if(m_bInit == true)
			{
				UpdateDisplay();
			}
		}
	}
}
