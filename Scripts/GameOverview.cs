/*
 * Builds the pre-game screen where the player picks a villain pack for the chosen scenario, can
 * buy it, and starts play. InitData supplies the StartGameInfo that Start and Play read, so it
 * must run before them. Start restores the last difficulty from PlayerPrefs. Each Select method
 * fills the centering grid with the packs of that difficulty loaded from Resources. Checking an
 * item, by tap or by the grid centering on it, goes through SetSelected, which records the item
 * and set, refreshes the score and purchase panels and enables or disables the play button. Play
 * copies the choices into a persistent GameState and loads the next scene.
 */
#region Using Statements

using System;
using UnityEngine;

#endregion

public class GameOverview : MenuScreen
{
    #region Variables

    /// <summary>
    /// Receives this screen as its page in Start.
    /// </summary>
    public ConfigNavigation		m_navigation;

    /// <summary>
    /// Game setup passed in through InitData; read by Start, FillVillainList, SetSelectedInfo, Back
    /// and Play.
    /// </summary>
    protected StartGameInfo		m_info;

    public MapListItem			m_mapInfo;
    public string				m_villainItemPrefab;

    public UIGrid				m_grid;

    public UISprite[] 			m_villainIcons;
    public UILabel				m_villainSetName;

    public UILabel              m_playerMoney;

    public UIImageButton		m_playButton;
    public UIPanel				m_selection;
    public UIPanel				m_buy;
    public UIPanel				m_tooExpensive;


    public UIImageButton		m_easyButton;
    public UIImageButton		m_mediumButton;
    public UIImageButton		m_hardButton;

    public UISprite				m_infoArea;

    public UILabel				m_mapDescription;
    public UILabel				m_packNameLabel;
    public UILabel              m_packDiffLabel;
    public UILabel              m_packScoreLabel;
    public GameObject           m_highScoreToggle;
    public GameObject			m_highScoreList;
    public UISprite				m_perfectScoreIcon;

    /// <summary>
    /// Current pick, set only when a checkbox reports a press in SetSelected; BuySelected and
    /// UpdateSelectedView read it directly, so they rely on SetSelected having run.
    /// </summary>
    VillainSetItem				m_selectedItem;
    /// <summary>
    /// Play does nothing while this is null.
    /// </summary>
    VillainSetDescriptor		m_selectedSet;
    /// <summary>
    /// Found among the children in Start; UpdateSelectedView does nothing while it is null.
    /// </summary>
    BuyItemPanel				m_purchasePanel;
    public GameObject			m_buyErrorPanel;
    public UILabel             m_buyErrorLabel;
    public	UILabel				m_playerCurrencyLabel;

    /// <summary>
    /// True while the high score list is springing, so ToggleHighScores ignores taps until
    /// EndHighScoreToggle clears it.
    /// </summary>
    bool                        m_bHighScoreMoving;

    #endregion

    #region Unity Functions

    /// <summary>
    /// Reads the scenario description from m_info, so InitData must already have stored it.
    /// </summary>
    private void Start()
    {
        // Set the selection panel off.
        SetSelectionVisibility(false, false, false);

        // Hook up the callback to CenterOn.
        m_grid.GetComponent<UICenterOnSpecific>().SetListener(gameObject, "NewCenteredCallback");

        // Tell the navigation about us.
        m_navigation.ScreenPage = this;

        // Get the purchase panel.
        m_purchasePanel = GetComponentInChildren<BuyItemPanel>();

        // Display the selected map's package description.
        m_mapDescription.text = m_info.ScenarioDefine.m_scenarioDescription;

        // Check the player prefs for the previous difficulty.
        if (PlayerPrefs.HasKey("Difficulty"))
        {
            // Restores the difficulty saved by the Select methods; a stored value that matches
            // none of the three cases selects no difficulty and leaves the grid unfilled.
            switch ((VillainSetDescriptor.Difficulty)PlayerPrefs.GetInt("Difficulty"))
            {
                case VillainSetDescriptor.Difficulty.EASY:
                    {
                        SelectEasy();
                    }
                    break;
                case VillainSetDescriptor.Difficulty.MEDIUM:
                    {
                        SelectMedium();
                    }
                    break;
                case VillainSetDescriptor.Difficulty.HARD:
                    {
                        SelectHard();
                    }
                    break;
            }
        }
        else
        {
            // With no saved value Easy is used, and SelectEasy also saves it for next time.
            SelectEasy();
        }

        // Hide the high score window.
        m_highScoreList.transform.localPosition += new Vector3(0,600,0);

        // Hide the error panel.
        NGUITools.SetActive(m_buyErrorPanel, false);
    }

