using UnityEngine;

/// <summary>
/// Popup with the details of one build: its type, range and a row per click.
/// </summary>
public class BuildDetails : MonoBehaviour
{
	public UILabel m_buildLabel;
	public UILabel m_rangeLabel;
	public UIGrid m_grid;
	public GameObject m_clickLinePrefab;

	public void Initalize(DialSettings build)
	{
		if (build == null)
		{
			return;
		}
		if (m_buildLabel != null)
		{
			m_buildLabel.text = build.m_buildType.ToString().Replace('_', ' ');
		}
		if (m_rangeLabel != null)
		{
			m_rangeLabel.text = build.m_range.ToString();
		}
		if (m_grid == null || m_clickLinePrefab == null)
		{
			return;
		}
		foreach (ClickSetting click in build.m_Clicks)
		{
			ClickInfoLine line = NGUITools.AddChild(m_grid.gameObject, m_clickLinePrefab).GetComponent<ClickInfoLine>();
			if (line != null)
			{
				line.SetClick(click);
			}
		}
		m_grid.Reposition();
	}
}
