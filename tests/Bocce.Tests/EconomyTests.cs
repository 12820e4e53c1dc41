using Xunit;

public class EconomyTests
{
	[Fact]
	public void SavedModelIsWhatANewInstanceLoads()
	{
		World.Fresh();
		GGPlayerSettings p = GGPlayerSettings.instance;
		p.Model.coins = 42;
		p.Model.gamesWon = 12.5f;
		p.SaveBocceProperty(2, BoccePropertyType.BocceBall);
		PlayerInventory.instance.buyTournament(1);

		World.ResetStatics();
		GGPlayerSettings q = GGPlayerSettings.instance;
		Assert.NotSame(p, q);
		Assert.Equal(42, q.Model.coins);
		Assert.Equal(12.5f, q.Model.gamesWon);
		Assert.Equal(2, q.BoccePropertyForType(BoccePropertyType.BocceBall).activeIndex);
		Assert.True(PlayerInventory.instance.isTournamentOwned(1));
	}

	[Fact]
	public void LevelAndProgressFollowGamesWon()
	{
		World.Fresh();
		GGPlayerSettings p = GGPlayerSettings.instance;
		Assert.Equal(1, p.Level());
		Assert.Equal(0f, p.LevelProgress());
		string firstName = p.LevelName();

		// Level 1 needs 10, level 2 needs 20 more: 15 is a quarter into level 2.
		p.Model.gamesWon = 15;
		Assert.Equal(2, p.Level());
		Assert.Equal(0.25f, p.LevelProgress(), 3);
		Assert.NotEqual(firstName, p.LevelName());
	}

	[Fact]
	public void DailyPrizeIsCollectedOncePerDay()
	{
		World.Fresh();
		GGPlayerSettings p = GGPlayerSettings.instance;
		Assert.True(p.isDailyCoinsActive());
		int prize = p.CurrentPrize().prize;
		p.CollectDailyCoins();
		Assert.Equal(prize, p.Model.coins);
		Assert.False(p.isDailyCoinsActive());

		// Collected yesterday: offered again, one streak day further.
		p.Model.dailyDay -= 1;
		Assert.True(p.isDailyCoinsActive());
		Assert.True(p.CurrentPrize().prize > prize);

		// A missed day restarts the streak.
		p.Model.dailyDay -= 1;
		Assert.Equal(prize, p.CurrentPrize().prize);
	}
}
