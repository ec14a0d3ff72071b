using UnityEngine;
using System;

// Manage high scores and displaying high scores throughout the flow
public static class ScoreManager
{
	public const float HP_POINT_MULTIPLIER = 0.01f;
	public const int MINION_POINT_VAL = 10;
	public const int BOSS_POINT_VAL = 50;
	public const float ROOKIE_MULTIPLIER = 1.0f;
	public const float EXPERIENCED_MULTIPLIER = 1.4f;
	public const float VETERAN_MULTIPLIER = 2.8f;
	public const float GLORY_MULTIPLIER = 0.02422f;

	// Number of high score saved per battle
	public const int HIGH_SCORE_COUNT = 10;

	// Score/PlayerPrefs version to handle formatting in the event scoring is changed
	private const int FORMAT_VERSION = 1;

	// Entry delimiter for saving high scores
	private const string ENTRY_DELIM = "|";

	public static int CalculateArenaKOTHScore(float fTimeInterval, int iBaseValue)
	{
		// Truncates toward zero; for example 2.5 seconds at base 10 gives 25.
		return (int)(fTimeInterval * (float)iBaseValue);
	}

	// Calculate Survival mode score
	public static int CalculateSurvivalScore(ArenaManager arena, FigureBase fbPlayer)
	{
		if(fbPlayer == null)
		{
			return 0;
		}

        float minionPoints = arena.GetMinionKOCount() * MINION_POINT_VAL;
        float bossPoints = arena.GetBossKOCount() * BOSS_POINT_VAL;
        // Remaining HPs
        float remainHealthPoints = (fbPlayer.GetMaxClicks() - fbPlayer.CurrentClick()) * fbPlayer.PermClickHp;
        if (fbPlayer.CurrentClick() > 0)
        {
	        remainHealthPoints += fbPlayer.CurrentClickHP;
        }
		
		// Have HP multiplier
		float hpPointMultiplier = 1.0f + (remainHealthPoints > 0.0f ? remainHealthPoints * HP_POINT_MULTIPLIER : 0.0f);
		// Scale enemy defeated points using HP multiplier
		float pointsAfterMultiplierApplied = (minionPoints + bossPoints) * hpPointMultiplier;
		
		// Scale points depending on difficulty
		pointsAfterMultiplierApplied = ApplyScoreMultiplier(pointsAfterMultiplierApplied);

		return (int)pointsAfterMultiplierApplied;
	}
	
	// Force low scores with this method
	public static int GetGloryFromScore(int iScore)
	{
		// For example 1000 points gives 24.22, truncated to 24.
		float fGeneration = (float)iScore * GLORY_MULTIPLIER;
		return(int)fGeneration;
	}
	
	// Checks the high scores. Returns index if the new score is higher, -1 if lower
	public static int NewScore(string sMapName, ArenaManager.ArenaType mode, string sVillainPack, int iScore, int iLevel, int iMainId, int iAllyId, string sName="")
	{
		// Always returns HIGH_SCORE_COUNT entries, so the loop below can index every slot.
		HighScoreEntry[] scores = GetHighScoreList(sMapName, mode, sVillainPack);
		int iProgress = GetBossesDefeated(sMapName, mode, sVillainPack);
		string sCombo = GetComboPrefix(sMapName, mode, sVillainPack);
		string sSave = string.Empty;
		bool bNewBossProgress = false;

		// New index will be set if new high score
		int iIndex = -1;

		// Check the high scores that are saved
		for(int i = 0; i < HIGH_SCORE_COUNT; i++)
		{
			// New score is higher, set and break
			if(iScore > scores[i].Score)
			{
				iIndex = i;
				break;
			}
		}

		// New score is greater than the last, so add and save it
		if(iIndex > -1)
		{
			// Slide high scores below (in leaderboards) down one
			for(int i = HIGH_SCORE_COUNT - 2; i >= iIndex; i--)
			{
				scores[i + 1] = scores[i];
			}

			// Add current high score
			scores[iIndex] = new HighScoreEntry(iScore, sName, iMainId, iAllyId);

			// Create string
			for(int i = 0; i < HIGH_SCORE_COUNT - 1; i++)
			{
				sSave = sSave + scores[i].Save() + ENTRY_DELIM;
			}

			// Add the last without a delimiter
			sSave += scores[HIGH_SCORE_COUNT - 1].Save();

			// Save player prefs
			PlayerPrefs.SetString(sCombo + "score", sSave);
		}

		// New high score in boss progress = set it
		if(iLevel > iProgress)
		{
			PlayerPrefs.SetInt(sCombo + "bossProgress", iLevel);
			bNewBossProgress = true;
		}

		// Save then return
		if(bNewBossProgress)
		{
			// Only boss progress forces a save; a new score alone is left for PlayerPrefs to save
			// later.
			PlayerPrefs.Save();
		}


		return iIndex;
	}

