/*
 * Shows timed tutorial hints through IngameUI, at most one per Update call, and returns false once
 * disabled or when no UI exists. Most progress flags are static, so every instance shares them and
 * they outlive any one helper. Only the start timer and the low-health flag belong to each
 * instance. Callers mark actions through the Has* methods, which suppresses the matching hint.
 */
using UnityEngine;

// simple object that helps the player
public class PlayerHelper
{
    private float m_ftimer = 0f;

    private static bool m_bDisabled = false;

    private static bool m_bHasMoved = false;
    private static bool m_bHasFired = false;
    private static bool m_bHasOrderedAlly = false;
    private static bool m_bHasUsedSpecialPower = false;
    private static bool m_bDisplayLowHealthMsg = true;
    private bool m_bHasLowHealth = false;

    private void CheckToDisable()
    {
        if (m_bHasFired && m_bHasMoved && m_bHasOrderedAlly && !m_bDisplayLowHealthMsg && m_bHasUsedSpecialPower)
        {
            Disabled();
        }
    }

    // returns false if it is disabled
    public bool Update()
    {

        if (m_bDisabled || IngameUI.Instance == null)
        {
            return false;
        }

        float curTime = Time.time;

        // give a few seconds to get situated
        if (m_ftimer == 0)
        {
            m_ftimer = curTime;
        }
        // check for firing
        else if (!m_bHasFired && m_ftimer < curTime - 15 && !IngameUI.Instance.DisplayingMessage())
        {           
			// The delays are 15s for the fire hint, 45s for move, 240s for the special power and
			// 300s for the ally. Each waits until no message is showing. Because of the else-if
			// chain, 50s in with neither action done shows the fire hint first. The move hint
			// follows on a later frame, after that message ends. Each hint marks its own action
			// done, so it appears at most once.
			IngameUI.Instance.DisplayMessage(string.Empty, "Tap on a enemy to attack.", 3f);
			HasFired();
        }
        // check for moving		
        else if (!m_bHasMoved && m_ftimer < curTime - 45 && !IngameUI.Instance.DisplayingMessage())
        {
            IngameUI.Instance.DisplayMessage(string.Empty, "Tap on a empty square to move.", 3f);
            HasMoved();
        }
        // Tell player about Special POwer
        else if (!m_bHasUsedSpecialPower && m_ftimer < curTime - 240 && !IngameUI.Instance.DisplayingMessage())
        {           
            IngameUI.Instance.DisplayMessage(string.Empty, "To use special powers click the icon next to a portrait.", 3f);
            HasUsedSpecialPower();
        }
        // check for help
        else if (!m_bHasOrderedAlly && m_ftimer < curTime - 300 && !IngameUI.Instance.DisplayingMessage())
        {      
            // dont want to give advice on what to do when ally is dead
            if (Utils.GetGameState() != null
                && Utils.GetGameState().AllyChar != null)
            {
                friendly_ai ally = Utils.GetGameState().AllyChar.GetComponent<friendly_ai>();
                if (ally && !ally.IsDead())
                {
                    IngameUI.Instance.DisplayMessage(string.Empty, "You can tap an ally to select and order them.", 3f);                    
                }
            }
            // Marked done even when the hint was skipped because the ally is missing or dead.
            HasOrderedAlly();

        }//Low Health check		
        else if (m_bHasLowHealth && m_bDisplayLowHealthMsg && !IngameUI.Instance.DisplayingMessage())
        {
            m_bHasLowHealth = false;
            // The static flag limits the low-health hint to once for all helpers.
            m_bDisplayLowHealthMsg = false;

            IngameUI.Instance.DisplayMessage(string.Empty, "Find or buy a Med Kit to heal yourself!", 3f);
        }

        return !m_bDisabled;
    }

    public void HasMoved() { m_bHasMoved = true; }
    public void HasFired() { m_bHasFired = true; }
    public void HasOrderedAlly() { m_bHasOrderedAlly = true; }
    public static void HasUsedSpecialPower() { m_bHasUsedSpecialPower = true; }
    /// <summary>
    /// Counts as both moving and firing, which suppresses those two hints.
    /// </summary>
    public static void HasHighScore() { m_bHasMoved = true; m_bHasFired = true; }
    public void HasLowHealth() { m_bHasLowHealth = true; }
    public static void Disabled() { m_bDisabled = true; }

}