    /// <summary>
    /// Rebuilds the grid from every pack under Resources/VillainPacks whose difficulty matches and
    /// whose universe is ALL or the main figure's universe, leaving out packs flagged
    /// m_bDontDisplay. The first pack added starts checked.
    /// </summary>
    private void FillVillainList(VillainSetDescriptor.Difficulty difficulty)
    {
        UIDraggablePanel panel = NGUITools.FindInParents<UIDraggablePanel>(m_grid.gameObject);

        for (int i = 0; i < m_grid.transform.childCount; i++)
        {
            // Destroy is deferred until the end of the frame, so the children are also detached
            // below to take them out of the grid before Reposition counts them.
            Destroy(m_grid.transform.GetChild(i).gameObject);
        }

        m_grid.transform.DetachChildren();

        panel.ResetPosition();

        UnityEngine.Object[] objects = Resources.LoadAll("VillainPacks");

        VillainSetItem item;
        VillainSetDescriptor set;
        GameObject packObj;
        // Only the first displayed pack is checked; packs skipped by the filters or by
        // m_bDontDisplay do not use up the flag.
        bool bDefaultChecked = true;

        for (int i = 0; i < objects.Length; i++)
        {
            packObj = objects[i] as GameObject;
            if (packObj == null)
                continue;

            set = packObj.GetComponent<VillainSetDescriptor>();

            // Skip it if it's not for the selected difficulty.
            if (set == null || set.m_difficulty != difficulty)
                continue;

            // Skip it if a universe exists and it doesn't match up.
            if (set.Universe != FigureInfo.UniverseType.ALL && set.Universe != FigureManager.Instance.MainFigure.Universe)
                continue;

            if (!set.m_bDontDisplay)
            {
				// Instantiate it into the grid.
				item = NGUITools.AddChild(m_grid.gameObject, Menu.LoadPrefab(m_villainItemPrefab)).GetComponent<VillainSetItem>();

				// Each item gets the pack, the scenario's first scene and the game mode.
				item.SetInfo(set, m_info.ScenarioDefine.m_sFirstScene, m_info.Mode);

				// If it's the first one, check it off.
				if (bDefaultChecked == true)
				{
					item.GetComponent<UICheckbox>().isChecked = true;
					bDefaultChecked = false;
				}
            }
        }

        m_grid.Reposition();
        // Resetting again after Reposition makes the rebuilt list start at its beginning.
        panel.ResetPosition();
    }

    /// <summary>
    /// Checkbox callback: only activation (bDown true) refills the grid, and the difficulty is
    /// chosen by the checkbox object's name; the sound plays for any name.
    /// </summary>
    public void OnActivate(bool bDown)
    {
        if (!bDown)
            return;

        switch (UICheckbox.current.name)
        {
            case "Checkbox Easy":
                {
                    FillVillainList(VillainSetDescriptor.Difficulty.EASY);
                }
                break;
            case "Checkbox Medium":
                {
                    FillVillainList(VillainSetDescriptor.Difficulty.MEDIUM);
                }
                break;
            case "Checkbox Hard":
                {
                    FillVillainList(VillainSetDescriptor.Difficulty.HARD);
                }
                break;

        }

        Menu.PlayMenuButtonSound();
    }

