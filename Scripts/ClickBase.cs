/*
 * Drives a colored ring of click segments and a blob shadow that sit under a figure.
 * ClickRingSetup fetches a pooled dial prefab matching the figure's click count, indexes its
 * "Click_N" children and finds the blob shadow child. Later calls recolor segments as clicks are
 * spent, as damage is taken or as the selection changes, each reading the figure's current click.
 * SetOrientation starts a tilt toward a surface normal, and Orientate continues it each frame
 * until the figure is grounded and aligned. SpawningFigure shrinks the shadow, UpdateShadow scales
 * it while the spawn animation plays and DisplayShadow restores it; Destroy hands the ring object
 * back to the caller.
 */
using UnityEngine;

public sealed class ClickBase
{
	private const int MAX_CLICKS = 10;
	/// <summary>
	/// Copied from the figure in ClickRingSetup; it sizes m_tClicks and limits which Click_N
	/// children get indexed.
	/// </summary>
	private int m_iMaxClicks;

	private GameObject m_goClickBase;
	/// <summary>
	/// Target rotation computed by SetOrientation and approached step by step in Orientate.
	/// </summary>
	private Quaternion m_qClickBaseRotation;
	private FigureBase m_fbFigure;
    private Transform m_tClickBaseTransform;
	/// <summary>
	/// Indexed by click number from 1 to m_iMaxClicks, so entry n is segment Click_n; slot 0 is
	/// never filled.
	/// </summary>
	private Transform[] m_tClicks;

    private bool m_bIsOnscreen;
	/// <summary>
	/// Set by SetOrientation when a new target differs from the current rotation; cleared by
	/// Orientate once the figure is grounded and aligned, or by Destroy.
	/// </summary>
	private bool m_bNeedOrentation;
	
	// Blob Shadow		
	private Transform m_tBlobShadow;
	private GameObject m_goBlobShadow;
	/// <summary>
	/// True once the spawn animation is no longer playing (UpdateShadow) or the shadow has been
	/// forced to full size (DisplayShadow).
	/// </summary>
	private bool m_bOnGround;
	/// <summary>
	/// Chest position at setup time; UpdateShadow measures how far the chest has moved from it.
	/// </summary>
	private Vector3 m_vChestPosition;
	/// <summary>
	/// Shadow scale after the spawn shrink by 100; Vector3.zero means no shrink is pending, which
	/// SpawningFigure and Destroy test.
	/// </summary>
	private Vector3 m_vShadowStartScale;
	/// <summary>
	/// Lets UpdateShadow skip rescaling on its first airborne call.
	/// </summary>
	private bool m_bShadowInit;


    public enum SelectionType
    {
        SELECTED_NONE = 0,
        SELECTED_ALLY = 1,
        SELECTED_ENEMY = 2,
        SELECTED_INVALID_ENEMY = 3
    }

    private SelectionType m_eSelected;

	public ClickBase() { }

