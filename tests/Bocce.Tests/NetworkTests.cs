/*
 * Tests network play end to end against a room server started once for the whole class. Each test
 * starts a real host process on NewMenuScene (LiveHost), while a Peer in this process joins the
 * same room through its own GGNetwork and sends and decodes the game's messages. The two sides
 * move in lockstep: host.Do blocks until the host has run a script, and WaitFor and Until keep
 * advancing host frames until the peer holds certain messages or the host screen shows certain
 * text. PeerThrows and PlayToEnd share a small model of the current end (jackAt, jackThrown, mine,
 * boardsSeen, hostThrows) to build the peer's board states. xUnit makes a new instance for each
 * test, and Dispose stops both sides.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Network play: the room server runs in the test process, one host plays through NewMenuScene and a
/// scripted peer here sends the real messages through a GGNetwork of its own.
/// </summary>
public class NetworkTests : IDisposable
{
	/// <summary>
	/// Port 0 lets the OS choose a free port. The field is static, so the server starts once and
	/// every host process reaches it through BOCCE_ROOM_SERVER; Begin also sets that variable in
	/// this process.
	/// </summary>
	static readonly string server = "127.0.0.1:" + ((IPEndPoint)RoomServer.Start(0).LocalEndpoint).Port;

	// A host process driven line by line while it runs.
	class LiveHost : IDisposable
	{
		Process p;
		/// <summary>
		/// Every line of host stdout. Lines are appended on the reader thread, so every access
		/// locks this list.
		/// </summary>
		List<string> lines = new List<string>();
		/// <summary>
		/// Index of the first line that Do has not yet returned.
		/// </summary>
		int read;
		/// <summary>
		/// Counter that makes each end marker unique.
		/// </summary>
		int marks;
		public string data;

		public LiveHost(string data)
		{
			this.data = data;
			// Both streams are redirected so scripts can be fed in while output is collected;
			// redirection needs UseShellExecute set to false.
			var info = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
			info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
			info.ArgumentList.Add("NewMenuScene");
			info.Environment["BOCCE_DATA"] = data;
			info.Environment["BOCCE_ROOM_SERVER"] = server;
			p = Process.Start(info);
			// The handler runs on another thread. A null Data marks the end of the stream and is
			// skipped.
			p.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
			p.BeginOutputReadLine();
		}

		// Runs the lines; returns what the host printed meanwhile.
		public string Do(params string[] script)
		{
			// With marks = 1 the mark is "unknown command mark1". Substring(16) removes the
			// 16-character prefix, so the host receives the command "mark1". Do then waits for a
			// line equal to the full mark, which is the host's reply to that unknown command.
			string mark = "unknown command mark" + (++marks);
			p.StandardInput.Write(string.Join("\n", script) + "\n" + mark.Substring(16) + "\n");
			p.StandardInput.Flush();
			// Polls every 10 ms for up to 3000 tries, about 30 s. After that it throws with every
			// line seen so far.
			for (int i = 0, at; i < 3000; i++, Thread.Sleep(10))
				lock (lines) if ((at = lines.IndexOf(mark, read)) >= 0) {
					string output = string.Join("\n", lines.GetRange(read, at - read));
					// Moving read past the mark means the next call returns only newer output.
					read = at + 1;
					return output;
				}
			throw new TimeoutException(string.Join("\n", lines));
		}

		public void Dispose()
		{
			p.StandardInput.Close();
			// Closing stdin ends the host's input. The host then has 20 s to exit before its whole
			// process tree is killed.
			if (!p.WaitForExit(20000)) p.Kill(true);
		}
	}

	// The other player: keeps every message it receives, read as the game reads it.
	class Peer : GGNetworkDeserializer
	{
		public GGNetwork net = new GameObject("Peer").AddComponent<GGNetwork>();
		public List<int> types = new List<int>();
		public List<object> all = new List<object>();
		public MIntro intro;

		void GGNetworkDeserializer.Deserialize(int type, GGNetwork n)
		{
			types.Add(type);
			switch (type) {
			// Decodes into the intro field rather than into a new object. Begin later reads
			// peer.intro.bocceId from it.
			case (int)GGNetwork.GGMessageType.Intro: intro.Deserialize(n); all.Add(intro); break;
			case MessageIDS.THROW_BALL: var t = new MThrowBall(); t.Deserialize(n); all.Add(t); break;
			case MessageIDS.CHOOSE_THROW_DIR: var c = new MChooseThrowDir(); c.Deserialize(n); all.Add(c); break;
			case MessageIDS.JACK_DROWN: var j = new MJackDrowned(); j.Deserialize(n); all.Add(j); break;
			case MessageIDS.BOARD_UPDATE: var b = new MBoardState(); b.Init(); b.Deserialize(n); all.Add(b); break;
			case MessageIDS.GAME_SYNC: var g = new MGameSync(); g.Deserialize(n); all.Add(g); break;
			case MessageIDS.PRESET_MESSAGE: var p = new MPresetMessage(); p.Deserialize(n); all.Add(p); break;
			}
		}

		/// <summary>
		/// Drains every queued message. Nothing reaches types or all until Poll runs.
		/// </summary>
		public void Poll() { while (net.HasData()) net.PollMessage(this); }

		/// <summary>
		/// Polls first so the result includes everything that has arrived. Each call returns a new
		/// filtered list.
		/// </summary>
		public List<T> Of<T>() { Poll(); return all.OfType<T>().ToList(); }
	}

	LiveHost host;
	Peer peer;
	string guid;
	// The peer's view of the end: the jack, and for each thrown ball whether it is the peer's.
	Vector3 jackAt = new Vector3(0.3f, 0.5f, -6);
	bool jackThrown;
	List<bool> mine = new List<bool>();
	/// <summary>
	/// boardsSeen counts host boards already folded into mine. hostThrows is the running total of
	/// host throws, which is the expected count of both THROW_BALL and BOARD_UPDATE.
	/// </summary>
	int boardsSeen, hostThrows;

	public void Dispose()
	{
		// Either side can be null, for example when a test never calls Begin or fails before
		// creating it.
		if (peer != null) peer.net.StopServer();
		if (host != null) host.Dispose();
	}

	// Runs host frames until the peer has count messages of this type.
	void WaitFor(int type, int count = 1)
	{
		// Runs up to 300 rounds of 5 host frames. The final Equal also fails if more than count
		// messages arrived.
		for (int i = 0; i < 300 && peer.types.Count(t => t == type) < count; i++) {
			host.Do("frames 5");
			Thread.Sleep(5);
			peer.Poll();
		}
		Assert.Equal(count, peer.types.Count(t => t == type));
	}

	// Runs host frames until its screen shows one of the texts.
	string Until(params string[] texts)
	{
		string screen = "";
		// Runs up to 100 rounds of 60 frames and a dump, stopping at the first dump that contains
		// any of the texts.
		for (int i = 0; i < 100 && !texts.Any(screen.Contains); i++) screen = host.Do("frames 60", "screen");
		// Asserts on whichever text matched, or on the first text when none did, so a timeout
		// fails naming what was awaited.
		Assert.Contains(texts.FirstOrDefault(screen.Contains) ?? texts[0], screen);
		return screen;
	}

	// Host and peer meet in a room and both begin; the peer's GUID decides who starts.
	void Begin(bool hostStarts, int peerCoins = 500)
	{
		World.Fresh();
		Environment.SetEnvironmentVariable("BOCCE_ROOM_SERVER", server);
		peer = new Peer();
		host = new LiveHost(NewData(500));
		host.Do("push Multiplayer", "click Multiplayer");
		peer.net.JoinRandomRoom("Beginner");
		// The host's intro arrives first and fills peer.intro; its bocceId is sent back in the
		// peer's own intro.
		WaitFor((int)GGNetwork.GGMessageType.Intro);
		// In ordinal comparison 'z' sorts after every hex digit and '-' sorts before all of them.
		// The prefix alone therefore fixes where the GUID falls, whatever the random part is.
		guid = (hostStarts ? "z" : "-") + Guid.NewGuid();
		MIntro mine = new MIntro { version = MIntro.currentVersion, myName = "Peer", myFlag = 1, eloRank = 1200, multiplayerWins = 3,
			multiplayerLoses = 2, level = 2, opponentCoins = peerCoins, opponentPid = "peer", bocceId = peer.intro.bocceId, supportRoomNameGUID = guid };
		mine.InitBocceInfoWithPlayerSetting();
		mine.Send(peer.net);
		// The handshake runs in order: the host sends BEGIN_GAME_PLAY, the peer answers with the
		// same id, and play is taken to have started once a Turn label shows.
		WaitFor(MessageIDS.BEGIN_GAME_PLAY);
		peer.net.Send(MessageIDS.BEGIN_GAME_PLAY, true);
		Until("Turn =");
	}

	/// <summary>
	/// Builds a BallBase with a Rigidbody, made through Engine.MakePrefab and placed at the given
	/// point, for MBoardState.Send to read. The object is inactive when active is false.
	/// </summary>
	static BallBase Ball(Vector3 at, bool active)
	{
		GameObject go = Engine.MakePrefab(new GameObject("PeerBall"));
		go.AddComponent<Rigidbody>();
		go.transform.position = at;
		go.SetActive(active);
		return go.AddComponent<BallBase>();
	}

	// The peer throws (the jack first); once the ball has stopped, its board has its balls on the jack (the host
	// throws next), and after its last ball the winner's (0 = host) by the jack, the others out.
	void PeerThrows(int winner)
	{
		// Thrown from z = 9 at -2 along z; per the comment below, it comes to rest at z = 8.61.
		new MThrowBall { ballPosition = new Vector3(0, 0.5f, 9), ballVelocity = new Vector3(0, 0, -2) }.Send(peer.net);
		// A real peer sends its board only once the ball has stopped: wait until the host shows it at rest (8.61).
		Until("(0.00, 0.50, 8.61)");
		// The first throw of an end is the jack, so it adds no entry. Every later peer throw adds
		// a peer ball.
		if (jackThrown) mine.Add(true);
		jackThrown = true;
		// True on the peer's fourth ball of the end, counting the one just added.
		bool last = mine.Count(m => m) == 4;
		var balls = new List<BallBase>();
		for (int i = 0; i < mine.Count; i++) {
			// Before the last ball, every peer ball sits on the jack and host balls are off the
			// court. On the last ball, the balls on the jack belong to the winner: the peer's when
			// winner is 1, otherwise the host's.
			bool onJack = last ? mine[i] == (winner == 1) : mine[i];
			// Balls on the jack are spread 0.1 apart along x by index, so index 2 sits at jackAt +
			// (0.2, 0, 0). The rest go to y = -10.
			Vector3 at = onJack ? jackAt + new Vector3(0.1f * i, 0, 0) : new Vector3(0, -10, 0);
			// Before the last ball, off-court host balls stay active. On the last ball only the
			// balls on the jack are active.
			balls.Add(Ball(at, onJack || (!last && !mine[i])));
		}
		new MBoardState().Send(balls, Ball(jackAt, true), peer.net);
		// Clears the end model so the next end starts with a jack throw.
		if (last) { jackThrown = false; mine.Clear(); }
	}

	// Plays until the game is over, the host throwing as a person does.
	string PlayToEnd(int winner)
	{
		string screen = "";
		for (int step = 0; step < 60; step++) {
			// Whoever throws next has a ball in hand once the last board is played.
			if ((screen = Until("12.06)", "Winner =")).Contains("Winner =")) break;
			// Waits until the host has sent one board per host throw, then folds any new boards
			// into the end model.
			WaitFor(MessageIDS.BOARD_UPDATE, hostThrows);
			for (; boardsSeen < peer.Of<MBoardState>().Count; boardsSeen++) {
				MBoardState b = peer.Of<MBoardState>()[boardsSeen];
				// The jack position is taken from the first board of an end only.
				if (!jackThrown) jackAt = b.jack.ballPosition;
				jackThrown = true;
				while (mine.Count < b.ballsCount) mine.Add(false);
			}
			// A jack still shown at its start position (z = 12.06) means the host has yet to throw
			// the jack, so the host's throw is a long one.
			if (screen.Contains("Turn = Peer throws")) PeerThrows(winner);
			else if (screen.Contains("Turn = Hosty throws")) HostThrows(screen.Contains("Jack tag=0 (-0.00, 0.50, 12.06)"));
		}
		// Fails if 60 steps pass without a winner.
		Assert.Contains("Winner =", screen);
		return screen;
	}

	static string NewData(int coins)
	{
		string data = HostRun.NewDataDir();
		// A minimal player with the tutorial marked as shown. The Turn and Winner labels are
		// matched on the name Hosty.
		File.WriteAllText(Path.Combine(data, "player.json"), "{\"coins\":" + coins + ",\"name\":\"Hosty\",\"shownTutorial\":true}");
		return data;
	}

	// A person's throw: the jack far down the court, a ball short of it.
	void HostThrows(bool jack)
	{
		// The drag runs press, move, two frames, then release. Ending at y 450 throws far enough
		// for the jack; ending at 600 throws a ball short of it.
		host.Do("press 512 700", "move 512 " + (jack ? 450 : 600), "frames 2", "release");
		// Incremented before waiting, so it is the total number of throws the peer must have
		// received.
		WaitFor(MessageIDS.THROW_BALL, ++hostThrows);
	}

	string Saved() { return File.ReadAllText(Path.Combine(host.data, "player.json")); }

	/// <summary>
	/// Matches the host's printed format: invariant culture with two decimals, so (0.3, 0.5, -6)
	/// prints as (0.30, 0.50, -6.00).
	/// </summary>
	static string At(Vector3 p) { return string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00}, {2:0.00})", p.x, p.y, p.z); }

	[Fact]
	public void BothJoinAndTheMatchBeginsAfterBeginGamePlay()
	{
		Begin(true);
		Assert.Equal("Hosty", peer.intro.myName);
		string screen = host.Do("screen");
		Assert.Contains("label: Player2 = Peer", screen);
		Assert.Contains("label: Turn = Hosty throws", screen);
	}

	[Fact]
	public void ThrowsAndBoardStatesReachTheOtherSideAndTheBoardsAgree()
	{
		Begin(false);
		PeerThrows(0);
		// The jack is reported where the peer's board put it, at jackAt.
		Until("ball: Jack tag=0 " + At(jackAt));
		PeerThrows(0);
		// The peer's first ball has index 0, so it sits at jackAt + (0, 0, 0), which is jackAt
		// itself.
		Assert.Contains("ball: Ball tag=1 " + At(jackAt), Until("Turn = Hosty throws"));
		HostThrows(false);
		WaitFor(MessageIDS.BOARD_UPDATE);
		string screen = host.Do("frames 600", "screen");
		MBoardState board = peer.Of<MBoardState>()[0];
		// The peer's ball comes first and the host's second, so balls[0] is tag 1 and balls[1] is
		// tag 0 on the host screen.
		Assert.Equal(2, board.ballsCount);
		Assert.Single(peer.Of<MThrowBall>());
		Assert.Contains("ball: Jack tag=0 " + At(board.jack.ballPosition), screen);
		Assert.Contains("ball: Ball tag=1 " + At(board.balls[0].ballPosition), screen);
		Assert.Contains("ball: Ball tag=0 " + At(board.balls[1].ballPosition), screen);
	}

	[Fact]
	public void APresetMessageShowsOnTheOtherSideAndAFavouriteIsKept()
	{
		Begin(true);
		host.Do("click Messages", "click Message3");
		WaitFor(MessageIDS.PRESET_MESSAGE);
		Assert.Equal("Nice throw!", peer.Of<MPresetMessage>()[0].msg);
		new MPresetMessage { msg = "Good luck!" }.Send(peer.net);
		Assert.Contains("label: OpponentMessage = Peer: Good luck!", Until("OpponentMessage"));
		host.Do("click Messages", "click Fav5");
		string menu = host.Do("screen");
		// After favouriting, "So close!" is listed before "Hello!" and is the only saved
		// favourite.
		Assert.True(menu.IndexOf("Text = So close!") < menu.IndexOf("Text = Hello!"));
		Assert.Contains("\"favouriteMessages\":[\"So close!\"]", Saved());
	}

	[Fact]
	public void TheGameEndsWithEloFeeAndPrizeAppliedAndSaved()
	{
		Begin(true);
		string screen = PlayToEnd(0);
		Assert.Contains("label: Winner = Hosty wins!", screen);
		Assert.Contains("label: Position1 = #1 Hosty 100", host.Do("screen"));
		string saved = Saved();
		// 550 is the starting 500 after the fee and prize.
		Assert.Contains("\"coins\":550,", saved);
		Assert.Contains("\"eloRating\":1024.3", saved);
		Assert.Contains("\"multiplayerWins\":1,\"multiplayerLoses\":0,", saved);
		Assert.Contains("peer 0", File.ReadAllText(Path.Combine(host.data, "playedGames.txt")));
	}

	[Fact]
	public void ARematchStartsWhenBothAccept()
	{
		Begin(false);
		Assert.Contains("label: Winner = Peer wins!", PlayToEnd(1));
		host.Do("click Rematch");
		WaitFor(MessageIDS.REMATCH_ACCEPT);
		peer.net.Send(MessageIDS.REMATCH_ACCEPT, true);
		WaitFor(MessageIDS.BEGIN_GAME_PLAY, 2);
		peer.net.Send(MessageIDS.BEGIN_GAME_PLAY, true);
		Assert.Contains("label: Score1 = 0", Until("Turn ="));
		Assert.Contains("\"coins\":400,", Saved());
	}

	[Fact]
	public void RematchStaysOffWhenTheOpponentCannotPayTheFeeEvenIfTheyAccept()
	{
		Begin(true, 50);
		Assert.DoesNotContain("click: Rematch", PlayToEnd(0));
		peer.net.Send(MessageIDS.REMATCH_ACCEPT, true);
		string screen = Until("Opponent wants a rematch");
		Assert.DoesNotContain("click: Rematch", screen);
		Assert.Contains("click: NoRematch", screen);
	}

	[Fact]
	public void TheActivePlayersTimerRunsOut()
	{
		Begin(true);
		// No throw is made, so the host's own timer runs out.
		Until("label: DialogTitle = Timed Out");
		Assert.DoesNotContain("DialogTitle", host.Do("click Ok", "screen"));
		Assert.Contains("label: Winner = Peer wins!", Until("Winner ="));
		string saved = Saved();
		Assert.Contains("\"eloRating\":992.3", saved);
		Assert.Contains("\"multiplayerWins\":0,\"multiplayerLoses\":1,", saved);
	}

	[Fact]
	public void AnOpponentWhoLeavesForfeits()
	{
		Begin(true);
		// Stopping the peer's network takes it out of the room.
		peer.net.StopServer();
		Until("label: Disconnect = Opponent disconnected");
		Assert.Contains("label: Winner = Hosty wins!", Until("Winner ="));
		Assert.Contains("\"coins\":550,", Saved());
	}

	[Fact]
	public void AnOpponentWhoComesBackInTimeGetsTheGameState()
	{
		Begin(false);
		peer.net.StopServer();
		Until("label: Disconnect = Opponent disconnected");
		// Rejoins by the GUID that the peer sent in its intro.
		peer.net.JoinRoom(guid);
		WaitFor(MessageIDS.GAME_SYNC);
		string screen = host.Do("frames 60", "screen");
		Assert.DoesNotContain("Disconnect", screen);
		Assert.DoesNotContain("Winner", screen);
	}

	[Fact]
	public void AGameSyncWithOnlyTheJackAndAMovingCameraLetsPlayGoOn()
	{
		Begin(true);
		new MGameSync { activePlayerTag = 0, isJackThrown = true, jack = new BallData { ballPosition = jackAt, startPosition = jackAt },
			thrown = new List<BallData>(), inThrow = true, inThrowBall = new BallData(), isCamMoving = true }.Send(peer.net);
		Until("Turn = Peer throws");
		new MThrowBall { ballPosition = new Vector3(0, 0.5f, 9), ballVelocity = new Vector3(0, 0, -2) }.Send(peer.net);
		// The throw is played, not stored behind a closed gate: the ball rolls from the hand to rest.
		Until("ball: Ball tag=1 (0.00, 0.50, 8.61)");
	}

	[Fact]
	public void JackDrownedAndThrowDirectionReadBackAsWritten()
	{
		// No host process here: the game's GGNetwork.instance and the peer exchange messages
		// directly in a fresh room.
		World.Fresh();
		peer = new Peer();
		GGNetwork sender = GGNetwork.instance;
		string room = Guid.NewGuid().ToString();
		peer.net.JoinRoom(room);
		sender.JoinRoom(room);
		// Waits up to about 1 s for the peer to connect before sending.
		for (int i = 0; i < 100 && sender.ConnectedPlayers() == 0; i++) Thread.Sleep(10);
		var v = new Vector3(1.5f, -2, 3.25f);
		new MChooseThrowDir { activePoint = v }.Send(sender);
		new MJackDrowned { JackPosition = -v }.Send(sender);
		// Waits up to about 2 s for both messages.
		for (int i = 0; i < 200 && peer.all.Count < 2; i++) { Thread.Sleep(10); peer.Poll(); }

		Assert.Equal(v, peer.Of<MChooseThrowDir>()[0].activePoint);
		Assert.Equal(-v, peer.Of<MJackDrowned>()[0].JackPosition);
	}

	[Fact]
	public void APlayerWithoutTheRoomFeeCannotLookForAnOpponent()
	{
		string data = NewData(20);
		// 20 coins is below the 50-coin fee that the status text names. A one-shot run is enough,
		// so no live host is needed.
		Assert.Contains("label: MultiplayerStatus = You need 50 coins to play", HostRun.Run("NewMenuScene", "push Multiplayer;click Multiplayer;screen", data));
	}
}
