/*
 * Drives the menu scene: loads screen prefabs by name from the menu prefab folder and shows them
 * through the inherited screen stack, moves the main camera between poses, and owns one popup slot
 * and the objective tray. Start captures the camera's starting pose before opening the first
 * screen, because ResetCamera returns to that pose. It opens either the main menu or, when the
 * static skip flag was set before the scene loaded, the map selection screen, and then clears the
 * flag. Camera moves use a spring, and when the spring finishes it calls CameraMoveComplete by
 * name, which opens any screen queued by DelayCurrent.
 */
using UnityEngine;

public class MenuManager : ScreenManager
{
    /// <summary>
    /// Prefix for every Resources path built here; a screen field holding "X" loads "UI
    /// Prefabs/Menu/X".
    /// </summary>
    public const string PREFAB_PATH = "UI Prefabs/Menu/";

	public Camera m_mainCamera;
	private Vector3 m_vCameraZero;
	private Quaternion m_qCameraZero;
	private float m_fCameraMoveTime;
	private float m_fCameraMoveElapsed;

	public string m_mainMenu;
	public string m_store;
	public string m_options;
	public string m_about;
	public string m_help;
	public string m_achievementScreen;
	public string m_completedObjectives;
	public string m_extrasScreen;
	public string m_gameSelectMap;
	public string m_gameOverview;
	public string m_editFigure;

	public AudioClip m_buttonClick;
	public AudioClip m_figureAdded;
	public GameObject m_objectiveTray;

    /// <summary>
    /// Screen and data queued by DelayCurrent, opened and cleared when the next camera spring
    /// finishes.
    /// </summary>
    private string m_screenToOpen;
    private object m_infoToOpen;
    /// <summary>
    /// Static, so it can be set before the menu scene loads; Start reads it once and resets it.
    /// </summary>
    private static bool m_bSkipToModeMap = false;

    /// <summary>
    /// Guards the one-time music start on the first Update.
    /// </summary>
    private bool m_bInit = false;

    private GameObject m_popupObject;

    private static string m_sFindName = null;
	
	public override void Start ()
	{
        base.Start();

		// Must be captured before OpenMainMenu below, since that calls ResetCamera with these
		// values.
		m_vCameraZero = m_mainCamera.transform.position;
		m_qCameraZero = m_mainCamera.transform.rotation;
		m_fCameraMoveTime = 0.0f;

		UICamera.genericEventHandler = gameObject;

		StoreInventory.Initialize();

		Localizer.LoadStrings("copyright", "copyright");

		if(m_bSkipToModeMap)
		{
            SetCurrent(m_gameSelectMap, null);
            FigureManager.Instance.SetShowUnits(false);
            m_bSkipToModeMap = false;
        }
		else
		{
	        OpenMainMenu(true);
		}

	}
	
	public override void Update ()
	{
        if (!m_bInit)
        {
            m_bInit = true;
            // Background music is started on every device except an iPad mini.
            if (!DeviceUtils.IsIPadMini())
            {
                SoundManager.Instance.StartBgMusic();
            }
        }

        

        base.Update();

		if(m_fCameraMoveTime > 0.0f)
		{
			m_fCameraMoveElapsed += Time.deltaTime;
			if(m_fCameraMoveElapsed >= m_fCameraMoveTime)
			{
				CameraMoveComplete();
			}
		}

	}

	public GameObject LoadPrefab(string sPrefab)
	{
        return Resources.Load(PREFAB_PATH + sPrefab) as GameObject;
	}

	/// <summary>
	/// Closes the objective tray before resolving the name, then passes the loaded prefab to the
	/// inherited overload.
	/// </summary>
	protected GameObject SetCurrent(string sPrefab, object data = null)
	{
		CloseTray ();
        GameObject prefab = Resources.Load(PREFAB_PATH + sPrefab) as GameObject;
        return SetCurrent(prefab, data);
    }

