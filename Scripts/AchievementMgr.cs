/*
 * Singleton that owns every achievement component on its GameObject and routes game events to them
 * by arena type. Awake keeps the first instance across scene loads and loads all achievements, and
 * any later copy destroys itself. Kill, wave and glory events pick the Survival or King of the
 * Hill component and add to it. BeginAttack, BeginOrbitalStrike or BeginStunWave choose a
 * single-action achievement that player kills feed until EndAttack clears it, and the session
 * calls start and end the per-match counts of the current arena's list.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementMgr : MonoBehaviour
{
	static AchievementMgr m_instance = null;
	
	ArenaManager m_arenaManager = null;

	/// <summary>
	/// Cached lazily on the first non-boss kill in that arena, while boss kill components are
	/// looked up on each kill.
	/// </summary>
	SurvivalKills m_pSurvivalKills = null;
	KotHKills m_pKotHKills = null;
	
	public bool m_debug = false;

	/// <summary>
	/// Set only by the Begin action methods and cleared by EndAttack. While it is set, every player
	/// kill also counts toward it.
	/// </summary>
	protected SingleActionAchievementBase m_singleAttackAchievement = null;

	
	public static AchievementMgr Instance
	{
		get{ return m_instance; }
	}

	void Awake()
	{
		if(m_instance == null)
		{
			m_instance = this;
			// Keeps the manager, and with it every achievement component on the same GameObject,
			// alive across scenes.
			DontDestroyOnLoad(this);
			LoadAchievements();
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	public void OnKill(bool bBossKilled, bool bIsPlayer)
	{
		if(m_debug)Debug.Log("OnKill");

		ArenaManager.ArenaType eArena = GetArenaType();

		AchievementBase pAchievement = null;

		switch(eArena)
		{
			case ArenaManager.ArenaType.Survival:
				if(bBossKilled)
				{
					IncrementAchievement(GetComponent<SurvivalBossKills>());
				}
				else
				{
					if(m_pSurvivalKills == null)
					{
						m_pSurvivalKills = GetComponent<SurvivalKills>();
					}
					pAchievement = m_pSurvivalKills;
				}
				break;
			case ArenaManager.ArenaType.KingOfTheHill:
				if(bBossKilled)
				{
					IncrementAchievement(GetComponent<KotHBossKills>());
				}
				else
				{
					if(m_pKotHKills == null)
					{
						m_pKotHKills = GetComponent<KotHKills>();
					}
					pAchievement = m_pKotHKills;
				}
				break;
			default:
				// TagTeam and other arenas land here, so only the single-action count can change.
				Debug.LogWarning("Arena not supported");
				break;
		}

		// Only kills credited to the player count toward the current single action, and boss kills
		// count here as well as in the boss achievement.
		if(bIsPlayer && m_singleAttackAchievement != null)
		{
			IncrementAchievement(m_singleAttackAchievement);
		}

		if(pAchievement)
		{
			IncrementAchievement(pAchievement);
		}
	}
	
	public void OnWaveCompleted()
	{
		ArenaManager.ArenaType eArena = GetArenaType();
		
		AchievementBase pAchievement = null;
		
		switch(eArena)
		{
		case ArenaManager.ArenaType.Survival:
			pAchievement = GetComponent<SurvivalWaves>();
			break;
		case ArenaManager.ArenaType.KingOfTheHill:
			pAchievement = GetComponent<KotHWaves>();
			break;
		default:
			Debug.LogWarning("Arena not supported");
			break;
		}
		if(pAchievement)
		{
			IncrementAchievement(pAchievement);
		}
	}
	
	public void OnGlory(int iAmount)
	{
		//Glory for Marvel universe is deprecated...
		if(Utils.CurrentProperty == FigureInfo.UniverseType.MARVEL)
		{
			return;
		}

		ArenaManager.ArenaType eArena = GetArenaType();
		
		AchievementBase pAchievement = null;
		
		switch(eArena)
		{
		case ArenaManager.ArenaType.Survival:
			pAchievement = GetComponent<SurvivalGlory>();
			break;
		case ArenaManager.ArenaType.KingOfTheHill:
			pAchievement = GetComponent<KotHGlory>();
			break;
		// TagTeam is matched explicitly, so it returns without the unsupported-arena warning.
		case ArenaManager.ArenaType.TagTeam:
			//Nothing yet
			break;
		default:
			Debug.LogWarning("Arena not supported");
			break;
		}
		if(pAchievement)
		{
			IncreaseAchievement(pAchievement, iAmount);
		}
	}

	/// <summary>
	/// A missing component only logs a warning, so callers can pass GetComponent results directly.
	/// </summary>
	public void IncrementAchievement(AchievementBase pAchievement)
	{
		if(pAchievement == null)
		{
			Debug.LogWarning("Achievement is null");
			return;
		}
		pAchievement.IncreaseCount(1);
	}

	public void IncreaseAchievement(AchievementBase pAchievement, int iAmount)
	{
		if(pAchievement == null)
		{
			Debug.LogWarning("Achievement is null");
			return;
		}
		pAchievement.IncreaseCount(iAmount);
	}
	
	/// <summary>
	/// When no ArenaManager exists the type defaults to Survival. The search repeats on each call
	/// until one is found, and after that the reference is cached.
	/// </summary>
	ArenaManager.ArenaType GetArenaType()
	{
		if(m_arenaManager == null)
		{
			m_arenaManager = (ArenaManager)FindObjectOfType(typeof(ArenaManager));
			if(m_arenaManager == null)
			{
				return ArenaManager.ArenaType.Survival;
			}
		}
		
		return m_arenaManager.GetArenaType();
	}

	
	/// <summary>
	/// Called once from Awake, and each achievement reads its saved best from PlayerPrefs.
	/// </summary>
	void LoadAchievements()
	{
		AchievementBase[] pAchievements = GetComponents<AchievementBase>();
		if(pAchievements != null)
		{
			foreach(AchievementBase pAchievement in pAchievements)
			{
				pAchievement.Load();
			}
		}
	}
	
	void SaveAchievements()
	{
		AchievementBase[] pAchievements = GetComponents<AchievementBase>();
		if(pAchievements != null)
		{
			foreach(AchievementBase pAchievement in pAchievements)
			{
				pAchievement.Save();
			}
		}
	}

	/// <summary>
	/// Only achievements whose ResetOnArenaStart returns true zero their running count, and the
	/// saved best is kept.
	/// </summary>
	public void ResetMatchAchievements()
	{
		if(m_debug)Debug.Log(" Resetting individual match achievements");

		AchievementBase[] pAchievements = GetComponents<AchievementBase>();
		if(pAchievements != null)
		{
			foreach(AchievementBase pAchievement in pAchievements) 
			{
				pAchievement.ResetIfApplicable();
			}
		}
	}
	
	/// <summary>
	/// Zeroes the running count and the best in memory without saving, so the stored values stay
	/// until the next Save.
	/// </summary>
	public void DevelopmentResetAchievements()
	{
		AchievementBase[] pAchievements = GetComponents<AchievementBase>();
		if(pAchievements != null)
		{
			foreach(AchievementBase pAchievement in pAchievements) 
			{
				pAchievement.DevelopmentReset();
			}
		}
	}

	public void BeginGameSession()
	{
		List<AchievementBase> pReportList;

		ArenaManager.ArenaType eArena = GetArenaType();
		// Every arena other than Survival, TagTeam included, uses the King of the Hill list.
		switch(eArena)
		{
		case ArenaManager.ArenaType.Survival:
			pReportList = GetSurvivalAchievements();
			break;
		default:
			pReportList = GetKotHAchievements();
			break;
		}

		foreach(AchievementBase pAchievement in pReportList)
		{
			pAchievement.BeginSession();
		}
	}

	public void EndGameSession()
	{
		List<AchievementBase> pReportList;
		
		ArenaManager.ArenaType eArena = GetArenaType();
		switch(eArena)
		{
		case ArenaManager.ArenaType.Survival:
			pReportList = GetSurvivalAchievements();
			break;
		default:
			pReportList = GetKotHAchievements();
			break;
		}
		
		foreach(AchievementBase pAchievement in pReportList)
		{
			// List entries are null when a component is missing, so each one is checked.
			if(pAchievement)
			{
				pAchievement.EndSession();
			}
		}
	}

	public void BeginAttack()
	{
		//check the current arena
		ArenaManager.ArenaType eArena = GetArenaType();
		switch(eArena)
		{
		case ArenaManager.ArenaType.Survival:
			m_singleAttackAchievement = GetComponent<SurvivalSingleAttack>();
			break;
		case ArenaManager.ArenaType.KingOfTheHill:
			m_singleAttackAchievement = GetComponent<KotHSingleAttack>();
			break;
		// Arenas without a single-attack achievement return and leave any earlier selection in
		// place.
		default:
			return;
		}
		m_singleAttackAchievement.StartAction();
	}

	public void BeginOrbitalStrike()
	{
		//check the current arena
		ArenaManager.ArenaType eArena = GetArenaType();
		switch(eArena)
		{
		case ArenaManager.ArenaType.Survival:
			m_singleAttackAchievement = GetComponent<SurvivalOrbitalStrike>();
			break;
		default:
			return;
		}
		m_singleAttackAchievement.StartAction();
	}

	public void BeginStunWave()
	{
		//check the current arena
		ArenaManager.ArenaType eArena = GetArenaType();
		switch(eArena)
		{
		case ArenaManager.ArenaType.KingOfTheHill:
			m_singleAttackAchievement = GetComponent<KoTHStunWave>();
			break;
		default:
			return;
		}
		if(m_singleAttackAchievement)
		{
			m_singleAttackAchievement.StartAction();
		}
	}
	
	public void EndAttack()
	{
		if(m_debug)
		{
			Debug.Log("AchievementManager >> EndAttack >> "+m_singleAttackAchievement);
		}
        // The final goal check runs before the reference is dropped, so later kills stop counting
        // toward it.
        if (m_singleAttackAchievement != null)
		{
			m_singleAttackAchievement.EndAction();
			m_singleAttackAchievement = null;
		}
	}

	public List<AchievementBase> GetSurvivalAchievements()
	{
		List<AchievementBase> pReportList = new List<AchievementBase>();
		
		// Glory is left out for the Marvel universe, matching OnGlory, which ignores glory there.
		if(Utils.CurrentProperty != FigureInfo.UniverseType.MARVEL)
		{
			pReportList.Add(GetComponent<SurvivalGlory>());
		}
		pReportList.Add(GetComponent<SurvivalMapsComplete>());
		pReportList.Add(GetComponent<SurvivalKills>());
		pReportList.Add(GetComponent<SurvivalBossKills>());
		pReportList.Add(GetComponent<SurvivalWaves>());
		pReportList.Add(GetComponent<SurvivalSingleAttack>());
		pReportList.Add(GetComponent<SurvivalOrbitalStrike>());
		
		return pReportList;
	}

	public List<AchievementBase> GetKotHAchievements()
	{
		List<AchievementBase> pReportList = new List<AchievementBase>();
		
		if(Utils.CurrentProperty != FigureInfo.UniverseType.MARVEL)
		{
			pReportList.Add(GetComponent<KotHGlory>());
		}
		// KotHWaves is added only when present, while the other entries are added even when
		// missing, as null.
		if(GetComponent<KotHWaves>())
		{
			pReportList.Add(GetComponent<KotHWaves>());
		}
		pReportList.Add(GetComponent<KotHKills>());
		pReportList.Add(GetComponent<KotHBossKills>());
		pReportList.Add(GetComponent<KotHSingleAttack>());
		
		return pReportList;
	}




	/// <summary>
	/// Returns the attached component of the given type, or null if none is attached or it is not
	/// an AchievementBase.
	/// </summary>
	public AchievementBase GetAchievementByType(System.Type type)
	{
		return GetComponent(type) as AchievementBase;
	}


	/// <summary>
	/// Checks the arena's maps-completed tracker for the scenario id, and arenas other than
	/// Survival and King of the Hill report false.
	/// </summary>
	public bool IsScenarioCompleted(ArenaManager.ArenaType mode, string sId)
	{
		switch(mode)
		{
			case ArenaManager.ArenaType.Survival:
			{
				return GetComponent<SurvivalMapsComplete>().HasKey(sId);
			}
			case ArenaManager.ArenaType.KingOfTheHill:
			{
				return GetComponent<KotHMapsComplete>().HasKey(sId);
			}
		}

		return false;
	}
}
