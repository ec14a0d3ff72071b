using System.Collections.Generic;
using UnityEngine;

public class AchievementsScreen : MenuScreen
{
    public GameObject m_pageItem;

    NavigationDotDisplay m_dotDisplay;          // navigation dots at the bottom of the screen
    UICenterOnChild m_pageSource;               // component that decides which page we are on
    List<Transform> m_items;                    // pages of sliding chapters

    void Start()
    {
        m_items = new List<Transform>();

        UIGrid grid = GetComponentInChildren<UIGrid>();     // grid
        UIDraggablePanel draggablePanel = GetComponentInChildren<UIDraggablePanel>();   //panel

        // create a item for each chapter and populate/position them accordingly
        GameObject newObj;

        // get the survival achievements
        newObj = NGUITools.AddChild(grid.gameObject, m_pageItem);
        newObj.GetComponent<AchievementPage>().Initialize( StartGameInfo.GameMode.SURVIVAL, draggablePanel);
        m_items.Add(newObj.transform);

        // get the KOTH Achievements
        newObj = NGUITools.AddChild(grid.gameObject, m_pageItem);
        newObj.GetComponent<AchievementPage>().Initialize( StartGameInfo.GameMode.KOTH, draggablePanel);
        m_items.Add(newObj.transform);

        grid.Reposition();
        m_dotDisplay = GetComponentInChildren<NavigationDotDisplay>();
        // The dot count matches the pages added above, two here.
        m_dotDisplay.Setup(m_items.Count, 0);           // set to first page by default
        m_pageSource = GetComponentInChildren<UICenterOnChild>();
    }

    void Update()
    {
        //update our nav dots
        if( m_pageSource.centeredObject != null )
            m_dotDisplay.SetPage( m_items.IndexOf( m_pageSource.centeredObject.transform ));
    }

    public override void Back()
    {
        // The grid is hidden before the base Back runs.
        NGUITools.SetActive( GetComponentInChildren<UIGrid>().gameObject, false );
        base.Back();
    }
}
