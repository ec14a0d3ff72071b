/*
 * Mine or heal pad that hits figures when triggered. Activate plays effects and collects targets.
 * It takes the MineTrigger's activator, or every unit on the mine's tile when
 * m_bAffectActivatorOnly is off or when there is no activator but DontCancelOnExit is set. It then
 * deals damage scaled by each figure's PermClickHp, or a regen for a negative amount, and calls
 * Deactivate. Deactivate destroys the mine's parent when m_bDestroyOnUse is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MineEvent : Activatable
{
    public bool m_debug = false;
    public bool m_bAffectActivatorOnly = true;
    public bool m_bDestroyOnUse = true;
    public int m_iDamageAmount = 2;
    public bool m_iOverHeal = false;

    private Queue<GameObject> m_targets;

    public override bool Activate()
    {
        PlayActivationEffects();

        FindTargets();
        ApplyMineEffect();

        return base.Activate();
    }

    public override bool Deactivate()
    {
        if (m_bDestroyOnUse)
        {
            // This destroys whatever Utils.GetParent returns, not this object directly.
            Destroy(Utils.GetParent(gameObject));
        }

        return base.Deactivate();
    }

    protected void FindTargets()
    {
        m_targets = new Queue<GameObject>();
        if (m_bAffectActivatorOnly)
        {
            GameObject trigger = this.gameObject.GetComponent<MineTrigger>().Activator;

            if (trigger != null)
            {
                m_targets.Enqueue(trigger);
                if (m_debug)
                {
                    Debug.Log("MineEvent::FindTargets Activated by " + trigger.name);
                }
            }
            else if(DontCancelOnExit)
            {    
                // With no activator, DontCancelOnExit still lets the mine hit whoever stands on
                // its tile.
                EnqueueUnitsOnTile();
            }
            else
            {
                Debug.Log("MineEvent::FindTargets null activator");
            }
        }
        else
        {
            EnqueueUnitsOnTile();
        }
    }

    // Takes every unit standing on the mine's own tile.
    private void EnqueueUnitsOnTile()
    {
        GameObject[] targets = Utils.GetUnitsInTileRange(gameObject, 0);

        // A null result leaves m_targets empty. ApplyMineEffect answers that with only the hit
        // sound and floor effect.
        if (targets != null)
        {
            foreach (GameObject t in targets)
            {
                if (t)
                {
                    m_targets.Enqueue(t);
                    if (m_debug)
                    {
                        Debug.Log("MineEvent::FindTargets Found new target: " + t.name);
                    }
                }
            }
        }
    }

    protected virtual void ApplyMineEffect()
    {
        if(m_targets.Count == 0)
        {
            Utils.PlayEffect(m_effects.HitSound, gameObject.transform.position, false, null);
            Utils.PlayEffect(m_effects.FloorHitEffect, gameObject.transform.position, false, null);
        }

        foreach (GameObject target in m_targets)
        {
            FigureBase figure = target.GetComponent<FigureBase>();
            if (figure == null || figure.IsDead())
            {
                if (m_debug)
                {
                    Debug.Log("MineEvent::FindTargets FigureBase not found for " + target.name);
                }
                // This returns instead of continuing. The first target that is dead or has no
                // FigureBase ends the loop and skips Deactivate, so the mine is not used up.
                return;
            }

            //only damage is scaled, heals are not
            if (m_iDamageAmount >= 0)
            {
                // Damage 2 on a figure with PermClickHp 3 deals 6.
                int iTotalDmg = m_iDamageAmount * figure.PermClickHp;
                figure.TakeDamage(iTotalDmg, null);
            }
            else
            {
                figure.ApplyRegen(m_iDamageAmount, null, m_iOverHeal);
            }
            PlayHitEffects(target);
        }

        Deactivate();
    }

    /// <summary>
    /// If true, the survival start countdown will restart
    /// </summary>
    public override bool NeedAnotherCountdown()
    {
        TriggerBase triggerBase = this.gameObject.GetComponent<TriggerBase>();
        if (triggerBase && (triggerBase.m_triggerType == TriggerBase.TriggerType.Interval || 
            triggerBase.m_triggerType == TriggerBase.TriggerType.IntervalOnArea))
        {
            // This is true only while the mine has an activator and is still flagged active.
            return gameObject.GetComponent<MineTrigger>().Activator != null && m_bIsActive;
        }

        return false;
    }
}
