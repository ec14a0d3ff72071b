/// <summary>
/// What a reward gives: a store figure, glory (soft money) or charges of an inventory item.
/// </summary>
public enum BonusPrizeType
{
	FIGURE,
	GLORY,
	ITEM,
}

/// <summary>
/// Where a bonus came from, sent as the store-location code of the stat reports.
/// </summary>
public enum BonusType
{
	Objective = StatTracker.OBJECTIVE_SCREEN,
}

/// <summary>
/// A reward (Objective.Reward): Value is the store or item id for FIGURE/ITEM, Amount the glory or
/// charge count.
/// </summary>
[System.Serializable]
public class BonusEntry
{
	public BonusPrizeType Type;
	public string Value = string.Empty;
	public int Amount;
	public string DisplayName = string.Empty;
}
