using UnityEngine;

/// <summary>
/// Main-menu tray with the current objectives; it slides out by m_openOffset and back in.
/// </summary>
public class ObjectiveTray : MonoBehaviour
{
	public ObjectiveCard[] m_cards;
	public Vector3 m_openOffset = new Vector3(0f, 400f, 0f);
	public float m_fSpringStrength = 15f;

	protected Vector3 m_closedPos;
	protected bool m_bOpen = false;

	void Start()
	{
		m_closedPos = transform.localPosition;
	}

	/// <summary>
	/// Button handler: opens the tray filled with the current objectives, or closes it.
	/// </summary>
	public void Toggle()
	{
		if (m_bOpen)
		{
			Close();
			return;
		}
		Objective[] objs = ObjectiveManager.GetCurrentObjectives();
		for (int i = 0; i < m_cards.Length; ++i)
		{
			m_cards[i].SetObjective(i < objs.Length ? objs[i] : null);
		}
		m_bOpen = true;
		SpringPosition.Begin(gameObject, m_closedPos + m_openOffset, m_fSpringStrength);
	}

	public void Close()
	{
		if (!m_bOpen)
		{
			return;
		}
		m_bOpen = false;
		SpringPosition.Begin(gameObject, m_closedPos, m_fSpringStrength);
	}
}
