using System;
using UnityEngine;
using Xunit;

public class AchievementTests : GameTest
{
	public AchievementTests()
	{
		Utils.CurrentProperty = FigureInfo.UniverseType.DC;
	}

	// A survival match of one wave of two thugs: the hero's KOs, the wave and the won map reach
	// the menu's achievements, which keep their progress for the next start.
	[Fact]
	public void KOsWavesAndAWonMapReachTheAchievementsAndAreKept()
	{
		GameState gs = Level.Menus(null);
		Level.Assets(new[] { Level.Wave(Level.Enemy("Thug", 2)) });
		ArenaManager arena = Level.Load();
		Level.Until(() => arena.CurrentWave == 0 && arena.LiveEnemies() == 2, 300);
		AchievementMgr mgr = AchievementMgr.Instance;
		foreach (GameObject thug in arena.GetMinions())
			thug.GetComponent<minion_ai>().TakeDamage(100, gs.PlayerChar);
		Assert.Equal(2, mgr.GetComponent<SurvivalKills>().GetSessionCount());
		Level.Until(() => Level.Find<GameOverScreen>() != null, 900);

		Assert.Equal(2, PlayerPrefs.GetInt("SurvivalKills"));
		Assert.Equal(1, PlayerPrefs.GetInt("SurvivalWaves"));
		Assert.Equal("Arena01", PlayerPrefs.GetString("SurvivalMapsComplete"));

		EngineHost.Reset();
		EngineHost.ReloadPrefs();
		mgr = LevelRig.Achievements();
		Assert.Equal(2, mgr.GetComponent<SurvivalKills>().MaxCount);
		Assert.Equal(5, mgr.GetComponent<SurvivalKills>().GetNextGoal());
		Assert.True(mgr.IsScenarioCompleted(ArenaManager.ArenaType.Survival, "Arena01"));
		Assert.False(mgr.IsScenarioCompleted(ArenaManager.ArenaType.KingOfTheHill, "Arena01"));
	}

	// A KO (as FigureBase reports it) counts for the arena's kind of match, boss or not.
	[Theory]
	[InlineData(ArenaManager.ArenaType.Survival, false, typeof(SurvivalKills))]
	[InlineData(ArenaManager.ArenaType.Survival, true, typeof(SurvivalBossKills))]
	[InlineData(ArenaManager.ArenaType.KingOfTheHill, false, typeof(KotHKills))]
	[InlineData(ArenaManager.ArenaType.KingOfTheHill, true, typeof(KotHBossKills))]
	[InlineData(ArenaManager.ArenaType.TagTeam, false, null)]
	public void AKOCountsForTheArenasKindOfMatch(ArenaManager.ArenaType type, bool bBoss, Type counted)
	{
		AchievementMgr mgr = LevelRig.Achievements();
		LevelRig.Match(type);
		EngineHost.RunFrame();

		mgr.OnKill(bBoss, true);
		foreach (AchievementBase achievement in mgr.GetComponents<AchievementBase>())
			Assert.Equal(achievement.GetType() == counted ? 1 : 0, achievement.GetCount());
	}

	// Glory earned at the end of a match counts by its amount, except in the MARVEL universe.
	[Theory]
	[InlineData(FigureInfo.UniverseType.DC, ArenaManager.ArenaType.Survival, 24, 0)]
	[InlineData(FigureInfo.UniverseType.DC, ArenaManager.ArenaType.KingOfTheHill, 0, 24)]
	[InlineData(FigureInfo.UniverseType.MARVEL, ArenaManager.ArenaType.Survival, 0, 0)]
	public void GloryCountsByItsAmountOutsideMarvel(FigureInfo.UniverseType property, ArenaManager.ArenaType type, int iSurvival, int iKotH)
	{
		Utils.CurrentProperty = property;
		AchievementMgr mgr = LevelRig.Achievements();
		LevelRig.Match(type);
		EngineHost.RunFrame();

		mgr.OnGlory(24);
		Assert.Equal(iSurvival, mgr.GetComponent<SurvivalGlory>().GetCount());
		Assert.Equal(iKotH, mgr.GetComponent<KotHGlory>().GetCount());
		Assert.Equal(iSurvival, PlayerPrefs.GetInt("SurvivalGlory"));
	}

	// KOs between an orbital strike's start and end count for the strike feat; each strike
	// starts again from none, and a kill outside a strike does not count for it.
	[Fact]
	public void AnOrbitalStrikeCountsOnlyTheKOsItMakes()
	{
		AchievementMgr mgr = LevelRig.Achievements();
		LevelRig.Match();
		EngineHost.RunFrame();
		SurvivalOrbitalStrike strike = mgr.GetComponent<SurvivalOrbitalStrike>();

		mgr.BeginOrbitalStrike();
		mgr.OnKill(false, true);
		mgr.OnKill(false, true);
		mgr.EndAttack();
		mgr.OnKill(false, true);
		Assert.Equal(2, strike.GetCount());
		Assert.Equal(2, PlayerPrefs.GetInt("SurvivalOrbitalStrike"));
		Assert.Equal(3, mgr.GetComponent<SurvivalKills>().GetCount());

		mgr.BeginOrbitalStrike();
		Assert.Equal(0, strike.GetCount());
	}
}
