/*
 * Adds a power component, named by a string, to figures when activated, and then removes itself.
 * Activate plays this object's effects and gathers targets into m_targets: either the
 * MineTrigger's activator, or every collider on layer 9 or 10 within m_fRange. ApplyBuff then adds
 * or resets the power on each target and hands it to the figure. ApplyBuff ends by calling
 * Deactivate, which destroys this object, and OnDestroy then destroys the offscreen pointer too.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuffEvent : Activatable
{
    public bool m_debug = false;
    public float m_fRange;
    public string m_sBuffName;
    public bool m_bAffectActivatorOnly = true;
    public float m_fDuration = 5.0f;

    private Queue<GameObject> m_targets;

	public override bool Activate()
    {
        PlayActivationEffects();

        FindTargets();
        ApplyBuff();

		// This runs after ApplyBuff has already called Deactivate. That still works because Unity
		// carries out Destroy only at the end of the frame.
		PowerupObj.SendData (gameObject.name);
        return base.Activate();
	}

    public override bool Deactivate()
    {
        Destroy(gameObject);

        return base.Deactivate();
    }

    public void OnDestroy()
    {
        if (m_offscreenPointer != null)
        {
            Destroy(m_offscreenPointer);
        }
    }

    protected void FindTargets()
    {
        m_targets = new Queue<GameObject>();
        if (m_bAffectActivatorOnly)
        {
            // This needs a MineTrigger on the same object. If its Activator is null, the target
            // queue stays empty.
            GameObject trigger = this.gameObject.GetComponent<MineTrigger>().Activator;

            if (trigger != null)
            {
                m_targets.Enqueue(trigger);
            }
            else
            {
                Debug.Log("FindTargets null activator");
            }
        }
        else
        {
            Collider[] hitColliders = Physics.OverlapSphere(this.gameObject.transform.position, m_fRange);
            foreach (Collider col in hitColliders)
            {
                if (col)
                {
                    if (col.gameObject != null)
                    {
                        // Layers 10 and 9 are labelled player and ally in ExplosionEvent.
                        if (col.gameObject.layer == 10 || col.gameObject.layer == 9)
                        {
                            m_targets.Enqueue(col.gameObject);
                        }
                    }
                }
            }
        }
    }

    protected virtual void ApplyBuff()
    {
        foreach (GameObject target in m_targets)
        {
            if (m_debug)
            {
                Debug.Log("Applying effect to " + target.name);
            }

            FigureBase figure = target.GetComponent<FigureBase>();
           
            if (m_debug && figure == null)
            {
                Debug.Log("FigureBase not found for " + target.name);
            }

            if (figure == null)
            {
                continue;
            }

            // The component is looked up and added by its type name, so m_sBuffName must name a
            // SpecialPowerBase type. An existing instance is reset and reused instead of adding a
            // second one.
            SpecialPowerBase powerScript = target.GetComponent(m_sBuffName) as SpecialPowerBase;
            if (powerScript == null)
            {
				powerScript = target.AddComponent(m_sBuffName) as SpecialPowerBase;
            }
            else
            {
                powerScript.Reset();
            }

            // The duration is set on both new and reused components.
            powerScript.Duration = m_fDuration;
            // figure comes from a GetComponent that can return null; targets without one are
            // skipped above.
            figure.AddEffect(powerScript);

            DoVisualEffect(target, powerScript);
        }

        // Deactivate runs even when no targets were found, so the event is used up either way.
        Deactivate();
    }

    protected void DoVisualEffect(GameObject figure, SpecialPowerBase buff)
    {
        buff.m_effectManager.PlayHitEffects(figure.GetComponent<FigureBase>(), false, PowerBase.AttackResult.SUCCESS);
    }
}
