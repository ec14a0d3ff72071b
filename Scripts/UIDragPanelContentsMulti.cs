using UnityEngine;

/// <summary>
/// The game's variant of NGUI's UIDragPanelContents: a drag on this item scrolls its own panel
/// (draggablePanel) and a second one, so a list inside a list scrolls both ways.
/// </summary>
public class UIDragPanelContentsMulti : UIDragPanelContents
{
	public UIDraggablePanel m_secondaryDragPanel;

	void OnPress(bool bPressed)
	{
		if (enabled && NGUITools.GetActive(gameObject))
		{
			if (draggablePanel != null) draggablePanel.Press(bPressed);
			if (m_secondaryDragPanel != null) m_secondaryDragPanel.Press(bPressed);
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject))
		{
			if (draggablePanel != null) draggablePanel.Drag(delta);
			if (m_secondaryDragPanel != null) m_secondaryDragPanel.Drag(delta);
		}
	}
}
