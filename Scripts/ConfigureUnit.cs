using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Select a figure's build - shows after selecting a figure. Determines the build of the figure in the tabletop game.
/// </summary>
public class ConfigureUnit : MenuScreen {
	public GameObject m_buildPanel;			// Build selection panel
	public GameObject m_buildInfoPanel;		// Running panel to show build info
	public GameObject m_figSelectPanel;		// Panel containing figures
	
	// Menu
	public UILabel m_characterNameLabel;	// Name display at top of menu
	
	// Build selection panel
	public UIImageButton m_build1;			// Button for build 1
	public UIImageButton m_build2;			// Button for build 2
	public UIImageButton m_build3;			// Button for build 3
	public UISprite m_bigBuild;				// Build info panel's sprite
	public UISprite m_pageName;				// Panel title sprite
	
	// Figure selection panel
	public string m_digitalItem;			// DigitalUnitItem prefab holding the information for a single figure selection
	public UIDraggablePanel m_scrollArea;	// Panel that can be dragged to reveal more figures
	public UIGrid m_digitalGrid;			// Place to put all the digital entries in the store
	public UILabel m_copyrightLabel;		// Copyright notice for the current property
	
	// Build data
	public UILabel m_buildDescLabel;		// Text description of the currently selected build
	
	// Other App Redirect
	public GameObject m_appRedirectPopup;	// Popup for redirecting the user to the App Store
	public UILabel m_appNameLabel;			// Header label to display which app is required
	public UISprite m_appStoreImage;		// Image of the corresponding app's icon
	public GameObject m_downloadButton;		// Button to click to be redirected to the store
	private string m_sURL;					// URL for the app store on the appropriate device
	
	// Mini build popup
	public GameObject m_buildDetailsPrefab;	// BuildDetails
	private BuildDetails m_buildPopup;		// Popup that displays detailed build information
	
	// Buy figure
	public BuyItemPanel m_buyPanel;			// For purchases
	public GameObject m_buyErrorPanel;		// Popup to show purchase errors
	public UILabel m_buyErrorLabel;			// Error message
	
	// Figure info
	private StartGameInfo m_info;			// What to send to the next screen
	private DigitalUnitItem m_selected;		// Keeps track of the currently-selected digital unit
	private DockAndTordeRioHandler m_dockHandler;	// Tracks figures activated through the dock app
	private bool m_bEditAlly;				// Is the ally being edited?
	/// <summary>
	/// Indexed like FigureManager.GetFigureList(), so a figure index reported by the dock can be
	/// looked up in it.
	/// </summary>
	private bool[] m_bValidFigure;			// Figure is valid for the app's universe (hero edit only)
	private List<DigitalUnitItem> m_itemList;	// Keeping track of all the figures on screen
	private ConfigNavigation m_navigation;	// Reference to the navigation component for back/next buttons
	/// <summary>
	/// Set by the first Update so the grid is centred once, after Start has created its items.
	/// </summary>
	private bool m_bInit;