    public void ClickRingSetup( FigureBase fbFigure ) 
	{
        m_eSelected = SelectionType.SELECTED_NONE;
        m_fbFigure = fbFigure;
		m_iMaxClicks = m_fbFigure.GetMaxClicks();
		int currentClick = m_fbFigure.CurrentClick();

        // A dial is fetched only when none is held; a repeat call reuses the existing object and
        // only rebuilds the segment table and colors.
        if( m_goClickBase == null )
		{
			// A figure with 8 max clicks requests the pool Dials/Dial_8Clicks.
			string clickRingPoolName = "Dials/Dial_" + m_iMaxClicks + "Clicks";
            m_goClickBase = ResourceManager.RequestPooledResource(clickRingPoolName, fbFigure.GetPosition(), false, false);
			// Pooled resource was not found, create one
			if(m_goClickBase == null)
			{
				Debug.Log ("ClickBase::ClickRingSetup: Created new pool: " + clickRingPoolName);
				// Registers a pool of size 1 under that name and requests again; if that also
				// fails, the method logs and returns, leaving m_tClicks and the shadow unset.
				if(ResourceManager.RegisterPool(clickRingPoolName, 1))
				{
					m_goClickBase = ResourceManager.RequestPooledResource(clickRingPoolName, fbFigure.GetPosition(), false, false);
				}
			}
			
			if( m_goClickBase == null )
			{
				Debug.Log( "ClickRingSetup Failed to load " + clickRingPoolName );
				return;
			}
	
            m_goClickBase.layer = m_fbFigure.gameObject.layer;
            m_tClickBaseTransform = m_goClickBase.transform;
		    // This base facing is the same one SetOrientation composes with the surface tilt.
		    m_tClickBaseTransform.rotation = Quaternion.LookRotation(Vector3.right);
		}
		
		// One extra slot so click numbers can be used directly as indices.
		m_tClicks = new Transform[m_iMaxClicks+1];
		
		Transform[] tRingChildren = m_goClickBase.GetComponentsInChildren<Transform>();
		foreach ( Transform tChild in tRingChildren )
		{
			if( tChild.name.Contains( "Click_" ) )
			{
                tChild.gameObject.layer = m_goClickBase.layer;
				// Substring(6) drops the six characters of "Click_", so "Click_3" gives 3;
				// int.Parse throws if the rest is not a number.
				int iClick = int.Parse( tChild.name.Substring(6) );				
				if( iClick > 0 && iClick <= m_iMaxClicks )
				{
					m_tClicks[iClick] = tChild;
					Material mat = tChild.renderer.materials[0];
					if( mat )
					{
						// Segments above the current click are unspent and drawn translucent
						// green, and the others are black; with current click 2, Click_1 and
						// Click_2 turn black and Click_3 onward green.
						mat.color = iClick > currentClick ? new Color(0.2f, 0.8f, 0.2f, 0.5f) : Color.black;
					}
				}
			}			
			// Blob Shadow component
			else if( tChild.name.StartsWith( "blob" ) )
			{
                // A child already on layer 4 keeps it; any other layer is replaced by the ring's
                // layer.
                if (tChild.gameObject.layer != 4)
                {
                    tChild.gameObject.layer = m_goClickBase.layer;
                }
				m_goBlobShadow = tChild.gameObject;
				m_tBlobShadow = tChild;
				// Baseline for the distance test in UpdateShadow.
				m_vChestPosition = m_fbFigure.GetChestPosition();
			}
		}
	}
	
	/// <summary>
	/// Returns the ring object and drops this instance's reference to it, so later calls see a null
	/// ring and exit early. A shadow still shrunk from spawning is first restored to full size.
	/// </summary>
	public GameObject Destroy()
	{
        m_bNeedOrentation = false;

		if( !m_bOnGround && m_tBlobShadow != null && m_vShadowStartScale != Vector3.zero)
		{
			DisplayShadow();
		}

        GameObject goDestroy = m_goClickBase;
        m_goClickBase = null;

        return goDestroy;
	}

	// SetPosition
	public void SetPosition( Vector3 vPosition )
	{
        if (m_goClickBase) {
            m_tClickBaseTransform.position = vPosition;
        }
	}
	
	// SetOrientation
	public bool SetOrientation( Vector3 vHitNormal )
	{
		if (m_goClickBase == null)
		{
			return false;
		}

        // A normal equal to the ring's current up axis needs no change.
        if (vHitNormal == m_goClickBase.transform.up) {
            return false;
        }

		// Turns world up onto the hit normal, applied after the base facing.
		m_qClickBaseRotation = Quaternion.FromToRotation( Vector3.up, vHitNormal ) * Quaternion.LookRotation( Vector3.right );
		if( m_qClickBaseRotation != m_tClickBaseTransform.rotation )
		{
            // Takes one partial Slerp step now; Orientate continues it on later frames.
            m_tClickBaseTransform.rotation = Quaternion.Slerp(m_tClickBaseTransform.rotation, m_qClickBaseRotation, Time.deltaTime);
			m_bNeedOrentation = true;		
			return true;
		}
		
		return false;
	}
	
	// Call each update if need be.
	// This will slowly orientate the ring until it's normal to the surface.
	public bool Orientate()
	{
		if( !m_bNeedOrentation ) {
			return false;
		}
		
		// Each call moves a fraction of the remaining angle, six times the fraction used by
		// SetOrientation.
		m_tClickBaseTransform.rotation = Quaternion.Slerp( m_tClickBaseTransform.rotation, m_qClickBaseRotation, Time.deltaTime * 6);

		// The flag clears only when the figure is grounded and the rotation matches the target, so
		// it stays set while the figure is airborne.
		if( m_bOnGround && m_tClickBaseTransform.rotation == m_qClickBaseRotation  )
		{
			m_bNeedOrentation = false;
			return false;
		}
		return true;

	}
	
