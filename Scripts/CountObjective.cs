/*
 * Shared counting base: subclasses set m_iGoal and feed deltas through UpdateCount, which
 * completes the objective once the count reaches the goal. The count persists as an int in
 * PlayerPrefs. With m_bSession set, the count instead covers one match: it is reset at a fresh
 * start, then checked and zeroed at match end.
 */
using UnityEngine;

public abstract class CountObjective : Objective
{
    public int m_iCount;
    public int m_iGoal;
    public bool m_bSession;

    protected CountObjective()
    {
    }

    public override void Load(string sProperty)
    {
        m_iCount = PlayerPrefs.GetInt(sProperty, 0);
    }

    public override void Save(string sProperty)
    {
        PlayerPrefs.SetInt(sProperty, m_iCount);
    }

    public override void SetSession(bool bStart, bool bGameOver, bool bSave)
    {
        if (m_bSession)
        {
            if (bStart)
            {
                if (!bSave)
                {
                    m_iCount = 0;
                }
            }
            else
            {
                if (!m_bCompleted && m_iCount >= m_iGoal)
                {
                    Completed(false);
                }

                m_iCount = 0;
            }
        }
    }

    protected void UpdateCount(int iDelta)
    {
        if (!m_bCompleted)
        {
            m_iCount += iDelta;
            // Completion fires as soon as the goal is reached. After that, further deltas are
            // ignored.
            if (m_iCount >= m_iGoal)
            {
                Completed(false);
            }
        }
    }

    public override float GetProgress()
    {
        // A zero goal reports no progress instead of dividing by zero. Otherwise 3 of 4 gives
        // 0.75, and a final delta that overshoots, such as 3 plus 2 against a goal of 4, gives
        // 1.25.
        if (m_iGoal == 0)
        {
            return 0.0f;
        }
        return (float)m_iCount / (float)m_iGoal;
    }

    public override int GetAmount()
    {
        return m_iCount;
    }

    public override void AutoComplete()
    {
        m_iCount = m_iGoal;
        base.AutoComplete();
    }
}
