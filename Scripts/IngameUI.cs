/*
 * Runs the in-match HUD. Start stores the single live instance in a static field, and other game
 * code reaches it through Instance to show countdowns and messages, damage floaters, stat panels,
 * off-screen markers, score panels and popups. Opening a menu screen (pause, score, game over,
 * store, figure edit or villain popup) hides every anchor in m_behindMenuAnchors; Resume and
 * closing the villain popup show them again. The countdown labels also serve as the message area,
 * and the text "-1" in the timer label marks them as hidden for Resume and DisplayingMessage.
 * Update waits two frames before the first Resume, then runs the King of the Hill hint timer and
 * the expiry of timed messages.
 */
using UnityEngine;
using System.Collections.Generic;

public class IngameUI : UIBase
{
    // Attributes
    // Instance
    private static IngameUI m_instance;

    // Members
    private GameState m_state;

    // UI
    public UIAnchor     m_floaters;
    public UIFont       m_font;
    public UIPanel      m_bossPopupPanel;
    public UIPanel      m_inventoryPanel;
    public GameObject   m_inventoryItemButton;

    /// <summary>
    /// NewClick and EndPowerQueue send a unit's events to whichever of these two panels has that
    /// unit as its Unit.
    /// </summary>
    public PlayerStatDisplay m_mainStats;
    public PlayerStatDisplay m_allyStats;
    public GameObject   m_playerFloaterPrefab;

    // Timer
    public UILabel      m_countdownTimerDesc;
    public UILabel      m_countdownTimer;
        /// <summary>
        /// Absolute Time.time at which a timed message is hidden, with 0 meaning no timer is
        /// pending. Only DisplayMessage with a positive duration sets it, and Update resets it to 0
        /// once that time has passed.
        /// </summary>
        float           m_countdownExperationTime;

    // KOTH
    public UILabel          m_kothScore;
    public SurvivalProgress m_survivalProgressPanel;

    /// <summary>
    /// Its name also forms the pool key "IngameUI::" plus the name, so renaming the prefab changes
    /// the pool that is used.
    /// </summary>
    public GameObject       m_damageFloater;

    // Camera
    private static Camera     m_camera;
    /// <summary>
    /// Both cameras are static, so other code can read them without the instance. Start sets them:
    /// the UI Camera on this object, and the "3d Camera" child of the parent.
    /// </summary>
    private static GameObject m_modelCamera;

    // Arena
    private ArenaManager m_arena;

    // Figures
    private FigureBase                  m_ally;
    private GameObject[]                m_enemies;

    // Combat Log
    private List<UILabel>               m_logItems;
    public bool                         m_bLogEnabled;

    // Click
    public UIButton m_clickUpButton;
    public UIButton m_clickDownButton;

    // Achievement Alerts
    public UIPanel      m_achievementPanel;
    public GameObject   m_achievementPopup;

    // Figure Manager
    public GameObject       m_figureManagerPrefab;
    /// <summary>
    /// Hide/ShowNonMenuAnchors toggle every entry here. The entry that is the ally stat panel's
    /// object is shown only while an ally unit is set.
    /// </summary>
    public GameObject[]     m_behindMenuAnchors; 

    // Flash effect
    public Texture m_flashTexture;
    /// <summary>
    /// The white widget made by StartFlash, which stays alive until KillFlash destroys it.
    /// </summary>
    protected GameObject m_flash;
    /// <summary>
    /// Stored by OpenEditFigure and read when the flash tween ends.
    /// </summary>
    protected GameObject m_editFigure;

    // Figure Manager focus positions
    protected Vector3 m_vManagerCenterPos;
    protected Vector3 m_vManagerMainPos;
    protected Vector3 m_vManagerAllyPos;
    protected Vector3 m_vManagerOffscreenPos;

    /// <summary>
    /// Selects which of the four offsets SpawnFigureManager uses.
    /// </summary>
    public enum ManagerFocus
    {
        CENTER, MAIN, ALLY, OFF
    }

    // KOTH message
    float m_fLastKOTHTime = -1;
    /// <summary>
    /// The last active state passed to DisplayKOTHScore, so the panel animates only when that state
    /// changes.
    /// </summary>
    bool m_bKOTHActive;
    /// <summary>
    /// Set once the satellite hint has shown, so the hint appears at most once for this component.
    /// </summary>
    bool m_bKOTHMsgBeenDisplayed;

    /// <summary>
    /// Number of Update calls before Resume first runs. With 2, the first Update lowers it to 1 and
    /// the second lowers it to 0 and calls Resume.
    /// </summary>
    int m_iInitCountdown = 2;

    // Inventory Popup
    public GameObject m_inventoryPopupPrefab;
    protected InventoryPopup m_inventoryPopup;

