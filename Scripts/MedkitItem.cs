/*
 * A medkit power that heals the figure using it. Activate fails with INVALID_ATTACK when there is
 * no FigureBase, when the figure is undamaged, or when it is dead. Otherwise it applies a regen of
 * m_iAmount plus a random bonus, which also prevents a KO, and stores the figure's current click
 * in the game save. The ally and player branches use separate save calls. It then plays the
 * configured hit sound and effects on the figure.
 */
using System;
using UnityEngine;

public class MedkitItem : SpecialPowerBase
{
    public int m_iAmount = 20;
    public int m_iBounusRandom = 1;

    public void Awake()
    {
        m_effectManager.HitSound = "Sounds/inventory/fx_sound_inventory_medkit";
        m_effectManager.OverheadHitEffect = "LORDAVIA/Particles/text/Equipment_Text_MedKit";
        m_effectManager.ChestHitEffect = "LORDAVIA/Particles/Powers/PowerUp_Healing_Hit";
    }

    public override PowerBase.AttackResult Activate(GameObject goAttacker, GameObject goTarget)
    {
        FigureBase attacker = goAttacker.GetComponent<FigureBase>();

        if (attacker == null)
        {
            Debug.Log("Medkit::Activate() couldn't get figurebase, will fail");
            return AttackResult.INVALID_ATTACK;
        }

        // Checked before the death test, so a dead figure that reports no damage logs "not
        // damaged".
        if (!attacker.IsDamaged())
        {
            Debug.Log("Medkit::Activate() figure not damaged");
            return AttackResult.INVALID_ATTACK;
        }
        if (attacker.IsDead())
        {
            Debug.Log("Medkit::Activate() figure dead");
            return AttackResult.INVALID_ATTACK;
        }

        int iHealAmt = m_iAmount;
        if (m_iBounusRandom > 0)
        {
            // The integer Random.Range excludes its upper bound. With the default bonus of 1 this
            // adds 0, so the heal is 20.
            iHealAmt += UnityEngine.Random.Range(0, m_iBounusRandom);
        }

        bool bPreventsKO = true;
        // The medkit's own GameObject is passed as the source of the regen.
        attacker.ApplyRegen(iHealAmt, gameObject, bPreventsKO);

        GameState gs = Utils.GetGameState();
        // Without a game state, the heal still applies but no minimum click is saved.
        if (gs)
        {
            if (attacker.IsAlly())
            {
                gs.GetGameSaveManager().SaveMinAllyClick(attacker.CurrentClick());
            }
            else
            {
                gs.GetGameSaveManager().SaveMinPlayerClick(attacker.CurrentClick());
            }
        }

        DoVisualEffect(goAttacker, iHealAmt);
        return AttackResult.SUCCESS;
    }

    protected void DoVisualEffect(GameObject figure, int iAmt)
    {
        FigureBase pFigure = figure.GetComponent<FigureBase>();
        // A figure with no FigureBase gets no effects, but the heal has already been applied.
        if (!pFigure)
        {
            return;
        }
        PlayHitEffects(pFigure, false, AttackResult.SUCCESS);
    }
}
