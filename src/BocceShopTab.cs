/*
 * Lists shop items for the chosen ball types, filtered by ownership. Refresh rebuilds the list by
 * reusing a pool of instantiated items by position, hides any leftovers, and scrolls to the top
 * when asked. OnEnable hides the template prefab and calls Refresh with a scroll to the top.
 */
using System.Collections.Generic;
using UnityEngine;

public class BocceShopTab : MonoBehaviour {

	public BocceShopItem shopItemPrefab;
	public UITable table;
	public UIScrollView scroll;

	public enum ShowType {
		OnlyShowOwned,
		OnlyShowNotOwned,
		ShowAll		
	}

	public ShowType showType = ShowType.OnlyShowOwned;
	public List<BocceShopConfig.BocceType> types = new List<BocceShopConfig.BocceType>();

	[System.NonSerialized]
	public List<BocceShopItem> shopItems = new List<BocceShopItem>();

	public BocceShop shop;

	public void OnEnable() {
		UITools.SetActive(shopItemPrefab, false);
		Refresh(true);
	}

	/// <summary>
	/// A config is kept only if its type is in types, so an empty types list shows nothing.
	/// </summary>
	private List<BocceShopConfig.BocceConfig> GetList() {
		var result = new List<BocceShopConfig.BocceConfig>();

		foreach (var config in BocceShopConfig.instance.configs) {
			if (!types.Contains(config.type)) continue;
			if (showType == ShowType.OnlyShowOwned && !config.isOwned) continue;
			if (showType == ShowType.OnlyShowNotOwned && config.isOwned) continue;
			result.Add(config);
		}

		return result;
	}

	public void Refresh(bool scrollToTop = false) {
		var list = GetList();
		int index = 0;

		foreach (var config in list) {
			BocceShopItem item;
			// The item at each position is reused, so items never move between configs and no item
			// is destroyed.
			index = GetNextItem(out item, table.gameObject, index);
			UITools.SetActive(item, true);
			item.Init(config, this);
		}

		// Pool items past the current list length are hidden, not removed, for reuse when the list
		// grows.
		for (int i = index; i < shopItems.Count; i++) {
			var item = shopItems[i];
			UITools.SetActive(item, false);
		}

		// Any earlier align coroutine is stopped, so only the latest scroll request runs.
		if (shopItems.Count > 0 && scrollToTop) {
			var firstItem = shopItems[0];
			StopAllCoroutines();
			StartCoroutine(UITools.DoAlignToTopOnScroll(firstItem.GetComponent<UIWidget>(), scroll, 0, UITools.AlignSide.Top));
		}
	}

	private int GetNextItem(out BocceShopItem item, GameObject parent, int index) {
		// The index rises by one per call, so this loop adds at most one new item each time.
		while (index >= shopItems.Count) {
			item = NGUITools.AddChild(parent, shopItemPrefab.gameObject).GetComponent<BocceShopItem>();
			shopItems.Add(item);
		}
		item = shopItems[index];
		item.gameObject.name = GGFormat.IndexName(index);
		return ++index;
	}

}
