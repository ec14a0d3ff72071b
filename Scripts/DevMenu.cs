/*
 * Draws an immediate-mode developer menu in the top-right corner on each GUI pass. Closed, it
 * shows a single button. Opened, it expands to a column of controls for camera modes, hitting
 * every enemy at once, FX and music volume, returning to the main menu, collapsing, and switching
 * itself off. Most controls set the GameState's MenuClick flag when used. The GameState is found
 * by search on first use and cached, and setting m_bDisable stops all further drawing.
 */
using UnityEngine;

public class DevMenu : MonoBehaviour
{
    /// <summary>
    /// The Dev Menu button opens the full menu and Hide collapses it back to that one button.
    /// </summary>
    bool            m_bMenuClosed = true;
    // this rect isnt a rect that will ever draw anything.
    // just a temp rect we re-use to cut down on allocation.
    Rect            m_tempRect;

    /// <summary>
    /// Current size of the menu area, switched between the min and max sizes below.
    /// </summary>
    int             m_iCurrMenuW;
    int             m_iCurrMenuH;
    int             m_iMinMenuW;
    int             m_iMinMenuH;
    int             m_iMaxMenuW;
    int             m_iMaxMenuH;

    Transform       m_myTransform;

    int             m_iButtonW;
    int             m_iButtonH;

    GameState       m_gameState;
    BackgroundMusic m_bgMusic;
    Scenario        m_currScenario;
    
    public Font     m_displayFont;

    float           fMusicSlider;
    float           fFXSlider;

    /// <summary>
    /// Once set, OnGUI returns at once; nothing in this class clears it.
    /// </summary>
    bool            m_bDisable;
    
    /// <summary>
    /// Read once in Start, so the volume section reflects whether a music player existed at that
    /// point.
    /// </summary>
    bool            m_bHasMusicPlayer;
    GUIContent      m_guiAffectAll;

    // Use this for initialization
    void Start () 
    {
        // Sizes come from a 175 x 75 button: collapsed area 195 x 95, expanded 195 x 700 (75 * 8 +
        // 100).
        m_iButtonW = 175;
        m_iButtonH = 75;
        m_iMinMenuW = m_iButtonW + 20;
        m_iMinMenuH = m_iButtonH + 20;
        m_iMaxMenuW = m_iButtonW + 20;
        m_iMaxMenuH = (m_iButtonH*8+100);
        
        m_iCurrMenuW = m_iMinMenuW;
        m_iCurrMenuH = m_iMinMenuH;

        m_myTransform = transform;

        m_displayFont = Resources.Load("Fonts/Arial") as Font;
        m_guiAffectAll = new GUIContent("Affect All", "Boom!");

        // True only when a GameState exists and reports a music player.
        m_bHasMusicPlayer = !(GetGameState() == null || !GetGameState().HasMusicPlayer());
    }
    