	/// <summary>
	/// Blackens the segment for the click being spent, located from the figure's current click.
	/// </summary>
	public void ClickRingRemove()
	{
		// Failsafe in case the destroy already happened on the client side...
		if (m_goClickBase == null)
		{
			return;
		}
		
		int nextClick = m_fbFigure.CurrentClick();
		// Returns when the current click is negative or at or past the maximum, which keeps n+1
		// inside the array.
		if( m_goClickBase == null || nextClick >= m_iMaxClicks || nextClick < 0 )
		{
			return;
		}
		// Current click n maps to segment n+1, so current click 3 blackens Click_4.
		Transform tClick = m_tClicks[nextClick+1];
		if(tClick)
		{
			Material mat = tClick.renderer.materials[0];
			if( mat )
			{
				mat.color = Color.black;
			}
			
			// At two below the maximum, the last segment (n+2 = m_iMaxClicks) turns red; with 8
			// max clicks and current click 6, Click_7 goes black and Click_8 red.
			if( nextClick == m_iMaxClicks-2 )
			{
				tClick = m_tClicks[nextClick+2];
				if( tClick )
				{
					mat = tClick.renderer.materials[0];
					if( mat )
					{
						mat.color = Color.red;					
					}
				}
			}
		}
		else
		{
			Debug.Log("tClick not found");
		}
	}

    bool ClickShouldShowDamage()
    {
        // With PermClickHp 9 the threshold is 6, so current click HP of 5 or less shows damage.
        return (m_fbFigure.CurrentClickHP < (m_fbFigure.PermClickHp * 2 / 3));
    }

	/// <summary>
	/// Turns the next segment (current click + 1) yellow when damaged. When not damaged it returns
	/// without change, unless bForce is set, in which case ClickRingShowFull restores that
	/// segment's normal color.
	/// </summary>
	public void ClickRingShowDamage(bool bForce = false)
	{
		// Failsafe in case the destroy already happened on the client side...
		if (m_goClickBase == null)
		{
			return;
		}
		
        if (!ClickShouldShowDamage())
        {
            if (bForce)
            {
                ClickRingShowFull();
            }
            return;
        }

		// The empty catch swallows any exception, such as an index past the array end when the
		// current click is at the maximum.
		try {
            Transform tClick = m_tClicks[m_fbFigure.CurrentClick() + 1];
            if (tClick)
            {
                Material mat = tClick.renderer.materials[0];
                if (mat)
                {
                    mat.color = Color.yellow;
                }
            }
		} catch {            
        }
    }

    /// <summary>
    /// Colors the next segment by selection state: pink-tinted for an ally, blue for an invalid
    /// enemy, otherwise the unspent green. The magenta used for enemies in ClickRingSelected is not
    /// applied here.
    /// </summary>
    public void ClickRingShowFull()
    {
        if (m_goClickBase == null)
        {
            return;
        }

        try
        {
            Transform tClick = m_tClicks[m_fbFigure.CurrentClick() + 1];
            if (tClick)
            {
                Material mat = tClick.renderer.materials[0];
                if (mat)
                {
                    if (m_eSelected == SelectionType.SELECTED_ALLY)
                    {
                        mat.color = new Color(1, 0.8f, 1, 0.5f);
                    }
                    else if (m_eSelected == SelectionType.SELECTED_INVALID_ENEMY)
                    {
                        mat.color = Color.blue;
                    }
                    else
                    {
                        mat.color = new Color(0.2f, 0.8f, 0.2f, 0.5f);
                    }
                }
            }
        }
        catch
        {
        }
    }