	// Inits the panel with the figure (list) and build selections
	private void Start() {
		Debug.Log("ConfigureUnit >>");
		m_navigation = GetComponentInChildren<ConfigNavigation>();
		m_navigation.ScreenPage = this;
		
		NGUITools.SetActive(m_buyErrorPanel, false);
		
		FigureManager.Instance.SetListener(this.gameObject);
		
		// Are we editing the ally?
		m_bEditAlly = FigureManager.Instance.IsEditingAlly();
		
		// If we're editing the ally, but there isn't one, generate one
		if(m_bEditAlly && FigureManager.Instance.AllyFigure == null) {
			FigureManager.Instance.AddAlly(true);
		}
		
		// Get initial state
		UpdateMainBuilds();

		// Generate list of figures
		List<FigureInfo> list = FigureManager.GetFigureList();
		// Holds one entry for every figure, including skipped ones, so the dock index stays
		// aligned with the list.
		m_bValidFigure = new bool[list.Count];
		m_itemList = new List<DigitalUnitItem>();
		DigitalUnitItem item; 
		UICheckbox check;
		int i = 0;
		// If editing ally, don't show ally; if editing leader, don't show leader
		FigureInfo avoidFigure = FigureManager.Instance.MainFigure;
		// avoidFigure is only kept when editing the ally, so the hero can't also be chosen as its
		// own ally.
		if(!m_bEditAlly) {
			avoidFigure = null;
		}
		// Handle single player in campaign
		string[] objectiveHeroes;
		if(FigureManager.Instance.IsEditingMain()) {
			objectiveHeroes = ObjectiveManager.GetRequiredHeroes();
		}
		else {
			objectiveHeroes = ObjectiveManager.GetRequiredAllies();
		}
		foreach(FigureInfo info in list) {
			// Don't distinguish physical figures from different apps (HACK)
			if(info.Universe == FigureInfo.UniverseType.OTHERAPP) {
				// The index is still advanced for skipped entries to keep it matched to the list.
				m_bValidFigure[i++] = false;
				continue;
			}
			// Quick out
			if(info == avoidFigure || (m_bEditAlly && !FigureManager.AreUniversesCompatable(info.Universe)) || (!m_bEditAlly && info.IsAlly)) {
				m_bValidFigure[i++] = false;
				continue;
			}

			m_bValidFigure[i++] = true;
			
			item = NGUITools.AddChild(m_digitalGrid.gameObject, Menu.LoadPrefab(m_digitalItem)).GetComponent<DigitalUnitItem>();
			
			item.Unit = info;
			
			// Set up the scroll panel so the items scroll with it
			item.GetComponent<UIDragPanelContents>().draggablePanel = m_scrollArea;
			
			// Marks figures required by the current objectives so the player can spot them.
			foreach(string hero in objectiveHeroes) {
				if(info.Prefab == hero) {
					item.SetObjectiveNeed();
					break;
				}
			}

			m_itemList.Add(item);

			// Stick in radio buttons
			check = item.GetComponent<UICheckbox>();
			// A shared radio root means checking one figure unchecks the others in the grid.
			check.radioButtonRoot = m_digitalGrid.transform;
			// Checkbox changes are sent to this screen and handled by UnitSelected.
			check.eventReceiver = this.gameObject; // Can have different callback method name

			if(FigureManager.Instance.EditFigure == info) {
				check.isChecked = true;
				m_selected = item;
			}
		}
		
		// Clear the ally in case we got nothing in the list (not allowing us to choose an ally)
		if(m_itemList.Count == 0) {
			// An empty list gives no way to pick an ally, so any ally is removed.
			FigureManager.Instance.ClearAlly(true);
		}

		m_digitalGrid.Reposition();

		// The handler is created on the first Start only and then found by type to get a reference
		// to it.
		if(!m_dockHandler) {
			GameObject dockHandlerObject = new GameObject("Dock Handler");
			dockHandlerObject.AddComponent("DockAndTordeRioHandler");
			m_dockHandler = FindObjectOfType(typeof(DockAndTordeRioHandler)) as DockAndTordeRioHandler;
		}
		
		// Title text
		if(FigureManager.Instance.IsEditingMain()) {
			// Disable next button if no figure
			if(FigureManager.Instance.MainFigure == null) {
				m_navigation.EnableNext(false);
			}

			// Show a small explanation initially, but not subsequently
			if(m_info == null) {		// Initially launched from Quick-Start...
				m_navigation.Popup();	// Use parent popup
			}

			m_pageName.spriteName = "Single Player Tag";
		}
		else {
			m_pageName.spriteName = "Single Ally Tag";
		}
		
		// Show the build panel
		OpenBuildPanel();
		
		if(Utils.CurrentProperty == FigureInfo.UniverseType.DC) {
			m_copyrightLabel.text = Localizer.GetString("copyright", 0).GetCurrentLocalization();
		}
		else if(Utils.CurrentProperty == FigureInfo.UniverseType.MARVEL) {
			m_copyrightLabel.text = Localizer.GetString("copyright", 3).GetCurrentLocalization();
		}
		
		// Reset info and figure panel positions
		m_buildInfoPanel.transform.localPosition = new Vector3(-2000f, m_buildInfoPanel.transform.localPosition.y,
															   m_buildInfoPanel.transform.localPosition.z);
		// Dock on the right
		Vector3 buildDock = m_figSelectPanel.transform.localPosition;
		// Half the screen width in UI units, based on a 768 unit tall screen, puts the panel at
		// the right edge. For example, a ratio of 4/3 gives x = 512.
		buildDock.x = Utils.ScreenRatio() * 768f * 0.5f;
		// Starts 400 units further right so the spring slides the panel in.
		m_figSelectPanel.transform.localPosition = buildDock + new Vector3(400f, 0f, 0f); // Hide offscreen for popup
		SpringPosition.Begin(m_figSelectPanel,
		                     buildDock,
		                     20f);
		CloseOtherApp(); // Just in case
		
		if(FigureManager.Instance.EditFigure == null) {
			m_characterNameLabel.text = string.Empty;
		}
		else {
			m_characterNameLabel.text = FigureManager.Instance.EditFigure.Name;
		}
	}
	
