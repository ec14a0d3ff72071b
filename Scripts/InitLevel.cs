/*
 * Prepares a level on start. It finds and caches the scene's GameState, asks it to load the player
 * and allies, and registers pools and sounds for what their powers spawn before preloading the
 * registered audio. In debug mode it also creates a dev menu object and an FPS display object.
 * LoadFigureResources walks every PowerBase on a figure and registers one entry per projectile,
 * tracer, effect and sound.
 */
using UnityEngine;

public class InitLevel : MonoBehaviour
{
    private GameState m_gameState;

    public string m_sDefaultChar =	"Ironman_ta";
    public bool m_debug = false;

    // Use this for initialization
    private void Start()
    {
		// If the scene has no GameState, loading and registration are skipped entirely.
		if (GetGameState() != null)
		{
		    GetGameState().LoadPlayer();
            GetGameState().LoadAllies();
            // This runs after LoadPlayer and LoadAllies. A null PlayerChar or AllyChar is ignored
            // by LoadFigureResources.
            LoadFigureResources(GetGameState().PlayerChar);
            LoadFigureResources(GetGameState().AllyChar);
		    // The preload comes after every RegisterSound call, so it covers the clips registered
		    // above.
		    ResourceManager.PreloadRegistedAudioclips();
        }

        if (m_debug)
        {
            GameObject o = new GameObject("Dev Menu");
            // Components are added by type name string.
            o.AddComponent("DevMenu");

            o = new GameObject("FPS Display");
            o.AddComponent("FPSManager");
        }
    }

    private void LoadFigureResources(GameObject figure)
    {
        if (figure == null)
        {
            return;
        }

        // Each power registers its own entries, with a count of 1 for every resource, even when
        // powers share the same effect.
        PowerBase[] ablities = figure.GetComponents<PowerBase>();
        foreach (PowerBase ability in ablities)
        {
            ResourceManager.RegisterPool(ability.m_sProjectile, 1);
            ResourceManager.RegisterPool(ability.m_sTracer, 1);
            EffectManager em = ability.m_effectManager;
            if (em != null)
            {
                ResourceManager.RegisterPool(em.WeaponEffect, 1);
                ResourceManager.RegisterPool(em.OverheadKOEffect, 1);
                ResourceManager.RegisterPool(em.ChestKOEffect, 1);
                ResourceManager.RegisterPool(em.FloorKOEffect, 1);
                ResourceManager.RegisterPool(em.OverheadHitEffect, 1);
                ResourceManager.RegisterPool(em.ChestHitEffect, 1);
                ResourceManager.RegisterPool(em.FloorHitEffect, 1);
                // Activation effects and the activation sound are not registered when the effect
                // manager skips activation effects.
                if (!em.SkipActivationEffects)
                {
                    ResourceManager.RegisterPool(em.OverheadActivationEffect, 1);
                    ResourceManager.RegisterPool(em.HeadActivationEffect, 1);
                    ResourceManager.RegisterPool(em.ChestActivationEffect, 1);
                    ResourceManager.RegisterPool(em.FloorActivationEffect, 1);
                    ResourceManager.RegisterSound(em.ActivationSound, 1);
                }
                ResourceManager.RegisterPool(em.OverheadCritEffect, 1);
                ResourceManager.RegisterPool(em.ChestCritEffect, 1);
                ResourceManager.RegisterPool(em.FloorCritEffect, 1);
                ResourceManager.RegisterPool(em.OverheadMissEffect, 1);
                ResourceManager.RegisterPool(em.ChestMissEffect, 1);
                ResourceManager.RegisterPool(em.FloorMissEffect, 1);
                ResourceManager.RegisterSound(em.MissSound, 1);
                ResourceManager.RegisterSound(em.HitSound, 1);
                ResourceManager.RegisterSound(em.KOSound, 1);
                ResourceManager.RegisterSound(em.CritSound, 1);
            }
        }
    }
    protected GameState GetGameState()
    {
        if (m_gameState == null)
        {
            // FindObjectOfType scans the whole scene, so the result is cached. If nothing is found
            // the field stays null and the search repeats on the next call.
            m_gameState = FindObjectOfType(typeof(GameState)) as GameState;
        }
        return m_gameState;
    }
}
