/*
 * Shows a sequence of dialog lines on screen when activated. Each DialogItem becomes its own
 * GUIText object, stacked downward from a base location. Update waits until the current item's
 * timeout runs out or its OnGUI button is clicked. ManageDisplayQueue may then drop the oldest
 * line and shift the others up, and SetNextItem adds the next line. When the queue is empty, the
 * event deactivates and destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class DialogItem
{
    public string m_sText = "dummy text dummy text dummy text dummy text";
    public Texture2D m_image = null;
    public bool m_bShowButton = false;
    public string m_sButtonText = "continue";
    public bool m_bUseTimeout = false;
    /// <summary>
    /// A timeout of -1 means the item never times out (see NextItemReady).
    /// </summary>
    public float m_fTimeout = -1.0f;
}

public class StoryEvent : Activatable
{
	public bool m_bPauseGame = true;
	public int m_iMaxDisplay = 3; //show this many messages at a time.
    public DialogItem[] m_dialogItems;
    /// <summary>
    /// This is the viewport position of the first line. Each queued line sits m_offset (0.05)
    /// lower.
    /// </summary>
    Vector3 m_v3BaseLoc = new Vector3(0.004f, 0.9f, 0f);
    float m_offset = 0.05f;
    public float m_fDefaultRemoveTime = 2.5f;
    public string m_sEventName = "none";

    int m_iCurrentItemIndex = 0;
    Queue<GUIText> m_displayQueue;

    bool m_bUseTimer = false;
    float m_fDisplayTimeRemaining = 0;
    bool m_bUseButton = false;
    bool m_bButtonClicked = false;
    float m_fRemoveCountdown;

    public override bool Activate()
    {
        m_displayQueue = new Queue<GUIText>();
        m_fRemoveCountdown = m_fDefaultRemoveTime;

		SetNextItem(); //display first item
        return base.Activate();
	}

    public override bool Deactivate()
    {
        Destroy(gameObject);

        return base.Deactivate();
    }

    bool SetNextItem()
    {   
        bool bMoreItems = false;
        // Past the last item nothing is added, so from then on the queue only shrinks.
        if (m_iCurrentItemIndex < m_dialogItems.Length)
        {
            //get next item
            m_bUseTimer = m_dialogItems[m_iCurrentItemIndex].m_bUseTimeout;
            m_fDisplayTimeRemaining = m_dialogItems[m_iCurrentItemIndex].m_fTimeout;
            m_bUseButton = m_dialogItems[m_iCurrentItemIndex].m_bShowButton;
            m_bButtonClicked = false;
            //create display item
            GameObject goDisplayItem = new GameObject(GetItemName(m_iCurrentItemIndex));
            GUIText text = goDisplayItem.AddComponent("GUIText") as GUIText;
            // The new line goes below those already queued; with two queued, y = 0.9 - 0.1 = 0.8.
            text.transform.Translate(m_v3BaseLoc.x, m_v3BaseLoc.y - m_offset * m_displayQueue.Count, m_v3BaseLoc.z);
            text.text = m_dialogItems[m_iCurrentItemIndex].m_sText;
            m_displayQueue.Enqueue(text);
            // The removal countdown restarts from this item's timeout instead of the default.
            m_fRemoveCountdown = m_fDisplayTimeRemaining;
            m_iCurrentItemIndex++;
        }
        return bMoreItems;
    }

    void ManageDisplayQueue()
    {
        if (m_displayQueue == null)
        {
            return;
        }

        bool bBumpList = false;
        // At capacity the oldest line is removed before the next one is added.
        if (m_displayQueue.Count >= m_iMaxDisplay)
        {
            bBumpList = true;
        }

        m_fRemoveCountdown -= Time.deltaTime;
        if (m_fRemoveCountdown < 0)
        {
            bBumpList = true;
            m_fRemoveCountdown = m_fDefaultRemoveTime;
        }

        if (bBumpList)
        {
            GUIText text = m_displayQueue.Dequeue();
            // Each remaining line takes the position of the one ahead of it, starting with the
            // removed line's position, so the whole list moves up one slot.
            Vector3 v3TempLoc = text.transform.position;
            Destroy(text.gameObject);
            Vector3 v3dif;
            foreach (GUIText resetLoc in m_displayQueue)
            {
                v3dif = resetLoc.transform.position;
                resetLoc.transform.position = v3TempLoc;
                v3TempLoc = v3dif;
            }
        }

        if (m_displayQueue.Count == 0)
        {
            Deactivate();
        }
    }

    private string GetItemName(int iItemIndex)
    {
        return "dialogItem_" + iItemIndex;
    }

    private bool NextItemReady()
    {
        bool bNextItemReady = false;

        // When the timer is off or the timeout is -1, only the button can move the dialog on.
        if (m_bUseTimer && m_fDisplayTimeRemaining != -1)//-1 never timeout
        {
            m_fDisplayTimeRemaining -= Time.deltaTime;
            if (m_fDisplayTimeRemaining <= 0)
            {
                m_fDisplayTimeRemaining = 0;
                bNextItemReady = true;
            }
        }

        // OnGUI sets m_bButtonClicked when the item's button is pressed.
        if (m_bUseButton && m_bButtonClicked)
        {
            bNextItemReady = true;
        }

        return bNextItemReady;
    }

    void OnGUI()
    {
        if (Activated && m_bUseButton && !m_bButtonClicked && m_iCurrentItemIndex > 0)
        {
            // The button belongs to the item added last, since SetNextItem has already moved the
            // index past it.
            if (GUILayout.Button(m_dialogItems[m_iCurrentItemIndex - 1].m_sButtonText))
            {
                m_bButtonClicked = true;
            }
        }
    }

    void Update()
    {
        if (!Activated)
        {
            return;
        }

        // Lines change only when the current item is ready, so the removal countdown also advances
        // only on those frames.
        if (!NextItemReady())
        {
            return;
        }
        
        ManageDisplayQueue();
        SetNextItem();    
    }
}
