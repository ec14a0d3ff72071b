/*
 * Draws one dot per page in a centred row, 15 units apart, with the current page's dot larger and
 * highlighted. Setup rebuilds the row by cloning the template dot, and SetPage restyles the dots.
 */
using UnityEngine;
using System.Collections.Generic;

public class NavigationDotDisplay : MonoBehaviour {

	public UISprite m_dotSprite;
	
	protected List<UISprite> m_dots;

	protected float m_fZeroScale;

	// Use this for initialization
	void Start () {
		m_fZeroScale = m_dotSprite.transform.localScale.x;
	}
	
	public void Setup(int iPages, int iStart)
	{
		//If dots already exist clear them
		if(m_dots == null)
		{
			m_dots = new List<UISprite>();
			m_dots.Add(m_dotSprite);
		}
		else
		{
			// Destroys every clone but keeps the template sprite, which always stays as the first
			// dot.
			foreach(UISprite eachDot in m_dots)
			{
				if(eachDot != m_dotSprite)
					Destroy(eachDot.gameObject);
			}
			m_dots.Clear();
			m_dots.Add(m_dotSprite);
		}
		
		GameObject dot;
		
		//Determine Dot start position
		float fDotPos = (15 * (iPages-1)) * -0.5f;
		m_dotSprite.transform.localPosition = new Vector3(fDotPos, 0.0f, 0.0f);
		fDotPos+=15.0f;
		
		for(int i = 1; i < iPages; i++)
		{
			dot = NGUITools.AddChild(gameObject, m_dotSprite.gameObject);
			m_dots.Add(dot.GetComponent<UISprite>());
			dot.GetComponent<UISprite>().depth = i;
			dot.transform.localPosition = new Vector3(fDotPos, 0.0f, 0.0f);
			dot.transform.localScale = m_dotSprite.transform.localScale;
			fDotPos+=15.0f;
		}
		
		SetPage(iStart);
	}
	
	public void SetPage(int iPage)
	{

		// Out-of-range pages are clamped to the first or last dot.
		if(iPage < 0)
			{iPage = 0;}
		else if(iPage >= m_dots.Count)
			{iPage = m_dots.Count - 1;}

		for(int i = 0; i < m_dots.Count; i++)
		{
			if(i == iPage)
			{
				m_dots[i].spriteName = "highlight_dot";
				m_dots[i].transform.localScale = new Vector3(12.0f,12.0f,12.0f);
			}
			else
			{
				m_dots[i].spriteName = "unhighlight_dot";
				m_dots[i].transform.localScale = new Vector3(8.0f,8.0f,8.0f);
			}
		}
	}

}
