/*
 * Pages through a fixed set of tutorial page objects, first pointing the master tutorial atlas at
 * its HD or SD replacement and then showing page 0. ShowPage clamps the index and slides the old
 * and new pages with springs. It also updates the page count, disables the forward button on the
 * last page and hides the home button on the first. EndAnimation, called by the outgoing page's
 * spring, deactivates that page.
 */
using UnityEngine;

public class TutorialScreen : MenuScreen
{
	public GameObject[] m_tutorialPages;
	public UILabel		m_pageCount;
	public UIImageButton m_forwardButton;
	public UIImageButton m_backButton;
	public UIImageButton m_homeButton;
		
	private GameObject	m_oldPage;
	/// <summary>
	/// Stays -1 until the first page is shown, so the first ShowPage activates that page directly
	/// with no slide.
	/// </summary>
	private int			m_iPage = -1;
	
	// Use this for initialization
	void Start ()
	{
		UIAtlas master = Resources.Load( "Atlases/Tutorial Master", typeof( UIAtlas ) ) as UIAtlas;
		UIAtlas replacement;
		if( AtlasManager.UseHD() )
		{
			replacement = Resources.Load( "Atlases/HD/Tutorial HD", typeof( UIAtlas ) ) as UIAtlas;	
		}
		else
		{
			replacement = Resources.Load( "Atlases/SD/Tutorial SD", typeof( UIAtlas ) ) as UIAtlas;
		}
		
		master.replacement = replacement;
		
		for( int i = 0; i < m_tutorialPages.Length; ++i )
			m_tutorialPages[i].SetActive(false);
		
		ShowPage( 0 );
	}
	
	protected void NextPage()
	{
		ShowPage( m_iPage + 1 );
	}
	
	protected void PreviousPage()
	{
		// Going back from the first page leaves the screen through Back.
		if( m_iPage == 0 )
		{
			Back();
		}
		else
		{
			ShowPage( m_iPage - 1 );
		}
	}
	
	protected void ShowPage( int iIndex )
	{
		// make sure we aren't going out of bounds
		if(iIndex >= m_tutorialPages.Length)
			iIndex = m_tutorialPages.Length - 1;
		else if(iIndex < 0)
			iIndex = 0;
		
		// Because of clamping, NextPage on the last page arrives here and does nothing.
		if(iIndex == m_iPage)
			return;
		
		if(m_iPage == -1)
		{
			m_iPage = iIndex;
			m_tutorialPages[ m_iPage ].SetActive(true);
		} else
		{
			Animate( m_tutorialPages[ m_iPage ], m_tutorialPages[ iIndex ], ( iIndex > m_iPage ) );
			m_iPage = iIndex;
		}
	    
		if(m_pageCount != null)
	    	m_pageCount.text = (iIndex + 1) + " of " + m_tutorialPages.Length;
		
		if(iIndex == m_tutorialPages.Length - 1)
		{
			m_forwardButton.GetComponent<Collider>().enabled = false;
			m_forwardButton.normalSprite = "ForwardBTN_OFF";
			m_forwardButton.GetComponentInChildren<UISprite>().spriteName = m_forwardButton.normalSprite;
		}
		else
		{
			m_forwardButton.GetComponent<Collider>().enabled = true;
			m_forwardButton.normalSprite = "ForwardBTN_DOWN";
			m_forwardButton.GetComponentInChildren<UISprite>().spriteName = m_forwardButton.normalSprite;
		}
		
		if(iIndex == 0)
		{
			NGUITools.SetActive(m_homeButton.gameObject, false);
		}
		else
		{
			NGUITools.SetActive(m_homeButton.gameObject, true);
		}
	}
		
	/******Animation*******/
	protected void Animate( GameObject current, GameObject next, bool bLeft )
	{
		m_oldPage = current;
		next.SetActive(true);
		
		Vector3 moveTo;
		
		if(bLeft)
		{
			// Pages sit one screen width apart, 768 times the screen ratio. Moving forward, the
			// new page starts on the right and the current one springs off to the left; moving
			// back mirrors this.
			next.transform.localPosition = new Vector3( Utils.ScreenRatio() * 768, 0, 0 );
			moveTo = new Vector3(-1 * Utils.ScreenRatio() * 768, 0 ,0);
		} else
		{
			next.transform.localPosition = new Vector3( -1 * Utils.ScreenRatio() * 768, 0, 0 );
			moveTo = new Vector3(Utils.ScreenRatio() * 768, 0 ,0);
		}
		
		SpringPosition spring = SpringPosition.Begin(current, moveTo, 20);
		SpringPosition.Begin(next, Vector3.zero, 20);
		
		// Only the outgoing page's spring reports back, by method name, so EndAnimation hides
		// m_oldPage once it has slid away.
		spring.eventReceiver = this.gameObject;
		spring.callWhenFinished = "EndAnimation";
	}
	
	protected void EndAnimation()
	{
		m_oldPage.SetActive(false);
	}
}
