/*
 * Keeps one screen page at a time as a child of this object. SetCurrent destroys the current page,
 * instantiates the given prefab, links the page back to this manager and passes optional data.
 * SwipeCurrent keeps the outgoing page, springs the new one in from one side and the old one out
 * to the other, and destroys the old page when the new one settles. Orientation changes and drags
 * go to the current page.
 */
using UnityEngine;

public class ScreenManager : UIBase
{

    protected enum Direction
    {
        LEFT,
        RIGHT,
        /// <summary>
        /// Normal and Reverse are aliases with the same values as LEFT and RIGHT.
        /// </summary>
        Normal = LEFT, Reverse = RIGHT
    }

    private GameObject m_current;
    private GameObject m_old;


    /// <summary>
    /// A null target only closes the current page and returns null; a non-null prefab must carry a
    /// ScreenPage, and InitData runs only when data is given.
    /// </summary>
    protected GameObject SetCurrent(GameObject target, object data=null)
    {
        if (m_current != null)
            CloseCurrent();

        if(target != null)
        {
            m_current = NGUITools.AddChild(this.gameObject, target);
            ScreenPage s = m_current.GetComponent<ScreenPage>();
            s.Menu = this;
            if(data != null)
                s.InitData(data);
        }

        return m_current;
    }

    protected GameObject SwipeCurrent(GameObject target, ScreenManager.Direction direction, object data=null)
    {
        m_old = m_current;
        // Clearing m_current first keeps SetCurrent from destroying the outgoing page.
        m_current = null;

        SetCurrent(target, data);

        if (m_old == null)
            return m_current;

        Vector3 v1, v2;
        if (direction == Direction.LEFT)
        {
            // With LEFT the new page starts 768 * Utils.ScreenRatio() to the right and the old one
            // springs to the same offset on the left; RIGHT swaps the sides.
            v1 = new Vector3(768f * Utils.ScreenRatio(), 0, 0);
            v2 = new Vector3(768f * Utils.ScreenRatio() * -1, 0, 0);
        }
        else
        {
            v1 = new Vector3(768f * Utils.ScreenRatio() * -1, 0, 0);
            v2 = new Vector3(768f * Utils.ScreenRatio(), 0, 0);
        }

        m_current.transform.localPosition = v1;
        SpringPosition sp = SpringPosition.Begin(m_current.gameObject, Vector3.zero, 15);
        sp.eventReceiver = gameObject;
        sp.callWhenFinished = "CurrentSwipeComplete";

        SpringPosition.Begin(m_old.gameObject, v2, 15);

        return m_current;
    }

    protected void CurrentSwipeComplete()
    {
        Destroy(m_old);
    }

    protected void CloseCurrent()
    {
        Destroy(m_current);
        m_current = null;
    }

	public virtual void OpenMainMenu()
    {

    }

    protected override void OnScreenOrient(DeviceOrientation orient)
    {
        if (m_current == null)
            return;

 		// Looked up by type name; pages without a MenuScreen ignore orientation changes.
 		MenuScreen ms = m_current.GetComponent("MenuScreen") as MenuScreen;
        if (ms != null)
            ms.SetOrientation(orient);
    }

    public bool HasScreen()
    {
        return m_current != null;
    }

    public virtual void OnDrag(Vector2 delta) 
    {
        if (m_current != null)
        {
            m_current.GetComponent<ScreenPage>().OnDrag(delta);
        }
    }
}
