using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// A level as the game reaches it: what the menus leave (GameState, achievements), the assets it
// loads (figures, villain pack, game-over screen) and the level scene laid by the host, with the
// scene data the code finds in it (start points, floor tiles, touch input, the HUD's widgets).
public static class Level
{
	public const string PACK = "VillainPacks/TestPack";

	// The GameState as GameOverview leaves it (hero, ally, the map's villain pack), the menu's
	// achievements and the figure manager (its Instance outlives the menu, as GameSaveManager expects).
	public static GameState Menus(string sAlly = "Sidekick")
	{
		UnityEngine.Random.seed = 7;
		LevelRig.Achievements();
		new GameObject("FigureManager").AddComponent<FigureManager>();
		GameState gs = new GameObject("Game State").AddComponent<GameState>();
		Object.DontDestroyOnLoad(gs);
		Scenario sc = gs.gameObject.AddComponent<Scenario>();
		sc.LevelPackName = PACK;
		gs.CurrentScenario = sc;
		gs.PlayerCharName = "Hero";
		gs.PlayerInfo = new FigureInfo(1, "Hero", "Hero", false, FigureInfo.UniverseType.MARVEL, "");
		if (sAlly != null)
		{
			gs.AllyInfo = new FigureInfo(2, sAlly, sAlly, true, FigureInfo.UniverseType.MARVEL, "");
			gs.AllyName = sAlly + "_ally";
		}
		EngineHost.RunFrame();
		return gs;
	}

	// Hero (with the camera rig its prefab holds), ally, villains, the villain pack (waves per level)
	// and the game-over screen.
	public static void Assets(params ArenaWave[][] levels)
	{
		Figures.Prefab<player_ai>("Figures/Heroes/Hero", Figures.Dial(8, 9, 30, 1), go =>
		{
			go.AddComponent<CapsuleCollider>();
			LevelRig.Child<IsometricCamera>(go, "Camera Rig");
		});
		Figures.Prefab<friendly_ai>("Figures/Allies/Sidekick_ally", Figures.Dial(8, 9, 30, 1), go => go.AddComponent<CapsuleCollider>());
		Figures.Prefab<minion_ai>("Figures/Villains/Thug", Figures.Dial(3, 7, 10, 1), go => go.AddComponent<BoxCollider>());
		Figures.Prefab<minion_ai>("Figures/Villains/Bosses/Boss", Figures.Dial(2, 7, 10, 1), go => go.AddComponent<BoxCollider>());
		LevelRig.Prefab(PACK, go =>
		{
			go.AddComponent<VillainSetDescriptor>().VillanIcons = new[] { "Thug", "Boss" };
			LevelPack lp = go.AddComponent<LevelPack>();
			lp.m_levels = new ArenaLevel[levels.Length];
			for (int i = 0; i < levels.Length; i++)
				(lp.m_levels[i] = LevelRig.Child<ArenaLevel>(go, "Level " + i)).m_waves = levels[i];
		});
		LevelRig.Prefab("UI Prefabs/Ingame/Game Over", go =>
		{
			GameOverScreen over = go.AddComponent<GameOverScreen>();
			over.m_conditionLabel = LevelRig.Child<UILabel>(go, "Condition");
			over.m_mainPanel = LevelRig.Child(go, "Main");
			over.m_achievementPanel = LevelRig.Child(go, "Achievements");
			over.m_navigation = LevelRig.Child(go, "Navigation");
		});
	}

	public static ArenaWave Wave(params ArenaEnemy[] enemies)
	{
		return new ArenaWave { m_enemies = enemies, m_fIntermissionTime = 2f };
	}

	public static ArenaEnemy Enemy(string sName, int iMax = 1, bool bBoss = false)
	{
		return new ArenaEnemy { m_sEnemyName = sName, m_sDisplayName = "", m_buffName = "", m_iMaxConcurrent = iMax, m_iMaxAllowed = iMax, m_bIsBoss = bBoss, m_fMyChanceToBeKB = 0 };
	}