	// You didn't see this...
	private void Update() {
		if(!m_bInit) {
			m_bInit = true;
			if(m_selected != null) {
				m_digitalGrid.GetComponent<UICenterOnSpecific>().CenterOn(m_selected.gameObject);
			}
			else if(m_bEditAlly) {
				// Ally editing with nothing selected checks the first entry, if there is one.
				if(m_digitalGrid.transform.childCount > 0) {
					m_digitalGrid.transform.GetChild(0).GetComponent<UICheckbox>().isChecked = true;
					m_digitalGrid.GetComponent<UICenterOnSpecific>().CenterOn(0);
				}
			}
			// Hacky way to prevent scrolling off to under Required for Objective figures
			else if(m_digitalGrid.transform.childCount > 1) {
				// Centring on the second item keeps the first one in full view.
				m_digitalGrid.GetComponent<UICenterOnSpecific>().CenterOn(1);
			}
			else {
				m_digitalGrid.GetComponent<UICenterOnSpecific>().CenterOn(0);
			}
		}
		
		if(m_dockHandler && m_dockHandler.HaveNewFigure()) {
			// Check if it's a valid figure for the app's editing mode (hero or ally)
			int iFigIndex = m_dockHandler.GetFigureIndex();
			int iSticker = m_dockHandler.GetFigureSticker();
			
			// iFigIndex is assumed to be a valid index into the full figure list, which is the
			// same length as m_bValidFigure.
			if(m_bValidFigure[iFigIndex]) {
				FigureInfo info = FigureManager.GetFigureList()[iFigIndex];
				FigureManager.Instance.SelectEditByInfo(info,
				                                        m_dockHandler.DetectFromDock());
				for(int i = 0, icount = m_itemList.Count; i < icount; ++i) {
					if(m_itemList[i].Unit == info) {
						UICheckbox check = m_itemList[i].GetComponent<UICheckbox>();
						check.isChecked = true;
						m_digitalGrid.GetComponent<UICenterOnSpecific>().CenterOn(check.gameObject);
						break;
					}
				}
				// Figure out which build was activated and make it current
				DialSettings.BuildType buildType = DialSettings.BuildType.LEADER;
				bool bValid = true;
				switch(iSticker) {
				case 9:
					buildType = info.Sticker9;
					break;
				case 10:
					buildType = info.Sticker10;
					break;
				case 11:
					buildType = info.Sticker11;
					break;
				default:
					bValid = false; // Invalid sticker
					break;
				}
				if(bValid) {
					// If no build of the figure matches the sticker's type, the current build
					// stays as it is.
					foreach(DialSettings build in FigureManager.Instance.EditBase.m_builds) {
						if(build.m_buildType == buildType) {
							Debug.Log("ConfigureUnit: Set a build: " + buildType.ToString());
							// Set the selected build
							FigureManager.Instance.EditBase.SetBuild(build);
							break;
						}
					}
				}
				UpdateMainBuilds();
				
				// The build is reported even for an unknown sticker, in which case it is the
				// LEADER default.
				StatTracker.ReportDockFigActivation(info.Name, buildType.ToString(), info.Universe.ToString(), true);
			}
			else {
				// Report to the user that it's not a valid figure
				FigureInfo info = FigureManager.GetFigureList()[iFigIndex];
				
				// Show other universe popup if that happened (others were physically incompatable)
				if(info.Universe == FigureInfo.UniverseType.OTHERAPP) {
					// Prefab is passed as the store URL; if it is empty, ShowOtherApp shows a
					// generic message instead.
					ShowOtherApp(info.Name, info.Prefab);
				}
				
				StatTracker.ReportDockFigActivation(info.Name, "(unknown)", info.Universe.ToString(), true);
			}
		}
	}
	
