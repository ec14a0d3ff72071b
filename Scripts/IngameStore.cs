/*
 * Runs a pause-screen store with two pages: power-ups paid for with soft currency, and token packs
 * bought through StoreManager purchases. Start asks StoreManager to refresh its products and shows
 * a loading popup. Then OnProductRequestComplete, or OnProductRequestFail after five real seconds,
 * builds the first page. BuildItemList fills the grid and selects an item, and selection,
 * purchases and their callbacks all refresh the currency label and buttons through UpdateCounter.
 * The flags from InitData choose the first page shown and where Back returns.
 */
using UnityEngine;
using System;

public class IngameStore : PauseScreen
{
	// display details of 1 store item
	public BuyItemPanel m_fullDetails;
	public GameObject m_useButton;
	public GameObject m_buyButton;

	// page icons
	public UIImageButton m_powerupPageIcon;
	public UIImageButton m_tokenPageIcon;

	// list of store items
	public UIGrid m_itemGrid;
	public GameObject m_storeItem;
	public GameObject m_storeTokenItem;

	// glory count
	public UILabel m_gloryLabel;

	// title label
	public UILabel m_titleLabel;

	// Error popup
	public GameObject m_errorPopup;
	public UILabel m_errorMessage;
	/// <summary>
	/// Resting position of the error popup, read in Start before the popup is moved 500 units down;
	/// OpenError springs back to it and CloseError to the same 500-unit offset.
	/// </summary>
	private Vector3 m_errorOpenPos;

	// selected item
	private MenuStoreItem m_item;

	// exit behavior
	private bool m_bExitMenu;
	/// <summary>
	/// Set by InitData; when true the token page is shown first once products load.
	/// </summary>
	private bool m_bStartShowTokens;
	
	// keep track of failed purchases for stat reporting
	private StoreItemDetails m_iapAttempt;
	
	// keep track of whether or not they are buying IAP this session
	private bool m_bSessionBuyIAP;
	
	// when we back out, report view count if it hasn't been reported
	private bool m_bUpdateViewCount;
	
	// loading tokens
	public GameObject m_loadingPopup;
	public UIImageButton m_loadingCloseButton;
	public UILabel m_loadingMessage;
	private bool m_bLoadingStore;
	/// <summary>
	/// Deadline on the real-time clock, so the timeout still runs if the game's time scale is
	/// stopped.
	/// </summary>
	private float m_fGiveUpLoadTime;
	
	protected bool m_bInit;
	/// <summary>
	/// Entry to center the list on; Update applies it on the first frame, and BuildItemList applies
	/// it directly after that frame.
	/// </summary>
	protected GameObject m_listCenterOn;
	
	/// <summary>
	/// Static, so a choice made with SetDefaultSelection before the screen opens carries into each
	/// list build; entries are matched by Id.
	/// </summary>
	protected static StoreItemDetails m_defaultSelection = null;
	
	//=========================================================================
	// it's go time
	//
	void Start()
	{
		m_errorOpenPos = m_errorPopup.transform.localPosition;
		// Park the error popup 500 units below its resting position until OpenError brings it up.
		m_errorPopup.transform.localPosition -= new Vector3(0, 500, 0);
		
		NGUITools.SetActive(m_loadingPopup, true);
		NGUITools.SetActive(m_loadingCloseButton.gameObject, false);
		m_bLoadingStore = true;
		m_fGiveUpLoadTime = Time.realtimeSinceStartup+5.0f;
		
		StoreManager.Instance.UpdateStore(gameObject);
	}
	
	//=========================================================================
	// center on last viewed item
	//
	void Update()
	{
		if (!m_bInit)
		{
			m_bInit = true;

			if (m_listCenterOn != null)
			{
				m_itemGrid.GetComponent<UICenterOnSpecific>().CenterOn(m_listCenterOn);
			}
		}		
		
		// Fall back to the power-up page if products haven't loaded in time; OnProductRequestFail
		// clears m_bLoadingStore, so this fires once.
		if (m_bLoadingStore && Time.realtimeSinceStartup >= m_fGiveUpLoadTime)
		{
			OnProductRequestFail();
		}
	}
	
