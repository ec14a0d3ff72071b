using System.Collections.Generic;
using UnityEngine;

public class MainMenuScreen : MenuScreen
{
    /// <summary>
    /// Screen ids are stored in m_iGotoScreen and dispatched by GotoScreen. PLAY must stay 0,
    /// because OnGotoScreen compares against the literal 0.
    /// </summary>
    private const int PLAY = 0;
    private const int STORE = 1;
    private const int ACHIEVEMENT = 2;
    private const int OPTIONS = 3;
    private const int EXTRAS = 4;
    private const int HELP = 5;
    private const int ALLY = 6;

    public UILabel m_copyrightLabel;

    public GameObject m_buttonsContainer;
    public GameObject m_dockListening;
    public GameObject m_instructionPanel;

    public GameObject m_appRedirectPopup;
    public UILabel m_appNameLabel;
    public UISprite m_appStoreImage;
    public GameObject m_downloadButton;

    public GameObject m_savedGamePopup;
    private string m_sURL;

    public GameObject m_shareResponsePopup;
    public UILabel m_shareResponseLabel;

    /// <summary>
    /// Created in Start if unset. OnGotoScreen, OpenDLC and MainFigureSelected call Remove on it
    /// without a null check, so Start must have run first.
    /// </summary>
    private DockAndTordeRioHandler m_dockHandler = null;

    private GameSaveManager m_savedGame;

    /// <summary>
    /// Holds the target screen id between OnGotoScreen and the spring callback GotoScreen.
    /// </summary>
    private int m_iGotoScreen;

    /// <summary>
    /// A time in seconds compared with Time.time in Update. Any value at or below zero means no
    /// timed ally edit is pending.
    /// </summary>
    private float m_fSelectFigureWait = -1.0f;

    private void Start()
    {
        AudioListener.volume = 1.0f;
        Debug.Log("MainMenu! Model: " + SystemInfo.deviceModel);
        Debug.Log("MainMenu! DPI: " + DeviceUtils.GetDPI().ToString());

        if( !m_dockHandler )
        {
            GameObject goDockHandler = new GameObject( "Dock Handler" );

            goDockHandler.AddComponent( "DockAndTordeRioHandler" );
            // The new component is looked up again by type, so if another DockAndTordeRioHandler
            // already exists in the scene, that one may be returned instead.
            m_dockHandler = (DockAndTordeRioHandler)FindObjectOfType( typeof( DockAndTordeRioHandler ) );
        }
		
		if(Utils.CurrentProperty == FigureInfo.UniverseType.DC){
			m_copyrightLabel.text = Localizer.GetString("copyright", 0).GetCurrentLocalization();
		}
		else if(Utils.CurrentProperty == FigureInfo.UniverseType.MARVEL){
			m_copyrightLabel.text = Localizer.GetString("copyright", 3).GetCurrentLocalization();
		}
		
		// The spring is started toward y = -384, and only then is the container moved to y = -500,
		// so the buttons slide 116 units up into place.
		SpringPosition.Begin(m_buttonsContainer, new Vector3(0, -384, 0), 15.0f);
		
		m_buttonsContainer.transform.localPosition = new Vector3(0, -500, 0);

        // Once the player has ticked the checkbox (see OnActivate), the checkbox is shown ticked
        // and the instruction panel starts 600 units above its place and stays there. Otherwise
        // the panel is lifted 600 units and springs back down to its original position.
        if (PlayerPrefs.GetInt("showdockinstruction", 0) > 0)
        {
            GetComponentInChildren<UICheckbox>().isChecked = true;
            m_instructionPanel.transform.localPosition += new Vector3(0, 600, 0);
        }
        else
        {
            Vector3 vOldPos = m_instructionPanel.transform.localPosition;
            m_instructionPanel.transform.localPosition += new Vector3(0, 600, 0);
            SpringPanel.Begin(m_instructionPanel.gameObject, vOldPos, 15.0f);
        }

        CloseOtherApp();

		NGUITools.SetActive(m_savedGamePopup.gameObject, false);
        NGUITools.SetActive(m_shareResponsePopup.gameObject, false);
        SharingManager.OnShareResponse += ShareResponse;
        // Unsubscribed in OnDestroy so the static event keeps no reference to a destroyed screen.
        ScoreManager.FormatVersion(GameObject.FindObjectsOfType(typeof(Scenario)) as Scenario[]);
    }
    void OnDestroy()
    {
        SharingManager.OnShareResponse -= ShareResponse;
    }

    /// <summary>
    /// Checkbox callback. Only a checked state is saved, so unticking never clears the preference.
    /// </summary>
    public void OnActivate( bool bDown )
    {
        if( bDown )
        {
            PlayerPrefs.SetInt( "showdockinstruction", 1 );
            PlayerPrefs.Save();
        }
    }

