/*
 * Tests the menu path from picking a game mode, map, difficulty and villain pack to the loaded
 * level. LayMenu sets the universe, builds the map-screen, map-item, overview and villain-item
 * prefabs, and registers four villain packs and four scenario maps. It then returns the menu;
 * tests may still add maps or packs before opening a screen. ChooseFigures sets the hero and ally
 * before the map or overview screen is opened. The tests then drive the screens through their
 * methods and SendMessage and check labels, token balances, play-button colliders, PlayerPrefs and
 * the resulting GameState.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Game mode, map (unlocked by completed maps), difficulty and villain pack, then the match starts.
public class MatchStartTests : GameTest
{
	// The map and overview screens, their list items, and what the main menu scene holds for them: scenarios and villain packs.
	static MenuManager LayMenu()
	{
		// The universe set here filters the lists. Of the survival maps, Docks (ALL) and Tower
		// (DC) are shown and Asgard (MARVEL) is not. Of the easy packs, Thugs and Bosses are shown
		// and Avengers is not.
		FigureState.Reset(FigureInfo.UniverseType.DC);
		Built.Figures();
		Built.Prefab("UI Prefabs/Menu/SelectMap", select =>
		{
			SelectMap sm = select.GetComponent<SelectMap>();
			sm.m_itemPrefab = "MapItem";
			sm.m_itemGrid.gameObject.AddComponent<UICenterOnSpecific>();
			Built.Child<BuyItemPanel>(select, "Buy Panel");
			// Both mode buttons become UICheckboxes that call SelectMode on the select screen and
			// share it as radio root, so checking one mode unchecks the other; both start
			// unchecked.
			foreach (UIImageButton button in new[] { sm.m_survivalButton, sm.m_kothButton })
			{
				UICheckbox box = button.gameObject.AddComponent<UICheckbox>();
				box.startsChecked = false;
				box.functionName = "SelectMode";
				box.eventReceiver = select;
				box.radioButtonRoot = select.transform;
			}
		}, typeof(SelectMap));
		// The map screen instantiates this by its short name, set as m_itemPrefab above, which
		// matches the last part of this path.
		Built.Prefab("UI Prefabs/Menu/MapItem", null, typeof(NewMapItem), typeof(UIDragPanelContents), typeof(UIButtonMessage));

		Built.Prefab("UI Prefabs/Menu/GameOverview", overview =>
		{
			GameOverview go = overview.GetComponent<GameOverview>();
			go.m_villainItemPrefab = "VillainItem";
			go.m_grid.gameObject.AddComponent<UICenterOnSpecific>();
			go.m_mapInfo.gameObject.AddComponent<BoxCollider>();
			Built.Child<UIGrid>(go.m_highScoreList, "Table");
			Built.Child<BuyItemPanel>(overview, "Buy Panel");
		}, typeof(UIDraggablePanel), typeof(GameOverview));
		Built.Prefab("UI Prefabs/Menu/VillainItem", item =>
		{
			item.GetComponent<UICheckbox>().startsChecked = false;
			item.GetComponent<VillainSetItem>().m_villainIcons = new[] { Built.Child<UISprite>(item, "Icon") };
		}, typeof(VillainSetItem), typeof(UICheckbox));

		// The pack set covers three filters: Bosses needs Thugs beaten, Avengers is off-universe,
		// and Hard is shown only under the hard difficulty.
		VillainSetDescriptor first = Pack("Thugs", VillainSetDescriptor.Difficulty.EASY, FigureInfo.UniverseType.ALL);
		Pack("Bosses", VillainSetDescriptor.Difficulty.EASY, FigureInfo.UniverseType.DC).m_setPrereqs = new[] { first };
		Pack("Avengers", VillainSetDescriptor.Difficulty.EASY, FigureInfo.UniverseType.MARVEL);
		Pack("Hard", VillainSetDescriptor.Difficulty.HARD, FigureInfo.UniverseType.ALL);

		// The last two arguments are list position and completed maps needed. Tower is at position
		// 0 but needs one completed map, so it is listed before Docks yet starts locked.
		Map("Docks", "arena_docks", StartGameInfo.GameMode.SURVIVAL, FigureInfo.UniverseType.ALL, 1, 0);
		Map("Tower", "arena_tower", StartGameInfo.GameMode.SURVIVAL, FigureInfo.UniverseType.DC, 0, 1);
		Map("Hill", "arena_hill", StartGameInfo.GameMode.KOTH, FigureInfo.UniverseType.DC, 2, 0);
		Map("Asgard", "arena_asgard", StartGameInfo.GameMode.SURVIVAL, FigureInfo.UniverseType.MARVEL, 3, 0);
		return Built.Menu();
	}

	/// <summary>
	/// Each pack is a prefab under "VillainPacks/&lt;name&gt;" with no prerequisites by default.
	/// The descriptor is returned so callers can add prerequisites or a price afterwards.
	/// </summary>
	static VillainSetDescriptor Pack(string sName, VillainSetDescriptor.Difficulty difficulty, FigureInfo.UniverseType universe)
	{
		VillainSetDescriptor set = Built.Prefab("VillainPacks/" + sName, null, typeof(VillainSetDescriptor)).GetComponent<VillainSetDescriptor>();
		set.Name = sName;
		set.m_difficulty = difficulty;
		set.Universe = universe;
		set.VillanIcons = new[] { "boss1", "boss2" };
		set.m_setPrereqs = new VillainSetDescriptor[0];
		return set;
	}

	/// <summary>
	/// m_sFirstScene is the scene loaded after the load screen on Play. m_iSetCompletedCount is how
	/// many completed maps unlock this one.
	/// </summary>
	static Scenario Map(string sName, string sScene, StartGameInfo.GameMode mode, FigureInfo.UniverseType universe, int iPosition, int iCompleted)
	{
		return Built.Scene<Scenario>(sName, null, s =>
		{
			s.m_sScenarioName = sName;
			s.m_sFirstScene = sScene;
			s.m_scenarioDescription = sName + " map";
			s.m_gameMode = mode;
			s.m_property = universe;
			s.m_mapListPosition = iPosition;
			s.m_iSetCompletedCount = iCompleted;
		});
	}

	/// <summary>
	/// Names come in FindObjectsOfType order, and the assertions compare them as an ordered
	/// sequence.
	/// </summary>
	static string[] MapNames()
	{
		return ((NewMapItem[])Object.FindObjectsOfType(typeof(NewMapItem))).Select(m => m.MapInfo.m_sScenarioName).ToArray();
	}

	/// <summary>
	/// First throws InvalidOperationException when no tile has that scenario name.
	/// </summary>
	static GameObject MapTile(string sName)
	{
		return ((NewMapItem[])Object.FindObjectsOfType(typeof(NewMapItem))).First(m => m.MapInfo.m_sScenarioName == sName).gameObject;
	}

	static VillainSetItem PackTile(string sName)
	{
		return ((VillainSetItem[])Object.FindObjectsOfType(typeof(VillainSetItem))).First(v => v.VillainSet.Name == sName);
	}

	// The hero (Batman, second build) and ally (Superman) chosen before, then the map screen.
	static SelectMap OpenSelectMap(MenuManager menu)
	{
		ChooseFigures();
		menu.OpenSelectMap(null);
		EngineHost.RunFrames(2);
		return Built.Find<SelectMap>();
	}

	// The overview screen for a survival map, after the hero and ally were chosen.
	static GameOverview OpenOverview(MenuManager menu)
	{
		EngineHost.RunFrame();
		ChooseFigures();
		menu.OpenGameOverview(new StartGameInfo { ScenarioDefine = Built.Find<Scenario>(), Mode = StartGameInfo.GameMode.SURVIVAL });
		EngineHost.RunFrames(2);
		return Built.Find<GameOverview>();
	}

	static void ChooseFigures()
	{
		FigureManager figures = FigureManager.Instance;
		figures.EditMain();
		// Later assertions expect figure indices 7 and 8 and a hero TargetBuild equal to Sticker10
		// after SetBuildByIndex(1).
		figures.SelectEditByInfo(FigureManager.GetFigureList()[7], true);
		figures.MainBase.SetBuildByIndex(1);
		figures.EditAlly();
		figures.SelectEditByInfo(FigureManager.GetFigureList()[8], true);
		figures.EndEditing();
	}

	[Fact]
	public void MapUnlockedByACompletedMapAndAnEasyPackStartTheMatch()
	{
		MenuManager menu = LayMenu();
		EngineHost.RunFrame();
		SelectMap select = OpenSelectMap(menu);
		Assert.Equal(new[] { "Tower", "Docks" }, MapNames());	// this universe's survival maps by list position

		// No map is completed yet, so Tower is refused with the unlock message. Recording Docks as
		// completed makes the second selection open the overview.
		select.OnSelectMap(MapTile("Tower"));
		Assert.Equal("You must complete 1 map to unlock this map!", select.m_buyErrorLabel.text);
		ScoreManager.MapSetCompleted("arena_docks", null);
		select.OnSelectMap(MapTile("Tower"));
		EngineHost.RunFrames(60);

		GameOverview overview = Built.Find<GameOverview>();
		Assert.Equal("Tower map", overview.m_mapDescription.text);
		Assert.Equal(new[] { "Bosses", "Thugs" }, ((VillainSetItem[])Object.FindObjectsOfType(typeof(VillainSetItem))).Select(v => v.VillainSet.Name).OrderBy(n => n));
		PackTile("Thugs").SendMessage("OnClick");
		// The loader is set before Play so the host lays the target scene. Play shows "LoadScreen"
		// first, and two frames later the scenario's first scene is loaded.
		EngineHost.LevelLoader = Scenes.Lay;
		overview.Play();
		Assert.Equal("LoadScreen", Application.loadedLevelName);
		EngineHost.RunFrames(2);
		Assert.Equal("arena_tower", Application.loadedLevelName);

		GameState state = Built.Find<GameState>();
		Assert.Equal("Tower", state.CurrentScenario.m_sScenarioName);
		Assert.Equal("VillainPacks/Thugs", state.CurrentScenario.LevelPackName);
		Assert.Equal("Batman", state.PlayerCharName);
		Assert.Equal(state.PlayerInfo.Sticker10, state.PlayerInfo.TargetBuild);
		Assert.Equal("Superman", state.AllyInfo.Name);
		Assert.Equal("Superman_ally", state.AllyName);
		Assert.Equal(7, state.PlayerFigIndex);
		Assert.Equal(8, state.AllyFigIndex);
		// The chosen mode and difficulty persist in PlayerPrefs as their enum values.
		Assert.Equal((int)StartGameInfo.GameMode.SURVIVAL, PlayerPrefs.GetInt("GameMode"));
		Assert.Equal((int)VillainSetDescriptor.Difficulty.EASY, PlayerPrefs.GetInt("Difficulty"));
	}

	// A priced map and a priced pack are bought with tokens on their screens' buy panels, refused while too few.
	[Fact]
	public void AMapIsBoughtWithTokensOnTheMapScreen()
	{
		MenuManager menu = LayMenu();
		Map("Arena", "Arena01", StartGameInfo.GameMode.SURVIVAL, FigureInfo.UniverseType.ALL, 4, 0).m_sStoreItemId = "map_arena01";
		EngineHost.RunFrame();
		SelectMap select = OpenSelectMap(menu);
		BuyItemPanel panel = Built.Find<BuyItemPanel>();
		// ChangeSoftMoney takes a delta, so adding 100 minus the balance sets it to exactly 100.
		CurrencyManager.ChangeSoftMoney(100 - CurrencyManager.GetSoftMoney());
		GameObject tile = MapTile("Arena");
		select.OnSelectMap(tile);
		panel.SendMessage("Purchase");
		Assert.Equal("You do not have enough tokens (100) to purchase this item.", select.m_buyErrorLabel.text);
		Assert.False(tile.GetComponent<NewMapItem>().IsMapPurchased());

		// The balance goes from 100 to 500. After the purchase 100 remains, so the map cost 400.
		CurrencyManager.ChangeSoftMoney(400);
		select.OnSelectMap(tile);
		panel.SendMessage("Purchase");
		Assert.Equal(100, CurrencyManager.GetSoftMoney());
		// Once the map is bought, selecting it opens the overview instead of the buy panel.
		select.OnSelectMap(tile);
		EngineHost.RunFrames(60);
		Assert.Equal("Arena map", Built.Find<GameOverview>().m_mapDescription.text);
	}

	[Fact]
	public void APackIsBoughtWithTokensOnTheOverviewScreen()
	{
		MenuManager menu = LayMenu();
		VillainSetDescriptor pack = Pack("TestVillainPack", VillainSetDescriptor.Difficulty.EASY, FigureInfo.UniverseType.DC);
		pack.Price = 300;
		pack.StoreId = "villains02_pack";
		GameOverview overview = OpenOverview(menu);
		BuyItemPanel panel = Built.Find<BuyItemPanel>();
		// At 100 tokens the 300-token pack is refused and the balance is unchanged. Adding 300
		// makes 400, and buying leaves 100.
		CurrencyManager.ChangeSoftMoney(100 - CurrencyManager.GetSoftMoney());
		PackTile("TestVillainPack").SendMessage("OnClick");
		panel.SendMessage("Purchase");
		Assert.Equal("You do not have enough tokens to purchase this villain pack.", overview.m_buyErrorLabel.text);
		Assert.Equal(100, CurrencyManager.GetSoftMoney());
		Assert.False(pack.IsBought());
		// While the selected pack is not bought, the play button's collider stays off, so it
		// cannot be pressed.
		Assert.False(overview.m_playButton.collider.enabled);

		CurrencyManager.ChangeSoftMoney(300);
		panel.SendMessage("Purchase");
		Assert.Equal(100, CurrencyManager.GetSoftMoney());
		Assert.True(pack.IsBought());
		Assert.True(overview.m_playButton.collider.enabled);
	}

	[Fact]
	public void ModeScreenListsItsModesMapsAndTheMapScreenSwitchesAndSavesTheMode()
	{
		MenuManager menu = LayMenu();
		EngineHost.RunFrame();
		ChooseFigures();
		SelectGameMode mode = Built.Scene<SelectGameMode>("SelectGameMode", menu.transform, m => m.Menu = menu);
		mode.SelectKing(null);
		EngineHost.RunFrames(2);
		SelectMap select = Built.Find<SelectMap>();
		Assert.Equal(new[] { "Hill" }, MapNames());
		Assert.Equal((int)StartGameInfo.GameMode.KOTH, PlayerPrefs.GetInt("GameMode"));

		select.m_survivalButton.SendMessage("OnClick");
		EngineHost.RunFrame();
		Assert.Equal(new[] { "Tower", "Docks" }, MapNames());
		Assert.Equal("Survival", select.m_modeTitle.text);
		Assert.Equal((int)StartGameInfo.GameMode.SURVIVAL, PlayerPrefs.GetInt("GameMode"));
	}

	[Fact]
	public void PackPrerequisiteGatesThePlayButtonAndDifficultyRelistsThePacks()
	{
		GameOverview overview = OpenOverview(LayMenu());
		Assert.Equal("Bosses", PackTile("Bosses").VillainSet.Name);
		Assert.False(overview.m_playButton.collider.enabled);	// first shown, but Thugs is not beaten yet

		// A recorded score under the Thugs pack path marks that pack as beaten. Clicking Thugs and
		// then Bosses makes the screen recheck Bosses' prerequisite.
		ScoreManager.NewScore("arena_docks", ArenaManager.ArenaType.Survival, "VillainPacks/Thugs", 400, 2, 7, 8);
		PackTile("Thugs").SendMessage("OnClick");
		PackTile("Bosses").SendMessage("OnClick");
		Assert.True(overview.m_playButton.collider.enabled);

		// Selecting hard relists the packs: only Hard matches the new difficulty, and the choice
		// is saved.
		overview.SendMessage("SelectHard");
		EngineHost.RunFrame();
		Assert.Equal(new[] { "Hard" }, ((VillainSetItem[])Object.FindObjectsOfType(typeof(VillainSetItem))).Select(v => v.VillainSet.Name));
		Assert.Equal((int)VillainSetDescriptor.Difficulty.HARD, PlayerPrefs.GetInt("Difficulty"));
	}

	/// <summary>
	/// With any-mode, one beaten prerequisite is enough (row two). With all-mode, beating only A is
	/// not (row three), and both are needed (row four). With none beaten, C is unavailable either
	/// way.
	/// </summary>
	[Theory]
	[InlineData(false, false, false, false)]
	[InlineData(false, true, false, true)]
	[InlineData(true, true, false, false)]
	[InlineData(true, true, true, true)]
	public void PackPrerequisitesNeedAnyOrEveryPackBeaten(bool bRequireAll, bool bFirstBeaten, bool bSecondBeaten, bool bAvailable)
	{
		VillainSetDescriptor a = Pack("A", VillainSetDescriptor.Difficulty.EASY, FigureInfo.UniverseType.ALL);
		VillainSetDescriptor b = Pack("B", VillainSetDescriptor.Difficulty.EASY, FigureInfo.UniverseType.ALL);
		VillainSetDescriptor c = Pack("C", VillainSetDescriptor.Difficulty.EASY, FigureInfo.UniverseType.ALL);
		c.m_setPrereqs = new[] { a, b };
		c.m_requireAllPrereqs = bRequireAll;
		if (bFirstBeaten)
			ScoreManager.NewScore("any", ArenaManager.ArenaType.Survival, "VillainPacks/A", 100, 2, 7, -1);
		if (bSecondBeaten)
			ScoreManager.NewScore("any", ArenaManager.ArenaType.Survival, "VillainPacks/B", 100, 2, 7, -1);
		Assert.Equal(bAvailable, c.IsAvailable(ArenaManager.ArenaType.Survival));
	}
}