	protected GameObject SwipeCurrent(string sPrefab, Direction direction, object data = null)
	{
		CloseTray ();
		GameObject prefab = Resources.Load(PREFAB_PATH + sPrefab) as GameObject;
        return SwipeCurrent(prefab, direction, data);
    }

    public void OpenMainMenu(bool bInitFigures = false)
    {
        ToggleObjectiveManager(false);
        if (bInitFigures)
        {
        }

        SetCurrent(m_mainMenu);
        ResetCamera();
        FigureManager.Instance.SetShowUnits(true);
    }

    public void OpenDLC()
    {
        FigureManager.Instance.SetShowUnits(false);
    }

    public void OpenPlayGame()
    {
        OpenSelectForce(null);
    }

    public void OpenOptions(bool bReverse = false)
    {
        SwipeCurrent(m_options, bReverse ? Direction.Reverse : Direction.Normal);
        FigureManager.Instance.SetShowUnits(false);
    }

    public void OpenLog()
    {
        FigureManager.Instance.SetShowUnits(false);
    }

    public void OpenAbout(bool bReverse = false)
    {
        SwipeCurrent(m_about, bReverse ? Direction.Reverse : Direction.Normal);
        FigureManager.Instance.SetShowUnits(true);

        MoveCamera(new Vector3(0.28f, 1.0f, -10.0f), Quaternion.Euler(0.0f, 0.0f, 0.0f));

    }

    public void OpenExtras(bool bReverse = false)
    {
        SwipeCurrent(m_extrasScreen, bReverse ? Direction.Reverse : Direction.Normal);
        FigureManager.Instance.SetShowUnits(false);
    }

    public void OpenHelp(bool bReverse = false)
    {
        SwipeCurrent(m_help, bReverse ? Direction.Reverse : Direction.Normal);
        FigureManager.Instance.SetShowUnits(false);
    }

    public void OpenStore(bool bReverse = false)
    {
        SwipeCurrent(m_store, bReverse ? Direction.Reverse : Direction.Normal);
        FigureManager.Instance.SetShowUnits(false);
    }

    public void OpenBuyGlory()
    {
        // Passes true as the screen data, unlike OpenStore, which passes none and swipes in
        // instead of replacing.
        SetCurrent(m_store, true);
        FigureManager.Instance.SetShowUnits(false);
    }

    public void OpenAchievements(bool bReverse = false)
    {
        SwipeCurrent(m_achievementScreen, bReverse ? Direction.Reverse : Direction.Normal);
        FigureManager.Instance.SetShowUnits(false);
    }

    public void OpenCompletedObjectives(bool bReverse = false)
    {
        SwipeCurrent(m_completedObjectives, bReverse ? Direction.Reverse : Direction.Normal);
        FigureManager.Instance.SetShowUnits(false);
    }

    public void OpenSelectMap(object data, bool bReverse = false)
    {
        SetCurrent(m_gameSelectMap, data);
        FigureManager.Instance.SetShowUnits(false);
    }

    public void OpenSelectForce(object data)
    {
        // Ignores data and only moves the camera; no screen is changed here.
        MoveCamera(new Vector3(0.0f, 1.0f, -10.0f), new Quaternion());
    }

    public void OpenGameOverview(object data, bool bReverse = false)
    {
        SetCurrent(m_gameOverview, data);
        SetCameraOrtho(true);
    }

    public void OpenSelectGameMode(object data, bool bReverse = false)
    {
    }

    public void OpenSelectGameModeDelayed(object data, bool bReverse = false)
    {
        // Target is 5 units to the right of the camera's current local position, so repeated calls
        // keep shifting it.
        MoveCamera(m_mainCamera.transform.localPosition + new Vector3(5.0f, 0.0f, 0.0f), new Quaternion());
    }

    public void OpenGenericScreen(GameObject prefab, object data = null)
    {
        // A null prefab leaves the current screen unchanged.
        if (prefab == null)
            return;

        SetCurrent(prefab, data);
    }

