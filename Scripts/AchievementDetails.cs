using UnityEngine;

/// <summary> Displays achievement icon, name, and progress </summary>
public class AchievementDetails : MonoBehaviour
{
    private const float PADDING = 0f;

    public UILabel m_nameLabel;                 // name of achievement
    public UILabel m_descriptionLabel;          // if blank, display level counting
    public UILabel m_currentLabel;              // active goal we need to accomplish
    public UILabel m_nextLabel;                 // next goal
    public UILabel m_changeLabel;               // how much just changed (i.e. +52 points )
    public UISprite m_icon;                     // image of achievement
    public UISlicedSprite m_progressBit;                    // progress bar (takes place of one of the sections in the bar)
    public UISlicedSprite m_progressCap;                    // final cap to the progress bar
    public bool m_bExtendedInfo;                // turned on when displaying achievements in the store

    UISlicedSprite[] m_steps;                  // bits of the main bar


    /// <summary> Displays achievement icon, name, 3 step progress bar, and description </summary>
    /// <param name="ach"> reference to the achievement we are displaying </param>
    public void SetExtendedAchievement( AchievementBase ach )
    {
        m_bExtendedInfo = true;
        SetAchievement( ach );
    }

    public void SetAchievement(AchievementBase ach, bool bFlashNewest = false, string sDelta = "" )
    {
        m_nameLabel.text = ach.m_AchievementName;
        m_icon.spriteName = ach.m_IconName;

        int iIndex, iNextScore;
        // iIndex is the goal reached and iNextScore the next threshold, or -1 when none is left,
        // as the label code reads it.
        ach.GetGoalReached( out iIndex, out iNextScore );
        m_steps = new UISlicedSprite[ach.m_Goals.Length];

        // extended info, adds information about stats and next goal remaining
        if (m_descriptionLabel != null)
        {
            m_descriptionLabel.text = ach.m_Description;

            if (m_bExtendedInfo)
            {
                // An index at or past the goal count means every level is done.
                if (iIndex >= ach.m_Goals.Length)
                {
                    m_descriptionLabel.text += "\nCOMPLETE";
                    m_nameLabel.color = new Color(0.5f, 1f, 0f);
                }
                else
                {
                    m_descriptionLabel.text += "\nNext Level At: " + CommaAmount( iNextScore );
                }
            }
        }            

        // A single goal uses only the cap, stretched across the whole bar width; the bit sprite is
        // destroyed.
        if (ach.m_Goals.Length == 1)
        {
            // just one goal, hide the bar and cap accordingly
            m_progressCap.transform.localScale = new Vector3(m_progressCap.transform.localPosition.x - m_progressBit.transform.localPosition.x, m_progressCap.transform.localScale.y, m_progressCap.transform.localScale.z);
            // Both branches set the same sprite, so the completed and unfinished states look alike
            // here.
            if (ach.MaxCount >= ach.GetLastGoal())
                m_progressCap.spriteName = "Fill Bar End";
            else
                m_progressCap.spriteName = "Fill Bar End";
            Destroy(m_progressBit);

            UpdateCounterLabels(ach.MaxCount, iNextScore, iIndex + 1, ach.GetLastGoal());
            return;
        }

        // extra cap to the array
        m_steps[0] = m_progressBit;
        // The bit is the first slot and the cap the last; the middle slots are clones of the bit.
        m_steps[ach.m_Goals.Length - 1] = m_progressCap;

        // add new steps
        for (int i = 1; i < ach.m_Goals.Length - 1; ++i)
        {
            UISlicedSprite step = NGUITools.AddChild(m_progressBit.transform.parent.gameObject, m_progressBit.gameObject).GetComponent<UISlicedSprite>();
            step.transform.localScale = m_progressBit.transform.localScale;
            m_steps[i] = step;
        }

        // set all of the sections accordingly
        float fSectionWidth;

        if (m_steps.Length == 2)
        {
            // With two goals, bit and cap each take half the distance between them.
            fSectionWidth = (m_progressCap.transform.localPosition.x - m_progressBit.transform.localPosition.x) * .5f;
            m_progressBit.transform.localScale = new Vector3(fSectionWidth, m_progressBit.transform.localScale.y, m_progressBit.transform.localScale.z);
            m_progressCap.transform.localScale = new Vector3(fSectionWidth, m_progressCap.transform.localScale.y, m_progressCap.transform.localScale.z);
        }
        else
        {
            // Width is the bar span less a fixed 280 units, with one border added per section so
            // the overlaps line up.
            fSectionWidth = m_progressCap.transform.localPosition.x - m_progressBit.transform.localPosition.x - (280.0f) + (m_steps.Length - 1) * m_progressBit.border.x;
            fSectionWidth /= m_steps.Length - 1;

            float fTempX = (m_progressBit.transform.localPosition.x);
            for (int i = 0; i < m_steps.Length - 1; ++i)
            {
                m_steps[i].transform.localScale = new Vector3(fSectionWidth, m_steps[i].transform.localScale.y, m_steps[i].transform.localScale.z);
                m_steps[i].transform.localPosition = new Vector3(fTempX, m_progressBit.transform.localPosition.y, m_progressBit.transform.localPosition.z);
                // Each section starts one border width left of the previous end so the sliced
                // edges overlap without a gap.
                fTempX += fSectionWidth - m_steps[i].border.x;
            }
        }

        // turn sections on and off, mark the one with the currently up for grabs bonus 'blinking'
        for (int i = 0; i < m_steps.Length - 1; ++i)
        {
            // Sections up to and including the reached index turn green and later ones stay white;
            // the cap is handled separately.
            if ( i > iIndex )
            {
                m_steps[i].spriteName = "Fill Bar Section";
                m_steps[i].color = Color.white;
            }
            else
            {
                m_steps[i].spriteName = "Fill Bar Section";
                m_steps[i].color = new Color(0.5f, 1f, 0f);
            }
        }

        //display a mark if the last achivement has been awarded
        if ( iIndex >= ach.m_Goals.Length )
        {
            m_progressCap.spriteName = "Fill Bar End";
            m_progressCap.color = new Color(0.5f, 1f, 0f);
            m_icon.spriteName += "FULL";
        }
        else
        {
            m_progressCap.spriteName = "Fill Bar End";
            m_progressCap.color = Color.white;
        }

        UpdateCounterLabels( ach.MaxCount, iNextScore, iIndex + 1, ach.GetLastGoal() );

        // user achieved a new goal we should mark this
        if (bFlashNewest && iIndex < m_steps.Length && iIndex > -1)
        {
            TweenColor newTween = TweenColor.Begin(m_steps[iIndex].gameObject, .5f, Color.yellow);
            newTween.from = Color.white;
            newTween.to = Color.yellow;
            newTween.style = UITweener.Style.PingPong;
        }

        //if we need to show score changed count, then show it accordingly here
        if (m_changeLabel != null)
            m_changeLabel.text = "+" + sDelta;
    }

