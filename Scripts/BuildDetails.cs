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
		m_buildLabel.text = build.m_buildType.ToString().Replace('_', ' ');
		m_rangeLabel.text = build.m_range.ToString();
		foreach (ClickSetting click in build.m_Clicks)
		{
			ClickInfoLine line = NGUITools.AddChild(m_grid.gameObject, m_clickLinePrefab).GetComponent<ClickInfoLine>();
			line.SetClick(click);
		}
		m_grid.Reposition();
	}
}
