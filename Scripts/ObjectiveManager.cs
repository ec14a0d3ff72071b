/*
 * Keeps three active objective slots per property, picking each new objective first from a fixed
 * chain and later at random, and persists progress in PlayerPrefs under keys built from
 * Utils.CurrentProperty. One instance survives scene loads and is reached through static wrappers
 * that do nothing, or return empty results, when no instance exists. NewProperty loads saved state
 * and fills the slots. SetObjective creates each slot's objective as a component on this
 * GameObject, and ProcessData routes gameplay events to those components. Completing an objective,
 * directly or at session end, records it, pays its reward, adds its points toward a loop threshold
 * and refills the slot before saving.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class ObjectiveManager : MonoBehaviour
{
	/// <summary>
	/// Single live instance, set by the first Start to run; every static method routes through it.
	/// </summary>
	protected static ObjectiveManager m_instance;
	
	/// <summary>
	/// Catalog of every objective description; GetObjectiveByUID searches it linearly and random
	/// picks draw from it.
	/// </summary>
	public List<ObjectiveDesc> m_objectives;

	/// <summary>
	/// Unique IDs handed out in this order while m_iLoops is 0; m_iHighestObjectiveIndex is the
	/// position reached in it.
	/// </summary>
	public List<int> m_objectiveChain;
	
	/// <summary>
	/// Completion points needed for one loop: reaching it increments m_iLoops and subtracts this
	/// amount from the running total.
	/// </summary>
	public int m_iCompletionLoopAmount = 100;
	
	// Current objectives
	protected Objective[] m_currentObjectives;
	/// <summary>
	/// Descriptions held in the three slots when the last session began, returned by
	/// GetSessionSnapshot; null until a session begins.
	/// </summary>
	protected ObjectiveDesc[] m_startMatchObjectives;
	/// <summary>
	/// Unique ID placed in each slot, -1 while a slot has never been filled.
	/// </summary>
	protected int[] m_currentIndicies;
	// Completed objectives
	protected List<ObjectiveDesc> m_completedQueue;
	/// <summary>
	/// Per-slot flag set when that slot's objective completes, cleared at each session start.
	/// </summary>
	protected bool[] m_completedSlots;
	/// <summary>
	/// Unique IDs of completed objectives in completion order, persisted as a comma-separated list;
	/// it can repeat an ID once objectives are drawn from the full catalog.
	/// </summary>
	protected List<int> m_allCompletedIndex;
	/// <summary>
	/// Position in m_objectiveChain of the last objective handed out, -1 before the first; it also
	/// advances on random picks.
	/// </summary>
	protected int m_iHighestObjectiveIndex;
	/// <summary>
	/// Points accumulated toward the next loop, wrapped by ObjectiveCompleted.
	/// </summary>
	protected int m_iTotalCompletion;
	/// <summary>
	/// Loop count; any nonzero value makes SetObjective skip the chain and pick at random.
	/// </summary>
	protected int m_iLoops;
	
	// Use this for initialization
	void Start()
	{
		// Ensure there is only one
		if (m_instance != null)
		{
			// A second manager removes its own GameObject so the first instance keeps its state.
			Destroy(gameObject);
			return;
		}
		
		m_instance = this;
		// Persisting across scenes keeps the slot components alive too, because SetObjective adds
		// them to this same GameObject.
		DontDestroyOnLoad(gameObject);
		
		// Each list is only created when still null, so a list already assigned on the component
		// is kept.
		if (m_objectives == null)
		{
			m_objectives = new List<ObjectiveDesc>();
		}
		
		if (m_objectiveChain == null)
		{
			m_objectiveChain = new List<int>();
		}
		
		if (m_completedQueue == null)
		{
			m_completedQueue = new List<ObjectiveDesc>();
		}
		
		if (m_allCompletedIndex == null)
		{
			m_allCompletedIndex = new List<int>();
		}
		
		// Three fixed slots; nothing is loaded here, so the slots stay empty until NewProperty
		// runs.
		m_currentObjectives = new Objective[3];
		m_currentIndicies = new int[]{-1, -1, -1};
		m_completedSlots = new bool[3];
	}
	
	/// <summary>
	/// Loads the current property's saved objectives into the slots; call it after
	/// Utils.CurrentProperty changes, since every save key includes it.
	/// </summary>
	public static void NewProperty()
	{
		if (m_instance != null)
		{
			m_instance.SetupNewProperty();
		}
	}
	
	/// <summary>
	/// Old objective components are destroyed before LoadObjectives adds the new property's
	/// components to this GameObject.
	/// </summary>
	protected void SetupNewProperty()
	{
		// Discard the current objectives
		foreach (Objective objective in m_currentObjectives)
		{
			if (objective != null)
			{
				Destroy(objective);
			}
		}
		
		LoadObjectives();
	}
	
	/// <summary>
	/// Restores completed IDs, chain position, points and loops from PlayerPrefs, then fills each
	/// slot from its saved ID or a new pick.
	/// </summary>
	protected void LoadObjectives()
	{
		// Load our existing objectives
		string sAllCompleted = PlayerPrefs.GetString(GetSavePrefix() + ".all");
		// The saved list ends with a comma, so "3,7," splits into "3", "7" and an empty piece that
		// the check below skips.
		string[] splits = sAllCompleted.Split(',');
		
		m_allCompletedIndex.Clear();
		foreach (string split in splits)
		{
			if (string.IsNullOrEmpty(split))
			{
				continue;
			}
			
			// int.Parse throws on any piece that is not an integer.
			m_allCompletedIndex.Add(int.Parse(split));
		}
		
		// With nothing completed the chain position restarts at -1, so the first new pick takes
		// chain index 0.
		m_iHighestObjectiveIndex = -1;
		if (m_allCompletedIndex.Count > 0)
		{
			m_iHighestObjectiveIndex = PlayerPrefs.GetInt(GetSavePrefix(), -1);
		}
		
		// Slots fill in order 0, 1, 2, and a random pick compares against the other slots' current
		// contents, so this order affects which objectives are chosen.
		SetObjective(0);
		SetObjective(1);
		SetObjective(2);
		
		m_iTotalCompletion = PlayerPrefs.GetInt(GetSavePrefix()+".total", 0);
		m_iLoops = PlayerPrefs.GetInt(GetSavePrefix()+".loops", 0);
		
		//Hack
		PlayerPrefs.SetInt(GetSavePrefix(), m_iHighestObjectiveIndex);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Writes all state under the current property's keys; bApply false sets the values in
	/// PlayerPrefs without calling PlayerPrefs.Save, which WantSave relies on.
	/// </summary>
	protected void SaveObjectives(bool bApply = true)
	{
		string sData = string.Empty;

		foreach (int objectiveIndex in m_allCompletedIndex)
		{
			// Each ID is followed by a comma, e.g. IDs 3 and 7 give "3,7,", the format
			// LoadObjectives parses.
			sData += objectiveIndex.ToString() + ",";
		}
		
		PlayerPrefs.SetString(GetSavePrefix()+".all", sData);
		PlayerPrefs.SetInt(GetSavePrefix(), m_iHighestObjectiveIndex);
		PlayerPrefs.SetInt(GetSavePrefix()+".total", m_iTotalCompletion);
		PlayerPrefs.SetInt(GetSavePrefix()+".loops", m_iLoops);
		
		for (int i=0; i < m_currentObjectives.Length; i++)
		{
			if (m_currentObjectives[i] != null)
			{
				// Each live objective writes its own progress under the slot's .data key, which
				// SetObjective later passes to Load.
				m_currentObjectives[i].Save(GetSlotSaveData(i) );
			}
		}
		
		if (bApply)
		{
			PlayerPrefs.Save();
		}
	}
	
	/// <summary>
	/// Stores state in PlayerPrefs without flushing it to disk.
	/// </summary>
	public static void WantSave()
	{
		if (m_instance == null)
		{
			return;
		}
		
		m_instance.SaveObjectives(false);
	}
	
	/// <summary>
	/// Fills one slot and returns its objective, or null when no description matches the chosen ID.
	/// A saved ID for the slot is reused and its progress loaded; otherwise a new ID comes from the
	/// chain or a random pick.
	/// </summary>
	protected Objective SetObjective(int iSlot)
	{
		int iUniqueId = PlayerPrefs.GetInt(GetSlotSavePrefix(iSlot), -1);
		
		Objective objective = null;
		bool bLoadData = true;
		// -1 marks an empty slot key, written by RemoveObjective and by the null case below.
		if (iUniqueId == -1)
		{
			// No saved data, this will be a new objective
			bLoadData = false;
			
			// Get the next objective (in order)
			++m_iHighestObjectiveIndex;
			// Example: chain [10, 11, 12] with position -1 and no loops: filling slots 0, 1, 2
			// advances the position to 0, 1, 2 and yields IDs 10, 11, 12. Once the position passes
			// the chain's end, or any loop is recorded, the random branch runs.
			if (m_iLoops == 0 && m_iHighestObjectiveIndex < m_objectiveChain.Count)
			{
				iUniqueId = m_objectiveChain[m_iHighestObjectiveIndex];
			}
			else
			{
				// bHasPremiumSlot becomes false if any filled slot is premium, and iPoints5 counts
				// filled slots worth more than 2 points; both restrict the candidates below.
				bool bFindNew = true;
				bool bHasPremiumSlot = true;
				int iPoints5 = 0;
				foreach (Objective current in m_currentObjectives)
				{
					if (current == null)
					{
						continue;
					}
					
					if (current.IsPremium && bHasPremiumSlot)
					{
						bHasPremiumSlot = false;
					}
					
					if (current.Parameters.CompletionPoints > 2)
					{
						++iPoints5;
					}
				}
				
				// List of all uncompleted
				List<ObjectiveDesc> list = new List<ObjectiveDesc>(UncompletedObjectiveList());
				// When every property-matching objective is completed, the whole catalog is used,
				// including other properties' objectives, which the property check below then
				// rejects.
				if (list.Count < 1)
				{
					// All complete, use all objecties instead
					list = new List<ObjectiveDesc>(m_objectives);
				}
				
				// First shuffle the objective list
				ShuffleObjectives(list);
				bool bRestarted = false;
				// Takes the first shuffled candidate that is not already in a slot, not premium
				// while a premium is held, not over 2 points while more than two held objectives
				// are, and matches the current property or ALL.
				for (int i=0; i < list.Count; i++)
				{
					// Go through the list until we find one we don't already have
					bFindNew = true;
					if ((m_currentObjectives[0] != null && list[i].UniqueId == m_currentObjectives[0].Parameters.UniqueId) ||
					    (m_currentObjectives[1] != null && list[i].UniqueId == m_currentObjectives[1].Parameters.UniqueId) ||
					    (m_currentObjectives[2] != null && list[i].UniqueId == m_currentObjectives[2].Parameters.UniqueId) )
					{
						// We have this one already
						bFindNew = false;
					}
					else if (list[i].IsPremium && !bHasPremiumSlot)
					{
						// No slots for premiums
						bFindNew = false;
					}
					else if (list[i].CompletionPoints > 2 && iPoints5 > 2)
					{
						// No slots for 5-pointers
						bFindNew = false;
					}
					else if (list[i].Property != Utils.CurrentProperty && list[i].Property != FigureInfo.UniverseType.ALL)
					{
						// Wrong property
						bFindNew = false;
					}
					
					if (bFindNew == true)
					{
						iUniqueId = list[i].UniqueId;
						break;
					}
					else if (i == list.Count-1 && !bRestarted)
					{
						// At this point we have run out of options for objectives - time to loop (start over)
						//	and pick up more difficult objectives
						list = new List<ObjectiveDesc>(m_objectives);
						ShuffleObjectives(list);
						i = -1;
						bRestarted = true;
						
						m_iLoops = 1;
					}
				}
			}
		}
		
		// Get actual description
		ObjectiveDesc desc = GetObjectiveByUID(iUniqueId);
		// A missing description, including the -1 left by a failed search, empties the slot and
		// clears its saved ID so the next load picks again.
		if (desc == null)
		{
			// Out of slots for objectives
			m_currentObjectives[iSlot] = null;
			PlayerPrefs.SetInt(GetSlotSavePrefix(iSlot), -1);
			
			return null;
		}
		
		// The description's Type selects the component class; its Parameters and the slot's ID are
		// set right after AddComponent.
		System.Type scriptType = GetObjectiveTypeScript(desc.Type);
		if (scriptType != null)
		{
			m_currentObjectives[iSlot] = gameObject.AddComponent(scriptType) as Objective;
			m_currentObjectives[iSlot].Parameters = desc;
			m_currentIndicies[iSlot] = iUniqueId;
			PlayerPrefs.SetInt(GetSlotSavePrefix(iSlot), iUniqueId);
		}
		
		// Only a slot restored from a saved ID loads progress; a new pick starts fresh.
		if (bLoadData)
		{
			m_currentObjectives[iSlot].Load( GetSlotSaveData(iSlot) );
		}

		return m_currentObjectives[iSlot];
	}
	
	/// <summary>
	/// Destroys the slot's component and resets its saved ID to -1, so the next SetObjective for
	/// this slot picks a new objective instead of restoring.
	/// </summary>
	protected void RemoveObjective(int iSlot)
	{
		if (m_currentObjectives[iSlot] != null)
		{
			Destroy(m_currentObjectives[iSlot]);
			m_currentObjectives[iSlot] = null;
		}
		
		// Wipe data
		PlayerPrefs.SetInt(GetSlotSavePrefix(iSlot), -1);
	}
	
	/// <summary>
	/// Random comparer; the result is not a proper ordering, so List.Sort gives an
	/// arbitrary mix rather than a uniform shuffle.
	/// </summary>
	protected int RandomizeObjectives(ObjectiveDesc a, ObjectiveDesc b)
	{
		// Random.Range with integer bounds excludes the maximum, so this returns -1, 0 or 1.
		return Random.Range(-1, 2);
	}
	
	/// <summary>
	/// Fisher–Yates shuffle: each position from the end swaps with a random index at or before it,
	/// since integer Random.Range excludes i + 1. For 3 items, i = 2 picks j in 0..2, then i = 1
	/// picks j in 0..1.
	/// </summary>
	private void ShuffleObjectives(List<ObjectiveDesc> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			ObjectiveDesc temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
	}
	
	/// <summary>
	/// Entry point for gameplay events; does nothing when no manager exists.
	/// </summary>
	public static void ProcessData(ObjectiveData data)
	{
		if (m_instance == null)
		{
			return;
		}
		
		m_instance.HandleProcessData(data);
	}
	protected void HandleProcessData(ObjectiveData data)
	{
		// Find objective components that match this data
		Component[] components = GetComponentsInChildren(data.Type);
		
		// GetComponentsInChildren includes this GameObject, where SetObjective adds the objective
		// components, so each live objective of data.Type receives the event.
		foreach(Component component in components)
		{
			Objective objective = component as Objective;
			if (objective != null)
			{
				// Pass data to cationscript - apply logic there
				objective.ProcessData(data);
			}
		}
	}
	
	/// <summary>
	/// Records a completion, rewards it and refills the slot, returning the new objective. Returns
	/// null when bDontReplace is set or the objective sits in no slot; in both cases only the
	/// completed flag changes and nothing is saved.
	/// </summary>
	public Objective ObjectiveCompleted(Objective objective, bool bDontReplace = false)
	{
		// mark as acheived
		objective.m_bCompleted = true;
		if (bDontReplace == true)
		{
			// Quick hack, the "script" is needed, but we never show it in UI, so don't save
			return null;
		}
		
		// Find slot
		int iSlot = 0;
		// Slots are matched by reference.
		for (; iSlot < m_currentObjectives.Length; iSlot++)
		{
			if (m_currentObjectives[iSlot] == objective)
			{
				break;
			}
		}
		
		if (iSlot >= m_currentObjectives.Length)
		{
			// Probably the "script" for previous session - import/export
			return null;
		}
		
		// The ID joins the persisted completed list, the description joins the queue drained by
		// GetCompletedList, and the slot is flagged for GetSlotCompletion.
		m_allCompletedIndex.Add(objective.Parameters.UniqueId);
		m_completedQueue.Add(objective.Parameters);
		m_completedSlots[iSlot] = true;
		
		// The reward adds the objective's completion points before the loop check below.
		RewardObjective(objective.Parameters);
		
		// Erase old objective
		RemoveObjective(iSlot);
		
		// Get new one
		if (m_iTotalCompletion >= m_iCompletionLoopAmount)
		{
			// Example with a threshold of 100: a total of 95 plus a 10-point objective gives 105,
			// so loops go up by one and the total becomes 5. This runs before SetObjective, so a
			// new loop makes the refill pick at random.
			++m_iLoops;
			m_iTotalCompletion -= m_iCompletionLoopAmount;
		}
		// The slot is already null and its saved ID -1, so SetObjective picks a fresh objective
		// rather than restoring the completed one, and the duplicate check ignores this slot.
		Objective objectiveNew = SetObjective(iSlot);
		
		// Saves and flushes, including the new slot ID.
		SaveObjectives();
		
		return objectiveNew;
	}
	
	/// <summary>
	/// Skipping goes through the same completion path, so a skipped objective is also recorded and
	/// rewarded.
	/// </summary>
	public static Objective SkipObjective(Objective objective, bool bDontReplace)
	{
		if (m_instance == null)
		{
			return null;
		}
		
		return m_instance.ObjectiveCompleted(objective, bDontReplace);
	}
	
	/// <summary>
	/// Forwards the description to the in-game UI when one exists; the manager's own state is not
	/// changed.
	/// </summary>
	public void ObjectiveAchieved(ObjectiveDesc desc)
	{
		if (IngameUI.Instance != null)
		{
			IngameUI.Instance.ObjectiveCompleted(desc);
		}
	}
	
	/// <summary>
	/// Completion points are added first, so they count even when the reward lookup fails and the
	/// method returns early.
	/// </summary>
	protected void RewardObjective(ObjectiveDesc obj)
	{
		m_iTotalCompletion += obj.CompletionPoints;
		switch (obj.Reward.Type)
		{
		// A figure reward marks the store item whose ID is Reward.Value as bought.
		case BonusPrizeType.FIGURE:
			StoreItemPersistant storeItemPersist = StoreManager.Instance.GetStoreItem(obj.Reward.Value) as StoreItemPersistant;
			if (storeItemPersist == null)
			{
				//Error
				return;
			}
			storeItemPersist.Bought();
			break;
		case BonusPrizeType.GLORY:
			CurrencyManager.ChangeSoftMoney(obj.Reward.Amount);
			break;
		case BonusPrizeType.ITEM:
			InventoryItem iitem = StoreInventory.GetItem(obj.Reward.Value);
			if (iitem == null)
			{
				//Error
				return;
			}
			// Adds Reward.Amount charges to the item and saves the item at once.
			iitem.AddCharges(obj.Reward.Amount);
			iitem.Save(true);
			break;
		}
	}
	
	/// <summary>
	/// Starts a session for each current objective; bSaved is passed on as their save flag.
	/// </summary>
	public static void BeginSession(bool bSaved)
	{
		if (m_instance == null)
		{
			return;
		}
		
		m_instance.SetSessionState(true, false, bSaved);
	}
	
	/// <summary>
	/// Ends a session, after which completed objectives are processed.
	/// </summary>
	public static void EndSession(bool bGameOver)
	{
		if (m_instance == null)
		{
			return;
		}
		
		m_instance.SetSessionState(false, bGameOver, false);
	}
	
	/// <summary>
	/// Tells each current objective about the session change and saves, then either handles
	/// completions at the end or snapshots the slots at the start.
	/// </summary>
	protected void SetSessionState(bool bBegin, bool bGameOver, bool bSave)
	{
		Debug.LogWarning("ObjectiveManger >> SetSessionState >> " + bBegin);
		foreach (Objective current in m_currentObjectives)
		{
			if (current != null)
			{
				current.SetSession(bBegin, bGameOver, bSave);
			}
		}
		// Saving before the completion pass stores progress the objectives recorded at session
		// end; each completion below saves again.
		SaveObjectives();
		
		if (bBegin == false)
		{
			// Check for completions
			for (int slot = 0; slot < m_currentObjectives.Length; slot++)
			{
				// A completed slot is replaced at once; the loop then moves on, so the replacement
				// in that slot is not checked in this pass.
				if (m_currentObjectives[slot] != null && m_currentObjectives[slot].IsCompleted == true)
				{
					ObjectiveCompleted(m_currentObjectives[slot]);
				}
			}
		}
		else
		{
			// Starting new session, save for backtracking
			m_startMatchObjectives = new ObjectiveDesc[3];
			// Snapshot of slot descriptions for GetSessionSnapshot, with null for empty slots.
			m_startMatchObjectives[0] = m_currentObjectives[0] != null ? m_currentObjectives[0].Parameters : null;
			m_startMatchObjectives[1] = m_currentObjectives[1] != null ? m_currentObjectives[1].Parameters : null;
			m_startMatchObjectives[2] = m_currentObjectives[2] != null ? m_currentObjectives[2].Parameters : null;
			
			// Wipe completion tracking
			m_completedSlots = new bool[3];
		}
	}
	
	/// <summary>
	/// Clears the completed list in memory and removes one loop's worth of points; nothing is saved
	/// here.
	/// </summary>
	protected void ResetObjectives()
	{
		m_allCompletedIndex.Clear();
		
		// Wipe progress
		m_iTotalCompletion -= m_iCompletionLoopAmount;
	}
	
	
	// Kept for alt-prop access
	public List<ObjectiveDesc> Objectives
	{
		get{ return m_objectives; }
	}

	/// <summary>
	/// With bCurrentProperty false this returns the manager's own list, so changes to it alter the
	/// catalog; otherwise it builds a new list of objectives for the current property or ALL.
	/// </summary>
	public static List<ObjectiveDesc> GetAllObjectives(bool bCurrentProperty=true)
	{
		if (m_instance == null)
		{
			return new List<ObjectiveDesc>();
		}
		
		if (bCurrentProperty == false)
		{
			return m_instance.Objectives;
		}
		
		List<ObjectiveDesc> list = m_instance.Objectives;
		List<ObjectiveDesc> desired = new List<ObjectiveDesc>();
		foreach (ObjectiveDesc desc in list)
		{
			if (desc.Property == FigureInfo.UniverseType.ALL || desc.Property == Utils.CurrentProperty)
			{
				desired.Add (desc);
			}
		}
		
		return desired;
	}
	
	/// <summary>
	/// Every save key starts with "objective." plus the current property, so each property keeps
	/// separate progress; slot 1's data key, for instance, is this prefix followed by
	/// ".slot1.data".
	/// </summary>
	protected string GetSavePrefix()
	{
		return "objective." + Utils.CurrentProperty;
	}
	
	protected string GetSlotSavePrefix(int iSlot)
	{
		return GetSavePrefix() + ".slot" + iSlot;
	}
	
	protected string GetSlotSaveData(int iSlot)
	{
		return GetSlotSavePrefix(iSlot) + ".data";
	}

	/// <summary>
	/// Maps each objective type to the component class that tracks it; unlisted types give null and
	/// SetObjective then adds no component. DrawInspectorFields and InitializeGenericData repeat
	/// this grouping of types.
	/// </summary>
	protected System.Type GetObjectiveTypeScript(ObjectiveType type)
	{
		switch (type)
		{
		// EnemyKOObj
		case ObjectiveType.Total_Minion_KO:
		case ObjectiveType.Total_Quick_Minion_KO:
		case ObjectiveType.Total_Boss_KO:
		case ObjectiveType.Single_Attack_KO:
			return typeof(EnemyKOObj);
		// UseInventoryObj
		case ObjectiveType.Match_Used_Inventory:
		case ObjectiveType.Total_Used_Inventory:
			return typeof(UseInventoryObj);
		// PowerupObj
		case ObjectiveType.Match_Powerups_Collect:
		case ObjectiveType.Total_Powerups_Collect:
			return typeof(PowerupObj);
		// ReviveObj
		case ObjectiveType.Revive_Use:
		case ObjectiveType.Revive_Ally:
			return typeof(ReviveObj);
		// CriticalHitObj
		case ObjectiveType.Total_Critical_Hits:
			return typeof(CriticalHitObj);
		// DestroyObjectObj
		case ObjectiveType.Objects_Total:
		case ObjectiveType.Objects_Session:
		case ObjectiveType.Objects_NoDestroy:
			return typeof(DestroyObjectObj);
		// PowerDamageObj
		case ObjectiveType.Power_Damage_Total:
		case ObjectiveType.Power_Single_Targets:
		case ObjectiveType.Power_Heal_Total:
		case ObjectiveType.Power_Use_Boss:
			return typeof(PowerDamageObj);
		// KnockoffObj
		case ObjectiveType.Knockoff_KOs:
			return typeof(KnockoffObj);
		// StoreObj
		case ObjectiveType.Store_Ingame_Buy:
			return typeof(StoreObj);
		case ObjectiveType.KOTH_Single_Points:
		case ObjectiveType.KOTH_All_Points:
		case ObjectiveType.KOTH_Match_Points:
			return typeof(KOTHObj);
		case ObjectiveType.Hero_Defeats_Boss:
			return typeof(HeroBossDefeatObj);
		case ObjectiveType.Tiki_Bomb_Damage:
			return typeof(TikiBombObj);
		case ObjectiveType.Build_Total_Character:
		case ObjectiveType.Build_Match_Character:
			return typeof(BuildObj);
		case ObjectiveType.Villain_Pack_Any:
		case ObjectiveType.Villain_Pack_Single:
		case ObjectiveType.Villain_Pack_Trio:
			return typeof(VillainPackObj);
		case ObjectiveType.Hero_Complete_Match:
			return typeof(HeroEndMatchObj);
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the manager's live slot array, which can hold null entries, so callers see later
	/// changes and any write to it changes the slots.
	/// </summary>
	public static Objective[] GetCurrentObjectives()
	{
		if (m_instance == null)
		{
			return new Objective[0];
		}
		
		return m_instance.CurrentObjectiveList();
	}
	
	protected Objective[] CurrentObjectiveList()
	{
		return m_currentObjectives;
	}
	
	public static ObjectiveDesc[] GetCompletedObjectives()
	{
		if (m_instance == null)
		{
			return new ObjectiveDesc[0];
		}

		return m_instance.CompletedObjectivesList();
	}
	/// <summary>
	/// Maps completed IDs to descriptions in completion order, dropping IDs no longer in the
	/// catalog and keeping repeats.
	/// </summary>
	protected ObjectiveDesc[] CompletedObjectivesList()
	{
		List<ObjectiveDesc> list = new List<ObjectiveDesc>();
		
		ObjectiveDesc desc;
		foreach (int uid in m_allCompletedIndex)
		{
			desc = GetObjectiveByUID(uid);
			
			if (desc != null) // Safety Check
			{
				list.Add(desc);
			}
		}
		
		return list.ToArray();
	}
	
	/// <summary>
	/// Catalog entries not yet completed that belong to the current property or ALL; Contains scans
	/// the completed list for every entry.
	/// </summary>
	protected ObjectiveDesc[] UncompletedObjectiveList()
	{
		List<ObjectiveDesc> list = new List<ObjectiveDesc>();
		
		foreach (ObjectiveDesc desc in m_objectives)
		{
			if (!m_allCompletedIndex.Contains(desc.UniqueId))
			{
				if (desc.Property == FigureInfo.UniverseType.ALL || desc.Property == Utils.CurrentProperty)
				{
				list.Add(desc);
			}
		}
		}
		
		return list.ToArray();
	}
	
	/// <summary>
	/// Null until the first session begins, and also when there is no manager.
	/// </summary>
	public static ObjectiveDesc[] GetSessionSnapshot()
	{
		if (m_instance == null)
		{
			return null;
		}

		return m_instance.m_startMatchObjectives;
	}
	
	/// <summary>
	/// Returns a copy, so callers cannot change the manager's flags.
	/// </summary>
	public static bool[] GetSlotCompletion()
	{
		if (m_instance == null)
		{
			return new bool[3];
		}
		
		bool[] result = new bool[3];
		m_instance.m_completedSlots.CopyTo(result, 0);
		
		return result;
	}
	
	public static ObjectiveDesc[] GetNextObjectives()
	{
		if (m_instance == null)
		{
			return new ObjectiveDesc[0];
		}

		return m_instance.NextObjectivesList();
	}
	/// <summary>
	/// Lists the chain entries after the chain position, which is an index into m_objectiveChain; with
	/// -1 this starts at chain index 0.
	/// </summary>
	protected ObjectiveDesc[] NextObjectivesList()
	{
		// Gather the next objectives in line
		List<ObjectiveDesc> list = new List<ObjectiveDesc>();
		
		// Entries whose ID is missing from the catalog are skipped; once the position reaches the
		// chain's last index the result is empty.
		for (int i=m_iHighestObjectiveIndex+1; i < m_objectiveChain.Count; i++)
		{
			ObjectiveDesc desc = GetObjectiveByUID(m_objectiveChain[i]);
			if (desc != null)
			{
				list.Add(desc);
			}
		}
		
		return list.ToArray();
	}
	
	public static ObjectiveDesc[] GetCompletedList()
	{
		if (m_instance == null)
		{
			return new ObjectiveDesc[0];
		}
		
		return m_instance.LastCompletedList();
	}
	/// <summary>
	/// Drains the queue: a second call returns an empty array until another objective completes.
	/// </summary>
	protected ObjectiveDesc[] LastCompletedList()
	{
		ObjectiveDesc[] result = m_completedQueue.ToArray();
		
		m_completedQueue.Clear();
		
		return result;
	}
	
	public int Loops
	{
		get{ return m_iLoops; }
	}
	
	/// <summary>
	/// Linear search returning the first description with this ID, or null.
	/// </summary>
	public ObjectiveDesc GetObjectiveByUID(int uid)
	{
		foreach (ObjectiveDesc desc in m_objectives)
		{
			if (desc.UniqueId == uid)
			{
				return desc;
			}
		}
		return null;
	}
	
	public static string[] GetRequiredHeroes()
	{
		if (m_instance == null)
		{
			return new string[0];
		}
		
		return m_instance.RequiredHeroesList();
	}
	/// <summary>
	/// Concatenates each current objective's RequiredHero entries in slot order, keeping
	/// duplicates.
	/// </summary>
	protected string[] RequiredHeroesList()
	{
		List<string> list = new List<string>();
		
		foreach (Objective objective in m_currentObjectives)
		{
			if (objective != null)
			{
				list.AddRange(objective.RequiredHero());
			}
		}
		
		return list.ToArray();
	}
	
	public static string[] GetRequiredAllies()
	{
		if (m_instance == null)
		{
			return new string[0];
		}
		
		return m_instance.RequiredAllyList();
	}
	/// <summary>
	/// Same gathering as RequiredHeroesList, over RequiredAlly.
	/// </summary>
	protected string[] RequiredAllyList()
	{
		List<string> list = new List<string>();
		
		foreach (Objective objective in m_currentObjectives)
		{
			if (objective != null)
			{
				list.AddRange(objective.RequiredAlly());
			}
		}
		
		return list.ToArray();
	}
	
	public static string[] GetRequiredBosses()
	{
		if (m_instance == null)
		{
			return new string[0];
		}
		
		return m_instance.RequiredBossesList();
	}
	/// <summary>
	/// Same gathering as RequiredHeroesList, over RequiredBoss.
	/// </summary>
	protected string[] RequiredBossesList()
	{
		List<string> list = new List<string>();
		
		foreach (Objective objective in m_currentObjectives)
		{
			if (objective != null)
			{
				list.AddRange(objective.RequiredBoss());
			}
		}
		
		return list.ToArray();
	}
	
	public static string[] GetRequiredMaps()
	{
		if (m_instance == null)
		{
			return new string[0];
		}
		
		return m_instance.RequiredMapsList();
	}
	/// <summary>
	/// Same gathering as RequiredHeroesList, over RequiredMap.
	/// </summary>
	protected string[] RequiredMapsList()
	{
		List<string> list = new List<string>();
		
		foreach (Objective objective in m_currentObjectives)
		{
			if (objective != null)
			{
				list.AddRange(objective.RequiredMap());
			}
		}
		
		return list.ToArray();
	}
	
	public static string[] GetRequiredVillainSets()
	{
		if (m_instance == null)
		{
			return new string[0];
		}
		
		return m_instance.RequiredVillainsList();
	}
	/// <summary>
	/// Same gathering as RequiredHeroesList, over RequiredVillainSet.
	/// </summary>
	protected string[] RequiredVillainsList()
	{
		List<string> list = new List<string>();
		
		foreach (Objective objective in m_currentObjectives)
		{
			if (objective != null)
			{
				list.AddRange(objective.RequiredVillainSet());
			}
		}
		
		return list.ToArray();
	}
	
	public static float GetCompletionPct()
	{
		if (m_instance == null)
		{
			return 0.0f;
		}
		
		return m_instance.CompletionPct();
	}
	/// <summary>
	/// Fraction of the loop threshold reached, e.g. 25 points of 100 gives 0.25.
	/// </summary>
	protected float CompletionPct()
	{
		return (float)m_iTotalCompletion/(float)m_iCompletionLoopAmount;
	}


	/// <summary>
	/// Repeated completions of one ID are counted separately.
	/// </summary>
	public int GetCompletedObjectiveCount()
	{
		// If the manager is not loaded yet (pre-loader) return 0
		if (m_allCompletedIndex == null)
			return 0;
		
		return m_allCompletedIndex.Count;
	}


	/* INSPECTOR HELPERS */

	public bool DrawInspectorFields(ObjectiveDesc objective)
	{
		// Editor dispatch following the type grouping of GetObjectiveTypeScript; unlisted types
		// return false.
		switch (objective.Type)
		{
		// EnemyKOObj
		case ObjectiveType.Total_Minion_KO:
		case ObjectiveType.Total_Quick_Minion_KO:
		case ObjectiveType.Total_Boss_KO:
		case ObjectiveType.Single_Attack_KO:
			return EnemyKOObj.DrawInspectorFields(this, objective);
		// UseInventoryObj
		case ObjectiveType.Match_Used_Inventory:
		case ObjectiveType.Total_Used_Inventory:
			return UseInventoryObj.DrawInspectorFields(this, objective);
		// PowerupObj
		case ObjectiveType.Match_Powerups_Collect:
		case ObjectiveType.Total_Powerups_Collect:
			return PowerupObj.DrawInspectorFields(this, objective);
		// ReviveObj
		case ObjectiveType.Revive_Use:
		case ObjectiveType.Revive_Ally:
			return ReviveObj.DrawInspectorFields(this, objective);
		// CriticalHitObj
		case ObjectiveType.Total_Critical_Hits:
			return CriticalHitObj.DrawInspectorFields(this, objective);
		// DestroyObjectObj
		case ObjectiveType.Objects_Total:
		case ObjectiveType.Objects_Session:
		case ObjectiveType.Objects_NoDestroy:
			return DestroyObjectObj.DrawInspectorFields(this, objective);
		// PowerDamageObj
		case ObjectiveType.Power_Damage_Total:
		case ObjectiveType.Power_Single_Targets:
		case ObjectiveType.Power_Heal_Total:
		case ObjectiveType.Power_Use_Boss:
			return PowerDamageObj.DrawInspectorFields(this, objective);
		// KnockoffObj
		case ObjectiveType.Knockoff_KOs:
			return KnockoffObj.DrawInspectorFields(this, objective);
		// StoreObj
		case ObjectiveType.Store_Ingame_Buy:
			return StoreObj.DrawInspectorFields(this, objective);
		case ObjectiveType.KOTH_Single_Points:
		case ObjectiveType.KOTH_All_Points:
		case ObjectiveType.KOTH_Match_Points:
			return KOTHObj.DrawInspectorFields(this, objective);
		case ObjectiveType.Hero_Defeats_Boss:
			return HeroBossDefeatObj.DrawInspectorFields(this, objective);
		case ObjectiveType.Tiki_Bomb_Damage:
			return TikiBombObj.DrawInspectorFields(this, objective);
		case ObjectiveType.Build_Total_Character:
		case ObjectiveType.Build_Match_Character:
			return BuildObj.DrawInspectorFields(this, objective);
		case ObjectiveType.Villain_Pack_Any:
		case ObjectiveType.Villain_Pack_Single:
		case ObjectiveType.Villain_Pack_Trio:
			return VillainPackObj.DrawInspectorFields(this, objective);
		case ObjectiveType.Hero_Complete_Match:
			return HeroEndMatchObj.DrawInspectorFields(this, objective);
		}
		
		return false;
	}


	/// <summary>
	/// Passes the description to its tracking class's InitializeInspectorData, grouped as in
	/// GetObjectiveTypeScript; unlisted types are left untouched.
	/// </summary>
	public void InitializeGenericData(ObjectiveDesc objective)
	{
		switch (objective.Type)
		{
		// EnemyKOObj
		case ObjectiveType.Total_Minion_KO:
		case ObjectiveType.Total_Quick_Minion_KO:
		case ObjectiveType.Total_Boss_KO:
		case ObjectiveType.Single_Attack_KO:
			EnemyKOObj.InitializeInspectorData(objective);
			break;
		// UseInventoryObj
		case ObjectiveType.Match_Used_Inventory:
		case ObjectiveType.Total_Used_Inventory:
			UseInventoryObj.InitializeInspectorData(objective);
			break;
		// PowerupObj
		case ObjectiveType.Match_Powerups_Collect:
		case ObjectiveType.Total_Powerups_Collect:
			PowerupObj.InitializeInspectorData(objective);
			break;
		// ReviveObj
		case ObjectiveType.Revive_Use:
		case ObjectiveType.Revive_Ally:
			ReviveObj.InitializeInspectorData(objective);
			break;
		// CriticalHitObj
		case ObjectiveType.Total_Critical_Hits:
			CriticalHitObj.InitializeInspectorData(objective);
			break;
		// DestroyObjectObj
		case ObjectiveType.Objects_Total:
		case ObjectiveType.Objects_Session:
		case ObjectiveType.Objects_NoDestroy:
			DestroyObjectObj.InitializeInspectorData(objective);
			break;
		// PowerDamageObj
		case ObjectiveType.Power_Damage_Total:
		case ObjectiveType.Power_Single_Targets:
		case ObjectiveType.Power_Heal_Total:
		case ObjectiveType.Power_Use_Boss:
			PowerDamageObj.InitializeInspectorData(objective);
			break;
		// KnockoffObj
		case ObjectiveType.Knockoff_KOs:
			KnockoffObj.InitializeInspectorData(objective);
			break;
		// StoreObj
		case ObjectiveType.Store_Ingame_Buy:
			StoreObj.InitializeInspectorData(objective);
			break;
		case ObjectiveType.KOTH_Single_Points:
		case ObjectiveType.KOTH_All_Points:
		case ObjectiveType.KOTH_Match_Points:
			KOTHObj.InitializeInspectorData(objective);
			break;
		case ObjectiveType.Hero_Defeats_Boss:
			HeroBossDefeatObj.InitializeInspectorData(objective);
			break;
		case ObjectiveType.Tiki_Bomb_Damage:
			TikiBombObj.InitializeInspectorData(objective);
			break;
		case ObjectiveType.Build_Total_Character:
		case ObjectiveType.Build_Match_Character:
			BuildObj.InitializeInspectorData(objective);
			break;
		case ObjectiveType.Villain_Pack_Any:
		case ObjectiveType.Villain_Pack_Single:
		case ObjectiveType.Villain_Pack_Trio:
			VillainPackObj.InitializeInspectorData(objective);
			break;
		case ObjectiveType.Hero_Complete_Match:
			HeroEndMatchObj.InitializeInspectorData(objective);
			break;
		}
	}
}
