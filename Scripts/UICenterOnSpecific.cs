using UnityEngine;

/// <summary>
/// The game's variant of NGUI's UICenterOnChild: put on a grid under a UIDraggablePanel, it springs
/// the panel so a given child (by object or index) sits at the panel's centre. After the player
/// drags, it centres the nearest child and tells the listener (SendMessage(fn, child transform)).
/// </summary>
public class UICenterOnSpecific : MonoBehaviour
{
	public float m_fSpringStrength = 8f;

	protected UIDraggablePanel m_drag;
	protected GameObject m_centeredObject;
	protected GameObject m_listener;
	protected string m_sListenerFunction;

	public GameObject centeredObject
	{
		get { return m_centeredObject; }
	}

	public void SetListener(GameObject listener, string sFunction)
	{
		m_listener = listener;
		m_sListenerFunction = sFunction;
	}

	void OnEnable()
	{
		FindPanel();
	}

	public void CenterOn(int iIndex)
	{
		if (iIndex >= 0 && iIndex < transform.childCount)
		{
			CenterOn(transform.GetChild(iIndex).gameObject);
		}
	}

	public void CenterOn(GameObject target)
	{
		if (target != null && FindPanel())
		{
			SpringTo(target.transform);
		}
	}

	protected bool FindPanel()
	{
		if (m_drag == null)
		{
			m_drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
			if (m_drag != null)
			{
				m_drag.onDragFinished = OnDragFinished;
			}
		}
		return m_drag != null;
	}

	// The panel's centre in world space.
	protected Vector3 PanelCenter(UIPanel panel)
	{
		Transform dt = panel.transform;
		Vector4 clip = panel.clipRange;
		Vector3 vCenter = dt.localPosition;
		vCenter.x += clip.x;
		vCenter.y += clip.y;
		return dt.parent != null ? dt.parent.TransformPoint(vCenter) : vCenter;
	}

	protected void SpringTo(Transform target)
	{
		UIPanel panel = m_drag.panel;
		if (panel == null)
		{
			return;
		}
		m_centeredObject = target.gameObject;
		Transform dt = panel.transform;
		Vector3 vOffset = dt.InverseTransformPoint(target.position) - dt.InverseTransformPoint(PanelCenter(panel));
		// Only along the axes the panel scrolls on.
		Vector3 vScale = m_drag.scale;
		if (vScale.x == 0f) vOffset.x = 0f;
		if (vScale.y == 0f) vOffset.y = 0f;
		if (vScale.z == 0f) vOffset.z = 0f;
		SpringPanel.Begin(m_drag.gameObject, dt.localPosition - vOffset, m_fSpringStrength);
	}

	/// <summary>
	/// After a drag: centre the child nearest the panel's centre and report it.
	/// </summary>
	protected void OnDragFinished()
	{
		UIPanel panel = m_drag != null ? m_drag.panel : null;
		if (!enabled || panel == null)
		{
			return;
		}
		// Where the panel would come to rest with its momentum.
		Vector3 vCenter = PanelCenter(panel) - m_drag.currentMomentum * (m_drag.momentumAmount * 0.1f);
		m_drag.currentMomentum = Vector3.zero;
		Transform closest = null;
		float fMin = float.MaxValue;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform child = transform.GetChild(i);
			if (!NGUITools.GetActive(child.gameObject))
			{
				continue;
			}
			float fDist = (child.position - vCenter).sqrMagnitude;
			if (fDist < fMin)
			{
				fMin = fDist;
				closest = child;
			}
		}
		if (closest == null)
		{
			return;
		}
		SpringTo(closest);
		if (m_listener != null && !string.IsNullOrEmpty(m_sListenerFunction))
		{
			m_listener.SendMessage(m_sListenerFunction, closest, SendMessageOptions.DontRequireReceiver);
		}
	}
}
