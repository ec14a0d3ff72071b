/*
 * Damages and pushes nearby objects when activated, then destroys itself if m_DestroyGameObject is
 * set. FindTargets sweeps a sphere 1.5 times m_Range wide. Player, ally and ClickableObject hits
 * closer than m_Range go into m_targets, and ClickableObjects in the outer band go into
 * m_affected. ApplyEffect damages and knocks back figures, gives near ClickableObjects delayed
 * damage and a push, pushes the outer band without damage, reports the total for a Tiki bomb, and
 * calls Deactivate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExplosionEvent : Activatable
{
    /// <summary>
    /// Each further ClickableObject inside range gets its delayed damage 0.25 s after the previous
    /// one: 0.25, then 0.5, then 0.75.
    /// </summary>
    private const float EXP_OBJ_TIME_DELAY = .25f;

    public bool m_bTikiBomb = false;
    public bool m_DestroyGameObject = true;
    public int m_iDamageAmount = 2;
    public float m_Range = 4.0f;
    //solves issue with affecting ClickableObject
    public bool m_AffectFiguresOnly = false;

    private Queue<GameObject> m_targets;
    /// <summary>
    /// This is created only when m_AffectFiguresOnly is off, and ApplyEffect checks it for null.
    /// </summary>
    private Queue<GameObject> m_affected;

	public override bool Activate()
    {
        FindTargets();
        ApplyEffect();
        // Effects play after ApplyEffect has already called Deactivate. Unity carries out Destroy
        // only at the end of the frame, so the object is still usable here.
        PlayActivationEffects();
        return base.Activate();
    }

    public override bool Deactivate()
    {
        if (m_DestroyGameObject)
        {
            Destroy(gameObject);
        }

        return base.Deactivate();
    }

    protected void FindTargets()
    {
        m_targets = new Queue<GameObject>();
        if(!m_AffectFiguresOnly){
            m_affected = new Queue<GameObject>();
		}
        // The wider sweep finds the outer band between m_Range and 1.5 times m_Range; with m_Range
        // 4 the radius is 6.
        Collider[] hitColliders = Physics.OverlapSphere(MyTransform.position, m_Range*1.5f);
        GameObject thisObj = this.gameObject;
        for(int i=0; i<hitColliders.Length; ++i)
        {
            Collider col = hitColliders[i];
            if (col)
            {
                // This skips the explosion's own object.
                if (col.gameObject != null && thisObj != col.gameObject)
                {
                    if (col.gameObject.layer == 10 // player
                        || col.gameObject.layer == 9  // ally
                        || (!m_AffectFiguresOnly && col.gameObject.CompareTag("ClickableObject")))
                    {
                        // Distance is measured between transform positions. A collider whose
                        // centre is at or beyond m_Range is kept only if it is a ClickableObject,
                        // which goes to m_affected.
                        float distance = Vector3.Distance(col.gameObject.transform.position, MyTransform.position);
                        if(distance < m_Range)
                        {
                            m_targets.Enqueue(col.gameObject);
                        }
                        else if (!m_AffectFiguresOnly && col.gameObject.CompareTag("ClickableObject"))
                        {
                            m_affected.Enqueue(col.gameObject);
                        }
                    }
                }
            }
        }

    }

    protected virtual void ApplyEffect()
    {
        float expObjDelay = EXP_OBJ_TIME_DELAY;
        int totaldmg = 0;
        foreach (GameObject target in m_targets)
        {
            FigureBase figure = target.GetComponent<FigureBase>();
            if (figure)
            {
                if (figure.m_debug)
                {
                    Debug.Log("Applying damage to " + target.name);
                }

                if(!figure.IsDead())
                {
                    // Near ClickableObjects get damage on a timer plus a push instead of
                    // TakeDamage, so the hit lines up with their movement.
                    if (!m_AffectFiguresOnly && target.gameObject.CompareTag("ClickableObject"))
                    {
                        Vector3 direction = target.transform.position - MyTransform.position;
                        float distance = direction.magnitude;
                        direction.Normalize();

                        figure.SetDamageTimer(m_iDamageAmount, expObjDelay);//Delaying ties damage to the movement

                        // Push strength is m_iDamageAmount*2 divided by the distance in tiles,
                        // with anything within one tile treated as one tile. With damage 2, an
                        // object two tiles away gets 2 and an adjacent one gets 4.
                        float x = (distance / Utils.TILE_SIZE);
                        if (x < 1) x = 1;
                        figure.ApplyForce(direction * (m_iDamageAmount * 2 / x));

                        expObjDelay += EXP_OBJ_TIME_DELAY;
                    }
                    else
                    {
                        bool killed = figure.TakeDamage(m_iDamageAmount, null);
                        // This adds the nominal amount for every figure hit, not the health
                        // actually removed.
                        totaldmg += m_iDamageAmount;

                        // Only villains that survive the hit are knocked back.
                        if (!killed && figure.IsVillain())
                        {
                            Vector3 direction = target.transform.position - MyTransform.position;
                            // Bosses, and villains more than two tiles away (squared distance
                            // above 4 times the tile size squared), get 1 instead of 2.
                            int distanceTillCanMove = 2;
                            if(figure.IsBoss())
                            {
                                distanceTillCanMove = 1;
                            }
                            else if(direction.sqrMagnitude > Utils.TILE_SIZE*Utils.TILE_SIZE*4)
                            {
                                distanceTillCanMove = 1;
                            }

                            figure.Knockback(direction, distanceTillCanMove);
                        }
                    }
                }
            }
            else
            {
                Debug.LogWarning("ExplosionEvent::ApplyEffect Unable to get FigureBase for target: " + target.name);
            }

            // Hit effects play for every target, including dead figures and objects without a
            // FigureBase.
            PlayHitEffects(target);
        }

        //affect clickable objects
        if (m_affected != null)
        {
            float distance, x;
            Vector3 direction;
            foreach (GameObject o in m_affected)
            {
                FigureBase affectedFigure = o.GetComponent<FigureBase>();
                if (affectedFigure && !affectedFigure.IsDead())
                {
                    direction = o.transform.position - MyTransform.position;
                    distance = direction.magnitude;
                    direction.Normalize();

                    x = (distance / Utils.TILE_SIZE);
                    if (x < 1) x = 1;
                    // This uses the same push formula as near ClickableObjects, but deals no
                    // damage.
                    affectedFigure.ApplyForce(direction * (m_iDamageAmount * 2 / x));

                }
            }
        }

        if(m_bTikiBomb)
        {
            // The total stays 0 when only ClickableObjects were hit.
            TikiBombObj.SendData(totaldmg);
        }

        Deactivate();
    }
}
