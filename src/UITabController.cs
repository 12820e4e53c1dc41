using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tab buttons over a set of layers: only the active tab's layer is shown.
/// </summary>
public class UITabController : MonoBehaviour {

	public List<UITab> tabs = new List<UITab>();

	public UITab activeTab { get; private set; }

	void OnEnable() {
		// A tab chosen while hidden (ShopLayer.ShowTab before the push) is kept.
		Select(activeTab != null ? activeTab : tabs[0]);
	}

	public void Select(UITab tab) {
		activeTab = tab;
		foreach (UITab t in tabs) {
			t.layer.SetActive(t == tab);
		}
	}

	public GameObject GetLayerForTab(UITab tab) {
		return tab == null ? null : tab.layer;
	}
}
