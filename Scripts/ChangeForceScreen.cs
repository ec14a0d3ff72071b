/*
 * Shows the current main figure and ally from GameState with their build icons, and opens the
 * change-figure or view-build screens for either one. With no ally, the ally icon and the child
 * button named "Ally Button" are hidden. ChangeMain and ChangeAlly send the two flags
 * ChangeFigureScreen.InitData expects and move the camera onto that figure.
 */
using UnityEngine;

public class ChangeForceScreen : PauseScreen
{
	public UILabel m_allyNameLabel;
	public UILabel m_mainNameLabel;

	public UISprite m_mainBuildIcon;
	public UISprite m_allyBuildIcon;

	private GameObject m_mainModel;
	private GameObject m_allyModel;

	private GameState m_state;

	// Use this for initialization
	private void Start()
	{
		// get the gamestate so we can swap it in
		m_state = (GameState)FindObjectOfType(typeof(GameState));

		m_mainNameLabel.text = m_state.PlayerInfo.Name;
		m_mainBuildIcon.spriteName = m_state.PlayerChar.GetComponent<FigureBase>().CurrentBuild.GetBuildIconName();

		// A null AllyInfo means there is no ally; every ally lookup, including ViewAllyBuild,
		// relies on AllyChar existing when it is not null.
		if (m_state.AllyInfo != null)
		{
			m_allyNameLabel.text = m_state.AllyInfo.Name;
			m_allyBuildIcon.spriteName = m_state.AllyChar.GetComponent<FigureBase>().CurrentBuild.GetBuildIconName();

			FigureBase fb = m_state.AllyChar.GetComponent<FigureBase>();
			DialSettings ds = fb.CurrentBuild;
			string sIcon = ds.GetBuildIconName();
			m_allyBuildIcon.spriteName = sIcon; 
		}
		else
		{
			// no ally
			m_allyNameLabel.text = "None";
			NGUITools.SetActive(m_allyBuildIcon.gameObject, false);

			UIButton[] bu = GetComponentsInChildren<UIButton>();
			foreach (UIButton buw in bu)
			{
				if (buw.name == "Ally Button")
				{
					NGUITools.SetActive(buw.gameObject, false);
				}
			}
		}

		IngameUI.Instance.CameraCenterManager();
	}

	public void OnDestroy()
	{
	}

	// Change
	public void ChangeMain(GameObject button)
	{
		// Index 0 true selects the main slot, index 1 true makes Back on the change-figure screen
		// return here.
		bool[] data = new bool[]{ true, true };
		Menu.OpenChangeFigure(data);
		IngameUI.Instance.CameraCenterMain();
	}

	public void ChangeAlly(GameObject button)
	{
		bool[] data = new bool[]{ false, true };
		Menu.OpenChangeFigure(data);
		IngameUI.Instance.CameraCenterAlly();
	}

	// View Buid
	public void ViewMainBuild(GameObject button)
	{
		// Only the dial is set; Data stays unset, unlike the build views opened from
		// ChangeFigureScreen.
		ViewBuildScreen.PassedData data = new ViewBuildScreen.PassedData();
		data.Dial = m_state.PlayerChar.GetComponent<FigureBase>().CurrentBuild;
		Menu.OpenViewBuild(data);
	}
	
	public void ViewAllyBuild(GameObject button)
	{
		ViewBuildScreen.PassedData data = new ViewBuildScreen.PassedData();
		data.Dial = m_state.AllyChar.GetComponent<FigureBase>().CurrentBuild;
		Menu.OpenViewBuild(data);
	}
}
