/*
 * Base for pages hosted by ScreenManager: it holds the manager reference set through Menu and has
 * empty virtual hooks for start-up data and drags, which subclasses override.
 */
using UnityEngine;

public class ScreenPage : MonoBehaviour 
{
	private ScreenManager m_manager;

	public void SetOrientation(DeviceOrientation orient)
	{
	}


	public virtual void InitData(object data)
	{
	}

	public virtual ScreenManager Menu 
	{
		get { return m_manager; }

		set 
		{ 
			m_manager = value;
		}
	}

	public virtual void OnDrag(Vector2 delta) {}


}
