using UnityEngine;

public class IsometricCamera : MonoBehaviour
{			
	private readonly float m_fFOV				= 24.0f;		// Field Of View along 45 degrees
	/// <summary>
	/// Must be kept in step with the FOV above if either changes.
	/// </summary>
	private readonly float m_fInvTanFOV			= 4.70463f;		// Precalculated from line above
	private readonly float m_fSquareInMeters	= 2.5f;			// This is the size of a single grid in the game.
	private readonly float m_fDefaultZoomRadius = 5.0f;			// Based on 1.0 on tan(fov/2). not as impressive in a 90degree angle, too narrow.
	
	// Mechanics Behaviour
	private readonly float m_fPlayerAllySeparationThreshold = 6.25f;	// The max distance between ally and player. m_fSquareInMeters * 2.5f
	private readonly float m_fPinchMin = 14.0f;							// The maximum zoom in when pinching
	private readonly float m_fPinchMax = 34.0f;							// The maximum zoom out when pinching
	
	private readonly float m_fCameraMovementBufferMultiplier = 0.5f;	// This is the perentage of the old camera targetspace in the new camera space in order to create a buffer between player movement and camera movement in order to create a smoother transition between points.
	// Debugging
	public bool m_bDebug;												// Set to true to create reference points for testing the camera.
	
	// member variable.
	private bool m_bIsActive = false;
	private Transform m_tMainCameraTransform = null;		// Transform of the mainCamera
	private Transform m_tCameraTarget = null;				// The actual target this object is following.
	private Transform m_tMyTransform = null;
	private Transform m_tPlayerTransform = null;
	private GameState m_gameState = null;			
	private OrbitPoint m_orbitPoint;
	private FigureBase m_allyFigureBase;
	/// <summary>
	/// Far-off sentinel so the first frame's distance exceeds 50000 and snaps straight onto the
	/// player.
	/// </summary>
	private Vector3 m_lastCameraTarget = new Vector3(-1e+20f, -1e+20f, -1e+20f);

	// Camera
	public float m_fDistanceBehindTarget = 18.0f;							// The max distance the camera need to be behind the target
	public float m_fCameraHeight = 34.0f;								// The heigt the camera is going to have
	private float m_fTargetHeight;																// The calculated perpendicular height from the target using tans
	private float m_fMinHeight = 5.0f;															// For Pinch zoom DISABLED
	private float m_fMaxHeight = 100.0f;														// For Pinch zoom DISABLED
	
	// These boolean values are for debugging new camera modes
	private bool m_bCenterOnAllyAndPlayer = true;	// Default true CenterPoint between ally and player else just player position
	private bool m_bApplyOrbitBounds = true;		// Used for making the camera fly above the yard towards the sidelines if getting close to the edge of the orbit
	// Use this for initialization
	void Start ()
	{
		// Starts fully zoomed out, at the top of the pinch range.
		m_fCameraHeight = m_fPinchMax;
	}

	void Awake()
	{
		// we need to find the main _camera_ not just the first scene camera
		if (Camera.main)
			m_tMainCameraTransform = Camera.main.transform;

		if (m_tMainCameraTransform == null )
		{
			Debug.Log("Failed to assign a main camera to IsometricCamera!");
			// Disabled here, so LateUpdate never runs without a main camera.
			this.enabled = false;	// Cannot use this camera setup
		}
		
		m_tCameraTarget = transform;
		
		if ( m_tCameraTarget != null )
		{
			if( m_bDebug )
			{
				Debug.Log("IsometricCamera GameObject Loc: (" + gameObject.transform.position.x + ", " + gameObject.transform.position.z + ")");	
			}
		}
		else 
		{
			Debug.Log("Unable to get transform for this object");	
		}
		// Returns early until IsActive is set, as it starts false.
		ApplyCameraPosition();
	}


