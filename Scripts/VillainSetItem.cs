using UnityEngine;

/// <summary>
/// A villain pack's entry in GameOverview's list (a UICheckbox): name, completion or price, the
/// villains' icons, and whether it is locked.
/// </summary>
public class VillainSetItem : MonoBehaviour
{
	public UILabel m_nameLabel;
	public UILabel m_infoLabel;
	public UISprite[] m_villainIcons;
	public GameObject m_lockedIcon;
	public GameObject m_selectedIcon;

	protected VillainSetDescriptor m_set;
	protected string m_sMap;
	protected ArenaManager.ArenaType m_mode;

	public VillainSetDescriptor VillainSet
	{
		get { return m_set; }
	}

	public StoreItemDetails StoreItem
	{
		get { return m_set.GetStoreItem(); }
	}

	/// <summary>
	/// The pack, the map (scene name) its scores are kept for, and the game mode.
	/// </summary>
	public void SetInfo(VillainSetDescriptor set, string sMap, StartGameInfo.GameMode mode)
	{
		m_set = set;
		m_sMap = sMap;
		switch (mode)
		{
		case StartGameInfo.GameMode.KOTH:
			m_mode = ArenaManager.ArenaType.KingOfTheHill;
			break;
		case StartGameInfo.GameMode.PLAYGROUND:
			m_mode = ArenaManager.ArenaType.Playground;
			break;
		default:
			m_mode = ArenaManager.ArenaType.Survival;
			break;
		}

		// Checking the box reports to the overview screen, one pack checked at a time.
		UICheckbox box = GetComponent<UICheckbox>();
		GameOverview overview = NGUITools.FindInParents<GameOverview>(gameObject);
		if (box != null && overview != null)
		{
			box.eventReceiver = overview.gameObject;
			box.functionName = "SetSelected";
			box.radioButtonRoot = transform.parent;
		}
		Populate();
	}

	public void Populate()
	{
		if (m_set == null)
		{
			return;
		}
		m_nameLabel.text = m_set.Name;
		m_infoLabel.text = m_set.GetCompletion(m_sMap, m_mode);
		for (int i = 0; i < m_villainIcons.Length; ++i)
		{
			bool bShow = m_set.VillanIcons != null && i < m_set.VillanIcons.Length;
			NGUITools.SetActive(m_villainIcons[i].gameObject, bShow);
			if (bShow)
			{
				m_villainIcons[i].spriteName = m_set.VillanIcons[i];
			}
		}
		NGUITools.SetActive(m_lockedIcon, !IsAvailable());
	}

	public void Selected(bool bSelected)
	{
		NGUITools.SetActive(m_selectedIcon, bSelected);
	}

	public bool IsAvailable()
	{
		return m_set.IsAvailable(m_mode);
	}

	public bool IsBought()
	{
		return m_set.IsBought();
	}

	/// <summary>
	/// Marks the pack bought; the caller takes the price.
	/// </summary>
	public void Buy()
	{
		m_set.Buy();
		PlayerPrefs.Save();
	}

	public HighScoreEntry[] GetHighScores()
	{
		return m_set.GetHighScores(m_sMap, m_mode);
	}
}
