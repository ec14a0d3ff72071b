using UnityEngine;


/// <summary>
/// Selects the game mode for the game, then passes the info to the SelectMap menu.
/// </summary>
public class SelectGameMode : MenuScreen
{
	/// <summary>
	/// Kept between calls so a mode pick reuses whatever InitData supplied; only created on demand
	/// when no info was passed in.
	/// </summary>
	protected StartGameInfo m_info;
	
	/// <summary>
	/// Selects the survival game mode
	/// </summary>
	/// <param name="button">The button that was selected</param>
	public void SelectSurvival(GameObject button)
	{
		// Lazily created so the handler still works if InitData never ran or got data that was not
		// a StartGameInfo.
		if(m_info == null)
		{
			m_info = new StartGameInfo();
		}
		
		m_info.Mode = StartGameInfo.GameMode.SURVIVAL;		// Start the games as Survival
		
		Menu.OpenSelectMap(m_info, false);
	}
	
	
	/// <summary>
	/// Selects the king of the hill game mode.
	/// </summary>
	/// <param name="button">Button.</param>
	public void SelectKing(GameObject button)
	{
		if(m_info == null)
		{
			m_info = new StartGameInfo();
		}
		m_info.Mode = StartGameInfo.GameMode.KOTH;
		
		Menu.OpenSelectMap(m_info, false);
	}
	
	
	/// <summary>
	/// Selects the playground game mode
	/// </summary>
	public void SelectPlayground(GameObject button)
	{
		if(m_info == null)
		{
			m_info = new StartGameInfo();
		}
		m_info.Mode = StartGameInfo.GameMode.PLAYGROUND;
		
		Menu.OpenSelectMap(m_info, false);
	}
	
	
	/// <summary>
	/// Use to set data for the screen.
	/// </summary>
	public override void InitData(object data)
	{
		// Any other data type, or null, leaves the current info untouched rather than clearing it.
		if(data != null && data is StartGameInfo)
		{
			m_info = (StartGameInfo)data;
		}
	}
	
	
	/// <summary>
	/// Back buton pressed.
	/// </summary>
	public override void Back()
	{
		// Kinda a hack
		FigureManager.Instance.StartEditAlly(Menu, m_info, true);
	}
}