    #endregion

    #region Menu Overrides

    /// <summary>
    /// Keeps the previous m_info when data is null or not a StartGameInfo, falls back to a
    /// MapListItem on this object when none is assigned, then shares the scenario with it.
    /// </summary>
    public override void InitData(object data)
    {
        if (data != null && data is StartGameInfo)
        {
            m_info = (StartGameInfo)data;
        }

        if (m_mapInfo == null)
        {
            m_mapInfo = GetComponent<MapListItem>();
        }

        m_mapInfo.ScenarioDefine = m_info.ScenarioDefine;
    }

    public override void Back()
    {
        Menu.PlayMenuButtonSound();
        // Returns to map selection with the same setup so the player's earlier choices carry back.
        Menu.OpenSelectMap(m_info, true);
    }

    #endregion

    #region Callbaks

    /// <summary>
    /// Forwards to Play, so the same null-selection guard applies.
    /// </summary>
    protected void Next()
    {
        Play();
    }

    public void Play()
    {
        if (m_selectedSet == null)
            return;


        Menu.PlayMenuButtonSound();

        // Reuses an existing GameState or creates one that survives scene loads, since it carries
        // all the choices into the next scene.
        GameState state = (GameState)FindObjectOfType(typeof(GameState));

        if (state == null)
        {
            GameObject go = new GameObject("Game State");
            state = go.AddComponent<GameState>();

            DontDestroyOnLoad(state);
        }

        // Reset first so values from a previous level do not carry into this run.
        state.ResetLevel();
        state.CurrentScenario = m_info.ScenarioDefine;
        state.NextLevel = m_info.ScenarioDefine.m_sFirstScene;
        state.PlayerCharName = FigureManager.Instance.MainFigure.Prefab;
        state.PlayerInfo = FigureManager.Instance.MainFigure;
        state.PlayerInfo.TargetBuild = FigureManager.Instance.MainBase.CurrentBuild.m_buildType;
        state.AllyInfo = FigureManager.Instance.AllyFigure;

        // The ally is kept only when both its figure and its base exist; otherwise AllyName is
        // nulled and the manager's ally cleared.
        if (FigureManager.Instance.AllyFigure != null && FigureManager.Instance.AllyBase != null)
        {
            state.AllyName = FigureManager.Instance.AllyFigure.Prefab + "_ally";
            state.AllyInfo.TargetBuild = FigureManager.Instance.AllyBase.CurrentBuild.m_buildType;
        }
        else
        {
            state.AllyName = null;

            FigureManager.Instance.ClearAlly(true);
        }

        // Only an index of 0 or more adds an item; -1 and below add none.
        if (m_info.InventoryIndex > -1)
        {
            state.AddInventory(StoreInventory.GetItemAtIndex(m_info.InventoryIndex));
        }

        // Stores the Resources path of the chosen pack, built from the same folder FillVillainList
        // loads from; a pack object named X gives VillainPacks/X.
        m_info.ScenarioDefine.LevelPackName = "VillainPacks/" + m_selectedSet.gameObject.name;

        state.PlayerFigIndex = FigureManager.Instance.MainFigIndex;
        state.AllyFigIndex = FigureManager.Instance.AllyFigIndex;
        state.InventoryItemIndex = m_info.InventoryIndex;

        // Keep the objectives alive!
        DontDestroyOnLoad(m_info.ScenarioDefine);

        // Loaded only after the state is filled, because the new scene gets its setup from this
        // GameState.
        Application.LoadLevel(state.LoadScreenId);
    }

