/*
 * Tests the token economy and match saves through the game's own components on the engine host.
 * Balances are kept per universe in PlayerPrefs, and StoreManager builds the store lists that the
 * store screen shows. Purchases are driven by taps on that screen, and purchase answers come from
 * a responder set by the test. Matches are saved, the engine is reset, and the save is resumed
 * from the menu. StoreScreen and MainMenuStore build the screen that Buy taps through.
 * SaveMatchAndRestart and TapPlay leave the save tests with only what PlayerPrefs kept across the
 * reset.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

// Soft currency, store purchase, in-app purchase, save and resume.
public class EconomyTests : GameTest
{
	const string ROBIN = "com.quanezo.torderio.elite.02r_robin";

	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every test. Static state
	/// outlives instances, so without this a balance or listener from one test would reach the
	/// next.
	/// </summary>
	public EconomyTests()
	{
		// As at a fresh start of the program: DC chosen, no balance cached, no paid answer set, no
		// store listeners left from an earlier test.
		Utils.CurrentProperty = FigureInfo.UniverseType.DC;
		// The field is private and static, so it is reached by reflection. If it were renamed,
		// GetField would return null and SetValue would throw, failing every test here.
		typeof(CurrencyManager).GetField("m_iSoftMoney", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
		AmazonIAP.TestPurchaseResponder = null;
		// Only delegate-typed static fields of the two managers are nulled, which drops listeners
		// an earlier test's store subscribed; their other static fields are left as they are.
		foreach (System.Type t in new[] { typeof(InAppPurchaseManager), typeof(AmazonIAPManager) })
			foreach (FieldInfo f in t.GetFields(BindingFlags.NonPublic | BindingFlags.Static))
				if (typeof(System.Delegate).IsAssignableFrom(f.FieldType))
					f.SetValue(null, null);
	}

	// The store screen as its prefab holds it: tabs, popups, scroll grid, buy panel and an item template.
	static StoreScreen StoreScreen()
	{
		// The template is a button that sends ItemSelected and carries MenuStoreItem, so Buy can
		// find each shown copy by that component.
		GameObject item = Built.Prefab("UI Prefabs/Menu/StoreItem", i => i.AddComponent<UIButtonMessage>().functionName = "ItemSelected", typeof(MenuStoreItem), typeof(UIDragPanelContents));
		return Built.Scene<StoreScreen>("Store", null, s =>
		{
			UIDraggablePanel scroll = Built.Child<UIDraggablePanel>(s.gameObject, "Scroll");
			scroll.gameObject.AddComponent<UIPanel>();
			Built.Child<UIGrid>(scroll.gameObject, "Grid").gameObject.AddComponent<UICenterOnSpecific>();
			Built.Child<BuyItemPanel>(s.gameObject, "BuyPanel");
			s.m_noItemsNotification = Built.Child<UILabel>(s.gameObject, "NoItems");
			// All five sections spawn the same template, so Buy works the same way in any section.
			s.m_villainItemPrefab = s.m_figureItemPrefab = s.m_mapItemPrefab = s.m_powerupItemPrefab = s.m_tokenItemPrefab = item;
		});
	}

	// A tap on the item shown for this store id, then on the buy panel's button.
	static void Buy(StoreScreen s, string sId)
	{
		// GetComponentsInChildren skips inactive objects by default, so only items of the section
		// on screen are found; tests show a section before calling Buy.
		foreach (MenuStoreItem item in s.GetComponentsInChildren<MenuStoreItem>())
		{
			if (item.Item.Id == sId)
			{
				// The click picks the item first, then the buy panel's Purchase acts on that
				// choice.
				item.SendMessage("OnClick");
				s.GetComponentInChildren<BuyItemPanel>().SendMessage("Purchase");
				return;
			}
		}
		// A missing id fails the test instead of quietly buying nothing.
		Assert.Fail("no item " + sId + " shown");
	}

	[Fact]
	public void StoreManagerBuildsItsListsFromStoreContentsForTheUniverse()
	{
		Add<StoreManager>();
		EngineHost.RunFrame();
		StoreManager store = StoreManager.Instance;
		Assert.Equal(6, store.GetFigures().Length);
		Assert.Equal("tokens02_500", store.GetTokenPacks()[0].Id);
		Assert.Equal("500", store.GetTokenPacks()[0].Icon);
		Assert.Equal("Robin", store.GetStoreItem(ROBIN).Name);
		Assert.Equal(500f, store.GetStoreItem(ROBIN).Price);
		Assert.Equal("map_arena01", Assert.Single(store.GetMaps()).Id);
		Assert.Equal("villains02_pack", Assert.Single(store.GetVillains()).Id);

		// Changing the universe alone leaves the lists as built; LoadNewProperty rebuilds them on
		// the same StoreManager instance.
		Utils.CurrentProperty = FigureInfo.UniverseType.MARVEL;
		StoreManager.LoadNewProperty();
		Assert.Empty(store.GetFigures());
		Assert.Equal("tokens01_500", Assert.Single(store.GetTokenPacks()).Id);
		Assert.Equal("map_arena01", Assert.Single(store.GetMaps()).Id);
		Assert.Equal("villains01_pack", Assert.Single(store.GetVillains()).Id);
	}

	[Fact]
	public void SoftCurrencyIsKeptPerUniverseAndFloorsAtZero()
	{
		Assert.Equal(250, CurrencyManager.GetSoftMoney());
		// A fresh DC balance of 250 less 100 leaves 150.
		Assert.Equal(150, CurrencyManager.ChangeSoftMoney(-100));
		Utils.CurrentProperty = FigureInfo.UniverseType.MARVEL;
		Assert.Equal(250, CurrencyManager.GetSoftMoney());
		// The MARVEL balance has its own 250; taking 1000 floors it at 0 rather than going
		// negative.
		Assert.Equal(0, CurrencyManager.ChangeSoftMoney(-1000));
		// The DC balance uses the bare key and MARVEL the suffixed one, so the two never mix.
		Assert.Equal(150, PlayerPrefs.GetInt("currency.soft"));
		Assert.Equal(0, PlayerPrefs.GetInt("currency.soft.MARVEL"));

		// The universe picker shows both balances.
		PropertyScreen picker = Add<PropertyScreen>();
		picker.m_marvel = new GameObject("Marvel");
		picker.m_dc = new GameObject("DC");
		picker.m_dcCurrencyLabel = Add<UILabel>("DCMoney");
		picker.m_marvelCurrencyLabel = Add<UILabel>("MarvelMoney");
		EngineHost.RunFrame();
		Assert.Equal("150", picker.m_dcCurrencyLabel.text);
		Assert.Equal("0", picker.m_marvelCurrencyLabel.text);
	}

	[Fact]
	public void AnEarlierInstallStartsWith1000OnlyInTheCurrentUniverseWhichTakesTheChange()
	{
		// A stored player id marks an earlier install: the current universe (DC) starts at 1000
		// and 1000 - 50 = 950, while MARVEL, queried by name, keeps the usual 250.
		PlayerPrefs.SetInt("PLAYER_UNIQUE_ID", 7);
		Assert.Equal(250, CurrencyManager.GetSoftMoney(FigureInfo.UniverseType.MARVEL));
		Assert.Equal(950, CurrencyManager.ChangeSoftMoney(-50));
		Assert.Equal(950, PlayerPrefs.GetInt("currency.soft"));
		Assert.Equal(250, PlayerPrefs.GetInt("currency.soft.MARVEL"));
	}

	[Fact]
	public void StoreScreenBuysWithEnoughTokensAndRefusesWithTooFew()
	{
		Add<StoreManager>();
		StoreInventory.Initialize();
		StoreScreen s = StoreScreen();
		EngineHost.RunFrame();
		// 250 + 350 = 600 tokens; Robin at 500 leaves 100.
		CurrencyManager.ChangeSoftMoney(350);

		s.SendMessage("ShowFigures");
		Buy(s, ROBIN);
		Assert.Equal(1, PlayerPrefs.GetInt(ROBIN));
		Assert.Equal(100, CurrencyManager.GetSoftMoney());
		Assert.Equal("100", s.m_moneyLabel.text);

		// Flash costs more than the 100 left: nothing is bought, the balance stays, and the screen
		// switches to token packs.
		Buy(s, "com.quanezo.torderio.elite.02r_flash");
		Assert.False(PlayerPrefs.HasKey("com.quanezo.torderio.elite.02r_flash"));
		Assert.StartsWith("You do not have enough tokens to buy Flash", s.m_errorMessage.text);
		Assert.Equal("Token Packs", s.m_sectionNameLabel.text);
		Assert.Equal(100, CurrencyManager.GetSoftMoney());

		s.SendMessage("ShowPowerups");
		// Two purchases give two charges and take 100 down to 70, so each costs 15.
		Buy(s, "item1");
		Buy(s, "item1");
		Assert.Equal(2, PlayerPrefs.GetInt("power.item1"));
		Assert.Equal(70, CurrencyManager.GetSoftMoney());
	}

	[Fact]
	public void ItemChargesAndTokensAreKeptUnderTheUniverse()
	{
		Utils.CurrentProperty = FigureInfo.UniverseType.MARVEL;
		// With 3 charges stored under the MARVEL key, one purchase makes 4, and 250 - 10 = 240.
		PlayerPrefs.SetInt("MARVEL.poweritem2", 3);
		Add<StoreManager>();
		StoreInventory.Initialize();
		StoreScreen s = StoreScreen();
		EngineHost.RunFrame();
		s.SendMessage("ShowPowerups");
		Buy(s, "item2");
		Assert.Equal(4, PlayerPrefs.GetInt("MARVEL.poweritem2"));
		Assert.Equal(240, PlayerPrefs.GetInt("currency.soft.MARVEL"));
		Assert.False(PlayerPrefs.HasKey("power.item2"));
		Assert.False(PlayerPrefs.HasKey("currency.soft"));
	}

	// The main menu as the host lays it, with the store screen opened over it.
	static StoreScreen MainMenuStore()
	{
		Scenes.Lay("MainMenu");
		StoreScreen s = StoreScreen();
		EngineHost.RunFrame();
		return s;
	}

	[Fact]
	public void InAppPurchaseFindsNoStoreAndTokenPacksStayUnpaid()
	{
		StoreScreen s = MainMenuStore();
		// Enough frames for the loading message to settle on the connection failure.
		EngineHost.RunFrames(160);
		Assert.StartsWith("Unable to connect to the store", s.m_loadingMessage.text);
		Assert.False(s.m_tokenButton.GetComponent<Collider>().enabled);
		Assert.False(StoreManager.Instance.GetStoreItem("tokens02_500").RealMoney);

		s.SendMessage("ShowTokens");
		// The pack is not real money here, so the tap credits nothing and the balance stays at
		// 250.
		Buy(s, "tokens02_500");
		Assert.Equal(250, CurrencyManager.GetSoftMoney());
	}

	[Fact]
	public void OnlyAPaidAnswerCreditsTokensOrMarksAnItemBought()
	{
		StoreScreen s = MainMenuStore();
		InAppPurchaseAmazon amazon = GameObject.Find("InAppPurchaseManager").GetComponent<InAppPurchaseAmazon>();
		// Every sku gets a receipt, which counts as a paid answer.
		AmazonIAP.TestPurchaseResponder = sku => new AmazonReceipt { sku = sku };
		s.SendMessage("ShowTokens");
		Buy(s, "tokens02_500");
		// After the tap the screen is waiting, so the paid answer credits the pack: 250 + 500 =
		// 750.
		amazon.PurchaseProduct("tokens02_500");
		Assert.Equal(750, CurrencyManager.GetSoftMoney());

		// With no screen waiting, a paid figure is marked bought and costs no tokens.
		StoreManager.Instance.ClearListener();
		amazon.PurchaseProduct(ROBIN);
		Assert.Equal(1, PlayerPrefs.GetInt(ROBIN));
		Assert.Equal(750, CurrencyManager.GetSoftMoney());
		// Cleared here as well as in the constructor, so no later purchase in this test is
		// answered.
		AmazonIAP.TestPurchaseResponder = null;
	}

	// A match in progress saves itself as the arena does between waves, then the program starts again.
	static void SaveMatchAndRestart(int iLevel)
	{
		FigureManager figures = Add<FigureManager>();
		EngineHost.RunFrame();
		figures.MainFigIndex = 8;
		figures.AllyFigIndex = 9;
		GameState state = Add<GameState>("Game State");
		state.CurrentScenario = Add<Scenario>();
		state.CurrentScenario.m_sScenarioName = "Docks";
		state.CurrentScenario.m_sFirstScene = "arena_docks";
		state.CurrentScenario.LevelPackName = "VillainPacks/Pack1";
		state.PlayerCharName = "Superman";
		player_ai hero = Add<player_ai>("Superman(Clone)");
		hero.m_builds.Add(new DialSettings());
		state.PlayerChar = hero.gameObject;
		LevelPack pack = Add<LevelPack>("Pack1");
		// Two levels with no waves are enough for SetLevelByIndex to pick either one.
		pack.m_levels = new[] { pack.gameObject.AddComponent<ArenaLevel>(), pack.gameObject.AddComponent<ArenaLevel>() };
		foreach (ArenaLevel level in pack.m_levels)
			level.m_waves = new ArenaWave[0];
		EngineHost.AddPrefab("VillainPacks/Pack1", pack.gameObject);
		ArenaManager arena = Add<ArenaManager>();
		arena.gameObject.AddComponent<ResourceManager>();
		arena.GetLevelPack().SetLevelByIndex(iLevel);
		state.GetGameSaveManager().SaveGame(arena);

		// The reset drops every object, and ReloadPrefs keeps only saved values, as a program
		// restart would.
		EngineHost.Reset();
		EngineHost.ReloadPrefs();
		Add<FigureManager>();
		EngineHost.RunFrame();
	}

	// The main menu screen as its prefab holds it, after a tap on Play.
	static MainMenuScreen TapPlay()
	{
		MainMenuScreen menu = Add<MainMenuScreen>();
		menu.m_savedGamePopup = new GameObject("SavedGamePopup");
		// The popup starts inactive, so its state after OpenPlayGame shows whether a save was
		// offered.
		menu.m_savedGamePopup.SetActive(false);
		menu.SendMessage("OpenPlayGame", new GameObject("Play"));
		return menu;
	}

	// A match saves itself at the intermission after the first level's KO (the hero has combat
	// training); the program starts again, Play offers the save and resuming it brings back the
	// level, the KO count and the hero's buff.
	[Fact]
	public void AGameSavedInALevelIsResumedFromTheMenuWithItsLevelKOsAndBuffs()
	{
		StoreInventory.Initialize();
		GameState gs = Level.Menus(null);
		gs.CurrentScenario.m_sScenarioName = "Arena";
		gs.CurrentScenario.m_sFirstScene = "Arena01";
		FigureManager.Instance.MainFigIndex = 6;
		FigureManager.Instance.AllyFigIndex = -1;
		Level.Assets(new[] { Level.Wave(Level.Enemy("Thug")) }, new[] { Level.Wave(Level.Enemy("Thug")) });
		ArenaManager arena = Level.Load();
		Level.Until(() => arena.CurrentWave == 0 && arena.LiveEnemies() == 1, 300);
		player_ai hero = gs.PlayerChar.GetComponent<player_ai>();
		InventoryItem training = StoreInventory.GetItemByClassName("CombatTraining");
		// One charge is added and then spent, putting the combat training buff on the hero before
		// the save.
		training.AddCharges(1);
		training.Use(hero);
		arena.GetMinions()[0].GetComponent<minion_ai>().TakeDamage(100, gs.PlayerChar);
		// The save key appears at the intermission after the first level's only thug is knocked
		// out.
		Level.Until(() => arena.CurrentLevel == 1 && PlayerPrefs.HasKey("DC.gamesave.player.figid"), 600);

		EngineHost.Reset();
		EngineHost.ReloadPrefs();
		LevelRig.Achievements();
		Add<FigureManager>().m_allyPlatform = new GameObject("Ally Platform");
		EngineHost.RunFrame();
		MainMenuScreen menu = TapPlay();
		Assert.True(menu.m_savedGamePopup.activeSelf);
		menu.SendMessage("ResumeSavedGame");
		Assert.Equal("LoadScreen", Application.loadedLevelName);
		gs = Level.Find<GameState>();
		Level.Assets(new[] { Level.Wave(Level.Enemy("Thug")) }, new[] { Level.Wave(Level.Enemy("Thug")) });
		// NextLevel comes from the resumed save, so the arena starts at level 1 rather than 0.
		arena = Level.Load(gs.NextLevel);
		Level.Until(() => arena.CurrentWave == 0 && arena.LiveEnemies() == 1, 300);
		Assert.Equal(1, arena.CurrentLevel);
		// The KO from level 0 comes back from the save.
		Assert.Equal(1, arena.GetMinionKOCount());
		Assert.True(gs.PlayerChar.GetComponent<player_ai>().GetBuffManager().DoesPowerExist(typeof(CombatTraining)));
	}

	[Theory]
	[InlineData(0, FigureInfo.UniverseType.DC, false)]
	[InlineData(1, FigureInfo.UniverseType.MARVEL, false)]
	[InlineData(1, FigureInfo.UniverseType.DC, true)]
	public void OnlyAMatchWithProgressIsSavedAndOnlyForItsUniverse(int iLevel, FigureInfo.UniverseType menuUniverse, bool bOffered)
	{
		// A save at level 0 has no progress and is not offered; a DC save is not offered from the
		// MARVEL menu.
		SaveMatchAndRestart(iLevel);
		Utils.CurrentProperty = menuUniverse;
		Assert.Equal(bOffered, TapPlay().m_savedGamePopup.activeSelf);
	}

	[Fact]
	public void ASaveThatCannotBeResumedIsRemovedAndNoLevelLoads()
	{
		SaveMatchAndRestart(1);
		// Without the pack name the save cannot be resumed.
		PlayerPrefs.DeleteKey("DC.gamesave.arena.packname");
		MainMenuScreen menu = TapPlay();
		menu.SendMessage("ResumeSavedGame");
		// An empty name shows no level was loaded, and both save keys checked below are gone.
		Assert.Equal("", Application.loadedLevelName);
		Assert.False(PlayerPrefs.HasKey("DC.gamesave.player.figid"));
		Assert.False(PlayerPrefs.HasKey("DC.gamesave.scen.name"));
	}
}
