/*
 * Holds the item bound to one popup button and whether its buff is active, both set by
 * InventoryPopup.
 */
using UnityEngine;

public class InventoryPopupItem : MonoBehaviour
{
	public InventoryItem Item 
	{
		get {return m_item;}
		set {m_item = value;}
	}
	
	public bool IsActive 
	{
		get {return m_bIsActive;}
		set {m_bIsActive = value;}
	}
	
	protected InventoryItem m_item;
	protected bool m_bIsActive;
}
