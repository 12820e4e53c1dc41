using System;
using UnityEngine;

public enum CurrencyType {
	coins,
	dollars
}

[Serializable]
public class SingleCurrencyPrice {
	public CurrencyType currency;
	public int price;

	public string ToPriceString() {
		return GGFormat.FormatPrice(price, false) + (currency == CurrencyType.coins ? "(Coin)" : "(G$)");
	}
}

/// <summary>
/// The player's coins and giraffe dollars (the model's coins and giraffeDollars); every change is
/// saved.
/// </summary>
public class WalletManager {
	GGPlayerSettings player;

	public WalletManager(GGPlayerSettings player) {
		this.player = player;
	}

	int Balance(CurrencyType currency) {
		return currency == CurrencyType.coins ? player.Model.coins : player.Model.giraffeDollars;
	}

	public void AddCurrency(CurrencyType currency, int amount) {
		if (currency == CurrencyType.coins) player.Model.coins += amount;
		else player.Model.giraffeDollars += amount;
		player.Save();
	}

	public bool CanBuyItemWithPrice(SingleCurrencyPrice price) {
		return price.price <= Balance(price.currency);
	}

	public void BuyItem(SingleCurrencyPrice price) {
		AddCurrency(price.currency, -price.price);
	}

	public void BuyItemCoins(int coins) {
		BuyItem(new SingleCurrencyPrice { currency = CurrencyType.coins, price = coins });
	}
}

[Serializable]
public class LockCondition {
	public int minLevel;

	public bool isLocked { get { return GGPlayerSettings.instance.Level() < minLevel; } }
}

/// <summary>
/// What the player owns; the lists live in the player's model, so one file holds the player.
/// </summary>
public class PlayerInventory {

	/// <summary>The value is the number of league stars.</summary>
	public enum Item {
		Noob = 1,
		MediumModeItem = 2,
		HardModeItem = 3
	}

	static readonly string[] tournamentNames = { "Village Cup", "City Cup", "Grand Cup" };
	static readonly int[] tournamentPrices = { 0, 500, 1000 };

	public static readonly PlayerInventory instance = new PlayerInventory();

	public int tournamentsCount { get { return tournamentNames.Length; } }

	GGPlayerSettings.PlayerModel Model { get { return GGPlayerSettings.instance.Model; } }

	static string LookId(BoccePropertyType type, int index) { return type + ":" + index; }

	// The first look of every part is owned from the start.
	public bool isOwned(BoccePropertyType type, int index) {
		return index == 0 || Model.ownedLooks.Contains(LookId(type, index));
	}

	public bool isOwned(BocceShopConfig.BocceConfig bocce) {
		return Model.ownedItems.Contains(bocce.id);
	}

	public void buyItem(BoccePropertyType type, int index) {
		if (!isOwned(type, index)) Model.ownedLooks.Add(LookId(type, index));
		GGPlayerSettings.instance.Save();
	}

	public void buyItem(BocceShopConfig.BocceConfig bocce) {
		if (!isOwned(bocce)) Model.ownedItems.Add(bocce.id);
		GGPlayerSettings.instance.Save();
	}

	public string tournamentName(int type) { return tournamentNames[type]; }

	public int priceForTournament(int type) { return tournamentPrices[type]; }

	// Tournament type 0 is owned from the start.
	public bool isTournamentOwned(int type) {
		return type == 0 || Model.ownedTournaments.Contains(type);
	}

	public void buyTournament(int type) {
		if (!isTournamentOwned(type)) Model.ownedTournaments.Add(type);
		GGPlayerSettings.instance.Save();
	}

	/// <summary>
	/// True when some tournament can be bought with coins; the menu offers coin purchases only
	/// when no Pro version is available.
	/// </summary>
	public bool canPlayerBuyTournament() {
		if (ConfigBase.instance.isProVersionAvailable) return false;
		for (int i = 0; i < tournamentsCount; i++) {
			if (!isTournamentOwned(i) && priceForTournament(i) <= Model.coins) return true;
		}
		return false;
	}
}
