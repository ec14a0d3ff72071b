using UnityEngine;

/// <summary>
/// Main-menu tray with the current objectives; closing springs it back to where it started.
/// </summary>
public class ObjectiveTray : MonoBehaviour
{
	public float m_fSpringStrength = 15f;

	protected Vector3 m_closedPos;

	void Start()
	{
		m_closedPos = transform.localPosition;
	}

	public void Close()
	{
		SpringPosition.Begin(gameObject, m_closedPos, m_fSpringStrength);
	}
}