    /// <summary>
    /// Checkbox callback for grid items: the item's visual state follows every change, but the
    /// selection, panels and play button update only on a press.
    /// </summary>
    public void SetSelected(bool bPressed)
    {
        VillainSetItem item = UICheckbox.current.GetComponent<VillainSetItem>();

        if (item == null)
            return;

        item.Selected(bPressed);

        if (!bPressed)
            return;

        m_selectedItem  = item;
        m_selectedSet   = item.VillainSet;

        SetSelectedInfo();
        UpdateSelectedView();

        Menu.PlayMenuButtonSound();

        m_grid.GetComponent<UICenterOnSpecific>().CenterOn(item.gameObject);

        // Unavailable items disable and grey the play button; BuySelected re-enables it after a
        // purchase.
        if (!m_selectedItem.IsAvailable())
        {
			m_playButton.collider.enabled = false;
			m_playButton.GetComponentInChildren<UISprite>().color = Color.gray;
        }
		else
		{
			m_playButton.collider.enabled = true;
			m_playButton.GetComponentInChildren<UISprite>().color = Color.white;
		}
    }

    /// <summary>
    /// Fills the pack name, difficulty, best score and table from the item's high scores, with
    /// entry 0 as the best; table row i shows entry i.
    /// </summary>
    private void SetSelectedInfo()
    {
        HighScoreEntry[] scores = m_selectedItem.GetHighScores();

        int score = scores[0].Score;

        m_packNameLabel.text = m_selectedItem.VillainSet.Name;
        m_packScoreLabel.text = score.ToString();

        // KOTH mode never shows the perfect score icon.
        if (m_info.Mode == StartGameInfo.GameMode.KOTH)
        {
            NGUITools.SetActive(m_perfectScoreIcon.gameObject, false);
        }
        else
        {
            // The icon shows once the best score reaches the threshold for the pack's difficulty:
            // a MEDIUM score of 1380 shows it, 1379 hides it.
            if ((m_selectedItem.VillainSet.m_difficulty == VillainSetDescriptor.Difficulty.EASY && score < 867) ||
                (m_selectedItem.VillainSet.m_difficulty == VillainSetDescriptor.Difficulty.MEDIUM && score < 1380) ||
                (m_selectedItem.VillainSet.m_difficulty == VillainSetDescriptor.Difficulty.HARD && score < 2713))
            {
                NGUITools.SetActive(m_perfectScoreIcon.gameObject, false);
            }
            else
            {
                NGUITools.SetActive(m_perfectScoreIcon.gameObject, true);
            }
        }

        switch (m_selectedItem.VillainSet.m_difficulty)
        {
            case VillainSetDescriptor.Difficulty.EASY:
                m_packDiffLabel.text = Localizer.GetString("inventory", 46).GetCurrentLocalization();
                break;
            case VillainSetDescriptor.Difficulty.MEDIUM:
                m_packDiffLabel.text = Localizer.GetString("inventory", 47).GetCurrentLocalization();
                break;
            case VillainSetDescriptor.Difficulty.HARD:
                m_packDiffLabel.text = Localizer.GetString("inventory", 48).GetCurrentLocalization();
                break;
        }

        // Resets the label to square scale, then narrows only x so the name fits 380 units: with
        // relativeSize.x 10 and scale 50 the width 500 exceeds 380, so x becomes 50 * 380 / 500 =
        // 38.
        Vector3 textScale = m_packNameLabel.transform.localScale;
        textScale.x = textScale.y;
        m_packNameLabel.transform.localScale = textScale;

        if (m_packNameLabel.relativeSize.x * textScale.x > 380)
        {
            textScale.x *= 380 / (m_packNameLabel.relativeSize.x * textScale.x);

            m_packNameLabel.transform.localScale = textScale;
        }


        // The table rows are the children of the UIGrid inside the high score list.
        Transform table = m_highScoreList.GetComponentInChildren<UIGrid>().transform;

        UILabel[] table_labels;
        UISprite[] table_icons;
        UISprite main_icon = null;
        UISprite ally_icon = null;
        for (int i = 0; i < table.childCount; i++)
        {
            table_labels = table.GetChild(i).GetComponentsInChildren<UILabel>();

            foreach (UILabel label in table_labels)
            {
                // Rows hold a name label and a score label; row 0 shows "1. " followed by the
                // name.
                if (label.name == "Name Label")
                {
                    label.text = (i+1) + ". " + scores[i].Name;
                }
                else
                {
                    label.text = scores[i].Score.ToString();
                }
            }

            table_icons = table.GetChild(i).GetComponentsInChildren<UISprite>();

            foreach (UISprite icon in table_icons)
            {
                if (icon.name == "Main Icon")
                {
                    main_icon = icon;
                }
                else if (icon.name == "Ally Icon")
                {
                    ally_icon = icon;
                }
            }

            if (main_icon)
            {
                // A figure of -1 hides the icon with alpha 0; a figure with no FigureInfo keeps
                // whatever sprite the icon already had.
                if (scores[i].MainFigure == -1)
                {
                    main_icon.alpha = 0;
                }
                else
                {
                    main_icon.alpha = 1;
                    FigureInfo fi = FigureManager.GetFigureInfo(scores[i].MainFigure);
                    if (fi != null)
                    {
                        main_icon.spriteName = fi.IconName;
                    }
                }
            }

            if (ally_icon)
            {
                if (scores[i].AllyFigure == -1)
                {
                    ally_icon.alpha = 0;
                }
                else
                {
                    ally_icon.alpha = 1;
                    FigureInfo fi = FigureManager.GetFigureInfo(scores[i].AllyFigure);
                    if (fi != null)
                    {
                        ally_icon.spriteName = fi.IconName;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Offers the purchase panel for unbought packs, telling it to call BuySelected on this object,
    /// and closes the panel otherwise.
    /// </summary>
    private void UpdateSelectedView()
    {
        if (m_purchasePanel == null)
            return;

        if (!m_selectedItem.IsBought())
        {
            m_purchasePanel.Open((StoreItemDetails)m_selectedItem.StoreItem, gameObject, "BuySelected");
        }
        else
        {
            m_purchasePanel.Close();
        }
    }

    /// <summary>
    /// Checks soft money against the price before buying; when short it shows the error panel and
    /// changes nothing else. On success the price is subtracted by passing it negated (a price of
    /// 50 becomes -50), and the info, item and panel are refreshed.
    /// </summary>
    public void BuySelected()
    {
        if (m_selectedItem.IsBought())
            return;

        if (CurrencyManager.GetSoftMoney() < m_selectedItem.StoreItem.Price)
        {
            NGUITools.SetActive(m_buyErrorPanel, true);
            m_buyErrorLabel.text = "You do not have enough tokens to purchase this villain pack.";
            return;
        }

        m_selectedItem.Buy();

        CurrencyManager.ChangeSoftMoney((int)m_selectedItem.StoreItem.Price*-1);
        SetSelectedInfo();
        m_selectedItem.Populate();
        m_purchasePanel.Close();

        Menu.PlayMenuButtonSound();

		StatTracker.ReportSoftCurrencyPurchase(m_selectedItem.StoreItem.Name, 1, StatTracker.GAME_OVERVIEW, true);
 
		// Undoes the greying that SetSelected applies to unavailable items.
		m_playButton.collider.enabled = true;
		m_playButton.GetComponentInChildren<UISprite>().color = Color.white;
    }

    /// <summary>
    /// Toggles each panel on its own; unassigned panels are skipped.
    /// </summary>
    private void SetSelectionVisibility(bool bSelect, bool bBuy, bool bExpensive)
    {
        if (m_selection != null)
        {
            NGUITools.SetActive(m_selection.gameObject, bSelect);
        }
        if (m_buy != null)
        {
            NGUITools.SetActive(m_buy.gameObject, bBuy);
        }
        if (m_tooExpensive != null)
        {
            NGUITools.SetActive(m_tooExpensive.gameObject, bExpensive);
        }
    }

    /// <summary>
    /// Refills the grid, marks only the Easy button, tints the info area and saves the choice for
    /// Start to restore; SelectMedium and SelectHard differ only in difficulty and tint.
    /// </summary>
    protected void SelectEasy()
    {
        FillVillainList(VillainSetDescriptor.Difficulty.EASY);

        SetButtonState(m_easyButton, true);
        SetButtonState(m_mediumButton, false);
        SetButtonState(m_hardButton, false);

        m_infoArea.color = new Color(.5f,1f,.32f);

        PlayerPrefs.SetInt("Difficulty", (int)VillainSetDescriptor.Difficulty.EASY);
    }

    protected void SelectMedium()
    {
        FillVillainList(VillainSetDescriptor.Difficulty.MEDIUM);

        SetButtonState(m_easyButton, false);
        SetButtonState(m_mediumButton, true);
        SetButtonState(m_hardButton, false);

        m_infoArea.color = new Color(1f, .95f, .32f);

        PlayerPrefs.SetInt("Difficulty", (int)VillainSetDescriptor.Difficulty.MEDIUM);
    }

    protected void SelectHard()
    {
        FillVillainList(VillainSetDescriptor.Difficulty.HARD);

        SetButtonState(m_easyButton, false);
        SetButtonState(m_mediumButton, false);
        SetButtonState(m_hardButton, true);

        m_infoArea.color = new Color(1f, .32f, .32f);

        PlayerPrefs.SetInt("Difficulty", (int)VillainSetDescriptor.Difficulty.HARD);
    }

    /// <summary>
    /// Overwrites normalSprite with the pressed or hover sprite, so the chosen difficulty rests
    /// looking pressed and the others rest looking hovered; the button's original normal sprite is
    /// not kept.
    /// </summary>
    protected void SetButtonState(UIImageButton button, bool bPressed)
    {
        if (bPressed)
        {
            button.normalSprite = button.pressedSprite;
        }
        else
        {
            button.normalSprite = button.hoverSprite;
        }

        button.GetComponentInChildren<UISprite>().spriteName = button.normalSprite;
    }


    /// <summary>
    /// Registered with the centering component in Start; sending OnClick to the centered item's
    /// checkbox makes centering act like a tap.
    /// </summary>
    protected void NewCenteredCallback(Transform target)
    {
        target.GetComponent<UICheckbox>().SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Springs the list 600 units down or up from where it is, depending on whether y is above 384;
    /// if it rests at 0, Start leaves it at 600, so the first toggle springs it to 0 and sets the
    /// up arrow. The flag blocks further toggles until the spring calls EndHighScoreToggle.
    /// </summary>
    protected void ToggleHighScores()
    {
        if (m_bHighScoreMoving)
            return;

        Vector3 pos = m_highScoreList.transform.localPosition;
        UISprite icon = m_highScoreToggle.GetComponentInChildren<UISprite>();

        SpringPosition spring;
        if (pos.y > 384)
        {
            spring = SpringPosition.Begin(m_highScoreList.gameObject, pos - new Vector3(0, 600, 0), 15.0f);
            icon.spriteName = "Arrow UP";
        }
        else
        {
            spring = SpringPosition.Begin(m_highScoreList.gameObject, pos + new Vector3(0, 600, 0), 15.0f);
            icon.spriteName = "Arrow Down";
        }

        spring.eventReceiver = gameObject;
        spring.callWhenFinished = "EndHighScoreToggle";

        m_bHighScoreMoving = true;
    }

    protected void EndHighScoreToggle()
    {
        m_bHighScoreMoving = false;
    }

    /// <summary>
    /// Hides the panel BuySelected shows when money is short.
    /// </summary>
    protected void CloseErrorPanel()
    {
        NGUITools.SetActive(m_buyErrorPanel, false);
    }

   
    /// <summary>
    /// Opens the glory purchase screen through Menu.
    /// </summary>
    protected void BuyGlory()
    {
		Menu.OpenBuyGlory(); 
    }

    #endregion
}
