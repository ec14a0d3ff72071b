/*
 * Marks a spawn point in a scene. It draws an editor marker showing its box, optional icon and
 * facing direction, and gives callers a start position and rotation plus used and prefab-name
 * values that they manage.
 */
using UnityEngine;

public class FriendlyStart : MonoBehaviour
{
	public bool m_bIsPlayerStart = false;

	public bool m_bSnapToGround = false;
	private const float RAY_HEIGHT_OFFSET = 2f;
	public int m_iUseOrder = 0;

	public bool m_bSpawnAtCenter = true;
	public float m_fSquareSize = 2.5f;

	public string m_sPrefabName;
	public string m_sIconName;
	public string m_sLayerName = "trap99";
	
	private bool m_bIsUsed = false;

	public float m_fArrowLength = 1.5f;

	public float m_fDrawX = 1.5f;
	public float m_fDrawY = 1.5f;
	public float m_fDrawZ = 1.5f;

	private Vector3 m_tempPos;

	void OnDrawGizmos()
	{
		Vector3 myLoc = transform.position;

		myLoc.x -= m_fSquareSize / 2f;
		myLoc.z -= m_fSquareSize / 2f;

		Gizmos.color = Color.yellow;
		if( m_bIsPlayerStart == true )
		{
			Gizmos.color = Color.white;
		}

		// The arrow runs three arrow lengths along forward; its two head strokes start 80% of the
		// way out and 20% to either side.
		float _arrowLength = m_fArrowLength * 3f;

		Gizmos.DrawWireCube( transform.position, new Vector3( m_fDrawX, m_fDrawY, m_fDrawZ ) );

		if( m_sIconName.Length > 0 )
		{
			Gizmos.DrawIcon( transform.position, m_sIconName, true );
		}
		
		Gizmos.DrawLine( transform.position, transform.position + (transform.forward * _arrowLength) );

		m_tempPos = transform.position + transform.right * _arrowLength * 0.2f;
		m_tempPos += transform.forward * _arrowLength * 0.8f;
		Gizmos.DrawLine( m_tempPos, transform.position + (transform.forward * _arrowLength) );
		
		m_tempPos = transform.position - transform.right * _arrowLength * 0.2f;
		m_tempPos += transform.forward * _arrowLength * 0.8f;
		Gizmos.DrawLine( m_tempPos, transform.position + (transform.forward * _arrowLength) );
	}

	public Vector3 GetStartLoc()
	{
		Vector3 start = new Vector3( transform.position.x,
		                            transform.position.y,
		                            transform.position.z );
		
		if( m_bSnapToGround == true )
		{
			// Replaces only the height, using the value Utils.GetHeightAt returns for this
			// position with the ray offset and the fixed third argument.
			start.y = Utils.GetHeightAt( start, RAY_HEIGHT_OFFSET, 62982 );
		}
		
		// When not centred, the point shifts by half the square in x and z; with the default 2.5,
		// that is +1.25 on each axis.
		if( m_bSpawnAtCenter == false )
		{
			start.x += ( m_fSquareSize / 2f );
			start.z += ( m_fSquareSize / 2f );
		}
		return start;
	}

	public Quaternion GetStartRotation()
	{
		return transform.rotation;
	}

	/// <summary>
	/// Gets or Sets if this Player Start is currently used
	/// </summary>
	/// <value>True of in use already</value>
	public bool IsUsed
	{
		// The flag is only stored here; nothing in this class sets it.
		get { return m_bIsUsed; }
		set { m_bIsUsed = value; }
	}

	/// <summary>
	/// Gets or Sets the Name of the Figure Prefab that should spawn here
	/// </summary>
	/// <value>The Name of the Figure Core</value>
	public string PrefabName
	{
		get { return m_sPrefabName; }
		set { m_sPrefabName = value; }
	}
}