    private void Update()
    {
        // A pending timed ally edit takes priority, and dock polling is skipped until it fires.
        // Resetting the time to -1 makes it fire once.
        if( m_fSelectFigureWait > 0.0f )
        {
            if( Time.time >= m_fSelectFigureWait )
            {
                FigureManager.Instance.StartEditAlly( Menu, null, false );
                m_fSelectFigureWait = -1.0f;
            }
        }
        else if( m_dockHandler && m_dockHandler.HaveNewFigure() )
        {
            // The index is used directly into FigureManager's figure list, so the dock handler
            // must report an index within it.
            int iIndex = m_dockHandler.GetFigureIndex();
            int iSticker = m_dockHandler.GetFigureSticker();

            if( FigureManager.GetFigureList()[ iIndex ].Universe != FigureInfo.UniverseType.OTHERAPP )
            {
                FigureManager.Instance.SelectMainByIndexNew( iIndex, m_dockHandler.DetectFromDock() );

                // Sticker 10's build is only a starting value. When the sticker is not 9, 10 or
                // 11, bStickerSet stays false and the base's build is left unchanged. For example,
                // sticker 11 picks Sticker11's build type, and the first base build with that type
                // becomes both the current and the default build.
                DialSettings.BuildType buildType = FigureManager.Instance.MainFigure.Sticker10;
                bool bStickerSet = true;
                switch( iSticker )
                {
                    case 9: buildType = FigureManager.Instance.MainFigure.Sticker9; break;
                    case 10: buildType = FigureManager.Instance.MainFigure.Sticker10; break;
                    case 11: buildType = FigureManager.Instance.MainFigure.Sticker11; break;
                    default: bStickerSet = false; break;
                }

                if( bStickerSet )
                {
				    foreach(DialSettings settings in FigureManager.Instance.MainBase.m_builds)
				    {
					    if( settings.m_buildType == buildType )
					    {
						    FigureManager.Instance.MainBase.SetBuild(settings);
						    FigureManager.Instance.MainBase.SetDefaultBuild(buildType);
						    break;
					    }
				    }
                }

                MainFigureSelected();
            }
            else
            {
                FigureInfo figInfo = FigureManager.GetFigureList()[ iIndex ];
                if( figInfo.Universe == FigureInfo.UniverseType.OTHERAPP )
                {
                    ShowOtherApp( figInfo.Name, figInfo.Prefab );
                }
            }
        }
    }

    /// <summary>
    /// Stops dock listening, then goes to ally editing through the spring-out transition.
    /// </summary>
    protected void MainFigureSelected()
    {
        m_dockHandler.Remove();
        OnGotoScreen( ALLY );
    }

    /// <summary>
    /// The save manager is looked up once and cached; if none exists in the scene, it is added to
    /// this object. The saved-game popup appears only when a save exists and Utils.AllowSavedGames
    /// is on.
    /// </summary>
    public void OpenPlayGame( GameObject button )
    {
        if( m_savedGame == null )
        {
            m_savedGame = (GameSaveManager)FindObjectOfType( typeof( GameSaveManager ) );
            if( m_savedGame == null )
            {
                m_savedGame = this.gameObject.AddComponent<GameSaveManager>();
            }
        }
        if( m_savedGame.HasSavedGame() && Utils.AllowSavedGames )
        {
            OpenSavedGamePopup();
        }
        else
        {
            OnGotoScreen( PLAY );
        }
    }

    public void OpenDLC( GameObject button )
    {
        m_dockHandler.Remove();
        Menu.OpenDLC();
    }

    public void OpenDock( GameObject button )
    {
        // Reads the figure on the dock as the main figure, then continues the same way a dock
        // detection in Update does.
        FigureManager.Instance.ReadDockForMain( false );
        MainFigureSelected();
    }

    public void OpenStore( GameObject button )
    {
        OnGotoScreen( STORE );
    }

    public void OpenLog( GameObject button )
    {
        OnGotoScreen( ACHIEVEMENT );
    }

    public void OpenOptions( GameObject button )
    {
        OnGotoScreen( OPTIONS );
    }

    public void OpenExtras( GameObject button )
    {
        OnGotoScreen( EXTRAS );
    }

    public void OpenHelp( GameObject button )
    {
        OnGotoScreen( HELP );
    }

    public void OpenAchievements( GameObject button )
    {
        OnGotoScreen( ACHIEVEMENT );
    }

    public void OpenPropertySelect()
    {
        Application.LoadLevel( "property_check" );
    }

    /// <summary>
    /// Shared route for every button: store the id, stop the dock, play the click sound and spring
    /// the buttons down to y = -500 with strength 30. The actual screen change waits until the
    /// spring finishes.
    /// </summary>
    protected void OnGotoScreen( int iId )
    {
        m_iGotoScreen = iId;
        m_dockHandler.Remove();
        Menu.PlayMenuButtonSound();

        // Only PLAY (id 0) keeps the dock-listening indicator visible.
        if( iId != 0 )
        {
            NGUITools.SetActive( m_dockListening.gameObject, false );
        }

        // close buttons
        SpringPosition spring = SpringPosition.Begin( m_buttonsContainer, new Vector3( 0, -500, 0 ), 30.0f );
        spring.eventReceiver = this.gameObject;
        // The spring calls GotoScreen by name on this object when it settles, so renaming
        // GotoScreen breaks every menu button.
        spring.callWhenFinished = "GotoScreen";

        CloseInstructions();
    }

