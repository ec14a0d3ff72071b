using System.Linq;
using UnityEngine;
using Xunit;

public class EndOfMatchTests : GameTest
{
	const ArenaManager.ArenaType SURVIVAL = ArenaManager.ArenaType.Survival;

	public EndOfMatchTests()
	{
		Utils.CurrentProperty = FigureInfo.UniverseType.DC;
	}

	// A hard survival map won (two thugs, then the boss): the game-over screen shows the score,
	// pays its glory, saves and lists the high score and marks the map completed.
	[Fact]
	public void AWonMatchIsScoredPaysGloryEntersTheHighScoresAndCompletesTheMap()
	{
		GameState gs = Level.Menus(null);
		Level.Assets(new[] { Level.Wave(Level.Enemy("Thug", 2)) }, new[] { Level.Wave(Level.Enemy("Boss", 1, true)) });
		EngineHost.Prefabs[Level.PACK].GetComponent<VillainSetDescriptor>().m_difficulty = VillainSetDescriptor.Difficulty.HARD;
		LevelRig.GameOverScreen();
		FigureManager.Instance.MainFigIndex = 6;
		LevelRig.SetMoney(100);
		ArenaManager arena = Level.Load();
		Level.Until(() => arena.CurrentWave == 0 && arena.LiveEnemies() == 2, 300);
		foreach (GameObject thug in arena.GetMinions())
			thug.GetComponent<minion_ai>().TakeDamage(100, gs.PlayerChar);
		Level.Until(() => arena.CurrentLevel == 1 && arena.LiveEnemies() == 1, 300);
		arena.GetMinions()[0].GetComponent<minion_ai>().TakeDamage(100, gs.PlayerChar);
		Level.Until(() => Level.Find<GameOverScreen>() != null, 900);
		EngineHost.RunFrame();

		GameOverScreen over = Level.Find<GameOverScreen>();
		int iMainId = FigureManager.Instance.MainFigure.Id;
		FigureManager.Instance.MainFigIndex = -1;
		int iScore = arena.GetTotalScore();
		int iGlory = ScoreManager.GetGloryFromScore(iScore);
		Assert.Equal("VICTORY!", over.m_conditionLabel.text);
		Assert.True(iScore >= (2 * ScoreManager.MINION_POINT_VAL + ScoreManager.BOSS_POINT_VAL) * ScoreManager.VETERAN_MULTIPLIER);
		Assert.Equal(iScore.ToString(), over.m_totalScore.text);
		Assert.Equal(new[] { "2", "1" }, new[] { over.m_minionKOCount.text, over.m_bossKOCount.text });
		Assert.True(iGlory > 0);
		Assert.Equal(iGlory.ToString(), over.m_gloryEarnedLabel.text);
		Assert.Equal(100 + iGlory, CurrencyManager.GetSoftMoney());

		HighScoreEntry best = ScoreManager.GetHighScoreList("Arena01", SURVIVAL, Level.PACK)[0];
		Assert.Equal(iScore, best.Score);
		Assert.Equal(iMainId, best.MainFigure);
		Assert.Equal(1, ScoreManager.GetBossesDefeated("Arena01", SURVIVAL, Level.PACK));
		Assert.Equal(iScore.ToString(), over.m_highScoreList[0].transform.Find("Score Label").GetComponent<UILabel>().text);
		Assert.True(over.m_highScoreList[0].transform.Find("Highlight").gameObject.activeSelf);

		Assert.True(ScoreManager.IsMapCompleted("Arena01"));
		Assert.Equal(1, ScoreManager.GetMapCompletedCount());
		Assert.Equal(1, PlayerPrefs.GetInt("appRating.recentwin"));
	}