    // Villain popup
    protected UITexture m_villainPopup;
    /// <summary>
    /// While m_villainPopup is non-null, the pause menu and the store refuse to open. The time is
    /// real time, which keeps counting while the game is paused, for the one-second close guard.
    /// </summary>
    protected float m_fVillainPopupTime;

    // Start
    public override void Start()
    {
        // The log list must exist before anything sets LogEnabled to false, which clears it.
        m_logItems = new List<UILabel>();

        m_vManagerCenterPos     = new Vector3(-0.16f, -1.22f, 3.11f);
        m_vManagerOffscreenPos  = new Vector3(-0.16f, -1.22f, 0.0f);
        m_vManagerMainPos       = new Vector3(1.09f, -1.52f, 3.61f);
        m_vManagerAllyPos       = new Vector3(-1.61f, -1.52f, 3.61f);


        // Set up instance
        IngameUI.m_instance = this;

        // Start assumes the parent has a child named "3d Camera"; the figure manager is later
        // placed relative to that child.
        m_camera = GetComponent<Camera>();
        m_modelCamera = transform.parent.FindChild("3d Camera").gameObject;

        m_state = FindObjectOfType(typeof(GameState)) as GameState;

        m_arena = FindObjectOfType(typeof(ArenaManager)) as ArenaManager;

        // Hides both countdown labels and writes the "-1" marker, so Resume will not show them
        // until a real countdown or message arrives.
        DisplayCountdown(-1);

        // The click up/down triangles stay visible only in a Playground arena, and are hidden when
        // no arena is found.
        if ((m_arena == null) || (m_arena.GetArenaType() != ArenaManager.ArenaType.Playground))
        {
            // Disable up/down triangles in this mode
            NGUITools.SetActive(m_clickUpButton.gameObject, false);
            NGUITools.SetActive(m_clickDownButton.gameObject, false);
        }

        // In King of the Hill the hint timer starts now. In both branches the score panel starts
        // hidden; in King of the Hill, Resume later shows it.
        if (m_arena.GetArenaType() == ArenaManager.ArenaType.KingOfTheHill)
        {
            m_fLastKOTHTime = Time.time;
            m_survivalProgressPanel.Disable();
            NGUITools.SetActive(m_kothScore.transform.parent.gameObject, false);
        }
        else
        {
            m_survivalProgressPanel.Hide();

            // Disable the whole thing
            NGUITools.SetActive(m_kothScore.transform.parent.gameObject, false);
        }

        // The popup must exist before OpenInventoryPopup or CloseInventoryPopup can use it.
        SpawnInventoryPopup();

        GameState state = (GameState)FindObjectOfType(typeof(GameState));
        // Each match starts with an empty inventory.
        if ((state != null) && (state.GetInventory() != null))
            state.GetInventory().Clear();

        // Anchors stay hidden until the delayed Resume in Update.
        HideNonMenuAnchors();
    }

    // Awake
    void Awake()
    {
        // Awake runs before Start, so the labels are hidden from the first frame. With a negative
        // time, DisplayCountdown returns before it looks for IngamePause.
        DisplayCountdown(-1);
    }

    // OnDestroy
    void OnDestroy()
    {
        // Lets UpdateInventory skip the redraw once the HUD is gone.
        m_instance = null;
    }

    // Update
    public override void Update()
    {
        // Don't start those inits quite yet
        // Delay to by-pass multi-awake issue
        if (m_iInitCountdown > 0)
        {
            // After reaching 0 the counter stays there, so Resume runs from this block only once.
            m_iInitCountdown--;
            if (m_iInitCountdown == 0)
                Resume();
        }

        // Check if we can show any hints
        if (m_arena.GetArenaType() == ArenaManager.ArenaType.KingOfTheHill)
        {
            // The hint shows between 30 and 40 seconds after the last score update, and only while
            // no countdown label is active. Example: a last update at t=100 shows the hint at
            // t=130 or later; at t=140.x HideMessage runs and the timer stops, whether or not the
            // hint was shown.
            if (m_fLastKOTHTime > -1)
            {
                float fTimeDiff = Time.time - m_fLastKOTHTime;
                if ((fTimeDiff > 40.0f))
                {
                    HideMessage();
                    m_fLastKOTHTime = -1;
                }
                else if (((fTimeDiff >= 30.0f) && (!m_bKOTHMsgBeenDisplayed))
                     && (m_countdownTimerDesc.gameObject.activeSelf == false))
                {
                    DisplayMessage("", "Find and protect the satellite!");
                    m_bKOTHMsgBeenDisplayed = true;
                }
            }
        }
        else
        {
        }

        // Ends a message that DisplayMessage shows for a set time.
        if ((m_countdownExperationTime != 0) && (m_countdownExperationTime < Time.time))
        {
            m_countdownExperationTime = 0;
            HideMessage();
        }
    }

