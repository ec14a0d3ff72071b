/*
 * Holds the editor-authored arena data: each ArenaWave lists ArenaEnemy entries with spawn limits,
 * chances and weights, plus powerup and recovery settings, and ArenaLevel steps through the waves
 * in order. Callers run Initialize, then InitCurrWave at the start of each wave to zero every
 * enemy's live and per-wave counts, and IncrementWave to advance, which wraps to the first wave
 * after the last. The live counts that callers set drive NeedNewWave and GetEnemyByName, while
 * waves needing no powerups count as enemy waves for the progress fraction.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

// Meant to be serialized within the editor, not code based! Holds the data for an enemy and a max number possible at once.
[System.Serializable]
public class ArenaEnemy
{
	public string m_sEnemyName;
	public string m_sDisplayName;
	public int m_iMaxConcurrent;
	public int m_iMaxAllowed;
	
	// temporary buff from QA to shift enemy selection forwards or towards king of the hill.
	public float m_fKoTHTargetChance;
	
	public string m_buffName;
	
	public bool m_bIsBoss = false;

	public float m_fMyChanceToBeKB = 0.66f;
	public float m_fChanceToUseSpecPower = 0.33f;
	
	//For creating a weighted probability of certain enemies spawning
	public int m_Weight;

	
	/// <summary>
	/// Runtime counters, kept out of the editor because they are protected; callers change them
	/// through CurrAlive and CountInWave, and Init zeroes both.
	/// </summary>
	protected int m_iCurrAlive;
	protected int m_iCountInWave;
	
	public string EnemyName
	{
		get { return m_sEnemyName; }
	}
	
	public string DisplayName
	{
		// Falls back to m_sEnemyName when no display name is set, whether it is null or
		// zero-length.
		get { return m_sDisplayName == null || m_sDisplayName.Length == 0 ? m_sEnemyName : m_sDisplayName; }
	}
	
	public int MaxConcurrent
	{
		get { return m_iMaxConcurrent; }
	}
	
	public int MaxAllowed
	{
		get { return m_iMaxAllowed; }
	}
	
	public int CurrAlive
	{
		get { return m_iCurrAlive; }
		set { m_iCurrAlive = value; }
	}
	
	public int CountInWave
	{
		get { return m_iCountInWave; }
		set { m_iCountInWave = value; }
	}

	public bool IsBoss
	{
		get { return m_bIsBoss; }
	}
	
	public string EffectName
	{
		get { return m_buffName; }
	}
	
	public float KoTHTargetChance
	{
		get { return m_fKoTHTargetChance; }
	}
	
	public float MyKBChance
	{
		get { return m_fMyChanceToBeKB; }
	}
	
	public float ChanceToUseSpecPower
	{
		get { return m_fChanceToUseSpecPower; }
	}
	
	public int Weight
	{
		get { return m_Weight; }
	}
	
	public void Init()
	{
		CurrAlive = 0;
		CountInWave = 0;
	}
}

// Meant to be serialized within the editor, not code based!
[System.Serializable]
public class ArenaWave
{
	public ArenaEnemy[] m_enemies;
	public int m_iPowerupsNeededInWave;
	public int m_iMaxPowerupsAllowed;
	
	public int m_iRecoveryWaveTime;
	
	public int m_iHpBonus;
	/// <summary>
	/// Chosen at runtime through SetSelectedBoss; ArenaLevel.GetBoss returns the first one set
	/// across the waves.
	/// </summary>
	protected ArenaEnemy m_selectedBoss = null;
	
	public float m_fIntermissionTime = 5.0f;
	
	public ArenaEnemy[] Enemies
	{
		get { return m_enemies; }
	}
	
	public int PowerupsInWave
	{
		get { return m_iPowerupsNeededInWave; }
	}
	
	public int MaxConcurrentPowerups
	{
		get { return m_iMaxPowerupsAllowed; }
	}
	
	public int RecoveryWaveTime
	{
		get { return m_iRecoveryWaveTime; }
	}
	
	public int HpBuff
	{
		get
		{
			return m_iHpBonus;
		}
	}
	
	/// <summary>
	/// Returns the first entry with this name that still has a unit alive; an entry with the name
	/// but CurrAlive of 0 is skipped, which can give null.
	/// </summary>
	public ArenaEnemy GetEnemyByName(string sName)
	{
		for (int timer = 0; timer < m_enemies.Length; timer++)
		{
			if (m_enemies[timer].EnemyName == sName && m_enemies[timer].CurrAlive > 0)
			{
				return m_enemies[timer];
			}
		}

		return null;
	}
	
	/// <summary>
	/// True only when no entry has CurrAlive above zero, which also holds for a wave with no
	/// enemies.
	/// </summary>
	public bool NeedNewWave()
	{
		for (int timer = 0; timer < m_enemies.Length; timer++)
		{
			if (m_enemies[timer].CurrAlive > 0)
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// For duplicate names the first entry is kept, so later entries with the same name are left
	/// out of the result.
	/// </summary>
	public Dictionary<string, ArenaEnemy> GetUniqueEnemies()
	{
		Dictionary<string, ArenaEnemy> uniques = new Dictionary<string, ArenaEnemy>();
		
		foreach (ArenaEnemy myEnemy in m_enemies)
		{
			if (!uniques.ContainsKey(myEnemy.EnemyName))
			{
				uniques.Add(myEnemy.EnemyName, myEnemy);
			}
		}
		
		return uniques;
	}
	
	public ArenaEnemy GetBoss()
	{
		return m_selectedBoss;
	}
	
	public void SetSelectedBoss(ArenaEnemy boss)
	{
		m_selectedBoss = boss;
	}
}

public class ArenaLevel : MonoBehaviour
{
	public ArenaWave[] m_waves;
	private int m_iCurrWave;
	
	private int m_iEnemyWaveCount = 0;
	
	/// <summary>
	/// Waves whose required powerups are 0 count as enemy waves; that count is the divisor in
	/// GetProgressPct.
	/// </summary>
	public void Initialize()
	{
		m_iCurrWave = 0;
		m_iEnemyWaveCount = 0;
		foreach (ArenaWave myWave in m_waves)
		{
			if (myWave.m_iPowerupsNeededInWave == 0)
			{
				m_iEnemyWaveCount++;
			}
		}
	}
	
	public ArenaWave CurrentWave
	{
		get { return m_waves[m_iCurrWave]; }
	}
	
	public int CurrentWaveNum
	{
		get { return m_iCurrWave; }
	}
	
	public void SetWaveNumByIndex(int iIndex)
	{
		m_iCurrWave = iIndex;
	}
	
	public void InitCurrWave()
	{
		ArenaWave currWave = CurrentWave;
		
		foreach (ArenaEnemy enemy in currWave.Enemies)
		{
			enemy.Init();
		}
	}
	
	// returns true if it looped to the beginning.
	public bool IncrementWave()
	{
		// With 3 waves, index 2 becomes 3, wraps to 0 and returns true.
		m_iCurrWave++;
		if (m_iCurrWave >= m_waves.Length)
		{
			m_iCurrWave = 0;
			return true;
		}
		
		return false;
	}
	
	// Returns true if next wave is a recovery wave.
	public bool IsNextLevelRecoveryWave()
	{
		// On the last wave this returns false without checking wave 0, even though IncrementWave
		// would wrap there.
		int iNextWave = m_iCurrWave + 1;
		if (iNextWave >= m_waves.Length)
		{
			return false;
		}
		
		return m_waves[iNextWave].PowerupsInWave != 0 ? true : false;
	}
	
	// Returns next wave's recovery time, or 0 if there is no next wave.
	public float GetNextLevelRecoveryTime()
	{
		int iNextWave = m_iCurrWave + 1;
		if (iNextWave >= m_waves.Length)
		{
			return 0.0f;
		}
		
		return m_waves[iNextWave].RecoveryWaveTime;
	}
	
	/// <summary>
	/// Example: with 4 enemy waves, index 1 gives 0.25, or 0.5 during an intermission; results
	/// above 1 are clamped, since recovery waves also raise the index.
	/// </summary>
	public float GetProgressPct(bool bIntermission)
	{
		// We don't want the counter to "Move" during the middle of an intermission.
		return Mathf.Clamp01((bIntermission ? m_iCurrWave + 1 : m_iCurrWave) / (float)m_iEnemyWaveCount);
	}
	
	/// <summary>
	/// When several waves share an enemy name, the entry from the earliest wave is kept.
	/// </summary>
	public Dictionary<string, ArenaEnemy> GetUniqueEnemies()
	{
		Dictionary<string, ArenaEnemy> uniques = new Dictionary<string, ArenaEnemy>();
		Dictionary<string, ArenaEnemy> waveUniques;
		foreach (ArenaWave wave in m_waves)
		{
			waveUniques = wave.GetUniqueEnemies();
			foreach (KeyValuePair<string, ArenaEnemy> pair in waveUniques)
			{
				if (!uniques.ContainsKey(pair.Key))
				{
					uniques.Add(pair.Key, pair.Value);	
				}
			}
		}
		
		return uniques;
	}
	
	public ArenaEnemy GetBoss()
	{
		ArenaEnemy boss = null;
		foreach (ArenaWave wave in m_waves)
		{
			boss = wave.GetBoss();
			if (boss != null)
			{
				break;
			}
		}
		
		return boss;
	}
}
