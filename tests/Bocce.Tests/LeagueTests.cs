/*
 * Checks leagues and knock-out tournaments in two ways. The longer tests run the host as its own
 * process with typed scripts of taps, frames and screen dumps against one data folder, then reopen
 * that folder in-process through Open to read or change the saved controller state, so each later
 * host run starts from what the previous step left. The shorter tests call LeagueController and
 * Tournament directly after World.Fresh, and use World.ResetStatics to stand for a restart that
 * reloads from the same folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoModels;
using Xunit;

public class LeagueTests
{
	/// <summary>In-process view of a data folder the host used, as a restarted game would load it.</summary>
	static void Open(string data)
	{
		World.Fresh();
		// Has to come after World.Fresh, which points BOCCE_DATA at a new empty folder; swapping
		// the two lines would load an empty game instead of the host's.
		Environment.SetEnvironmentVariable("BOCCE_DATA", data);
	}

	[Fact]
	public void LeagueIsChosenPlayedWaitedOnAndReset()
	{
		World.Fresh();
		// The host taps the flag by this file name, so the human's stored flag has to come back as
		// index 2.
		string flag = GameConstants.Instance.FlagsFilenames[2];
		string data = HostRun.NewDataDir();

		// HostRun turns each semicolon into a new input line; the lines that screen prints, such
		// as "text: Wins", are what the Contains checks search.
		string table = HostRun.Run("MenuScene", "frames 1;tap league-button.png;frames 30;tap " + flag + ";frames 30;screen", data);
		Open(data);
		LeagueController league = LeagueController.instance;
		LeagueMemberDAO human = league.HumanPlayer(), opponent = league.NextOpponent();
		// Eight members, the human and seven computer players, so a round robin leaves the seven
		// matches the table shows.
		Assert.Equal(8, league.members.Count);
		Assert.Equal(2, human.flag);
		Assert.All(league.members.Where(m => !m.isHuman), m => Assert.Contains("text: " + m.name, table));
		Assert.Contains("text: Wins", table);
		Assert.Contains("text: Points", table);
		Assert.Contains("text: Matches Remaining: 7", table);
		Assert.Contains(league.members, m => m.difficulty == 3);

		string match = HostRun.Run("MenuScene", "frames 1;tap league-button.png;frames 30;tap play-button.png;frames 5;screen", data);
		// The cast makes the difficulty print by its PlayerInventory.Item name, the form the
		// host's parameter line is expected to carry.
		Assert.Contains("p1f, p2f, dif 2," + opponent.flag + "," + (PlayerInventory.Item)opponent.difficulty, match);
		Assert.Contains("scene: MatchScene", match);
		// Searching only after the scene switch shows the opponent's name reaches the match, not
		// just the league table.
		Assert.Contains(opponent.name, match.Substring(match.IndexOf("scene: MatchScene")));

		// The match is won the way MatchController reports it.
		Open(data);
		league = LeagueController.instance;
		league.ReportGameScore(10, 4);
		opponent = league.members.First(m => m.name == opponent.name);
		// RankForMember counts from 0 at the top, so the beaten opponent's rank rising above its
		// previous one means it fell down the table.
		Assert.True(league.RankForMember(opponent) > opponent.prevRank);

		string after = HostRun.Run("MenuScene", "frames 1;tap league-button.png;frames 30;screen;tap play-button.png;frames 30;screen", data);
		Assert.Contains("text: Matches Remaining: 6", after);
		// Without pro the next match waits after a round, and tapping play during the wait brings
		// up a yes-button prompt instead of a match.
		Assert.Contains("text: Next Match will be active in 2", after);
		Assert.Contains("button: yes-button.png", after);

		Open(data);
		league = LeagueController.instance;
		// The last round: the other rounds are played the same way.
		league.round = 6;
		league.AdvanceToNextRound();
		league.ReportGameScore(3, 10);
		// The +1 turns the zero-based rank into the printed place, so index 4 shows as "Rank: 5".
		int rank = league.RankForMember(league.HumanPlayer()) + 1;

		string over = HostRun.Run("MenuScene", "frames 1;tap league-button.png;frames 30;screen;tap restart-button.png;frames 5;tap league-button.png;frames 30;screen", data);
		Assert.Contains("text: Rank: " + rank + " place", over);
		Assert.Contains("text: League complete", over);
		// Only the output after the restart tap is searched, so the flag choice must reappear for
		// a new league.
		Assert.Contains("button: " + flag, over.Substring(over.IndexOf("restart-button.png")));
	}

	[Fact]
	public void TournamentIsChosenAndItsNextRoundShowsAfterAWin()
	{
		World.Fresh();
		string flag = GameConstants.Instance.FlagsFilenames[1];
		string data = HostRun.NewDataDir();

		string locked = HostRun.Run("MenuScene", "frames 1;tap tournament-button.png;frames 30;tap cup-button.png 2;frames 30;screen", data);
		Assert.Contains("text: Upgrade to Pro?", locked);

		string first = HostRun.Run("MenuScene", "frames 1;tap tournament-button.png;frames 30;tap cup-button.png 1;frames 30;tap " + flag + ";frames 5;screen;tap play-button.png;frames 5;screen", data);
		Open(data);
		Tournament tournament = TournamentController.instance.tournament;
		LeagueMemberDAO opponent = tournament.NextOpponent();
		Assert.Contains("scene: TournamentScene", first);
		Assert.Contains("text: Village Cup", first);
		Assert.Contains("text: Round 1 of 3", first);
		Assert.Contains("text: Next opponent: " + opponent.name, first);
		Assert.Contains(opponent.name, first.Substring(first.IndexOf("scene: MatchScene")));

		tournament.AdvanceToNextRound();
		// Reported in-process and saved to the folder, so the host started next opens the
		// tournament on round 2.
		tournament.ReportHumanScore(10, 6);

		string next = HostRun.Run("TournamentScene", "frames 1;screen", data);
		Assert.Contains("text: Round 2 of 3", next);
		Assert.Contains("text: Next opponent: " + tournament.NextOpponent().name, next);
		Assert.Contains("button: play-button.png", next);
	}

	[Fact]
	public void RankIsByWinsThenPointsThenMemberOrder()
	{
		World.Fresh();
		LeagueController league = LeagueController.instance;
		league.CreateLeagueWithFlag(0);
		List<LeagueMemberDAO> m = league.members;
		m[3].wins = 2; m[3].points = 15;
		m[5].wins = 2; m[5].points = 20;
		m[1].wins = 1; m[1].points = 30;
		m[6].points = 9;

		List<LeagueMemberDAO> sorted = league.CreateListSortedByRank();
		// Two-win members come first, m[5] with 20 points before m[3] with 15; m[1] has 30 points
		// but one win, so it follows; m[6] with 9 points leads the no-win members, and the rest
		// keep member order, putting m[0] at index 4.
		Assert.Equal(new[] { m[5], m[3], m[1], m[6], m[0], m[2], m[4], m[7] }, sorted);
		Assert.Equal(4, league.RankForMember(m[0]));
	}

	[Fact]
	public void NextMatchWaitsAfterEachRoundUnlessPro()
	{
		World.Fresh();
		LeagueController league = LeagueController.instance;
		Assert.False(league.isNextMatchActive());
		league.CreateLeagueWithFlag(0);
		Assert.True(league.isNextMatchActive());

		LeagueMemberDAO played = league.NextOpponent();
		league.AdvanceToNextRound();
		league.ReportGameScore(10, 0);
		Assert.Equal(1, league.HumanPlayer().wins);
		Assert.Equal(0, played.wins);
		Assert.NotSame(played, league.NextOpponent());
		Assert.False(league.isNextMatchActive());
		// The wait is 30 minutes from the report; the lower bound allows for time passing before
		// the check.
		Assert.InRange(league.TimeTillNextMatchActive().TotalMinutes, 29.9, 30);

		// A restart keeps the league and its wait.
		World.ResetStatics();
		league = LeagueController.instance;
		Assert.True(league.isLeagueInProgress());
		Assert.False(league.isNextMatchActive());
		ConfigBase.instance.isProVersion = true;
		Assert.True(league.isNextMatchActive());
		ConfigBase.instance.isProVersion = false;
		// nextMatchTicks holds the UTC time the wait ends; setting it to now ends the wait without
		// pro.
		league.nextMatchTicks = DateTime.UtcNow.Ticks;
		Assert.True(league.isNextMatchActive());
	}

	[Fact]
	public void EveryMemberMeetsEveryOtherOnce()
	{
		World.Fresh();
		LeagueController league = LeagueController.instance;
		league.CreateLeagueWithFlag(0);
		var opponents = new HashSet<LeagueMemberDAO>();
		while (!league.isLeagueOver()) {
			opponents.Add(league.NextOpponent());
			league.AdvanceToNextRound();
			league.ReportGameScore(10, 5);
		}
		Assert.Equal(7, opponents.Count);
		Assert.Equal(7, league.HumanPlayer().wins);
		// 28 is 8 times 7 over 2: every pairing is played once and each match gives one win,
		// computer matches included.
		Assert.Equal(28, league.members.Sum(m => m.wins));
		Assert.Equal(0, league.MatchesRemaining());
		// Once the league is over no next match is offered.
		Assert.False(league.isNextMatchActive());
	}

	[Fact]
	public void KnockOutAdvancesTheWinnerToTheFinal()
	{
		World.Fresh();
		TournamentController.instance.CreateTournament(0, 4);
		Tournament t = TournamentController.instance.tournament;
		for (int round = 0; round < 3; round++) {
			Assert.False(t.isOver());
			List<LeagueMemberDAO> before = t.players;
			LeagueMemberDAO opponent = t.NextOpponent();
			t.AdvanceToNextRound();
			t.ReportHumanScore(10, 7);
			Assert.Equal(before.Count / 2, t.players.Count);
			Assert.DoesNotContain(opponent, t.players);
			// The others still in are one of each pairing of the round just played.
			for (int i = 1; i < t.players.Count; i++) {
				// The players at 2i and 2i+1 met, so the one left from pair i sits at index i;
				// index 0 is left out of the check.
				Assert.Contains(t.players[i], before.GetRange(2 * i, 2));
			}
		}
		Assert.True(t.isWon());
		Assert.Equal(3, t.round);
	}

	[Fact]
	public void ALossPutsTheHumanOutAndIsKeptAfterARestart()
	{
		World.Fresh();
		TournamentController.instance.CreateTournament(0, 4);
		Tournament t = TournamentController.instance.tournament;
		t.AdvanceToNextRound();
		t.ReportHumanScore(10, 3);
		t.AdvanceToNextRound();
		t.ReportHumanScore(6, 10);
		Assert.True(t.isOver());
		Assert.False(t.isWon());

		// Reloads from the same folder, so the checks below show the loss was saved and not just
		// held in memory.
		World.ResetStatics();
		t = TournamentController.instance.tournament;
		Assert.True(t.isOut);
		Assert.Equal(2, t.round);
	}
}
