using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class GameModeTests : GameTest
{
	// What the physics engine sends a trigger when the figure's collider enters or leaves it.
	static void Trigger(Component zone, string sMessage, Component figure)
	{
		zone.SendMessage(sMessage, figure.GetComponent<Collider>());
	}

	// Survival: thugs come one at a time up to the wave's allowance; the boss's KO ends the wave,
	// its minion surrenders (counted, then gone) and the pack's last level is a victory.
	[Fact]
	public void SurvivalWavesRefillUntilTheBossFallsAndHisMinionsSurrender()
	{
		GameState gs = Level.Menus(null);
		ArenaEnemy thugs = Level.Enemy("Thug", 1);
		thugs.m_iMaxAllowed = 2;
		Level.Assets(new[] { Level.Wave(thugs), Level.Wave(Level.Enemy("Boss", 1, true), Level.Enemy("Thug")) });
		ArenaManager arena = Level.Load();
		Level.Until(() => arena.CurrentWave == 0 && arena.LiveEnemies() == 1, 300);
		GameObject hero = gs.PlayerChar;
		GameObject first = arena.GetMinions()[0];
		Assert.True(first.GetComponent<minion_ai>().TakeDamage(100, hero));
		Assert.Equal(1, arena.LiveEnemies());
		Assert.True(arena.GetMinions()[1].GetComponent<minion_ai>().TakeDamage(100, hero));
		Assert.True(arena.IsIntermission);

		Level.Until(() => arena.CurrentWave == 1 && arena.LiveEnemies() == 2, 300);
		EngineHost.RunFrames(2);
		minion_ai boss = arena.GetMinions()[0].GetComponent<minion_ai>();
		GameObject thug = arena.GetMinions()[1];
		Assert.True(boss.IsBoss());
		Assert.True(boss.TakeDamage(100, hero));
		Assert.Equal(3, arena.GetMinionKOCount());
		Assert.Equal(1, arena.GetBossKOCount());
		Assert.False(thug.GetComponent<minion_ai>().IsDead());
		Level.Until(() => thug == null, 90);
		Level.Until(() => arena.InVictoryState(), 300);
	}

	// King of the hill: the zone nearest the hero wakes with its crate and scores each second while
	// he holds it; villains sent against the crate break it and the next zone wakes; past the last
	// zone the match ends.
	[Fact]
	public void KingOfTheHillScoresWhileTheHeroHoldsTheZoneAndEndsAfterTheLastCrate()
	{
		GameState gs = Level.Menus(null);
		Level.Assets(new[] { Level.Wave(Level.Enemy("Thug")) });
		Figures.Prefab<object_ai>("Items/Arena/KOTHCrate", Figures.Dial(1, 0, 8, 0), go => go.AddComponent<KOTHCrateEvent>());
		LevelRig.Prefab("UI Prefabs/Ingame/Game Over KOTH", go => go.AddComponent<GameOverScreen>());
		ArenaManager arena = Level.Load();
		arena.m_arenaType = ArenaManager.ArenaType.KingOfTheHill;
		arena.m_DelayBeforeEnemiesAttackKoTHObject = 3;
		KingOfTheHillEvent near = Zone(Figures.Tile(-3, -3)), far = Zone(Figures.Tile(-8, -3));
		new GameObject("KOTHManager").AddComponent<KOTHManager>();

		Level.Until(() => near.IsAwake, 100);
		Assert.False(far.IsAwake);
		Trigger(near, "OnTriggerEnter", gs.PlayerChar.GetComponent<player_ai>());
		Assert.True(near.Activated);
		EngineHost.RunFrames(61);
		Assert.Equal(2, arena.KingOfTheHillScore);
		Assert.Equal("2", IngameUI.Instance.m_kothScore.text);
		Trigger(near, "OnTriggerExit", gs.PlayerChar.GetComponent<player_ai>());
		EngineHost.RunFrames(61);
		Assert.Equal(2, arena.KingOfTheHillScore);

		Level.Until(() => far.IsAwake, 900);
		Assert.False(near.IsAwake);
		Level.Until(() => arena.InVictoryState(), 900);
		Assert.True(arena.IsVictory);
	}

	static KingOfTheHillEvent Zone(Vector3 vPos)
	{
		var go = new GameObject("KOTH Zone");
		go.transform.position = vPos;
		go.AddComponent<BoxCollider>().size = new Vector3(Utils.TILE_SIZE, 2, Utils.TILE_SIZE);
		go.AddComponent<MeshRenderer>();
		KingOfTheHillEvent zone = go.AddComponent<KingOfTheHillEvent>();
		zone.m_effects = new EffectManager();
		go.AddComponent<AreaEffectTrigger>().m_myEvent = zone;
		return zone;
	}

	// The debug arena: the hero can't be hurt and every villain of the pack stands as a passive
	// dummy, all of them back once all are down.
	[Fact]
	public void DebugModeStandsEveryVillainOfThePackAsADummyAndTheHeroIsUnhurt()
	{
		GameState gs = Level.Menus(null);
		Level.Assets(new[] { Level.Wave(Level.Enemy("Thug")) }, new[] { Level.Wave(Level.Enemy("Boss", 1, true)) });
		ArenaManager arena = Level.Load("DebugArena", typeof(DebugMode));
		Level.Until(() => Object.FindObjectsOfType(typeof(minion_ai)).Length == 2, 300);
		player_ai hero = gs.PlayerChar.GetComponent<player_ai>();
		EngineHost.RunFrames(60);
		Object[] dummies = Object.FindObjectsOfType(typeof(minion_ai));
		Vector3[] where = Array.ConvertAll(dummies, m => ((minion_ai)m).GetPosition());
		EngineHost.RunFrames(150);
		for (int i = 0; i < dummies.Length; i++)
		{
			Assert.True(((minion_ai)dummies[i]).IsDummy);
			Assert.Equal(where[i], ((minion_ai)dummies[i]).GetPosition());
		}
		Assert.False(hero.TakeDamage(100, arena.gameObject));
		Assert.Equal(0, hero.CurrentClick());

		foreach (minion_ai m in Object.FindObjectsOfType(typeof(minion_ai)))
			m.TakeDamage(100, hero.gameObject);
		// Two new dummies beside the two fallen ones.
		Level.Until(() => Object.FindObjectsOfType(typeof(minion_ai)).Length == 4, 10);
	}

	// The stress arena: on start and then every interval each villain start gets one more villain
	// (its default figure); the count on screen goes down with each KO.
	[Fact]
	public void TheStressArenaAddsAVillainPerStartEachIntervalAndCountsThem()
	{
		Level.Menus(null);
		Level.Assets(new[] { Level.Wave(Level.Enemy("Thug")) });
		Figures.Prefab<minion_ai>("Figures/Villains/VG_Soldier_Melee", Figures.Dial(1));
		Level.Load("StressArena", typeof(ArenaStressTest));
		Func<string> shown = () => GameObject.Find("stressTest_display").GetComponent<GUIText>().text;
		EngineHost.RunFrame();
		Assert.Equal(2, Object.FindObjectsOfType(typeof(minion_ai)).Length);
		Assert.Equal("Enemies on the map: 2", shown());
		EngineHost.RunFrames(90);
		Assert.Equal("Enemies on the map: 4", shown());
		((minion_ai)Object.FindObjectOfType(typeof(minion_ai))).TakeDamage(100, null);
		EngineHost.RunFrames(90);
		Assert.Equal("Enemies on the map: 5", shown());
		Assert.Equal(5, Object.FindObjectsOfType(typeof(minion_ai)).Length);
	}

	// A weighted enemy that spawned in one wave may spawn again in the next.
	[Fact]
	public void AWeightedEnemySpawnsAgainInTheNextWave()
	{
		Level.Menus(null);
		ArenaEnemy first = Level.Enemy("Thug");
		first.m_Weight = 100;
		ArenaEnemy second = Level.Enemy("Thug");
		second.m_Weight = 100;
		Level.Assets(new[] { Level.Wave(first), Level.Wave(second) });
		ArenaManager arena = Level.Load();
		Level.Until(() => arena.CurrentWave == 0 && arena.LiveEnemies() == 1, 300);

		Assert.True(arena.GetMinions()[0].GetComponent<minion_ai>().TakeDamage(100, null));
		Level.Until(() => arena.CurrentWave == 1 && arena.LiveEnemies() == 1, 300);
	}
}
