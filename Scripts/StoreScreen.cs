using UnityEngine;
using System;
using System.Collections.Generic;

/**
 * Controls display of the game's store. It handles
 * villain packs, figures, maps, power ups and token
 * packs. For good UI design, each set should have its
 * own unique UI template (prefab) to make visual
 * recognition of the items easier.
 */
public class StoreScreen : MenuScreen
{
	/**
	 * This must have the right number of icons for each
	 * section. DO NOT MODIFY THE ORDER!
	 */
    private enum Page { VILLAINS, FIGURES, MAPS, POWERUPS, TOKENS, };
	/**
	 * This is the UI label for displaying the amount
	 * of money that the player has.
	 */
    public UILabel m_moneyLabel;
	
	/**
	 * Section title that reflects the variant of currency
	 * being purchased.
	 */
    public UILabel m_sectionNameLabel;
	/**
	 * This is a notification that only appears if there are
	 * no items in the store for the given section.
	 */
    public UIWidget m_noItemsNotification;
	/**
	 * Navigates to the villain packs.
	 */
    public UIImageButton m_villainButton;
	/**
	 * Navigates to figures.
	 */
	public UIImageButton m_figureButton;
	/**
	 * Navigates to maps.
	 */
	public UIImageButton m_mapButton;
	/**
	 * Navigates to power ups.
	 */
	public UIImageButton m_powerupButton;
	/**
	 * Navigates to token packs.
	 */
    public UIImageButton m_tokenButton;
	/**
	 * This is the prefab that will be used for all
	 * villain pack panels: all your artwork changes
	 * in this file will be represented in all villain
	 * panels.
	 */
    public GameObject m_villainItemPrefab;
	
    public GameObject m_figureItemPrefab;
	public GameObject m_mapItemPrefab;
	public GameObject m_powerupItemPrefab;
	public GameObject m_tokenItemPrefab;
		
	public GameObject m_loadingPopup;
	public UIImageButton m_loadingCloseButton;
	public UILabel m_loadingMessage;
	
	public GameObject m_errorPopup;
	public UILabel m_errorMessage;
	
    protected NavigationDotDisplay m_navigation;
    protected UIDraggablePanel m_scrollPanel;
    protected UIGrid m_grid;
	protected UICenterOnSpecific m_centerer;
    protected BuyItemPanel m_buyPanel;
    protected MenuStoreItem m_selectedStoreItem;
	protected List<GameObject> m_pages;
	
	private Page m_section;
	
	private Vector3 m_errorOpenPos;
	
	private StoreItemDetails m_iapAttempt;
	private bool m_bSessionBuyIAP;
	
	private bool m_bLoadingStore;
	private float m_fGiveUpLoadTime;
	
	private bool m_bOpenGlory;
	
	public bool DefaultShowTokens
	{
		set{m_bOpenGlory = value;}
	}

    private void Start()
    {
        m_scrollPanel = GetComponentInChildren<UIDraggablePanel>();
        m_grid = m_scrollPanel.GetComponentInChildren<UIGrid>();
		m_centerer = m_grid.GetComponent<UICenterOnSpecific>();
        m_navigation = GetComponentInChildren<NavigationDotDisplay>();
        m_buyPanel = GetComponentInChildren<BuyItemPanel>();

        UpdateMoney();
		
		// Capture the open position before pushing the popup 500 units down. OpenError springs
		// back to this position and CloseError springs to the same offset, so the two must stay in
		// step.
		m_errorOpenPos = m_errorPopup.transform.localPosition;
		m_errorPopup.transform.localPosition -= new Vector3(0, 500, 0);
		
		NGUITools.SetActive(m_loadingPopup, true);
		NGUITools.SetActive(m_loadingCloseButton.gameObject, false);
		
		m_bLoadingStore = true;
		// realtimeSinceStartup ignores Time.timeScale, so the 5 second give-up still runs while
		// the game is paused. Update calls OnProductRequestFail once, because that method clears
		// m_bLoadingStore.
		m_fGiveUpLoadTime = Time.realtimeSinceStartup + 5.0f;
		
		StoreManager.Instance.UpdateStore(gameObject);
    }
	