	// Ten best per mode and villain pack, best first: a new score slides the lower ones down and
	// the lowest falls off; one below all ten is not entered. Boss progress only rises.
	[Fact]
	public void TheHighScoreTableKeepsTheTenBestAndBossProgressOnlyRises()
	{
		for (int i = 1; i <= ScoreManager.HIGH_SCORE_COUNT; i++)
			Assert.Equal(0, ScoreManager.NewScore("Map", SURVIVAL, "VillainPacks/P", i * 100, 1, i, -1));
		Assert.Equal(6, ScoreManager.NewScore("Other Map", SURVIVAL, "VillainPacks/P", 450, 3, 42, 7, "Ann"));
		Assert.Equal(-1, ScoreManager.NewScore("Map", SURVIVAL, "VillainPacks/P", 150, 2, 1, -1));

		HighScoreEntry[] list = ScoreManager.GetHighScoreList("Map", SURVIVAL, "VillainPacks/P");
		Assert.Equal(new[] { 1000, 900, 800, 700, 600, 500, 450, 400, 300, 200 }, list.Select(e => e.Score));
		Assert.Equal("450.Ann.42.7", list[6].Save());
		Assert.Equal(3, ScoreManager.GetBossesDefeated("Map", SURVIVAL, "VillainPacks/P"));
		Assert.Equal(0, ScoreManager.GetHighScore("Map", ArenaManager.ArenaType.KingOfTheHill, "VillainPacks/P"));
	}

	// A score saved by an older version as a bare number, with its figures in keys of their own,
	// is read into the table and rewritten in the current form.
	[Fact]
	public void AnOldStyleSavedScoreIsConvertedWhenRead()
	{
		const string KEY = "score.Survival.VillainPacks/P.";
		PlayerPrefs.SetInt(KEY + "score", 640);
		PlayerPrefs.SetInt(KEY + "mainId", 3);
		PlayerPrefs.SetInt(KEY + "allyId", 5);

		HighScoreEntry best = ScoreManager.GetHighScoreList("Map", SURVIVAL, "VillainPacks/P")[0];
		Assert.Equal(new[] { 640, 3, 5 }, new[] { best.Score, best.MainFigure, best.AllyFigure });
		Assert.Equal("640..3.5", PlayerPrefs.GetString(KEY + "score"));
		Assert.False(PlayerPrefs.HasKey(KEY + "mainId"));
	}

	// Completed maps are kept per universe, each counted once.
	[Fact]
	public void CompletedMapsAreCountedOncePerUniverse()
	{
		ScoreManager.MapSetCompleted("Docks", null);
		ScoreManager.MapSetCompleted("Rooftops", null);
		ScoreManager.MapSetCompleted("Docks", null);
		Assert.Equal(2, ScoreManager.GetMapCompletedCount());
		Assert.Equal("Docks|Rooftops", PlayerPrefs.GetString("score.completed.DC.maps"));

		Utils.CurrentProperty = FigureInfo.UniverseType.MARVEL;
		Assert.False(ScoreManager.IsMapCompleted("Docks"));
		ScoreManager.MapSetCompleted("Docks", null);
		Assert.Equal(1, ScoreManager.GetMapCompletedCount());
	}

	// A king-of-the-hill total is scaled by the pack's difficulty; glory is 2.422 % of the score.
	[Theory]
	[InlineData(VillainSetDescriptor.Difficulty.EASY, 1000, 24)]
	[InlineData(VillainSetDescriptor.Difficulty.MEDIUM, 1400, 33)]
	[InlineData(VillainSetDescriptor.Difficulty.EXTREME, 2800, 67)]
	public void KingOfTheHillScoreScalesWithDifficultyAndGivesGlory(VillainSetDescriptor.Difficulty difficulty, int iScore, int iGlory)
	{
		LevelRig.Achievements();
		ArenaManager arena = LevelRig.Match(ArenaManager.ArenaType.KingOfTheHill);
		EngineHost.Prefabs[LevelRig.PACK].GetComponent<VillainSetDescriptor>().m_difficulty = difficulty;
		EngineHost.RunFrame();
		arena.GetLevelPack();

		arena.KingOfTheHillScore = 1000;
		Assert.Equal(iScore, arena.GetTotalScore());
		Assert.Equal(iGlory, arena.GetEarnedGlory());
	}
}
