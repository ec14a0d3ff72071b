using UnityEngine; using System.Xml;
using System;
using System.Collections.Generic;

/// <summary>
/// Handles the saving and loading of game state data using Unity's 
/// PlayerPrefs system.
/// </summary>

public class GameSaveManager : MonoBehaviour
{
	// FIELDS
	private Dictionary<string, string> m_sGamesaveKeys;
	
	private int m_iBuffCount;
	private int m_iMaxBuffs = 5;
	public bool m_bDebug;

	private string m_sUniversePreset = string.Empty;

	// OPERATIONS
	
	private void Awake()
	{
		m_sGamesaveKeys = new Dictionary<string, string>();
		m_sGamesaveKeys.Add("player_click", "gamesave.player.click");
		m_sGamesaveKeys.Add("player_name", "gamesave.player.name");
		m_sGamesaveKeys.Add("ally_click", "gamesave.ally.click");
		m_sGamesaveKeys.Add("ally_name", "gamesave.ally.name");
		m_sGamesaveKeys.Add("player_build", "gamesave.player.build");
		m_sGamesaveKeys.Add("ally_build", "gamesave.ally.build");

		m_sGamesaveKeys.Add("arena_name", "gamesave.arena.arenaname");
		m_sGamesaveKeys.Add("curr_lvl", "gamesave.arena.level");
		m_sGamesaveKeys.Add("curr_wave", "gamesave.arena.wave");
		m_sGamesaveKeys.Add("level_pack", "gamesave.arena.packname");

		m_sGamesaveKeys.Add("scenario_name", "gamesave.scen.name");
		m_sGamesaveKeys.Add("scenario_desc", "gamesave.scen.desc");
		m_sGamesaveKeys.Add("scenario_property", "gamesave.scen.prop");
		m_sGamesaveKeys.Add("scenario_scene1", "gamesave.scen.firstscene");
		m_sGamesaveKeys.Add("scenario_lvlpack", "gamesave.scen.villpack");
		
		m_sGamesaveKeys.Add("player_display", "gamesave.player.name.display");
		m_sGamesaveKeys.Add("player_prefab", "gamesave.player.name.prefab");
		m_sGamesaveKeys.Add("ally_display", "gamesave.ally.name.display");
		m_sGamesaveKeys.Add("ally_prefab", "gamesave.ally.name.prefab");
		m_sGamesaveKeys.Add("player_fig_id", "gamesave.player.figid");
		m_sGamesaveKeys.Add("ally_fig_id", "gamesave.ally.figid");
		m_sGamesaveKeys.Add("inventory_item", "gamesave.inventory.index");
		
		m_sGamesaveKeys.Add("saved_buff_count", "gamesave.buffcount");
		
		m_sGamesaveKeys.Add("minion_KO_count", "gamesave.arena.minionkocount");
		m_sGamesaveKeys.Add("boss_KO_count", "gamsave.arena.bosskocount");
		
		m_sGamesaveKeys.Add("KotH_SCORE", "gamesave.arena.kothscore");
		
		if (Utils.CurrentProperty != FigureInfo.UniverseType.NONE)
		{
			// Every save key gets this property prefix, so each property keeps a separate save. It
			// is read only once, in Awake, so a later change of property does not change the keys.
			m_sUniversePreset = Utils.CurrentProperty.ToString() + ".";
		}
	}

	public string GetGameSaveKey(string sKeyValue)
	{
		// An unknown short key throws KeyNotFoundException, because the dictionary indexer is used
		// rather than TryGetValue.
		return m_sUniversePreset + m_sGamesaveKeys[sKeyValue];
	}
		