    void OnGUI()
    {
        if (m_bDisable)
            return;

        GUI.skin.font = m_displayFont;
        // TopRight pivot - we draw this box and contents around it
        m_tempRect.Set(Screen.width - m_iCurrMenuW, 0, m_iCurrMenuW, m_iCurrMenuH);
        // Everything below is placed relative to this area, whose right edge is the screen's right
        // edge; on a 1024-wide screen the area starts at x = 829.
        GUILayout.BeginArea(m_tempRect);
		
		// FreshMinMax menu button.
        m_tempRect.Set(0, 0, m_iCurrMenuW, m_iCurrMenuH);
        if (m_bMenuClosed) 
        {
            // In the collapsed state the whole area is one button that expands the menu.
            if (GUI.Button(m_tempRect, "Dev Menu"))
            {
                m_iCurrMenuW = m_iMaxMenuW;
                m_iCurrMenuH = m_iMaxMenuH;

                m_bMenuClosed = false;
                if(GetGameState() != null)
                    GetGameState().MenuClick = true;
            }
        }
        // We're viewing the maximum, lets draw the rest.
        else
        {
            GUI.Box(m_tempRect, "Dev Menu ");

            // First row holds two half-width buttons at y = 75; the left starts at 97 - 87 = 10
            // and the right at 97.
            m_tempRect.Set(m_iCurrMenuW / 2 - m_iButtonW / 2, m_iButtonH , m_iButtonW / 2, m_iButtonH);

            // Camera1 Button.
            IsometricCamera isoCamProp = null;
            if (GetGameState() != null)
                isoCamProp = GetGameState().GetIsometricCamera();
            if (isoCamProp)
            {
                // The label shows the current camera mode, and a click flips
                // CenterOnAllyAndPlayer.
                if (GUI.Button(m_tempRect, new GUIContent(isoCamProp.CenterOnAllyAndPlayer ? "Cam1" : "Cam2", "Tooltip!")))
                {
                    if (GetGameState() != null)
                        GetGameState().MenuClick = true;
                    isoCamProp.CenterOnAllyAndPlayer = !isoCamProp.CenterOnAllyAndPlayer;
                }
            }
            m_tempRect.Set(m_iCurrMenuW / 2, m_iButtonH , m_iButtonW / 2, m_iButtonH);
            // Camera2 Button.
            if (isoCamProp)
            {
                // The label shows whether orbit bounds apply, and a click flips ApplyOrbitBounds.
                if (GUI.Button(m_tempRect, new GUIContent(isoCamProp.ApplyOrbitBounds ? "Bind" : "Free", "Tooltip!")))
                {
                    if (GetGameState() != null)
                        GetGameState().MenuClick = true;
                    isoCamProp.ApplyOrbitBounds = !isoCamProp.ApplyOrbitBounds;
                }
            }

            // Affect All Button.
            int iButtonNum = 2;
            // Row n sits at y = 75n + 10(n - 1), so row 2 is at 160 and row 3 at 245.
            int iGapSize = (iButtonNum-1) * 10;
            m_tempRect.Set(m_iCurrMenuW / 2 - m_iButtonW / 2, (m_iButtonH * iButtonNum) + iGapSize, m_iButtonW, m_iButtonH);

            if (GUI.Button(m_tempRect, m_guiAffectAll))
            {
                if (GetGameState() != null)
                    GetGameState().MenuClick = true;
                // Scans every GameObject in the scene and acts on those tagged Enemy.
                GameObject[] objects = (GameObject[])FindObjectsOfType(typeof(GameObject));

                // affect all enemies with 1 special hit via UI
                foreach (GameObject figure in objects)
                {
                    if (figure.tag == "Enemy")
                    {
                        // The bool from ClickUnit picks the effect: an explosion left in place for
                        // 3.5 s, or a hit effect parented to the enemy so it follows it and
                        // removed after 2.5 s. Enemies without FigureBase get the hit effect.
                        bool isSpecial = figure.GetComponent<FigureBase>() ? figure.GetComponent<FigureBase>().ClickUnit(null) : false;
                        GameObject particle;
                        if (isSpecial)
                        {
                            particle = (GameObject)Instantiate(Resources.Load("Explosions/CFXM_Explosion"), figure.transform.position, Quaternion.LookRotation(m_myTransform.up));
                            Destroy(particle, 3.5f);
                        }
                        else
                        {
                            particle = (GameObject)Instantiate(Resources.Load("Hits/CFXM_Hit_A Red"), figure.transform.position, Quaternion.LookRotation(m_myTransform.up));
                            particle.transform.parent = figure.transform;
                            Destroy(particle, 2.5f);
                        }
                    }
                }
            }

            // Sounds
            iButtonNum++;
            iGapSize = (iButtonNum - 1) * 10;
            m_tempRect.Set(m_iCurrMenuW / 2 - m_iButtonW / 2, (m_iButtonH * iButtonNum) + iGapSize, m_iButtonW, m_iButtonH);

            // Without a music player the volume rows shrink to one "Music off" box.
            if ( !m_bHasMusicPlayer )
            {
                GUI.Box( m_tempRect, "Music off" );
            }
            else
            {
                // Sliders start each frame from the GameState's current volumes, so the GameState
                // stays the source of the values.
                fFXSlider = GetGameState().FxVolume;
                fMusicSlider = GetGameState().MusicVolume;
                m_tempRect.Set( m_iCurrMenuW / 2 - m_iButtonW / 2, (m_iButtonH * iButtonNum) + iGapSize, m_iButtonW, m_iButtonH );
                // Labels show the volume as a truncated whole percent: 0.456 shows 45.
                int iFXSlider = (int)(fFXSlider * 100);
                GUI.Box( m_tempRect, "FX: " + iFXSlider );
                // The slider sits inside the box, 10 px in from each side and 50 px below its top,
                // one third of the button height tall.
                m_tempRect.Set( m_iCurrMenuW / 2 - m_iButtonW / 2 + 10, (m_iButtonH * iButtonNum) + iGapSize + 50, m_iButtonW - 20, m_iButtonH / 3f );
                fFXSlider = GUI.HorizontalSlider( m_tempRect, fFXSlider, 0f, 1f );

                iButtonNum++;
                iGapSize = (iButtonNum - 1) * 10;
                m_tempRect.Set( m_iCurrMenuW / 2 - m_iButtonW / 2, (m_iButtonH * iButtonNum) + iGapSize, m_iButtonW, m_iButtonH );
                int iMusicSlider = (int)(fMusicSlider * 100);
                GUI.Box( m_tempRect, "Music: " + iMusicSlider );
                m_tempRect.Set( m_iCurrMenuW / 2 - m_iButtonW / 2 + 10, (m_iButtonH * iButtonNum) + iGapSize + 50, m_iButtonW - 20, m_iButtonH / 3f );
                fMusicSlider = GUI.HorizontalSlider( m_tempRect, fMusicSlider, 0f, 1f );
                // Flags a menu click only when a slider actually moved.
                if ( GetGameState().FxVolume != fFXSlider || GetGameState().MusicVolume != fMusicSlider )
                {
                    GetGameState().MenuClick = true;
                }

                GetGameState().FxVolume = fFXSlider;
                if ( GetGameState().HasMusicPlayer() )
                    GetGameState().MusicVolume = fMusicSlider;
            }

            // main menu
            iButtonNum++;
            iGapSize = (iButtonNum-1) * 10;
            m_tempRect.Set(m_iCurrMenuW / 2 - m_iButtonW / 2, (m_iButtonH * iButtonNum) + iGapSize, m_iButtonW, m_iButtonH);
            // Clears allies, resets the level and unpauses, then loads the loading scene with
            // MainMenu queued as the next level; nothing happens without a GameState.
            if (GUI.Button(m_tempRect, new GUIContent("Main menu")))
            {
                if (GetGameState() != null)
                {
                    GetGameState().MenuClick = true;
                    GetGameState().ClearAllies();
                    GetGameState().ResetLevel();
                    GetGameState().PauseGame(false, true, 0.3f);
                    GetGameState().NextLevel = "MainMenu";
                    Application.LoadLevel(GetGameState().LoadScreenId);
                }
            }
            
            // Hide Menu.
            iButtonNum++;
            iGapSize = (iButtonNum-1) * 10;
            m_tempRect.Set(m_iCurrMenuW / 2 - m_iButtonW / 2, (m_iButtonH * iButtonNum) + iGapSize, m_iButtonW, m_iButtonH);

            // Restores the collapsed size and state.
            if (GUI.Button(m_tempRect, "Hide"))
            {
                m_iCurrMenuW = m_iMinMenuW;
                m_iCurrMenuH = m_iMinMenuH;
                m_bMenuClosed = true;
                if (GetGameState() != null)
                    GetGameState().MenuClick = true;
            }

            // Disable Dbg Button.
            iButtonNum++;
            iGapSize = (iButtonNum - 1) * 10;
            m_tempRect.Set(m_iCurrMenuW / 2 - m_iButtonW / 2, (m_iButtonH * iButtonNum) + iGapSize, m_iButtonW, m_iButtonH);

            // Turns off the in-game log and the FPS display, and stops this menu from drawing.
            if (GUI.Button(m_tempRect, "Disable Dbg"))
            {
                IngameUI.Instance.LogEnabled = false;

                m_bDisable = true;
                if (FindObjectOfType(typeof(FPSManager)) is FPSManager)
                {
                    FPSManager instance = (FPSManager)FindObjectOfType(typeof(FPSManager));
                    if (instance != null)
                        instance.DisableFPS();
                }
            }
            // Disable Menu Button.
            iButtonNum++;
            iGapSize = (iButtonNum - 1) * 10;
            m_tempRect.Set(m_iCurrMenuW / 2 - m_iButtonW / 2, (m_iButtonH * iButtonNum) + iGapSize, m_iButtonW, m_iButtonH);

            if (GUI.Button(m_tempRect, "Disable Menu"))
            {
                // Disables the UI camera instead of the log, then takes the same FPS and
                // self-disable steps.
                IngameUI.CameraUI.camera.enabled = false;

                m_bDisable = true;
                if (FindObjectOfType(typeof(FPSManager)) is FPSManager)
                {
                    FPSManager instance = (FPSManager)FindObjectOfType(typeof(FPSManager));
                    if (instance != null)
                        instance.DisableFPS();
                }
            }
        }

        GUILayout.EndArea();
    }

    /// <summary>
    /// Cached lookup; while no GameState exists, FindObjectOfType runs again on every call.
    /// </summary>
    GameState GetGameState()
    {
        if (m_gameState == null)
            m_gameState = (GameState)FindObjectOfType(typeof(GameState));
        return m_gameState;
    }

    /// <summary>
    /// Same cached lookup for the Scenario.
    /// </summary>
    Scenario GetScenario()
    {
        if (m_currScenario == null)
            m_currScenario = (Scenario)FindObjectOfType(typeof(Scenario));
        return m_currScenario;
    }
}
