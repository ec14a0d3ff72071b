/*
 * Base class for scene objects that are switched on and off. Activate and Deactivate set a shared
 * active flag and report success, and each subclass overrides them to do its own work before
 * calling back into these versions. It also caches the object's transform, holds the effect
 * manager used for activation and hit effects, and carries a flag exposed through
 * DontCancelOnExit.
 */
using UnityEngine;

public class Activatable : MonoBehaviour
{
    protected bool m_bIsActive = false;
    /// <summary>
    /// If true, the survival start countdown will restart
    /// </summary>
    public virtual bool NeedAnotherCountdown()
    {
        return false;
    }

    /// <returns>Returns false if unable to activate.</returns>
    public virtual bool Activate()
    {
        m_bIsActive = true;
        return m_bIsActive;
    }

    /// <returns>Returns false if unable to deactivate.</returns>
    public virtual bool Deactivate()
    {
        m_bIsActive = false;
        // Returns true once the flag is cleared, which matches the 'false means unable' contract
        // above.
        return !m_bIsActive;
    }

    public bool Activated { get { return m_bIsActive; } set { m_bIsActive = value; } }

    protected Transform m_myTransform = null;
    public Transform MyTransform 
    { 
        get 
        { 
            // This is a lazy fallback for when the property is read before Awake has cached the
            // transform.
            if (m_myTransform == null)
            {
                m_myTransform = this.gameObject.transform;
            }
            return m_myTransform;
        } 
    }

    protected virtual void Awake()
    {
        m_myTransform = this.transform;
    }
    public EffectManager m_effects;
    public GameObject m_offscreenPointer;
    public float m_fOverheadEffectHeight = 3.5f;

    protected virtual void PlayActivationEffects()
    {
        bool bLocalPlayer = false;
        // Effects play with no owning figure and as a non-local player, centred on this object.
        // They use the overhead height and half of it, so 3.5 by default gives 1.75.
        m_effects.PlayActivationEffects(null, m_myTransform, m_fOverheadEffectHeight, m_fOverheadEffectHeight/2.0f, bLocalPlayer);
    }

    protected virtual void PlayHitEffects(GameObject figure)
    {
        bool bIsLocalPlayer = false;

            FigureBase figureBase = figure.GetComponent<FigureBase>();
        // Objects without a FigureBase get no hit effect.
        if (figureBase)
        {
            m_effects.PlayHitEffects(figureBase, bIsLocalPlayer, PowerBase.AttackResult.SUCCESS);
        }
    }

    /// <summary>
    /// If true, don't cancel when the player exits your empty box.
    /// </summary>
    public bool m_bDontCancelOnExit = false;
    public bool DontCancelOnExit
    {
        get
        {
            return m_bDontCancelOnExit;
        }
        set
        {
            m_bDontCancelOnExit = value;
        }
    }
}