	public override void InitData(object data)
	{
		// A null or non-bool data throws here. A false value leaves any earlier DefaultShowTokens
		// setting in place.
		if((bool)data)
		{
			m_bOpenGlory = true;
		}
	}

    private void Update()
    {
        if (m_navigation != null && m_pages != null && m_centerer != null)
            m_navigation.SetPage(m_pages.IndexOf(m_centerer.centeredObject));
		
		if(m_bLoadingStore && Time.realtimeSinceStartup >= m_fGiveUpLoadTime)
		{
			OnProductRequestFail();
		}
    }
	
	public override void Back()
	{
		// Reports how many times the token page was opened in total, including opens forced by a
		// shortfall in Purchase, and whether a token pack was bought during this visit.
		StatTracker.ReportHardCurrencyPageViews(PlayerPrefs.GetInt("iap.tokenview.count", 0), m_bSessionBuyIAP);
		PlayerPrefs.Save();
		
		// Stops the store manager from messaging this screen after it leaves.
		StoreManager.Instance.ClearListener();
		
		base.Back();
	}

	#region OnClickHandlers <<<
	/**
	 * Display villain packs.
	 */
	public void ShowVillains()
	{
		SelectPage(m_villainButton);
		PopulateStore(StoreManager.Instance.GetVillains(), m_villainItemPrefab);
	}
	/**
	 * Display figures.
	 */
	public void ShowFigures()
	{
		SelectPage(m_figureButton);
		PopulateStore(StoreManager.Instance.GetFigures(), m_figureItemPrefab);
	}
	/**
	 * Display maps.
	 */
	public void ShowMaps()
	{		
		SelectPage(m_mapButton);
		PopulateStore(StoreManager.Instance.GetMaps(), m_mapItemPrefab);
	}
	
	public void ShowPowerups()
	{
		Debug.Log("StoreScreen >> ShowPowerups");
		
		SelectPage(m_powerupButton);
		PopulateStore(StoreInventory.GetItems(), m_powerupItemPrefab);
	}
	/**
	 * Display token packs.
	 */
    public void ShowTokens()
    {
		// This counts every switch to the token page, including the automatic one after loading.
		PlayerPrefs.SetInt("iap.tokenview.count", PlayerPrefs.GetInt("iap.tokenview.count", 0) + 1);
        SelectPage(m_tokenButton);
		PopulateStore(StoreManager.Instance.GetTokenPacks(), m_tokenItemPrefab);
    }
	#endregion >>>
	
