using UnityEngine;

/// <summary>
/// The shop screen's currency tabs. They only show what the store sells: no purchase is made here.
/// </summary>
public class ShopLayer : MonoBehaviour {

	public enum TabEnum {
		Coins,
		Dollars
	}

	public UITabController tabController;
	public UITab coinsTab;
	public UITab dollarsTab;

	public void ShowTab(TabEnum tab) {
		tabController.Select(tab == TabEnum.Coins ? coinsTab : dollarsTab);
	}
}
