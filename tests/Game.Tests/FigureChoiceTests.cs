/*
 * Rebuilds enough of the main menu, its figure edit screens and the in-match pause screen to test
 * how a hero, its build and an ally are chosen. FigureState reaches FigureManager's static
 * selections so each test starts clean or with a preset choice. Built makes scene objects and
 * Resources prefabs and fills their empty public widget fields with child objects, so screens run
 * without hand wiring. Each test calls FigureState.Reset, then builds figure prefabs and screens,
 * and only then runs frames. EngineHost.Reset stands for a scene change, after which only the
 * static selections carry over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// FigureManager's selections are static and outlive a scene: each test starts from the universe it names.
class FigureState : FigureManager
{
	/// <summary>
	/// Sets the universe first, then clears both selections to -1 with LEADER builds, leaves the
	/// match flag off and turns preloading off.
	/// </summary>
	internal static void Reset(FigureInfo.UniverseType universe)
	{
		Utils.CurrentProperty = universe;
		m_figures = null;
		m_iMainFigureId = m_iAllyFigureId = -1;
		m_mainFigureBuildType = m_allyFigureBuildType = DialSettings.BuildType.LEADER;
		m_bIsInGame = false;
		m_bAllowPreload = false;
	}

	/// <summary>
	/// Lets a test check the hero's build that FigureManager stores alongside the chosen ids.
	/// </summary>
	internal static DialSettings.BuildType SavedMainBuild { get { return m_mainFigureBuildType; } }

	// What the menu chose before the match.
	internal static void Choose(int iMain, int iAlly)
	{
		// Writes the ids directly, skipping the edit screens; -1 means no figure.
		m_iMainFigureId = iMain;
		m_iAllyFigureId = iAlly;
	}
}

// Objects as the editor holds them: each empty public widget or panel field of a game component is
// wired to a child object of its own (recursively for game components); a prefab leaves the scene
// for Resources.
static class Built
{
	internal static GameObject Prefab(string sPath, Action<GameObject> build, params Type[] components)
	{
		// Names the object after the last path segment, so "Figures/Heroes/Batman" becomes
		// "Batman"; a path with no slash keeps its whole text.
		GameObject go = new GameObject(sPath.Substring(sPath.LastIndexOf('/') + 1));
		// Stays inactive so no component's Awake runs before wiring and the build callback have
		// filled its fields.
		go.SetActive(false);
		foreach (Type t in components)
			Wire(go.AddComponent(t), 0);
		if (build != null)
			build(go);
		return EngineHost.AddPrefab(sPath, go);
	}

	/// <summary>
	/// Same order as Prefab, but the object stays in the scene: wiring and setup happen while
	/// inactive, and Awake and OnEnable run only at the SetActive(true) call.
	/// </summary>
	internal static T Scene<T>(string sName, Transform parent = null, Action<T> setup = null) where T : Component
	{
		GameObject go = new GameObject(sName);
		go.SetActive(false);
		go.transform.parent = parent;
		T c = go.AddComponent<T>();
		Wire(c, 0);
		if (setup != null)
			setup(c);
		go.SetActive(true);
		return c;
	}

	/// <summary>
	/// The child is active at once, so under an active parent its Awake runs before any field the
	/// caller sets afterward.
	/// </summary>
	internal static T Child<T>(GameObject parent, string sName) where T : Component
	{
		GameObject go = new GameObject(sName);
		go.transform.parent = parent.transform;
		T c = go.AddComponent<T>();
		Wire(c, 0);
		return c;
	}

	static void Wire(Component c, int iDepth)
	{
		// Only game types are wired; engine and library components are left as they are. Depths 0
		// to 3 are filled, so four levels of nested game components at most.
		if (c.GetType().Assembly != typeof(FigureManager).Assembly || iDepth > 3)
			return;
		foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// Skips any field that already holds a live object; Unity's null check treats a
			// destroyed object as empty, so such a field is filled again.
			if (f.GetValue(c) is UnityEngine.Object o && o != null)
				continue;
			if (f.FieldType == typeof(GameObject))
			{
				GameObject go = new GameObject(f.Name);
				go.transform.parent = c.transform;
				f.SetValue(c, go);
			}
			else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType != typeof(Transform))
			{
				GameObject go = new GameObject(f.Name);
				go.transform.parent = c.transform;
				// Buttons get a collider and a first child carrying a UISprite before the button
				// component is added, so GetChild(0) is that sprite.
				if (f.FieldType == typeof(UIImageButton) || f.FieldType == typeof(UIButton))
				{
					go.AddComponent<BoxCollider>();
					new GameObject("Sprite").transform.parent = go.transform;
					go.transform.GetChild(0).gameObject.AddComponent<UISprite>();
				}
				Component added = go.AddComponent(f.FieldType);
				f.SetValue(c, added);
				// Recurses so a wired game component gets its own widget fields filled, one level
				// deeper.
				Wire(added, iDepth + 1);
			}
		}
	}

	// Hero and ally prefabs for every figure of the list, each with its three builds (the sticker types).
	internal static void Figures()
	{
		// OTHERAPP entries stand for the other app's figures and get no prefabs.
		foreach (FigureInfo info in FigureManager.GetFigureList().Where(i => i.Universe != FigureInfo.UniverseType.OTHERAPP))
		{
			foreach (string sPath in new[] { "Figures/Heroes/" + info.Prefab, "Figures/Allies/" + info.Prefab + "_ally" })
			{
				Prefab(sPath, figure =>
				{
					if (sPath.StartsWith("Figures/Heroes/"))
						Child<IsometricCamera>(figure, "Camera Target");
					// Builds are added in sticker order 9, 10, 11, so build index 0, 1 and 2 map
					// to those stickers; each build has two default clicks.
					foreach (DialSettings.BuildType type in new[] { info.Sticker9, info.Sticker10, info.Sticker11 })
						figure.GetComponent<FigureBase>().m_builds.Add(new DialSettings { m_buildType = type, m_Clicks = new[] { new ClickSetting(), new ClickSetting() } });
				}, typeof(FigureBase));
			}
		}
	}

	// The main menu's own objects: sound, store, figure stands and the menu under the UI camera.
	internal static MenuManager Menu()
	{
		Scene<SoundManager>("SoundManager");
		Scene<StoreManager>("StoreManager");
		// FigureManager is given an AudioSource before it becomes active, ready for when it wakes.
		Scene<FigureManager>("FigureManager", null, f => f.gameObject.AddComponent<AudioSource>());
		Camera mainCamera = Scene<Camera>("Main Camera");
		// The tag is what lets Camera.main find this camera.
		mainCamera.tag = "MainCamera";
		Camera uiCamera = Scene<Camera>("UI Camera");
		// The menu sits under the UI camera; its screen names match the last segment of the prefab
		// paths, such as "ConfigureUnit" from EditScreen.
		return Scene<MenuManager>("MenuManager", uiCamera.transform, m =>
		{
			m.gameObject.AddComponent<AudioSource>();
			m.m_mainCamera = mainCamera;
			m.m_editFigure = "ConfigureUnit";
			m.m_gameSelectMap = "SelectMap";
			m.m_gameOverview = "GameOverview";
		});
	}

	// The figure edit screen and its figure tile.
	internal static void EditScreen()
	{
		Prefab("UI Prefabs/Menu/ConfigureUnit", screen =>
		{
			// Names the tile prefab registered just below, "UI Prefabs/Menu/DigitalUnitItem".
			screen.GetComponent<ConfigureUnit>().m_digitalItem = "DigitalUnitItem";
			screen.GetComponent<ConfigureUnit>().m_digitalGrid.gameObject.AddComponent<UICenterOnSpecific>();
			Child<ConfigNavigation>(screen, "Navigation");
		}, typeof(ConfigureUnit));
		Prefab("UI Prefabs/Menu/DigitalUnitItem", tile =>
		{
			// A tile click goes to "UnitSelected", and tiles start unchecked so no figure is
			// picked before a click.
			tile.GetComponent<UICheckbox>().functionName = "UnitSelected";
			tile.GetComponent<UICheckbox>().startsChecked = false;
		}, typeof(DigitalUnitItem), typeof(UICheckbox), typeof(UIDragPanelContents));
	}

	internal static T Find<T>() where T : UnityEngine.Object
	{
		return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
	}
}

// Choose the hero, its build and an ally (bought with tokens) on the figure edit screens.
public class FigureChoiceTests : GameTest
{
	static GameObject Tile(string sName)
	{
		// First throws if no tile shows that figure, so a missing figure fails the test at once.
		return ((DigitalUnitItem[])UnityEngine.Object.FindObjectsOfType(typeof(DigitalUnitItem))).First(d => d.Unit.Name == sName).gameObject;
	}

	// A DC player in the main menu opens the hero's edit screen.
	static void OpenEditMain()
	{
		FigureState.Reset(FigureInfo.UniverseType.DC);
		Built.Figures();
		Built.EditScreen();
		MenuManager menu = Built.Menu();
		// One frame lets the new scene objects start before the edit screen opens.
		EngineHost.RunFrame();
		FigureManager.Instance.StartEditMain(menu);
		EngineHost.RunFrames(2);
	}

	[Fact]
	public void HeroBuildAndABoughtAllyAreChosenOnTheEditScreens()
	{
		OpenEditMain();
		FigureManager figures = FigureManager.Instance;
		Tile("Batman").SendMessage("OnClick");
		// The second build button; with builds ordered by sticker, this is index 1, Sticker10, as
		// the asserts below expect.
		Built.Find<ConfigureUnit>().SendMessage("SelectBuild2", null);
		Built.Find<ConfigureUnit>().Next();
		// Sixty frames give the screen time to move on from the hero to the ally.
		EngineHost.RunFrames(60);

		Assert.True(figures.IsEditingAlly());
		EngineHost.RunFrame();
		// Adds the difference, so the balance is exactly 1000 whatever it was before.
		CurrencyManager.ChangeSoftMoney(1000 - CurrencyManager.GetSoftMoney());
		Tile("Green Lantern").SendMessage("OnClick");
		Built.Find<BuyItemPanel>().SendMessage("Purchase");
		Built.Find<ConfigureUnit>().Next();
		EngineHost.RunFrames(60);

		Assert.Equal("Batman", figures.MainFigure.Name);
		Assert.Equal(figures.MainFigure.Sticker10, figures.MainBase.CurrentBuild.m_buildType);
		Assert.Equal("Green Lantern", figures.AllyFigure.Name);
		Assert.NotNull(figures.AllyBase);
		Assert.True(((StoreItemPersistant)StoreManager.Instance.GetStoreItem(figures.AllyFigure.StoreId)).IsBought());
		// 1000 minus a 500 price for Green Lantern.
		Assert.Equal(500, CurrencyManager.GetSoftMoney());
		Assert.Equal(figures.MainFigure.Sticker10, FigureState.SavedMainBuild);
	}

	[Fact]
	public void MainChangeDropsASameOrOtherUniverseAllyAndTheStandsRespawnWithTheirBuilds()
	{
		FigureState.Reset(FigureInfo.UniverseType.DC);
		Built.Figures();
		Built.Menu();
		EngineHost.RunFrame();
		FigureManager figures = FigureManager.Instance;
		List<FigureInfo> list = FigureManager.GetFigureList();
		figures.EditMain();
		figures.SelectEditByInfo(list[7], true);	// Batman
		figures.EditAlly();
		// With Batman at index 7, the ally read from the dock is index 8.
		Assert.Equal(8, figures.ReadDockForAlly());	// the next DC figure after the hero
		figures.EditMain();
		figures.SelectEditByInfo(list[8], true);	// the ally becomes the hero
		Assert.Null(figures.AllyFigure);
		figures.EditAlly();
		figures.SelectEditByInfo(list[9], true);	// Wonder Woman
		figures.EditMain();
		figures.SelectEditByInfo(list[20], true);	// The Dark Knight's Batman
		Assert.Null(figures.AllyFigure);
		figures.EditAlly();
		figures.SelectEditByInfo(list[21], true);	// Catwoman
		figures.EditMain();
		figures.SelectEditById(7);	// Batman again, by index: Catwoman is from another universe
		Assert.Null(figures.AllyFigure);
		figures.SelectEditById(20);
		figures.EditAlly();
		figures.SelectEditByInfo(list[21], true);
		figures.MainBase.SetBuildByIndex(2);
		figures.AllyBase.SetBuildByIndex(1);
		figures.EndEditing();

		// Back from a match: a new menu respawns both on their stands with the builds kept.
		EngineHost.Reset();
		Built.Figures();
		Built.Menu();
		EngineHost.RunFrame();
		figures = FigureManager.Instance;
		Assert.Equal("Batman", figures.MainFigure.Name);
		Assert.Equal(2, figures.MainBase.GetCurrentBuildIndex());
		Assert.Equal("Catwoman", figures.AllyFigure.Name);
		Assert.Equal(1, figures.AllyBase.GetCurrentBuildIndex());
	}

	[Fact]
	public void DockOnTheEditScreenPicksTheStickerBuildOrPointsToTheOtherApp()
	{
		OpenEditMain();
		ConfigureUnit screen = Built.Find<ConfigureUnit>();
		DockAndTordeRioHandler dock = Built.Find<DockAndTordeRioHandler>();

		dock.SetTest("[E00002]");	// Batman, sticker 11
		EngineHost.RunFrames(2);
		Assert.Equal("Batman", FigureManager.Instance.MainFigure.Name);
		Assert.Equal(FigureManager.Instance.MainFigure.Sticker11, FigureManager.Instance.MainBase.CurrentBuild.m_buildType);
		Assert.Equal("Batman", screen.m_characterNameLabel.text);
		Assert.False(screen.m_appRedirectPopup.activeSelf);

		dock.SetTest("[610001]");	// a Marvel figure: only the other app can use it
		EngineHost.RunFrames(2);
		Assert.True(screen.m_appRedirectPopup.activeSelf);
		Assert.Equal(Utils.GetOtherAppPhysicFigureErrorMsg(), screen.m_appNameLabel.text);
		Assert.Equal("Batman", FigureManager.Instance.MainFigure.Name);
	}

	[Fact]
	public void TooFewTokensLeaveADigitalFigureUnbought()
	{
		OpenEditMain();
		// Sets the balance to exactly 100, below the 500 that Green Lantern cost in the first
		// test.
		CurrencyManager.ChangeSoftMoney(100 - CurrencyManager.GetSoftMoney());

		Tile("Green Lantern").SendMessage("OnClick");
		Built.Find<BuyItemPanel>().SendMessage("Purchase");
		Assert.True(Built.Find<ConfigureUnit>().m_buyErrorPanel.activeSelf);
		Assert.Equal("You do not have enough tokens to purchase this figure.", Built.Find<ConfigureUnit>().m_buyErrorLabel.text);
		Assert.False(Tile("Green Lantern").GetComponent<DigitalUnitItem>().IsBought());
		Assert.Equal(100, CurrencyManager.GetSoftMoney());
		// The failed purchase also leaves no hero chosen.
		Assert.Null(FigureManager.Instance.MainFigure);
	}

	[Fact]
	public void ForceScreenShowsTheBuildsAndStepsTheInventoryItemWithinTheStore()
	{
		FigureState.Reset(FigureInfo.UniverseType.DC);
		Built.Figures();
		MenuManager menu = Built.Menu();
		EngineHost.RunFrame();
		FigureManager.Instance.EditMain();
		FigureManager.Instance.SelectEditByInfo(FigureManager.GetFigureList()[7], true);
		StartGameInfo info = new StartGameInfo();
		// The setup runs while the object is inactive, so Menu and the StartGameInfo are set
		// before it wakes.
		ConfigureForce force = Built.Scene<ConfigureForce>("ConfigureForce", menu.transform, f => { f.Menu = menu; f.InitData(info); });
		EngineHost.RunFrame();
		Assert.Equal("build_leader", force.m_mainBuild1.GetComponentInChildren<UISprite>().spriteName);
		force.SelectMainBuild3(null);
		Assert.Equal("build_ranged_single", force.m_mainBuild1.GetComponentInChildren<UISprite>().spriteName);

		// Stepping back from the start shows the empty slot.
		force.PreviousInventory(null);
		Assert.Equal("activated_empty", force.m_inventoryIcon.spriteName);
		// Two steps past the count still end on the last item, so stepping forward stops at the
		// end and does not wrap.
		for (int i = 0; i < StoreInventory.ItemCount + 2; i++)
			force.NextInventory(null);
		Assert.Equal(StoreInventory.GetItemAtIndex(StoreInventory.ItemCount - 1).Icon, force.m_inventoryIcon.spriteName);
		force.Next(null);
		// Next writes the shown item's index into the start info.
		Assert.Equal(StoreInventory.ItemCount - 1, info.InventoryIndex);
	}

	[Fact]
	public void PauseMenuChangesTheHerosBuildAndSwapsTheHeroInTheMatch()
	{
		FigureState.Reset(FigureInfo.UniverseType.DC);
		Built.Figures();
		Built.EditScreen();
		FigureManager.GetFigureList();
		// Batman chosen as hero, no ally, as the menu would leave it before a match.
		FigureState.Choose(7, -1);
		FigureManager.IsInGame = true;
		Built.Scene<SoundManager>("SoundManager");
		Built.Scene<StoreManager>("StoreManager");
		Built.Scene<FigureManager>("FigureManager", null, f => f.gameObject.AddComponent<AudioSource>());
		Localizer.LoadStrings("copyright", "copyright");	// loaded by the main menu before the match
		GameState state = Built.Scene<GameState>("Game State");
		state.PlayerInfo = FigureManager.GetFigureList()[7];
		state.PlayerCharName = "Batman";
		// Spawns the hero from PlayerInfo, so state.PlayerChar exists before the pause screen
		// opens.
		state.LoadPlayer();
		IngamePause pause = Built.Scene<IngamePause>("Pause");
		ChangeFigureScreen screen = Built.Scene<ChangeFigureScreen>("Change Figure", pause.transform, c =>
		{
			c.Menu = pause;
			c.InitData(new[] { true, true });
			// Reuses the tile prefab that EditScreen registered.
			c.m_digitalItem = EngineHost.Prefabs["UI Prefabs/Menu/DigitalUnitItem"];
			c.m_digitalGrid.gameObject.AddComponent<UICenterOnSpecific>();
		});
		EngineHost.RunFrames(2);

		screen.SelectSecondBuild(null);
		Assert.Equal(1, state.PlayerChar.GetComponent<FigureBase>().GetCurrentBuildIndex());
		Assert.Equal(1, FigureManager.Instance.MainBase.GetCurrentBuildIndex());
		// Index 1 is Sticker10, and it is kept as the figure's target build.
		Assert.Equal(state.PlayerInfo.Sticker10, state.PlayerInfo.TargetBuild);

		GameObject batman = state.PlayerChar;
		Tile("Superman").SendMessage("OnClick");
		// One frame lets the old hero object be destroyed before the checks.
		EngineHost.RunFrame();
		Assert.True(batman == null);
		Assert.Equal("Superman", state.PlayerCharName);
		Assert.Equal("Superman", state.PlayerInfo.Name);
		Assert.Equal("Superman", FigureManager.Instance.MainFigure.Name);
		Assert.Equal("Superman", screen.m_figureName.text);
		Assert.True(pause.IgnoreNextChange);
	}
}
