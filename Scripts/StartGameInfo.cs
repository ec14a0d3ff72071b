/*
 * Holds the settings a game starts with: the game mode, an inventory index that defaults to -1,
 * and an optional scenario.
 */
using UnityEngine;

public class StartGameInfo
{
	public enum GameMode
	{
		SURVIVAL,
		KOTH,
		PLAYGROUND,
	}
	
	private Scenario m_ScenarioDefine;
	public GameMode Mode;
	public int InventoryIndex = -1;
	public StartGameInfo()
	{
		ScenarioDefine = null;
	}
	
	public Scenario ScenarioDefine
	{
		get
		{
			return m_ScenarioDefine;
		}
		set
		{
			m_ScenarioDefine = value;
		}
	}
}
