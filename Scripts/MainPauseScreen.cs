/*
 * Pause overlay for a running game. On start, the top and bottom bars spring in from 200 units off
 * screen, the warnings and purchase popups are hidden, and each objective card is filled from the
 * current objectives. The quit, change-map and restart buttons first open a confirmation warning,
 * and the matching handler reports a stat before leaving or reloading. Purchase, ConfirmPurchase
 * and CancelPurchase share m_card, m_purchaseObjective and m_iPurchaseIndex, so Purchase must run
 * first to pick the card whose objective is skipped for soft money.
 */
using UnityEngine;

public class MainPauseScreen : PauseScreen
{
    public GameObject m_topBar;
    public GameObject m_bottomBar;

    public GameObject m_changeMapWarning;
    public GameObject m_exitGameWarning;
    public GameObject m_restartGameWarning;

    /// <summary>
    /// Parallel to m_completes: the card at index i uses the completion panel at the same index.
    /// </summary>
    public ObjectiveCard[] m_cards;
    public UIPanel[] m_completes;

    public GameObject m_confirmPopup;
    public GameObject m_errorPopup;
    public UILabel m_playerMoneyLabel;
    public UILabel m_objectiveCostLabel;

    /// <summary>
    /// Set by Purchase and read by ConfirmPurchase.
    /// </summary>
    protected ObjectiveCard m_card;
    protected ObjectiveDesc m_purchaseObjective;
    protected int m_iPurchaseIndex;

    protected GameObject m_currentWarning;

    private void Start()
    {
        Vector3 vOldPos = m_topBar.transform.localPosition;
        m_topBar.transform.localPosition += new Vector3( 0, 200, 0 );
        SpringPosition spring = SpringPosition.Begin( m_topBar, vOldPos, 15.0f );
        // ignoreTimeScale lets the springs move while the game is paused.
        spring.ignoreTimeScale = true;

        vOldPos = m_bottomBar.transform.localPosition;
        m_bottomBar.transform.localPosition -= new Vector3( 0, 200, 0 );
        spring = SpringPosition.Begin( m_bottomBar, vOldPos, 15.0f );
        spring.ignoreTimeScale = true;

        m_changeMapWarning.SetActive( false );
        m_exitGameWarning.SetActive( false );
        m_restartGameWarning.SetActive( false );

        Objective[] objs = ObjectiveManager.GetCurrentObjectives();
        // Reads objs[i] for every card, so there must be at least as many current objectives as
        // cards.
        for( int i = 0; i < m_cards.Length; ++i )
        {
            m_cards[ i ].SetObjective( objs[i] );
        }

        foreach( UIPanel panel in m_completes )
        {
            panel.alpha = 0;
        }

		NGUITools.SetActive( m_confirmPopup, false );
        NGUITools.SetActive( m_errorPopup, false );
    }

    public void Resume( GameObject button )
    {
        Menu.ResumeGame();
    }

    public void ChangeForce( GameObject button )
    {
        Menu.OpenChangeForce();
    }

    public void Options( GameObject button )
    {
        Menu.OpenOptions();
    }

    public void Quit( GameObject button )
    {
        OpenWarning( m_exitGameWarning );
    }

    public void Store( GameObject button )
    {
        Menu.OpenStore( true, null, false );
    }

    public void QuitToModeSelect( GameObject button )
    {
        OpenWarning( m_changeMapWarning );
    }

    public void Restart( GameObject button )
    {
        OpenWarning( m_restartGameWarning );
    }

    /// <summary>
    /// Only one warning is shown at a time: the previous one is hidden before the new one is stored
    /// and shown.
    /// </summary>
    protected void OpenWarning( GameObject warning )
    {
        CloseWarning();
        m_currentWarning = warning;
        m_currentWarning.SetActive( true );
    }

    protected void SelectNewMap()
    {
        StatTracker.ReportPageView(1,false,StatTracker.GameEndCondition.MAP_CHANGE.ToString());
        // The flag is set on MenuManager before quitting so the menu can read it once the game
        // ends.
        MenuManager.SkipToGameMode = true;
        Menu.QuitGame();
    }

