/*
 * Wraps one store section's scrolling panel, its item grid and its title label, so callers can set
 * the title and a width that resizes the panel's clip area and lines the grid and title up with
 * its left edge.
 */
using UnityEngine;

public class StoreSubpanel : MonoBehaviour
{
	public UIGrid m_grid;
	public UILabel m_titleLabel;
	
	// Use this for initialization
	void Start ()
	{
	
	}

	public float Width
	{
		set 
		{
			UIPanel panel = this.Panel.GetComponent<UIPanel>();
			panel.clipRange = new Vector4( panel.clipRange.x, panel.clipRange.y, value, panel.clipRange.w );			
			// The grid moves left by half the new width and the title sits 20 units further in.
			// For example, a width of 400 puts the grid at x = -200 and the title at x = -180.
			m_grid.transform.localPosition = new Vector3( value * -0.5f, m_grid.transform.localPosition.y, m_grid.transform.localPosition.z );
			m_titleLabel.transform.localPosition = new Vector3( value * -0.5f + 20.0f, m_titleLabel.transform.localPosition.y, m_titleLabel.transform.localPosition.z );
		}
	}
	
	public string Title
	{
		set
		{
			if( m_titleLabel != null )
			{
				m_titleLabel.text = value;
			}
		}
	}
	
	public UIGrid Grid
	{
		get
		{
			return m_grid;
		}
	}
	
	public UIDraggablePanel Panel
	{
		get
		{
			return this.GetComponentInChildren<UIDraggablePanel>();
		}
	}
}
