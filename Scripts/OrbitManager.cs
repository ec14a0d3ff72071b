using UnityEngine;

/// <summary>
/// Moves this object along a conic around a target, keeping the target at the far focus; the start
/// distance becomes the closest approach.
/// </summary>
public sealed class OrbitManager : MonoBehaviour
{
	public enum OrbitDirection
	{
		ORBIT_ANTICLOCKWISE,	// Objects orbit in anticlockwise fashion
		ORBIT_CLOCKWISE			// Objects orbit in clockwise fashion
	}
	public float	m_AngularSpeed = 5.0f;	// Orbital speed in degrees per second
	
	private Transform	m_MyTransform;		// For performance
	public GameObject	m_goObjectToOrbit;	// The actual object from which to obtain coordinates
	private Transform	m_tObjectToOrbit;	// For performance
	
	// The type of orbit
	public OrbitDirection	m_OrbitDirection;	// The direction of the orbit
	public float			m_Eccentricity;		// The eccentricity of the orbit

	// Orbital parameters
	private float			m_fSemiLatusRectum;	// The SemiLatusRectum of the orbit
	private float			m_fMinRadius;		// The minimum distance between this and object to orbit
	private float			m_fMaxRadius;		// The maximum distance between this and object to orbit
	private float			m_fPolarAngle;		// Value between 0 and 360.0f in a polar coordinate system
	private Vector3			m_vEmptyFocusOffset;// The vector from our actual position on the orbit and the actual object
	private Quaternion		m_qRotationMatrix;	// The rotation applied to the orbit
	private Vector3			m_vPosition;		// For performance
	private bool			m_bPause;			// Pause the orbit managemer on or off?

	// Use this for initialization
	void Start () 
	{
		m_MyTransform = transform;
		m_vPosition = Vector3.zero;
		
		// An eccentricity of exactly 1 would divide by zero when computing the max radius, so it
		// is pulled down to 0.9.
		if ( m_Eccentricity == 1.0f )
		{
			m_Eccentricity = 0.9f;
		}
		if ( m_goObjectToOrbit == null )
		{
			// Without a target the orbit stays paused for good, since Update never reads the
			// missing transform.
			m_bPause = true;
			Debug.LogError("OrbitManager no target to orbit for " + m_MyTransform.name);
			return;
		}	

		m_tObjectToOrbit = m_goObjectToOrbit.transform;

		// Calculate the minimum distance for the orbit
		m_fMinRadius = Vector3.Distance( m_MyTransform.position, m_tObjectToOrbit.position);

		// Calculate the semilatus rectum
		m_fSemiLatusRectum = m_fMinRadius *( 1.0f + m_Eccentricity );

		// Calculate the maximum distance for the orbit
		m_fMaxRadius = m_fSemiLatusRectum / ( 1.0f - m_Eccentricity );
		
		// Start at some random position on the polar curve
		m_fPolarAngle = Random.value * 360.0f;
		
		// Apply the specified orbital direction
		if( m_OrbitDirection == OrbitDirection.ORBIT_ANTICLOCKWISE )
		{
			// Positive speed gives the clockwise case; anticlockwise is the same path walked with
			// the sign flipped.
			m_AngularSpeed = -m_AngularSpeed;
		}

		// Now, we compute a rotation from the center of orbit (that is, the actual gameobject)
		Vector3 vDifference = m_tObjectToOrbit.position - m_MyTransform.position;

		// Normalize so we can build the rotation matrix from this vector
		vDifference.Normalize();

		// Make this vector extend to max orbit distance
		vDifference *= m_fMaxRadius - m_fMinRadius;

		// We do this for optimisation in Update()
		m_vEmptyFocusOffset = vDifference;

		// Normalize again to compute rotation matrix
		vDifference.Normalize();
		// Points the orbit's local z axis from this object toward the target, so angle 0 lies
		// along that line.
		m_qRotationMatrix = Quaternion.LookRotation( vDifference );
	}
	
	// Update is called once per frame
	void Update () 
	{
		if ( m_bPause ) 
		{
			// Alternatively, a permanent pause can be set through the at true and preventing it from ever being set back to false
			return;
		}
		// In update we calculate a new position on the orbit
		// We update the polar angle with the angular speed
		m_fPolarAngle += m_AngularSpeed * Time.deltaTime;
		
		// Do not let it exceed 360.0f
		if( m_fPolarAngle > 360.0f)
		{
			// Only the upper bound wraps; with anticlockwise (negative) speed the angle keeps
			// falling below zero, which cos and sin still handle.
			m_fPolarAngle -= 360.0f;
		}
		
		// Get the cosine of the angle
		float cos = Mathf.Cos( m_fPolarAngle * Mathf.Deg2Rad );

		// Caclulate the radial distance
		float fRadialDistance = m_fSemiLatusRectum / ( 1.0f + m_Eccentricity * cos );

		// Convert from polar to euclidean coordinates
		float eucX = fRadialDistance * Mathf.Sin( m_fPolarAngle * Mathf.Deg2Rad );
		// Conic radius p / (1 + e cos). With min radius 2 and e 0.5, p is 3, so the radius runs
		// from 2 at angle 0 to 6 at 180.
		float eucZ = fRadialDistance * cos;

		// Actually we should do the complete cross product here but since we know the up
		// direction we can cut a few corners here so the y will always be zero
		m_vPosition.x = eucX;
		// The orbit plane is kept flat in local space before the rotation tilts it.
		m_vPosition.y = 0.0f; 
		m_vPosition.z = eucZ;

		// Apply the rotation matrix we created earlier on during startup
		m_vPosition = m_qRotationMatrix * m_vPosition;

		// As a last step we adjust this object to the position of the target to orbit
		m_vPosition += m_tObjectToOrbit.position + m_vEmptyFocusOffset; 

		// Update our position
		m_MyTransform.position = m_vPosition;
	}
	
	public bool Pause
	{
		get
		{
			return m_bPause;
		}
		
		set
		{
			m_bPause = value;
		}
	}
}
