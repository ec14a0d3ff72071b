using UnityEngine ;
using System.Collections.Generic;

/// <summary>
/// Page of achievements arranged in a uigrid
/// </summary>
public class AchievementPage : MonoBehaviour
{
    public UILabel m_modeLabel ;                // display for selected game mode's achievements
    public UITexture m_mapIcon ;                // display map icon for the selected chapter
    public UIGrid m_grid ;                      // where we will add items for each achievement
    public GameObject m_achievmentItemPrefab ;  // obj with achievement details 

    /// <summary>
    /// Fills the page with all of the achievements of the specified gamemode
    /// </summary>
    public void Initialize( StartGameInfo.GameMode mode, UIDraggablePanel topPanel )
    {
        AchievementBase[] achievements ;
        switch( mode )
        {
            case StartGameInfo.GameMode.SURVIVAL:
                m_modeLabel.text = "Survival" ;
                achievements = AchievementMgr.Instance.GetSurvivalAchievements().ToArray() ;
                break;

            case StartGameInfo.GameMode.KOTH:
                m_modeLabel.text = "King of the Hill" ;
                achievements = AchievementMgr.Instance.GetKotHAchievements().ToArray() ;
                break;
            // Modes other than Survival and KOTH leave the page unfilled.
            default:
                return ;
        }

        // add an item for each achievement
        AchievementDetails ach;
        UIDraggablePanel draggablePanel = GetComponentInChildren<UIDraggablePanel>();
        foreach( AchievementBase achv in achievements )
        {
            ach = NGUITools.AddChild( m_grid.gameObject, m_achievmentItemPrefab ).GetComponent<AchievementDetails>();
            ach.SetExtendedAchievement( achv );
            ach.transform.localScale = m_achievmentItemPrefab.transform.localScale;
            // Each item drags both this page's panel and the shared top panel, so scrolling works
            // in both directions.
            ach.GetComponent<UIDragPanelContentsMulti>().draggablePanel = draggablePanel;
            ach.GetComponent<UIDragPanelContentsMulti>().m_secondaryDragPanel = topPanel;
        }

        // Reposition runs after every child is added so the grid lays them all out.
        m_grid.Reposition() ;

        // collect the scenarios of this game mode
        Object [] allScenarios = Object.FindObjectsOfType( typeof(Scenario) ) ;
        List<Scenario> scenarios = new List<Scenario>() ;
        foreach( Object obj in allScenarios )
        {
            if( ((Scenario)obj).m_gameMode == mode )
                scenarios.Add( (Scenario)obj ) ;
        }
   }

    public void SetDragPanel(UIDraggablePanel panel)
    {
        GetComponentInChildren<UIDragPanelContents>().draggablePanel = panel;
    }
}
