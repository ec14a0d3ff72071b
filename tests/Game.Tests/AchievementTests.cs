using UnityEngine;
using Xunit;

public class AchievementTests : GameTest
{
	public AchievementTests()
	{
		Utils.CurrentProperty = FigureInfo.UniverseType.DC;
	}

	// A survival match of one wave of two thugs: the hero's KOs, the wave, the won map and the
	// glory of the end of match reach the menu's achievements, which keep their progress for the
	// next start.
	[Fact]
	public void KOsWavesGloryAndAWonMapReachTheAchievementsAndAreKept()
	{
		GameState gs = Level.Menus(null);
		Level.Assets(new[] { Level.Wave(Level.Enemy("Thug", 2)) });
		EngineHost.Prefabs[Level.PACK].GetComponent<VillainSetDescriptor>().m_difficulty = VillainSetDescriptor.Difficulty.HARD;
		LevelRig.GameOverScreen();
		ArenaManager arena = Level.Load();
		Level.Until(() => arena.CurrentWave == 0 && arena.LiveEnemies() == 2, 300);
		AchievementMgr mgr = AchievementMgr.Instance;
		foreach (GameObject thug in arena.GetMinions())
			thug.GetComponent<minion_ai>().TakeDamage(100, gs.PlayerChar);
		Assert.Equal(2, mgr.GetComponent<SurvivalKills>().GetSessionCount());
		Level.Until(() => Level.Find<GameOverScreen>() != null, 900);
		EngineHost.RunFrame();

		Assert.Equal(2, PlayerPrefs.GetInt("SurvivalKills"));
		Assert.Equal(1, PlayerPrefs.GetInt("SurvivalWaves"));
		Assert.Equal("Arena01", PlayerPrefs.GetString("SurvivalMapsComplete"));
		Assert.True(arena.GetEarnedGlory() > 0);
		Assert.Equal(arena.GetEarnedGlory(), PlayerPrefs.GetInt("SurvivalGlory"));

		EngineHost.Reset();
		EngineHost.ReloadPrefs();
		mgr = LevelRig.Achievements();
		Assert.Equal(2, mgr.GetComponent<SurvivalKills>().MaxCount);
		Assert.Equal(5, mgr.GetComponent<SurvivalKills>().GetNextGoal());
		Assert.True(mgr.IsScenarioCompleted(ArenaManager.ArenaType.Survival, "Arena01"));
		Assert.False(mgr.IsScenarioCompleted(ArenaManager.ArenaType.KingOfTheHill, "Arena01"));
	}

	// Orbital strike pickups stepped on by the hero in a survival match: KOs in a strike count for
	// the strike feat, each strike starts again from none, its best is kept when a later strike
	// does less, and a kill outside a strike does not count for it.
	[Fact]
	public void AnOrbitalStrikeCountsOnlyTheKOsItMakesAndKeepsItsBest()
	{
		GameState gs = Level.Menus(null);
		Level.Assets(new[] { Level.Wave(Level.Enemy("Thug", 2)), Level.Wave(Level.Enemy("Thug", 2)) });
		GameObject strikePrefab = LevelRig.Prefab("Items/Powerups/OrbitalStrike", go =>
		{
			OrbitalPowerup orbital = go.AddComponent<OrbitalPowerup>();
			orbital.m_effects = new EffectManager();
			orbital.m_bAffectFriendlies = false;
			MineTrigger trigger = go.AddComponent<MineTrigger>();
			trigger.m_fCountdownTime = 0;
			trigger.m_myEvent = orbital;
		});
		void StrikeAt(GameObject thug)
		{
			GameObject strike = (GameObject)Object.Instantiate(strikePrefab, thug.transform.position, Quaternion.identity);
			strike.SendMessage("OnTriggerEnter", gs.PlayerChar.GetComponent<Collider>());
			EngineHost.RunFrames(2);
		}
		ArenaManager arena = Level.Load();
		AchievementMgr mgr = AchievementMgr.Instance;
		SurvivalOrbitalStrike strike = mgr.GetComponent<SurvivalOrbitalStrike>();
		Level.Until(() => arena.CurrentWave == 0 && arena.LiveEnemies() == 2, 300);
		StrikeAt(arena.GetMinions()[0]);
		Assert.Equal(2, strike.GetCount());

		Level.Until(() => arena.CurrentWave == 1 && arena.LiveEnemies() == 2, 300);
		arena.GetMinions()[0].GetComponent<minion_ai>().TakeDamage(100, gs.PlayerChar);
		Assert.Equal(2, strike.GetCount());
		StrikeAt(arena.GetMinions()[1]);
		Assert.Equal(1, strike.GetCount());
		Assert.Equal(2, PlayerPrefs.GetInt("SurvivalOrbitalStrike"));
		Assert.Equal(4, mgr.GetComponent<SurvivalKills>().GetCount());
	}
}