	//=========================================================================
	// item to select when the store list is built
	//
	public static void SetDefaultSelection(StoreItemDetails item)
	{
		m_defaultSelection = item;
	}
	
	protected void ShowPowerups()
	{		
		m_titleLabel.text = "Equip Power-Up";
		
		SetButtonToggled(m_powerupPageIcon, true);
		SetButtonToggled(m_tokenPageIcon, false);
		
		BuildItemList(StoreInventory.GetItems(), m_storeItem);
	}
	
	protected void ShowTokens()
	{
		// Each visit to the token page increments a persistent counter, flushed by
		// PlayerPrefs.Save in Back or Use.
		PlayerPrefs.SetInt("iap.tokenview.count", PlayerPrefs.GetInt("iap.tokenview.count", 0) + 1);
		
		m_bUpdateViewCount = true;
		
		m_titleLabel.text = "Buy Tokens";
		
		SetButtonToggled(m_powerupPageIcon, false);
		SetButtonToggled(m_tokenPageIcon, true);
		
		BuildItemList(StoreManager.Instance.GetTokenPacks(), m_storeTokenItem);
	}
	
	protected void BuildItemList(StoreItemDetails[] items, GameObject prefab)
	{
		// destroy all
		for (int i=m_itemGrid.transform.childCount-1; i>=0; i--)
		{
			// Destroy is deferred to the end of the frame, so DetachChildren below removes the old
			// entries from the grid at once and Reposition lays out only the new ones.
			Destroy(m_itemGrid.transform.GetChild(i).gameObject);
		}
		m_itemGrid.transform.DetachChildren();
		
		UIDraggablePanel dragPanel = GetComponentInChildren<UIDraggablePanel>();
		
		MenuStoreItem menuItem;
		MenuStoreItem firstItem = null;
		GameObject selectedItem = null;
	
		foreach (StoreItemDetails item in items)
		{
			// Each entry is a grid child scaled to 75 percent, dragged through the screen's panel,
			// and sends its button message to this screen.
			menuItem = NGUITools.AddChild(m_itemGrid.gameObject, prefab).GetComponent<MenuStoreItem>();
			menuItem.Item = item;
			menuItem.transform.localScale = new Vector3(0.75f, 0.75f, 1);
			menuItem.GetComponent<UIDragPanelContents>().draggablePanel = dragPanel;
			menuItem.GetComponent<UIButtonMessage>().target = gameObject;
			
			if (firstItem == null)
				firstItem = menuItem;
				
			if (m_defaultSelection != null && m_defaultSelection.Id == item.Id)
				selectedItem = menuItem.gameObject;
		}
		
		m_itemGrid.Reposition();
		dragPanel.ResetPosition();
				
		// Example: with items A, B, C and a default selection matching B's Id, B is selected and
		// centered; with no match A is selected; with an empty array nothing is selected and the
		// detail panel keeps its last item.
		if (selectedItem == null && firstItem != null)
			ItemSelected(firstItem.gameObject);
		else if (selectedItem != null)
		{
			ItemSelected(selectedItem);
			
			m_listCenterOn = selectedItem;
			
			// Before the first Update m_bInit is false, and Update does the centering instead.
			if (m_bInit)
			{
				m_itemGrid.GetComponent<UICenterOnSpecific>().CenterOn(m_listCenterOn);
			}
		}
	}
	
	protected void SetButtonToggled (UIImageButton button, bool bDown)
	{
		if (bDown)
		{
			// The pressed sprite marks the active page and the hover sprite the inactive one; the
			// child UISprite is then set to match.
			button.normalSprite = button.pressedSprite;
		}
		else
		{
			button.normalSprite = button.hoverSprite;
		}
		
		button.GetComponentInChildren<UISprite>().spriteName = button.normalSprite;
	}
	