	// Loads the level scene through the host and lays the scene data it holds.
	// A debug or stress-test arena's scene holds its ArenaManager subclass, before InitLevel.
	public static ArenaManager Load(string sScene = "Arena01", Type arena = null)
	{
		EngineHost.LevelLoader = Scenes.Lay;
		Application.LoadLevel(sScene);
		if (arena != null)
		{
			Object.DestroyImmediate(GameObject.Find("InitLevel"));
			Object.DestroyImmediate(GameObject.Find("ArenaManager"));
			new GameObject("ArenaManager").AddComponent(arena);
			new GameObject("InitLevel").AddComponent<InitLevel>();
		}
		Start("PlayerStart", Figures.Tile(-3, -3)).m_bIsPlayerStart = true;
		Start("FriendlyStart", Figures.Tile(-4, -3));
		Start("VillainStart", Figures.Tile(-3, -9));
		Start("VillainStart", Figures.Tile(-6, -9));
		// The floor's tiles (their tops at y = 0) and the touch input.
		for (int x = -9; x < 1; x++)
			for (int z = -12; z < 0; z++)
			{
				BoxCollider tile = new GameObject("tile").AddComponent<BoxCollider>();
				tile.transform.position = Figures.Tile(x, z) + Vector3.down * 0.5f;
				tile.size = new Vector3(Utils.TILE_SIZE, 1, Utils.TILE_SIZE);
			}
		new GameObject("FingerGestures").AddComponent<FingerGestures>();

		// The scene's HUD holds its widgets (LevelRig.Hud) where the host lays bare components.
		Object.DestroyImmediate(GameObject.Find("IngameUI"));
		Object.DestroyImmediate(GameObject.Find("IngamePause"));
		LevelRig.Hud().m_survivalProgressPanel.m_sParticlePath = "MFV/Particles/BossDefeat";
		// The main camera sits above the arena, seeing it all.
		GameObject cam = GameObject.Find("Main Camera");
		cam.transform.position = new Vector3(-10, 30, 10);
		cam.GetComponent<Camera>().orthographicSize = 20;
		return (ArenaManager)Object.FindObjectOfType(typeof(ArenaManager));
	}

	static FriendlyStart Start(string sName, Vector3 vPos)
	{
		var go = new GameObject(sName);
		go.transform.position = vPos;
		return go.AddComponent<FriendlyStart>();
	}

	public static T Find<T>() where T : Object { return (T)Object.FindObjectOfType(typeof(T)); }

	// A finger lifted where the main camera sees vPoint.
	public static void Tap(Vector3 vPoint)
	{
		EngineHost.Touches.Add(new Touch { position = Camera.main.WorldToScreenPoint(vPoint), phase = TouchPhase.Ended, tapCount = 1 });
		EngineHost.RunFrame();
		EngineHost.Touches.Clear();
	}

	// Runs frames until the condition holds (at most iMax).
	public static void Until(Func<bool> cond, int iMax = 3000)
	{
		for (int i = 0; i < iMax && !cond(); i++)
			EngineHost.RunFrame();
		Assert.True(cond());
	}
}