    protected void GotoScreen()
    {
        switch( m_iGotoScreen )
        {
            case PLAY:
                FigureManager.Instance.StartEditMain( Menu, null, false );
                break;
            case ALLY:
                FigureManager.Instance.StartEditAlly( Menu, null, false );
                break;
            case STORE:
                Menu.OpenStore( false );
                break;
            case ACHIEVEMENT:
                Menu.OpenAchievements( false );
                break;
            case OPTIONS:
                Menu.OpenOptions( false );
                break;
            case EXTRAS:
                Menu.OpenExtras( false );
                break;
            case HELP:
                Menu.OpenHelp( false );
                break;
        }
    }

    public void CloseInstructions()
    {
        // Lifts the panel 600 units above wherever it is now, so calling it twice moves it another
        // 600.
        SpringPosition.Begin( m_instructionPanel.gameObject, m_instructionPanel.transform.localPosition + new Vector3( 0, 600, 0 ), 15.0f );
    }

    private void ShowOtherApp( string sName, string sURL )
    {
        NGUITools.SetActive( m_appRedirectPopup, true );
        // A non-empty URL is kept in m_sURL for AppRedirect and shows the download button. An
        // empty URL means there is no download target, so a generic error message replaces the app
        // name and the download button is hidden.
        if( sURL.Length > 0 )
        {
            m_appNameLabel.text = "This figure is only usable with\n" + sName;
            m_sURL = sURL;
            NGUITools.SetActive( m_downloadButton, true );
            NGUITools.SetActive( m_appStoreImage.gameObject, true );
        }
        else
        {

            m_appNameLabel.text = Utils.GetOtherAppPhysicFigureErrorMsg();
            NGUITools.SetActive( m_downloadButton, false );
            NGUITools.SetActive( m_appStoreImage.gameObject, false );
        }

        NGUITools.SetActive( m_appStoreImage.gameObject, false );
    }

    protected void AppRedirect()
    {
        Application.OpenURL( m_sURL );
    }

    protected void CloseOtherApp()
    {
        NGUITools.SetActive( m_appRedirectPopup, false );
    }

    protected void OpenSavedGamePopup()
    {
        NGUITools.SetActive( m_savedGamePopup.gameObject, true );
    }

    protected void ResumeSavedGame()
    {
        NGUITools.SetActive( m_savedGamePopup.gameObject, false );

        // Reuses an existing GameState or creates one that survives the scene load, because
        // LoadGame fills it and the loaded scene is chosen from it.
        GameState gameState = (GameState)FindObjectOfType( typeof( GameState ) );
        if( gameState == null )
        {
            GameObject go = new GameObject( "Game State" );
            gameState = go.AddComponent<GameState>();

            DontDestroyOnLoad( gameState );
        }

        // The load-screen scene is loaded only when LoadGame succeeds; otherwise the menu stays
        // open and a warning is logged.
        if( m_savedGame.LoadGame( gameState ) )
        {
            Application.LoadLevel( gameState.LoadScreenId );
        }
        else
        {
            Debug.LogWarning("MainMenuScreen::ResumeSavedGame LoadGame failed, will not launch level");
        }
    }

    /// <summary>
    /// Declining the saved game closes the popup and follows the normal Play route.
    /// </summary>
    protected void StartNewGame()
    {
        NGUITools.SetActive( m_savedGamePopup.gameObject, false );
        OnGotoScreen( PLAY );
    }

#region Sharing
    protected void FacebookAuth()
    {
        Application.OpenURL( "mailto://test@email.com?subject=Oh hi guys" );
    }

    protected void FacebookShare()
    {
        SharingManager.OpenSharing( this.gameObject, SharingManager.GetStringFromShareType( SharingManager.ShareType.APP_LOVE ) );
    }

    protected void TwitterShare()
    {
        SharingManager.OpenSharing(this.gameObject, SharingManager.GetStringFromShareType(SharingManager.ShareType.APP_LOVE));
    }

    protected void TestMail()
    {
        Application.OpenURL( "mailto:test@email.com?subject=Oh hi guys&body=bork bork bork" );
    }

    protected void TestSMS()
    {
        Application.OpenURL( "sms:?body=bork bork bork" );
    }

	public void onUpdateReturn( UniShare.ResponseResult res )
	{
		Debug.Log( "Facebook >> " + res.description );
    }

    /// <summary>
    /// Handler for SharingManager.OnShareResponse. Any platform other than FACEBOOK_X is labelled
    /// as the second service.
    /// </summary>
    protected void ShareResponse( bool bSuccess, UniShare.PlatformType platform )
    {
        NGUITools.SetActive( m_shareResponsePopup.gameObject, true );

        if( bSuccess )
        {
            m_shareResponseLabel.text = "Successfully shared to " + (platform==UniShare.PlatformType.FACEBOOK_X?"Facebook":"Twitter");
        }
        else
        {
            m_shareResponseLabel.text = "Unable to share. Please try again.";
        }
    }

    protected void CloseShareResponse()
    {
        NGUITools.SetActive( m_shareResponsePopup.gameObject, false );
    }
#endregion
}