	// The camera is set here
	private void ApplyCameraPosition()
	{
		if ( m_tCameraTarget == null )
		{
			Debug.Log ("No target");	
			return;	// There is no point in doing anything
		}
		
		if ( !IsActive )
		{
			return;
		}
		
		if ( m_gameState == null )
		{
			m_gameState = (GameState)FindObjectOfType(typeof(GameState));
			
			if ( m_gameState == null )
			{
				Debug.Log ("Cannot get GameState");	
				// Retried on every frame until a GameState exists.
				return;	// Trying to find it
			}
			m_tPlayerTransform = m_gameState.PlayerChar.transform;
		}
		else if( m_tPlayerTransform == null )
		{
			m_tPlayerTransform = m_gameState.PlayerChar.transform;
		}

	
		// Start calculating the transformation, starting with the player location
		Vector3 vTargetPosition 	= m_tPlayerTransform.position;

		if (m_orbitPoint == null)
		{
			// Find the orbit point
			OrbitPoint[] orbitPoints = FindObjectsOfType(typeof(OrbitPoint)) as OrbitPoint[];
			if (orbitPoints.Length < 1)
			{
				Bounds bounds = new Bounds(vTargetPosition, vTargetPosition);
				Renderer[] renderers = FindObjectsOfType(typeof(Renderer)) as Renderer[];
				foreach (Renderer r in renderers)
				{
					bounds.Encapsulate(r.bounds);
				}

				GameObject op = new GameObject("OrbitPoint");
				// The new point is not assigned here; it is found by the search on the next frame.
				op.AddComponent("OrbitPoint");
				op.transform.position = bounds.center;
			}
			else
			{
				m_orbitPoint = orbitPoints[0];
				m_orbitPoint.GenerateBounds();
			}
		}

		if( m_gameState.TeamSize > 0 && m_bCenterOnAllyAndPlayer)
		{
			GameObject goAlly = m_gameState.AllyChar;
			
			if ( goAlly && m_allyFigureBase == null )
			{
				m_allyFigureBase = goAlly.GetComponent<FigureBase>();
			}
		}

		float fOffsetSquare = m_fSquareInMeters;
		Vector3 vCameraTarget = m_lastCameraTarget;

		float startRadius = m_fSquareInMeters * 2.25f;
		Vector3 distance = vTargetPosition - vCameraTarget;
		distance.y = 0.0f;
		float distMag = distance.magnitude;
		
		if ( distMag > 50000.0f )
		{
			vCameraTarget = vTargetPosition;
		}
		else if ( distMag > (startRadius - fOffsetSquare) * m_fCameraMovementBufferMultiplier)
		{
			// Dead-zone follow: radius 5.625 minus square 2.5 gives 3.125, halved to 1.5625. The
			// target moves only by how far the player is beyond that.
			vCameraTarget.x += (distance.x / distMag) * (distMag - (startRadius - fOffsetSquare) * m_fCameraMovementBufferMultiplier);
			vCameraTarget.z += (distance.z / distMag) * (distMag - (startRadius - fOffsetSquare) * m_fCameraMovementBufferMultiplier);
			vCameraTarget.y = vTargetPosition.y;
		}

		Vector3 vPlayerPosition = vTargetPosition;
		vTargetPosition = m_bCenterOnAllyAndPlayer? vCameraTarget : vPlayerPosition;
		m_lastCameraTarget = vTargetPosition;

		// find the 'pull back' distance and effective height

		m_fDistanceBehindTarget = startRadius * m_fInvTanFOV;
		// Height calculation
		// map (14..34) -> (0..1)
		float f = (m_fCameraHeight - m_fPinchMin) / (m_fPinchMax - m_fPinchMin);
		// f = (0..1)
		float finv = 1.0f - f;
		// Pinch fraction f blends the lagged target (at 34, f=1) with the raw player position and
		// pull-back (at 14, f=0).
		vTargetPosition = (f * vTargetPosition) + (finv * vPlayerPosition); 
     	m_fDistanceBehindTarget = (f * m_fDistanceBehindTarget) + (finv * m_fCameraHeight);

		m_fTargetHeight = vTargetPosition.y + m_fDistanceBehindTarget;						// Use Tan to set the perpendicular angle
		Vector3 cameraPosition = vTargetPosition;
		Vector3 normalVector = Vector3.back + Vector3.left;
		
		if ( m_orbitPoint != null )
		{
			normalVector = vTargetPosition - m_orbitPoint.GetStartLoc();
			normalVector.y = 0.0f;

			if ( m_bApplyOrbitBounds == true)
			{
				float boundDistance = m_orbitPoint.GetBound(normalVector.x, normalVector.z);	// The distance to the end of the grid/ring
				if ( boundDistance > 0.0f )														// A negative value means that the camera path is steadily growing
				{
					float targetDistance = normalVector.magnitude;								// The distance from playing field "center"

					// Height bonus if limiting reached or pull out zoom to give a view of the arenas sidelines
					if ( targetDistance + m_fDistanceBehindTarget > boundDistance )
					{
						// Near the arena edge the pull-back is capped at the bound and half the
						// overflow goes into extra height instead.
						m_fTargetHeight += ((targetDistance + m_fDistanceBehindTarget) - boundDistance) * 0.5f;
						m_fDistanceBehindTarget = (boundDistance - targetDistance);
					}
				}
			}
		}

		normalVector = normalVector.normalized;				

		// Without an orbit point the camera sits diagonally back and left of the target.
		cameraPosition += normalVector * (m_fDistanceBehindTarget);			
		cameraPosition.y = m_fTargetHeight;
			
		// Apply the new position
		m_tMainCameraTransform.position = cameraPosition;
		
		// set the required direction vector
		SetUpRotation(vTargetPosition);
	}


