/*
 * Defines objective configuration data and a base MonoBehaviour for objectives. ObjectiveDesc
 * holds one objective's serializable settings, with GenericData as type-specific string parameters
 * reached by index. ObjectiveData pairs a System.Type with a string payload, and SendToManager
 * forwards it to ObjectiveManager.ProcessData. Concrete objectives implement Load, Save,
 * ProcessData and SetSession, then call Completed when their condition is met; Completed sets the
 * flag and notifies the ObjectiveManager on the same GameObject and StatTracker. Protected helpers
 * compare the current hero, ally, level-pack difficulty and loaded level against target strings.
 */
using UnityEngine;

[System.Serializable]
public class ObjectiveDesc
{
	// what world are we on?
	public FigureInfo.UniverseType Property;
	// what is our name?
	public string Name;
	// what is our description?
	public string Description;
	// random unique id for serialization
	public int UniqueId;
	public bool IsPremium;
	// how much do we give the player when we're finally done?
	public int CompletionPoints;
	// what does it cost to skip this objective?
	public int SkipCost;
	// bonus entry object
	public BonusEntry Reward;
	// generic type stuff
	public ObjectiveType Type;
	/// <summary>
	/// The indexer and Length read this array directly, so a null array throws and an index outside
	/// its bounds throws IndexOutOfRangeException.
	/// </summary>
	public string[] GenericData;
	
	public string this[int i]
	{
		get
		{
			return GenericData[i];
		}
		set
		{
			GenericData[i] = value;
		}
	}

	public int Length
	{
		get
		{
			return GenericData.Length;
		}
	}
}

/// <summary>
/// A read-only counterpart of ObjectiveDesc's generic data: it has an indexer getter but no setter.
/// </summary>
public struct ObjectiveData
{
	public System.Type Type;
	public string[] GenericData;

	public string this[int i]
	{
		get
		{
			return GenericData[i];
		}
	}

	public int Length
	{
		get
		{
			return GenericData.Length;
		}
	}
};

public abstract class Objective : MonoBehaviour
{
	public enum Difficulty
	{
		Any = 0,
		Easy,
		Normal,
		Hard,
	}
	
	public ObjectiveDesc m_data;
	public bool m_bCompleted;
	public abstract void Load(string sProperty);
	public abstract void Save(string sProperty);
	
	public abstract void ProcessData(ObjectiveData data);
	public abstract void SetSession(bool bStart, bool bGameOver, bool bSave);
	
    public ObjectiveDesc Parameters
	{
		get {return m_data;}
		set {SetParameters(value);}
	}
	
	protected virtual void SetParameters(ObjectiveDesc data)
	{
		m_data = data;
	}
	
	public virtual float GetProgress()
	{
		// 0.0f - 1.0f
		return 0.0f;
	}
	
	public virtual int GetAmount()
	{
		return 0;
	}
	
	/// <summary>
	/// GetComponent needs an ObjectiveManager on the same GameObject, or the call below throws
	/// before any stats are recorded.
	/// </summary>
	protected void Completed(bool bWasAutoCompleted = false)
	{
	    m_bCompleted = true;
	    GetComponent<ObjectiveManager>().ObjectiveAchieved(Parameters);

		//track auto completed differently.
		if (bWasAutoCompleted)
		{
			// Auto-completions are also reported as a soft-currency purchase of one, tagged with
			// the objective's name.
			int count = 1;
			StatTracker.ReportSoftCurrencyPurchase("OBJECTIVE:" + m_data.Name, count, (int)BonusType.Objective, true);
		}

	    StatTracker.RecordObjectiveCompletion(m_data, bWasAutoCompleted);
	}

	public virtual void AutoComplete()
	{
		Completed(true);
	}

	protected static void SendToManager(ObjectiveData data)
	{
		ObjectiveManager.ProcessData(data);
	}
	
	public bool IsPremium
	{
		get
		{
			return m_data.IsPremium;
		}
	}