	public static float ApplyScoreMultiplier(float fBaseScore)
	{
		float fActualScore = 0.0f;
		float fMultiplier = 1.0f;

		GameState gs;
		Utils.GetGameState(out gs);
		
		// With no game state, or any difficulty other than EXPERIENCED or VETERAN, the score stays
		// at 1.0x.
		if (gs)
		{
			switch (gs.ScenarioDifficulty)
			{
				case GameState.Difficulty.EXPERIENCED: 
					fMultiplier = EXPERIENCED_MULTIPLIER;
				break;

				case GameState.Difficulty.VETERAN: 
				fMultiplier = VETERAN_MULTIPLIER;
				break;
			}
		}

		fActualScore = fBaseScore * fMultiplier;

		return fActualScore;
	}
	

	public static int GetHighScore(string sMapName, ArenaManager.ArenaType mode, string sVillainPack)
	{
		return GetHighScoreList(sMapName, mode, sVillainPack)[0].Score;
	}

	// Returns list of high score
	public static HighScoreEntry[] GetHighScoreList(string sMapName, ArenaManager.ArenaType mode, string sVillainPack)
	{
		// Map name is not part of the key, so every map of one mode and villain pack shares a
		// table.
		string sCombo = GetComboPrefix(sMapName, mode, sVillainPack);

		// Check for saving issue
		if(PlayerPrefs.GetInt(sCombo + "score", -1) > -1)
		{
			PlayerPrefs.SetString(sCombo + "score", HighScoreEntry.Format(PlayerPrefs.GetInt(sCombo + "score"),
					string.Empty,
					PlayerPrefs.GetInt(sCombo + "mainId"),
					PlayerPrefs.GetInt(sCombo + "allyId")));
			PlayerPrefs.DeleteKey(sCombo + "mainId");
			PlayerPrefs.DeleteKey(sCombo + "allyId");
			PlayerPrefs.Save();
		}

		string s = PlayerPrefs.GetString(sCombo + "score", string.Empty);
		string[] sScores = s.Split(ENTRY_DELIM.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

		HighScoreEntry[] scores = new HighScoreEntry[HIGH_SCORE_COUNT];
		int i = 0;
		// Entries beyond HIGH_SCORE_COUNT in the saved string would overflow this array.
		for(; i < sScores.Length; i++)
		{
			scores[i] = new HighScoreEntry(sScores[i]);
			if (scores[i].Score > 2000)
				PlayerHelper.HasHighScore();
		}
		// Fills the remaining slots with empty entries so callers always see a full list.
		for(; i < HIGH_SCORE_COUNT; i++)
		{
			scores[i] = new HighScoreEntry();
		}
		return scores;
	}
	
	// Returns number of bosses defeated
	public static int GetBossesDefeated(string sMapName, ArenaManager.ArenaType mode, string sVillainPack)
	{
		return PlayerPrefs.GetInt(GetComboPrefix(sMapName, mode, sVillainPack) + "bossProgress", 0);
	}

	public static string GetOldComboPrefix(string sMapName, ArenaManager.ArenaType mode, string sVillainPack)
	{
		// Older key layout, which includes the lower-cased map name; kept for deleting old data in
		// FormatVersion.
		return mode.ToString() + "." + sMapName.ToLower() + "." + sVillainPack + ".";
	}

	public static string GetComboPrefix(string sMapName, ArenaManager.ArenaType mode, string sVillainPack)
	{
		return "score." + mode.ToString() + "." + sVillainPack + ".";
	}

	// Clear all high scores
	public static void ResetHighScores(Scenario[] scenarios)
	{
		// Villain packs
		UnityEngine.Object[] objs = Resources.LoadAll("VillainPacks");
		GameObject goVillain;
		VillainSetDescriptor vsdVillains;

		// Mode and Prefs key
		ArenaManager.ArenaType mode;
		string sKey;

		// Only KOTH and Survival scenarios have tables; other modes are skipped.
		foreach(Scenario s in scenarios)
		{
			// KOTH Mode
			if(s.m_gameMode == StartGameInfo.GameMode.KOTH)
			{
				mode = ArenaManager.ArenaType.KingOfTheHill;
			}
			// Survival mode
			else if(s.m_gameMode == StartGameInfo.GameMode.SURVIVAL)
			{
				mode = ArenaManager.ArenaType.Survival;
			}
			else
			{
				continue;
			}

			foreach(UnityEngine.Object o in objs)
			{
				goVillain = o as GameObject;
				if(goVillain == null)
				{
					continue;
				}

				vsdVillains = goVillain.GetComponent<VillainSetDescriptor>();
				if(vsdVillains == null)
				{
					continue;
				}

				// Packs outside the current property are skipped, so their scores survive a reset.
				if (Utils.UniverseInProperty(Utils.CurrentProperty, vsdVillains.Universe) == false) continue;
				
				// High scores
				sKey = GetComboPrefix(s.m_sFirstScene, mode, vsdVillains.NamePath) + "score";
				PlayerPrefs.DeleteKey(sKey);

				// Boss progress
				sKey = GetComboPrefix(s.m_sFirstScene, mode, vsdVillains.NamePath) + "bossProgress";
				PlayerPrefs.DeleteKey(sKey);
			}
		}

		PlayerPrefs.Save();
	}

	public static void FormatVersion(Scenario[] scenarios)
	{
		// Check if conversion has been made yet
		int iVersion = PlayerPrefs.GetInt("score.version", 0);

		// Runs once; the stored version stops repeat conversion.
		if(iVersion >= FORMAT_VERSION)
		{
			// Conversion already done
			return;
		}

		PlayerPrefs.SetInt("score.version", 1);

		// Villain packs
		UnityEngine.Object[] objs = Resources.LoadAll("VillainPacks");
		GameObject goVillain;
		VillainSetDescriptor vsdVillains;

		// Mode and Prefs key
		ArenaManager.ArenaType mode;
		string sKey;

		// Loop through KOTH and Survival modes
		foreach(Scenario s in scenarios)
		{
			// KOTH Mode
			if(s.m_gameMode == StartGameInfo.GameMode.KOTH)
			{
				mode = ArenaManager.ArenaType.KingOfTheHill;
			}
			// Survival mode
			else if(s.m_gameMode == StartGameInfo.GameMode.SURVIVAL)
			{
				mode = ArenaManager.ArenaType.Survival;
			}
			else
			{
				continue;
			}

			foreach(UnityEngine.Object o in objs)
			{
				goVillain = o as GameObject;
				if(goVillain == null)
				{
					continue;
				}

				vsdVillains = goVillain.GetComponent<VillainSetDescriptor>();
				if(vsdVillains == null)
				{
					continue;
				}

				if (Utils.UniverseInProperty(Utils.CurrentProperty, vsdVillains.Universe) == false) continue;
				
				// High scores
				sKey = GetOldComboPrefix(s.m_sFirstScene, mode, vsdVillains.NamePath) + "score";
				PlayerPrefs.DeleteKey(sKey);

				// Boss progress
				sKey = GetOldComboPrefix(s.m_sFirstScene, mode, vsdVillains.NamePath) + "bossProgress";
				PlayerPrefs.DeleteKey(sKey);
			}
		}

		PlayerPrefs.Save();
	}

	/// <summary>
	/// Orders by ascending score with null entries first.
	/// </summary>
	static private int HighScoreSort(HighScoreEntry a, HighScoreEntry b)
	{
		if(a == null)
		{
			if(b == null)
			{
				return 0;
			}
			return -1;
		}
		if(b == null)
		{
			if(a == null)
			{
				return 0;
			}
			return 1;
		}

		if(a.Score > b.Score)
		{
			return 1;
		}
		if(b.Score > a.Score)
		{
			return -1;
		}
		return 0;
	}

	// Analytics
	public static void MapSetCompleted(string sMap, VillainSetDescriptor villains)
	{
		// Get saved completed string
		string sMaps = PlayerPrefs.GetString("score.completed." + Utils.CurrentProperty.ToString() + ".maps", string.Empty);

		// Split
		string[] maps = sMaps.Split('|');
		// Count is recomputed from the list, so a duplicate map is never counted twice.
		int count = maps.Length;

		// Check for duplication
		foreach(string s in maps)
		{
			if(sMap == s)
			{
				return;
			}
		}

		// Test for empty string
		if(string.IsNullOrEmpty(sMaps))
		{
			sMaps = sMap;
			count = 1;
		}
		else
		{
			// Add to end
			sMaps = sMaps + "|" + sMap;
			count++;
		}

		// Save new data
		PlayerPrefs.SetString("score.completed." + Utils.CurrentProperty.ToString() + ".maps", sMaps);
		PlayerPrefs.SetInt("score.completed." + Utils.CurrentProperty.ToString() + ".mapcount", count);
	}

	// Analytics
	public static int GetMapCompletedCount()
	{
		return PlayerPrefs.GetInt("score.completed." + Utils.CurrentProperty.ToString() + ".mapcount", 0);
	}

	public static bool IsMapCompleted(string sMap)
	{
		// Get saved completed string
		string sMaps = PlayerPrefs.GetString("score.completed." + Utils.CurrentProperty.ToString() + ".maps", string.Empty);

		// Split
		string[] maps = sMaps.Split('|');

		// Check for duplication
		foreach(string s in maps)
		{
			if(sMap == s)
			{
				return true;
			}
		}
		
		return false;
	}
}