    protected void SelectPage(UIImageButton target)
    {
        // Reset every tab to its hover sprite, then mark only the target as pressed. Exactly one
        // tab then looks selected.
        m_villainButton.normalSprite = m_villainButton.hoverSprite;
		m_figureButton.normalSprite = m_figureButton.hoverSprite;
		m_mapButton.normalSprite = m_mapButton.hoverSprite;
		m_powerupButton.normalSprite = m_powerupButton.hoverSprite;
        m_tokenButton.normalSprite = m_tokenButton.hoverSprite;
		
        target.normalSprite = target.pressedSprite;
		
        m_villainButton.GetComponentInChildren<UISprite>().spriteName = m_villainButton.normalSprite;
		m_figureButton.GetComponentInChildren<UISprite>().spriteName = m_figureButton.normalSprite;
		m_mapButton.GetComponentInChildren<UISprite>().spriteName = m_mapButton.normalSprite;
		m_powerupButton.GetComponentInChildren<UISprite>().spriteName = m_powerupButton.normalSprite;
        m_tokenButton.GetComponentInChildren<UISprite>().spriteName = m_tokenButton.normalSprite;

        // A button that matches none of these leaves the label and m_section unchanged.
        // ItemSelected and Purchase would then act on the previous section.
        if (target == m_villainButton)
        {
            m_sectionNameLabel.text = "Villain Packs";
            m_section = Page.VILLAINS;
        }
        else if (target == m_figureButton)
        {
			m_sectionNameLabel.text = "Figures";
			m_section = Page.FIGURES;
        }
        else if (target == m_mapButton)
        {
			m_sectionNameLabel.text = "Maps";
			m_section = Page.MAPS;
        }
        else if (target == m_powerupButton)
        {
			m_sectionNameLabel.text = "Power-Ups";
			m_section = Page.POWERUPS;
        }
        else if (target == m_tokenButton)
        {
            m_sectionNameLabel.text = "Token Packs";
			m_section = Page.TOKENS;
        }
    }
	/**
	 * Displays the given store items using the given
	 * prefab design. This will generate the UI list of
	 * items and establish their initial durable state
	 * based on local save data.
	 */
    protected void PopulateStore(StoreItemDetails[] stock, GameObject itemPrefab)
    {
        EmptyStore();

        if (stock == null || stock.Length == 0)
        {
			Debug.Log("StoreScreen >> PopulateStore >> Bad stock or no stock");
            NGUITools.SetActive(m_noItemsNotification.gameObject, true);
            m_navigation.Setup(1, 0);
        }
        else
        {
			NGUITools.SetActive(m_noItemsNotification.gameObject, false);
			
			Debug.Log("StoreScreen >> PopulateStore >> " + itemPrefab);
			Debug.Log("StoreScreen >> PopulateStore >> " + stock.Length);
			
			GameObject newPageParent = NGUITools.AddChild(m_grid.gameObject);
			StoreGrid gridParent = newPageParent.AddComponent<StoreGrid>();
			GameObject newChild;
			MenuStoreItem menuItem;
			
			int shownIndex = 0;
			int shownCount = 0;
            for (int i = 0; i < stock.Length; i++)
            {
				// Items whose icon is marked for one universe are hidden while the other is
				// current. They do not count toward paging. If every item is filtered out, one
				// empty page is still added below.
				if((stock[i].StoreIcon.Contains("DC_") && Utils.CurrentProperty != FigureInfo.UniverseType.DC)
				|| (stock[i].StoreIcon.Contains("MV_") && Utils.CurrentProperty != FigureInfo.UniverseType.MARVEL))
				{
					continue;
				}
				
				// Pages hold 8 items. The check runs before each item is placed, so a new page
				// opens only when there is an item to put on it. For example, 20 shown items make
				// pages of 8, 8 and 4, and never an empty fourth page.
				if(shownCount >= (shownIndex + 1) * 8)
				{
					gridParent.Reposition();
					m_pages.Add(newPageParent);
					newPageParent = NGUITools.AddChild(m_grid.gameObject);
					gridParent = newPageParent.AddComponent<StoreGrid>();
					shownIndex++;
				}
				
                newChild = NGUITools.AddChild(gridParent.gameObject, itemPrefab);
                menuItem = newChild.GetComponent<MenuStoreItem>();
                menuItem.Item = stock[i];
                shownCount++;
                // Make sure the new item adds itself to the draggable panel
                newChild.GetComponent<UIDragPanelContents>().draggablePanel = m_scrollPanel;
                // Send OnClick() messages to this GUI object
                newChild.GetComponent<UIButtonMessage>().target = gameObject;
            }
			m_pages.Add(newPageParent);
            gridParent.Reposition();
            m_grid.Reposition();
            m_centerer.CenterOn(0);
			
			if(m_navigation != null)
			{
				// This counts grid children rather than m_pages. It relies on EmptyStore having
				// detached the previous pages.
				m_navigation.Setup(m_grid.transform.childCount, 0);
			}
        }
    }
	/**
	 * Removes any design and data depending on for the
	 * currently selected section.
	 */
    protected void EmptyStore()
    {
        if (m_pages != null)
        {
            // Detach before destroying because Destroy only takes effect at the end of the frame.
            // Without detaching, the old pages would still be counted by childCount and laid out
            // by the grid in the same frame.
            m_grid.transform.DetachChildren();
			foreach(GameObject page in m_pages)
			{
				Destroy(page);
			}
			m_pages.Clear();
        }
        else
		{
            m_pages = new List<GameObject>();
		}
    }
	/**
	 * Updates the display of the player's soft currency,
	 * which is the money used to purchase villain packs.
	 */
    protected void UpdateMoney()
    {
        m_moneyLabel.text = CurrencyManager.GetSoftMoney().ToString();
    }
	#region Button Actions
	/**
	 * When an item is selected in the store, we find out
	 * what the currently selected section is, and use the
	 * right buy panel (they can have different looks) to
	 * show the selection. Once this opens, set it to call
	 * the RequestPurchase method.
	 */
    protected void ItemSelected(GameObject item)
    {
        // Maps, power ups and token packs share the generic buy panel.
        m_selectedStoreItem = item.GetComponent<MenuStoreItem>();
        if (m_section == Page.VILLAINS)
        {
			m_buyPanel.OpenVillains(m_selectedStoreItem.Item, gameObject, "RequestPurchase");
        }
		else if(m_section == Page.FIGURES)
		{
			m_buyPanel.OpenFigure(m_selectedStoreItem.Item, gameObject, "RequestPurchase");
		}
        else
        {
            m_buyPanel.Open(m_selectedStoreItem.Item, gameObject, "RequestPurchase");
        }
    }
	/**
	 * For demo purposes only.
	 */
    protected void SimulatePurchase(StoreItemDetails item)
    {
		StoreManager.Instance.SimulateSuccess(item, gameObject, "OnPurchaseSuccess");
	}

