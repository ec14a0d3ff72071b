/*
 * Fills one credits entry from an XML node: its text attribute becomes the title and each child
 * name node becomes a line of the name label.
 */
using UnityEngine;
using System.Collections.Generic;

public class CreditItem : MonoBehaviour {
	public UILabel m_titleLabel;
	public UILabel m_nameLabel;
	
	private List<UILabel> m_labels;
	
	public void SetInfo(XMLNode node) {
		if(m_labels == null) {
			m_labels = new List<UILabel>();
			m_labels.Add(m_nameLabel);
		}
		m_titleLabel.text = node.GetValue("@text");
		SetNames(node.GetNodeList("name"));
	}
	
	public void SetNames(XMLNodeList names) {
		// The first name is assigned, not appended, replacing any earlier text; later names follow
		// on new lines.
		m_nameLabel.text = ((XMLNode)names[0]).GetValue("_text");
		for(int i = 1; i < names.Count; ++i) {
			m_nameLabel.text += "\n" + ((XMLNode)names[i]).GetValue("_text");
		}
	}
}