	public bool IsCompleted
	{
		get
		{
			return m_bCompleted;
		}
	}

//////////////////////////
// Req Figures
/////
	public virtual string[] RequiredHero()
	{
		// Base requirements are empty arrays rather than null.
		return new string[0];
	}
	
	public virtual string[] RequiredAlly()
	{
		return new string[0];
	}
	
	public virtual string[] RequiredBoss()
	{
		return new string[0];
	}
	
	public virtual string[] RequiredMap()
	{
		return new string[0];
	}
	
	public virtual string[] RequiredVillainSet()
	{
		return new string[0];
	}

	//////////////////////////
	// Requirements check functions
	/////
	protected bool CheckValidHero(string sTargetHero, string sTargetAlly, bool bOrder)
	{
		// MainFigure must be set; a missing ally becomes an empty string so the comparisons below
		// simply fail.
		string sCurrentHero = FigureManager.Instance.MainFigure.Prefab;
		string sCurrentAlly = FigureManager.Instance.AllyFigure != null ? FigureManager.Instance.AllyFigure.Prefab : string.Empty;
		
		bool bCorrect = false;
		if (string.IsNullOrEmpty(sTargetAlly))
		{
			// With no target ally and targets hero "A": ordered passes only if A is the hero;
			// unordered also passes if A is the ally.
			bCorrect = sCurrentHero == sTargetHero;
			// ordered matter, so hero is current hero and sCurrentAlly is != null, then fail
			if (!bOrder && !bCorrect)
			{
				bCorrect = sCurrentAlly == sTargetHero;
			}
		}
		else
		{
			// With targets "A" and "B", unordered also accepts hero B with ally A.
			bCorrect = sCurrentHero == sTargetHero && sCurrentAlly == sTargetAlly;
			// ordered matter, so hero is != and ally is != then fail
			if (!bOrder && !bCorrect)
			{
				bCorrect = sCurrentHero == sTargetAlly && sCurrentAlly == sTargetHero;
			}
		}
		return bCorrect;
	}
	
	protected bool CheckValidDifficulty(ArenaManager arena, string sTargetDifficulty)
	{
		// The name must match an enum member exactly, such as "Hard"; unknown names make
		// Enum.Parse throw.
		var diff = (Difficulty)System.Enum.Parse(typeof(Difficulty), sTargetDifficulty);
		return CheckValidDifficulty(arena, diff);
	}
	
	protected bool CheckValidDifficulty(ArenaManager arena, Difficulty difficulty)
	{
		bool bCorrect = false;
		if (difficulty == Difficulty.Any)
		{
			bCorrect = true;
		}
		else
		{
			// Any level-pack difficulty not listed leaves the result false.
			switch (arena.GetLevelPackDifficulty())
			{
			case VillainSetDescriptor.Difficulty.EASY:
				bCorrect = difficulty == Difficulty.Easy;
				break;
			case VillainSetDescriptor.Difficulty.MEDIUM:
				bCorrect = difficulty == Difficulty.Normal;
				break;
			case VillainSetDescriptor.Difficulty.HARD:
				bCorrect = difficulty == Difficulty.Hard;
				break;
			}
		}
		return bCorrect;
	}
	
	protected bool CheckValidMap(ArenaManager arena, string sSurvival, string sKOTH)
	{
		bool bCorrect = false;
		// An empty target name accepts any level of that arena type; arena types other than these
		// two always fail.
		if (arena.GetArenaType() == ArenaManager.ArenaType.Survival)
		{
			if(!string.IsNullOrEmpty(sSurvival))
			{
				bCorrect = sSurvival == Application.loadedLevelName;
			}
			else
			{
				bCorrect = true;
			}
		}
		else if (arena.GetArenaType() == ArenaManager.ArenaType.KingOfTheHill)
		{
			if (!string.IsNullOrEmpty(sKOTH))
			{
				bCorrect = sKOTH == Application.loadedLevelName;
			}
			else
			{
				bCorrect = true;
			}
		}
		return bCorrect;
	}
}
