/*
 * Lets the player swap the figure in the main or ally slot and choose one of its builds, shown as
 * three build buttons. InitData sets which slot is edited and where Back returns to; Start then
 * opens FigureManager editing for that slot, fills a scrolling radio grid with the figures allowed
 * there and creates a dock handler. A new figure can come from tapping a grid item (UnitSelected,
 * with a purchase path for unbought items), from a figure the dock detects during Update, or from
 * ReadDock. Each path selects the figure in FigureManager, replaces the live character in
 * GameState, then refreshes the build buttons and the name label.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ChangeFigureScreen : PauseScreen
{
	public UILabel m_figureName;

	public UISprite m_selectedBuildIcon;

	public UIImageButton m_build1;
	public UIImageButton m_build2;
	public UIImageButton m_build3;

	// done to check to see which starting build will be big
	public UISprite m_bigBuild;

	// done to just check to see if we're dealing with main or ally
	public UISprite m_pageName;
	public UILabel m_copyrightLabel;
	public UILabel m_buildDescLabel;

	public GameObject m_digitalItem;
	public UIDraggablePanel	m_scrollArea;
	public UIGrid m_digitalGrid;

	public GameObject m_appRedirectPopup;
	public UILabel m_appNameLabel;
	public UISprite m_appStoreImage;
	public GameObject m_downloadButton;
	/// <summary>
	/// Set only by ShowOtherApp when it gets a non-empty URL, and opened by AppRedirect.
	/// </summary>
	private string m_sURL;

	public BuyItemPanel m_buyPanel;
	public GameObject m_buyErrorPanel;
	public UILabel m_buyErrorLabel;

	public GameObject m_buildDetailsPrefab;

	private BuildDetails m_buildPopup;

	private DigitalUnitItem m_selected;

	private GameState m_gameState;
	private DockAndTordeRioHandler m_dockHandler;

	/// <summary>
	/// One flag per entry of FigureManager.GetFigureList(), in the same order, so the index the
	/// dock handler reports can be looked up here directly.
	/// </summary>
	private bool[] m_bValidFigure;

	/// <summary>
	/// Only the figures that got a grid item, so its indexes do not line up with m_bValidFigure.
	/// </summary>
	private List<DigitalUnitItem> m_itemList;

	// determines what we're swapping in so we can feed it back in
	private bool m_bMainFigure;
	/// <summary>
	/// True when the screen was opened from the pause flow; Back then returns to the change-force
	/// screen instead of resuming play.
	/// </summary>
	private bool m_bPauseMenu;

	private GameObject m_mainModel;
	private FigureBase m_unit;

	// to prevent a double check
	private bool m_bInit;

	// Use this for initialization
	private void Start()
	{
		// get the gamestate so we can swap it in
		m_gameState = (GameState)FindObjectOfType(typeof(GameState));
		
		// Holds the figure in the other slot (the ally while editing the main one, the main one
		// while editing the ally), so it can be left out of the list. Start reads m_bMainFigure,
		// so InitData has to run first; if it has not, the flag stays false and the ally slot is
		// edited.
		FigureInfo allyInfo;
		if (m_bMainFigure)
		{
			FigureManager.Instance.EditMain();
			allyInfo = FigureManager.Instance.AllyFigure;
		}
		else
		{
			FigureManager.Instance.EditAlly();
			allyInfo = FigureManager.Instance.MainFigure;
		}

		m_figureName.text = FigureManager.Instance.EditFigure.Name;
		
		// set the current build icons
		UpdateBuilds();

		// set all the figures available
		List<FigureInfo> list = FigureManager.GetFigureList();
		
		// Advanced for every figure, shown or skipped, so that m_bValidFigure stays aligned with
		// the list.
		int num = 0;
		m_bValidFigure = new bool[list.Count];
		m_itemList = new List<DigitalUnitItem>();
		
		DigitalUnitItem item;
		UICheckbox box;

		foreach (FigureInfo fig in list)
		{
			// Figures of this type get no grid item and are marked invalid; docking one later
			// opens the redirect popup in Update instead.
			if (fig.Universe == FigureInfo.UniverseType.OTHERAPP)
			{
				m_bValidFigure[num++] = false;
				continue;
			}

			// skip the figure already used by the other slot, figures from an
			// incompatible universe, or allies when picking for the main one
			if (fig == allyInfo
			    || !FigureManager.AreUniversesCompatable(fig.Universe)
			    || (m_bMainFigure && fig.IsAlly))
			{
				m_bValidFigure[num++] = false;
				continue;
			}

			// Every figure that reaches this point gets a grid item wired as a radio button under
			// the grid, reporting back to this object, which is how UnitSelected is called.
			m_bValidFigure[num++] = true;

			// actually add it to the outdisplay
			item = NGUITools.AddChild(m_digitalGrid.gameObject, m_digitalItem).
				GetComponent<DigitalUnitItem>();

			item.Unit = fig;
			item.GetComponent<UIDragPanelContents>().draggablePanel = m_scrollArea;
			m_itemList.Add(item);

			box = item.GetComponent<UICheckbox>();
			box.radioButtonRoot = m_digitalGrid.transform;
			box.eventReceiver = gameObject;

			// The figure already being edited starts checked and is remembered so that Update can
			// scroll to it.
			if (FigureManager.Instance.EditFigure == fig)
			{
				box.isChecked = true;
				m_selected = item;
			}
		}
		
		// Run once, after every item has been added, so the grid lays them out together.
		m_digitalGrid.Reposition();

		// put in the dock handlers
		if (!m_dockHandler)
		{
			// The component is added by its type name and then looked up again with
			// FindObjectOfType to get a typed reference.
			GameObject go = new GameObject("Dock Handler");
			go.AddComponent("DockAndTordeRioHandler");

			m_dockHandler = (DockAndTordeRioHandler)FindObjectOfType(typeof(DockAndTordeRioHandler));
		}

		if (FigureManager.Instance.IsEditingMain())
		{
			m_pageName.spriteName = "Single Player Tag";
		}
		else
		{
			m_pageName.spriteName = "Single Ally Tag";
		}

		if (Utils.CurrentProperty == FigureInfo.UniverseType.DC)
		{
			m_copyrightLabel.text = Localizer.GetString("copyright", 0).GetCurrentLocalization();
		}
		else if (Utils.CurrentProperty == FigureInfo.UniverseType.MARVEL)
		{
			m_copyrightLabel.text = Localizer.GetString("copyright", 3).GetCurrentLocalization();
		}

		// The redirect popup and the purchase error panel both start hidden.
		CloseOtherApp();

		// Hide Error Panel
		NGUITools.SetActive(m_buyErrorPanel, false);
	}

	private void Update()
	{
		// Runs only on the first frame: scrolls the grid to the figure that was checked in Start,
		// or calls CenterOn(1) when none was.
		if (!m_bInit)
		{
			m_bInit = true;

			// move to the one you care about
			if (m_selected != null)
			{
				m_digitalGrid.GetComponent<UICenterOnSpecific>().
					CenterOn(m_selected.gameObject);
			}
			else
			{
				m_digitalGrid.GetComponent<UICenterOnSpecific>().
					CenterOn(1);
			}
		}

		// Polled every frame; a figure placed on the dock is handled only when the handler reports
		// it as new.
		if (m_dockHandler && m_dockHandler.HaveNewFigure())
		{
			int iIndex = m_dockHandler.GetFigureIndex();
			int iSticker = m_dockHandler.GetFigureSticker();

			// The dock index is an index into the full figure list, so a figure that was filtered
			// out of the grid in Start lands in the else branch.
			if (m_bValidFigure[iIndex])
			{
				// grab it and save it
				FigureInfo info = FigureManager.GetFigureList()[iIndex];

				// select it for editing
				FigureManager.Instance.SelectEditByInfo(info, m_dockHandler.DetectFromDock());

				// swap in the new figure
				if (m_bMainFigure)
				{
					m_gameState.ReplacePlayer(FigureManager.Instance.EditFigure); 
				}
				else
				{
					m_gameState.ReplaceAlly(FigureManager.Instance.EditFigure);
				}

				// make sure that it's highlighted
				for (int i = m_itemList.Count, j = 0; j < i; j++)
				{
					if (m_itemList[j].Unit == info)
					{
						UICheckbox box = m_itemList[j].GetComponent<UICheckbox>();
						box.isChecked = true;

						// move to the one you care about
						m_digitalGrid.GetComponent<UICenterOnSpecific>().
							CenterOn(box.gameObject);

						break;
					}
				}

				// look through their dials to determine which one should
				// be activated
				DialSettings.BuildType target = DialSettings.BuildType.LEADER;
				bool bLook = true;
				// Stickers 9, 10 and 11 choose a build type from the figure's info; any other
				// value skips the search and leaves the current build. For example, sticker 10
				// sets target to info.Sticker10, and the first build in EditBase.m_builds with
				// that type becomes the current one.
				switch (iSticker)
				{
				case 9:
					target = info.Sticker9;
					break;
				case 10:
					target = info.Sticker10;
					break;
				case 11:
					target = info.Sticker11;
					break;
				default:
					bLook = false;
					break;
				}

				// if it could find a match, likely just leader
				if (bLook)
				{
					// If no build has the target type, the figure keeps the build it already had.
					foreach (DialSettings set in FigureManager.Instance.EditBase.m_builds)
					{
						if (set.m_buildType == target)
						{
							FigureManager.Instance.EditBase.SetBuild(set);
							break;
						}
					}
				}

				// make sure that the icons are the right ones
				UpdateBuilds();

				FigureChanged();

				// Reported even when no sticker matched, in which case the build type sent is the
				// LEADER default.
				StatTracker.ReportDockFigActivation(info.Name, target.ToString(),
				                                    info.Universe.ToString(), m_bMainFigure);
			}
			else
			{
				// Invalid figures are still reported, with an unknown build; only those of the
				// other-app type show a popup.
				FigureInfo info = FigureManager.GetFigureList()[iIndex];

				if (info.Universe == FigureInfo.UniverseType.OTHERAPP)
				{
					ShowOtherApp(info.Name, info.Prefab);
				}

				StatTracker.ReportDockFigActivation(info.Name, "(unknown)",
				                                    info.Universe.ToString(), m_bMainFigure);
			}
		}
	}

	// simple way to make sure that this goes away
	public void OnDestroy()
	{
		// Cleans up what this screen created: the preview model, if one was drawn, and the dock
		// handler.
		if (m_mainModel != null)
		{
			Destroy(m_mainModel);
		}

		if (m_dockHandler)
		{
			m_dockHandler.Remove();
		}
	}

	/// <summary>
	/// Loads a figure prefab from Resources by path and puts it under the model camera, first
	/// destroying any model drawn before so only one exists at a time.
	/// </summary>
	private void DrawModel(string sPath)
	{
		if (m_mainModel != null)
		{
			Destroy(m_mainModel);
		}
		
		m_mainModel = NGUITools.AddChild(IngameUI.ModelCamera, 
		                                 Resources.Load(sPath) as GameObject);
		
		// make sure it stops spawning this forever
		m_mainModel.GetComponent<FigureBase>().DontSpawnClickRing = true;
		
		m_mainModel.transform.localPosition = new Vector3(-0.05f, -0.81f, 1);
		m_mainModel.transform.localScale = new Vector3(1.1f, 1.1f, 1.1f);
		m_mainModel.transform.rotation = Quaternion.AngleAxis(153, Vector3.up);
	}

	// when you need to do a re-aply
	public void ReadDock(GameObject button)
	{
		// Reads the dock again for the edited slot, then pushes the result into the live game in
		// the same way as a grid selection.
		FigureManager.Instance.ReadDockForEditing();
		UpdateBuilds();
		
		if (m_bMainFigure)
		{
			m_gameState.ReplacePlayer(FigureManager.Instance.EditFigure);  
		}
		else
		{
			m_gameState.ReplaceAlly(FigureManager.Instance.EditFigure);
		}
		
		FigureChanged();
	}

	/// <summary>
	/// Expects a bool array of at least two entries: index 0 says whether the main figure is
	/// edited, index 1 whether the screen came from the pause flow. ChangeForceScreen sends { true,
	/// true } or { false, true }.
	/// </summary>
	public override void InitData(object data)
	{
		bool[] bData = (bool[])data;
		
		m_bMainFigure = bData[0];
		m_bPauseMenu = bData[1];
	}

	public override void Back()
	{
		// These calls read EditFigure and EditBase, so they must run before EndEditing closes the
		// edit session.
		BuildObj.SendData(FigureManager.Instance.EditFigure.Prefab,
		                  FigureManager.Instance.EditBase.GetCurrentBuildIndex());

		HeroEndMatchObj.SendData(FigureManager.Instance.EditFigure.Prefab);

		FigureManager.Instance.EndEditing();

		if (m_bPauseMenu)
		{
			Menu.OpenChangeForce();
		}
		else
		{
			Menu.ResumeGame();
		}
	}

	public void SelectFirstBuild(GameObject button)
	{
		// Sets build slot 0 both on the figure being edited and on the live character in
		// GameState, then copies the resulting build type into that slot's TargetBuild. The other
		// two select methods do the same for slots 1 and 2.
		FigureManager.Instance.EditBase.SetBuildByIndex(0);

		// communicate it to the gamestate
		if (FigureManager.Instance.IsEditingMain())
		{
			m_gameState.PlayerChar.GetComponent<FigureBase>().SetBuildByIndex(0);
			m_gameState.PlayerInfo.TargetBuild = 
				m_gameState.PlayerChar.GetComponent<FigureBase>().
					CurrentBuild.m_buildType;
		}
		else
		{
			m_gameState.AllyChar.GetComponent<FigureBase>().SetBuildByIndex(0);
			m_gameState.AllyInfo.TargetBuild = 
				m_gameState.AllyChar.GetComponent<FigureBase>().
					CurrentBuild.m_buildType;
		}

		UpdateSelectedIcon(0);
	}

	public void SelectSecondBuild(GameObject button)
	{
		FigureManager.Instance.EditBase.SetBuildByIndex(1);

		if (FigureManager.Instance.IsEditingMain())
		{
			m_gameState.PlayerChar.GetComponent<FigureBase>().SetBuildByIndex(1);
			m_gameState.PlayerInfo.TargetBuild =
				m_gameState.PlayerChar.GetComponent<FigureBase>().
					CurrentBuild.m_buildType;
		}
		else
		{
			m_gameState.AllyChar.GetComponent<FigureBase>().SetBuildByIndex(1);
			m_gameState.AllyInfo.TargetBuild =
				m_gameState.AllyChar.GetComponent<FigureBase>().
					CurrentBuild.m_buildType;
		}
		
		UpdateSelectedIcon(1);
	}

	public void SelectThirdBuild(GameObject button)
	{
		FigureManager.Instance.EditBase.SetBuildByIndex(2);

		if (FigureManager.Instance.IsEditingMain())
		{
			m_gameState.PlayerChar.GetComponent<FigureBase>().SetBuildByIndex(2);
			m_gameState.PlayerInfo.TargetBuild =
				m_gameState.PlayerChar.GetComponent<FigureBase>().
					CurrentBuild.m_buildType;
		}
		else
		{
			m_gameState.AllyChar.GetComponent<FigureBase>().SetBuildByIndex(2);
			m_gameState.AllyInfo.TargetBuild =
				m_gameState.AllyChar.GetComponent<FigureBase>().
					CurrentBuild.m_buildType;
		}
		
		UpdateSelectedIcon(2);
	}

	private void UpdateSelectedIcon(int iIndex)
	{
		UpdateBuilds();
	}

	/// <summary>
	/// Refreshes the three build buttons from the edited figure. Every slot that has a build gets
	/// sprites named from its icon name plus a suffix: the current build gets "BTN_DOWN" for normal
	/// and hover and sets the large tag sprite, the others get "BTN_UP". A slot without a build is
	/// hidden.
	/// </summary>
	private void UpdateBuilds()
	{
		// during startup something goes very wrong
		if (FigureManager.Instance.EditBase == null)
		{
			NGUITools.SetActive(m_build1.gameObject, false);
			NGUITools.SetActive(m_build2.gameObject, false);
			NGUITools.SetActive(m_build3.gameObject, false);
			return;
		}

		FigureBase target = FigureManager.Instance.EditBase;
		DialSettings build = target.GetBuildByIndex(0);
		FigureBase fb = FigureManager.Instance.EditBase;
		DialSettings current = null;

		NGUITools.SetActive(m_build1.gameObject, true);
		NGUITools.SetActive(m_build2.gameObject, true);
		NGUITools.SetActive(m_build3.gameObject, true);
		if (build != null)
		{
			// The pressed sprite is always the down variant, whether or not this build is current.
			m_build1.pressedSprite = build.GetBuildButtonIconName() + "BTN_DOWN";

			// see which one is the current
			if (build == fb.CurrentBuild)
			{
				m_build1.normalSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
				m_build1.hoverSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
				m_bigBuild.spriteName = build.GetBuildButtonIconName() + "TAG";
				current = build;
			}
			else
			{
				m_build1.normalSprite = build.GetBuildButtonIconName() + "BTN_UP";
				m_build1.hoverSprite = build.GetBuildButtonIconName() + "BTN_UP";
			}

			// save time, don't HAVE to do it this way
			m_build1.GetComponentInChildren<UISprite>().spriteName = m_build1.normalSprite;
		}
		else
			NGUITools.SetActive(m_build1.gameObject, false);

		build = target.GetBuildByIndex(1);
		if (build != null)
		{
			m_build2.pressedSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
			if (build == fb.CurrentBuild)
			{
				m_build2.normalSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
				m_build2.hoverSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
				m_bigBuild.spriteName = build.GetBuildButtonIconName() + "TAG";
				current = build;
			}
			else
			{
				m_build2.normalSprite = build.GetBuildButtonIconName() + "BTN_UP";
				m_build2.hoverSprite = build.GetBuildButtonIconName() + "BTN_UP";
			}
			
			// save time, don't HAVE to do it this way
			m_build2.GetComponentInChildren<UISprite>().spriteName = m_build2.normalSprite;
		}
		else
			NGUITools.SetActive(m_build2.gameObject, false);
		
		build = target.GetBuildByIndex(2);
		if (build != null)
		{
			m_build3.pressedSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
			if (build == fb.CurrentBuild)
			{
				m_build3.normalSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
				m_build3.hoverSprite = build.GetBuildButtonIconName() + "BTN_DOWN";
				m_bigBuild.spriteName = build.GetBuildButtonIconName() + "TAG";
				current = build;
			}
			else
			{
				m_build3.normalSprite = build.GetBuildButtonIconName() + "BTN_UP";
				m_build3.hoverSprite = build.GetBuildButtonIconName() + "BTN_UP";
			}
			
			// save time, don't HAVE to do it this way
			m_build3.GetComponentInChildren<UISprite>().spriteName = m_build3.normalSprite;
		}
		else
			NGUITools.SetActive(m_build3.gameObject, false);

		// No slot held the current build, so the description label keeps its old text.
		if (current == null)
		{
			return;
		}

		// Each build type maps to its own string in the inventory table; a type not listed leaves
		// the label unchanged.
		switch (current.m_buildType)
		{
			case DialSettings.BuildType.HEAVY_ARMOR:
				m_buildDescLabel.text = Localizer.GetString("inventory", 40).
					GetCurrentLocalization();
				break;
			case DialSettings.BuildType.HIGH_SPEED:
				m_buildDescLabel.text = Localizer.GetString("inventory", 41).
					GetCurrentLocalization();
				break;
			case DialSettings.BuildType.LEADER:
				m_buildDescLabel.text = Localizer.GetString("inventory", 42).
					GetCurrentLocalization();
				break;
			case DialSettings.BuildType.MELEE_BRUTE:
				m_buildDescLabel.text = Localizer.GetString("inventory", 43).
					GetCurrentLocalization();
				break;
			case DialSettings.BuildType.RANGED_AREA:
				m_buildDescLabel.text = Localizer.GetString("inventory", 44).
					GetCurrentLocalization();
				break;
			case DialSettings.BuildType.RANGED_SINGLE:
				m_buildDescLabel.text = Localizer.GetString("inventory", 45).
					GetCurrentLocalization();
				break;
		}
	}

	public void ViewBuild1(GameObject button)
	{
		// Passes on the same two flags this screen received, plus the build in slot 0, so the
		// build view can rebuild this screen on return.
		ViewBuildScreen.PassedData data = new ViewBuildScreen.PassedData();
		data.Data = new bool[] { m_bMainFigure, m_bPauseMenu };
		data.Dial = FigureManager.Instance.EditBase.GetBuildByIndex(0);
		Menu.OpenViewBuild(data);
	}
	
	public void ViewBuild2(GameObject button)
	{
		ViewBuildScreen.PassedData data = new ViewBuildScreen.PassedData();
		data.Data = new bool[] { m_bMainFigure, m_bPauseMenu };
		data.Dial = FigureManager.Instance.EditBase.GetBuildByIndex(1);
		Menu.OpenViewBuild(data);
	}
	
	public void ViewBuild3(GameObject button)
	{
		ViewBuildScreen.PassedData data = new ViewBuildScreen.PassedData();
		data.Data = new bool[] { m_bMainFigure, m_bPauseMenu };
		data.Dial = FigureManager.Instance.EditBase.GetBuildByIndex(2);
		Menu.OpenViewBuild(data);
	}
	
	private void FigureChanged()
	{
		// Sets a flag on Menu before updating the name shown for the edited figure; every figure
		// change here ends with this call.
		Menu.IgnoreNextChange = true;
		m_figureName.text = FigureManager.Instance.EditFigure.Name;
	}

	public void UnitSelected(bool bSelected)
	{
		// get the button that invoked this
		DigitalUnitItem item = UICheckbox.current.GetComponent<DigitalUnitItem>();

		// Unbought figures open the buy panel, which calls BuyDigitalFigure on this object; the
		// live figure is not changed until the purchase goes through.
		if (bSelected && !item.IsBought())
		{
			m_buyPanel.Open(item.GetStoreItem(), gameObject, "BuyDigitalFigure");
		}
		else
		{
			// clear the docks first
			if (m_dockHandler)
			{
				// A grid choice overrides the dock, so the dock's figure is reset first.
				m_dockHandler.ResetFigure();
			}

			// actually go and change the behaviors
			if (!bSelected)
			{
				// The item being unchecked is enabled again, while the newly checked item is
				// disabled so it cannot be clicked again until another item takes the selection.
				UICheckbox.current.enabled = true;
			}
			else
			{
				UICheckbox.current.enabled = false;

				// swap the base out
				if (item.Unit != FigureManager.Instance.EditFigure)
				{
					// hook up the figure info
					FigureManager.Instance.SelectEditByInfo(item.Unit, false);
						
					// fancy version to make it look like it's working
					if (m_bMainFigure)
					{
						m_gameState.ReplacePlayer(FigureManager.Instance.EditFigure);
					}
					else
					{
						m_gameState.ReplaceAlly(FigureManager.Instance.EditFigure);
					}

					// update buttons
					UpdateBuilds();

					FigureChanged();
				}
				
				// move to the one you care about
				m_digitalGrid.GetComponent<UICenterOnSpecific>().
					CenterOn(item.gameObject);
			}
		}
	}

	protected void BuyDigitalFigure(StoreItemDetails details)
	{
		// The same cost check is done twice: here and in OnPurchaseSuccess. Money equal to the
		// price passes both, for example price 100 with 100 tokens.
		if (details.Price > CurrencyManager.GetSoftMoney())
		{
			OnPurchaseFailure("You do not have enough tokens to purchase this figure.");
		}
		else
		{
			OnPurchaseSuccess(details);
		}
	}

	private void OnPurchaseSuccess(StoreItemDetails details)
	{
		foreach (DigitalUnitItem item in m_itemList)
		{
			if (item.GetStoreItem() == details)
			{
				// Marks the item bought, removes its price label and then subtracts the price from
				// the player's soft money.
				if (CurrencyManager.GetSoftMoney() >= item.GetStoreItem().Price)
				{
					item.GetStoreItem().Bought();
					item.ClearPrice();

					// remove money
					CurrencyManager.ChangeSoftMoney((int)item.GetStoreItem().Price * -1);

					// select the figure
					UICheckbox box = item.GetComponent<UICheckbox>();
					box.isChecked = true;

					// move to the one you care about
					m_digitalGrid.GetComponent<UICenterOnSpecific>().
						CenterOn(box.gameObject);

					m_buyPanel.Close();

					// Hook up the figure info
					FigureManager.Instance.SelectEditByInfo(item.Unit, false);

					StatTracker.ReportSoftCurrencyPurchase(item.GetStoreItem().Name, 
					                                       1, 
					                                       StatTracker.CHANGE_FIG_SCREEN, 
					                                       true);

					// fancy version to make it look like it's working
					if (m_bMainFigure)
					{
						m_gameState.ReplacePlayer(FigureManager.Instance.EditFigure);
					}
					else
					{
						m_gameState.ReplaceAlly(FigureManager.Instance.EditFigure);
					}
					
					// update buttons
					UpdateBuilds();
					
					FigureChanged();
				}
				else
				{
					OnPurchaseFailure("You do not have enough Glory to purchase " + item.name);
				}
			}
		}
	}

	/// <summary>
	/// Shows the message on the error panel and closes the buy panel; the panel stays up until
	/// CloseErrorPanel hides it.
	/// </summary>
	private void OnPurchaseFailure(string errorMsg)
	{
		NGUITools.SetActive(m_buyErrorPanel, true);
		m_buyErrorLabel.text = errorMsg;
		m_buyPanel.Close();
	}

	private void CloseErrorPanel()
	{
		NGUITools.SetActive(m_buyErrorPanel, false);
	}

	private IEnumerator CheckIfNeedHologram()
	{
		yield return null;
	}

	/// <summary>
	/// Called from Update with the figure's name and its Prefab field as the URL. A non-empty URL
	/// is kept for AppRedirect and shows the download button; an empty one shows a fixed error
	/// message and hides it.
	/// </summary>
	private void ShowOtherApp(string sName, string sURL)
	{
		// show it
		NGUITools.SetActive(m_appRedirectPopup, true);
		
		// figure out what set to show
		if (sURL.Length > 0)
		{
			m_appNameLabel.text = "This figure is only usable with\n" + sName;
			
			m_sURL = sURL;
			
			NGUITools.SetActive(m_downloadButton, true);
			NGUITools.SetActive(m_appStoreImage.gameObject, true);
		}
		else
		{
			// error message
			m_appNameLabel.text = Utils.GetOtherAppPhysicFigureErrorMsg();
			
			NGUITools.SetActive(m_downloadButton, false);
			NGUITools.SetActive(m_appStoreImage.gameObject, false);
		}
		
		// Make sure we don't show AppStore For New universe!
		NGUITools.SetActive(m_appStoreImage.gameObject, false);
	}

	/// <summary>
	/// Opens whatever URL ShowOtherApp last stored.
	/// </summary>
	protected void AppRedirect()
	{
		Application.OpenURL(m_sURL);
	}

	protected void CloseOtherApp()
	{
		NGUITools.SetActive(m_appRedirectPopup, false);
	}

	protected void ShowBuildDetails()
	{
		// Each call adds a new popup under this screen, set up with the current build and placed
		// at z -20; CloseBuildDetails destroys the one last created.
		m_buildPopup = NGUITools.AddChild(gameObject, m_buildDetailsPrefab).
			GetComponent<BuildDetails>();
		m_buildPopup.Initalize(FigureManager.Instance.EditBase.CurrentBuild);
		m_buildPopup.transform.localPosition = new Vector3(0, 0, -20);
	}
	
	protected void CloseBuildDetails()
	{
		// The reference is cleared even when nothing was open, so a second call does nothing.
		if (m_buildPopup != null)
		{
			Destroy(m_buildPopup.gameObject);
		}
		
		m_buildPopup = null;
	}

	protected void BuyGlory()
	{
		// make it so that when you come back, you come back here
		Menu.OpenStore(true, null, true);
	}
}