public class LevelTests : GameTest
{
	// Two levels (a thug, then a boss): the hero walks to a tapped tile and attacks a tapped thug
	// (touches through FingerGestures and IsometricController), the thug comes for him,
	// the ally takes the hero's target, each KO moves the arena on and the last level is a victory.
	[Fact]
	public void ALevelSpawnsWavesTheHeroFightsThemAndTheLastLevelIsAVictory()
	{
		GameState gs = Level.Menus();
		Level.Assets(new[] { Level.Wave(Level.Enemy("Thug")) }, new[] { Level.Wave(Level.Enemy("Boss", 1, true)) });
		ArenaManager arena = Level.Load();
		EngineHost.RunFrames(8);
		player_ai hero = gs.PlayerChar.GetComponent<player_ai>();
		friendly_ai ally = gs.AllyChar.GetComponent<friendly_ai>();
		Assert.Equal(Figures.Tile(-3, -3), hero.GetPosition());
		Assert.Equal(Figures.Tile(-4, -3), ally.GetPosition());

		Vector3 vTile = Figures.Tile(-5, -4);
		Level.Tap(vTile + new Vector3(0.3f, 0, -0.4f));
		Level.Until(() => hero.GetPosition() == vTile, 100);
		Assert.True(arena.IsIntermission);

		Level.Until(() => arena.CurrentWave == 0 && arena.LiveEnemies() == 1, 300);
		Assert.Equal(0, arena.CurrentLevel);
		minion_ai thug = arena.GetMinions()[0].GetComponent<minion_ai>();
		Assert.Equal(Figures.Tile(-3, -9), thug.GetPosition());
		Level.Until(() => Utils.GridDistanceBetween(thug.GetPosition(), hero.GetPosition()) == 1, 300);
		Assert.Null(hero.GetAttackTarget());
		Level.Tap(thug.GetPosition());
		Assert.Same(thug.gameObject, hero.GetAttackTarget());
		Level.Until(() => ally.GetAttackTarget() == thug.gameObject || thug.IsDead(), 100);
		Assert.Same(thug.gameObject, ally.GetAttackTarget());
		Level.Until(() => thug.IsDead(), 300);
		Assert.Equal(1, arena.GetMinionKOCount());

		Level.Until(() => arena.CurrentLevel == 1 && arena.LiveEnemies() == 1, 300);
		minion_ai boss = arena.GetMinions()[0].GetComponent<minion_ai>();
		Assert.True(boss.IsBoss());
		Level.Tap(boss.GetPosition());
		Level.Until(() => arena.InVictoryState(), 900);
		Assert.Equal(1, arena.GetBossKOCount());
		Level.Until(() => Level.Find<GameOverScreen>() != null, 300);
		Assert.Equal("VICTORY!", Level.Find<GameOverScreen>().m_conditionLabel.text);
		Assert.True(arena.IsVictory && gs.IsPlayerVictory);
	}

	// A knocked-out hero is down, not yet dead past revival, for six seconds: revived in time he
	// fights on, otherwise the match is lost.
	[Fact]
	public void AKnockedOutHeroCanBeRevivedForSixSecondsThenTheMatchIsLost()
	{
		GameState gs = Level.Menus(null);
		Level.Assets(new[] { Level.Wave(Level.Enemy("Thug")) });
		ArenaManager arena = Level.Load();
		Level.Until(() => arena.CurrentWave == 0 && arena.LiveEnemies() == 1, 300);
		player_ai hero = gs.PlayerChar.GetComponent<player_ai>();
		GameObject thug = arena.GetMinions()[0];

		Assert.True(hero.TakeDamage(100, thug));
		Assert.True(hero.IsDead() && !hero.IsNotRevivableDead());
		EngineHost.RunFrames(150);
		hero.Resurrect();
		Assert.False(hero.IsDead());
		Assert.Equal(0, hero.CurrentClick());
		EngineHost.RunFrames(150);
		Assert.False(arena.PlayerDead());

		Assert.True(hero.TakeDamage(100, thug));
		Level.Until(() => arena.PlayerDead(), 250);
		Assert.True(hero.IsNotRevivableDead());
		Assert.True(gs.IsPaused() && !gs.IsPlayerVictory);
		Level.Until(() => Level.Find<GameOverScreen>() != null, 30);
		Assert.Equal("DEFEAT!", Level.Find<GameOverScreen>().m_conditionLabel.text);
	}

	// A pinch that ends while the game is paused does not leave taps ignored afterwards.
	[Fact]
	public void APinchEndedDuringThePauseLeavesTapsWorking()
	{
		GameState gs = Level.Menus();
		Level.Assets(new[] { Level.Wave(Level.Enemy("Thug")) });
		Level.Load();
		EngineHost.RunFrames(8);
		EngineHost.Touches.Add(new Touch { fingerId = 5, position = new Vector2(100, 100), phase = TouchPhase.Moved });
		EngineHost.Touches.Add(new Touch { fingerId = 6, position = new Vector2(300, 300), phase = TouchPhase.Moved });
		EngineHost.RunFrame();
		gs.PauseGame(true);
		for (int i = 0; i < 2; i++)
			EngineHost.Touches[i] = new Touch { fingerId = 5 + i, position = EngineHost.Touches[i].position, phase = TouchPhase.Ended };
		EngineHost.RunFrame();
		EngineHost.Touches.Clear();
		EngineHost.RunFrame();
		gs.PauseGame(false);

		Vector3 vTile = Figures.Tile(-5, -4);
		Level.Tap(vTile);
		Level.Until(() => gs.PlayerChar.GetComponent<player_ai>().GetPosition() == vTile, 100);
	}
}
