using System;
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// Select map.
/// </summary>
public class SelectMap : MenuScreen
{
	private const int MAPS_PAGE = 8;		// Number of maps per page
	
	protected StartGameInfo m_info;			// Game info with game settings
	
	public 	UIGrid	m_itemGrid;				// The grid used to store the map items
	public 	string	m_itemPrefab;			// The prefab used for the items (to be instantiated)
	
	public ConfigNavigation m_navigation;
	
	public GameObject m_modeSelectPanel;	// The panel displaying the game mode
	public GameObject m_modeInfoPanel;		// The panel displaying the game mode info
	public UILabel	m_modeTitle;			// The title of the game mode (info panel)
	public UIImageButton m_survivalButton;		// The button for the survival mode
	public UIImageButton m_kothButton;			// The button for the koth mode
	public UILabel m_modeDescription;		// The nfo description label (info panel)
	
	public GameObject m_playground;			// The playground select panel
	
	public GameObject m_buyErrorPanel;		// The panel for buy erros
	public UILabel	  m_buyErrorLabel;		// The text for buy errors
	
	private BuyItemPanel			m_buyPanel;
	private NavigationDotDisplay	m_dotDisplay;
	
	
	private UICenterOnSpecific		m_pageSource;
	private List<Transform>			m_pages;		// The pages of map items
	private List<Scenario>			m_scenarios;
	private GameObject				m_selectedItem;
	
	private bool	m_bInit;
	// Use this for initialization
	void Start ()
	{
		// Only when InitData supplied nothing: falls back to the last mode saved in PlayerPrefs,
		// else Survival.
		if(m_info == null)
		{
			m_info = new StartGameInfo();
			
			// Read the last played game mode
			if(PlayerPrefs.HasKey("GameMode") == true)
			{
				// The saved int is cast straight back to the enum, so reordering GameMode values
				// would change what a stored setting means.
				m_info.Mode = (StartGameInfo.GameMode)PlayerPrefs.GetInt("GameMode");
			}
			else
			{
				m_info.Mode = StartGameInfo.GameMode.SURVIVAL;
			}
		}
		
		m_buyPanel = GetComponentInChildren<BuyItemPanel>();
		m_dotDisplay = GetComponentInChildren<NavigationDotDisplay>();
		m_pageSource = GetComponentInChildren<UICenterOnSpecific>();
		
		// Disable the next navigation.
		m_navigation.ScreenPage = this;
		// Next stays disabled until a map is chosen; a locked map disables it again.
		m_navigation.EnableNext(false);
		
		OpenModePanel();
		
		// Do an animation to make the panel open.
		Vector3 hiddenPosition = m_modeInfoPanel.transform.localPosition;
		// Starts the info panel 400 units above its resting spot and springs it back down, giving
		// a drop-in animation.
		m_modeInfoPanel.transform.localPosition += new Vector3(0, 400, 0);
		SpringPosition.Begin(m_modeInfoPanel.gameObject, hiddenPosition, 15);
		
		NGUITools.SetActive(m_playground, false);
		NGUITools.SetActive(m_buyErrorPanel.gameObject, false);
	}

	private void Update()
	{
		// Mode selection is deferred to the first Update so that Start on child components
		// (buttons, grid, dot display) has run first; Playground builds no list here.
		if(m_bInit == false)
		{
			m_bInit = true;
			
			switch(m_info.Mode)
			{
			case StartGameInfo.GameMode.SURVIVAL:
				SelectSurvival();
				break;
				
			case StartGameInfo.GameMode.KOTH:
				SelectKOTH();
				break;
				
			case StartGameInfo.GameMode.PLAYGROUND:
				break;
			}
		}
		
		
		// m_pages is only non-null once UpdateMapList has run, which the first Update guarantees
		// before this check.
		if(m_pageSource != null && m_pageSource.centeredObject != null &&
		   m_dotDisplay != null)
		{
			// IndexOf returns -1 if the centred object is not one of the pages.
			m_dotDisplay.SetPage(m_pages.IndexOf(m_pageSource.centeredObject.transform));
		}
	}
	