	/**
	 * Purchase the requested item if it is an in-game
	 * purchase. If it is an in-app purchase, we must
	 * request the purchase be processed via the 
	 * appropriate platform store.
	 */
	protected void RequestPurchase(StoreItemDetails item)
	{
		// Token packs are paid for only through the platform store, even before it has priced them.
		if(item.RealMoney || m_section == Page.TOKENS)
		{
			// Kept so OnPurchaseFailure can report which item failed. The failure callback only
			// receives the message.
			m_iapAttempt = item;
			StoreManager.Instance.Purchase(item.Id, gameObject, "OnPurchaseSuccess", "OnPurchaseFailure");
		}
		else
		{
			Purchase(item);
		}
	}
	/**
	 * Called by the RequestPurchase method for in-game
	 * purchasing, or by the IAP success for real money
	 * transactions.
	 */
	protected void Purchase(StoreItemDetails item)
	{
		Debug.Log("Buy " + item.Name + " (" + m_section + ")");
		switch(m_section)
		{
			case Page.VILLAINS:
				// Uses a strict comparison, so a player holding exactly the price can buy. A
				// shortfall switches to the token page, which rebuilds the list and replaces the
				// items shown.
				if (item.Price > CurrencyManager.GetSoftMoney())
				{
					m_buyPanel.Close();
					ShowTokens();
					m_errorMessage.text ="You do not have enough tokens to buy " + item.Name + ".\n\nEarn tokens by playing the game or purchasing packs of them.";
					OpenError();
					return;
				}
				
				((StoreItemPersistant)item).Bought();
				m_selectedStoreItem.UpdateDisplay();
				m_buyPanel.UpdateInfo();
				m_buyPanel.Close();
				CurrencyManager.ChangeSoftMoney((int)item.Price * -1);
				UpdateMoney();
				
				StatTracker.ReportSoftCurrencyPurchase(item.Id, 1, StatTracker.MAIN_MENU_STORE, false);
			break;
			
			case Page.FIGURES:
				if (item.Price > CurrencyManager.GetSoftMoney())
				{
					m_buyPanel.Close();
					ShowTokens();
					m_errorMessage.text ="You do not have enough tokens to buy " + item.Name + ".\n\nEarn tokens by playing the game or purchasing packs of them.";
					OpenError();
					return;
				}
				
				((StoreItemPersistant)item).Bought();
				m_selectedStoreItem.UpdateDisplay();
				m_buyPanel.UpdateInfo();
				m_buyPanel.Close();
				CurrencyManager.ChangeSoftMoney((int)item.Price * -1);
				UpdateMoney();
				
				StatTracker.ReportSoftCurrencyPurchase(item.Id, 1, StatTracker.MAIN_MENU_STORE, false);
			break;
			
			case Page.MAPS:
				if (item.Price > CurrencyManager.GetSoftMoney())
				{
					m_buyPanel.Close();
					ShowTokens();
					m_errorMessage.text ="You do not have enough tokens to buy " + item.Name + ".\n\nEarn tokens by playing the game or purchasing packs of them.";
					OpenError();
					return;
				}
				
				((StoreItemPersistant)item).Bought();
				m_selectedStoreItem.UpdateDisplay();
				m_buyPanel.UpdateInfo();
				m_buyPanel.Close();
				CurrencyManager.ChangeSoftMoney((int)item.Price * -1);
				UpdateMoney();
				
				StatTracker.ReportSoftCurrencyPurchase(item.Id, 1, StatTracker.MAIN_MENU_STORE, false);
			break;
			
			case Page.POWERUPS:
				// Ensure the player has enough to make the purchase
				if (item.Price > CurrencyManager.GetSoftMoney())
				{
					m_buyPanel.Close();
					ShowTokens();
					return;
				}
				
				// Update the state of this particular item
				InventoryItem invItem = (InventoryItem)item;
				// The item must really be an InventoryItem. The cast throws otherwise, and it runs
				// before any money is taken.
				invItem.AddCharges(1);
				
				// Balance the account, save and update the UI
				CurrencyManager.ChangeSoftMoney((int)invItem.Price * -1);
				invItem.Save(true);
				UpdateMoney();
				
				m_selectedStoreItem.UpdateDisplay();
				m_buyPanel.UpdateInfo(item);
				
				// The error popup doubles as the success notice. OpenError also closes the buy
				// panel.
				m_errorMessage.text = "You have successfully bought " + item.Name;
				OpenError();
				
				StatTracker.ReportSoftCurrencyPurchase(item.Id, 1, StatTracker.MAIN_MENU_STORE, false);
			break;
			
			case Page.TOKENS:
				// Tokens are purchased with dollars and not tokens
				CurrencyManager.ChangeSoftMoney(int.Parse(item.Icon));
				UpdateMoney();
				
				m_buyPanel.Close();
				
				m_errorMessage.text = "You have successfully bought " + item.Icon + " tokens.";
				OpenError();
				// Marks this visit as containing a token purchase for the report in Back.
				m_bSessionBuyIAP = true;
				
				StatTracker.ReportHardCurrencyPurchase(item.Id, 1, StatTracker.MAIN_MENU_STORE);
			break;
		}
	}
	
