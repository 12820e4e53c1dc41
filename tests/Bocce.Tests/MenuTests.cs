/*
 * Drives MenuScene as a separate host run, feeding semicolon-separated scripts of frame waits,
 * taps, key presses and `screen` dumps, then checks the printed output. Most tests split the
 * output on "scene: ", so index 0 is whatever came before the first dump and each later index is
 * one dump, in order. Tests that look only at where the run ended take the text after the last
 * "scene: " header. Saved reads player.json back from the data directory handed to the run, so
 * persistence tests create their own directory first. The tutorial test runs in-process through
 * Engine and World instead of a host run.
 */
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>The old main menu (MenuScene), tapped as a person would; a layer slides for 0.25 s, so taps are 20 frames apart.</summary>
public class MenuTests
{
	/// <summary>
	/// Every test here uses this one scene. dataDir is passed on as given, so Saved can only read
	/// back a run that received an explicit directory.
	/// </summary>
	static string Menu(string script, string dataDir = null)
	{
		return HostRun.Run("MenuScene", script, dataDir);
	}

	static JsonElement Saved(string dataDir)
	{
		// Reads the whole file on every call. If the run never wrote player.json, ReadAllText
		// throws and the test fails at this point.
		return JsonDocument.Parse(File.ReadAllText(Path.Combine(dataDir, "player.json"))).RootElement;
	}

	[Fact]
	public void ArcadeOffersProForHarderDifficultiesAndPlaysNoobWithTheChosenFlags()
	{
		// Choosing medium brings up the Pro offer, and the first dump is taken while it is
		// showing. Tapping no closes it so that noob can be chosen, followed by two flags.
		string output = Menu("frames 2;tap arcade-button.png;frames 20;tap medium-button.png;frames 20;screen;tap no-button.png;frames 20;"
			+ "tap noob-button.png;frames 20;tap flag-france.png;frames 20;tap flag-japan.png;frames 20;screen");
		Assert.Contains("text: Upgrade to Pro?", output);
		Assert.Contains("button: yes-button.png", output);
		// Only the text after the last header belongs to the final dump. Cutting there makes the
		// country checks apply to the match and not to the earlier dump taken during the Pro
		// offer.
		string match = output.Substring(output.LastIndexOf("scene: "));
		Assert.StartsWith("scene: MatchScene", match);
		Assert.Contains("France", match);
		Assert.Contains("Japan", match);
		Assert.Contains("AI skill: Noob", output);
	}

	[Fact]
	public void PassAndPlayStartsATwoPlayerMatchAfterTwoCountries()
	{
		// MatchController draws the pass-and-play flags itself, so only the two human players show the choice went through.
		string output = Menu("frames 2;tap pass-and-play-button.png;frames 20;tap flag-brazil.png;frames 20;tap flag-croatia.png;frames 20;screen");
		string match = output.Substring(output.LastIndexOf("scene: "));
		Assert.StartsWith("scene: MatchScene", match);
		Assert.Contains("PassAndPlayGameStart", output);
		Assert.Contains("label: Player1 = Player1 (", match);
		Assert.Contains("label: Player2 = Player2 (", match);
		// An AI skill line here would mean the run took the arcade path rather than pass-and-play.
		Assert.DoesNotContain("AI skill", output);
	}

	[Fact]
	public void RateLaterGoesBackAndRateOpensTheStorePage()
	{
		string output = Menu("frames 2;tap rate-app-button.png;frames 20;screen;tap later-button.png;frames 20;screen;"
			+ "tap rate-app-button.png;frames 20;tap rate-button.png;frames 20");
		// screens[1] is the rating prompt and screens[2] is the dump taken after tapping later.
		// The second rate tap has no dump after it, so the OpenURL it logs lands at the end of
		// screens[2].
		string[] screens = output.Split("scene: ");
		Assert.Contains("button: later-button.png", screens[1]);
		Assert.DoesNotContain("OpenURL", screens[1]);
		Assert.DoesNotContain("button: later-button.png", screens[2]);
		Assert.Contains("button: arcade-button.png", screens[2]);
		Assert.Contains("OpenURL", screens[2]);
	}