	public override void InitData(object data) {
		if(data is StartGameInfo) {
			m_info = (StartGameInfo)data;
		}
	}
	
	public void Next() {
		// A hero must be chosen before continuing; the ally step allows none.
		if(FigureManager.Instance.IsEditingMain() && FigureManager.Instance.MainFigure == null) {
			return;
		}
		
		// Clear the dock for another run
		if(m_dockHandler) {
			m_dockHandler.Remove();
		}
		
		// If main, then move to ally
		if(FigureManager.Instance.IsEditingMain()) {
			// Both branches fly the panel out and call Continue once the spring finishes.
			CloseBuildPanel("Continue");
		}
		else { // If ally, move to campaign
			CloseBuildPanel("Continue");
			// When editing the ally, editing ends right away, before the panel animation finishes.
			FigureManager.Instance.EndEditing();
		}
	}
	
	public override void Back() {
		Menu.PlayMenuButtonSound();
		
		if(m_dockHandler) {
			m_dockHandler.Remove();
		}
		
		// If main, then back to main menu
		if(FigureManager.Instance.IsEditingMain()) {
			// Editing the hero uses the navigation popdown to call Exit, so the panel closes
			// without its own callback.
			m_navigation.Popdown(this.gameObject, "Exit");
			CloseBuildPanel();
		}
		else { // If ally, then go back to main builds
			CloseBuildPanel("Exit");
		}
	}
	
	// Here we decide what comes next
	protected void Continue() {
		if(FigureManager.Instance.IsEditingMain()) {
			// After the hero comes the ally, opened on this same screen type.
			FigureManager.Instance.StartEditAlly(Menu, m_info, false);
		}
		else {
			// Clear the ally in case we didn't choose one
			if(FigureManager.Instance.AllyFigure == null) {
				FigureManager.Instance.ClearAlly(true);
			}
			
			Menu.OpenSelectMap(m_info, false);
		}
	}
	
	protected void Exit() {
		if(FigureManager.Instance.IsEditingMain()) {
			FigureManager.Instance.EndEditing();
			// Leaving hero editing drops any ally so the main menu starts clean.
			FigureManager.Instance.ClearAlly(true);
			Menu.OpenMainMenu(false);
		}
		else {
			// Back to hero editing
			FigureManager.Instance.StartEditMain(Menu, m_info, true);
		}
	}
	
	// "Open Dock" button action
	public void ReadDock() {
		FigureManager.Instance.ReadDockForEditing();
		UpdateMainBuilds();
	}
	
