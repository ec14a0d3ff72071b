/*
 * Options sub-screen that fills an 85-unit grid with ten download rows built from a prefab; Back
 * returns to the options screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class DLCScreen : MenuScreen {
	public UIGrid m_itemGrid;
	public UIScrollBar m_scroll;
	public GameObject m_itemPrefab;
	
	private List<DLCItem> m_items;
	
	void Start() {
		m_items = new List<DLCItem>();
		m_itemGrid.cellHeight = 85f;
		
		GameObject obj;
		DLCItem item;
		// Rows get no bundle here, so their Update returns early until one is assigned.
		for(int i = 0; i < 10; ++i) {
			obj = NGUITools.AddChild(m_itemGrid.gameObject, m_itemPrefab);
			item = obj.GetComponent("DLCItem") as DLCItem;
			m_items.Add(item);
		}
		
		m_itemGrid.Reposition();
	}
	
	void Update() {
	}
	
	public override void Back() {
		Menu.OpenOptions(false);
	}
}
