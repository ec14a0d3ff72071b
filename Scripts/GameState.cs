/*
 * Keeps the session-wide game state in one component: chosen hero and ally names, the spawned
 * player and team, difficulty, pause and time scale, turn order, inventory and a cached camera.
 * LoadPlayer and then LoadAllies spawn prefabs from the Resources folders at friendly start
 * markers, which are found once per level and handed out one at a time. Pausing saves the current
 * time scale in m_fOrigTimeScale so unpausing can restore it. In turn-based mode, callers claim
 * integer tickets and the current ticket cycles through them as each turn completes. ResetLevel
 * and ResetGamestate clear the per-level parts so the next level can load again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// singleton to hold the current gameState 
public class GameState : MonoBehaviour {
	public enum Difficulty {ROOKIE, EXPERIENCED, VETERAN};
	/// <summary>
	/// Passed as bTogglePauseUnity, so the pause slows time instead of stopping it.
	/// </summary>
	private const bool DONT_PAUSE_UNITY = false;	// check this script pauses game on its own
	public bool m_debug = false;

    /// <summary>
    /// Upper bound on stored ally names; the AllyName setter drops the oldest name once the count
    /// goes over it.
    /// </summary>
    public int m_iMaxAllies = 1;
	public string m_LoadScreenName = "LoadScreen";
	
	private bool m_bAutoAttack = true;
	private bool m_bIsGamePaused;
	
	private string m_sCurrChar = "Ironman_ta";
	/// <summary>
	/// Ally prefab names in the order they were set, read back one per AllyName get.
	/// </summary>
	private LinkedList<string> m_sAllies = new LinkedList<string>();
	/// <summary>
	/// Read cursor into m_sAllies; ResetLevel moves it back to the first name.
	/// </summary>
	private LinkedListNode<string> m_allyNameNode;
	
	private Scenario m_currScenario;

	private AchievementMgr m_pAchievementMgr = null;
	
	// objectives
	public bool m_bHasHinderingTerrain = false;
	
	// difficulty setting
	public GameState.Difficulty m_difficulty = GameState.Difficulty.ROOKIE;
	
	// characters
	private int m_iPlayerFigIndex = -1, m_iAllyFigIndex = -1;
	private int m_iInventoryItemIndex = -1;
	private GameObject m_player;
	private player_ai m_sPlayerAI = null;
	private int m_iTeamSize = 0;
	/// <summary>
	/// Cursor into m_playerTeam for NextTeammate; it stays null until the first AddTeammate.
	/// </summary>
	private LinkedListNode<GameObject> m_allyNode;
	private LinkedList<GameObject> m_playerTeam = new LinkedList<GameObject>();
	private FigureInfo m_playerInfo, m_allyInfo;
	// Helper variables for loading of characters and starting locations
	private FriendlyStart[] m_friendlyStartLocs;
	private FriendlyStart m_playerStart;
	private int m_iAllyIndex;

	private bool m_bWasMenuClick;
	
	// Character Paths
    public string m_sHeroPath = "Figures/Heroes/";
    public string m_sAllyPath = "Figures/Allies/";
	
	// Taking turns
	private volatile LinkedListNode<int> m_ticketNode;
	private volatile LinkedList<int> m_tickets = new LinkedList<int>();
	private bool m_bIsTurnbased;
	/// <summary>
	/// Next id to try when claiming a ticket.
	/// </summary>
	private int m_iTicketCount;
	private GUIText m_turnDisplay;
	private string m_sNextLevel;
	/// <summary>
	/// Time scale saved at pause; zero means nothing is saved, so a second pause does not overwrite
	/// the first saved value.
	/// </summary>
	private float m_fOrigTimeScale;

	// Hurt screen flash
	private GameObject m_goHurt;
	/// <summary>
	/// Raised by each FlashWhenHit call so older flashes can see they have been superseded.
	/// </summary>
	private int m_iHurtTicket;
	
	// Window positions
	private GameObject m_whoseCamera;
	private IsometricCamera m_isometricCamera;

	private bool m_bMovementWhilePaused = false;
	
	// item inventory
	private List<InventoryItem> m_inventory = null;
	
	// victory/defeat sounds
	private bool m_bPlayerVictory = false;
	public string m_sDefeatMusic = "Sounds/ambient/fx_sound_defeat_music";
	
	// save game support
	private bool m_bIsSaveGame = false;
	private GameSaveManager m_gameSaveMan = null;

	void Awake()
	{
		Time.timeScale = 1;	// Make sure everthing is running when the level is loading.
        // Make sure the phone doesn't sleep or lock when we only have a few seconds between turns/hits
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
	}
	
	// Pause functionality
	public bool IsPaused( )
	{
		return m_bIsGamePaused;
	}
	
	public bool MovementWhilePaused
	{
		get { return m_bMovementWhilePaused; }
		set { m_bMovementWhilePaused = value; }
	}
	
	/// <summary>
	/// With bTogglePauseUnity, time stops fully; otherwise time is slowed to fTimeScale of its
	/// saved value, e.g. 1 × 0.3 = 0.3. The screen may sleep only while paused. MovementWhilePaused
	/// is cleared on every call.
	/// </summary>
	public void PauseGame( bool bValue, bool bTogglePauseUnity = true, float fTimeScale = 0.3f)
	{
		m_bIsGamePaused = bValue;
		m_bMovementWhilePaused = false;
		if( !m_bIsGamePaused ) {
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
		}
        else {
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
		if( bTogglePauseUnity ) {
			PauseUnityToggle();
		}
		else if( m_bIsGamePaused ) {
			// Only the first pause saves and scales, so repeated pauses do not compound the
			// slowdown (0.3 × 0.3).
			if( m_fOrigTimeScale == 0.0f ) {
				m_fOrigTimeScale = Time.timeScale;
				Time.timeScale = m_fOrigTimeScale * fTimeScale;
			}
		}
		else if( m_fOrigTimeScale != 0.0f ) {
			Time.timeScale = m_fOrigTimeScale;
			m_fOrigTimeScale = 0.0f;
		}
	}

	/// <summary>
	/// Resuming restores the saved scale and zeroes it. A resume with nothing saved leaves the time
	/// scale as it is.
	/// </summary>
	private void PauseUnityToggle()							// pause the game in unity
	{
		if (m_bIsGamePaused)
		{
			if( m_fOrigTimeScale == 0.0f ) {
				m_fOrigTimeScale = Time.timeScale;
			}
			Time.timeScale = 0;
		}
		else
		{
			if( m_fOrigTimeScale != 0.0f ) {
				Time.timeScale = m_fOrigTimeScale;
			}
			m_fOrigTimeScale = 0.0f;
		}
	}
	
	public void ResetGamestate()
	{
		AllyInfo = null;
		m_iAllyIndex = 0;
		m_friendlyStartLocs = null; 
	}
	
	// Sound Manager
	public bool HasMusicPlayer() { return SoundManager.Instance != null && SoundManager.Instance.HasMusicPlayer(); }
	
	public float MusicVolume { 
		get { return SoundManager.Instance.MusicVolume; }
		set { SoundManager.Instance.MusicVolume = value; }
	}
	
	public float FxVolume { 
		get { return SoundManager.Instance.FxVolume; }
		set { SoundManager.Instance.FxVolume = value; }
	}
	
	// click detector to abort loading
	public bool MenuClick {
		get { return m_bWasMenuClick;}
		set { m_bWasMenuClick = value;}
		}
	public string NextLevel {
		get { return m_sNextLevel;}
		set { m_sNextLevel = value;}
		}
	public Scenario CurrentScenario
	{
		get { return m_currScenario; }
		set { m_currScenario = value; }
	}
	public Difficulty ScenarioDifficulty 
	{
		get { return m_difficulty; }
		set { m_difficulty = value; }
	}
	
	/// <summary>
	/// ROOKIE gives 20, EXPERIENCED 40 and VETERAN 60; the starting 1 is left only for a value
	/// outside the three named ones.
	/// </summary>
	public int DifficultyModifier
	{
		get {
			int iModifier = 1;
			switch( m_difficulty ) {
				case Difficulty.ROOKIE :
					iModifier = 20;
					break;
				case Difficulty.EXPERIENCED :
					iModifier = 40;
					break;
				case Difficulty.VETERAN :
					iModifier = 60;
					break;
			}
			return iModifier;
		}
	}
	
	// Level Loading Screens
	public string LoadScreenId {
		get { return m_LoadScreenName;}
		set { m_LoadScreenName = value;}
		}
	
	// objectives
	public bool HasHinderingTerrain {
		get { return m_bHasHinderingTerrain;}
		set { m_bHasHinderingTerrain = value;}
		}
	
	// Characters
	public GameObject PlayerChar {
		
		get { 
			
			// Assigns through the setter so the player_ai reference and debug flag are cached
			// along with the object.
			if( m_player == null ) {
				PlayerChar = GameObject.FindWithTag("Player");	// forcefully this should never be null
			}
			return m_player;}
		
		set { 
			m_player = value;
			
			// The player's m_debug value is copied here, and later debug logging in this class
			// checks it.
			if(m_player) {
				m_sPlayerAI = m_player.GetComponent<player_ai>();
				if(m_sPlayerAI == null) {
					Debug.Log("Failed to find player_ai script attached to playable character " + m_player.name);
				}
				else {
					m_debug = m_sPlayerAI.m_debug;
				}
			}
	}}
	
	public player_ai GetPlayerAI()
	{
		return m_sPlayerAI;
	}
	
	public GameObject AllyChar { 
		get { return m_playerTeam.Count > 0 ? ( m_playerTeam.First.Value ) : null;}
	}
	
	public LinkedList<GameObject> GetAllies() { 
		return m_playerTeam;
	}
	
	public string PlayerCharName {
		get { return m_sCurrChar; }
		set { m_sCurrChar = value; }
	}

	public int PlayerFigIndex {
		get { return m_iPlayerFigIndex; }
		set { m_iPlayerFigIndex = value; }
	}
	public int AllyFigIndex {
		get { return m_iAllyFigIndex; }
		set { m_iAllyFigIndex = value; }
	}
	public int InventoryItemIndex {
		get { return m_iInventoryItemIndex; }
		set { m_iInventoryItemIndex = value; }
	}
	
	/// <summary>
	/// Returns false without doing anything once the player has already won, so a KO after victory
	/// is not treated as defeat. Otherwise it runs the defeat sequence in order: slowdown, music,
	/// arena and achievement shutdown, objectives, game-over screen, stats and save reset. An
	/// ArenaManager must be present in the scene.
	/// </summary>
	public bool HandlePlayerKO()
	{
		ArenaManager arenaMan = (ArenaManager)FindObjectOfType(typeof(ArenaManager));
		if( IsPlayerVictory ) {
			return false;
		}
		
		PauseGame(true, DONT_PAUSE_UNITY, 0.3f);
		
		Utils.PlayEffect( m_sDefeatMusic, Vector3.zero, false );
		arenaMan.PlayerDefeat();
		
		arenaMan.AchievementManager.EndGameSession();
		ObjectiveManager.EndSession(arenaMan.m_arenaType == ArenaManager.ArenaType.KingOfTheHill);

		IngameUI.Instance.OpenGameOverScreen(false);
		
		IsPlayerVictory = false;
		
		// track stats
		StatTracker.ReportGameOver(StatTracker.GameEndCondition.PLAYER_DEFEAT);

		// reset save if we died
		GameSaveManager gameSaveMan  = (GameSaveManager)FindObjectOfType(typeof(GameSaveManager));
		if( gameSaveMan != null ) {
			gameSaveMan.ClearSaveGame();
		}
		
		return true;
	}
	
	public void HandlePlayerDeathAnimationFinished() {
	}
	
	/// <summary>
	/// Each get advances the cursor and returns the next stored name, or null once the names run
	/// out. While m_allyNode is null, for example right after ClearTeam, the read starts again from
	/// the first name.
	/// </summary>
	public string AllyName{ 
		get { 
			if( m_allyNode == null) {
				m_allyNameNode = m_sAllies.First; 	// first call
			}
			else {
				m_allyNameNode = m_allyNameNode.Next;
			}
			if( m_allyNameNode != null ) {
				return m_allyNameNode.Value;
			}
			return null;
		}
		// With m_iMaxAllies 1, setting "a" and then "b" leaves only "b".
		set{m_sAllies.AddLast(value);
			if (m_sAllies.Count > m_iMaxAllies) {
				m_sAllies.RemoveFirst();
			}
		}
	}
	
	public void ClearAllies() { 
		m_allyNameNode = null;
		m_sAllies.Clear(); 
	}
	
	/// <summary>
	/// The first teammate added becomes the NextTeammate cursor. m_iTeamSize is counted separately
	/// from the list and reset only by ClearTeam.
	/// </summary>
	public void AddTeammate (GameObject gameObject )
	{
		m_playerTeam.AddLast(gameObject);
		if( m_iTeamSize == 0) {
			m_allyNode = m_playerTeam.First;
		}
		m_iTeamSize ++;
	}	
	
	public void RemoveTeammate ()
	{
	}
	
	public int TeamSize {
		get {return m_iTeamSize;}
	}
	
	/// <summary>
	/// Cycles through the team, wrapping from last to first; AddTeammate must have run first so the
	/// cursor is not null.
	/// </summary>
	public GameObject NextTeammate() {
		m_allyNode = m_allyNode.Next;
		if( m_allyNode == null) {
			m_allyNode = m_playerTeam.First;
		}
		return m_allyNode.Value;
	}
	
	public void ClearTeam() {
		m_iTeamSize = 0;
		m_allyNode = null;
		m_playerTeam.Clear();
	}
	
	public FigureInfo PlayerInfo {
		
		get { return m_playerInfo;}
		set { m_playerInfo = value;}
	}
	
	public FigureInfo AllyInfo {
		
		get { return m_allyInfo;}
		set { m_allyInfo = value;}
	}
	
	/// <summary>
	/// Outside turn-based mode every gesture is allowed; otherwise only while the player's ticket
	/// holds the turn.
	/// </summary>
	public bool IsGestureAllowed() {
		return !IsTurnBased || WhoseTurn == m_sPlayerAI.TurnTicket;
	}
	
	/// <summary>
	/// Skips ids still held. E.g. with {0,2} held and the count lowered to 2 by RemoveTicket(1),
	/// the loop moves past 2, claims 3 and leaves the count at 4. The first ticket in an empty list
	/// becomes the current turn. Returns -1 when not turn-based.
	/// </summary>
	public int ClaimNextAvailableTicket() {
		if( !IsTurnBased ) {
			return -1;
		}
		while( m_tickets.Contains( m_iTicketCount ) ) {
			m_iTicketCount++;
		}
		m_tickets.AddLast( m_iTicketCount );
		if( m_tickets.Count == 1 ) {
			m_ticketNode = m_tickets.First;
		}
		m_iTicketCount++;
		return m_iTicketCount - 1;
		}
	
	// caller's turn is complete
	public void TurnCompleteForTicket(int iTicketId) {
		// Ignored unless the caller holds the current turn. Advancing wraps to the first ticket.
		// GetTurnDisplay must already have created m_turnDisplay.
		if( IsTurnBased && m_ticketNode.Value == iTicketId ) {
			m_ticketNode = m_ticketNode.Next;
			if( m_ticketNode == null) {
				m_ticketNode = m_tickets.First;
			}
			m_turnDisplay.text = "Whose turn: " + m_ticketNode.Value;
			if( m_debug ) {
				Debug.Log("TurnCompleteForTicket:" + iTicketId);
			}
		}
	}
	public int WhoseTurn {
		get {
			return IsTurnBased ? m_ticketNode.Value : 0;
		}
	}
	
	public void RemoveTicket(int iTicketId) {
		if( !IsTurnBased ) {
			return;
		}
		// Passes the turn on before removal so m_ticketNode does not stay on the removed entry.
		if( m_ticketNode.Value == iTicketId ) {
			TurnCompleteForTicket(iTicketId);
		}
		// Lowering the count lets the next claim reuse an id; ids still in the list are skipped
		// when claiming.
		m_iTicketCount--;
		m_tickets.Remove(iTicketId);
	}
	
	/// <summary>
	/// Resets achievements, victory, tickets, pause, start markers and the ally cursor. The team
	/// list and the player object are left unchanged.
	/// </summary>
	public void ResetLevel() {
		// reset achievements
		if( m_pAchievementMgr == null ) {
			m_pAchievementMgr = (AchievementMgr)FindObjectOfType(typeof(AchievementMgr));
		}
		if( m_pAchievementMgr ) {
			m_pAchievementMgr.ResetMatchAchievements();
		}
		// reset victory
		IsPlayerVictory = false;
		// turn based stuff
		m_tickets.Clear();
		m_iTicketCount = 0;
		
		// Only resumes timing if paused; this also clears the paused flag.
		if( m_bIsGamePaused ) {
			PauseGame(false);
		}
		m_friendlyStartLocs = null;
		m_iAllyIndex = 0;
		
		// reset allies
		m_allyNameNode = m_sAllies.First;
	}
	
	/// <summary>
	/// Creates the text object on first request and reuses it afterwards.
	/// </summary>
	public GUIText GetTurnDisplay()
	{
		if( m_turnDisplay == null ) {
			GameObject goText = new GameObject("Turn display");
			m_turnDisplay = goText.AddComponent("GUIText") as GUIText;
			// GUIText is placed in viewport coordinates, so this offset puts it just inside the
			// lower-left corner.
			m_turnDisplay.transform.Translate(0.004f, 0.030f, 0);
		}
		return m_turnDisplay;
	}
	
	public bool IsTurnBased {
		get { return m_bIsTurnbased;}
		set { m_bIsTurnbased = value;}
		}
	
	public GameObject WhoseCamera {
		
		get { return m_whoseCamera;}
		set { 
			m_whoseCamera = value; 
			// cache it because this is often requested
			m_isometricCamera = m_whoseCamera.GetComponentInChildren<IsometricCamera>();
		}
	}
	
	public bool GetIsometricCameraPosition(out Vector3 vCameraPosition )
	{
		if( m_isometricCamera ) {
			vCameraPosition = m_isometricCamera.GetCameraPosition();
			return true;
		}
		vCameraPosition = Vector3.zero;
		return false;
	}
	
	/// <summary>
	/// Points from the scene toward the camera by negating its view direction; with no camera
	/// cached it falls back to straight up.
	/// </summary>
	public Vector3 GetDirectionToIsometricCamera() {
		// cache it because this is often requested
		if( m_isometricCamera ) {
			return -m_isometricCamera.GetCameraDirection();
		}
		return new Vector3(0,1,0);
	}
	
	public IsometricCamera GetIsometricCamera()
	{
		return m_isometricCamera;
	}
	
	public bool AutoAttack
	{
		get {return m_bAutoAttack;}
		set {m_bAutoAttack = value;}
		}
	
	// Player Loading
	public void LoadPlayer() {
		
		// Start markers are gathered only once per level, since GetPlayerStartLoc and
		// GetNextAllyLoc read the same array.
		if( m_friendlyStartLocs == null ) {
			FindStartLocations();
		}
        FriendlyStart start = GetPlayerStartLoc();
		string sPath = m_sHeroPath + PlayerCharName;
		if( m_debug ) Debug.Log("Loading " + sPath);
	
		Vector3 vStart;
		Quaternion qRot;

		if ( start == null ) {
			vStart = new Vector3(0, 0, 0);
			qRot = Quaternion.identity;
		}
		else {
			vStart = start.GetStartLoc();
			qRot = start.GetStartRotation();
		}
		
        // E.g. the default name loads "Figures/Heroes/Ironman_ta"; with no player start marker the
        // hero spawns at the origin.
        GameObject myCharacter = Instantiate(Resources.Load(sPath), vStart, qRot) as GameObject ;
		
		// oops we didn't find it
		if( myCharacter == null ) {
			Debug.LogError( sPath + " not found!" );
			return;
		}
		
		IsometricCamera cameraControl = myCharacter.GetComponentInChildren<IsometricCamera>();
		cameraControl.IsActive = true;
	
		PlayerChar = myCharacter;
		WhoseCamera = myCharacter;
		
		FigureBase fig = myCharacter.GetComponent<FigureBase>();
        // PlayerInfo must be set before loading, since its TargetBuild sets the starting build.
        fig.SetDefaultBuild(PlayerInfo.TargetBuild);
	}
	
	protected void ReplacePlayer(string sNewName) {
		
		// The old player is destroyed inside ReplaceUnit, so PlayerChar has to take the new object
		// before its camera is read.
		PlayerChar = ReplaceUnit(PlayerChar, m_sHeroPath + sNewName);
		
		IsometricCamera cameraControl = PlayerChar.GetComponentInChildren<IsometricCamera>();
		cameraControl.IsActive = true; 
		WhoseCamera = PlayerChar;
		
	}
	
	public void ReplacePlayer(FigureInfo info) {
		ReplacePlayer(info.Prefab);
		PlayerInfo = info;
		PlayerCharName = info.Prefab;
	}
	
	protected void ReplaceAlly(string sNewName) {
		
		if ( m_playerTeam.Count > 0 ) {
			
			// Append then remove first: with one teammate the list ends up holding only the
			// replacement, and the cursor is reset to it.
			m_playerTeam.AddLast(ReplaceUnit(m_playerTeam.First.Value, m_sAllyPath + sNewName + "_ally") );
			m_playerTeam.RemoveFirst();
			m_allyNode = m_playerTeam.First;
		}
	}
	
	public void ReplaceAlly(FigureInfo info) {
		ReplaceAlly(info.Prefab);
		AllyInfo = info;
		AllyName = info.Prefab + "_ally";
		
	}
	// replaces existing player with new player
	protected GameObject ReplaceUnit(GameObject target, string sNewName) 
	{
		// Spawns the new prefab at the old unit's pose and carries over item buffs, click position
		// and click HP before destroying the old unit.
		Vector3 vStart = target.transform.position;
		Quaternion qRot = target.transform.rotation;
        GameObject myCharacter = Instantiate(Resources.Load(sNewName), vStart, qRot) as GameObject ;
		FigureBase targetFig = target.GetComponent<FigureBase>();
		FigureBase myFig = myCharacter.GetComponent<FigureBase>();
		
		if ( targetFig.GetBuffManager() != null && myFig.GetBuffManager() != null)
			targetFig.GetBuffManager().CopyItemBuffs(myFig.GetBuffManager());
		
		// This works out to the current click: with 8 clicks and current 3, 8 − (8 − 3) = 3.
		myFig.m_iStartingClick = targetFig.CurrentBuild.m_Clicks.Length - (targetFig.CurrentBuild.m_Clicks.Length - targetFig.m_iCurrentClick);
		
		// Copy over click HP
		myFig.m_iCurrentClickHp = targetFig.m_iCurrentClickHp;
		myFig.SetPassivePowers();
		
		Destroy(target);
		return myCharacter;
	}
	
	// Load up all allies
	public void LoadAllies() {
		
		// Clearing the team also nulls m_allyNode, so the next AllyName read starts from the first
		// name.
		ClearTeam();
		
		GameObject myCharacter;
		Vector3 vStart;
		Quaternion qRot;
	
		string sName = null;
		string sAlly = AllyName;
		if( sAlly != null ) {
			sName = m_sAllyPath + sAlly;
		}
		// Stops when either the start markers or the ally names run out. With m_iMaxAllies 1, at
		// most one ally is spawned.
		for (FriendlyStart start = GetNextAllyLoc(); start != null && sName != null; start = GetNextAllyLoc()) {
			
			vStart = start.GetStartLoc();
			qRot = start.GetStartRotation();
			
			Object objourRes = Resources.Load(sName);
			if( objourRes == null ) {
				Debug.LogError("Ally " + sName + " not found");
			}
			else {
				myCharacter = Instantiate(objourRes, vStart, qRot) as GameObject ;
				
				// applies defaullt clicks, and passives
				FigureBase targetFig = myCharacter.GetComponent<FigureBase>();
				targetFig.SetDefaultBuild(AllyInfo.TargetBuild);
				
				IsometricCamera cameraControl = myCharacter.GetComponent<IsometricCamera>();
				if(cameraControl) cameraControl.IsActive = false; 
			
				AddTeammate(myCharacter);
			}
			sName = null;
			
			sAlly = AllyName;
			if( sAlly != null ) {
				sName = m_sAllyPath + sAlly;
			}
		}
		
	}
	
	protected void FindStartLocations()
	{
		
		FriendlyStart[] tempStarts = (FriendlyStart[])FindObjectsOfType(typeof(FriendlyStart));
		
		// Sized for every marker found; markers with other names leave null slots at the end,
		// which both lookups skip.
		m_friendlyStartLocs = new FriendlyStart[tempStarts.Length];
		
		int i = 0;
		foreach(FriendlyStart start in tempStarts) {
			if(start.gameObject.name == "FriendlyStart" || start.gameObject.name == "PlayerStart") {
				m_friendlyStartLocs[i] = start;
				i++;
			}
		}
	}
	
	protected FriendlyStart GetPlayerStartLoc()
	{
        if (m_playerStart == null) {
            for (int i = 0; i < m_friendlyStartLocs.Length; i++) {
                if (m_friendlyStartLocs[i] != null && m_friendlyStartLocs[i].m_bIsPlayerStart == true) {
                    m_playerStart = m_friendlyStartLocs[i];
                    // Taken out of the array so the ally lookup can't use it. It is cached in
                    // m_playerStart, which no reset in this class clears.
                    m_friendlyStartLocs[i] = null;
                    break;
                }
            }
        }
        
        return m_playerStart;
	}
	
	protected FriendlyStart GetNextAllyLoc() {
        FriendlyStart start = null;
		
        for (int i = 0; i < m_friendlyStartLocs.Length; i++) {
            // Markers are used in m_iUseOrder sequence 0, 1, 2…; if order 1 is missing, markers
            // with order 2 and above are never returned.
            if (m_friendlyStartLocs[i] != null && m_friendlyStartLocs[i].m_bIsPlayerStart == false
			&& m_friendlyStartLocs[i].m_iUseOrder == m_iAllyIndex) {
                start = m_friendlyStartLocs[i];
                m_friendlyStartLocs[i] = null;
                m_iAllyIndex++;
                break;
            }
        }

        return start;
	}
	
	public bool PlayerLoaded {
		get { return m_player != null; }
	}

	// flash screen red
	public IEnumerator FlashWhenHit()
	{
		// increment ticket for each call
		m_iHurtTicket ++;
		// This coroutine's own ticket; a later hit raises m_iHurtTicket and makes this one stop
		// fading and leave the overlay alone.
		int iMyTicket = m_iHurtTicket;
		
		if(m_goHurt == null ) {
			Object objResource = Resources.Load("MFV/hurt");
			if( objResource == null ) {
				Debug.LogError((name + " missing hurt resource:"));
				yield break;
			}
			m_goHurt = Instantiate(objResource) as GameObject;
			// Negative half-size offsets center a full-screen inset on the texture's position.
			Rect rect = new Rect(-Screen.width/2, -Screen.height/2, Screen.width, Screen.height);
			m_goHurt.guiTexture.pixelInset = rect;
		}
		else {
			m_goHurt.SetActive(true);
		}
		
		float fStartAlpha = 0;
		float fEndAlpha = 0.8f;
		float fTimelength = 0.5f;
		float fOneOverTimelength = 1/fTimelength;
		
		Color color = m_goHurt.guiTexture.color;
		fStartAlpha = color.a;
		// Fades in from whatever alpha the overlay already has, at 2 units of the 0–1 range per
		// second (about 0.5 s from zero), without checking the ticket.
		for (float i = fStartAlpha; i < 1; i+=Time.deltaTime * fOneOverTimelength) {
			color.a = Mathf.Lerp(fStartAlpha, fEndAlpha, i);
			m_goHurt.guiTexture.color = color;
			
			yield return new WaitForSeconds(0.01f);
		}
		color.a = fEndAlpha;
		m_goHurt.guiTexture.color = color;
		float fDelay = 0.05f;
		
		int iClicksRemaing = GetPlayerAI().GetClicksRemaining();
		
		// Lower clicks left slow the fade-out: rate 2/s becomes 0.4 for 3 (2.5 s), 2/12 for 2 (6
		// s), 0.04 for 1 (25 s) and 2/18 for 0 (9 s). Any other count keeps 0.5 s.
		switch(iClicksRemaing) {
			
			case 3 :
				fOneOverTimelength/=5;
				break;
			case 2 :
				fOneOverTimelength/=12;
				break;
			case 1 :
				fOneOverTimelength/=50;
				break;
			case 0 :
				fOneOverTimelength/=18;
				break;
			
		}
		
		yield return new WaitForSeconds(fDelay);
		
		fStartAlpha = 0.8f;
		fEndAlpha = 0.0f;
		// Fade-out from 0.8 to 0 stops early as soon as a newer flash has started.
		for (float i = 0; i < 1 && iMyTicket == m_iHurtTicket; i+=Time.deltaTime * fOneOverTimelength) {
			color.a = Mathf.Lerp(fStartAlpha, fEndAlpha, i);
			m_goHurt.guiTexture.color = color;
			
			yield return new WaitForSeconds(0.01f);
		}
		// Only the newest flash clears the alpha and hides the overlay, so an older one cannot
		// hide a flash that is still showing.
		if( iMyTicket == m_iHurtTicket ) {
			color.a = fEndAlpha;
			m_goHurt.guiTexture.color = color;
		}
		if( iMyTicket == m_iHurtTicket ) {
			m_goHurt.SetActive(false);
		}
	}
	
	// Player input
	public void HandleUserInput(RaycastHit hit, IsometricController.GestureType gesture)
	{
		// Input is passed to the player AI except while it is in the main menu.
		if (PlayerChar && !m_sPlayerAI.m_bInMainMenu)
			m_sPlayerAI.HandleUserInput(hit, gesture);
		else if ( m_sPlayerAI == null )
			 Debug.Log("No Player");
	}
	
	
	
	public void AttackTargetAt(RaycastHit hit, IsometricController.GestureType gesture)
	{
		if (PlayerChar && hit.collider != null && hit.collider.gameObject != null)
			 m_sPlayerAI.PlayerAttackTargetAt( Utils.GetParent(hit.collider.gameObject), gesture);
	}

	public void StartIntermission( )
	{
		if( PlayerChar ) {
			m_sPlayerAI.StartIntermission();
		}
		if( AllyChar && AllyChar.GetComponent<FigureBase>() ) {  // last level
			AllyChar.GetComponent<FigureBase>().OnVictory();
        }
	}
	
	public void OnVictory( )
	{
		if( PlayerChar ) {
			m_sPlayerAI.OnVictory();
		}
		if( AllyChar && AllyChar.GetComponent<FigureBase>() ) {  // last level
			AllyChar.GetComponent<FigureBase>().OnVictory();
        }
	}
	
	public bool IsPlayerVictory {
		get { return m_bPlayerVictory; }
		set { m_bPlayerVictory = value; }
	}

	// Inventory
	public void AddInventory(InventoryItem item)
	{
		// The list is created on first add, so GetInventory returns null until an item has been
		// added.
		if( m_inventory == null ) {
			m_inventory = new List<InventoryItem>();
		}
		// Adding a passive item removes any passive ones already held; any other item is dropped
		// if CanUse is false.
		if( item.Activation == SpecialPowerBase.Type.PASSIVE )
		{
			for( int i=0;i<m_inventory.Count; i++)
			{
				if(m_inventory[i].Activation == SpecialPowerBase.Type.PASSIVE)
				{
					RemoveInventory(m_inventory[i], false);	// only one aura at a time
				}
			}
		}
		
		else {
			if( !item.CanUse() ) {
				return;
			}
		}
		
		item.Reset();
		m_inventory.Add(item);
		IngameUI.UpdateInventory();
	}
	
	public void RemoveInventory(InventoryItem item, bool bUpdate = true) {
		if( m_inventory != null && m_inventory.Contains(item) ) {
			m_inventory.Remove(item);
			if(bUpdate) IngameUI.UpdateInventory();
		}
	}
	
	public void RemoveInventoryPower(PowerBase power, bool bUpdate = true) {
		if( m_inventory != null ) {
			foreach( InventoryItem item in m_inventory ) {
				// Stops after the first match, which is needed because continuing a foreach over a
				// list just modified would throw.
				if( power.GetType() == item.PowerType) {
					m_inventory.Remove(item);
					if(bUpdate) IngameUI.UpdateInventory();
					break;
				}
			}
		}
	}
	
	public void CommitInventory()
	{
		// save the new inventory to player prefs
		if( m_inventory != null ) {
			foreach( InventoryItem item in m_inventory )
			{
				item.Save(false);
			}
		}
		// Flushes the values the items wrote so they persist to disk.
		PlayerPrefs.Save();
	}
	
	public List<InventoryItem> GetInventory()
	{
		return m_inventory;
	}
	
	// Save Game support
	public bool IsSaveGame
	{
		get {return m_bIsSaveGame;}
		set {m_bIsSaveGame = value;}
	}
	
	public GameSaveManager GetGameSaveManager()
	{
		// Found in the scene, or created on a new object if none exists, then cached.
		if( m_gameSaveMan == null ) {
			m_gameSaveMan = (GameSaveManager)FindObjectOfType(typeof(GameSaveManager));
			if( m_gameSaveMan == null ) {	// not found then spawn one
				GameObject gameObject = new GameObject("GameSaveManager");
				m_gameSaveMan = gameObject.AddComponent<GameSaveManager>();
			}
		}
		return m_gameSaveMan;
	}
}