	// Update is called once per frame
	void LateUpdate ()
	{
		ApplyCameraPosition();
	}
	
	
	/// <summary>
	/// Sets the up rotation.
	/// Sets the camera towards a point in space
	/// </summary>
	/// <param name="centerPos">Position.</param>
	private void SetUpRotation( Vector3 centerPos )
	{
		// Where is the camera?
		Vector3 relativPos = m_tMainCameraTransform.position;

		// Calculate in what direction it should face
		Vector3 targetDir = centerPos - relativPos;

		// Where should it look?
		m_tMainCameraTransform.rotation = Quaternion.LookRotation(targetDir);
	}
	#region GETTERS & SETTERS
	public float CameraHeight
	{
		get { return m_fCameraHeight; }
		set {
		// Values outside 5..100 are silently ignored.
		if( value >= m_fMinHeight && value <= m_fMaxHeight ) 
			m_fCameraHeight = value; 
		}
	}
	
	public bool IsActive
	{
		get { return m_bIsActive; }
		set { m_bIsActive = value; }
	}
	
	public bool CenterOnAllyAndPlayer
	{
		get { return m_bCenterOnAllyAndPlayer; }
		set { m_bCenterOnAllyAndPlayer = value; }
	}
	
	/// <summary>
	/// [DEBUG] Lerps the current camera target towards the players position a special way to avoid jumping
	/// </summary>
	public void UpdateCenterOnLastCameraTarget()
	{
		
		if( m_tPlayerTransform )
			m_lastCameraTarget = Vector3.Lerp(m_lastCameraTarget, m_tPlayerTransform.position, Time.deltaTime);
	}
	
	public bool ApplyOrbitBounds
	{
		get { return m_bApplyOrbitBounds; }
		set { m_bApplyOrbitBounds = value; }
	}
	
	public Vector3 GetCameraPosition() 
	{
		return m_tMainCameraTransform.position;
	}
	
	public Vector3 GetCameraDirection()
	{
		return m_tMainCameraTransform.forward;
	}
	
	#endregion
}
