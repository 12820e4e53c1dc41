using Xunit;

public class EconomyTests
{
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
}