	/// <summary>
	/// Use to set data for the screen.
	/// </summary>
	public override void InitData(object data)
	{
		if(data != null && data is StartGameInfo)
		{
			m_info = (StartGameInfo)data;
		}
	}
	
	
	/// <summary>
	/// Uses the current game mode to populate the map list.
	/// </summary>
	protected void UpdateMapList()
	{
		// First, destroy the present list.
		if(m_pages == null)
		{
			m_pages = new List<Transform>();
		}
		else
		{
			// Only the page objects are destroyed; map items go with them as children.
			foreach(Transform tChild in m_pages)
			{
				GameObject.Destroy(tChild.gameObject);
			}
			
			m_pages.Clear();
			
			// Destroy is deferred to the end of the frame, so the pages are detached now to keep
			// Reposition from laying out dying children.
			m_itemGrid.transform.DetachChildren();
			
			// Forces the scenario list to be rebuilt for the new mode below.
			m_scenarios = null;
		}
		
		// Use scenario prefabs since they contain obj data
		if(m_scenarios == null)
		{
			m_scenarios = new List<Scenario>();
			
			Scenario []scenes = GameObject.FindObjectsOfType(typeof(Scenario)) as Scenario[];
			foreach(Scenario scene in scenes)
			{
				// Only list the proper mode
				if(scene.m_gameMode != m_info.Mode ||
				   (scene.m_property != FigureInfo.UniverseType.ALL &&
					scene.m_property != Utils.CurrentProperty))
				{
					continue;
				}
				
				m_scenarios.Add(scene);
			}
			
			// Sort the list by order of array.
			for(int i = 0; i < m_scenarios.Count - 1; i++)
			{
				for(int j = i + 1; j < m_scenarios.Count; j++)
				{
					if(m_scenarios[j].m_mapListPosition < m_scenarios[i].m_mapListPosition)
					{
						Scenario temp = m_scenarios[j];
						m_scenarios[j] = m_scenarios[i];
						m_scenarios[i] = temp;
					}
				}
			}
		}
		
		// One page per MAPS_PAGE scenarios, e.g. 19 maps give pages starting at 0, 8 and 16, the
		// last holding 3; no maps gives no pages.
		for(int i = 0; i < m_scenarios.Count; i += MAPS_PAGE)
		{
			CreatePage(i);
		}
		
		m_itemGrid.Reposition();
		
		if(m_dotDisplay != null)
		{
			m_dotDisplay.Setup(m_pages.Count, 0);
		}
	}
	
	
	protected void CreatePage(int iIndex)
	{
		UIDraggablePanel panel = GetComponentInChildren<UIDraggablePanel>();
		
		GameObject pageGrab = NGUITools.AddChild(m_itemGrid.gameObject);
		StoreGrid grid = pageGrab.AddComponent<StoreGrid>();
		// 220-unit cells in a 4x2 StoreGrid layout fill the 8 items of one page.
		grid.m_cellWidth = 220;
		grid.m_cellHeight = 220;
		
		m_pages.Add(pageGrab.transform);
		
		// Stops at the end of the list so the last page may be partly filled.
		for(int i = iIndex; i < iIndex + MAPS_PAGE && i < m_scenarios.Count; i++)
		{
			GameObject mapItemGO = NGUITools.AddChild(pageGrab, Menu.LoadPrefab(m_itemPrefab));
			mapItemGO.GetComponent<NewMapItem>().MapInfo = m_scenarios[i];
			// Hooking each item to the draggable panel lets the pages be swiped by dragging on a
			// map.
			mapItemGO.GetComponent<UIDragPanelContents>().draggablePanel = panel;
		}
		
		grid.Reposition();
	}
	
	
	/// <summary>
	/// Selects a game mode.
	/// </summary>
	public void SelectMode(bool bDown)
	{
		// Reacts only to the press, not the release of the other radio button.
		if(bDown == true)
		{
			if(UICheckbox.current.gameObject == m_survivalButton.gameObject)
			{
				SelectSurvival();
			}
			else if(UICheckbox.current.gameObject == m_kothButton.gameObject)
			{
				SelectKOTH();
			}
		}
	}
	
