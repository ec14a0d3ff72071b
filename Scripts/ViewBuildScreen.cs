using UnityEngine;

/// <summary>
/// In-game page listing a build's clicks, one ClickInfoLine each; tapping a power icon shows that
/// power's name and icon.
/// </summary>
public class ViewBuildScreen : PauseScreen
{
	/// <summary>
	/// InitData payload: the dial to show, and the ChangeFigureScreen data to reopen it with (null
	/// when opened from ChangeForceScreen or the in-game stats).
	/// </summary>
	public class PassedData
	{
		public DialSettings Dial;
		public bool[] Data;
	}

	public UIGrid m_grid;
	public GameObject m_clickLinePrefab;
	public GameObject m_powerPopup;
	public UILabel m_powerNameLabel;
	public UISprite m_powerIcon;

	// Set by IngamePause.CallFigureStats: Back then resumes the game directly.
	public bool m_bInstaExit = false;

	protected PassedData m_data;

	public override void InitData(object data)
	{
		m_data = data as PassedData;
		if (m_data == null || m_data.Dial == null)
		{
			return;
		}

		foreach (ClickSetting click in m_data.Dial.m_Clicks)
		{
			ClickInfoLine line = NGUITools.AddChild(m_grid.gameObject, m_clickLinePrefab).GetComponent<ClickInfoLine>();
			line.ViewScreen = this;
			line.SetClick(click);
		}
		m_grid.Reposition();
		DisplayPowerInfo(null);
	}

	public void DisplayPowerInfo(SpecialPowerBase power)
	{
		NGUITools.SetActive(m_powerPopup, power != null);
		if (power == null)
		{
			return;
		}
		m_powerNameLabel.text = power.DisplayName;
		m_powerIcon.spriteName = power.IconName;
	}

	/// <summary>
	/// Back to the game, to the change-figure page that opened this one, or to the force page.
	/// </summary>
	public override void Back()
	{
		if (m_bInstaExit)
		{
			Menu.ResumeGame();
		}
		else if (m_data != null && m_data.Data != null)
		{
			Menu.OpenChangeFigure(m_data.Data);
		}
		else
		{
			Menu.OpenChangeForce();
		}
	}
}
