/*
 * Menu screen that shows the main and ally figures' current build icons and lets the player switch
 * builds or open the figure editor. It also steps through an inventory slot, then passes the
 * shared StartGameInfo on to game-mode selection. The info arrives through InitData, or Start
 * creates one if none came. The chosen inventory index stays in a private field and is written
 * back to the info only by Next. Figures and builds live in FigureManager.Instance; after each
 * build change the screen refreshes its icons from there.
 */
using UnityEngine;

public class ConfigureForce : MenuScreen {
	protected StartGameInfo m_info;
	
	public GameObject m_addAlly;
	public GameObject m_allyDock;
	
	public UIButton m_mainBuild1;
	public UIButton m_mainBuild2;
	public UIButton m_mainBuild3;
	
	public UIButton m_allyBuild1;
	public UIButton m_allyBuild2;
	public UIButton m_allyBuild3;
	
	public UIButton m_nextButton;
	public UIButton m_allyButton;
	
	public UISprite m_inventoryIcon;
	/// <summary>
	/// -1 means no item chosen; the inventory buttons keep it between -1 and
	/// StoreInventory.ItemCount - 1.
	/// </summary>
	private int m_iInvIndex = -1;

	void Start() {
		m_addAlly.SetActive(false);
		
		// A fresh info object is used when InitData was never called (it runs before Start).
		if(m_info == null) {
			m_info = new StartGameInfo();
		}
		
		UpdateMainBuilds();
		UpdateAllyBuilds();
		
		// Without a main figure, the next and ally buttons are hidden; otherwise an ally is added
		// through FigureManager.
		if(FigureManager.Instance.MainFigure == null) { 
			NGUITools.SetActive(m_nextButton.gameObject, false);
			NGUITools.SetActive(m_allyButton.gameObject, false);
		}
		else {
			FigureManager.Instance.AddAlly(true);
		}
	}
	
	public override void InitData(object data) {
		// Null or data of any other type leaves m_info and the inventory index unchanged.
		if(data != null && data is StartGameInfo) {
			m_info = (StartGameInfo)data;
			m_iInvIndex = m_info.InventoryIndex;
			UpdateInventoryIcon();
		}
	}
	
	public void AddAlly(GameObject button) {
		m_allyDock.SetActive(true);
		m_addAlly.SetActive(false);
		FigureManager.Instance.AddAlly(true);
	}
	
	/// <summary>
	/// Each dock handler first switches FigureManager to editing that figure, then opens the editor
	/// with that figure's camera settings and the same info object.
	/// </summary>
	public void MainDock(GameObject button) {
		FigureManager.Instance.EditMain();
		Menu.OpenEditFigure(FigureManager.Instance.m_cameraEditMainFig,
							FigureManager.Instance.m_cameraEditMainRotation,
							m_info,
							false);
	}
	
	public void AllyDock(GameObject button) {
		FigureManager.Instance.EditAlly();
		Menu.OpenEditFigure(FigureManager.Instance.m_cameraEditAllyFig,
							FigureManager.Instance.m_cameraEditAllyRotation,
							m_info,
							false);
	}
	
	public void Next(GameObject button) {
		// This is the only place the local index is stored, so Back leaves the info's
		// InventoryIndex as it was.
		m_info.InventoryIndex = m_iInvIndex;
		
		// Just in case they didn't choose an ally, but might later
		if(FigureManager.Instance.AllyFigure == null) {
			FigureManager.Instance.ClearAlly(true);
		}
		
		Menu.OpenSelectGameMode(m_info, false);
	}
	
	public override void Back() {
		// Clear the allies
		FigureManager.Instance.ClearAlly(true);
		Menu.OpenMainMenu(false);
	}
	
	private void UpdateMainBuilds() {
		// Only the first build button is used; it is hidden without a main figure, otherwise its
		// child sprite shows the current build's icon.
		if(FigureManager.Instance.MainFigure == null) {
			NGUITools.SetActive(m_mainBuild1.gameObject, false);
			return; // No main figure
		}
		
		FigureBase base_ = FigureManager.Instance.MainBase;
		DialSettings build = base_.CurrentBuild;
		
		m_mainBuild1.GetComponentInChildren<UISprite>().spriteName = build.GetBuildIconName();
	}
	
	private void UpdateAllyBuilds() {
		if(FigureManager.Instance.AllyFigure == null) {
			NGUITools.SetActive(m_allyBuild1.gameObject, false);
			return; // No ally figure
		}
		
		FigureBase allyBase = FigureManager.Instance.AllyBase;
		DialSettings build = allyBase.CurrentBuild;
		
		m_allyBuild1.GetComponentInChildren<UISprite>().spriteName = build.GetBuildIconName();
	}
	
	/// <summary>
	/// Each select handler applies build 0, 1 or 2 by index on the figure's base, then refreshes
	/// the matching icon.
	/// </summary>
	public void SelectMainBuild1(GameObject button) {
		FigureManager.Instance.MainBase.SetBuild(FigureManager.Instance.MainBase.GetBuildByIndex(0));
		UpdateMainBuilds();
	}
	
	public void SelectMainBuild2(GameObject button) {
		FigureManager.Instance.MainBase.SetBuild(FigureManager.Instance.MainBase.GetBuildByIndex(1));
		UpdateMainBuilds();
	}
	
	public void SelectMainBuild3(GameObject button) {
		FigureManager.Instance.MainBase.SetBuild(FigureManager.Instance.MainBase.GetBuildByIndex(2));
		UpdateMainBuilds();
	}
	
	public void SelectAllyBuild1(GameObject button) {
		FigureManager.Instance.AllyBase.SetBuild(FigureManager.Instance.AllyBase.GetBuildByIndex(0));
		UpdateAllyBuilds();
	}
	
	public void SelectAllyBuild2(GameObject button) {
		FigureManager.Instance.AllyBase.SetBuild(FigureManager.Instance.AllyBase.GetBuildByIndex(1));
		UpdateAllyBuilds();
	}
	
	public void SelectAllyBuild3(GameObject button) {
		FigureManager.Instance.AllyBase.SetBuild(FigureManager.Instance.AllyBase.GetBuildByIndex(2));
		UpdateAllyBuilds();
	}
	
	public void PreviousInventory(GameObject button) {
		--m_iInvIndex;
		// Example: from -1 the decrement gives -2, which is raised back to -1, so stepping back
		// past the empty slot does nothing.
		if(m_iInvIndex < -1) {
			m_iInvIndex = -1;
		}
		UpdateInventoryIcon();
	}
	
	public void NextInventory(GameObject button) {
		++m_iInvIndex;
		// Example: with ItemCount 3, index 2 becomes 3 and is pulled back to 2; with ItemCount 0,
		// index -1 becomes 0 and is pushed back to -1.
		if(m_iInvIndex >= StoreInventory.ItemCount) {
			m_iInvIndex = StoreInventory.ItemCount - 1;
		}
		UpdateInventoryIcon();
	}
	
	private void UpdateInventoryIcon() {
		string sIconName;
		// Index -1 shows a fixed empty sprite; any other index shows that store item's icon.
		if(m_iInvIndex == -1) {
			sIconName = "activated_empty";
		}
		else {
			sIconName = StoreInventory.GetItemAtIndex(m_iInvIndex).Icon;
		}
		
		m_inventoryIcon.spriteName = sIconName;
	}
}