    protected void ExitGame()
    {
        StatTracker.ReportPageView(1,false,StatTracker.GameEndCondition.MIDGAME_QUIT.ToString());
        Menu.QuitGame();
    }

    /// <summary>
    /// The end condition is WIN_REPLAY only when a GameState exists and records a player victory.
    /// When GameState is missing, LOSS_REPLAY is reported and nothing is reloaded.
    /// </summary>
    protected void RestartMap()
    {
        GameState gameState = (GameState)FindObjectOfType( typeof( GameState ) );
		StatTracker.GameEndCondition gameEndCondition = StatTracker.GameEndCondition.UNKNOWN;
        if( gameState && gameState.IsPlayerVictory )
        {
			gameEndCondition = StatTracker.GameEndCondition.WIN_REPLAY;
        }
        else
        {
			gameEndCondition = StatTracker.GameEndCondition.LOSS_REPLAY;
        }
		StatTracker.ReportPageView(1,false,gameEndCondition.ToString());

        // Unpauses the game, resets it, sets the current scene as the next level and clears any
        // save so the old save is dropped, then loads the scene through the load screen.
        if( gameState )
        {
            gameState.PauseGame( false, true, 0.3f );
            gameState.ResetLevel();
            gameState.NextLevel = Application.loadedLevelName;
            if( gameState.GetGameSaveManager() )
            {
                gameState.GetGameSaveManager().ClearSaveGame();
            }
            Application.LoadLevel( gameState.LoadScreenId );
        }
    }

    protected void CloseWarning()
    {
        if( m_currentWarning == null )
            return;

        m_currentWarning.SetActive( false );
    }

    public void Purchase( GameObject button )
    {
        // The clicked button must sit under an ObjectiveCard; otherwise no popup opens.
        m_card = NGUITools.FindInParents<ObjectiveCard>( button );
        if( m_card == null )
            return;

        m_purchaseObjective = m_card.Description;

        // The card's position in m_cards selects its completion panel for ConfirmPurchase.
        for( int i = 0; i < m_cards.Length; ++i )
        {
            if( m_cards[ i ] == m_card )
            {
                m_iPurchaseIndex = i;
                break;
            }
        }


		NGUITools.SetActive( m_confirmPopup, true );
        m_playerMoneyLabel.text = CurrencyManager.GetSoftMoney().ToString();
        m_objectiveCostLabel.text = m_purchaseObjective.SkipCost.ToString();
    }

    protected void ConfirmPurchase()
    {
        // Money is checked again at confirm time. Example: with 500 soft money and a skip cost of
        // 200, 200 is subtracted to leave 300. The completion panel then shows at full alpha and
        // fades to 0 over 1 second after a 3 second delay.
        if( CurrencyManager.GetSoftMoney() >= m_purchaseObjective.SkipCost )
        {
            CurrencyManager.ChangeSoftMoney( m_purchaseObjective.SkipCost * -1 );
            m_completes[ m_iPurchaseIndex ].alpha = 1;

            TweenAlpha tween = TweenAlpha.Begin( m_completes[ m_iPurchaseIndex ].gameObject, 1, 0 );
            tween.delay = 3;

			NGUITools.SetActive( m_confirmPopup, false );

            m_card.PurchaseComplete( true );
            m_card.SetObjective( m_purchaseObjective, true );

        }
        else
        {
            // PurchaseError closes the confirm popup before showing the error popup.
            PurchaseError();
        }
    }

    protected void CancelPurchase()
    {
		NGUITools.SetActive( m_confirmPopup, false );
        NGUITools.SetActive( m_errorPopup, false );
    }

    protected void PurchaseError()
    {
        CancelPurchase();
        NGUITools.SetActive( m_errorPopup, true );
    }

    /// <summary>
    /// Opens the store like Store does, but with the last argument true.
    /// </summary>
    protected void BuyGlory()
    {
        Menu.OpenStore( true, null, true );
    }
}