	/// <summary>
	/// Recolors every segment: spent ones black, and unspent ones by selection type when selected.
	/// When deselected, the next segment is yellow if damaged and the rest are green.
	/// </summary>
	public void ClickRingSelected( bool bSelected, SelectionType eSelection )
	{
        if (!bSelected)
        {
            m_eSelected = SelectionType.SELECTED_NONE;
        }
        else
        {
            m_eSelected = eSelection;
        }

		int nextClick = m_fbFigure.CurrentClick();

		for( int i = 1; i <= m_iMaxClicks; i++ )
		{
			Transform tClick = m_tClicks[i];
			if( tClick )
			{
				Material mat = tClick.renderer.materials[0];
				if( mat )
				{
					// With current click 2 and an ally selected, Click_1 and Click_2 are black and
					// Click_3 onward pink-tinted.
					if( i > nextClick )
					{
                        if (bSelected)
                        {
                            if (eSelection == SelectionType.SELECTED_ALLY)
                            {
                                mat.color = new Color(1f, 0.8f, 1f, 0.5f);
                            }
                            else if (eSelection == SelectionType.SELECTED_INVALID_ENEMY)
                            {
                                mat.color = Color.blue;
                            }
                            else
                            {
                                // SELECTED_ENEMY lands here, and so does SELECTED_NONE passed with
                                // bSelected true.
                                mat.color = new Color(1f, 0f, 1f, 0.5f);
                            }
                        }
                        else if ((i == (nextClick+1)) && ClickShouldShowDamage())
						{
							mat.color = Color.yellow;
						}
						else
						{
							mat.color = new Color(0.2f, 0.8f, 0.2f, 0.5f);
						}
					}
					else
					{
						mat.color = Color.black;						
					}
				}
			}
		}
	}
	
	// Called when the figure is spawning - used by the figure manager to remove the pop from scaling.
	public void SpawningFigure()
	{
		// A second call while a shrink is pending restores full size instead of shrinking again.
		if( m_tBlobShadow == null )
		{
			return;
		}
	
		if( m_vShadowStartScale != Vector3.zero )
		{
			DisplayShadow();
			return;
		}

		// temporarily shrink the shadow during spawn - so it can scale up with effect
		m_tBlobShadow.localScale /= 100f;
		// Stores the shrunk scale; DisplayShadow multiplies it back by 100.
		m_vShadowStartScale = m_tBlobShadow.localScale;
	}

	// DisplayShadow
	// Reinstates the original scale of the blob shadow - forces completion.
	public void DisplayShadow()
	{
		// Marks the figure grounded, multiplies the stored scale back by 100 and clears it, so
		// SpawningFigure and Destroy see no pending shrink.
		m_bOnGround = true;
		m_tBlobShadow.localScale = m_vShadowStartScale * 100f;
		m_vShadowStartScale = Vector3.zero;
	}

	public bool OnGround
	{
		get { return m_bOnGround; }
	}
	
	// UpdateShadow
	// Called when the Click ring is being created.
	public bool UpdateShadow()
	{
		// The figure counts as grounded as soon as its spawn animation stops playing.
		m_bOnGround = !m_fbFigure.IsAnimationPlaying(m_fbFigure.GetSpawnAnimationName());

		// Once we're on the ground, lets display the displayShadow
		if( m_bOnGround )
		{
			DisplayShadow();
		}
		else
		{
			if( !m_bShadowInit )
			{
				// The first airborne call only records initialization and reports the figure as
				// still falling.
				m_bShadowInit = true;
				return true;
			}

			// We want the chest position to be relative to the ring.
			Vector3 vChestPosition = m_fbFigure.GetChestPosition();
			// Distance the chest has moved since setup.
			float distance = Vector3.Distance( vChestPosition, m_vChestPosition );
			
			const float DODGE_FALLOFF_SPEED = 25.0f;
			const float DODGE_FALLOFF_DIST = 4.0f;
				
			if( distance < DODGE_FALLOFF_DIST )
			{
				if( distance > 0f && vChestPosition.y > m_vChestPosition.y)
				{
					// Within 4 units and above the baseline the scale falls off linearly by the
					// factor (4 - d) * 25, so d = 0.5 gives 87.5 times the shrunk scale and d near
					// 4 gives nearly 0.
					m_tBlobShadow.localScale = m_vShadowStartScale * ( DODGE_FALLOFF_DIST - distance ) * DODGE_FALLOFF_SPEED;
				}
				else
				{
					// At zero distance, or at or below the baseline, the shadow is full size.
					m_tBlobShadow.localScale = m_vShadowStartScale * 100f;
				}
			}
			else
			{
				// Beyond 4 units the shadow stays at its shrunk scale.
				m_tBlobShadow.localScale = m_vShadowStartScale;
			}
		}
		
		// True while the spawn animation plays, so callers keep calling each update.
		return !m_bOnGround;
	}
	
	public Transform GetMyTransform()
	{
		return m_tClickBaseTransform;
	}
	
	public bool IsMyGameObject( GameObject goToCompare )
	{
		// True for either the ring or its blob shadow object.
		return goToCompare == m_goClickBase || goToCompare == m_goBlobShadow;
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
        get { return m_bIsOnscreen; }
    }
}