    public void Disable()
    {
        // Deactivates the whole HUD object, children included.
        NGUITools.SetActive(gameObject, false);
    }

    // Loader
    public StatFloater RequestStatFloater(FigureBase unit)
    {
        // Returns null when no floater prefab is assigned.
        return CreateFloater(m_playerFloaterPrefab, unit);
    }

    private StatFloater CreateFloater(GameObject prefab, FigureBase unit)
    {
        if (prefab == null)
        {
            return null;
        }
        // Assumes the prefab has a StatFloater component; the floater follows the unit it is
        // given.
        GameObject go = NGUITools.AddChild(m_floaters.gameObject, prefab);
        StatFloater floater = go.GetComponent<StatFloater>();

        floater.Unit = unit;

        return floater;
    }

    // this goes in a utility class
    private GameObject _AddChild(GameObject parent, GameObject prefab)
    {
        // pool (name uniqueness of pooled resource dependent on name of member "m_damageFloater")
        GameObject go = ResourceManager.RequestPooledResource("IngameUI::" + m_damageFloater.name, Vector3.zero, false);

        // pool creation on first call only for each type
        if (go == null)
        {
            // The first request finds no pool under this key, so the pool is registered from
            // m_damageFloater and the request is made again. Later calls reuse pooled objects.
            ResourceManager.RegisterPool(m_damageFloater, ("IngameUI::" + m_damageFloater.name));
            go = ResourceManager.RequestPooledResource("IngameUI::" + m_damageFloater.name, Vector3.zero, false);
        }

        // Reparents under the floater anchor, resets the local transform and copies the layer, so
        // the UI camera draws the object at the anchor's scale.
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public void CreateDamageFloater(FigureBase target, int iDamage)
    {
        // Turns the target's world position into screen pixels, then into the UI's virtual space,
        // which is 768 units tall and centered on the origin.
        Vector3 viewportSpot = (Camera.main.WorldToScreenPoint(target.transform.position));

        GameObject newFloater = _AddChild(m_floaters.gameObject, m_damageFloater);

        //NOTE: it's necessary to reset the viewportSpot before positioning the floater, for some reason
        viewportSpot.x /= Screen.width;
        viewportSpot.y /= Screen.height;
        viewportSpot.x = viewportSpot.x * (768f * Utils.ScreenRatio()) - (768f * Utils.ScreenRatio() * 0.5f);
        // Example: on a 768-pixel-high screen, pixel y 576 gives 0.75, and 0.75*768-384 = 192. A
        // point at the horizontal center gives x 0, whatever the screen ratio.
        viewportSpot.y = viewportSpot.y * 768f - 384f;

        newFloater.transform.localPosition = viewportSpot;

        UILabel newLabel = newFloater.GetComponentInChildren<UILabel>();
        if (newLabel)
        {
            newLabel.text = (iDamage).ToString();
            // Pooled floaters come back faded to 0, so alpha must be reset on each reuse.
            newLabel.alpha = 1;
        }

        // The floater rises 80 units over 2 seconds while fading to 0. When the move ends,
        // FloaterTweenDone returns it to the pool.
        viewportSpot.y += 80;


        TweenPosition newTween = TweenPosition.Begin(newFloater, 2, viewportSpot);
        newTween.eventReceiver = this.gameObject;
        newTween.callWhenFinished = "FloaterTweenDone";

        TweenAlpha newFade = TweenAlpha.Begin(newFloater, 2, 0);
        newFade.method = UITweener.Method.EaseInOut;
    }

    public void FloaterTweenDone(UITweener tween)
    {
        // Called by name through the tween's eventReceiver when the rise tween finishes.
        ResourceManager.ReturnToPool(tween.gameObject);
    }

    public void UpdatePowerDisplay()
    {
        // The ally panel is optional; only the main panel is always updated.
        m_mainStats.UpdatePowerDisplay();
        if (m_allyStats != null)
        {
            m_allyStats.UpdatePowerDisplay();
        }
    }

    public void NewClick(FigureBase unit, bool bDown = true)
    {
        // A unit that matches neither panel is ignored.
        if (unit == m_mainStats.Unit)
        {
            m_mainStats.NewClick(bDown);
        }
        else if (unit == m_allyStats.Unit)
        {
            m_allyStats.NewClick(bDown);
        }
    }

    // Property - Camera
    public static Camera CameraUI
    {
        get 
        { 
            return m_camera; 
        }
    }

    // Property - Model Camera
    public static GameObject ModelCamera
    {
        get
        {
            return m_modelCamera;
        }
    }

    // Property - Instance
    public static IngameUI Instance
    {
        get
        {
            return m_instance;
        }
    }

    // TestUICollide
    public bool TestUICollide(Vector2 screenPos)
    {
        // Casts from the UI camera, only against layers in its culling mask and only as far as its
        // clip range. A hit means the screen point lies over a UI collider.
        Ray ray = m_camera.ScreenPointToRay(screenPos);
        RaycastHit hit;
        int mask = m_camera.cullingMask;
        float range = m_camera.farClipPlane - m_camera.nearClipPlane;
        bool bDidHit = Physics.Raycast(ray, out hit, range, mask);

        return bDidHit;
    }

    // LogEnabled
	public bool LogEnabled
    {
        set
        {
            // Turning the log off also empties the list of log labels.
            m_bLogEnabled = value;
            if (!m_bLogEnabled)
            {
                m_logItems.Clear();
            }
        }
    }

    // AddCombatLog
    public void AddCombatLog(string sText, Color color)
    {
        AddLogLine(sText, color);
    }

    // AddLogLine
    private void AddLogLine(string sText, Color color)
    {
        // Nothing is added while logging is off.
        if (m_bLogEnabled == false)
        {
            return;
        }
    }

    // PositionLogItems
    private void PositionLogItems()
    {
    }

    // OpenPauseMenu
    public void OpenPauseMenu(GameObject button)
    {
        // Ignored while the villain popup is open, so a pause cannot stack on it.
        if (m_villainPopup != null)
            return;

        HideNonMenuAnchors();
        // The menu screens live in an IngamePause component among this object's children.
        GetComponentInChildren<IngamePause>().CallPauseScreen();
    }

    // OpenScoreScreen
    public void OpenScoreScreen(ArenaManager arena)
    {
        GetComponentInChildren<IngamePause>().CallScoreScreen(arena);
        HideNonMenuAnchors();
    }

    // OpenGameOverScreen
    public void OpenGameOverScreen(bool bVictory)
    {
        GetComponentInChildren<IngamePause>().CallGameOverScreen(bVictory);
        HideNonMenuAnchors();

        // On a win the survival panel is also set to its victory state.
        if (bVictory)
            m_survivalProgressPanel.SetVictory();
    }

    public void OpenStore(StoreItemDetails defaultItem = null)
    {
        // Ignored while the villain popup is open, as with the pause menu.
        if (m_villainPopup != null)
            return;

        GetComponentInChildren<IngamePause>().CallStoreScreen(defaultItem);
        HideNonMenuAnchors();
    }

    // OpenEditFigure
    public void OpenEditFigure(GameObject go)
    {
        // The figure is stored first because the rest happens later: when the flash has grown to
        // scale 2048, its tween calls FinishOpenEditFigure by name.
        m_editFigure = go;

        // start flash
        StartFlash("FinishOpenEditFigure", 2048.0f);
    }

    // FinishOpenEditFigure
    protected void FinishOpenEditFigure()
    {
        IngamePause iPause = GetComponentInChildren<IngamePause>();

        // isAlly[0] is true when the figure has no friendly_ai component, which focuses the
        // manager on MAIN and otherwise on ALLY. The second entry is always false.
        bool[] isAlly = new bool[2] { m_editFigure.GetComponent<friendly_ai>() == null, false };
        if (isAlly[0])
            SpawnFigureManager(ManagerFocus.MAIN);
        else
            SpawnFigureManager(ManagerFocus.ALLY);

        HideNonMenuAnchors();
        iPause.CallChangeFigure(isAlly);

        // close flash
        CloseFlash();
    }

    // StartFlash
    private void StartFlash(string sCallback, float fEndScale)
    {
        // Make an area white, to simulate an explosion
        UITexture flashMap = NGUITools.AddWidget<UITexture>(m_achievementPanel.gameObject);
        // Assigned so the flash is drawn unlit with transparency.
        flashMap.mainTexture = m_flashTexture;
        flashMap.shader = Shader.Find("Unlit/Transparent Colored");
        m_flash = flashMap.gameObject;

        // The flash starts at (-512,-384) and scale 1, and grows to fEndScale over 0.25 seconds.
        // When it finishes, the method named by sCallback is called on this object.
        m_flash.transform.localPosition = new Vector3(-512, -384, 0);
        m_flash.transform.localScale = Vector3.one;

        // Grow the map to fill the screen
        TweenScale map = TweenScale.Begin(m_flash, 0.25f, new Vector3(fEndScale, fEndScale, fEndScale));
        map.eventReceiver = this.gameObject;
        map.callWhenFinished = sCallback;
    }

    // CloseFlash
    private void CloseFlash()
    {
        // Requires a flash from StartFlash. It shrinks to zero over 0.25 seconds, then KillFlash
        // destroys it.
        m_flash.transform.localPosition = new Vector3(-512, -384, 0);

        // Grow the map to fill the screen
        TweenScale map = TweenScale.Begin(m_flash, 0.25f, Vector3.zero);
        map.eventReceiver = this.gameObject;
        map.callWhenFinished = "KillFlash";
    }

    // KillFlash
    private void KillFlash()
    {
        Destroy(m_flash);
    }

    // OpenMainBuild
    public void OpenMainBuild(GameObject button)
    {
        // Pairs with CloseMainBuild: pause and expand here, resume and contract there. The ally
        // pair works the same way.
        GetComponentInChildren<IngamePause>().CallPause();
        m_mainStats.Expand();
    }

    // CloseMainBuild
    public void CloseMainBuild(GameObject button)
    {
        GetComponentInChildren<IngamePause>().ResumeGame();
        m_mainStats.Contract();
    }

    // OpenAllyBuild
    public void OpenAllyBuild(GameObject button)
    {
        GetComponentInChildren<IngamePause>().CallPause();
        m_allyStats.Expand();
    }

    // CloseAllyBuild
    public void CloseAllyBuild(GameObject button)
    {
        GetComponentInChildren<IngamePause>().ResumeGame();
        m_allyStats.Contract();
    }

    // Resume
    public void Resume()
    {
        // The countdown labels come back only if they were not hidden with the "-1" marker.
        // HideMessage clears the text to "", so labels it hid are reactivated here with empty
        // text.
        if (m_countdownTimer.text != "-1")
        {
            NGUITools.SetActive(m_countdownTimerDesc.gameObject, true);
            NGUITools.SetActive(m_countdownTimer.gameObject,     true);
        }

        // Returning to play destroys the figure manager and shows the anchors that the menus hid.
        HideFigureManager();
        ShowNonMenuAnchors();

        // In King of the Hill the score panel is shown; in other modes the survival panel is
        // hidden.
        if (m_arena.GetArenaType() == ArenaManager.ArenaType.KingOfTheHill)
        {
            NGUITools.SetActive(m_kothScore.transform.parent.gameObject, true);
        }
        else
        {
            m_survivalProgressPanel.Hide();
        }
    }

    // HideNonMenuAnchors
    private void HideNonMenuAnchors()
    {
        foreach (GameObject anchor in m_behindMenuAnchors)
            anchor.SetActive(false);
    }

    // ShowNonMenuAnchors
    private void ShowNonMenuAnchors()
    {
        foreach (GameObject anchor in m_behindMenuAnchors)
        {
            // The ally panel appears only when an ally unit is set, so games without an ally keep
            // it hidden.
            if (anchor == m_allyStats.gameObject)
            {
                if (m_allyStats.Unit != null)
                    anchor.SetActive(true);
            }
            else
            {
                anchor.SetActive(true);
            }
        }
    }

    // DisplayCountdown
    public void DisplayCountdown(int iTime, string sDesc = "", string sZero = "FIGHT!")
    {
        // A negative time, or any open IngamePause screen, hides both labels and writes the "-1"
        // marker. Examples: (3, "Wave") shows "3" over "Wave"; (0) shows "FIGHT!", or sZero if one
        // is given.
        if ((iTime < 0) || (GetComponentInChildren<IngamePause>().HasScreen()))
        {
            m_countdownTimer.text = "-1";

            NGUITools.SetActive(m_countdownTimer.gameObject,     false);
            NGUITools.SetActive(m_countdownTimerDesc.gameObject, false);
            return;
        }

        NGUITools.SetActive(m_countdownTimer.gameObject,     true);
        NGUITools.SetActive(m_countdownTimerDesc.gameObject, true);
        m_countdownTimerDesc.text = sDesc;

        if (iTime == 0)
        {
            m_countdownTimer.text = sZero;
        }
        else
        {
            m_countdownTimer.text = (iTime).ToString();
        }
    }

    // DisplayMessage
    public void DisplayMessage(string sTop, string sBottom, float fHowLongToDisplay = 0)
    {
        // Uses the countdown labels, with sTop in the timer label and sBottom in the description
        // label. A duration of 0 leaves any pending expiry time unchanged.
        NGUITools.SetActive(m_countdownTimer.gameObject,     true);
        NGUITools.SetActive(m_countdownTimerDesc.gameObject, true);

        m_countdownTimer.text = sTop;
        m_countdownTimerDesc.text = sBottom;

        if (fHowLongToDisplay > 0)
        {
            // Save the time when it's appropriate to take it down
            m_countdownExperationTime = fHowLongToDisplay + Time.time;
        }
    }

    // HideMessage
    public void HideMessage()
    {
        NGUITools.SetActive(m_countdownTimer.gameObject,     false);
        NGUITools.SetActive(m_countdownTimerDesc.gameObject, false);

        // Clears the text to "", not "-1", so DisplayingMessage and Resume treat the labels as not
        // hidden.
        m_countdownTimer.text = "";
    }

    // DisplayingMessage
    public bool DisplayingMessage()
    {
        // hiding it uses -1 to signify the hide
        return ((m_countdownExperationTime != 0) && (m_countdownTimer.text != "-1"));
    }

    // DisplayKOTHScore
    public void DisplayKOTHScore(int iScore, bool bActive)
    {
        // A negative score keeps the current text, which lets a caller change only the active
        // state.
        Transform kothPanel = m_kothScore.transform.parent;

        if (iScore > -1)
        {
            m_kothScore.text = (iScore).ToString();
        }

        // If 30 seconds or more have passed since the last update, the countdown labels are
        // hidden. Setting the time afterwards restarts the hint timer, so frequent updates keep
        // the satellite hint from appearing.
        if ((Time.time - m_fLastKOTHTime) >= 30)
        {
            DisplayCountdown(-1, "");
        }

        m_fLastKOTHTime = Time.time;

        // Check if we have needs to be animated
        if (m_bKOTHActive == bActive)
        {
            // Nothing changed
            return;
        }

        // Set the state change:
        TweenScale scale;
        // Becoming active grows the panel to 1.2 over 0.5 seconds with green text. Becoming
        // inactive stops any scale tween, snaps the scale back to 1 and turns the text red.
        if (bActive)
        {
            scale = TweenScale.Begin(kothPanel.gameObject, 0.5f, new Vector3(1.2f, 1.2f, 1.2f));

            m_kothScore.color = Color.green;
        }
        else
        {
            scale = kothPanel.GetComponent<TweenScale>();
            if (scale != null)
            {
                scale.enabled = false;
            }

            kothPanel.localScale = Vector3.one;

            m_kothScore.color = Color.red;
        }

        m_bKOTHActive = bActive;
    }

    // IsKOTHActive
    public bool IsKOTHActive()
    {
        return m_bKOTHActive;
    }

    // SetPlayer
    public void SetPlayer(FigureBase player)
    {
        // Setting the unit decides which events NewClick and EndPowerQueue send to this panel.
        m_mainStats.Unit = player;
    }

    // SetAlly
    public void SetAlly(FigureBase ally)
    {
        m_allyStats.Unit = ally;
    }

    // ClickMain
    public void ClickMain(GameObject button)
    {
        // The up triangle changes the click by +1 and the down triangle by -1, for the player and
        // for the ally if one exists.
        if (button == m_clickUpButton.gameObject)
        {
            m_state.PlayerChar.GetComponent<FigureBase>().ChangeClick(1);
            if (m_state.AllyChar != null)
            {
                m_state.AllyChar.GetComponent<FigureBase>().ChangeClick(1);
            }
        }
        else if (button == m_clickDownButton.gameObject)
        {
            m_state.PlayerChar.GetComponent<FigureBase>().ChangeClick(-1);
            if (m_state.AllyChar != null)
            {
                m_state.AllyChar.GetComponent<FigureBase>().ChangeClick(-1);
            }
        }
    }

    // SpawnFigureManager
    public void SpawnFigureManager( ManagerFocus focus = ManagerFocus.CENTER )
    {
        // Reuses and reactivates an existing manager. Otherwise it turns off preloading, creates
        // one from the prefab, matches the model camera parent's rotation, scales it to 0.68 and
        // marks it as in-game.
        GameObject obj;
        if (FigureManager.Instance != null)
        {
            FigureManager.Instance.gameObject.SetActive(true);
            obj = FigureManager.Instance.gameObject;
        }
        else
        {
            FigureManager.AllowPreload = false;
            obj = (GameObject)GameObject.Instantiate(m_figureManagerPrefab);
            obj.transform.rotation = m_modelCamera.transform.parent.transform.rotation;
            obj.transform.localScale = new Vector3(0.68f, 0.68f, 0.68f);
            FigureManager.IsInGame = true;
        }

        // Places the manager at the chosen offset, converted from the model camera's local space.
        switch (focus)
        {
            case ManagerFocus.CENTER:
                obj.transform.position = m_modelCamera.transform.TransformPoint(m_vManagerCenterPos);
                break;
            case ManagerFocus.MAIN:
                obj.transform.position = m_modelCamera.transform.TransformPoint(m_vManagerMainPos);
                break;
            case ManagerFocus.ALLY:
                obj.transform.position = m_modelCamera.transform.TransformPoint(m_vManagerAllyPos);
                break;
            case ManagerFocus.OFF:
                obj.transform.position = m_modelCamera.transform.TransformPoint(m_vManagerOffscreenPos);
                break;
        }
    }

    // HideFigureManager
    public void HideFigureManager()
    {
        // Preloading is allowed again before the manager is destroyed, since SpawnFigureManager
        // turned it off.
        FigureManager.AllowPreload = true;
        if (FigureManager.Instance != null)
        {
            Destroy(FigureManager.Instance.gameObject);
        }
    }

    // CameraCenterManager
    public void CameraCenterManager()
    {
        // These three moves require a manager to exist, as set up by SpawnFigureManager.
        FigureManager.Instance.gameObject.transform.position = m_modelCamera.transform.TransformPoint(m_vManagerCenterPos);
    }

    // CameraCenterMain
    public void CameraCenterMain()
    {
        FigureManager.Instance.gameObject.transform.position = m_modelCamera.transform.TransformPoint(m_vManagerMainPos);
    }

    // CameraCenterAlly
    public void CameraCenterAlly()
    {
        FigureManager.Instance.gameObject.transform.position = m_modelCamera.transform.TransformPoint(m_vManagerAllyPos);
    }

    // EndPowerQueue
    public void EndPowerQueue(FigureBase unit, PowerBase power)
    {
        // Same routing as NewClick: only the panel whose Unit matches stops the queued power.
        if (unit == m_mainStats.Unit)
        {
            m_mainStats.StopQueued(power);
        }
        else if (unit == m_allyStats.Unit)
        {
            m_allyStats.StopQueued(power);
        }
    }

    // SpawnOffScreenMarker
    public GameObject SpawnOffScreenMarker(string sSpriteName, string sCompound = null)
    {
        // Temporarily, we'll add it to the stat floater, but a whole marker system can easily be imagined
        GameObject newThing = NGUITools.AddChild(m_floaters.gameObject);
        // Markers use sprites from the "UI Atlas Master" atlas.
        UIAtlas atlas = AtlasManager.GetAtlas( "UI Atlas Master" );
        if( atlas == null )
            return null;
        UISprite sprite = NGUITools.AddSprite(newThing, atlas, sSpriteName);
        // NGUI sizes widgets through localScale, so the scale is set to the sprite's outer pixel
        // size.
        sprite.transform.localScale = new Vector3(sprite.GetAtlasSprite().outer.width, sprite.GetAtlasSprite().outer.height, 1);
        sprite.pivot = UIWidget.Pivot.Top;
        // The name is made after the child is added, so the count includes this marker.
        newThing.name = "marker_" + m_floaters.transform.childCount + "_" + sSpriteName;

        // A compound marker adds a second sprite and a CompoundMarker that holds both: the first
        // sprite as the rotating part and the second as the static part.
        if (sCompound != null && sCompound.Length > 0)
        {
            UISprite otherPart = NGUITools.AddSprite(newThing, AtlasManager.GetAtlas("UI Atlas Master"), sCompound);
            CompoundMarker marker = newThing.AddComponent<CompoundMarker>();
            marker.m_rotationSprite = sprite;
            marker.m_staticSprite = otherPart;
        }

        return newThing;
    }

    // PositionOffScreenMarker
    public void PositionOffScreenMarker( GameObject marker, Vector3 viewport)
    {
        // Maps a viewport point (0 to 1 on each axis) into the centered virtual space 768 units
        // tall. Example: (1,1) becomes (width/2, 384) and (0.5,0.5) becomes the origin.
        float width = 768 * (Utils.ScreenRatio());
        viewport -= new Vector3(0.5f, 0.5f, 0);
        viewport.x *= width;
        viewport.y *= 768;
        viewport.z = 0;
        marker.transform.localPosition = viewport;
    }

    // RemoveOffScreenMarker
    public void RemoveOffScreenMarker( GameObject marker )
    {
        Destroy(marker);
    }

    // ShowScore
    public void ShowScore()
    {
        // Survival enables and shows the progress panel; every other arena shows the King of the
        // Hill score panel.
        if (m_arena.GetArenaType() == ArenaManager.ArenaType.Survival)
        {
            m_survivalProgressPanel.Enable();
            m_survivalProgressPanel.Show();
        }
        else
        {
            NGUITools.SetActive(m_kothScore.transform.parent.gameObject, true);
        }
    }

    // HideScore
    public void HideScore()
    {
        if (m_arena.GetArenaType() == ArenaManager.ArenaType.Survival)
        {
            m_survivalProgressPanel.Hide();
        }
        else
        {
            NGUITools.SetActive(m_kothScore.transform.parent.gameObject, false);
        }
    }

    // ForceFullProgress
    public void ForceFullProgress()
    {
        // Has no effect outside Survival.
        if (m_arena.GetArenaType() == ArenaManager.ArenaType.Survival)
        {
            m_survivalProgressPanel.SetFull();
        }
    }

    // ShowVillainPopup
    public void ShowVillainPopup(string sId, GameObject boss = null)
    {
        GameState state = (GameState)FindObjectOfType(typeof(GameState));
        if (state != null)
        {
            // Pauses the game but still allows movement.
            state.PauseGame(true, false, 0.15f);
            state.MovementWhilePaused = true;
        }

        // The texture loads from the HD or SD folder, keyed by sId, only when no popup exists; a
        // second call while one is open keeps the existing image.
        if (m_villainPopup == null)
        {
            // create
            m_villainPopup = NGUITools.AddWidget<UITexture>(m_bossPopupPanel.gameObject);
            m_villainPopup.mainTexture = Resources.Load("Villain Popups/" + (AtlasManager.UseHD() ? "HD/" : "SD/") + sId) as Texture;
            m_villainPopup.shader = Shader.Find("Unlit/Transparent Colored");
        }

        // Starts the one-second guard in CloseVillainPopup.
        m_fVillainPopupTime = Time.realtimeSinceStartup;

        // set scale, position, clickevent, fadeout
        m_villainPopup.transform.localScale = new Vector3(600, 230);
        // Placed 175 units above center. The collider and UIButtonMessage make a tap call
        // CloseVillainPopup.
        m_villainPopup.transform.localPosition = new Vector3(0, 175, 0);
        NGUITools.AddWidgetCollider(m_villainPopup.gameObject);
        UIButtonMessage btn = m_villainPopup.gameObject.AddComponent<UIButtonMessage>();
        btn.functionName = "CloseVillainPopup";
        btn.target = gameObject;
        // Fades out over 1 second after a 5-second delay, ignoring time scale because the game is
        // paused. Its end calls CloseVillainPopup, so the popup closes by itself after about 6
        // seconds.
        TweenAlpha tween = TweenAlpha.Begin(m_villainPopup.gameObject, 1, 0);
        tween.ignoreTimeScale = true;
        tween.delay = 5;
        tween.eventReceiver = this.gameObject;
        tween.callWhenFinished = "CloseVillainPopup";

        // hide 3D objects
        HideNonMenuAnchors();     
        // Paired with FadeIn when the popup closes.
        GetComponentInChildren<IngamePause>().FadeOut();
    }

    // CloseVillainPopup
    protected void CloseVillainPopup()
    {
        // dont close it too soon (for those accidental taps that arent supposed to register)
        if (Time.realtimeSinceStartup - m_fVillainPopupTime < 1)
            return;

        // destroy villain popup 
        Destroy(m_villainPopup.gameObject);
        // Clearing the field lets the pause menu and the store open again.
        m_villainPopup = null;

        // resume game
        ((GameState)FindObjectOfType(typeof(GameState))).PauseGame(false, false, 0.3f);

        // show 3D objects
        ShowNonMenuAnchors();      

        // Undoes the FadeOut from ShowVillainPopup.
        GetComponentInChildren<IngamePause>().FadeIn();
    }

    // UpdateInventory
    public static void UpdateInventory()
    {
        // A match set up or resumed from the menu has no HUD yet to redraw.
        if (Instance != null)
            Instance.RedoInventory();
    }

    // RedoInventory
    protected void RedoInventory()
    {
    }

    protected void SpawnInventoryPopup()
    {
        // Placed beside the countdown labels, 768 units below center, one virtual screen height,
        // until Open is called.
        m_inventoryPopup = NGUITools.AddChild(m_countdownTimer.transform.parent.gameObject, m_inventoryPopupPrefab).GetComponent<InventoryPopup>();
        m_inventoryPopup.transform.localPosition = new Vector3(0, -768.0f, -10.0f);
    }

    public void OpenInventoryPopup()
    {
        // The popup is activated first so that Open runs on an active object.
        NGUITools.SetActive(m_inventoryPopup.gameObject, true);
        m_inventoryPopup.Open();
    }

    protected void CloseInventoryPopup()
    {
        m_inventoryPopup.Close();
    }

    // AchievementCompleted
    public void AchievementCompleted(AchievementBase achievement)
    {
    }

    // ObjectiveCompleted
    public void ObjectiveCompleted(ObjectiveDesc desc)
    {
        // The alert prefab is loaded on each call. A missing prefab, a failed instance or a
        // missing ObjectiveAlert component each ends the call without an alert.
        GameObject alertObj = Resources.Load("UI Prefabs/Ingame/Objective Alert") as GameObject;
        if (alertObj == null)
            return;

        alertObj = NGUITools.AddChild(m_achievementPanel.gameObject, alertObj);
        if (alertObj == null)
            return;

        ObjectiveAlert alert = alertObj.GetComponent<ObjectiveAlert>();
        if (alert == null)
            return;

        alert.SetObjective(desc, true);
    }
}
