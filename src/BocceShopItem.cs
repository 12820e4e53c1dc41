/*
 * Shows one bocce ball in the shop and handles its button. Init sets the price, the button style
 * and text, and the stat bars from the config's owned, locked and used state. OnClick either
 * selects an owned ball or buys it, then asks the owning tab to rebuild.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BocceShopItem : MonoBehaviour {

	public GameObject priceGameObject;
	public UILabel priceLabel;

	public UILabel buttonLabel;
	public UISprite buttonSprite;

	public UILabel lockedLabel;

	public UIStyledItem.StyleSet ownedStyle;
	public UIStyledItem.StyleSet notOwnedStyle;
	public UIStyledItem.StyleSet locked;

	public UIBocceBall bocceBall;

	public List<UISprite> bocceSprites = new List<UISprite>();

	public List<PerformanceCategoryConfig> categories = new List<PerformanceCategoryConfig>();

	private BocceShopConfig.BocceConfig bocce;
	private BocceShopTab shopTab;

	/// <summary>
	/// Init can be called again on the same item; the tab reuses pooled items and calls it on every
	/// refresh.
	/// </summary>
	public void Init(BocceShopConfig.BocceConfig bocce, BocceShopTab shopTab) {
		this.shopTab = shopTab;
		this.bocce = bocce;

		// Price
		UITools.SetActive(priceGameObject, !bocce.isOwned);
		UITools.ChangeText(priceLabel, bocce.price.ToPriceString());

		UIStyledItem styledItem = buttonSprite.GetComponent<UIStyledItem>();

		if (!bocce.isOwned) {
			notOwnedStyle.Apply();

			if (bocce.isLocked) {
				// The locked style is applied on top of the not-owned one, and the button text is
				// left as it was.
				locked.Apply();
				UITools.ChangeText(lockedLabel, "Level " + bocce.lockCondition.minLevel);
            } else {
				styledItem.SetStyle("Button.Affirmative");
				UITools.ChangeText(buttonLabel, "Buy");
			}
		} else {
			ownedStyle.Apply();

			if (bocce.isUsed) {
				styledItem.SetStyle("Button.Disabled");
				UITools.ChangeText(buttonLabel, "Using");
			} else {
				styledItem.SetStyle("Button.Normal");
				UITools.ChangeText(buttonLabel, "Use");
			}
		}

		foreach (var categoryConfig in categories) {
			// Each bar fills to the ball's stat, scaled into 0..1 against the range across all
			// configs.
			categoryConfig.fillSprite.fillAmount = bocce.VisualPerformance(categoryConfig.category);
		}

		bocceBall.SetBocceBall(bocce);
	}

	public void OnClick() {
		// Checks run in order: in use, then locked and not owned, then owned, so an owned ball is
		// never blocked by its lock.
		if (bocce.isUsed) return;

		if (bocce.isLocked && !bocce.isOwned) {
			UIDialog.instance.ShowOk("Play To Unlock", "Play Multiplayer to unlock at star level " + bocce.lockCondition.minLevel, "Ok", null);
			return;
		}

		if (bocce.isOwned) {
			bocce.Use();
			shopTab.Refresh();
		} else {
			// If the player can't afford the price, only the currency purchase layer opens for
			// that currency; nothing is bought or used.
			WalletManager walletManager = GGPlayerSettings.instance.walletManager;
			if (!walletManager.CanBuyItemWithPrice(bocce.price)) {
				CurrencyPurchaseLayer purchaseLayer = NavigationManager.instance.GetObject<CurrencyPurchaseLayer>();
				purchaseLayer.Show(bocce.price.currency, null);
			} else {
				// Order matters: the ball is added to the inventory, the wallet is charged, the
				// ball is selected, and then the dialog shows it before the tab rebuilds.
				PlayerInventory.instance.buyItem(bocce);
				walletManager.BuyItem(bocce.price);

				bocce.Use();

				DisplayPurchaseDialog purchaseDialog = NavigationManager.instance.GetObject<DisplayPurchaseDialog>();
				purchaseDialog.ShowBocceBall(bocce);

				shopTab.Refresh();
			}
		}
	}

	[Serializable]
	public class PerformanceCategoryConfig {
		public BocceShopConfig.PerformanceCategory category;
		public UISprite fillSprite;
		public UILabel label;
	}

}