	// Updates based on current model
	private void UpdateMainBuilds() {
		if(FigureManager.Instance.EditFigure == null) {
			NGUITools.SetActive(m_build1.gameObject, false);
			NGUITools.SetActive(m_build2.gameObject, false);
			NGUITools.SetActive(m_build3.gameObject, false);
			return; // No main figure
		}
		
		FigureBase base_ = FigureManager.Instance.EditBase;
		
		DialSettings build;
		DialSettings current = null;
		
		if( base_ == null ) {
			NGUITools.SetActive(m_build1.gameObject, false);
			NGUITools.SetActive(m_build2.gameObject, false);
			NGUITools.SetActive(m_build3.gameObject, false);
			return;
		}
		
		build = base_.GetBuildByIndex(0);
		NGUITools.SetActive(m_build1.gameObject, true);
		// The first build button is always shown. Each button uses the DOWN sprite for the current
		// build and UP for the others.
		m_build1.pressedSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
		if(build == base_.CurrentBuild) {
			m_build1.normalSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
			m_build1.hoverSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
			m_bigBuild.spriteName = build.GetBuildButtonIconName() + "TAG";
			current = build;
		}
		else {
			m_build1.normalSprite = build.GetBuildButtonIconName() + "BTN_UP";
			m_build1.hoverSprite = build.GetBuildButtonIconName() + "BTN_UP";
		}
		m_build1.GetComponentInChildren<UISprite>().spriteName = m_build1.normalSprite;

		build = base_.GetBuildByIndex(1);
		// Builds 2 and 3 may be null, and their buttons are hidden when they are.
		if(build != null) { // Appears when undocked
			NGUITools.SetActive(m_build2.gameObject, true);
			m_build2.hoverSprite = build.GetBuildButtonIconName() + "BTN_UP";
			m_build2.pressedSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
			if(build == base_.CurrentBuild) {
				m_build2.normalSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
				m_build2.hoverSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
				m_bigBuild.spriteName = build.GetBuildButtonIconName() + "TAG";
				current = build;
			}
			else {
				m_build2.normalSprite = build.GetBuildButtonIconName() + "BTN_UP";
				m_build2.hoverSprite = build.GetBuildButtonIconName() + "BTN_UP";
			}
			m_build2.GetComponentInChildren<UISprite>().spriteName = m_build2.normalSprite;
		}
		else {
			NGUITools.SetActive(m_build2.gameObject, false); // Disable inappropriate button
		}
		
		build = base_.GetBuildByIndex(2);
		if(build != null) {
			NGUITools.SetActive(m_build3.gameObject, true);
			m_build3.hoverSprite = build.GetBuildButtonIconName() + "BTN_UP";
			m_build3.pressedSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
			if(build == base_.CurrentBuild) {
				m_build3.normalSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
				m_build3.hoverSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
				m_bigBuild.spriteName = build.GetBuildButtonIconName() + "TAG";
				current = build;
			}
			else {
				m_build3.normalSprite = build.GetBuildButtonIconName() + "BTN_UP";
				m_build3.hoverSprite = build.GetBuildButtonIconName() + "BTN_UP";
			}
			m_build3.GetComponentInChildren<UISprite>().spriteName = m_build3.normalSprite;
		}
		else {
			NGUITools.SetActive(m_build3.gameObject, false);
		}
		
		// If no build is current, the info panel is left where it is.
		if(current == null) {
			return;
		}
		
		// Slides the info panel to the left edge, the mirror of the right dock set in Start.
		SpringPosition.Begin(m_buildInfoPanel,
		                     new Vector3(Utils.ScreenRatio() * 768f * -0.5f,
									                        m_buildInfoPanel.transform.localPosition.y,
											                m_buildInfoPanel.transform.localPosition.z),
		                     20f);
		// Localised build descriptions are inventory strings 40 to 45; any other build type leaves
		// the label unchanged.
		switch(current.m_buildType) {
		case DialSettings.BuildType.HEAVY_ARMOR:
			m_buildDescLabel.text = Localizer.GetString("inventory", 40).GetCurrentLocalization();
			break;
		case DialSettings.BuildType.HIGH_SPEED:
			m_buildDescLabel.text = Localizer.GetString("inventory", 41).GetCurrentLocalization();
			break;
		case DialSettings.BuildType.LEADER:
			m_buildDescLabel.text = Localizer.GetString("inventory", 42).GetCurrentLocalization();
			break;
		case DialSettings.BuildType.MELEE_BRUTE:
			m_buildDescLabel.text = Localizer.GetString("inventory", 43).GetCurrentLocalization();
			break;
		case DialSettings.BuildType.RANGED_AREA:
			m_buildDescLabel.text = Localizer.GetString("inventory", 44).GetCurrentLocalization();
			break;
		case DialSettings.BuildType.RANGED_SINGLE:
			m_buildDescLabel.text = Localizer.GetString("inventory", 45).GetCurrentLocalization();
			break;
		}
	}
	
	// Build button actions
	public void SelectBuild1(GameObject button) {
		Menu.PlayMenuButtonSound();
		FigureManager.Instance.EditBase.SetBuild(FigureManager.Instance.EditBase.GetBuildByIndex(0));
		UpdateMainBuilds();
	}
	
	public void SelectBuild2(GameObject button) {
		Menu.PlayMenuButtonSound();
		FigureManager.Instance.EditBase.SetBuild(FigureManager.Instance.EditBase.GetBuildByIndex(1));
		UpdateMainBuilds();
	}
	