	private void OnPurchaseSuccess(StoreItemDetails details)
	{
		Purchase(details);
	}
	
	private void OnPurchaseFailure(string errorMsg)
	{
		m_errorMessage.text = errorMsg;
		OpenError();
		
		StatTracker.ReportHardCurrencyPurchaseFailure(m_iapAttempt.Id, 1, errorMsg, StatTracker.MAIN_MENU_STORE);
	}
	
	protected void OnProductRequestComplete()
	{
		Debug.Log("StoreScreen >> OnProductRequestComplete >> " + m_loadingPopup);
		
		m_bLoadingStore = false;
		CloseLoading();
		
		// Set through DefaultShowTokens or InitData. Otherwise the store opens on power ups.
		if(m_bOpenGlory)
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
		// Power ups come from StoreInventory, so they can still be shown after the store request
		// fails.
		ShowPowerups();
		
		// The loading popup stays open and only gains a close button, so the player sees why
		// tokens are unavailable.
		m_loadingMessage.text = "Unable to connect to the store.\nYou will not be able to buy Tokens.";
		NGUITools.SetActive(m_loadingCloseButton.gameObject, true);
		// Disabling the collider blocks clicks, and the gray tint shows the tab is unavailable.
		m_tokenButton.GetComponent<Collider>().enabled = false;
		m_tokenButton.GetComponentInChildren<UISprite>().color = Color.gray;
	}
	
	protected void OpenError()
	{
		// The 20 is the spring strength. CloseError uses the same value so opening and closing
		// animate alike.
		SpringPosition.Begin(m_errorPopup, m_errorOpenPos, 20);
		m_buyPanel.Close();
	}
	
	protected void CloseError()
	{
		SpringPosition.Begin(m_errorPopup, m_errorOpenPos - new Vector3(0, 500, 0), 20);
	}
	
	protected void CloseLoading()
	{
		NGUITools.SetActive(m_loadingPopup, false);
	}
	#endregion
}
