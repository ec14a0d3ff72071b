/*
 * Crate that tells the scene's KOTHManager to activate its next zone when activated, and by
 * default destroys itself on deactivation.
 */
using UnityEngine;

public class KOTHCrateEvent : Activatable
{
    public bool m_DestroyGameObject = true;

    private KOTHManager m_kothManager;

    /// <summary>
    /// This does not call base.Awake, so the cached transform is filled lazily through MyTransform.
    /// Activate depends on the manager found here.
    /// </summary>
    protected override void Awake()
    {
        m_kothManager = FindObjectOfType(typeof(KOTHManager)) as KOTHManager;

        if (m_kothManager == null)
        {
            Debug.LogWarning("Couldn't find KOTHMAN");
        }
    }

    public override bool Activate()
    {
        m_kothManager.ActivateNextZone();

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
}