	[Fact]
	public void LikeOpensThePageAndGivesTheRewardOnce()
	{
		// A directory of its own, so that Saved reads back this run's coins.
		string dir = HostRun.NewDataDir();
		string output = Menu("frames 2;screen;tap like-button.png;frames 20;screen;tap yes-button.png;frames 20;screen;"
			+ "tap like-button.png;frames 20;tap yes-button.png;frames 20", dir);
		string[] screens = output.Split("scene: ");
		// screens[1] is the menu at start, screens[2] is the dialog opened by like, and screens[3]
		// follows the yes.
		Assert.Contains("text: +100 coins", screens[1]);
		Assert.Contains("text: Like Our Facebook page", screens[2]);
		Assert.DoesNotContain("+100 coins", screens[3]);
		// Splitting on "OpenURL" gives one more part than there are occurrences, so 3 parts means
		// 2 opens. Both confirmations open the page, yet only 100 coins are saved.
		Assert.Equal(2, output.Split("OpenURL").Length - 1);
		Assert.Equal(100, Saved(dir).GetProperty("coins").GetInt32());
	}

	[Fact]
	public void LeaderboardIsShown()
	{
		// Only the logged showLeaderboard call is checked, so a few frames are enough.
		Assert.Contains("showLeaderboard", Menu("frames 2;tap leaderboard-button.png;frames 5"));
	}

	[Fact]
	public void BackAndEscapeWalkTheHistoryAndEscapeAtTheRootAsksToExit()
	{
		// The path is menu, arcade, noob and the flags. Escape returns to the difficulty list
		// (screens[1]), back-arrow returns to the menu (screens[2]), Escape at the root brings the
		// exit prompt (screens[3]), and yes quits.
		string output = Menu("frames 2;tap arcade-button.png;frames 20;tap noob-button.png;frames 20;key Escape;frames 20;screen;"
			+ "tap back-arrow.png;frames 20;screen;key Escape;frames 20;screen;tap yes-button.png;frames 5");
		string[] screens = output.Split("scene: ");
		Assert.Contains("button: noob-button.png", screens[1]);
		Assert.DoesNotContain("button: flag-", screens[1]);
		Assert.Contains("button: arcade-button.png", screens[2]);
		Assert.DoesNotContain("button: noob-button.png", screens[2]);
		Assert.Contains("text: Exit App?", screens[3]);
		// Searching only after the prompt text ties Quit to the yes tap and not to anything
		// printed earlier in that dump.
		Assert.Contains("Quit", screens[3].Substring(screens[3].IndexOf("Exit App?")));
	}

	[Fact]
	public void FirstStartShowsTheTutorialHandOnceAndSavesThatItWasShown()
	{
		World.Fresh();
		Engine.LoadScene("MenuScene");
		Engine.Frames(2);
		Assert.False(Engine.FindAny("tutorial-hand.png").GetComponent<UISprite>().hidden);
		Assert.True(GGPlayerSettings.instance.Model.shownMainMenuTutorial);

		// The second load follows only World.ResetStatics, not World.Fresh. The hidden hand there
		// shows that what the first load saved is still in effect.
		World.ResetStatics();
		Engine.LoadScene("MenuScene");
		Engine.Frames(2);
		Assert.True(Engine.FindAny("tutorial-hand.png").GetComponent<UISprite>().hidden);
	}

	[Fact]
	public void AChangeDuringASlideIsIgnored()
	{
		// The noob tap comes 5 frames after arcade, so it lands mid-slide. The asserts expect it
		// to be dropped, which leaves the difficulty buttons up and no flag screen.
		string output = Menu("frames 2;tap arcade-button.png;frames 5;tap noob-button.png;frames 20;screen");
		Assert.DoesNotContain("no visible button", output);
		Assert.Contains("button: noob-button.png", output);
		Assert.DoesNotContain("button: flag-", output);

		// A second back during the slide loses no history: the next back reaches the main menu.
		string back = Menu("frames 2;tap arcade-button.png;frames 20;tap noob-button.png;frames 20;key Escape;frames 5;key Escape;frames 20;key Escape;frames 20;screen");
		// Three Escapes start from the flag screen. Reaching the menu without the exit prompt
		// means exactly two of them took effect: flags to difficulty, then difficulty to menu.
		Assert.Contains("button: arcade-button.png", back);
		Assert.DoesNotContain("Exit App?", back);

		// A league flag during the slide in is ignored; the flag after it opens the league, and back returns to the menu.
		string league = Menu("frames 2;tap league-button.png;frames 5;tap flag-france.png;frames 20;tap flag-france.png;frames 20;key Escape;frames 20;screen");
		// The menu shows with no exit prompt, so one Escape after the league opened was enough to
		// get back.
		Assert.Contains("button: arcade-button.png", league);
		Assert.DoesNotContain("Exit App?", league);
	}
}
