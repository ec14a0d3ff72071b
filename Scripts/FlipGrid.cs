using UnityEngine;

[System.Serializable]
public class FlipGrid : MonoBehaviour 
{
	GameObject m_center;

	float m_fHalfWidth;
	
	Transform[] m_tChildTransforms;
	Vector3[] m_tChildTargetPos;
	bool m_bResetPositions;

	void Start () 
	{
		m_fHalfWidth = GetComponent<UIGrid>().cellWidth * 0.5f;
		
		m_tChildTransforms = null;		
	}
	
	public void ResetPositions()
	{
		m_bResetPositions = true;       //Set to true and we'll reset in the next frame
	}

	void Update () 
	{
		float fHalfWidth = m_fHalfWidth;
		Transform tGridTransform = transform;
		Transform viewsTransform = tGridTransform.parent.transform;
		float fViewLocalX = viewsTransform.localPosition.x;
		// The parent view scrolls opposite to the content, so negating its x gives the grid-local
		// x currently at screen centre.
		float fMidX = fViewLocalX * -1f;

		float fTargetX;
		Transform t;
		Vector3 localPos;
		
		int numCenters = 0;
		
		// Child arrays are cached once and rebuilt only when empty or when ResetPositions was
		// called, so children added or reordered later are ignored until a reset.
		if (m_tChildTransforms == null || m_tChildTransforms.Length == 0 || m_bResetPositions) //If you haven't initialized the arrays, do it now.
		{
			m_tChildTransforms = null;        //Destroy old transforms, if any
			m_tChildTargetPos = null;
			
			int iNumChildren = tGridTransform.childCount;
			m_tChildTransforms = new Transform[iNumChildren];
			m_tChildTargetPos = new Vector3[iNumChildren];
			
			//Initialize the transforms and target positions
			for(int i=0; i<iNumChildren; i++)
			{
				Transform tChild = tGridTransform.GetChild(i);
				
				m_tChildTransforms[i] = tChild;
				// Each child's starting local position becomes its fixed target; only its z is
				// rewritten each frame.
				m_tChildTargetPos[i] = tChild.localPosition;
			}
			
			m_bResetPositions = false;
		}
		
		//If you have initialized the arrays, just process the children
		for(int i=0; i<m_tChildTransforms.Length; i++)
		{
			t = m_tChildTransforms[i];
			localPos = m_tChildTargetPos[i];
			
			fTargetX = localPos.x - fMidX;      //This is already in viewport space.
			// Depth grows with distance from the centre, so cards further out sit further back; at
			// centre x, 100 units away gives z of 100.
			localPos.z = Mathf.Abs(fTargetX);

            // A card within half a cell of the centre counts as centred; the test uses the current
            // position, not the target.
            if (fMidX - fHalfWidth <= t.localPosition.x && t.localPosition.x <= fMidX + fHalfWidth)			//This is the center one.
            {
				numCenters ++;
				localPos.z = 0f;
				// Slerp by deltaTime times 10 eases about a sixth of the way per frame at 60 fps.
				t.localPosition = Vector3.Slerp(t.localPosition, localPos, Time.deltaTime * 10f);
				t.localRotation = Quaternion.Slerp(t.localRotation, Quaternion.AngleAxis(0f,  Vector3.up), Time.deltaTime * 10f);
				
				//Keep track of which one center is.
				m_center = t.gameObject;
			}
			else if (t.localPosition.x < fMidX)				//to the left with some lag
			{
				// The last centred card keeps easing back to flat instead of snapping to the side
				// angle, so a card leaving the centre does not jump.
				if (t.gameObject != m_center)
				{
					t.localRotation = Quaternion.AngleAxis(-45f, Vector3.up);           //flat
				}
				else									//For center one, transition to 0 angle
				{
					t.localRotation = Quaternion.Slerp(t.localRotation, Quaternion.AngleAxis(0f, Vector3.up), Time.deltaTime * 10f);
				}
				t.localPosition = Vector3.Slerp(t.localPosition, localPos, Time.deltaTime * 10f);
			}
			else				//to the right								with some lag
			{
				if (t.gameObject != m_center)
				{
					t.localRotation = Quaternion.AngleAxis(45f, Vector3.up);			//flat	
				}
				else									//For center one, transition to 0 angle
				{
					t.localRotation = Quaternion.Slerp(t.localRotation, Quaternion.AngleAxis(0f, Vector3.up), Time.deltaTime * 10f);
				}

				t.localPosition = Vector3.Slerp(t.localPosition, localPos, Time.deltaTime * 10f);
			}

			//Remember the depth for the next frame
			m_tChildTargetPos[i].z = localPos.z;
		}
		// With overlapping cells two children can both pass the centre test, and m_center ends up
		// holding the later one.
		if (numCenters > 1)
			Debug.LogWarning ("MULTIPLE CENTERS");
	}

	void OnDrawGizmos()
	{
		Vector3 vMid = transform.parent.transform.position;
		Gizmos.DrawWireSphere(vMid, 0.125f);
		Vector3 vMid2 = transform.parent.transform.localPosition;
		vMid2.x *= -1;
		Gizmos.DrawSphere(transform.TransformPoint(vMid2), 0.125f);
	}
}
