using UnityEngine;

// Special kind of trigger: still has an animation that must be in the scene to use, but its animation is played
// using a random interval timer.
public class AnimatedTrigger : MineTrigger
{
	/// <summary>
	/// Offscreen traps neither count down nor fire; the flag is kept current by the visibility
	/// callbacks below.
	/// </summary>
	public bool m_bDontAnimateOffscreen = true;

	public float		m_fPauseTime = 2.0f;
	protected float		m_fPauseTimer;
	protected Vector3	m_vMyCenter;
	public bool			m_bIsOnscreen = false;

	public EffectManager m_effects;
	
	public const float m_fTileSize = 2.5f;
	
	protected override void Awake()
	{
		// A zero countdown means the base timer expires on the frame it starts, so activation
		// follows the trap animation with no delay.
		m_fCountdownTime = 0.0f;
		m_vMyCenter = Utils.GetTileCenterPosition(gameObject.transform.position);
		InitAnimation();
		InitPauseCountdown();
	}
	
	/// <summary>
	/// The pause timer only runs while the animation is idle and the trap is onscreen, so the trap
	/// cannot refire mid-animation.
	/// </summary>
	protected override void Update()
	{
		// If playing my animation, we don't care about the rest.

		if (m_myAnimation.IsPlaying (m_sAnim))
		{
			return;
		}

		if (!this.IsOnscreen)
		{
			return;
		}
		
		
		if (CountdownComplete(Time.deltaTime))
		{
			// If we have an active unit, process collision with it.
			GameObject[] goUnits = Utils.GetUnitsInTileRange (gameObject, 0);
			if (goUnits != null)
			{
				foreach (GameObject goUnit in goUnits)
				{
					// Force a trigger enter.
					if (goUnit != null)
					{
						// Calls the mine logic directly, skipping this class's own guard, because
						// the animation has not started yet at this point.
						base.OnTriggerEnter (goUnit.collider);
					}
				}
			}
			
			if (m_effects != null)
			{
				m_effects.PlayActivationEffects(gameObject, gameObject.transform, 2.0f, 1.0f, false);
			}
			
			// Play after the forced collisions so the units already on the tile are hit once, and
			// later entries pass the IsPlaying check.
			PlayAnimation (m_sAnim);
			InitPauseCountdown();
		}
		
		base.Update ();
	}
	
	void InitPauseCountdown()
	{
		// Random.value adds 0 to 1 second, so with the default 2.0 each pause lasts 2 to 3
		// seconds.
		m_fPauseTimer = m_fPauseTime + Random.value;
	}
	
	bool CountdownComplete (float fDeltaTime)
	{
		m_fPauseTimer -= fDeltaTime;
		if (m_fPauseTimer <= 0.0f)
		{
			return true;
		}

		return false;
	}

	// Don't process our collider handler if we're not active right now.
	protected override void OnTriggerEnter (Collider other)
	{	
		// Units only trigger while the trap animation is running.
		if (m_myAnimation.IsPlaying (m_sAnim))
		{
			if (m_bDebug)
			{
				Debug.Log (name + " active, will fire");
			}
			base.OnTriggerEnter (other);
		}
		else
		{
			if (m_bDebug)
			{
				Debug.Log (name + " not active, will not fire");
			}
		}
	}	
	
	// Doing this empty turns it off.
	protected override void OnTriggerExit (Collider other)
	{
	}
	
	void OnBecameVisible()
	{
		m_bIsOnscreen = true;
	}

	void OnBecameInvisible()
	{
		m_bIsOnscreen = false;
	}
	
	public bool IsOnscreen
	{
		get
		{
			return m_bIsOnscreen;
		}
	}
}
