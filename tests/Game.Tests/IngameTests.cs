using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class IngameTests : GameTest
{
	public IngameTests()
	{
		Utils.CurrentProperty = FigureInfo.UniverseType.DC;
	}

	// The pause menu's options page: three sliders that report to the page as they move.
	static void OptionsScreen()
	{
		LevelRig.Prefab("UI Prefabs/Ingame/Options", go =>
		{
			IngameOptionsScreen screen = go.AddComponent<IngameOptionsScreen>();
			screen.m_musicVolume = Slider(go, "OnMusicChange");
			screen.m_effectsVolume = Slider(go, "OnEffectsChange");
			screen.m_ambientVolume = Slider(go, "OnAmbientChange");
		});
	}

	static UISlider Slider(GameObject screen, string sFunction)
	{
		UISlider slider = Child<UISlider>(screen, sFunction);
		slider.eventReceiver = screen;
		slider.functionName = sFunction;
		return slider;
	}

	// The in-game store page: page icons, the item list (one prefab per item), the details panel
	// and its buttons, the loading and message popups.
	static void StoreScreen()
	{
		GameObject item = LevelRig.Prefab("UI Prefabs/Ingame/Store Item", go =>
		{
			MenuStoreItem menuItem = go.AddComponent<MenuStoreItem>();
			menuItem.m_label = Child<UILabel>(go, "Name");
			menuItem.m_cost = Child<UILabel>(go, "Cost");
			menuItem.m_moneyIcon = Child<UISprite>(go, "Token");
			go.AddComponent<UIDragPanelContents>();
			go.AddComponent<UIButtonMessage>().functionName = "ItemSelected";
		});
		LevelRig.Prefab("UI Prefabs/Ingame/Store", go =>
		{
			IngameStore store = go.AddComponent<IngameStore>();
			store.m_errorPopup = LevelRig.Child(go, "Message");
			store.m_errorMessage = Child<UILabel>(store.m_errorPopup, "Text");
			store.m_loadingPopup = LevelRig.Child(go, "Loading");
			store.m_loadingMessage = Child<UILabel>(store.m_loadingPopup, "Text");
			store.m_loadingCloseButton = Child<UIImageButton>(store.m_loadingPopup, "Close");
			store.m_titleLabel = Child<UILabel>(go, "Title");
			store.m_gloryLabel = Child<UILabel>(go, "Glory");
			store.m_powerupPageIcon = PageIcon(go, "Power-Ups");
			store.m_tokenPageIcon = PageIcon(go, "Tokens");
			store.m_itemGrid = Child<UIGrid>(Child<UIDraggablePanel>(go, "List").gameObject, "Grid");
			store.m_storeItem = store.m_storeTokenItem = item;
			store.m_fullDetails = Child<BuyItemPanel>(go, "Details");
			store.m_fullDetails.m_itemLabel = Child<UILabel>(store.m_fullDetails.gameObject, "Name");
			store.m_fullDetails.m_priceLabel = Child<UILabel>(store.m_fullDetails.gameObject, "Price");
			store.m_useButton = LevelRig.Child(go, "Use");
			store.m_buyButton = LevelRig.Child(go, "Buy");
		});
	}

	static UIImageButton PageIcon(GameObject parent, string sName)
	{
		UIImageButton icon = Child<UIImageButton>(parent, sName);
		icon.gameObject.AddComponent<BoxCollider>();
		Child<UISprite>(icon.gameObject, "Icon");
		return icon;
	}

	// A match under way (boot's ObjectiveManager, the menu's achievements and item list) with the
	// level's HUD, its store and the pause menu's pages.
	static IngameUI Match(int iMoney)
	{
		Add<ObjectiveManager>();
		StoreInventory.Initialize();
		LevelRig.Achievements();
		LevelRig.Match();
		Add<StoreManager>();
		IngameUI hud = LevelRig.Hud();
		LevelRig.PauseScreen();
		OptionsScreen();
		StoreScreen();
		EngineHost.LevelLoader = Scenes.Lay;
		EngineHost.RunFrames(2);
		LevelRig.SetMoney(iMoney);
		return hud;
	}

	static T Find<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }

	// The store finds no platform store, gives up loading after 5 s and lists the power-ups.
	static IngameStore OpenStore()
	{
		Find<MainPauseScreen>().Store(null);
		EngineHost.RunFrames(160);
		return Find<IngameStore>();
	}

	// The HUD's pause button pauses the match behind the pause menu; its options page keeps the
	// music volume, its store sells a power-up for tokens, and Resume goes back to the match.
	[Fact]
	public void PauseMenuSetsVolumeSellsAPowerUpAndResumesTheGame()
	{
		IngameUI hud = Match(100);
		GameState state = Find<GameState>();
		int iCharges = PlayerPrefs.GetInt("power.item1");

		hud.SendMessage("OpenPauseMenu", LevelRig.Child(hud.gameObject, "Pause Button"));
		EngineHost.RunFrame();
		Assert.True(state.IsPaused());
		Assert.Equal(0f, Time.timeScale);
		Assert.False(hud.m_floaters.gameObject.activeSelf);

		Find<MainPauseScreen>().Options(null);
		EngineHost.RunFrame();
		Find<IngameOptionsScreen>().m_musicVolume.sliderValue = 0.8f;
		Assert.Equal(0.8f, PlayerPrefs.GetFloat("option.volume.music"));
		Find<IngameOptionsScreen>().Back();
		EngineHost.RunFrame();

		IngameStore store = OpenStore();
		Assert.Equal("Equip Power-Up", store.m_titleLabel.text);
		Assert.Equal("Medkit", store.m_fullDetails.Item.Name);
		store.Buy();
		Assert.Equal(85, CurrencyManager.GetSoftMoney());
		Assert.Equal(iCharges + 1, PlayerPrefs.GetInt("power.item1"));
		Assert.Equal("You have successfully bought Medkit", store.m_errorMessage.text);
		Assert.True(store.m_useButton.activeSelf);

		store.Back();
		EngineHost.RunFrame();
		Find<MainPauseScreen>().Resume(null);
		EngineHost.RunFrame();
		Assert.False(state.IsPaused());
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Find<PauseScreen>());
		Assert.True(hud.m_floaters.gameObject.activeSelf);
	}

	// Buying a power-up that costs more than the player has opens the token page instead.
	[Fact]
	public void StoreSendsAPlayerShortOfTokensToTheTokenPage()
	{
		Match(10);
		int iCharges = PlayerPrefs.GetInt("power.item1");
		Find<IngameUI>().OpenPauseMenu(null);
		EngineHost.RunFrame();
		IngameStore store = OpenStore();

		store.Buy();
		Assert.Equal("Buy Tokens", store.m_titleLabel.text);
		Assert.Equal(10, CurrencyManager.GetSoftMoney());
		Assert.Equal(iCharges, PlayerPrefs.GetInt("power.item1"));
	}

	// Quit, change map and restart each ask first; the warning's confirm button unpauses and
	// leaves through the load screen, for the main menu (at the mode choice) or this map again.
	[Theory]
	[InlineData("Quit", "Exit Warning", "ExitGame", "MainMenu", false)]
	[InlineData("QuitToModeSelect", "Change Map Warning", "SelectNewMap", "MainMenu", true)]
	[InlineData("Restart", "Restart Warning", "RestartMap", "Arena", false)]
	public void PauseMenuLeavesTheMatchThroughTheLoadScreen(string sButton, string sWarning, string sConfirm, string sNext, bool bToModeSelect)
	{
		MenuManager.SkipToGameMode = false;
		EngineHost.LevelLoader = null;
		Application.LoadLevel("Arena");
		IngameUI hud = Match(100);
		hud.OpenPauseMenu(null);
		EngineHost.RunFrame();
		MainPauseScreen pause = Find<MainPauseScreen>();

		pause.SendMessage(sButton, null);
		Assert.True(pause.transform.Find(sWarning).gameObject.activeSelf);
		pause.SendMessage(sConfirm);
		Assert.Equal("LoadScreen", Application.loadedLevelName);
		Assert.Equal(sNext, Find<GameState>().NextLevel);
		Assert.Equal(bToModeSelect, MenuManager.SkipToGameMode);
		Assert.Equal(1f, Time.timeScale);
	}
}