    private void UpdateCounterLabels(int iCurrentValue, int iNextValue, int iNextIndex, int iMaxValue)
    {
        // next label
        if (m_nextLabel != null)
        {
            if (iNextValue > -1)
            {
                m_nextLabel.text = ShortAmount(iMaxValue);
            }
            else
            {
                //hide the nextLabel
                m_nextLabel.text = string.Empty;
            }
        }

        // current score label
        if (m_currentLabel == null) { return; }     // likely displaying info in a menu

        // Here the current value shows in the next label and overwrites the max value set above.
        if (iNextIndex >= m_steps.Length - 1)
        {
            // just one 'bar' so we need to display in the next one
            m_currentLabel.text = string.Empty;
            m_nextLabel.text = ShortAmount(iCurrentValue);
        }
        else
        {
            if (iNextIndex == m_steps.Length - 2)
            {
                //Last level is full, and we are in the last bar, 
                m_currentLabel.text = ShortAmount(iCurrentValue);
                Vector3 pos = m_steps[iNextIndex].transform.localPosition;
                // The label is shifted three quarters of a border into the active section.
                pos.x += m_progressBit.border.x * 0.75f;
                m_currentLabel.transform.localPosition = pos;
            }
            else if (iNextIndex >= 0)
            {
                m_currentLabel.text = ShortAmount(iCurrentValue);
                Vector3 pos = m_steps[iNextIndex].transform.localPosition;
                pos.x += m_progressBit.border.x * 0.75f;
                m_currentLabel.transform.localPosition = pos;
            }
        }
    }

    /// <summary> Adds comma thousand markers to an amount </summary>
    /// <param name="iValue"> amount to mark up </param>
    private string ShortAmount(int iValue)
    {
        // Below 10,000 commas are shown in full; larger values truncate, so 12,999 shows "12K" and
        // 2,500,000 "2M".
        if (iValue < 10000)
        {
            return CommaAmount(iValue);
        }

        if (iValue < 1000000)
        {
            return (iValue / 1000) + "K";
        }

        return (iValue / 1000000) + "M";
    }

    /// <summary> Adds comma thousand markers to an amount </summary>
    /// <param name="iValue"> amount to mark up </param>
    private string CommaAmount(int iValue)
    {
        if (iValue > 999)
        {
            // add comma
            string firstHalf = ((iValue % 1000)).ToString();

            // The remainder is left-padded to three digits, so 1,005 prints "1,005" rather than
            // "1,5". Only one comma is inserted, so 1,234,567 prints "1234,567".
            if (firstHalf.Length == 1)
            {
                firstHalf = "00" + firstHalf;
            }
            else if (firstHalf.Length == 2)
            {
                firstHalf = "0" + firstHalf;
            }

            return (iValue / 1000 + "," + firstHalf);
        }
        else
        {
            return iValue.ToString();
        }
    }
}