	/// <summary>
	/// Selects the survival game mode.
	/// </summary>
	protected void SelectSurvival()
	{
		Menu.PlayMenuButtonSound();
		
		m_info.Mode = StartGameInfo.GameMode.SURVIVAL;
		UpdateMapList();
		// Saved so Start can restore this mode next time the screen opens without info.
		PlayerPrefs.SetInt("GameMode", (int)m_info.Mode);
		
		// The chosen button shows its pressed sprite as its normal state, the other its hover
		// sprite, so the selection stays visible.
		m_survivalButton.normalSprite = m_survivalButton.pressedSprite;
		m_survivalButton.GetComponentInChildren<UISprite>().spriteName = m_survivalButton.normalSprite;
		m_kothButton.normalSprite = m_kothButton.hoverSprite;
		m_kothButton.GetComponentInChildren<UISprite>().spriteName = m_kothButton.normalSprite;
		
		m_modeTitle.text = "Survival";
		m_modeDescription.text = Localizer.GetString("inventory", 50).GetCurrentLocalization();
	}
	
	
	/// <summary>
	/// Selects the KOTH game mode
	/// </summary>
	protected void SelectKOTH()
	{
		Menu.PlayMenuButtonSound();
		
		m_info.Mode = StartGameInfo.GameMode.KOTH;
		UpdateMapList();
		PlayerPrefs.SetInt("GameMode", (int)m_info.Mode);
		
		m_survivalButton.normalSprite = m_survivalButton.hoverSprite;
		m_survivalButton.GetComponentInChildren<UISprite>().spriteName = m_survivalButton.normalSprite;
		m_kothButton.normalSprite = m_kothButton.pressedSprite;
		m_kothButton.GetComponentInChildren<UISprite>().spriteName = m_kothButton.normalSprite;
		
		m_modeTitle.text = "King Of The Hill";
		m_modeDescription.text = Localizer.GetString("inventory", 52).GetCurrentLocalization();
	}
	
	
	/// <summary>
	/// Selects the playground game mode.
	/// </summary>
	public void SelectPlayground()
	{
		m_info.Mode = StartGameInfo.GameMode.PLAYGROUND;
		PlayerPrefs.SetInt("GameMode", (int)m_info.Mode);		// Save the setting
		
		// Use the first scenario defined for the mode.
		Scenario []scenarios = GameObject.FindObjectsOfType(typeof(Scenario)) as Scenario[];
		// Takes the first matching scenario found; if none matches, ScenarioDefine keeps its
		// previous value.
		foreach(Scenario defns in scenarios)
		{
			if(defns.m_gameMode == m_info.Mode)
			{
				m_info.ScenarioDefine = defns;
				break;
			}
		}
		
		NextScreen();
	}
	
	
	/// <summary>
	/// When a map is activated/deactivated.
	/// </summary>
	public void OnActivate(object bState)
	{
		// Radio checkboxes fire on deselection too; only the newly checked one proceeds.
		if((bool)bState == false)
		{
			return;
		}
		
		MapListItem mapItem = UICheckbox.current.GetComponent<MapListItem>();
		m_info.ScenarioDefine = mapItem.ScenarioDefine;
		
		Next();
	}
	
	
	/// <summary>
	/// Handles selecting a map within a listing.
	/// </summary>
	/// <param name="button">Button.</param>
	public void OnSelectMap(GameObject button)
	{
		// Unselect an old object
		if(m_selectedItem != null &&
		   m_selectedItem != button)
		{
			m_selectedItem.GetComponent<NewMapItem>().Selected = false;
		}
		
		NewMapItem mapItem = button.GetComponent<NewMapItem>();
		
		// Sets the new object, and checks its purchase state.
		m_selectedItem = button;
		mapItem.Selected = true;
		
		Menu.PlayMenuButtonSound();
		
		// Hack - center on the items page if necessary.
		m_itemGrid.GetComponent<UICenterOnSpecific>().CenterOn(m_pages.IndexOf(m_selectedItem.transform.parent));
		
		
		// Purchase is checked before the unlock requirement, so an unbought map always opens the
		// buy panel first.
		if(mapItem.IsMapPurchased() == false)
		{
			m_buyPanel.Open(mapItem.GetStoreItem(), this.gameObject, "OnWantBuy");
		}
		else if(mapItem.IsMapUnlocked() == false)
		{
			m_navigation.EnableNext(false);
			// Pluralises for counts above one, e.g. 1 gives "map", 3 gives "maps".
			BuyError("You must complete " + mapItem.MapInfo.m_iSetCompletedCount + " map" +
			         (mapItem.MapInfo.m_iSetCompletedCount > 1 ? "s" : string.Empty) + " to unlock this map!");
		}
		else
		{
			Next();
		}
	}
	
