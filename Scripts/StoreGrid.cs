using UnityEngine;

/// <summary>
/// A grid helper to organoize storw items.
/// </summary>
public class StoreGrid : MonoBehaviour
{
	public float	m_cellHeight	= 200.0f;
	public float	m_cellWidth		= 200.0f;
	public int		m_pageWidth		= 4;
	public int		m_pageHeight	= 2;
	
	
	// Use this for initialization
	void Start()
	{
	}
	
	
	public void Reposition()
	{
		Transform t = transform;
		
		int iPage = 0;
		// Default 4x2 gives 8 children per page.
		int iPageSize = m_pageWidth * m_pageHeight;
		
		// Offsets to center the items on the page
		float fOffsetX = m_cellWidth * 1.5f;
		float fOffsetY = m_cellHeight * 0.6f;
		
		for(int i = 0; i < t.childCount; i++)
		{
			// Each page restarts at row 0, so children beyond one page overlap the first page's
			// slots within this grid.
			if(i >= iPageSize * (iPage + 1))
			{
				iPage++;
			}
			
			int iPageIndex = i - iPage * iPageSize;
			
			Vector3 childPos = t.GetChild(i).transform.localPosition;
			
			childPos.x = (iPageIndex % m_pageWidth) * m_cellWidth - fOffsetX;
			// Integer division picks the row; rows step downward from +0.6 cell heights.
			childPos.y = -Mathf.Floor(iPageIndex / m_pageWidth) * m_cellHeight + fOffsetY;
			
			t.GetChild(i).transform.localPosition = childPos;
		}
	}
}
