using UnityEngine;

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