	public void ItemSelected(GameObject go)
	{
		m_item = go.GetComponent<MenuStoreItem>();
		NGUITools.SetActive(m_fullDetails.gameObject, true);
		m_fullDetails.UpdateInfo (m_item.Item);
		UpdateCounter();
	}
	
	/// <summary>
	/// An InventoryItem is bought with soft currency; any other item is a token pack bought through
	/// StoreManager, whose result arrives at OnPurchaseSuccess or OnPurchaseFailure by name.
	/// </summary>
	public void Buy()
	{
		if (m_fullDetails.Item is InventoryItem)
		{
			InventoryItem item = (InventoryItem)m_fullDetails.Item;
			
			// create shop
			if (item.Price > CurrencyManager.GetSoftMoney())
			{
				// Example: a price of 300 with 250 in hand opens the token page; with exactly 300
				// the purchase goes through and leaves 0.
				ShowTokens();
			}
			else
			{
				// One charge per purchase; the price is then deducted by passing its negative to
				// ChangeSoftMoney.
				item.AddCharges(1);
				item.Save (true);
				
				CurrencyManager.ChangeSoftMoney((int)item.Price * -1);
				
				UpdateCounter();
				m_item.UpdateDisplay();
				
				m_errorMessage.text = "You have successfully bought " + item.Name;
				OpenError();
				
				StatTracker.ReportSoftCurrencyPurchase(item.Id, 1, StatTracker.INGAME_STORE, false);
				StoreObj.SendData(m_fullDetails.Item.Id, 1, true);
			}
			
		}
		else
		{
			m_iapAttempt = m_fullDetails.Item;
			StoreManager.Instance.Purchase(m_fullDetails.Item.Id, gameObject, "OnPurchaseSuccess", "OnPurchaseFailure");
		}
	}
	
	//=========================================================================
	// purchase success response
	//
	private void OnPurchaseSuccess (StoreItemDetails details)
	{
		m_bSessionBuyIAP = true;
		
		// The pack's Icon string is parsed as the number of tokens granted; text that isn't an
		// integer makes int.Parse throw a FormatException.
		CurrencyManager.ChangeSoftMoney(int.Parse(details.Icon));
		
		m_gloryLabel.text = CurrencyManager.GetSoftMoney().ToString();
		if (m_gloryLabel.text.Length > 5)
		{
			m_gloryLabel.transform.localScale.Scale (new Vector3(0.75f, 1, 1));
		}
		else
		{
			m_gloryLabel.transform.localScale.Scale (new Vector3(1f, 1f, 1f));
		}
		
		m_errorMessage.text = "You have successfully bought " + details.Icon + " tokens.";
		OpenError();
		
		StatTracker.ReportHardCurrencyPurchase(details.Id, 1, StatTracker.INGAME_STORE);
		StoreObj.SendData(details.Id, 1, true);
	}
	private void OnPurchaseFailure (string errorMsg)
	{
		m_errorMessage.text = errorMsg;
		OpenError();
		
		StatTracker.ReportHardCurrencyPurchaseFailure(m_iapAttempt.Id, 1, errorMsg, StatTracker.INGAME_STORE);
	}
	
	//=========================================================================
	// store is initialized; do anything depending on it here
	//
	protected void OnProductRequestComplete()
	{
		Debug.Log ("StoreScreen >> OnProductRequestComplete >> " + m_loadingPopup);
		m_bLoadingStore = false;
		
		// Clearing m_bLoadingStore first stops the timeout in Update from also firing.
		CloseLoading();
		if (m_bStartShowTokens)
		{
			ShowTokens();
		}
		else
		{
			ShowPowerups();
		}
	}
	protected void OnProductRequestFail()
	{
		m_bLoadingStore = false;
		ShowPowerups();
		// On failure the loading popup stays open with this message and a close button, and the
		// token page icon is disabled and greyed so only power-ups can be browsed.
		m_loadingMessage.text = "Unable to connect to the store.\n" +
				"You can buy Power-Ups, but not Tokens.";
		NGUITools.SetActive(m_loadingCloseButton.gameObject, true);
		
		m_tokenPageIcon.GetComponent<Collider>().enabled = false;
		m_tokenPageIcon.GetComponentInChildren<UISprite>().color = Color.gray;
	}
	
