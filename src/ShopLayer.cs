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

/// <summary>
/// The screen that shows a currency's packs when the player lacks it. No purchase is made here.
/// </summary>
public class CurrencyPurchaseLayer : MonoBehaviour {

	public GameObject coinPacks;
	public GameObject dollarPacks;

	public void Show(CurrencyType currency, object source) {
		coinPacks.SetActive(currency == CurrencyType.coins);
		dollarPacks.SetActive(currency != CurrencyType.coins);
		NavigationManager.instance.Push(gameObject, true);
	}
}
