/*
 * Holds the player's saved progress as a lazily created singleton: the constructor loads
 * PlayerModel from player.json through SavedFile and builds a WalletManager that writes back
 * through Save. The setters here save as soon as they change the model. Coin changes in the wallet
 * also save, so a daily collection is written together with its streak and day. The level comes
 * from gamesWon and the daily prize from dailyDay and dailyStreak, both worked out fresh on each
 * call.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using UnityEngine;

/// <summary>
/// The player's saved progress: one JSON file under persistentDataPath, loaded on first use and
/// written by Save().
/// </summary>
public class GGPlayerSettings {

	public enum UsedItemType {
		BocceBall
	}

	public class PlayerModel {
		public int flag;
		public string name = "Anonymous";
		public int coins;
		public int giraffeDollars;
		public float gamesWon;
		public float eloRating = 1000;
		public int multiplayerWins;
		public int multiplayerLoses;
		public bool multiplayerMatchPlayed;
		public int arcadeGamesPlayed;
		public int leagueGamesPlayed;
		public bool shownTutorial;
		public bool shownMainMenuTutorial;
		public bool playerLikedFacebookPage;
		public List<string> favouriteMessages = new List<string>();
		public Dictionary<string, string> usedItems = new Dictionary<string, string>();
		public Dictionary<string, int> activeLooks = new Dictionary<string, int>();
		// Daily prize: the day (days since year 1) of the last collection and the streak it ended.
		public int dailyDay;
		public int dailyStreak;
		// What PlayerInventory owns: ball ids, "type:index" looks, tournament types.
		public List<string> ownedItems = new List<string>();
		public List<string> ownedLooks = new List<string>();
		public List<int> ownedTournaments = new List<int>();

		// The leaderboard score is the accumulated score OnGameWon adds to gamesWon.
		[JsonIgnore]
		public float score { get { return gamesWon; } }
	}

	public class BocceProperty {
		public int activeIndex;
	}

	public class DailyPrize {
		public int prize;
	}

	// Rule: level 2 needs LevelStep score, and each next level LevelStep more than the last.
	const float LevelStep = 10;
	static readonly string[] levelNames = { "Rookie", "Amateur", "Club Player", "Pro", "Master", "Champion" };
	// Coins by streak day; the last one repeats.
	static readonly int[] dailyPrizes = { 50, 75, 100, 150, 200 };

	protected static GGPlayerSettings instance_;
	public static GGPlayerSettings instance {
		get {
			if (instance_ == null) instance_ = new GGPlayerSettings();
			return instance_;
		}
	}

	public PlayerModel Model { get; private set; }
	public WalletManager walletManager;

	GGPlayerSettings() {
		Model = SavedFile.Load<PlayerModel>("player.json");
		walletManager = new WalletManager(this);
	}

	public void Save() {
		SavedFile.Save("player.json", Model);
	}

	public string Name() { return Model.name; }
	public string GetName() { return Model.name; }

	public bool CanUseRate() { return ConfigBase.instance.canUseRate; }

	/// <summary>
	/// Takes away each level's cost from gamesWon. With gamesWon 25: 25 &gt;= 10, so rest becomes
	/// 15, level 2 and need 20. Then 15 &lt; 20 ends the loop, giving level 2 with progress 15/20 =
	/// 0.75. Level 3 starts at 30 and level 4 at 60.
	/// </summary>
	void LevelOf(out int level, out float rest, out float need) {
		level = 1;
		rest = Model.gamesWon;
		need = LevelStep;
		while (rest >= need) {
			rest -= need;
			level++;
			need += LevelStep;
		}
	}

	public int Level() {
		int level; float rest, need;
		LevelOf(out level, out rest, out need);
		return level;
	}

	public float LevelProgress() {
		int level; float rest, need;
		LevelOf(out level, out rest, out need);
		return rest / need;
	}

	public string LevelName() {
		// Levels past the table's length all read the last name, so level 6 and above is
		// "Champion".
		return levelNames[Mathf.Min(Level(), levelNames.Length) - 1];
	}

	/// <summary>
	/// The local date counted in whole days since 0001-01-01.
	/// </summary>
	static int Today() { return (int)(DateTime.Today.Ticks / TimeSpan.TicksPerDay); }

	// A collection yesterday continues the streak; a missed day restarts it.
	int PrizeDay() { return Today() - Model.dailyDay == 1 ? Model.dailyStreak : 0; }

	/// <summary>
	/// A fresh model has dailyDay 0, so its first collection is open.
	/// </summary>
	public bool isDailyCoinsActive() { return Model.dailyDay != Today(); }

	/// <summary>
	/// Example: last collected yesterday with streak 2, so PrizeDay is 2, the prize is 100 and the
	/// next is 150. Any streak of 4 or more gives 200.
	/// </summary>
	public DailyPrize CurrentPrize() { return new DailyPrize { prize = dailyPrizes[Mathf.Min(PrizeDay(), dailyPrizes.Length - 1)] }; }

	public DailyPrize NextPrize() { return new DailyPrize { prize = dailyPrizes[Mathf.Min(PrizeDay() + 1, dailyPrizes.Length - 1)] }; }

	public void CollectDailyCoins() {
		// The prize must be read before dailyDay becomes today, because PrizeDay would then see a
		// gap of 0 and reset the streak to 0.
		int prize = CurrentPrize().prize;
		Model.dailyStreak = PrizeDay() + 1;
		Model.dailyDay = Today();
		walletManager.AddCurrency(CurrencyType.coins, prize);
	}

	public int CoinsForLike() { return 100; }

	public void addMultiplayerMessage(string message) {
		// Adding a message already kept changes nothing, but the file is still saved.
		if (!Model.favouriteMessages.Contains(message)) Model.favouriteMessages.Add(message);
		Save();
	}

	public void removeMultiplayerMessage(string message) {
		Model.favouriteMessages.Remove(message);
		Save();
	}

	public bool isMessageFavourite(string message) { return Model.favouriteMessages.Contains(message); }

	public string GetUsedItemId(UsedItemType type) {
		string id;
		// Returns null when no item of this type has been chosen.
		Model.usedItems.TryGetValue(type.ToString(), out id);
		return id;
	}

	public void SetUsedItem(UsedItemType type, string id) {
		Model.usedItems[type.ToString()] = id;
		Save();
	}

	public BocceProperty BoccePropertyForType(BoccePropertyType type) {
		int index;
		// A missing entry leaves the index at 0, the look owned from the start.
		Model.activeLooks.TryGetValue(type.ToString(), out index);
		return new BocceProperty { activeIndex = index };
	}

	public void SaveBocceProperty(int activeIndex, BoccePropertyType type) {
		Model.activeLooks[type.ToString()] = activeIndex;
		Save();
	}

	public void BuyItemCoins(int coins) { walletManager.BuyItemCoins(coins); }

	public void BuyItemDollars(int dollars) { walletManager.BuyItem(new SingleCurrencyPrice { currency = CurrencyType.dollars, price = dollars }); }
}