	//=========================================================================
	// use the selected item; close the menu
	//
	public void Use()
	{
		// Only an InventoryItem can be used: it goes to the scene's GameState, pending view stats
		// are reported, prefs saved and the game resumed; other items do nothing.
		if (m_fullDetails.Item is InventoryItem)
		{
			InventoryItem item = (InventoryItem)m_fullDetails.Item;
			
			GameState state = GameObject.FindObjectOfType(typeof(GameState)) as GameState;
			state.AddInventory (item);
			
			if (m_bUpdateViewCount)
			{
				m_bUpdateViewCount = false;
				StatTracker.ReportHardCurrencyPageViews(
						PlayerPrefs.GetInt("iap.tokenview.count", 0), 
						m_bSessionBuyIAP);
			}
			
			PlayerPrefs.Save();
			
			Menu.ResumeGame();
		}
	}
	
	///=========================================================================
	// update post-purchase stats
	//
	private void UpdateCounter()
	{
		m_gloryLabel.text = CurrencyManager.GetSoftMoney().ToString();
		if (m_gloryLabel.text.Length > 5)
		{
			m_gloryLabel.transform.localScale.Scale (new Vector3(0.75f, 1, 1));
		}
		else
		{
			m_gloryLabel.transform.localScale.Scale (new Vector3(1f, 1f, 1f));
		}
		
		if (m_fullDetails.Item == null)
			return; // no item selected
		
		m_fullDetails.UpdateInfo(m_fullDetails.Item);
		
		if (m_fullDetails.Item is InventoryItem)
		{
			// Use is shown only while the item has charges left; token packs always show Buy and
			// hide Use.
			if (m_fullDetails.Item.Charges > 0)
			{
				NGUITools.SetActive(m_useButton, true);
			}
			else
			{
				NGUITools.SetActive(m_useButton, false);
			}
		}
		else
		{
			NGUITools.SetActive(m_buyButton, true);
			NGUITools.SetActive(m_useButton, false);
		}
		
	}
	
	public override void InitData(System.Object data)
	{
		// Expects two booleans joined by '|', e.g. "true|false": exit to the main menu on Back,
		// and open on the power-up page. A missing part or non-boolean text throws.
		string[] openInfo = ((string)data).Split('|');
		m_bExitMenu = bool.Parse(openInfo[0]);
		m_bStartShowTokens = bool.Parse(openInfo[1]);
	}
	
	public override void Back()
	{
		StoreManager.Instance.ClearListener();
		
		// Report pending token view stats once, then go to the main menu or back to the game with
		// the inventory popup, as InitData chose.
		if (m_bUpdateViewCount)
		{
			m_bUpdateViewCount = false;
			StatTracker.ReportHardCurrencyPageViews(
					PlayerPrefs.GetInt("iap.tokenview.count", 0), 
					m_bSessionBuyIAP);
		}
		
		PlayerPrefs.Save();
		
		if (m_bExitMenu)
		{
			Menu.OpenMainMenu();
		}
		else
		{
			Menu.ResumeGame();
			IngameUI.Instance.OpenInventoryPopup();
		}
	}
	
	protected void OpenError()
	{
		NGUITools.SetActive(m_errorPopup.gameObject, true);
		
		SpringPosition sp = SpringPosition.Begin(m_errorPopup, m_errorOpenPos, 20f);
		// ignoreTimeScale lets the spring animate while game time is paused.
		sp.ignoreTimeScale = true;
	}
	
	protected void CloseError()
	{
		SpringPosition sp = SpringPosition.Begin(
			m_errorPopup, 
			m_errorOpenPos - new Vector3(0, 500, 0), 
			20f);
		sp.ignoreTimeScale = true;
	}
	
	protected void CloseLoading()
	{
		// Called only from OnProductRequestComplete; after a failed load the popup stays up with
		// its close button.
		NGUITools.SetActive(m_loadingPopup, false);
	}
}