    public void OpenEditFigure(Vector3 cameraPos, float fRotation, object data, bool bReverse = false)
    {

        ToggleObjectiveManager(true);
        SetCurrent(m_editFigure, data);
        // Turns the camera fRotation degrees about the world up axis.
        MoveCamera(cameraPos, Quaternion.AngleAxis(fRotation, Vector3.up));
        FigureManager.Instance.SetShowUnits(true);
        SetCameraOrtho(true);
    }

    public void OpenLogos()
	{

	}

	public void MoveCamera(Vector3 position, Quaternion rotation)
	{
        // Only the position spring reports completion; the 0.25 second rotation tween runs beside
        // it with no callback.
        SpringPosition pos = SpringPosition.Begin(m_mainCamera.gameObject, position,10.0f);
		// Called by name on this object, so renaming CameraMoveComplete would silently stop queued
		// screens from opening.
		pos.callWhenFinished = "CameraMoveComplete";
		pos.eventReceiver = gameObject;

        TweenRotation tween = TweenRotation.Begin(m_mainCamera.gameObject, 0.25f, rotation);
		tween.method = UITweener.Method.EaseOut;
	}

	public void ResetCamera()
	{
		MoveCamera(m_vCameraZero, m_qCameraZero);
	}

	protected void CameraMoveComplete()
	{
		m_fCameraMoveTime = 0.0f;

		if(m_screenToOpen!=null)
		{
			SetCurrent(m_screenToOpen, m_infoToOpen);
			m_screenToOpen = null;
			m_infoToOpen = null;
		}
	}

	/// <summary>
	/// Empties the current screen now and defers the named screen until a camera move finishes;
	/// call MoveCamera after this, or the queued screen waits for some later move.
	/// </summary>
	protected void DelayCurrent(string screen, object data)
	{
		SetCurrent(null);

		m_screenToOpen = screen;
		m_infoToOpen = data;	
	}

	//////////////////
	// Sound Effects
	//
	//////////////////

	public void PlayMenuButtonSound()
	{
		// Volume is reset from the current effects setting before each one-shot so option changes
		// apply right away.
		audio.volume = SoundManager.Instance.FxVolume;
		audio.PlayOneShot(m_buttonClick);
	}

	public void PlayMenuFigurePlaced()
	{
		audio.volume = SoundManager.Instance.FxVolume;
		audio.PlayOneShot(m_figureAdded);
	}


	public static bool SkipToGameMode
	{
		get{return m_bSkipToModeMap;}
		set{m_bSkipToModeMap = value;}
	}


	///////////////////
	// camera Settings
	//
	//////////////////

	public void SetCameraOrtho(bool bOrtho)
	{
		// Switches the nearest Camera on this object or its parents, not necessarily m_mainCamera.
		NGUITools.FindInParents<Camera>(gameObject).orthographic = bOrtho;
	}


	////////////
	// Popups
	///////////

	public GameObject OpenPopup(string sName)
	{
        // Only one popup exists at a time; opening another destroys the previous one first.
        if (m_popupObject != null)
        {
            ClosePopup();
        }

        GameObject popup = Resources.Load(PREFAB_PATH + sName) as GameObject;

        m_popupObject = NGUITools.AddChild(gameObject, popup);
        // Shifts the popup 50 units along negative z from where the prefab placed it.
        m_popupObject.transform.localPosition = m_popupObject.transform.localPosition - new Vector3(0, 0, 50);
        return m_popupObject;
	}

	public void ClosePopup()
	{
        if (m_popupObject == null)
        {
            return;
        }
        Destroy(m_popupObject);
	}


	public void ToggleObjectiveManager(bool bShow)
	{
        // Shows or hides the tray object itself; CloseTray instead asks the tray component to
        // close.
        NGUITools.SetActive(m_objectiveTray,bShow);
	}

	
	protected void CloseTray()
	{
		// A missing tray object or tray component is tolerated and nothing happens.
		if(m_objectiveTray == null)
			{return;}

		ObjectiveTray tray = m_objectiveTray.GetComponentInChildren<ObjectiveTray>();
		if(tray == null)
		{return;}

		tray.Close();

	}

}