	public void SelectBuild3(GameObject button) {
		Menu.PlayMenuButtonSound();
		FigureManager.Instance.EditBase.SetBuild(FigureManager.Instance.EditBase.GetBuildByIndex(2));
		UpdateMainBuilds();
	}
	
	public void NoFigure(GameObject button) {
		// Remove from the dock
		if(m_dockHandler) {
			m_dockHandler.ResetFigure();
		}

		// Kind of misleading, but whatever
		FigureManager.Instance.ClearAlly(false);
		
		UpdateMainBuilds();
	}
	
	public void UnitSelected(bool bSelected) {
		DigitalUnitItem unit = UICheckbox.current.GetComponent<DigitalUnitItem>();

		// Check if need to purchase, handle it
		if(bSelected && !unit.IsBought()) {
			m_buyPanel.Open((StoreItemDetails)unit.GetStoreItem(), this.gameObject, "BuyDigitalFigure");
			return;
		}
		
		// Remove from the dock
		if(m_dockHandler) {
			m_dockHandler.ResetFigure();
		}
		
		if(!bSelected) {
			// Don't remove unless deselecting will not produce an update
			if(m_bEditAlly && FigureManager.Instance.AllyFigure == unit.Unit) {
				FigureManager.Instance.ClearAlly(false);
				UpdateMainBuilds();
				// Puts a placeholder ally back a frame later if nothing else selected one.
				StartCoroutine(CheckIfNeedHologram());
			}

			// Any click will numb the radio button
			UICheckbox.current.enabled = true;
			return;
		}
		
		// Numb the radio button since we shouldn't get by with just deselecting the current one
		if(!m_bEditAlly) {
			// Disabling the hero's checked box stops a second click from leaving no hero chosen.
			UICheckbox.current.enabled = false;
		}

		// Reselecting the figure being edited doesn't reset its build.
		if(unit.Unit != FigureManager.Instance.EditFigure) {
			FigureManager.Instance.SelectEditByInfo(unit.Unit, false);
			UpdateMainBuilds();
		}
		
		m_digitalGrid.GetComponent<UICenterOnSpecific>().CenterOn(unit.gameObject);
	}
	
	// Buying (not " Buy" button)
	protected void BuyDigitalFigure(StoreItemDetails details) {
		// Check cost
		if(details.Price > CurrencyManager.GetSoftMoney()) {
			OnPurchaseFailure("You do not have enough tokens to purchase this figure.");
			return;
		}
		
		OnPurchaseSuccess(details);
	}
	
	// A figure has been purchased, so update UI and consume tokens
	private void OnPurchaseSuccess(StoreItemDetails details) {
		foreach(DigitalUnitItem unit in m_itemList) {
			// Matches by reference to the StoreItemDetails that was handed to the buy panel.
			if(unit.GetStoreItem() == details) {
				unit.GetStoreItem().Bought();
				unit.ClearPrice();
				
				// The price is subtracted, so tokens go down by its amount.
				CurrencyManager.ChangeSoftMoney((int)unit.GetStoreItem().Price * -1);


                // New Currency Manager.
                StatTracker.ReportSoftCurrencyPurchase(unit.GetStoreItem().Name, 1, StatTracker.CHANGE_FIG_SCREEN, true);				
				
				UICheckbox check = unit.GetComponent<UICheckbox>();
				check.isChecked = true;
				
				m_digitalGrid.GetComponent<UICenterOnSpecific>().CenterOn(check.gameObject);
				
				m_buyPanel.Close();
				
				// Auto-select
				FigureManager.Instance.SelectEditByInfo(unit.Unit, false);
				UpdateMainBuilds();
			}
		}
	}
	
	// Couldn't finish the purchase (not enough tokens most likely)
	private void OnPurchaseFailure(string errorMsg) {
		NGUITools.SetActive(m_buyErrorPanel, true);
		m_buyErrorLabel.text = errorMsg;
		m_buyPanel.Close();
	}
	
	// Error popup actions
	private void CloseErrorPanel() {
		NGUITools.SetActive(m_buyErrorPanel, false);
	}
	
