/*
 * Builds a horizontally scrolling power-up store sized to the screen width, with a details panel
 * that slides in from the right when an item is picked. Start lays out the panels, back button,
 * currency label and stretched backgrounds for the current width, then adds one row per inventory
 * item. Row buttons send ItemSelected to this screen, which fills the details panel and remembers
 * the selection that BuySelected charges for.
 */
using UnityEngine;

public class MultiscrollStore : MenuScreen {
	public UIAtlas m_atlasMaster;
	
	public UIAtlas m_atlasSD;
	public UIAtlas m_atlasHD;
	
	
	public UIPanel m_mainScrollPanel;
	public UILabel m_glory;

	public StoreItem m_fullDetailItem;
	public UIPanel m_mainStorePanel;

	public GameObject m_sectionItemPrefab;
	public GameObject m_storeItemPrefab;

	public GameObject[] m_scaleToWidth;

	/// <summary>
	/// Cached currency balance, refreshed only through UpdateMoney; BuySelected compares prices
	/// against it.
	/// </summary>
	private int m_iSoftMoney;

	private Vector3 m_detailsClosedPos;
	private Vector3 m_detailsOpenPos;
	public float m_detailsOpenForce = 50.0f;

	private static float SLIDE_RANGE = 517.0f;

	private float m_fScreenWidth;

	InventoryItem m_selectedItem = null;
	StoreItem m_selectedStoreItem = null;

	void Start()
	{
		UpdateMoney();
		
		// Width in UI units for a fixed height of 768; a ratio of 4/3 gives 1024.
		m_fScreenWidth = 768.0f * Utils.ScreenRatio ();

		m_fullDetailItem.transform.localPosition = new Vector3((m_fScreenWidth * 0.5f), m_fullDetailItem.transform.localPosition.y, m_fullDetailItem.transform.localPosition.z);
		m_detailsClosedPos = m_fullDetailItem.transform.localPosition;
		m_detailsOpenPos = m_detailsClosedPos;
		// The open position is SLIDE_RANGE units left of the closed position at the right edge.
		m_detailsOpenPos.x -= SLIDE_RANGE;

		m_mainScrollPanel.clipRange = new Vector4(m_mainScrollPanel.clipRange.x, m_mainScrollPanel.clipRange.y,m_fScreenWidth, m_mainScrollPanel.clipRange.w);
		
		Vector3 backPos = m_mainStorePanel.GetComponentInChildren<UIButton>().transform.localPosition;
		// Keeps the button's offset from the left edge equal to its old offset from x = -512; an
		// old x of -480 with width 1136 becomes -568 + 32 = -536.
		backPos.x = -(m_fScreenWidth * 0.5f) - (-512.0f - backPos.x);
		m_mainStorePanel.GetComponentInChildren<UIButton>().transform.localPosition = backPos;

		
		backPos = m_glory.transform.localPosition;
		backPos.x = (m_fScreenWidth * 0.5f) - 20.0f;
		m_glory.transform.localPosition = backPos;

		foreach(GameObject obj in m_scaleToWidth)
		{
			// Stretched 5 units wider than the screen.
			obj.transform.localScale = new Vector3((m_fScreenWidth + 5.0f), obj.transform.localScale.y, obj.transform.localScale.z);
		}
		
		PopulatePowerups();
	}
	
	private void Update()
	{
	}
	
	//
	// Functions for updating money
	//
	protected void UpdateMoney()
	{
		m_iSoftMoney = CurrencyManager.GetSoftMoney();
		
		m_glory.text = "You Have: "+m_iSoftMoney+" Glory";
	}


	protected void PopulatePowerups()
	{
		GameObject k = NGUITools.AddChild(m_mainScrollPanel.gameObject,m_sectionItemPrefab);
		StoreSubpanel powerSub = k.GetComponent<StoreSubpanel>();
		UIGrid grid = powerSub.Grid;

		powerSub.Title = "Power-Ups";
		powerSub.Width = m_fScreenWidth;
		
		InventoryItem[] pups = StoreInventory.GetItems();
		GameObject item;
		StoreItem storeItem;
		
		foreach(InventoryItem curItem in pups)
		{
			item = NGUITools.AddChild(grid.gameObject,m_storeItemPrefab);
			storeItem = item.GetComponent<StoreItem>();
			storeItem.Item = curItem;
			
			// Rows can drag both their own subpanel and the main scroll panel.
			UIDragPanelContentsMulti dragContent = item.GetComponent<UIDragPanelContentsMulti>();
			if(dragContent != null)
			{
				dragContent.draggablePanel = powerSub.Panel;
				dragContent.m_secondaryDragPanel = m_mainScrollPanel.GetComponent<UIDraggablePanel>();
			}
			item.GetComponent<UIButtonMessage>().target = gameObject;
		}
		
		// Run after all rows are added so the grid lays them out once.
		grid.Reposition();
	}

	public void ItemSelected(GameObject button)
	{
		Menu.PlayMenuButtonSound();

		// Get Item from Store Item then show in detail viewer
		Debug.Log (button.GetComponent<StoreItem>().Item.Name);
		m_selectedStoreItem = button.GetComponent<StoreItem>();
		m_fullDetailItem.Item = m_selectedStoreItem.Item;
		OpenItemDetails();

		// Set after the details panel gets the item, so a purchase acts on what the panel shows.
		m_selectedItem = m_fullDetailItem.Item;
	}
	
	protected void OpenItemDetails()
	{
		// The store panel and the details panel spring left by the same SLIDE_RANGE, keeping them
		// side by side.
		SpringPosition.Begin(m_mainStorePanel.gameObject, new Vector3(SLIDE_RANGE * -1, 0, 0), m_detailsOpenForce);
		SpringPosition.Begin(m_fullDetailItem.gameObject, m_detailsOpenPos, m_detailsOpenForce);
	}
	
	protected void CloseItemDetails()
	{
		SpringPosition.Begin(m_mainStorePanel.gameObject, Vector3.zero, m_detailsOpenForce);
		SpringPosition.Begin(m_fullDetailItem.gameObject, m_detailsClosedPos, m_detailsOpenForce);
		// Clearing the selection makes BuySelected do nothing until another item is picked.
		m_selectedItem = null;
	}

	public void BuySelected()
	{
		Menu.PlayMenuButtonSound();

		if(m_selectedItem == null)
		{return;}
		// A purchase needs a selection and a price no higher than the cached balance; equal is
		// allowed.
		if(m_selectedItem.Price > m_iSoftMoney)
		{return;}

		// Adds the charge, refreshes the row, deducts the price and redraws the balance before
		// saving and reassigning the details panel so it shows the new count.
		m_selectedItem.AddCharges(1);
		m_selectedStoreItem.UpdateDisplay();
		CurrencyManager.ChangeSoftMoney((int)m_selectedItem.Price * -1);
		UpdateMoney();
		
		m_selectedItem.Save(true);

		m_fullDetailItem.Item = m_selectedItem;
		StatTracker.ReportSoftCurrencyPurchase(m_selectedItem.Name,1,StatTracker.MULTISCROLL_STORE); 
	}
}
