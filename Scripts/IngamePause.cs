/*
 * Manages the in-game overlay screens, each loaded by name from the UI Prefabs/Ingame/ resources
 * folder through the SetCurrent and SwipeCurrent overloads. Most Call methods open a screen, pause
 * the GameState, show a backdrop and hide or show the score on the parent IngameUI found in Start;
 * ResumeGame undoes this. m_bScoreMode records whether a score or game over screen is up, so
 * OpenMainMenu returns there and not to the pause menu. QuitGame ends the session and loads the
 * menu through the load screen.
 */
using UnityEngine;

public class IngamePause : ScreenManager
{
    #region Variables

    const string PREFAB_PATH = "UI Prefabs/Ingame/";

    public string m_mainScreen;
    public string m_options;
    public string m_changeForce;
    public string m_changeFigure;
    public string m_score;
    public string m_gameOver;
    public string m_viewBuild;
    public string m_store;

	bool m_bScoreMode;
    bool m_bIgnoreNextChangeCall;

    /// <summary>
    /// Passed to ObjectiveManager.EndSession when quitting.
    /// </summary>
    bool m_bGameOverCalled;

    IngameUI m_ui;

	public UIWidget		m_background;
	public UIWidget		m_fullBackground;

    #endregion

    #region Unity Functions

    public override void Start()
    {
        base.Start();

        m_ui = NGUITools.FindInParents<IngameUI>(gameObject);
    }

    #endregion

    #region Functions

    /// <summary>
    /// Resolves a prefab name under PREFAB_PATH and hands the loaded object to the base overload; a
    /// name with no resource gives null.
    /// </summary>
    protected GameObject SetCurrent(string sPrefab, object data = null)
    {
        GameObject prefab = Resources.Load(PREFAB_PATH + sPrefab) as GameObject;

        return SetCurrent(prefab, data);
    }

    protected GameObject SwipeCurrent(string sPrefab, Direction direction, object data = null)
    {
        GameObject prefab = Resources.Load(PREFAB_PATH + sPrefab) as GameObject;

        return SwipeCurrent(prefab, direction, data);
    }
    #endregion

    /// <summary>
    /// Ignored while any screen is open, so repeated pause requests do not stack menus.
    /// </summary>
    public void CallPauseScreen()
    {
        if (HasScreen())
            return;

        // Open the pause screen.
        GameObject obj = SetCurrent(m_mainScreen);
		m_bScoreMode = false;
        obj.transform.localPosition = new Vector3(0f, 0f, -2f);

        GameState game = (GameState)FindObjectOfType(typeof(GameState));
        game.PauseGame(true, true);

		NGUITools.SetActive(m_background.gameObject, true);
		AddMenuOpenTween(m_background.gameObject);

        // Fade the score.
        m_ui.ShowScore();
    }

    public void CallScoreScreen(ArenaManager arena)
    {
        // Open the pause screen.
        GameObject obj = SetCurrent(m_score);
		m_bScoreMode = true;
		AddMenuOpenTween(obj);

        obj.transform.localPosition = new Vector3(0f, 0f, -2f);

        GameState game = (GameState)FindObjectOfType(typeof(GameState));
        game.PauseGame(true, true);

		NGUITools.SetActive(m_background.gameObject, true);

        // Fade the score.
        m_ui.HideScore();
    }

    public void CallGameOverScreen(bool bVictory)
    {
        string gameover = m_gameOver;
        
        // King of the Hill arenas use a separate prefab named after the game over prefab plus "
        // KOTH".
        if ((FindObjectOfType(typeof(ArenaManager)) as ArenaManager).GetArenaType() == ArenaManager.ArenaType.KingOfTheHill)
        {
            gameover += " KOTH";
        }

        GameObject obj = SetCurrent(gameover);
        obj.GetComponent<GameOverScreen>().SetGameOverType(bVictory ? GameOverScreen.Condition.VICTORY : GameOverScreen.Condition.DEFEAT);
		m_bScoreMode = true;
        m_bGameOverCalled = true;

        obj.transform.localPosition = new Vector3(0f, 0f, -2f);
        NGUITools.SetActive(m_background.gameObject, true);

        // Fade the score.
        m_ui.HideScore();
    }

	/// <summary>
	/// Unlike the pause and score calls, this opens the view-build screen without pausing the
	/// GameState.
	/// </summary>
	public void CallFigureStats(DialSettings dial)
	{
        ViewBuildScreen.PassedData pd = new ViewBuildScreen.PassedData();
        pd.Dial = dial;

		// Open the pause screen.
		GameObject obj = SetCurrent(m_viewBuild, pd);
		m_bScoreMode = false;
		obj.GetComponentInChildren<ViewBuildScreen>().m_bInstaExit = true;
		AddMenuOpenTween(obj);

		obj.transform.localPosition = new Vector3(0f, 0f, -2f);

		NGUITools.SetActive(m_background.gameObject, true);

		// Fade the score.
		m_ui.HideScore();
	}

	/// <summary>
	/// Pauses first, then opens the store with no exit to menu and no tokens shown, optionally
	/// preselecting an item.
	/// </summary>
	public void CallStoreScreen(StoreItemDetails defaultItem = null)
	{
		CallPause();
        OpenStore(false, defaultItem, false);

		NGUITools.SetActive(m_background.gameObject, true);
	}

