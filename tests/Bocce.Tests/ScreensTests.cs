/*
 * Checks NewMenuScene's screens in two ways. Scripted host runs go through Run, which seeds
 * player.json, runs one frame first and returns each dump together with the saved player.
 * In-process checks load the scene through Engine, push a screen with NavigationManager and read
 * component values directly. Dumps are indexed from 0 because Run drops the text before the first
 * header. Coins parses the saved text, so tests that call it need the run to have written
 * player.json; an absent file yields an empty string, which JsonDocument.Parse rejects.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ScreensTests
{
	// Runs NewMenuScene with a saved player; returns what each `screen` printed and the saved player afterwards.
	static string[] Run(string player, string script, out string saved)
	{
		string dir = HostRun.NewDataDir();
		// A null player starts the run with no saved file.
		if (player != null) File.WriteAllText(Path.Combine(dir, "player.json"), player);
		string output = HostRun.Run("NewMenuScene", "frames 1;" + script, dir);
		string file = Path.Combine(dir, "player.json");
		saved = File.Exists(file) ? File.ReadAllText(file) : "";
		return output.Split(new[] { "scene: " }, System.StringSplitOptions.None).Skip(1).ToArray();
	}

	static int Coins(string saved)
	{
		return System.Text.Json.JsonDocument.Parse(saved).RootElement.GetProperty("coins").GetInt32();
	}

	[Fact]
	public void ShopBuysABallWithEnoughCoinsUsesItAndUseSwitchesBack()
	{
		string saved;
		// The dumps are: s[0] the opening tab, s[1] the standard tab, s[2] the purchase of item
		// 0000, then 150 frames, s[3] the owned tab and s[4] after clicking its first item.
		var s = Run("{\"coins\":1000,\"gamesWon\":100}", "push Shop;screen;click StandardTab;screen;click 0000;screen;frames 150;click OwnedTab;screen;click 0000;screen", out saved);
		Assert.Contains("ButtonLabel = Using", s[0]);
		Assert.Contains("PriceLabel = 300(Coin)", s[1]);
		Assert.Contains("ButtonLabel = Buy", s[1]);
		Assert.Contains("PurchaseTitle = New bocce ball!", s[2]);
		Assert.Contains("ButtonLabel = Use\n", s[3]);
		// The trailing \n keeps "= Use" from matching inside "= Using". Before the click, a Use
		// label comes before Using; after it the order flips.
		Assert.True(s[3].IndexOf("= Use\n") < s[3].IndexOf("= Using"));
		Assert.True(s[4].IndexOf("= Using") < s[4].IndexOf("= Use\n"));
		// 1000 - 300 = 700.
		Assert.Equal(700, Coins(saved));
		Assert.Contains("BOCCE_BALL_Standard", saved);
		// Marble is the only item added, and the saved player also names BOCCE_BALL_Standard once
		// 0000 in the owned tab is chosen again.
		Assert.Contains("\"ownedItems\":[\"BOCCE_BALL_Marble\"]", saved);
	}

	[Fact]
	public void ShopWithTooFewCoinsOpensThePurchaseScreenAndBuysNothing()
	{
		string saved;
		// With no dump between the clicks, s[0] is the screen reached after clicking the ball.
		var s = Run("{\"coins\":100,\"gamesWon\":100}", "push Shop;click StandardTab;click 0000;screen", out saved);
		Assert.Contains("CoinPacksLabel = Coin packs", s[0]);
		Assert.DoesNotContain("PurchaseTitle", s[0]);
		Assert.Equal(100, Coins(saved));
		Assert.DoesNotContain("Marble", saved);
	}

	[Fact]
	public void ShopLockedBallSaysTheLevelThatUnlocksIt()
	{
		string saved;
		var s = Run("{\"coins\":1000}", "push Shop;click ProTab;screen;click 0000;screen;click Ok;screen", out saved);
		Assert.Contains("LockedLabel = Level 4", s[0]);
		Assert.DoesNotContain("ButtonLabel", s[0]);
		Assert.Contains("DialogText = Play Multiplayer to unlock at star level 4", s[1]);
		Assert.DoesNotContain("Dialog", s[2]);
		Assert.Equal(1000, Coins(saved));

		// A ball owned while still locked is used, not blocked.
		s = Run("{\"coins\":1000,\"ownedItems\":[\"BOCCE_BALL_Champion\"]}", "push Shop;click OwnedTab;click 0001;screen", out saved);
		Assert.DoesNotContain("Dialog", s[0]);
		Assert.True(s[0].IndexOf("= Use\n") < s[0].IndexOf("= Using"));
	}

	[Fact]
	public void CustomisationBuyNowChargesAndSavesTheDesign()
	{
		string saved;
		// Starting coins are 250. Right moves to a 200-coin design, Done asks to buy it and Yes
		// pays.
		var s = Run("{\"coins\":250}", "push Customisation;screen;click Right;screen;click Done;screen;click Yes;screen", out saved);
		Assert.Contains("SaveText = Done", s[0]);
		Assert.Contains("MessageLabel = owned", s[0]);
		Assert.Contains("CoinPriceLabel = 200", s[1]);
		Assert.Contains("SaveText = Buy Now!", s[1]);
		Assert.Contains("SavePrice = 200(Coin)", s[1]);
		Assert.Contains("DialogText = Buy this bocce ball for 200(Coin)?", s[2]);
		Assert.Contains("SaveText = Done", s[3]);
		// 250 - 200 = 50.
		Assert.Equal(50, Coins(saved));
		Assert.Contains("\"BocceBall\":1", saved);
		// The design is saved both as the chosen look and as an owned entry in the "BocceBall:1"
		// form.
		Assert.Contains("BocceBall:1", saved);
	}

	[Fact]
	public void CustomisationDoneSavesAnOwnedDesignAndLeaves()
	{
		string saved;
		// Ring:2 is already owned, so moving Left to it shows owned and Done needs no payment.
		var s = Run("{\"ownedLooks\":[\"Ring:2\"]}", "push Customisation;click RingTab;click Left;screen;click Done;screen", out saved);
		Assert.Contains("MessageLabel = owned", s[0]);
		Assert.Contains("SaveText = Done", s[0]);
		Assert.Contains("LikeReward", s[1]);
		Assert.Contains("\"Ring\":2", saved);
	}

	[Fact]
	public void CustomisationWithTooLittleMoneyOffersTheShopOrAReset()
	{
		string saved;
		// With no player there are no coins. Yes opens the shop, Escape comes back, and after the
		// same steps No resets, leaving Done with no dialog.
		var s = Run(null, "push Customisation;click Right;click Done;screen;click Yes;screen;key Escape;click Right;click Done;click No;screen", out saved);
		Assert.Contains("DialogTitle = Not enough money!", s[0]);
		Assert.Contains("DialogText = You need 200(Coin) to buy this Bocce Ball", s[0]);
		Assert.Contains("Yes = Shop", s[0]);
		Assert.Contains("No = Reset", s[0]);
		Assert.Contains("ShopCoinsLabel = Coin packs", s[1]);
		Assert.Contains("SaveText = Done", s[2]);
		Assert.DoesNotContain("Dialog", s[2]);
	}

	[Fact]
	public void CustomisationLeavingWithAnUnpaidDesignWarns()
	{
		string saved;
		// Exit with an unpaid design warns; No leaves without saving the design.
		var s = Run(null, "push Customisation;click Right;click Exit;screen;click No;screen", out saved);
		Assert.Contains("DialogTitle = You bocce ball will be lost!", s[0]);
		Assert.Contains("No = Exit", s[0]);
		Assert.Contains("LikeReward", s[1]);
		Assert.DoesNotContain("\"BocceBall\":1", saved);
	}

	[Fact]
	public void CustomisationBuyOnLeavingChargesEvenWithTooLittleMoney()
	{
		string saved;
		// Escape brings the leave prompt, where Yes buys. With 0 coins the balance becomes 0 - 200
		// = -200.
		Run(null, "push Customisation;click Right;key Escape;click Yes", out saved);
		Assert.Equal(-200, Coins(saved));
		Assert.Contains("BocceBall:1", saved);
	}

	[Fact]
	public void DailyPrizeIsCollectedOnceADay()
	{
		string saved;
		// The 40 frames let the collection finish. Pushing the screen again the same day shows no
		// prize.
		var s = Run(null, "push DailyPrize;screen;click DailyPrize;frames 40;screen;push DailyPrize;screen", out saved);
		Assert.Contains("PrizeLabel = 50 (Coin)", s[0]);
		Assert.DoesNotContain("PrizeLabel", s[1]);
		Assert.DoesNotContain("PrizeLabel", s[2]);
		Assert.Equal(50, Coins(saved));
	}

	[Fact]
	public void LikeButtonShowsTheRewardAndHidesOnceLiked()
	{
		string saved;
		var s = Run(null, "screen;click FBLike;screen", out saved);
		Assert.Contains("LikeReward = +100 Coins", s[0]);
		Assert.DoesNotContain("LikeReward", s[1]);
		Assert.Contains("\"playerLikedFacebookPage\":true", saved);
	}

	[Fact]
	public void PlayerDisplayShowsNameLevelAndLevelName()
	{
		string saved;
		// 100 games won shows level 5, named Master.
		var s = Run("{\"name\":\"Ana\",\"gamesWon\":100}", "screen", out saved);
		Assert.Contains("PlayerName = Ana", s[0]);
		Assert.Contains("Level = 5", s[0]);
		Assert.Contains("LevelName = Master", s[0]);
	}

	[Fact]
	public void SinglePlayerLeagueMarksTheTutorialSeenAndPassAndPlayStartsAMatch()
	{
		string saved;
		var s = Run(null, "click LeagueButton;screen;key Escape;click PassAndPlay;frames 2;screen", out saved);
		Assert.Contains("LeagueTitle = League", s[0]);
		Assert.Contains("\"shownMainMenuTutorial\":true", saved);
		Assert.StartsWith("MatchScene", s[1]);
	}

	/// <summary>
	/// Loads the scene again and runs two frames before pushing. The component is read from the
	/// pushed object itself, so T must be on that object.
	/// </summary>
	static T Open<T>(string screen) where T : Component
	{
		Engine.LoadScene("NewMenuScene");
		Engine.Frames(2);
		GameObject go = Engine.FindAny(screen);
		NavigationManager.instance.Push(go, true);
		return go.GetComponent<T>();
	}

	[Fact]
	public void ListsAlignTheirFirstItemWhenOpened()
	{
		World.Fresh();
		PlayerInfoSelectLayer players = Open<PlayerInfoSelectLayer>("PlayerInfo");
		// The player list sits at y = 192 straight after opening, with no extra frames.
		Assert.Equal(200 - 8, players.view.transform.localPosition.y, 3);

		NavigationManager.instance.Pop(false);
		TournamenSelectLayer tournaments = Open<TournamenSelectLayer>("Tournaments");
		// The tournament list needs 12 more frames before it settles at 130.
		Engine.Frames(12);
		Assert.Equal(120 + 10, tournaments.view.transform.localPosition.y, 3);
	}

	[Fact]
	public void ShopTabsFilterByTypeAndOwnershipAndRateWithinTheRanges()
	{
		World.Fresh();
		// configs[2] is bought before the shop opens, so it counts as owned.
		PlayerInventory.instance.buyItem(BocceShopConfig.instance.configs[2]);
		BocceShop shop = Open<BocceShop>("Shop");
		var tabs = shop.GetComponentInChildren<UITabController>().tabs;
		// Clicks each of the first three tabs in turn and counts its active items, giving 2, 1 and
		// 0 here.
		int[] counts = tabs.Take(3).Select(t => { t.OnClick(); return t.layer.GetComponent<BocceShopTab>().shopItems.Count(i => i.gameObject.activeSelf); }).ToArray();
		Assert.Equal(new[] { 2, 1, 0 }, counts);

		tabs[1].OnClick();
		BocceShopItem marble = tabs[1].layer.GetComponent<BocceShopTab>().shopItems[0];
		Assert.Equal(0.5f, marble.categories[0].fillSprite.fillAmount, 3);
		Assert.Equal(0.5f, marble.categories[1].fillSprite.fillAmount, 3);
	}

	[Fact]
	public void CustomisationPriceSumsUnownedLooksAndAccuracyFollowsLineLength()
	{
		World.Fresh();
		BocceCustomisationLayer layer = Open<BocceCustomisationLayer>("Customisation");
		// The accuracy fill starts at 0.1.
		Assert.Equal(0.1f, layer.aimSlider.fillAmount, 3);

		layer.OnLeft();
		layer.tabController.tabs[1].OnClick();
		layer.OnRight();
		Assert.Equal("20(G$), 100(Coin)", layer.saveButtonPrice.text);
		// 0.1 + 0.8 * 0.5 = 0.5 for the look chosen here.
		Assert.Equal(0.1f + 0.8f * 0.5f, layer.aimSlider.fillAmount, 3);
		Assert.Equal("btn-red", layer.saveButtonSprite.spriteName);

		// With exactly 100 coins and 20 G$, the 150-coin look is still out of reach, while
		// stepping back Left to the 100-coin look turns the button green.
		GGPlayerSettings.instance.Model.coins = 100;
		GGPlayerSettings.instance.Model.giraffeDollars = 20;
		layer.OnRight();
		Assert.Equal("20(G$), 150(Coin)", layer.saveButtonPrice.text);
		layer.OnLeft();
		Assert.Equal("btn-green", layer.saveButtonSprite.spriteName);
	}
}
