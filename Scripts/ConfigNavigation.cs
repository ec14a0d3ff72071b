/*
 * Next and back bar for a setup screen: Back calls Back on the assigned MenuScreen, and Next sends
 * it a "Next" message, so that screen must handle one. EnableNext switches the next button's
 * sprite and collider together, and Popup and Popdown slide the bar 200 units using a spring.
 */
using UnityEngine;

public class ConfigNavigation : MonoBehaviour
{
	public UIImageButton m_next;
	public UIImageButton m_back;

	private MenuScreen m_screen;

	private void Start()
	{
	}

	public MenuScreen ScreenPage
	{
		set
		{
			m_screen = value;
		}
	}

	protected void Back()
	{
		if (m_screen != null)
		{
			m_screen.Back();
		}
	}

	protected void Next()
	{
		if (m_screen != null)
		{
			m_screen.SendMessage("Next");
		}
	}

	public void EnableNext(bool bEnable)
	{
		m_next.enabled = bEnable;
		if (bEnable)
		{
			// The collider is switched along with the sprite, so a disabled next button does not
			// receive clicks.
			m_next.GetComponentInChildren<UISprite>().spriteName = m_next.normalSprite;
			m_next.GetComponentInChildren<UISprite>().MakePixelPerfect();
			m_next.collider.enabled = true;
		}
		else
		{
			m_next.GetComponentInChildren<UISprite>().spriteName = "ForwardBTN_OFF";
			m_next.GetComponentInChildren<UISprite>().MakePixelPerfect();
			m_next.collider.enabled = false;
		}
	}

	public void Popup()
	{
		// Popup moves the bar 200 units down and springs it back to where it started.
		Vector3 target = transform.localPosition;
		transform.localPosition -= new Vector3(0, 200, 0);
		
		SpringPosition.Begin(gameObject, target, 15.0f);
	}

	public void Popdown()
	{
		Popdown(null, string.Empty);
	}

	public void Popdown(GameObject receiver, string sCallback)
	{
		// Springs the bar 200 units below where it is now; when a receiver is given, sCallback is
		// called on it once the spring finishes.
		Vector3 target = transform.localPosition - new Vector3(0, 200, 0);
		SpringPosition sp = SpringPosition.Begin(gameObject, target, 15.0f);
		if (receiver != null)
		{
			sp.eventReceiver = receiver;
			sp.callWhenFinished = sCallback;
		}
	}
}