	/// <summary>
	/// Returns true after opening the figure screen over the full background.
	/// </summary>
	public bool CallChangeFigure(object data)
	{
		CallPause();

		NGUITools.SetActive(m_fullBackground.gameObject, true);
		// Fade the score.
		m_ui.HideScore();

		OpenChangeFigure(data);

        return true;
	}
	public void CallPause()
	{
		GameState game = (GameState)FindObjectOfType(typeof(GameState));
		game.PauseGame(true, true);
	}

    /// <summary>
    /// Hides both backgrounds, each only if assigned, and unpauses with both flags false.
    /// </summary>
    public void ResumeGame()
    {
        CloseCurrent();
        if (m_background != null)
        {
            NGUITools.SetActive(m_background.gameObject, false);
        }
		if (m_fullBackground != null)
		{
			NGUITools.SetActive(m_fullBackground.gameObject, false);
		}
        GameState game = (GameState)FindObjectOfType(typeof(GameState));
        game.PauseGame(false, false);

        NGUITools.FindInParents<IngameUI>(gameObject).Resume();
    }

    /// <summary>
    /// SetCurrent(null) clears the open screen; the Scenario object is destroyed and the session
    /// ended before the state is reset, then NextLevel is set to MainMenu before the load screen
    /// scene is loaded.
    /// </summary>
    public void QuitGame()
    {
        SetCurrent(null);
        m_ui.HideScore();

        GameState state = (GameState)FindObjectOfType(typeof(GameState));
        state.PauseGame(false, true);

		Destroy(FindObjectOfType(typeof(Scenario)));
		ObjectiveManager.EndSession(m_bGameOverCalled);

		state.ResetGamestate();
        // Load the main menu.

        state.NextLevel = "MainMenu";
        Application.LoadLevel("LoadScreen");
    }

    /// <summary>
    /// Returns from a sub-screen: to the score screen when one opened the flow, otherwise to the
    /// pause menu with the score shown.
    /// </summary>
    public override void OpenMainMenu()
    {

        NGUITools.FindInParents<IngameUI>(gameObject).HideFigureManager();

        if (m_bScoreMode)
        {
            SetCurrent(m_score);
        }
        else
        {
            SetCurrent(m_mainScreen);
            m_ui.ShowScore();
        }
    }

    public void OpenChangeForce()
    {
        NGUITools.FindInParents<IngameUI>(gameObject).SpawnFigureManager(IngameUI.ManagerFocus.CENTER);

        SetCurrent(m_changeForce);
        m_ui.HideScore();
    }

    public void OpenChangeFigure(object data)
    {
        SetCurrent(m_changeFigure, data);
        m_ui.HideScore();
    }

    public void OpenOptions()
    {
        SetCurrent(m_options);
        m_ui.HideScore();
    }

	public void OpenStore(bool bExitToMenu = false, StoreItemDetails defaultItem = null, bool bShowTokens = false)
	{
        // The store receives its options as one string; the defaults give "False|False".
        SetCurrent(m_store, bExitToMenu.ToString() + "|" + bShowTokens.ToString());

		if (defaultItem != null)
			IngameStore.SetDefaultSelection(defaultItem);

        if (m_ui != null)
        {
            // Fade the score.
            m_ui.HideScore();
        }
	}

    public void OpenViewBuild(object data)
    {
        SetCurrent(m_viewBuild, data);

        // Fade the score.
        m_ui.HideScore();
    }

	/// <summary>
	/// Fades the background from transparent to opaque over half a second of real time, because
	/// ignoreTimeScale makes the tween ignore Time.timeScale.
	/// </summary>
	public void FadeOut()
    {
        NGUITools.SetActive(m_background.gameObject, true);
		m_background.alpha = 0;

        TweenAlpha alpha = TweenAlpha.Begin(m_background.gameObject, 0.5f, 1f);
        alpha.ignoreTimeScale = true;
    }

	/// <summary>
	/// Reverse of FadeOut; EndFadeIn then hides the background and restores alpha 1, so later shows
	/// of it start opaque.
	/// </summary>
	public void FadeIn()
	{
		NGUITools.SetActive(m_background.gameObject, true);
		m_background.alpha = 1;

		TweenAlpha alpha = TweenAlpha.Begin(m_background.gameObject, 0.5f, 0f);
		alpha.ignoreTimeScale = true;
		alpha.eventReceiver = gameObject;
		alpha.callWhenFinished = "EndFadeIn";
	}

	protected void EndFadeIn()
	{
		NGUITools.SetActive(m_background.gameObject, false);
		m_background.alpha = 1;
	}

	/// <summary>
	/// Starts the target shrunk and scales it to full size over 0.1 s. A target with UIStretch is
	/// scaled to its stretched size instead: with a 768 pixel high camera and relativeSize.x of 1.5
	/// it ends at (1152, 768, 1).
	/// </summary>
	private void AddMenuOpenTween(GameObject target)
	{
		var uiToScale = target.GetComponent<UIStretch>();
		target.transform.localScale = new Vector3(0.1f, 0.2f, 0.2f);
		if (uiToScale == null)
		{
			TweenScale.Begin(target, 0.1f, new Vector3(1f, 1f, 1f));
		}
		else
		{
			var resCamera = NGUITools.FindCameraForLayer(target.layer);
			TweenScale.Begin(target, 0.1f, new Vector3(resCamera.pixelRect.height * uiToScale.relativeSize.x, resCamera.pixelRect.height, 1f));
		}
	}

    public bool IgnoreNextChange
    {
        get { return m_bIgnoreNextChangeCall; }
        set { m_bIgnoreNextChangeCall = value; }
    }
}