	private IEnumerator CheckIfNeedHologram() {
		// Waiting one frame lets the checkbox changes settle before the ally is checked again.
		yield return null; // Wait for updates
		
		// Add hologram if need be
		if(FigureManager.Instance.AllyFigure == null) {
			FigureManager.Instance.AddAlly(true);
			// With only a placeholder ally, the build info panel is hidden off screen.
			m_buildInfoPanel.transform.localPosition = new Vector3(-2000f, m_buildInfoPanel.transform.localPosition.y,
															   m_buildInfoPanel.transform.localPosition.z);
		}
	}
	
	// Figure selected; update text
	public void FigureSelected() {
		// Update title
		m_characterNameLabel.text = FigureManager.Instance.EditFigure.Name;
		
		// Update navigation buttons
		if(FigureManager.Instance.IsEditingMain() && FigureManager.Instance.MainFigure == null) {
			// Next stays disabled until a hero is present.
			return;
		}
		m_navigation.EnableNext(true);
	}
	
	// 3D manip rotates
	public override void OnDrag(Vector2 delta) {
	}
	
	// Fly in build panel
	protected void OpenBuildPanel() {
		Vector3 vFinalPosition = new Vector3(0f, -384f, -1f);
		// Starts 200 units below the target and moves 1 unit in z. For example, the start point is
		// (0, -584, -2).
		m_buildPanel.transform.localPosition = vFinalPosition - new Vector3(0f, 200f, -1f); // Hide panel offscreen
		SpringPosition.Begin(m_buildPanel, vFinalPosition, 15f);
	}
	
	// Fly out build panel
	protected void CloseBuildPanel(string sCallback="") {
		Vector3 vFinalPosition = new Vector3(0f, -584f, -1f);
		// Closing starts 200 units above the off-screen target, at (0, -384, -2), which is about
		// where the open panel rests.
		m_buildPanel.transform.localPosition = vFinalPosition + new Vector3(0f, 200f, -1f);
		SpringPosition panelSpring = SpringPosition.Begin(m_buildPanel, vFinalPosition, 15f);
		
		// Handle spring reaching destination
		if(sCallback.Length > 0) {
			panelSpring.eventReceiver = this.gameObject;
			panelSpring.callWhenFinished = sCallback;
		}
	}
	
	// Popup showing other app to redirect player
	private void ShowOtherApp(string sName, string sURL) {
		NGUITools.SetActive(m_appRedirectPopup, true);
		if(sURL.Length > 0) {
			m_appNameLabel.text = "This figure is only usable with\n" + sName;
			m_sURL = sURL;
			NGUITools.SetActive(m_downloadButton, true);
			NGUITools.SetActive(m_appStoreImage.gameObject, true);
		}
		else {
			m_appNameLabel.text = Utils.GetOtherAppPhysicFigureErrorMsg();
			NGUITools.SetActive(m_downloadButton, false);
			NGUITools.SetActive(m_appStoreImage.gameObject, false);
		}
		// This runs after the branches above, so the app store image is always hidden in the end.
		NGUITools.SetActive(m_appStoreImage.gameObject, false); // Need to get images for this
	}
	
	// Open the store page
	protected void AppRedirect() {
		// m_sURL is set only when ShowOtherApp got a non-empty URL.
		Application.OpenURL(m_sURL);
	}
	
	// Close popup
	protected void CloseOtherApp() {
		NGUITools.SetActive(m_appRedirectPopup, false);
	}
	
	protected void ShowBuildDetails() {
		// Each call adds another popup, and only the latest is kept for CloseBuildDetails.
		m_buildPopup = NGUITools.AddChild(this.gameObject, m_buildDetailsPrefab).GetComponent<BuildDetails>();
		m_buildPopup.Initalize(FigureManager.Instance.EditBase.CurrentBuild);
		m_buildPopup.transform.localPosition = new Vector3(0f, 0f, -20f);
	}
	
	protected void CloseBuildDetails() {
		Menu.PlayMenuButtonSound();
		if(m_buildPopup != null) {
			Destroy(m_buildPopup.gameObject);
		}
		m_buildPopup = null;
	}
	
	protected void BuyGlory() {
		Menu.OpenBuyGlory();
	}
}