	/// <summary>
	/// Want to buy a map location.
	/// </summary>
	/// <param name="item">Item.</param>
	protected void OnWantBuy(StoreItemDetails item)
	{
		// Only persistent store items can be bought here; anything else returns without closing
		// the buy panel.
		StoreItemPersistant inv = item as StoreItemPersistant;
		
		if(inv == null)
		{
			return;
		}
		
		// Price is truncated to int for both the check and the deduction, so they always agree.
		if(CurrencyManager.GetSoftMoney() >= (int)inv.Price)
		{
			CurrencyManager.ChangeSoftMoney((int)inv.Price * -1);
			inv.Bought();
			
			// Refreshes the tile so the map now shows as purchased.
			m_selectedItem.GetComponent<NewMapItem>().UpdateDisplay();
			
			StatTracker.ReportSoftCurrencyPurchase(inv.Name, 1, StatTracker.SELECT_MAP, true);
		}
		else
		{
			BuyError("You do not have enough tokens (" + CurrencyManager.GetSoftMoney() + ") to purchase this item.");
		}
		
		m_buyPanel.Close();
	}
	
	
	/// <summary>
	/// Goes to the selected item if it is not locked.
	/// </summary>
	public void Next()
	{
		if(m_selectedItem == null)
		{
			return;
		}
		
		NewMapItem mapItem = m_selectedItem.GetComponent<NewMapItem>();
		// Only purchase is rechecked here; the unlock requirement is enforced in OnSelectMap.
		if(mapItem.IsMapPurchased() == true)
		{
			m_info.ScenarioDefine = mapItem.MapInfo;
			
			NextScreen();
		}
	}
	
	
	/// <summary>
	/// Goes to the next screen
	/// </summary>
	public void NextScreen()
	{
		Menu.PlayMenuButtonSound();
		// The screen changes only when the close animation finishes, via the SpringPosition
		// callback.
		CloseModePanel("GoNext");
	}
	
	protected void GoNext()
	{
		Menu.OpenGameOverview(m_info, false);
		
		NGUITools.SetActive(m_itemGrid.gameObject, false);
	}
	
	/// <summary>
	/// Select screen back.
	/// </summary>
	public override void Back()
	{
		Menu.PlayMenuButtonSound();
		CloseModePanel("GoBack");
	}
	
	protected void GoBack()
	{
		// Kinda a hack
		FigureManager.Instance.StartEditAlly(Menu, m_info, true);
		
		NGUITools.SetActive(m_itemGrid.gameObject, false);
	}
	
	/// <summary>
	/// Displays the game mode panel
	/// </summary>
	protected void OpenModePanel()
	{
		Vector3 shownPos = new Vector3(0, -384, -1);
		// Subtracting z -1 gives z 0 in the start position, while the target keeps z -1.
		m_modeSelectPanel.transform.localPosition = shownPos - new Vector3(0, 200, -1);
		SpringPosition.Begin(m_modeSelectPanel, shownPos, 15);
	}
	
	
	/// <summary>
	/// Closes the game mode panel.
	/// </summary>
	protected void CloseModePanel(string sCallback = "")
	{
		Vector3 hiddenPos = new Vector3(0, -584, -1);
		// Starts 200 units above the hidden spot, i.e. at the shown y of -384, then springs down
		// to -584.
		m_modeSelectPanel.transform.localPosition = hiddenPos + new Vector3(0, 200, -1);
		
		SpringPosition sp = SpringPosition.Begin(m_modeSelectPanel, hiddenPos, 15);
		
		// An empty callback name just animates the panel with no follow-up.
		if(sCallback.Length > 0)
		{
			sp.eventReceiver = gameObject;
			sp.callWhenFinished = sCallback;
		}
	}
	
	
	
	
	public void BuyError(string sMessage)
	{
		NGUITools.SetActive(m_buyErrorPanel.gameObject, true);
		m_buyErrorLabel.text = sMessage;
	}
	
	
	private void CloseErrorPanel()
	{
		NGUITools.SetActive(m_buyErrorPanel, false);
	}
	
	
	protected void BuyGlory()
	{
		Menu.OpenBuyGlory();
	}
}