    public void SaveGame(ArenaManager arena )
    {
		GameState gs = Utils.GetGameState();
		
		
		if (gs == null)
		{
			return;
		}
		
		ArenaManager actualArena = Utils.GetArenaManager();
		
		if (actualArena == null)
		{
			return;
		}
		
		// Clearing before the early return below means a game with no progress leaves no save at
		// all. It also drops keys this save may not rewrite, such as the KotH score or ally fields
		// when there is no ally. It resets m_iBuffCount to 0, so buffs saved afterwards start
		// again at slot 0.
		ClearSaveGame();
		
		// Don't save anything if there's nothing to save.
		if (actualArena.CurrentLevel <= 0 &&
			actualArena.CurrentWave <= 0)
		{
			return;
		}
		
		// Save Playerprefs (slow but convenient):
		// Active character
				
		PlayerPrefs.SetString(GetGameSaveKey("level_pack"), actualArena.LevelPackName);
				
		if (m_bDebug)
		{
			Debug.Log("GameSaveManager::SaveGame saving lvl pack: " + actualArena.LevelPackName );
		}
		
		PlayerPrefs.SetInt(GetGameSaveKey("curr_lvl"), actualArena.CurrentLevel );
		
		if (m_bDebug)
		{
			Debug.Log("GameSaveManager::SaveGame saving curlvl: " + actualArena.CurrentLevel );
		}
		
		PlayerPrefs.SetInt(GetGameSaveKey("curr_wave"), actualArena.CurrentWave );
		
		if (m_bDebug)
		{
			Debug.Log("GameSaveManager::SaveGame saving currwave: " + actualArena.CurrentWave );
		}
		
		PlayerPrefs.SetInt(GetGameSaveKey("minion_KO_count"), actualArena.GetMinionKOCount());
		
		if (m_bDebug)
		{
			Debug.Log("GameSaveManager::SaveGame saving minion KO count: " + actualArena.GetMinionKOCount());
		}
		
		PlayerPrefs.SetInt(GetGameSaveKey("boss_KO_count"), actualArena.GetBossKOCount());
		
		if (m_bDebug)
		{
			Debug.Log("GameSaveManager::SaveGame saving boss KO count: " + actualArena.GetBossKOCount());
		}
		
		if (actualArena.GetArenaType() == ArenaManager.ArenaType.KingOfTheHill)
		{
			PlayerPrefs.SetInt(GetGameSaveKey("KotH_SCORE"), actualArena.KingOfTheHillScore);
		}
		
		if (gs.PlayerChar != null)
		{
			FigureBase fb = gs.PlayerChar.GetComponent<FigureBase>();
			if (fb)
			{
				PlayerPrefs.SetString(GetGameSaveKey("player_name"), gs.PlayerCharName);
				
				if (m_bDebug)
				{
					Debug.Log("GameSaveManager::SaveGame saving player name " + gs.PlayerCharName);
				}
				
				PlayerPrefs.SetInt(GetGameSaveKey("player_click"), fb.CurrentClick() );
				
				if (m_bDebug)
				{
					Debug.Log("GameSaveManager::SaveGame saving player click " + fb.CurrentClick());
				}

				PlayerPrefs.SetString(GetGameSaveKey("player_build"), fb.CurrentBuild.m_buildType.ToString());
				
				if (m_bDebug)
				{
					Debug.Log("GameSaveManager::SaveGame saving player build " + fb.CurrentBuild.m_buildType.ToString());
				}
				
				// This runs after ClearSaveGame has reset the buff count, so any SaveBuff calls
				// made here fill slots from index 0 upward.
				fb.GetBuffManager().SavePermBuffs();
			}
		}
		
		
		// Ally
		
		if (gs.AllyChar != null)
		{
			FigureBase fb = gs.AllyChar.GetComponent<FigureBase>();
			if (fb)
			{
				// Instantiated objects carry a "(Clone)" suffix. It is stripped so the stored name
				// matches the prefab name.
				PlayerPrefs.SetString(GetGameSaveKey("ally_name"), fb.gameObject.name.Replace("(Clone)", string.Empty) );
				if (m_bDebug)
				{
					Debug.Log("GameSaveManager::SaveGame Saving ally name " + fb.gameObject.name.Replace("(Clone)", string.Empty));
				}
				PlayerPrefs.SetInt(GetGameSaveKey("ally_click"), fb.CurrentClick() );
				
				if (m_bDebug)
				{
					Debug.Log("GameSaveManager::SaveGame Saving ally click " + fb.CurrentClick());
				}
				PlayerPrefs.SetString(GetGameSaveKey("ally_build"), fb.CurrentBuild.m_buildType.ToString());
				
				if (m_bDebug)
				{
					Debug.Log("GameSaveManager::SaveGame Saving ally build " + fb.CurrentBuild.m_buildType.ToString());
				}
			}
		}
		
		// Scenario
		
		// ApplyScenarioProperties and ClearScenarioProperties should be done
		// by the currently active Scenario object before we try to save.
		
		Debug.Log("Saving scenario " + gs.CurrentScenario.m_sScenarioName );
		gs.CurrentScenario.Save(this);
		
		// Inventory
		// For now, don't track used; irrelevant because we are doing the 
		// battle instantly.
		if (gs.InventoryItemIndex != -1)
		{
			InventoryIndex = gs.InventoryItemIndex;
		}
		
		AllyFigId = FigureManager.Instance.AllyFigIndex;
		
		PlayerFigId = FigureManager.Instance.MainFigIndex;
		
		// Campaign-specific saves
		
		ObjectiveManager.WantSave();
				
		// Writes all the PlayerPrefs changes above to disk in one flush.
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Loads a player built from saved data. 
	/// Returns true on successful load, false otherwise.
	/// </summary>
	public bool LoadGame( GameState state )
	{
		// This is set before the scenario loads, so code reached from LoadSavedScenario can see
		// that a save is being restored.
		state.IsSaveGame = true;
		
		// Scenario should load most things. Clearing scenario properties and
		// calling scenario methods that need a savegame to load from should
		// be done by GameState's load method, not this load method.
		state.CurrentScenario = Scenario.LoadSavedScenario(this);
		state.NextLevel = state.CurrentScenario.m_sFirstScene;
		
		if (m_bDebug)
		{
			Debug.Log("GameSaveManager::LoadGame First scene is now " + state.CurrentScenario.m_sScenarioName );
		}
		
		state.CurrentScenario.LevelPackName = VillainPack;
		
		state.PlayerCharName = PlayerName;
		if (m_bDebug)
		{
			Debug.Log("GameSaveManager::LoadGame pc name is now " + state.PlayerCharName );
		}
		
		// The index must be set before MainFigure is read on the next lines, because that figure
		// is looked up from the index.
		FigureManager.Instance.MainFigIndex = PlayerFigId;
		
		if (m_bDebug)
		{
			Debug.Log("GameSaveManager::LoadGame Player index: " + PlayerFigId );
		}
		
		state.PlayerInfo = FigureManager.Instance.MainFigure;
		
		if (m_bDebug && state.PlayerInfo != null)
		{
			Debug.Log("GameSaveManager::LoadGame player info name is now " + state.PlayerInfo.Name );
		}
		
		// USE_DEFAULT is also what a missing or unrecognised build name converts to. In that case
		// the figure keeps whatever TargetBuild it already has.
		if (state.PlayerInfo != null && PlayerBuild != DialSettings.BuildType.USE_DEFAULT)
		{
			state.PlayerInfo.TargetBuild = PlayerBuild;
		}
		
		state.PlayerFigIndex = PlayerFigId;
		
		state.AllyName = AllyName;
		
		FigureManager.Instance.AllyFigIndex = AllyFigId;
		
		state.AllyInfo = FigureManager.Instance.AllyFigure;
		
		// With no ally figure for the saved index, the ally name is nulled and the manager's ally
		// cleared, so no stale ally carries into the game.
		if (state.AllyInfo != null)
		{
			if (m_bDebug)
			{
				Debug.Log("GameSaveManager::LoadGame ally info name is now " + state.AllyInfo.Name );
			}
			if (AllyBuild != DialSettings.BuildType.USE_DEFAULT)
			{
				state.AllyInfo.TargetBuild = AllyBuild;
			}

			state.AllyFigIndex = AllyFigId;
		}
		else
		{
			state.AllyName = null;
			FigureManager.Instance.ClearAlly(true);
		}
		
		// Inventory
		// for now, don't track used - inventory item used only in games with
		// drama, i.e pre-battle stuff or post-battle stuff
		if (InventoryIndex != -1)
		{
			state.AddInventory(
				StoreInventory.GetItemAtIndex(InventoryIndex)
				);
		}
		
		// These checks run after the state has already been changed. On failure the save is
		// deleted, but the state keeps the partly loaded values.
		if (state.NextLevel == null ||
			state.NextLevel == string.Empty ||
			state.CurrentScenario.LevelPackName == null ||
			state.CurrentScenario.LevelPackName == string.Empty ||
			state.PlayerCharName == null ||
			state.PlayerCharName == string.Empty ||
			state.PlayerInfo == null)
		{
			if (m_bDebug)
			{
				Debug.LogWarning("GameSaveManager::LoadGame " +
					"Corrupted game save data: " +
					"NextLevel:" + state.NextLevel + " " +
					"LevelPackName:" + state.CurrentScenario.LevelPackName + " " +
					"PlayerCharName:" + state.PlayerCharName + " " +
					"PlayerInfo:" + state.PlayerInfo + " " +
					"PlayerFigId:" + PlayerFigId
					);
			}
			ClearSaveGame();
			return false;
		}
		return true;
    }

    public bool HasSavedGame()
    {
		// player_fig_id defaults to -1 when absent. SaveGame writes it on every save that gets
		// past the no-progress check, so its presence marks a save.
		if (PlayerFigId < 0)
		{
			return false;
		}

		return true;
    }
	
	/// <summary>
	/// Loads saved data off disk. Only modifies fields, does not do actual
	/// load. fbPlayer must exist beforehand to pass, otherwise nothing will
	/// happen.
	/// </summary>
	/// <param name='fbPlayer'>
	/// FigureBase that data will be saved on. Must not be null or data will
	/// not load.
	/// </param>
	public void LoadPlayer(FigureBase fbPlayer)
	{
		if (fbPlayer == null)
		{
			return;
		}
		
		// A missing key gives a starting click of 0.
		fbPlayer.StartingClick = PlayerPrefs.GetInt(GetGameSaveKey("player_click"), 0);

		// Load in build at player choice stage; PC isn't made yet
	}
	
	/// <summary>
	/// Loads saved data off disk. Only modifies fields, does not do actual
	/// load. fbAlly must exist beforehand to pass, otherwise nothing will
	/// happen.
	/// </summary>
	/// <param name='fbAlly'>
	/// FigureBase that data will be saved on. Must not be null or data will
	/// not load.
	/// </param>
	public void LoadAlly(FigureBase fbAlly)
	{
		if (fbAlly == null)
		{
			return;
		}
		
		fbAlly.StartingClick = PlayerPrefs.GetInt(GetGameSaveKey("ally_click"), 0);

		// Load in build at player choice stage; PC isn't made yet
	}
	
	/// <summary>
	/// Loads up saved buffs and applies them to the player. They should
	/// display correctly, and tick correctly.
	/// NOTE: Must be done after PopulatePlayerBuffs, as that method affects
	/// UI lists which must have saved perm buffs already added in so that
	/// they can tick correctly!
	/// </summary>
	/// <param name='fbActor'>
	/// FigureBase for the player.
	/// </param>
	public void LoadBuffs(FigureBase fbActor)
	{
		string sBuffSaveName;
		string sBuffName;
		
		// Every slot up to m_iMaxBuffs is scanned, not just BuffCount slots, so empty gaps are
		// skipped rather than ending the loop.
		for(int i = 0; i < m_iMaxBuffs; i++)
		{
			sBuffSaveName = GenerateBuffSavename(i); 
			sBuffName = PlayerPrefs.GetString(sBuffSaveName, string.Empty);
			
			if (sBuffName == string.Empty)
			{
				continue;
			}
			
			// Names that no longer match an inventory class are skipped without error.
			InventoryItem item = StoreInventory.GetInventoryItemByClassName(sBuffName);
			
			if (item != null)
			{
				if (m_bDebug)
				{
					Debug.Log("GameSaveManager::LoadBuffs Applying " + sBuffName + 
						" to " + fbActor.gameObject.name);
				}
				
				item.Use(fbActor, null);
			}
		}
	}
	
	public void ClearSaveGame()
	{
		foreach( KeyValuePair<string, string> kvp in m_sGamesaveKeys )
		{
			if (m_bDebug)
			{
				Debug.Log("GameSaveManager::ClearSaveGame Deleting " + kvp.Value);
			}
			
			// The key is rebuilt from the same prefix that GetGameSaveKey adds, so only the
			// current property's save is deleted. Buff slots are not in this dictionary and are
			// removed by ClearSavedBuffs below.
			PlayerPrefs.DeleteKey(m_sUniversePreset + kvp.Value);
		}
		
		ClearSavedBuffs();
		
		PlayerPrefs.Save();
	}
	
	public void ClearSavedBuffs()
	{
		string sBuffSaveName = string.Empty;
		
		for(int i = 0; i < m_iMaxBuffs; i++)
		{
			sBuffSaveName = GenerateBuffSavename(i); 
			PlayerPrefs.DeleteKey(sBuffSaveName);
		}
		
		m_iBuffCount = 0;
	}
	
	public void SaveBuff(string sBuffName)
	{
		// At most m_iMaxBuffs (5) buffs are kept. Further calls are dropped without notice until
		// ClearSavedBuffs resets the count.
		if (m_iBuffCount >= m_iMaxBuffs)
		{
			return;
		}
		
		string sBuffSaveName = GenerateBuffSavename(m_iBuffCount);
		
		PlayerPrefs.SetString(sBuffSaveName, sBuffName);
		
		m_iBuffCount++;
		
		// Store total in savegame
		BuffCount = m_iBuffCount;
		
		if (m_bDebug)
		{
			Debug.Log("Saving " + sBuffName + " as " + sBuffSaveName + " buffcount set to " + m_iBuffCount);
		}
	}
		
	//General gamesave getter/setters
	
	public int GetPlayerClick()
	{
		return PlayerPrefs.GetInt(GetGameSaveKey("player_click"), 0);
	}
	
    /// <summary>
    /// Saves the minimum PC click. Given input click is only saved if it's lower than the current
    /// player click.
    /// This is in case the player gets knocked down between arenas; the starting click should be
    /// the current click
    /// </summary>
    /// <param name="iClick">Click to be saved.</param>
    public void SaveMinPlayerClick(int iClick)
    {
        // A missing key reads as 0, so a non-negative click is never written when no click has
        // been saved yet. For example, with 3 saved, a click of 5 keeps 3 and a click of 2 stores
        // 2.
        int iPreviousClick = PlayerPrefs.GetInt(GetGameSaveKey("player_click"), 0);
        if (iPreviousClick > iClick)
        {
            PlayerPrefs.SetInt(GetGameSaveKey("player_click"), iClick);
        }

    }
	
	public int GetAllyClick()
	{
		return PlayerPrefs.GetInt(GetGameSaveKey("ally_click"), 0);
	}
	
    /// <summary>
    /// Saves the minimum ally click. Given input click is only saved if it's lower than the current
    /// ally click.
    /// This is in case the ally gets knocked down between arenas; the starting click should be
    /// the current click
    /// </summary>
    /// <param name="iClick">Click to be saved.</param>
    public void SaveMinAllyClick(int iClick)
    {
        // Same rule as SaveMinPlayerClick: a missing key reads as 0, so a lower click is only
        // stored over an existing one.
        int iPreviousClick = PlayerPrefs.GetInt(GetGameSaveKey("ally_click"), 0);
        if (iPreviousClick > iClick)
        {
            PlayerPrefs.SetInt(GetGameSaveKey("ally_click"), iClick);
        }

    }
	
	/// <summary>
	/// Converts the build name into an enum .
	/// </summary>
	/// <returns>
	/// The build name as a DialSetting.BuildType.
	/// </returns>
	/// <param name='sBuildName'>
	/// DialSettings.BuildType.BuildName().
	/// </param>
	private DialSettings.BuildType ConvertBuildNameToType(string sBuildName)
	{
		// The match is an exact, case-sensitive comparison against the enum names. A null or
		// unmatched name falls through to USE_DEFAULT.
		Array buildTypes = System.Enum.GetValues(typeof(DialSettings.BuildType));
		
		foreach( DialSettings.BuildType dstType in buildTypes )
		{
			if (dstType.ToString() == sBuildName)
			{
				return dstType;
			}
		}
		
		// If name not found, return default build:
		return DialSettings.BuildType.USE_DEFAULT;
	}
	
	/// <summary>
	/// Number of buffs in the player's savegame.
	/// </summary>
	public int BuffCount
	{
		get
		{
			return PlayerPrefs.GetInt(GetGameSaveKey("saved_buff_count"), 0);
		}
		
		set
		{
			PlayerPrefs.SetInt(GetGameSaveKey("saved_buff_count"), value);
		}
	}
	
	/// <summary>
	/// This method should be the /only/ method used to generate save names 
	/// for buffs. Don't set strings in PlayerPrefs for buffs unless they're
	/// generated using this.
	/// </summary>
	/// <returns>
	/// The buff savename.
	/// </returns>
	/// <param name='iIndex'>
	/// Buff's index in the player's buff list, from 0 to BuffCount - 1.
	/// </param>
	public string GenerateBuffSavename(int iIndex)
	{
		// Buff slot keys carry the same property prefix but do not go through the key dictionary.
		// For example, index 2 with no property gives "gamesave.buff.2".
		return m_sUniversePreset + "gamesave.buff." + iIndex;
	}
	
	// ARENASETTINGS:
	
	/// <summary>
	/// Gets/sets the scene name of the arena.
	/// </summary>
	public string SceneName
	{
		get
		{
			// Returns null rather than an empty string when no arena name has been saved.
			return PlayerPrefs.GetString(GetGameSaveKey("arena_name"), null);
		}
		
		set
		{
			PlayerPrefs.SetString(GetGameSaveKey("arena_name"), value);
		}
	}
	
	// ARENASTATS:
	
	/// <summary>
	/// Gets the current level number.
	/// </summary>
	/// <value>
	/// The curr lvl num.
	/// </value>
	public int CurrLevelNum
	{
		get
		{
			return PlayerPrefs.GetInt(GetGameSaveKey("curr_lvl"), 0);
		}
	}
	
	/// <summary>
	/// Gets the current wave number.
	/// </summary>
	/// <value>
	/// The curr wave num.
	/// </value>
	public int CurrWaveNum
	{
		get
		{
			return PlayerPrefs.GetInt(GetGameSaveKey("curr_wave"), 0);
		}
	}
	
	/// <summary>
	/// Gets the saved King of the Hill score.
	/// </summary>
	public int CurrKotHScore
	{
		get
		{
			return PlayerPrefs.GetInt(GetGameSaveKey("KotH_SCORE"), 0);
		}
	}
	
	/// <summary>
	/// Gets the number of minions the player has KOed.
	/// </summary>
	/// <value>
	/// The number of minions the player has KOed.
	/// </value>
	public int MinionKOCount
	{
		get
		{
			return PlayerPrefs.GetInt(GetGameSaveKey("minion_KO_count"), 0);
		}
	}
	
	/// <summary>
	/// Gets the number of bosses the player has KOed.
	/// </summary>
	/// <value>
	/// The number of bosses the player has KOed.
	/// </value>
	public int BossKOCount
	{
		get
		{
			return PlayerPrefs.GetInt(GetGameSaveKey("boss_KO_count"), 0);
		}
	}
	
	// LEVELSETTINGS:
	
	/// <summary>
	/// Gets the villain pack.
	/// </summary>
	/// <value>
	/// The villain pack Name.
	/// </value>
	public string VillainPack
	{
		get
		{
			// Returns null when absent. LoadGame treats a null or empty pack name as a corrupted
			// save.
			return PlayerPrefs.GetString(GetGameSaveKey("level_pack"), null);
		}
	}
	
	// PLAYERSETTINGS:
	
	/// <summary>
	/// Gets/sets the name of the player.
	/// </summary>
	public string PlayerName
	{
		get
		{
			return PlayerPrefs.GetString(GetGameSaveKey("player_name"), null);
		}
		
		set
		{
			PlayerPrefs.SetString(GetGameSaveKey("player_name"), value);
		}
	}
	
	/// <summary>
	/// Gets the player's build type as the StatTier.BuildType.BuildName().
	/// Default the player's prefab from this value as part of the arena
	/// setup process. The player is not made real at this time.
	/// </summary>
	public DialSettings.BuildType PlayerBuild
	{
		get
		{
			return ConvertBuildNameToType(PlayerPrefs.GetString(GetGameSaveKey("player_build"), null));
		}
	}
	
	/// <summary>
	/// Gets/sets the table index in the FigureBase manager of the player
	/// figure. The actual FigureBase in the table is also the origin
	/// position of all players of this type, so their bonuses should all
	/// carry over.
	/// </summary>
	public int PlayerFigId
	{
		get
		{
			// -1 means no saved player figure. HasSavedGame relies on this default.
			return PlayerPrefs.GetInt(GetGameSaveKey("player_fig_id"), -1);
		}
		
		set
		{
			PlayerPrefs.SetInt(GetGameSaveKey("player_fig_id"), value);
		}
	}
	
	
	// ALLYSETTINGS:
	
	/// <summary>
	/// Gets/sets the name of the ally.
	/// </summary>
	public string AllyName
	{
		get
		{
			return PlayerPrefs.GetString(GetGameSaveKey("ally_name"), null);
		}
		
		set
		{
			PlayerPrefs.SetString(GetGameSaveKey("ally_name"), value);
		}
	}
	
	/// <summary>
	/// Gets the ally's build type as the StatTier.BuildType.BuildName().
	/// Default the ally's prefab from this value as part of the arena
	/// setup process. The ally is not made real at this time.
	/// </summary>
	public DialSettings.BuildType AllyBuild
	{
		get
		{
			return ConvertBuildNameToType(PlayerPrefs.GetString(GetGameSaveKey("ally_build"), null));
		}
	}
	
	public int AllyFigId
	{
		get
		{
			// -1 means no saved ally figure.
			return PlayerPrefs.GetInt(GetGameSaveKey("ally_fig_id"), -1);
		}
		
		set
		{
			PlayerPrefs.SetInt(GetGameSaveKey("ally_fig_id"), value);
		}
	}
	
	/// <summary>
	/// Gets / sets the inventory item index.
	/// </summary>
	/// <value>
	/// gamesave.inventory.index
	/// </value>
	public int InventoryIndex
	{
		get
		{
			// -1 means no saved item. LoadGame adds an item only when the index is not -1.
			return PlayerPrefs.GetInt(GetGameSaveKey("inventory_item"), -1);
		}
		
		set
		{
			PlayerPrefs.SetInt(GetGameSaveKey("inventory_item"), value);
		}
	}
}
