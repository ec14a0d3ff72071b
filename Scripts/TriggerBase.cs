using UnityEngine;

/// <summary>
/// Shared base for tile triggers: activation filters, countdown timing, blinking hooks and
/// animation lookup.
/// </summary>
public class TriggerBase : MonoBehaviour
{
	public enum TriggerType
	{
		OnAwake,
		Area,
		Interval,
		IntervalOnArea
	}
	public TriggerType m_triggerType = TriggerType.Area;
	public Activatable m_myEvent;
	
	public bool m_bIgnoreHeroes = false;
	/// <summary>
	/// Defaults ignore villains, allies and offscreen units, so heroes trigger unless configured
	/// otherwise.
	/// </summary>
	public bool m_bIgnoreVillains = true;
	public bool m_bIgnoreAllies = true;
	public bool m_bIgnoreOffscreen = true;
	public bool m_bIgnoreOrderedAllies = false;
	
	protected bool m_bCountdownActive = false;
	
	public float m_fCountdownTime = 2.0f;
	protected float m_fCountdown;
	
	public string m_sIconName = "mfv_logo.jpg";
	public float m_fDrawSize = 2.5f;

	protected GameObject m_activator;
	public GameObject Activator
	{
		get { return m_activator; }
		set { m_activator = value; }
	}
	
	public string m_sAnim = "Take 001";
	protected Animation m_myAnimation;
	
	public bool CountdownActive
	{
		get { return m_bCountdownActive; }
	}

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
		
		// Make it appear slightly smaller than the tile.
		Gizmos.DrawCube (transform.position, new Vector3 (m_fDrawSize * 0.8f, m_fDrawSize * 0.8f, m_fDrawSize * 0.8f));
		Gizmos.DrawWireCube (transform.position, new Vector3 (m_fDrawSize, m_fDrawSize, m_fDrawSize));
		
		if (m_sIconName.Length > 0)
		{
			Gizmos.DrawIcon (transform.position, m_sIconName, true);	
		}
	}
	
	protected virtual void Awake()
	{
		InitAnimation();
		// OnAwake fires the event immediately; Interval starts timing right away with no unit
		// needed.
		if ((m_triggerType == TriggerType.OnAwake))
		{
			m_myEvent.Activate();
		}
		if (m_triggerType == TriggerType.Interval)
		{
			StartCountdown ();
		}
	}
	
	protected virtual void Update()
	{
		if (m_bCountdownActive)
		{
			float fUpdateTime = Time.deltaTime;
			
			m_fCountdown -= fUpdateTime;
	
			// The blink hook runs only while a countdown is active, using the same frame delta.
			BlinkerUpdate(fUpdateTime);
			
			if (m_fCountdown <= 0.0f)
			{
				// The countdown stops before Activate so an event that asks for another countdown
				// can restart it cleanly.
				StopCountdown ();
				
				if(m_myEvent)
				{
					m_myEvent.Activate();
				
					
					if (m_myEvent.NeedAnotherCountdown())
					{
						PlayAnimation (m_sAnim);
						StartCountdown ();
						
					}
				}
			}
		}
		// This also runs in the frame where a countdown just ended, so interval triggers may
		// restart twice; StartCountdown only resets the timer.
		if  (!m_bCountdownActive)
		{
			if (m_triggerType == TriggerType.Interval || m_triggerType == TriggerType.IntervalOnArea)
			{
				// Interval triggers keep restarting until the event stops asking for another
				// countdown; Update assumes m_myEvent is set.
				if (m_myEvent.NeedAnotherCountdown())
				{
					PlayAnimation (m_sAnim);
					StartCountdown ();
				}
			}
		}
	}
	
	// If this is called, we're starting the countdown that will eventually activate the event.
	// This should generally just be used by subclasses (it's protected!), but is virtual so they can extend it.
	protected virtual void StartCountdown ()
	{
		// A countdown of 2.0 with 60 fps frames expires after about 120 updates.
		m_fCountdown = m_fCountdownTime;
		m_bCountdownActive = true;
	}
	
	// If this is called, we're stopping the countdown. This just kills it, it doesn't do things that happen
	// at the end of a countdown (i.e. start another one).
	// This should generally just be used by subclasses (it's protected!).
	protected void StopCountdown ()
	{
		m_bCountdownActive = false;
	}
	
	// This just does anything needed to do some kind of "warning to viewer this trigger is active".
	// It is called during the update handler, so extenders can be fancy if needed.
	protected virtual void BlinkerUpdate(float fUpdateTime)
	{
	}
	
	// Colliders may sit on a child object (e.g. the model), so go up the hierarchy to find the root unit.
	protected GameObject GetColliderParent (Collider collider)
	{
		GameObject parent = collider.gameObject;
		// Climbs to the root of the hierarchy, so the result is the top-level object even if the
		// unit is nested under a container.
		while (parent.transform.parent && parent.transform.parent.gameObject)
		{
			parent = parent.transform.parent.gameObject;
		}
		
		return parent;
	}

	// This takes a UI Sprite built on the overlay and gives it to the activated component....its job is to
	// hook it up to a ui_control_base so it will actually show up in the manager for UI portions
	public void SetOffscreenPointer(GameObject goOffscreenPointer)
	{
		if (m_myEvent != null)
		{
			m_myEvent.m_offscreenPointer = goOffscreenPointer;
		}
	}
	
	protected void InitAnimation()
	{
		// The component's own Animation wins; otherwise the first one found in children is used,
		// or null if there is none.
		if (animation)
		{
			m_myAnimation = animation;
		}
		else
		{
			// Init first animation in children found.
			Animation[] possibleAnimations = GetComponentsInChildren<Animation>();
			foreach (Animation myAnimation in possibleAnimations)
			{
				if (myAnimation != null)
				{
					m_myAnimation = myAnimation;
					break;
				}
			}
		}
	}

	protected virtual void PlayAnimation(string sAnimation)
	{
		if (m_myAnimation == null)
		{
			return;
		}

		// Clip lookup uses sAnimation while wrap mode is set on m_sAnim; these agree only when
		// callers pass m_sAnim.
		if (m_myAnimation[sAnimation] != null)
		{
			m_myAnimation[m_sAnim].wrapMode = WrapMode.Once;
			m_myAnimation.Play(sAnimation);
		}
	}
}
