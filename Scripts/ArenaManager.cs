/*
 * Runs an arena match: it waits until GameState reports the player loaded, then loads the level
 * pack, collects the named spawn markers and cycles through intermissions, combat waves and
 * recovery (powerup) waves. Update drives all timers, and each call to SpawnNextVillain adds one
 * villain from a timed queue, while RecordNPCDeath refills the wave and decides when to move on
 * after each KO. The wave flags (m_bWaveInitialized, m_bWaveSpawnComplete, IsRecoveryWave,
 * IsIntermission), m_currLevel, the spawn-location arrays with their cursors and m_minions are
 * shared by all these paths. AdvanceToNextWave must run only after the one-time init in Update,
 * because it needs the level pack and the spawn markers. When the final level is cleared outside
 * King of the Hill, a victory state zooms the camera and, after a still-standing countdown, opens
 * the game-over screen.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ArenaManager : MonoBehaviour
{
	/// <summary>
	/// Only KingOfTheHill changes spawn targeting, attack timers and game-over handling here; in
	/// GetTotalScore, Unknown and KNOCKOUT match no case and score 0.
	/// </summary>
	public enum ArenaType
	{
		Survival,
		KingOfTheHill,
		TagTeam,
		Playground,
		Unknown,
		KNOCKOUT
	}

	public bool m_bDebug = false;
	
	/// <summary>
	/// When false, ShuffleStartLocs returns at once, so markers stay in the order FindObjectsOfType
	/// gave them.
	/// </summary>
	public bool m_bShuffleLocs = true;

	/// <summary>
	/// Set from the wave's HpBuff just before each spawn and added to the new villain's PermClickHp
	/// in SpawnVillain.
	/// </summary>
	protected int m_iVillainHpBonus = 0;
	
	/// <summary>
	/// When true, InitWave sorts villain markers by grid distance from the player, and
	/// GetNextSpawnLoc re-sorts them whenever the marker it hands out is at least
	/// m_iMaxDistanceToSpawnLoc grid units away (with 8, a marker 9 away triggers a re-sort).
	/// </summary>
	public bool m_bSpawnVillainNearPlayer = true;
	public int m_iMaxDistanceToSpawnLoc = 8;

	/// <summary>
	/// Handed out round robin by GetWavePowerName, one name per spawned villain; each full pass
	/// bumps m_shWavePowerLoopCount, which ApplyWavePower passes to IncreaseExistingBuffs. With
	/// three names, villains 1 and 2 get loop count 0, villains 3 to 5 get 1, because the counter
	/// rises as the last name is taken.
	/// </summary>
	public string[] m_sWavePowerNames;
  private int                     m_iWavePowerIndex = 0;
  private short                   m_shWavePowerLoopCount = 0;

  /// <summary>
  /// Cleared the first frame GameState has a loaded player, so the setup block in Update runs once.
  /// </summary>
  protected bool                  m_bNeedInit = true;
	/// <summary>
	/// Lets UpdateIntermissionTime play the player's fanfare only once in the match; nothing here
	/// sets it back.
	/// </summary>
	protected bool					m_bNeedFanfare = true;
	
	public string					m_sVictoryMusic = "Sounds/ambient/fx_sound_victory_music";
	
	private GameState				m_gameState = null;
	protected FigureBase			m_fbPlayer = null;
  private AchievementMgr      m_achievementMgr;
  private GameSaveManager     m_gameSaveMan = null;
	/// <summary>
	/// Set by every AdvanceToNextWave; Update saves on the next intermission frame or when a
	/// recovery wave ends, then clears it.
	/// </summary>
	private bool				m_bGameNotSaved = false;
	
	public ArenaType				m_arenaType = ArenaType.Survival;

	protected string				m_sLevelPackName = string.Empty;
	public bool						m_bBossDefeated = false;
	
	/// <summary>
	/// Set by AdvanceLevel when the last level of a non-KotH pack is cleared and again when the
	/// victory countdown ends; while set, AdvanceToNextWave and RecordNPCDeath stop starting or
	/// refilling waves.
	/// </summary>
	private bool					m_bIsVictory = false;
	/// <summary>
	/// While set, Update calls UpdateVictoryState every frame instead of recentring on a dead
	/// player.
	/// </summary>
	private bool					m_bVictoryState = false;
	private bool					m_bVictoryCameraMoving = false;
	/// <summary>
	/// Counts only on frames where the player and ally stand still; StartVictoryState sets it to 4
	/// seconds.
	/// </summary>
	private float					m_fVictoryCountdown = 0.0f;
	/// <summary>
	/// Spaces camera zoom steps about 0.033 s apart, so zoom speed does not depend on frame rate.
	/// </summary>
	private float					m_fVictoryCameraSleep = 0.0f;
	
	/// <summary>
	/// The interval between OnVictory calls grows from 1 to 3 to 5 seconds and then stays at 5,
	/// because it is only raised while below 5.
	/// </summary>
	private float					m_fVictoryDanceTime = 1.0f;
	private float					m_fVictoryDanceCountdown = 0.0f;

	/// <summary>
	/// Set by PlayerDefeat; makes Update keep the camera on the last target when no victory is
	/// running.
	/// </summary>
	private bool 					m_bPlayerDead = false;

	public TrapManager				m_trapManager = null;

	public ClutterManager           m_clutterManager;
	
	protected LevelPack				m_levelPack = null;
	
	/// <summary>
	/// Size of the villain marker array; FindSpawnLocsByName ignores any matching marker beyond
	/// this many.
	/// </summary>
	public int						m_iMaxVillainLocs = 15;
	private FriendlyStart[] 		m_villainSpawnLocs = null;
	/// <summary>
	/// Cursor into m_villainSpawnLocs; GetNextSpawnLoc advances and wraps it, and every re-sort
	/// puts it back to 0.
	/// </summary>
	protected int 					m_iCurrentVillainLoc = 0;
	protected int 					m_iVillainLocCount = 0;
	public string					m_sVillainPath = "Figures/Villains/";
	public string					m_sBossPath = "Figures/Villains/Bosses/";
	
	/// <summary>
	/// Sized in InitWave to the wave's total MaxAllowed, so it holds every villain the wave can
	/// spawn; AttackKoTHObject, NotifyMinionsOfBossDeath and PlayerDefeat walk it.
	/// </summary>
	private GameObject[]			m_minions = null;
	/// <summary>
	/// Next free slot in m_minions; reset only by the combat branch of InitWave.
	/// </summary>
	private int						m_iCurrMinion = 0;
	private LinkedListNode<FriendlyStart>	m_spawnNode = null;
	
	/// <summary>
	/// Filled once from the scene on the first NearestVillainDestination call and reused
	/// afterwards.
	/// </summary>
	private LinkedList<VillainDestination>	m_villainDestination = new LinkedList<VillainDestination>();
	private LinkedListNode<VillainDestination>	m_villDestNode = null;
	
	public int						m_iMaxPowerupLocs = 10;
	private FriendlyStart[] 		m_powerupSpawnLocs = null;
	protected int					m_iPowerupLocCount = 0;
	protected int					m_iCurrentPowerupLoc = 0;
	/// <summary>
	/// Powerups placed at the very start of level 0, wave 0; SpawnFirstWavePowerups zeroes it so
	/// this happens once.
	/// </summary>
	public int						m_iFirstWavePowerupCount = 2;
	public string					m_sPowerupPath = "Items/Powerups/";
	
	/// <summary>
	/// Index into the current wave's Enemies; SpawnNextVillain moves to the next entry when one
	/// cannot spawn, and wraps to 0 when the list is done.
	/// </summary>
	private int						m_iCurrentEnemyToSpawn = 0;
	/// <summary>
	/// Budget drawn against by weighted enemies; InitWave resets it to 100 for each wave.
	/// </summary>
	private int						m_iRandomSpawnChance = 100;
	/// <summary>
	/// Set when a full pass over the wave's entries found nothing left to spawn; RecordNPCDeath
	/// clears it so a KO can let more in.
	/// </summary>
	private bool					m_bWaveSpawnComplete = false;
	private float					m_fSpawnCountdown = 0f;
	public float					m_fSpawnTimeout = 0.1f;
	
	/// <summary>
	/// Match-long KO totals, restored from the save; the per-level pair below is zeroed in
	/// AdvanceLevel.
	/// </summary>
	protected int					m_iMinionKOCount = 0;
	protected int					m_iMinionKOLevelCount = 0;
	protected int					m_iBossKOCount = 0;
	protected int					m_iBossKOLevelCount = 0;
	
	protected ArenaLevel			m_currLevel = null;
	/// <summary>
	/// Live powerups from SpawnPowerup; entries leave through PowerupRemoved or RemovePowerups, and
	/// a recovery wave ends early once this is empty.
	/// </summary>
	protected LinkedList<GameObject>	m_powerups = new LinkedList<GameObject>();
	
	/// <summary>
	/// Update drips villains in only while this is set; AdvanceToNextWave clears it and only the
	/// combat branch of InitWave sets it again.
	/// </summary>
	private bool					m_bWaveInitialized = false;
	
	/// <summary>
	/// True during a powerup-collection wave, which has no villains to spawn and ends by timer or
	/// when all powerups are gone.
	/// </summary>
	protected bool					m_bIsRecovery = false;
	public float 					m_fRecoveryCountdown = 0.0f;
	protected float					m_fRecoveryLength;
	public bool						m_bRemoveRecoveryPowerups = false;
	
	protected int 					m_iPowerupCount = 0;
	protected int					m_iPowerupWaveCount = 0;
	/// <summary>
	/// Powerups the current recovery wave asks for; FillWave spawns up to the smaller of this and
	/// m_iMaxPowerupsAllowed.
	/// </summary>
	protected int					m_iPowerupsNeededInWave = 0;
	protected int					m_iMaxPowerupsAllowed = 0;
	/// <summary>
	/// Fetched lazily from this GameObject by GetPowerupDropTable when not set in the inspector.
	/// </summary>
	public LootTable				m_PUPDropTable = null;

  /// <summary>
  /// True until the first AdvanceToNextWave, which picks the level and restores the saved wave
  /// instead of incrementing a wave.
  /// </summary>
  private bool                    m_bIsFirstIntermission = true;
	private bool					m_bIsIntermission = false;
	private float					m_fIntermissionTime = 0.0f;
	/// <summary>
	/// Half of this is the first intermission, used while no level is chosen yet;
	/// UpdateIntermissionTime also derives the fanfare time from it.
	/// </summary>
	public float 					m_fDefaultIntermission = 10.0f;
	
	/// <summary>
	/// Restored from the save; IncrementKingOfTheHillScore adds to it except during recovery waves.
	/// </summary>
	protected int					m_iKingOfTheHillTotal = 0;
	
	private GUIText					m_scoreDisplay = null;
	/// <summary>
	/// Keeps the boss fanfare to one play per wave; InitWave clears it.
	/// </summary>
	private bool					m_bPlayedBossFanfare = false;
	public string					m_sBossFanfare = "Sounds/villains/fx_sound_bossfanfare";
	
	public float					m_fDrawSize = 1.5f;
	public string 					m_sIconName = "mfv_logo.jpg";

	/// <summary>
	/// After this many seconds with no new spawn or wave change, Update makes every minion target
	/// the KotH object.
	/// </summary>
	public float m_DelayBeforeEnemiesAttackKoTHObject = 90f;
	/// <summary>
	/// Countdown for that forced attack; reset to the base delay by each spawn and each wave
	/// change.
	/// </summary>
	private float m_AttackObjectDelay;

	
	public virtual void Start()
	{

		this.gameObject.AddComponent<ResourceManager>();
		
		//Init pools we know we'll need
		ResourceManager.RegisterPool("Dials/Dial_3Clicks", 5);
		ResourceManager.RegisterPool("Dials/Dial_7Clicks", 2);
		
		ResourceManager.RegisterPool("Explosions/CFXM_Explosion", 1);
		ResourceManager.RegisterPool("Explosions/CFXM_GroundExplosion", 1);
		ResourceManager.RegisterPool("MFV/Particles/Spawn_PowerUp", 1);
		ResourceManager.RegisterPool(@"MFV/Particles/marker1", 3);
		
		ResourceManager.RegisterPool("MFV/Particles/Powers/PowerUp_Healing_Hit", 1);
		ResourceManager.RegisterPool("MFV/Particles/Powers/PowerUp_Strength", 1);
		ResourceManager.RegisterPool("MFV/Particles/Powers/PowerUp_StunWave", 1);
		
		ResourceManager.RegisterPool("MFV/Particles/text/Equipment_Text_MedKit", 1);
		ResourceManager.RegisterPool("MFV/Particles/text/PowerUp_text_ChainBlast", 1);
		ResourceManager.RegisterPool("MFV/Particles/text/PowerUp_text_Healing", 1);
		ResourceManager.RegisterPool("MFV/Particles/text/PowerUp_text_OrbitalStrength", 1);
		ResourceManager.RegisterPool("MFV/Particles/text/PowerUp_text_Regeneration", 1);
		ResourceManager.RegisterPool("MFV/Particles/text/PowerUp_text_Strength", 1);
		ResourceManager.RegisterPool("MFV/Particles/text/PowerUp_text_StunWave", 1);
		
		ResourceManager.RegisterPool("MFV/Projectiles/Pistol_Flash", 2);
		ResourceManager.RegisterPool("MFV/Projectiles/Rifle_Flash", 2);
		ResourceManager.RegisterPool("MFV/Projectiles/tracer", 1);
		
		ResourceManager.RegisterSound("Sounds/hits/fx_sound_smash_metal",			1);
		ResourceManager.RegisterSound("Sounds/hits/fx_sound_smash_wood",			1);
		ResourceManager.RegisterSound("Sounds/powerups/fx_powerup_orbitalstrike",	1);
		ResourceManager.RegisterSound("Sounds/powerups/fx_powerup_pickup",			1);
		ResourceManager.RegisterSound("Sounds/powerups/fx_powerup_stunwave",		1);
		ResourceManager.RegisterSound("Sounds/basic_combat/fx_sound_boss_pistol",	1);
		ResourceManager.RegisterSound("Sounds/basic_combat/fx_sound_hit_bullet",	1);
		ResourceManager.RegisterSound("Sounds/basic_combat/fx_sound_ko",			1);
		ResourceManager.RegisterSound("Sounds/basic_combat/fx_sound_pistol",		1);
		ResourceManager.RegisterSound("Sounds/basic_combat/fx_sound_punch",			1);
		ResourceManager.RegisterSound("Sounds/basic_combat/fx_sound_punch_swing",	1);
		ResourceManager.RegisterSound("Sounds/basic_combat/fx_sound_rifle",			1);

		// An AchievementMgr must already be in the scene, because the result of the lookup is used
		// right away.
		m_achievementMgr = UnityEngine.Object.FindObjectOfType(typeof(AchievementMgr)) as AchievementMgr;
    m_achievementMgr.BeginGameSession();

		// The very first countdown is twice the base delay (90 becomes 180 s); the first
		// AdvanceToNextWave puts it back to the base value.
		m_AttackObjectDelay = m_DelayBeforeEnemiesAttackKoTHObject * 2;
	}

	
	/// <summary>
	/// Per-frame driver; the sections run in a fixed order: one-time init, recovery timer,
	/// intermission timer, KotH attack timer, villain drip spawn, then victory or defeat camera.
	/// </summary>
	public virtual void Update()
	{
		//Until the GameState is done loading, the ArenaManager can't init
		if (m_bNeedInit && GetGameState() && GetGameState().PlayerLoaded)
		{
			// Cleared first so this block cannot run twice, even if a later step in it starts a
			// wave.
			m_bNeedInit = false;
			
			ObjectiveManager.BeginSession(GetGameState().IsSaveGame);
			
			// Only the level index, KO totals and KotH score are restored here; the saved wave
			// number is applied in AdvanceToNextWave, after ChooseNextLevel has set m_currLevel.
			if (GetGameState().IsSaveGame && GetGameSaveManager())
			{
				GetLevelPack().SetLevelByIndex(GetGameSaveManager().CurrLevelNum);
				
				if (m_bDebug)
				{
					Debug.Log("Will start with level " + GetGameSaveManager().CurrLevelNum);
				}

				//If we saved KO counts, restore them.
				m_iMinionKOCount = GetGameSaveManager().MinionKOCount;
				m_iBossKOCount = GetGameSaveManager().BossKOCount;

				m_iKingOfTheHillTotal = GetGameSaveManager().CurrKotHScore;
				if (m_iKingOfTheHillTotal > 0) IngameUI.Instance.DisplayKOTHScore(m_iKingOfTheHillTotal, true);
			}
			
			// Markers must be collected before any wave, since spawning reads these arrays through
			// GetNextSpawnLoc.
			FindVillainSpawnLocs();
			FindPowerupSpawnLocs();
			
			if (m_trapManager)
			{
				m_trapManager.Initialize();
				m_trapManager.InitLevel();
			}

			// Clutter zones are collected by the same name search into the clutter manager's own
			// array and count, then shuffled before its first wave.
			if (m_clutterManager != null)
            {
                FindSpawnLocsByName("ClutterZone", ref m_clutterManager.m_clutterZones, m_clutterManager.MaxZones, ref m_clutterManager.m_iZoneCount);
                ShuffleStartLocs(ref m_clutterManager.m_clutterZones, m_clutterManager.m_iZoneCount);
				m_clutterManager.SpawnClutterWave();
            }
			
			// m_currLevel is still null here, so StartIntermission uses half of
			// m_fDefaultIntermission (10 gives a 5-second first intermission).
			if (!IsRecoveryWave)
			{
				StartIntermission();
			}
		}
		
		// RecoveryCountdown returns true on timeout or when every powerup is gone; leftovers are
		// then removed if enabled, traps reset, and the next wave starts directly.
		if (IsRecoveryWave && RecoveryCountdown(Time.deltaTime))
		{
			RemovePowerups();
			
			if (m_trapManager)
			{
				m_trapManager.InitLevel();
			}
			
			IsRecoveryWave = false;
			IsIntermission = false;
			
			AdvanceToNextWave();
			
			// A recovery wave goes straight to the next wave without an intermission, so the
			// pending save is written here instead.
			if (m_bGameNotSaved && GetGameSaveManager())
			{
				m_bGameNotSaved = false;
				GetGameSaveManager().SaveGame(this);
			}
		}
		
		// When the timer runs out, the intermission ends and the next wave begins; the pending
		// save below is written on any intermission frame.
		if (IsIntermission)
		{
			if (UpdateIntermissionTime(Time.deltaTime))
			{
				IsIntermission = false;
				AdvanceToNextWave();
			}
			
			//When player reaches a new wave, save the game for him,
			//in case he ever quits and wants to continue where he left.
			//Really, this should happen when the game starts - but we
			//don't want to save the game until the arena is initialized.
			if (m_bGameNotSaved && GetGameSaveManager())
			{
				m_bGameNotSaved = false;
				GetGameSaveManager().SaveGame(this);
			}
		}

		// When the delay runs out, all minions are sent after the KotH object and the delay
		// restarts at its base value.
		if ( GetArenaType() == ArenaType.KingOfTheHill )
		{
			if (m_AttackObjectDelay > 0)
			{
				m_AttackObjectDelay -= Time.deltaTime;
			}
			else
			{
				AttackKoTHObject();
				m_AttackObjectDelay = m_DelayBeforeEnemiesAttackKoTHObject;
			}
			
		}
		
		// One SpawnNextVillain call per m_fSpawnTimeout; each call spawns, skips a weighted entry
		// or moves to the next entry, so a wave with several entries fills over several ticks.
		if (m_bWaveInitialized && !m_bWaveSpawnComplete)
		{
			m_fSpawnCountdown -= Time.deltaTime;
			if (m_fSpawnCountdown <= 0f)
			{
				m_fSpawnCountdown = m_fSpawnTimeout;
				SpawnNextVillain ();
			}
		}
		
		// A victory takes priority; otherwise, after PlayerDefeat, the camera keeps centring on
		// its last target so the winners stay in view.
		if (m_bVictoryState)
		{
			UpdateVictoryState(Time.deltaTime);
		}
		else
		if ( m_bPlayerDead )
		{
			// Reset the camera position so that the victors are visible
			if ( GetGameState().GetIsometricCamera() )
			{
                GetGameState().GetIsometricCamera().UpdateCenterOnLastCameraTarget();
			}
		}
	}
	
	/// <summary>
	/// Resets per-wave counters, then sets up either a recovery wave (when the wave asks for
	/// powerups) or a combat wave; m_currLevel must be chosen first, and FillWave relies on what
	/// this sets.
	/// </summary>
	protected void InitWave()
	{
		m_iPowerupCount = 0;
		m_iPowerupWaveCount = 0;
		m_fRecoveryCountdown = 0.0f;
		// PowerupsInWave is read before the branch because a non-zero value is what makes this a
		// recovery wave.
		m_iPowerupsNeededInWave = m_currLevel.CurrentWave.PowerupsInWave;
		m_bPlayedBossFanfare = false;
		m_bWaveSpawnComplete = false;
		m_iRandomSpawnChance = 100;
		
		// A recovery wave spawns no villains, so m_bWaveInitialized stays false and the drip spawn
		// in Update remains idle; traps are removed for its length.
		if (m_iPowerupsNeededInWave > 0)
		{
			if (m_bDebug)
			{
				Debug.Log ("Begin recovery wave!");
			}
			
			//Start a recovery wave
			IsRecoveryWave = true;
			
			//Start the intermission
			if ( GetGameState() )
			{
				GetGameState().StartIntermission();
			}

			IngameUI.Instance.DisplayCountdown(-1, string.Empty, "FIGHT!");
			
			m_iPowerupsNeededInWave = m_currLevel.CurrentWave.PowerupsInWave;
			m_iMaxPowerupsAllowed = m_currLevel.CurrentWave.m_iMaxPowerupsAllowed;
			
			m_fRecoveryCountdown = m_currLevel.CurrentWave.RecoveryWaveTime;
			
			if (m_trapManager)
			{
				m_trapManager.RemoveTraps();
			}
		}
		else
		{
            // Orders the villain markers before the wave's first spawn: nearest first when
            // spawning near the player, otherwise shuffled.
            if (m_bSpawnVillainNearPlayer)
            {
                SortSpawnLocsByDistance(ref m_villainSpawnLocs, GetFbPlayer().GetPosition(), ref m_iCurrentVillainLoc);
            }
            else
            {
                ShuffleVillainSpawnLocs();
            }
			
			// InitCurrWave is called before the wave's enemy list is read to size the minion array
			// below.
			m_currLevel.InitCurrWave();
			IsRecoveryWave = false;
			
			m_iCurrMinion = 0;
			
			// Entries with MaxAllowed 3 and 1 give a 4-slot array; SpawnNextVillain never spawns
			// more of an entry than its MaxAllowed.
			int iTotal = 0;
			foreach (ArenaEnemy enemy in m_currLevel.CurrentWave.Enemies)
			{
				iTotal += enemy.MaxAllowed;
			}
			m_minions = new GameObject[iTotal];
			
			m_bWaveInitialized = true;
		}
	}
	
	//Pick a villain to spawn from the current wave list, and attempt to spawn him.
	//Monitors the amount currently alive, as well as the amount expected to spawn
	//in this wave.
	protected virtual void SpawnNextVillain()
	{
		// Returns without touching m_bWaveSpawnComplete; FillWave guards its loop on
		// m_bBossDefeated so it does not spin here.
		if (m_bBossDefeated)
		{
			return;	
		}
		
		//Check to see if the current villain is done for this wave
		ArenaWave currWave = m_currLevel.CurrentWave;
		// An entry is done for now when the index is past the end, its CurrAlive is at
		// MaxConcurrent, or its CountInWave has reached MaxAllowed; only one entry moves per call.
		if (m_iCurrentEnemyToSpawn >= currWave.Enemies.Length
		   || currWave.Enemies[m_iCurrentEnemyToSpawn].CurrAlive >= currWave.Enemies[m_iCurrentEnemyToSpawn].MaxConcurrent
		   || currWave.Enemies[m_iCurrentEnemyToSpawn].CountInWave >= currWave.Enemies[m_iCurrentEnemyToSpawn].MaxAllowed)
		{
			m_iCurrentEnemyToSpawn++;
			// Wrapping to 0 means the next refill, after a KO clears the flag, starts again from
			// the first entry.
			if (m_iCurrentEnemyToSpawn >= currWave.Enemies.Length)
			{
				//All done
				m_iCurrentEnemyToSpawn = 0;
				m_bWaveSpawnComplete = true;
			}
		}
		else
		{
			// The bonus is taken from the wave on each spawn and added to the villain in
			// SpawnVillain.
			m_iVillainHpBonus = currWave.HpBuff;
			
			int weight = currWave.Enemies[m_iCurrentEnemyToSpawn].Weight;
			// A weighted entry spawns when a roll in 0..budget-1 is at most its weight, which sets
			// the budget to 0, so every later weighted attempt in the wave is skipped. Weight 30
			// with budget 100 spawns on 31 of 100 rolls; a miss uses up one of its wave slots and
			// leaves 70 for the next try.
			if (weight != 0)
			{
				//There is a cost associated with spawning this enemy
				if (m_iRandomSpawnChance > 0 && UnityEngine.Random.Range(0, m_iRandomSpawnChance) <= currWave.Enemies[m_iCurrentEnemyToSpawn].Weight)
				{
					//Ok, we'll let this enemy spawn
					m_iRandomSpawnChance = 0;
				}
				else
				{
					// A skip uses up a wave slot without spawning and keeps the index, so the same
					// entry is tried again until its CountInWave reaches MaxAllowed.
					currWave.Enemies[m_iCurrentEnemyToSpawn].CountInWave++;
					m_iRandomSpawnChance -= currWave.Enemies[m_iCurrentEnemyToSpawn].Weight;

					if (m_bDebug)
					{
						Debug.Log("ArenaLevel::SpawnNextVillain skipping " + currWave.Enemies[m_iCurrentEnemyToSpawn].EnemyName
						         + " curr:" + currWave.Enemies[m_iCurrentEnemyToSpawn].CurrAlive
						         + " wave:" + currWave.Enemies[m_iCurrentEnemyToSpawn].CountInWave);
					}
					
					return;
				}
			}
			
			if (m_bDebug)
			{
				Debug.Log("ArenaLevel::SpawnNextVillain will spawn " + currWave.Enemies[m_iCurrentEnemyToSpawn].EnemyName
				         + " curr:" + currWave.Enemies[m_iCurrentEnemyToSpawn].CurrAlive
				         + " wave:" + currWave.Enemies[m_iCurrentEnemyToSpawn].CountInWave);
			}
			
			// Counts go up after the spawn call, so CurrAlive and CountInWave track every attempt
			// on this entry.
			SpawnVillain(currWave.Enemies[m_iCurrentEnemyToSpawn]);
			
			currWave.Enemies[m_iCurrentEnemyToSpawn].CurrAlive++;
			currWave.Enemies[m_iCurrentEnemyToSpawn].CountInWave++;
			// Each spawn restarts the KotH attack delay, so the forced attack only comes after a
			// quiet period of the full delay.
			m_AttackObjectDelay = m_DelayBeforeEnemiesAttackKoTHObject;
		}
	}
	
	/// <summary>
	/// Counts rise even when no powerup could be placed, so FillWave's loop ends even when no
	/// powerup markers exist.
	/// </summary>
	protected void SpawnNextRecoveryPowerup()
	{
		if (SpawnPowerup() && m_bDebug)
		{
			Debug.Log("SpawnNextRecoveryPowerup curr:" + m_iPowerupCount + " wave:" + m_iPowerupWaveCount);
		}
		
		m_iPowerupCount++;
		m_iPowerupWaveCount++;
	}
	
	//Spawn any enemies we're able to right now
	protected virtual void FillWave()
	{
		// Recovery waves fill with powerups up to the smaller limit: 5 needed with at most 3
		// allowed places 3.
		if (IsRecoveryWave)
		{			
			//Re-shuffle the powerups spawner list,
			//in case a villain spawner was first on the last wave
			ShufflePowerupLocs();
			
			while (m_iPowerupCount < m_iMaxPowerupsAllowed
				&& m_iPowerupCount < m_iPowerupsNeededInWave)
			{
				SpawnNextRecoveryPowerup();
			}
		}
		else if (!m_bBossDefeated)
		{
			//Spawn enemies until at capacity
			while (!m_bWaveSpawnComplete)
			{
				// Ends because each SpawnNextVillain call either spawns, uses up a wave slot or
				// moves to the next entry, and a full pass sets m_bWaveSpawnComplete.
				SpawnNextVillain();
			}
		}
	}
	
	//When the all villains from a wave are down, purge the old wave
	//and fill it with enemies from the next wave.
	protected void AdvanceToNextWave()
    {
        if (m_bDebug)
        {
            Debug.Log("Starting new wave!");
        }

        // Marks the game for saving, clears the boss flag and stops drip spawning until InitWave
        // sets up the next combat wave.
        m_bGameNotSaved = true;
        m_bBossDefeated = false;
        m_bWaveInitialized = false;
		m_AttackObjectDelay = m_DelayBeforeEnemiesAttackKoTHObject;

        bool bOkToAdvance = false;
        // A true result from IncrementWave is taken as the level being finished, which leads to
        // AdvanceLevel below.
        if (!m_bIsFirstIntermission)
        {
			m_fRecoveryCountdown = m_currLevel.GetNextLevelRecoveryTime();
            bOkToAdvance = m_currLevel.IncrementWave();
        }
        else
        {
            // The first wave of the match needs m_currLevel, which is set only here or after a
            // level change.
            ChooseNextLevel();

            // Restores the saved wave only when the game was loaded from a save.
            if(GetGameState() && GetGameState().IsSaveGame)
            {
                m_currLevel.SetWaveNumByIndex(GetGameSaveManager().CurrWaveNum);

                if (m_bDebug)
                {
                    Debug.Log("Will start with wave " + GetGameSaveManager().CurrWaveNum);
                }
            }

            StatTracker.ReportPageView(1, false, "ArenaStart");

            StatTracker.GameOverReported = false;
            
            //Our initial intermission is complete - clear the flag.
            m_bIsFirstIntermission = false;

            //For non-campaign scenarios, we may want to "spawn" a couple powerups for the player.
            //they should be in place, sitting around for him when the game starts.
            SpawnFirstWavePowerups();
            StatTracker.SetMatchData();
        }
		
        // AdvanceLevel may start the victory state; ChooseNextLevel then points m_currLevel at the
        // pack's new current level, and clutter is reshuffled and respawned.
        if (bOkToAdvance)
        {
			AdvanceLevel();
			ChooseNextLevel();

			if (m_clutterManager != null)
            {
                ShuffleStartLocs(ref m_clutterManager.m_clutterZones, m_clutterManager.m_iZoneCount);
				m_clutterManager.SpawnClutterWave();
            }
		}

		// After a victory no further wave starts; otherwise InitWave must come before FillWave,
		// which reads the recovery flag and counts it sets.
		if (!IsVictory)
		{
			if (m_trapManager)
			{
				m_trapManager.InitWave();
			}
			
			InitWave();
			FillWave();
		}
	}

	protected void SpawnFirstWavePowerups()
	{
		//If enabled, spawn a powerup at the start of the battle
		if (m_iFirstWavePowerupCount > 0 && GetLevelPack().CurrentLevelNum == 0 && m_currLevel.CurrentWaveNum == 0 && !IsRecoveryWave)
		{
			// Shuffled first so the opening powerups land on random markers instead of the first
			// ones found.
			ShufflePowerupLocs();
			
			for(int i = 0; i < m_iFirstWavePowerupCount; i++)
			{
				if (SpawnPowerup() && m_bDebug)
				{
					Debug.Log("FillWave (firstwave powerup)");
				}
			}
			
			m_iFirstWavePowerupCount = 0;
		}
	}
	
	//Return a reference to the levelpack
	public LevelPack GetLevelPack()
	{
		//Lazy load to make sure we've parsed the scenario XML
		if (m_levelPack == null)
		{
			// With no name yet (no GameState to supply one), this returns null without caching, so
			// a later call can try again.
			if (LevelPackName == string.Empty)
			{
				Debug.LogWarning("ArenaManager::LoadLevelPack No level pack name available");
				return null;
			}
			
			// Loaded and initialised once and then cached; the difficulty below is applied only on
			// this first load.
			m_levelPack = ResourceManager.RequestResource(LevelPackName).GetComponent<LevelPack>();
			m_levelPack.Initialize();

			if(Utils.GetGameState() != null)
			{
				VillainSetDescriptor objDescriptor = m_levelPack.GetComponent<VillainSetDescriptor>();

				if(objDescriptor != null)
				{
					// EASY maps to ROOKIE, MEDIUM to EXPERIENCED, HARD and EXTREME to VETERAN; any
					// other value leaves ScenarioDifficulty as it was.
					switch(objDescriptor.m_difficulty)
					{
					case VillainSetDescriptor.Difficulty.EASY:
						Utils.GetGameState().ScenarioDifficulty = GameState.Difficulty.ROOKIE;
						break;
					case VillainSetDescriptor.Difficulty.MEDIUM:
                        Utils.GetGameState().ScenarioDifficulty = GameState.Difficulty.EXPERIENCED;
						break;
					case VillainSetDescriptor.Difficulty.HARD:
					case VillainSetDescriptor.Difficulty.EXTREME:
                        Utils.GetGameState().ScenarioDifficulty = GameState.Difficulty.VETERAN;
						break;
					}
				}
			}
		}
		
		return m_levelPack;
	}

	public VillainSetDescriptor GetSetDescriptor()
	{
		return GetLevelPack().GetComponent<VillainSetDescriptor>();
	}
	
	public ArenaEnemy GetBossDescription(int iLevel)
	{
		// Valid indices run from 0 to MaxLevelIndex minus one; anything else gives null.
		if (iLevel < 0 || iLevel >= GetLevelPack().MaxLevelIndex)
		{
			return null;
		}
		
		return GetLevelPack().m_levels[iLevel].GetBoss();
	}

	/// <summary>
	/// Returns -1 while no level pack has been loaded.
	/// </summary>
	public int CurrentLevel
	{
		get 
		{
			if (m_levelPack)
			{
				return m_levelPack.CurrentLevelNum;
			}
			
			//Shouldn't really be possible...
			return -1;
		}
	}
	
	/// <summary>
	/// Returns -1 while no level has been chosen.
	/// </summary>
	public int CurrentWave
	{
		get 
		{
			if (m_currLevel)
			{
				return m_currLevel.CurrentWaveNum;
			}
			
			//Shouldn't really be possible...
			return -1;
		}
	}
	
	public VillainSetDescriptor.Difficulty GetLevelPackDifficulty()
	{
		return GetLevelPack().GetComponent<VillainSetDescriptor>().m_difficulty;
	}
	
	//Returns the completion percentage of the current level / scenario
	//(returns 0 value if something isn't yet set)
	public float GetCompletionPct()
	{
		if (m_levelPack == null)
		{
			return 0.0f;
		}
		
		// The intermission flag is passed only for intermissions after the first, which comes
		// before any wave.
		return m_levelPack.GetProgressPct(IsRecoveryWave, (IsIntermission && !m_bIsFirstIntermission));
	}
	
	protected void AdvanceLevel()
	{
		if (GetLevelPack() != null)
		{
			// A true result is taken as the pack being finished: King of the Hill only records the
			// map and plays on, every other type enters the victory state.
			if (GetLevelPack().IncrementLevel())
			{
				if (GetArenaType() == ArenaType.KingOfTheHill)
				{
					KeyTrackerBase objKeyTracker = m_achievementMgr.GetAchievementByType(typeof(KotHMapsComplete)) as KeyTrackerBase;
					if(objKeyTracker) objKeyTracker.AddKey(Application.loadedLevelName);

				}
				else
				{
					m_fIntermissionTime = 0.0f;
					StartVictoryState();
					IsVictory = true;
				}

			}
			
			if (m_bDebug)
			{
				Debug.Log("Now starting level " + GetLevelPack().CurrentLevelNum + "!");
			}
			
			// Per-level KO counts restart whenever a level change is attempted, whatever
			// IncrementLevel returned.
			m_iMinionKOLevelCount = 0;
			m_iBossKOLevelCount = 0;
		}
	}
	
	public string LevelPackName
	{
		get
		{
			// The name is copied from the current scenario once and cached; it stays empty while
			// there is no GameState.
			if (m_sLevelPackName == null || m_sLevelPackName == string.Empty)
			{
				if (GetGameState())
				{
					m_sLevelPackName = GetGameState().CurrentScenario.LevelPackName;
				}
			}
			return m_sLevelPackName;
		}
	}

	//Start a final countdown before ending the level	
	public void StartVictoryState()
	{
		// Sets the flags UpdateVictoryState needs; its 4-second countdown only runs while the
		// figures stand still.
		m_bVictoryState = true;
		GetGameState().IsPlayerVictory = true;

		m_bVictoryCameraMoving = true;
		m_fVictoryCountdown = 4.0f;
		
		Utils.PlayEffect(m_sVictoryMusic, Vector3.zero);
		
		if (GetGameSaveManager())
		{
			// The save is cleared so a finished run cannot be continued.
			GetGameSaveManager().ClearSaveGame();
		}

		if (GetGameState())
		{
			if(GetFbPlayer())
			{
				MoveTowardCamera(GetFbPlayer());
			}
		
			if (GetGameState().AllyChar && GetGameState().AllyChar.GetComponent<FigureBase>())
			{
				MoveTowardCamera(GetGameState().AllyChar.GetComponent<FigureBase>());
			}
		}
	}
	
	protected void MoveTowardCamera(FigureBase fbUnit)
	{
		Vector3 cameraPos;
		GetGameState().GetIsometricCameraPosition(out cameraPos);
		// Matching the figure's height keeps the move flat, so only the horizontal direction to
		// the camera counts.
		cameraPos.y = fbUnit.GetPosition().y;
		
		Vector3 dirToCamera = cameraPos - fbUnit.GetPosition();
		dirToCamera.Normalize();
		
		const float MoveAmt = 0.75f;
		// Aims 0.75 units from the centre of the figure's tile toward the camera; with the camera
		// straight along +x, the target is the tile centre plus (0.75, 0, 0).
		Vector3 newPosition = Utils.GetTileCenterPosition(fbUnit.GetPosition()) + dirToCamera * MoveAmt;
		
		fbUnit.SetDestination(newPosition);
		
		Debug.Log("Moving to " + newPosition);
	}
	
	protected void UpdateVictoryState(float fDeltaTime)
	{
		if (!m_bVictoryState)
		{
			return;
		}
		
		//Wait for the player to stop moving for a second before ending play
		if (GetFbPlayer().IsMoving
		 || (GetGameState().AllyChar && GetGameState().AllyChar.GetComponent<FigureBase>().IsMoving))
		{
			return;
		}
		
		// The three timers run only on still frames, so walking toward the camera never eats into
		// the countdown.
		m_fVictoryCountdown -= fDeltaTime;
		m_fVictoryCameraSleep -= fDeltaTime;
		m_fVictoryDanceCountdown -= fDeltaTime;
		
		// OnVictory fires on the first still frame, then after 1, 3 and 5 seconds, and every 5
		// seconds after that.
		if (m_fVictoryDanceCountdown <= 0.0f)
		{
			m_fVictoryDanceCountdown = m_fVictoryDanceTime;
			
			if (m_fVictoryDanceTime < 5.0f)
			{
				m_fVictoryDanceTime += 2.0f;
			}
            GetGameState().OnVictory();
		}
		
		// Each step lowers the camera by 0.3 until its height is 14 or less; from 20 that takes
		// about 20 steps, roughly 0.66 s.
		if (m_bVictoryCameraMoving && m_fVictoryCameraSleep <= 0.0f)
		{
			m_fVictoryCameraSleep = 0.033f;
			
			const float CameraZoomSpeed = 0.3f;
			if ( GetGameState() && GetGameState().GetIsometricCamera() )
			{
				if ( GetGameState().GetIsometricCamera().CameraHeight > 14.0f )
				{
					GetGameState().GetIsometricCamera().CameraHeight -= CameraZoomSpeed;
				}
				else
				{
					m_bVictoryCameraMoving = false;
				}
			}
		}
        if (GetGameState().GetIsometricCamera())
		{
            GetGameState().GetIsometricCamera().UpdateCenterOnLastCameraTarget();
		}

		// When the countdown ends, SetVictory runs; both timers are then set very high so it does
		// not run again while the victory state keeps updating.
		if (m_fVictoryCountdown > 0)
		{
			return;
		}
		
		IsVictory = true;
		SetVictory();
		
		m_fVictoryCountdown = 99999.0f;
		m_fVictoryCameraSleep = 99999.0f;
	}
	
	//As of 9/3/13, should never be used to toggle OFF
	public bool IsVictory
	{
		get { return m_bIsVictory; }
		set { m_bIsVictory = value; }
	}
	
	protected void SetVictory()
    {
        // Runs only when victory is set, a GameState exists and the player is not permanently
        // down; the achievement and objective sessions end before any recording.
        if (m_bIsVictory && GetGameState() && !m_fbPlayer.IsNotRevivableDead())
        {
            m_achievementMgr.EndGameSession();
            ObjectiveManager.EndSession(true);

			switch (m_arenaType)
			{
			case ArenaType.Survival:
				((KeyTrackerBase)m_achievementMgr.GetAchievementByType(typeof(SurvivalMapsComplete))).AddKey(Application.loadedLevelName);
                ScoreManager.MapSetCompleted(Application.loadedLevelName, GetSetDescriptor());
				break;
			case ArenaType.KingOfTheHill:
				KeyTrackerBase tracker = m_achievementMgr.GetAchievementByType(typeof(KotHMapsComplete)) as KeyTrackerBase;
				if(tracker != null) tracker.AddKey(Application.loadedLevelName);

                // A KotH map set counts as completed only when boss KOs reach the number of
                // villain icons, so 3 icons need 3 boss KOs.
                if (m_iBossKOCount >= GetSetDescriptor().VillanIcons.Length)
                {
                    ScoreManager.MapSetCompleted(Application.loadedLevelName, GetSetDescriptor());
                }

                break;
            default:
                break;
            }

            // Each victory adds a new GameObject carrying an AppRatingManager and records the
            // recent win on it.
            GameObject objAppRatingMgr = new GameObject();
            AppRatingManager appRatingMgr = objAppRatingMgr.AddComponent<AppRatingManager>();
            appRatingMgr.SetRecentWin(1);


            GetGameState().IsPlayerVictory = true;
            StatTracker.GameEndCondition eEndCondition = StatTracker.GameEndCondition.PLAYER_WIN;

            // King of the Hill reports its own end condition instead of a plain player win.
            if ( GetArenaType() == ArenaType.KingOfTheHill )
                eEndCondition = StatTracker.GameEndCondition.KOTH_END;

            StatTracker.ReportGameOver(eEndCondition);

			// The argument is true for every type except King of the Hill.
			IngameUI.Instance.OpenGameOverScreen(m_arenaType != ArenaType.KingOfTheHill);
		}
	}

    /// <summary>
    /// Called when a boss is KO'd; each living minion surrenders and is passed through
    /// RecordNPCDeath, so it updates alive counts and minion KO totals like a normal KO.
    /// </summary>
    private void NotifyMinionsOfBossDeath()
    {
        GameObject[] minions = GetMinions();

        foreach (GameObject g in minions)
        {
            if (g)
            {
                minion_ai mai = g.GetComponent<minion_ai>();
                if (mai && !mai.IsDead())
                {
                    mai.StartSurrender();
					RecordNPCDeath(g.name, false);

                    Debug.Log("Reporting to " + g.name);
                }
                else
                {
                    Debug.Log("Didn't report to " + g.name);
                }
            }
        }
    }
	
	protected bool IsRecoveryWave
	{
		get { return m_bIsRecovery; }
		set { m_bIsRecovery = value; }
	}
	
	//Returns true when the recovery wave is done
	protected bool RecoveryCountdown(float fDeltaTime)
	{
		m_fRecoveryCountdown -= fDeltaTime;
		if (m_fRecoveryCountdown <= 0.0f || m_powerups.Count <= 0)
		{
            IngameUI.Instance.DisplayCountdown(-1, string.Empty, "FIGHT!");
			return true;
		}
		
        IngameUI.Instance.DisplayCountdown((int)m_fRecoveryCountdown, "Bonus Round: Collect Health!", "Done!");
		return false;
	}
	
	protected bool SpawnPowerup()
	{
		Vector3 loc;
		GameObject powerup = null;
		
		// Vector3.zero marks "no marker found", so a marker placed exactly at the world origin is
		// treated as missing.
		loc = GetPowerupSpawnLoc();
		
		if (m_bDebug)
		{
			Debug.LogWarning("Using PUP loc (" + loc.x + ", " + loc.y + ", " + loc.z + ")");
		}

		//If we didn't find a valid spawn loc
		if (loc == Vector3.zero)
		{
			return false;
		}

		if (GetPowerupDropTable() != null)
		{
			powerup = GetPowerupDropTable().SpawnLootAtLoc(loc,true,true);
		}
		
		// Only powerups that were actually created are tracked, so m_powerups.Count matches what
		// is in the scene.
		if (powerup != null)
		{
			m_powerups.AddLast(powerup);
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Callers report a powerup that was taken or destroyed, so the recovery wave can end as soon
	/// as none remain.
	/// </summary>
	public void PowerupRemoved(GameObject powerup)
	{
		m_powerups.Remove(powerup);
	}
	
	protected Vector3 GetPowerupSpawnLoc()
	{
		FriendlyStart start = GetNextSpawnLoc(m_powerupSpawnLocs, ref m_iCurrentPowerupLoc, m_iPowerupLocCount);
		if (start != null)
		{
			return start.GetStartLoc();
		}
		
		return Vector3.zero;
	}
	
	protected void RemovePowerups()
	{
		// Leftover powerups stay in the scene unless this option is on.
		if (!m_bRemoveRecoveryPowerups)
		{
			return;
		}

		if (m_bDebug)
		{
			Debug.Log("RemovePowerups");
		}
		
		LinkedListNode<GameObject> curr = m_powerups.First;
		while (curr != null)
		{
			// The next node is saved first because removing curr detaches it from the list, after
			// which its Next is null.
			LinkedListNode<GameObject> temp = curr.Next;
			Destroy(curr.Value);
			m_powerups.Remove(curr);
			curr = temp;
		}
	}
	
	protected void FindPowerupSpawnLocs()
	{
		FindSpawnLocsByName("PowerupSpawnLoc", ref m_powerupSpawnLocs, m_iMaxPowerupLocs, ref m_iPowerupLocCount);
	}
	
	protected void ShufflePowerupLocs()
	{
		ShuffleStartLocs(ref m_powerupSpawnLocs, m_iPowerupLocCount);
	}

	protected LootTable GetPowerupDropTable()
	{
		if (m_PUPDropTable == null)
		{
			m_PUPDropTable = this.gameObject.GetComponent<LootTable>();
		}
		
		return m_PUPDropTable;
	}
	
	public virtual int RecordNPCDeath(string sName, bool bCountKillForScore = true)
	{		
		// Instantiated objects carry a suffix in parentheses, so "Thug(Clone)" is reduced to
		// "Thug" to match the wave's enemy name.
		string[] sNames = sName.Split('(');
		ArenaEnemy kilEnemy = m_currLevel.CurrentWave.GetEnemyByName(sNames[0]);
		if (kilEnemy != null)
		{
			kilEnemy.CurrAlive--;
			if (m_bDebug)
			{
				Debug.Log("RecordNPCDeath for " + sName + " " + kilEnemy.CurrAlive);
			}

			// A boss KO sets m_bBossDefeated, which stops further spawns and makes NeedNewWave
			// true, then makes the remaining minions surrender.
			if (kilEnemy.IsBoss)
			{
				m_iBossKOCount++;
				m_iBossKOLevelCount++;
				m_bBossDefeated = true;
				
				NotifyMinionsOfBossDeath();
                VillainPackObj.SendData(sName);
			}
			else
			{	
				m_iMinionKOCount++;
				m_iMinionKOLevelCount++;
			}
		}
		else
		{
			Debug.Log("RecordNpcDeath Enemy was null (" + sName + ")");
		}
		
		//Spawn a new enemy to replace the one we just killed
		if (!IsVictory)
		{
			// Clearing the flag lets FillWave make another pass from the wrapped index, filling
			// the slot this KO freed.
			m_bWaveSpawnComplete = false;
			FillWave();
			
			//Hop to the next wave when no more baddies in this wave
			if (NeedNewWave())
			{
				// When the next wave is a recovery wave, it starts right away with no
				// intermission.
				if (!m_currLevel.IsNextLevelRecoveryWave())
				{
					StartIntermission();
				}
				else
				{
					AdvanceToNextWave();
				}
				
				//If we're ready to move to a new wave, the player just beat all of the enemies.
				//Record a "KO streak", to see if the player is pretty good.
				if (!m_bIsFirstIntermission && m_achievementMgr)
				{
					// Wave completions are reported only after the opening intermission has
					// passed.
					m_achievementMgr.OnWaveCompleted();
				}
			}
		}
		
		// Always returns 0 in this class.
		return 0;
	}
	
	protected bool NeedNewWave()
	{
		// A boss KO ends the wave in any mode; otherwise only a combat wave can end, when its own
		// NeedNewWave says so.
		if (m_bBossDefeated
		 || (!IsRecoveryWave && m_currLevel.CurrentWave.NeedNewWave()))
		{
			return true;	
		}
		
		return false;
	}
	
	/// <summary>
	/// Sums CurrAlive over the current wave's entries; m_currLevel must be chosen first.
	/// </summary>
	public int LiveEnemies()
	{
		int iTotal = 0;
		
		foreach (ArenaEnemy enemy in m_currLevel.CurrentWave.Enemies)
		{
			iTotal += enemy.CurrAlive;
		}
		
		return iTotal;
	}

	/// <summary>
	/// Returns false only when no spawn marker is available; a missing or failed prefab is logged
	/// and still returns true.
	/// </summary>
	protected virtual bool SpawnVillain(ArenaEnemy enemy)
	{
		string sPath;
		string power;
		bool bIsBossFlag = enemy.IsBoss;
		power = enemy.EffectName;
		
		if (bIsBossFlag)
		{
			sPath = m_sBossPath + enemy.EnemyName;
		}
		else
		{
			sPath = m_sVillainPath + enemy.EnemyName;
		}
		
		// The marker comes from the villain cursor, which may re-sort the list by player distance
		// before returning.
		FriendlyStart objLoc = GetNextVillainSpawnLoc();
		if (objLoc != null)
		{
			Vector3 position = objLoc.GetStartLoc();
			Quaternion lookdir = objLoc.GetStartRotation();

			UnityEngine.Object GameObj = Resources.Load(sPath);
			// Resources.Load gives null when no asset exists at the boss or villain path plus the
			// enemy name.
			if (GameObj == null)
			{
				Debug.LogError ("Villian " + sPath + " not found!");
				return true;
			}
			GameObject g = Instantiate(GameObj, position, lookdir) as GameObject;

			if (g == null)
			{
				Debug.LogError ("Villian " + sPath + " not instantiated!");
				return true;
			}

			minion_ai mai = g.GetComponent<minion_ai>();

			mai.EnemyAware = true;
			mai.ChanceToUseSpecPower = enemy.ChanceToUseSpecPower;
			
			if (bIsBossFlag)
			{
				m_currLevel.CurrentWave.SetSelectedBoss(enemy);
				mai.SetIsBoss();
				// A boss with a spawn image shows the popup; without one, a blank message gets a
				// stock line, and any other message is shown after its placeholders are filled.
				if (!string.IsNullOrEmpty(mai.GetSpawnImage()))
                {
					IngameUI.Instance.ShowVillainPopup(mai.GetSpawnImage(), null);
				}
				else if (string.IsNullOrEmpty(mai.GetSpawnMessage()))
                {
					IngameUI.Instance.DisplayMessage(string.Empty, "This is going to get tough!", 2.5f);
				}
				else
                {
            		// "{hero}" becomes the player's name and "{ally}" the ally's name, or a taunt
            		// when there is no ally.
            		string sMsg = mai.GetSpawnMessage();
            		sMsg = sMsg.Replace("{hero}", GetGameState().PlayerInfo.Name);
            		if (GetGameState().AllyInfo != null)
                    {
                		sMsg = sMsg.Replace("{ally}", GetGameState().AllyInfo.Name);
                    }
					else
                    {
                		sMsg = sMsg.Replace("{ally}", "- oh you are alone. How brave.");
                    }
                    IngameUI.Instance.DisplayMessage(string.Empty, sMsg, 2.5f);
				}
				
				if (!m_bPlayedBossFanfare && GetFbPlayer())
				{
					Utils.PlayEffect(m_sBossFanfare, GetFbPlayer().transform.position, true, GetFbPlayer().transform);
					m_bPlayedBossFanfare = true;
				}
			}
			
            // Applied to bosses and minions alike, after the boss setup above.
            mai.PermClickHp += m_iVillainHpBonus;
			
			// In King of the Hill, Random.value in 0..1 decides: a chance of 0.25 sends about a
			// quarter of this enemy's spawns straight at the objective.
			if (enemy.KoTHTargetChance > 0.0f
				&& m_arenaType == ArenaType.KingOfTheHill
				&& UnityEngine.Random.value <= enemy.KoTHTargetChance)
			{
			    mai.SetAttackTargetType(minion_ai.AttackTargetType.ATT_KOTH_OBJECT);
			}
			mai.MyChanceToBeKB = enemy.MyKBChance;
			
			// The enemy's own power goes on first, then the next name from the wave power
			// rotation.
			ApplyPower(mai, power);
			ApplyWavePower(mai);
			
			// Kept in the wave's array, sized in InitWave; the stress arena spawns outside any wave.
			if (m_minions != null)
			{
				m_minions[m_iCurrMinion] = g;
				m_iCurrMinion++;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Switches every minion in the array that still exists over to attacking the KotH object.
	/// </summary>
	private void AttackKoTHObject()
	{
		GameObject[] minions = GetMinions();
		foreach(GameObject g in minions)
		{
			if ( g )
			{
				minion_ai mai = g.GetComponent<minion_ai>();
				if ( mai )
				{
					mai.ChangeAttackTargetType( minion_ai.AttackTargetType.ATT_KOTH_OBJECT );
				}
			}
		}
	}
	
	protected void ApplyPower(FigureBase fbTarget, string sPower)
	{
		// No name means no power to apply.
		if (fbTarget == null || sPower == string.Empty)
		{
			return;
		}
		
		//See if the power exists on the player already -
		//can't assume we need to apply it.
		SpecialPowerBase power = fbTarget.GetComponent(sPower) as SpecialPowerBase;
		
		if (power == null)
		{
			// The power is added by its type name only if the figure does not already have it, so
			// one power never gets two components.
			power = fbTarget.gameObject.AddComponent(sPower) as SpecialPowerBase;
		}
		
		if (power != null)
		{
			// Applied without activation effects and as a permanent passive, so it is active from
			// spawn onward.
			power.m_effectManager.SkipActivationEffects = true;
			power.ActivateType = SpecialPowerBase.Type.PERM_PASSIVE;
			power.Activate(fbTarget.gameObject, null);
		}
		else
		{
			Debug.LogWarning("ArenaManager::ApplyPower() Bad power? (" + sPower + ")");
		}
	}

	protected void ApplyWavePower(FigureBase fbTarget)
	{
		if (fbTarget == null)
		{
			return;
		}

        // The name is taken from the rotation before the checks below, so a "none" or empty entry
        // still uses its turn.
        string power = GetWavePowerName();
		
		if (power == string.Empty || string.Compare(power, "none", StringComparison.OrdinalIgnoreCase) == 0)
		{
			return;
		}
		
		//See if the power exists on the player already -
		//can't assume we need to apply it.
		SpecialPowerBase pWavePower = fbTarget.GetComponent(power) as SpecialPowerBase;
		
		if (pWavePower == null)
		{
			pWavePower = fbTarget.gameObject.AddComponent(power) as SpecialPowerBase;
		}
		
		if (pWavePower != null)
        {
            if (m_bDebug)
            {
                Debug.Log("ArenaManager::ApplyWavePower setting " + pWavePower + " value to " + m_shWavePowerLoopCount);
            }
            // Buffs are raised by the number of full passes through the name list before the power
            // activates.
            pWavePower.IncreaseExistingBuffs(m_shWavePowerLoopCount);
            pWavePower.m_effectManager.SkipActivationEffects = true;
            pWavePower.ActivateType = SpecialPowerBase.Type.PERM_PASSIVE;
            pWavePower.Activate(fbTarget.gameObject, null);
		}
		else
		{
			Debug.LogWarning("ArenaManager::ApplyPower() Bad power? (" + power + ")");
		}
	}

    protected string GetWavePowerName()
    {
        if (m_sWavePowerNames == null || m_sWavePowerNames.Length == 0)
        {
            return string.Empty;
        }

        // The index wraps to 0 after the last name, and the loop counter then goes up by one.
        string sWavePower = m_sWavePowerNames[m_iWavePowerIndex];
        m_iWavePowerIndex++;
        if (m_iWavePowerIndex >= m_sWavePowerNames.Length)
        {
            m_iWavePowerIndex = 0;
            m_shWavePowerLoopCount++;
        }
        return sWavePower;
    }

	protected void FindVillainSpawnLocs()
	{
		FindSpawnLocsByName("VillainStart", ref m_villainSpawnLocs, m_iMaxVillainLocs, ref m_iVillainLocCount);
	}
	
	protected FriendlyStart GetNextVillainSpawnLoc()
	{
		return GetNextSpawnLoc(m_villainSpawnLocs, ref m_iCurrentVillainLoc, m_iVillainLocCount);
	}
	
	/// <summary>
	/// Shuffles the villain markers, then moves the one nearest the player to slot 0, which
	/// GetNextSpawnLoc hands out whenever its cursor is at or wraps to 0.
	/// </summary>
	protected void ShuffleVillainSpawnLocs()
	{
		ShuffleStartLocs(ref m_villainSpawnLocs, m_iVillainLocCount);
		FigureBase fbPlayer = GetFbPlayer();
		// InitWave calls this before it resets m_iCurrMinion, so the check sees what the previous
		// combat wave left and is 0 only if no villain has been stored yet.
		if (m_iCurrMinion == 0 && m_iVillainLocCount > 0)
		{
			if (fbPlayer)
			{
				Vector3 vFigPos = fbPlayer.GetPosition();
				int iMin = 0;
				float distMin = Vector3.Distance(vFigPos, m_villainSpawnLocs[0].GetStartLoc());
				//Find the nearest spawn location and move it to the start of the spawn array
				for (int iLoc = 1; iLoc < m_iVillainLocCount; ++iLoc)
				{
					float dist = Vector3.Distance(vFigPos, m_villainSpawnLocs[iLoc].GetStartLoc());
					if (dist < distMin)
					{
						iMin = iLoc;
						distMin = dist;
					}
				}
				
				// The swap is needed only when the nearest marker is not already in slot 0.
				if (iMin > 0)
				{
					SwapStartLoc(ref m_villainSpawnLocs[0], ref m_villainSpawnLocs[iMin]);
				}
			}
		}
	}
	
	protected int VillainSpawnCount
	{
		get { return m_iVillainLocCount; }
	}
	
	public GameObject[] GetMinions()
	{
		return m_minions;
	}
	
	/// <summary>
	/// The GameState is looked up in the scene the first time and cached; callers null-check it.
	/// </summary>
	protected GameState GetGameState()
	{
		if (m_gameState == null)
		{
			m_gameState = UnityEngine.Object.FindObjectOfType(typeof(GameState)) as GameState;
		}
		
		return m_gameState;
	}
	
	protected GameSaveManager GetGameSaveManager()
	{
		if (m_gameSaveMan == null)
		{
			m_gameSaveMan = UnityEngine.Object.FindObjectOfType(typeof(GameSaveManager)) as GameSaveManager;
			// When no GameSaveManager exists, one is created on a new GameObject, so later calls
			// find this one.
			if (m_gameSaveMan == null)
			{
				GameObject gameSaveMgrObj = new GameObject("GameSaveManager");
				m_gameSaveMan = gameSaveMgrObj.AddComponent<GameSaveManager>();
			}
		}
		
		return m_gameSaveMan;
	}

	/// <summary>
	/// m_currLevel must follow the pack's current level after every level change, since waves and
	/// spawns read it.
	/// </summary>
	protected virtual void ChooseNextLevel()
	{
		if (GetLevelPack() != null)
		{
			m_currLevel = GetLevelPack().CurrentLevel;
		}
		else
		{
			Debug.LogWarning("No level pack found " + LevelPackName);
		}
	}
	
	protected void FindSpawnLocsByName(string sName, ref FriendlyStart[] fsLocs, int iMaxLocs, ref int iCount)
	{
		// The array is rebuilt at full size on each call; slots from iCount onward stay null.
		fsLocs = new FriendlyStart[iMaxLocs];
		iCount = 0;
		
		FriendlyStart[] fsStarts = UnityEngine.Object.FindObjectsOfType(typeof(FriendlyStart)) as FriendlyStart[];
		foreach (FriendlyStart fs in fsStarts)
		{
			// Only objects named exactly sName count, and matches past iMaxLocs are ignored.
			if (fs.gameObject.name == sName && iCount < iMaxLocs)
			{
				fsLocs[iCount] = fs;
				
				if (m_bDebug)
				{
					Debug.Log("Found " + sName + " (" + fs.GetStartLoc().x + "," + fs.GetStartLoc().z + ") to index " + iCount);
				}

				iCount++;
			}
		}
	}

    protected void ShuffleStartLocs(ref FriendlyStart[] fsStartLocs, int iHowMany)
    {
        if (!m_bShuffleLocs)
        {
            return;
        }
        
        // The int form of Random.Range excludes its upper bound, so slot i always swaps with a
        // lower slot and every marker leaves its position; fewer than two markers leaves the array
        // unchanged.
        for (int i = iHowMany - 1; i > 0; i--)
        {
            int swapIndex = UnityEngine.Random.Range(0, i);
			SwapStartLoc(ref fsStartLocs[i], ref fsStartLocs[swapIndex]);
        }
    }
		
	protected void SwapStartLoc(ref FriendlyStart first, ref FriendlyStart second)
	{
		FriendlyStart temp = second;
		second = first;
		first = temp;
	}

	//Find the closest spawn locations to vSourceLoc, then set iIndex to the start of the array
	protected void SortSpawnLocsByDistance(ref FriendlyStart[] fsSpawnLocs, Vector3 vSourceLoc, ref int iIndex)
	{
		// A null or empty array is left as it is, and so is the cursor.
		if (fsSpawnLocs == null || fsSpawnLocs.Length < 1)
		{
			return;
		}
		
		// The whole array is sorted, not just the filled part; grid distances are the sort keys,
		// so markers 7, missing and 2 away end up ordered 2, 7, missing.
		int[] distToStart = new int[fsSpawnLocs.Length];
		
		for (int i = 0; i < fsSpawnLocs.Length; i++)
		{
			if (!fsSpawnLocs[i])
			{
				// Empty slots get a very large distance so they sort after every real marker.
				distToStart[i] = 100000;
			}
			else
			{
				distToStart[i] = Utils.GridDistanceBetween(vSourceLoc, fsSpawnLocs[i].GetStartLoc());
			}

			// The cursor goes back to 0 so the nearest marker is the next one used.
			iIndex = 0;
		}
		
		//Sort by distance
		Array.Sort(distToStart, fsSpawnLocs);
		
	}
	
	protected FriendlyStart GetNextSpawnLoc(FriendlyStart[] fsStartLocs, ref int iCurrentIndex, int iLocCount)
	{
		FriendlyStart spawnLoc = null;

        Debug.Log("GetNextSpawnLoc curr loc:" + iCurrentIndex + " total:" + iLocCount);

		// Normal case: hand out the marker at the cursor; once the cursor passes the filled count,
		// it wraps to slot 0, and with no markers the result is null.
		if (iCurrentIndex < iLocCount)
		{
			spawnLoc = fsStartLocs[iCurrentIndex];
		}
		else if (iLocCount != 0)
		{
			//If we get here, start over from the first item
			iCurrentIndex = 0;
			// Wrapping restarts at slot 0, which after a sort or ShuffleVillainSpawnLocs holds the
			// marker nearest the player.
			spawnLoc = fsStartLocs[iCurrentIndex];
		}
		
		if (spawnLoc != null)
		{
			iCurrentIndex++;

			//Re-order if it's been a while
			int distFromPlayer = Utils.GridDistanceBetween(spawnLoc.GetStartLoc(), GetGameState().PlayerChar.transform.position);
			// This re-sort always works on the villain array and its cursor, even when the call is
			// serving powerup markers; for a villain call it also puts the shared cursor back to
			// 0.
			if (m_bSpawnVillainNearPlayer && distFromPlayer >= m_iMaxDistanceToSpawnLoc)
			{
				SortSpawnLocsByDistance(ref m_villainSpawnLocs, GetFbPlayer().GetPosition(), ref m_iCurrentVillainLoc);
			}
		}
		
		return spawnLoc;
	}
	
	protected VillainDestination NearestVillainDestination(Vector3 vCurrPos)
	{
		// At least one VillainDestination must exist, since the first node of the list is read
		// right away.
		if (m_villainDestination.Count < 1)
		{
			//We only need to grab these once I think...
			VillainDestination[] villainDests = UnityEngine.Object.FindObjectsOfType(typeof(VillainDestination)) as VillainDestination[];
			foreach(VillainDestination vd in villainDests)
			{
				m_villainDestination.AddLast(vd);
			}
		}
		
		// Linear scan by grid distance; on ties the earlier destination in the list wins.
		LinkedListNode<VillainDestination> node = m_villainDestination.First;
		LinkedListNode<VillainDestination> next = node.Next;
		int shortestDist = Utils.GridDistanceBetween(node.Value.transform.position, vCurrPos);

		while (next != null)
		{
			int currDist = Utils.GridDistanceBetween(next.Value.transform.position, vCurrPos);
			
			if (currDist < shortestDist)
			{
				node = next;
				shortestDist = currDist;
			}
			next = next.Next;
		}
		
		return node.Value;
	}
	
	public AchievementMgr AchievementManager
	{
		get { return m_achievementMgr; }
	}
	
	/// <summary>
	/// Cached once GameState has a player with a FigureBase; until then it returns null.
	/// </summary>
	private FigureBase GetFbPlayer()
	{
		if (m_fbPlayer == null && Utils.GetGameState() && Utils.GetGameState().PlayerChar
		    && Utils.GetGameState().PlayerChar.GetComponent<FigureBase>())
		{
			m_fbPlayer = Utils.GetGameState().PlayerChar.GetComponent<FigureBase>();
		}
		return m_fbPlayer;
	}
	
	public bool IsIntermission
	{
		get { return m_bIsIntermission; }
		set { m_bIsIntermission = value; }
	}
	
	//Prepare for the next level and start countdown
	protected void StartIntermission(bool bScoreScreen = false)
    {
        if (m_currLevel != null)
        {
            m_fIntermissionTime = m_currLevel.CurrentWave.m_fIntermissionTime;
        }
        else
        {
            // With no level chosen, which is only the case before the first wave, half the default
            // is used (10 gives 5 s).
            m_fIntermissionTime = m_fDefaultIntermission / 2.0f;
        }
        
        IsIntermission = true;

        if (bScoreScreen)
        {
			IngameUI.Instance.OpenScoreScreen(this);
        }
	}

	//Handle updating the intermission timer, and return "true" when it has expired
	protected bool UpdateIntermissionTime(float deltaTime)
    {
        // The whole seconds are noted before the subtraction, so the countdown display updates
        // only when they change, e.g. 7.02 to 6.98 shows 6.
        int iDisplayTime = (int)m_fIntermissionTime;
		m_fIntermissionTime -= deltaTime;
        if (m_fIntermissionTime <= 0.0f)
        {
            IngameUI.Instance.DisplayCountdown(-1, string.Empty, "FIGHT!");
            return true;
        }
		
        // Only when the whole-second value changes is the countdown display updated, with King of
        // the Hill showing its own prompt.
        if (iDisplayTime != (int)m_fIntermissionTime)
        {
			if (IngameUI.Instance)
			{
				if (GetArenaType() == ArenaType.KingOfTheHill)
				{
					string subText = IngameUI.Instance.IsKOTHActive() ? "Protect the Satellite!" : "Find and Protect the Satellite!";
					IngameUI.Instance.DisplayCountdown((int)m_fIntermissionTime, subText, "FIGHT!");
				}
				else
				{
					IngameUI.Instance.DisplayCountdown((int)m_fIntermissionTime, "Prepare Yourself!", "FIGHT!");
				}
			}
        }
		
        // The fanfare plays once the truncated time is at or below the default minus 2.5; with a
        // default of 10 and a 5-second first intermission, that is already true on the first tick.
        float fHtfFanfareTime = m_fDefaultIntermission - 2.5f;
		if (m_bNeedFanfare && (int)m_fIntermissionTime <= fHtfFanfareTime && GetFbPlayer())
		{
			GetFbPlayer().PlayFanfare();
			m_bNeedFanfare = false;
		}
        
        return false;
	}
	
	public void PlayerDefeat()
	{
		// Only filled slots are visited; every surviving minion plays its victory reaction.
		for (int i = 0; i < m_iCurrMinion; ++i)
		{
			if (m_minions[i] != null)
			{
				FigureBase fbMinion = m_minions[i].GetComponent<FigureBase>();
				
				if (fbMinion)
				{
					fbMinion.OnVictory();
				}
			}
		}
		
		// Update uses this flag to keep the camera on the winners.
		m_bPlayerDead = true;
	}
	
    /// <summary>
    /// Draws editor-only markers for the manager: a solid 0.8 by 1.8 by 0.8 box inside a 1 by 2 by
    /// 1 wire box, both scaled by m_fDrawSize.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawCube(transform.position, new Vector3(m_fDrawSize*0.8f, m_fDrawSize*1.8f, m_fDrawSize*0.8f));
        Gizmos.color = new Color(1, 0, 0, 0.5f);
        Gizmos.DrawWireCube(transform.position, new Vector3(m_fDrawSize, m_fDrawSize*2.0f, m_fDrawSize));

        // Draw an icon as well
        if (m_sIconName.Length > 0)
        {
            // Unity looks the icon name up in the project's Gizmos folder.
            Gizmos.DrawIcon( transform.position, m_sIconName, true );
        }
    }
	
	public int IncrementKingOfTheHillScore(int amt)
	{
		// Points earned during a recovery wave are dropped; the unchanged total is returned.
		if(IsRecoveryWave)
		{
			return m_iKingOfTheHillTotal;
		}

		m_iKingOfTheHillTotal += amt;
		IngameUI.Instance.DisplayKOTHScore(m_iKingOfTheHillTotal, true);
		return m_iKingOfTheHillTotal;
	}
	
	public int KingOfTheHillScore
	{
		get { return m_iKingOfTheHillTotal; }
		set { m_iKingOfTheHillTotal = value; }
	}

	protected void DisplayScore(string sScoreMessage)
	{
		if (m_scoreDisplay == null)
		{		
			GameObject scoreObj = new GameObject("koth_score");
			m_scoreDisplay = scoreObj.AddComponent("GUIText") as GUIText;
			// GUIText placement uses screen fractions, so this puts the score near the top-left
			// corner.
			m_scoreDisplay.transform.Translate(0.004f, 0.9f, 0f);
			m_scoreDisplay.anchor = TextAnchor.UpperLeft;
		}
		
		if (m_scoreDisplay)
		{
			m_scoreDisplay.text = sScoreMessage;
		}
	}

	/// <summary>
	/// King of the Hill scores its point total after the multiplier; the survival-style types score
	/// through ScoreManager; any other type scores 0.
	/// </summary>
	public int GetTotalScore()
	{
		int totalScore = 0;
		switch (m_arenaType)
		{
		case ArenaType.KingOfTheHill:
			totalScore = (int)ScoreManager.ApplyScoreMultiplier(m_iKingOfTheHillTotal);
			break;
		case ArenaType.Survival:
		case ArenaType.TagTeam:
		case ArenaType.Playground:
			FigureBase fbPlayer = GetFbPlayer();
			totalScore = ScoreManager.CalculateSurvivalScore(this, fbPlayer);
			break;
		}
		return totalScore;
	}
	
	public int GetMinionKOCount()
	{
		return m_iMinionKOCount;
	}
	
	public int GetMinionKOLevelCount()
	{
		return m_iMinionKOLevelCount;
	}
	
	public int GetBossKOCount()
	{
		return m_iBossKOCount;
	}
	
	public int GetBossKOLevelCount()
	{
		return m_iBossKOLevelCount;
	}
	
	public ArenaType GetArenaType()
	{
		return m_arenaType;
	}
		
	/// <summary>
	/// Glory is derived from the same total that GetTotalScore returns for the current arena type.
	/// </summary>
	public int GetEarnedGlory()
	{
		return ScoreManager.GetGloryFromScore(GetTotalScore());
	}

	//Application closed before we finished - record failure.
	void OnDestroy()
	{
		// Unity calls this whenever the component is destroyed, scene changes included, and the
		// report always carries the APP_SHUTDOWN condition.
		StatTracker.ReportGameOver(GetGameState(), this, StatTracker.GameEndCondition.APP_SHUTDOWN);
	}

	public bool PlayerDead()
	{
		return m_bPlayerDead;
	}

	public bool InVictoryState()
	{
		return m_bVictoryState;
	}
}
