using System;
using UnityEngine;

// What a level scene and its prefabs hold, built with AddComponent and filled as the inspector
// would fill them (the built assets are not here).
public static class LevelRig
{
	public const string PACK = "VillainPacks/TestVillainPack";

	// A prefab: built inactive so nothing wakes before its fields are set, then stored as an asset.
	public static GameObject Prefab(string sPath, Action<GameObject> fill)
	{
		GameObject go = new GameObject(sPath.Substring(sPath.LastIndexOf('/') + 1));
		go.SetActive(false);
		fill(go);
		return EngineHost.AddPrefab(sPath, go);
	}

	public static T Child<T>(GameObject parent, string sName) where T : Component
	{
		GameObject go = new GameObject(sName);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	public static GameObject Child(GameObject parent, string sName)
	{
		GameObject go = new GameObject(sName);
		go.transform.parent = parent.transform;
		return go;
	}

	// The main menu's AchievementMgr object, with every achievement on it and goals 1, 5, 10.
	public static AchievementMgr Achievements()
	{
		GameObject go = new GameObject("AchievementMgr");
		go.SetActive(false);
		foreach (Type t in new[] { typeof(SurvivalKills), typeof(SurvivalBossKills), typeof(SurvivalGlory), typeof(SurvivalWaves),
			typeof(SurvivalSingleAttack), typeof(SurvivalOrbitalStrike), typeof(SurvivalMapsComplete), typeof(KotHKills),
			typeof(KotHBossKills), typeof(KotHGlory), typeof(KotHWaves), typeof(KotHSingleAttack), typeof(KoTHStunWave), typeof(KotHMapsComplete) })
		{
			((AchievementBase)go.AddComponent(t)).m_Goals = new[] { 1, 5, 10 };
		}
		AchievementMgr mgr = go.AddComponent<AchievementMgr>();
		go.SetActive(true);
		return mgr;
	}

	// The villain pack prefab: one level of one wave with one thug.
	public static void VillainPack()
	{
		Prefab(PACK, go =>
		{
			VillainSetDescriptor set = go.AddComponent<VillainSetDescriptor>();
			set.Name = "Test Villains";
			set.VillanIcons = new[] { "Thug" };
			set.m_difficulty = VillainSetDescriptor.Difficulty.EASY;
			ArenaLevel level = Child<ArenaLevel>(go, "Level 1");
			ArenaEnemy thug = new ArenaEnemy { m_sEnemyName = "Thug", m_iMaxConcurrent = 1, m_iMaxAllowed = 1 };
			level.m_waves = new[] { new ArenaWave { m_enemies = new[] { thug } } };
			go.AddComponent<LevelPack>().m_levels = new[] { level };
		});
	}

	// A match under way, as GameOverview leaves it (GameState kept across loads, its scenario
	// chosen) in a level scene holding the ArenaManager.
	public static ArenaManager Match(ArenaManager.ArenaType type = ArenaManager.ArenaType.Survival)
	{
		VillainPack();
		GameState state = new GameObject("GameState").AddComponent<GameState>();
		UnityEngine.Object.DontDestroyOnLoad(state.gameObject);
		state.CurrentScenario = state.gameObject.AddComponent<Scenario>();
		state.NextLevel = "Arena";
		GameObject go = new GameObject("ArenaManager");
		go.SetActive(false);
		ArenaManager arena = go.AddComponent<ArenaManager>();
		arena.m_arenaType = type;
		go.SetActive(true);
		return arena;
	}

	// The level's UI root: the in-game HUD camera with its pause menu, as the scene holds them.
	// Screens opened by IngamePause are the prefabs "UI Prefabs/Ingame/<name>".
	public static IngameUI Hud()
	{
		Prefab("UI Prefabs/InventoryPopup", go => go.AddComponent<InventoryPopup>().m_tapCollectCollider = go.AddComponent<BoxCollider>());
		// The off-screen pointer and the atlas of its arrows.
		Prefab("Items/Arena/OffscreenPointer", go => go.AddComponent<OffscreenPointer>());
		Prefab("Atlases/UI Atlas Master", go => go.AddComponent<UIAtlas>().spriteList.AddRange(
			Array.ConvertAll(new[] { "arrow_red_small", "arrow_green_small", "sat_icon" }, s => new UIAtlas.Sprite { name = s, outer = new Rect(0, 0, 32, 32) })));
		GameObject root = new GameObject("UI Root");
		root.SetActive(false);
		Child(root, "3d Camera");
		GameObject cam = Child(root, "Camera");
		cam.AddComponent<Camera>();
		IngameUI ui = cam.AddComponent<IngameUI>();
		GameObject message = Child(cam, "Message");
		ui.m_countdownTimer = Child<UILabel>(message, "Timer");
		ui.m_countdownTimerDesc = Child<UILabel>(message, "Description");
		ui.m_kothScore = Child<UILabel>(Child(cam, "KOTH"), "Score");
		ui.m_clickUpButton = Child<UIButton>(cam, "Click Up");
		ui.m_clickDownButton = Child<UIButton>(cam, "Click Down");
		ui.m_achievementPanel = Child<UIPanel>(cam, "Alerts");
		ui.m_floaters = Child<UIAnchor>(cam, "Floaters");
		ui.m_damageFloater = Prefab("UI Prefabs/Ingame/DamageFloater", go => Child<UILabel>(go, "Label"));
		ui.m_inventoryPopupPrefab = EngineHost.Prefabs["UI Prefabs/InventoryPopup"];
		// The stat panels stay closed: no figure is shown in them here.
		ui.m_mainStats = Child<PlayerStatDisplay>(cam, "Main Stats");
		ui.m_allyStats = Child<PlayerStatDisplay>(cam, "Ally Stats");
		ui.m_mainStats.gameObject.SetActive(false);
		ui.m_allyStats.gameObject.SetActive(false);
		ui.m_behindMenuAnchors = new[] { ui.m_floaters.gameObject, ui.m_allyStats.gameObject };
		SurvivalProgress progress = Child<SurvivalProgress>(cam, "Progress");
		progress.gameObject.AddComponent<UIPanel>();
		Child<UILabel>(progress.gameObject, "Title");
		Child<UISlider>(progress.gameObject, "Bar");
		progress.m_bossIcons = new[] { Child<UISprite>(progress.gameObject, "Boss") };
		progress.m_bossBGs = new[] { Child<UISprite>(progress.gameObject, "Boss BG") };
		ui.m_survivalProgressPanel = progress;
		IngamePause pause = Child<IngamePause>(cam, "Pause");
		pause.m_mainScreen = "Pause";
		pause.m_store = "Store";
		pause.m_gameOver = "Game Over";
		pause.m_options = "Options";
		pause.m_background = Child<UISprite>(pause.gameObject, "Background");
		pause.m_fullBackground = Child<UISprite>(pause.gameObject, "Full Background");
		root.SetActive(true);
		return ui;
	}

	// The pause screen prefab "UI Prefabs/Ingame/Pause": bars, warnings, three objective cards
	// (each with its skip button), the purchase popups and labels.
	public static void PauseScreen()
	{
		Prefab("UI Prefabs/Ingame/Pause", go =>
		{
			MainPauseScreen screen = go.AddComponent<MainPauseScreen>();
			screen.m_topBar = Child(go, "Top");
			screen.m_bottomBar = Child(go, "Bottom");
			screen.m_changeMapWarning = Child(go, "Change Map Warning");
			screen.m_exitGameWarning = Child(go, "Exit Warning");
			screen.m_restartGameWarning = Child(go, "Restart Warning");
			screen.m_cards = new ObjectiveCard[3];
			screen.m_completes = new UIPanel[3];
			for (int i = 0; i < 3; i++)
			{
				screen.m_cards[i] = Built.Child<ObjectiveCard>(go, "Card " + i);
				screen.m_completes[i] = Child<UIPanel>(go, "Complete " + i);
			}
			screen.m_confirmPopup = Child(go, "Confirm");
			screen.m_errorPopup = Child(go, "Error");
			screen.m_playerMoneyLabel = Child<UILabel>(go, "Money");
			screen.m_objectiveCostLabel = Child<UILabel>(go, "Cost");
		});
	}

	// The end-of-match screen prefab "UI Prefabs/Ingame/Game Over": result, score and glory
	// labels, panels, and four high-score rows (name, score, icons, highlight).
	public static void GameOverScreen()
	{
		Prefab("UI Prefabs/Ingame/Game Over", go =>
		{
			GameOverScreen over = go.AddComponent<GameOverScreen>();
			over.m_conditionLabel = Child<UILabel>(go, "Condition");
			over.m_totalScore = Child<UILabel>(go, "Total Score");
			over.m_minionKOCount = Child<UILabel>(go, "Minion KOs");
			over.m_bossKOCount = Child<UILabel>(go, "Boss KOs");
			over.m_gloryEarnedLabel = Child<UILabel>(go, "Glory");
			over.m_perfectScoreSprite = Child<UISprite>(go, "Perfect");
			over.m_mainPanel = Child(go, "Main");
			over.m_achievementPanel = Child(go, "Achievements");
			over.m_navigation = Child(go, "Navigation");
			over.m_resultPanel = Child(go, "Result");
			over.m_highScorePanel = Child(go, "High Scores");
			over.m_highScoreList = new GameObject[4];
			for (int i = 0; i < 4; i++)
			{
				GameObject row = over.m_highScoreList[i] = Child(over.m_highScorePanel, "Row " + i);
				Child<UILabel>(row, "Name Label");
				Child<UILabel>(row, "Score Label");
				Child<UISprite>(row, "Main Icon");
				Child<UISprite>(row, "Ally Icon");
				Child<UISprite>(row, "Highlight");
			}
		});
	}

	// Sets the soft money of the current universe through the game's own calls.
	public static void SetMoney(int iAmount)
	{
		CurrencyManager.ChangeSoftMoney(-CurrencyManager.GetSoftMoney());
		CurrencyManager.ChangeSoftMoney(iAmount);
	}
}
