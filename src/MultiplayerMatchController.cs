/*
 * Runs a two-player bocce match over GGNetwork on top of the shared MatchController, and falls
 * back to the base behaviour whenever the game mode is not multiplayer. Local actions are sent to
 * the peer as messages: throws, aim direction, board state after balls settle, jack drownings,
 * chat presets, rematch votes and full game syncs. Incoming messages come through Deserialize and
 * are applied at once or queued in storedMessages while canReceiveGameMessages is false, so that a
 * remote update never lands mid-simulation. Update replays the queue, enforces the turn timer and
 * watches for a lost opponent. Coins, Elo and win/loss counts are charged pessimistically at Start
 * and corrected in OnGameWon, which also handles leaderboards and rematch buttons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ProtoModels.PlayerPositions;

public class MultiplayerMatchController: MatchController, DisconnectHandlerDelegate, GGNetworkDeserializer {
	/// <summary>
	/// Rematch vote of each side; Unknown means no vote yet, and both fields start there.
	/// </summary>
	public enum RematchStatus
	{
		None,
		Unknown,
		Accepted,
		Declined
	}

	/// <summary>
	/// A deferred network message. Only the payload field matching type is filled; BeginGame
	/// carries none.
	/// </summary>
	public class StoredMessage {
		public enum Type
		{
			ThrowBall,
			BoardState,
			JackDrowned,
			BeginGame
		}

		public Type type;
		public MThrowBall throwBall;
		public MBoardState boardState;
		public MJackDrowned jackDrowned;		
	}
	
	/// <summary>
	/// Seconds between outgoing aim-direction messages while the player drags the arrow.
	/// </summary>
	const float timeBetweenUpdates= 1;
	const float multiplayerMaxTimeInitial = 25.0f;	
	const float multiplayerBuffer = 15.0f;

	private GGNetworkDeserializer standardDeserializer;
	private MBoardState boardState;
	private RemotePlayer remotePlayer;
	private HumanPlayer humanPlayer;
	private GGNetwork net;
	/// <summary>
	/// Counts down by frame time in PointArrow; at or below zero one direction message is sent and
	/// it resets to timeBetweenUpdates.
	/// </summary>
	private float timeToArrowUpdate= 0;
	/// <summary>
	/// Set once the match was ended by forfeit or timeout without a disconnect handler; stops
	/// Update from acting again.
	/// </summary>
	private bool quitMultiplayer= false;
	private bool shownNotConnected= false;
	/// <summary>
	/// Rating before Start charged a loss, so a win can be recomputed from it.
	/// </summary>
	private float oldEloRating;
	/// <summary>
	/// Seconds of active play, summed in Update and reported at game end.
	/// </summary>
	private float duration;
	private RematchStatus myRematchStatus = RematchStatus.Unknown;
	private RematchStatus opponentRematchStatus = RematchStatus.Unknown;
	public MessageMenu messageMenu;
	private float multiplayerTimer;
	protected DisconnectHandler disconnectHandler;
	/// <summary>
	/// FIFO queue of remote messages that arrived while canReceiveGameMessages was false; Update
	/// replays one per frame.
	/// </summary>
	protected List<StoredMessage> storedMessages = new List<StoredMessage>();
	/// <summary>
	/// Gate for remote gameplay messages; closed while local physics or a remote board update is
	/// being applied, reopened by the throw and reset overrides.
	/// </summary>
	private bool canReceiveGameMessages = true;
	
	/// <summary>
	/// True once the match result is decided; Update then only watches for the opponent leaving.
	/// </summary>
	private bool gameDone = false;

	/// <summary>
	/// Turn time limit in seconds: the base 25 plus the equipped bocce's bonus, so an
	/// additionalTime of 5 gives 30.
	/// </summary>
	float multiplayerMaxTime
	{
		get 
		{
			var bocceConfig = ScriptableObjectSingleton<BocceShopConfig>.instance.GetUsedBocce();
			return multiplayerMaxTimeInitial + bocceConfig.additionalTime;
		}
	}

	/// <summary>
	/// Tag 0 is always the local player, so this is true while it is the local player's turn.
	/// </summary>
	protected bool isActiveClient
	{
		get { return InitParameters.activePlayerTag == 0; }
	}

	/// <summary>
	/// Relies on the scene object being named "MatchController".
	/// </summary>
	public static MultiplayerMatchController Instance()
	{
		return GameObject.Find("MatchController").GetComponent<MultiplayerMatchController>();
	}

	/// <summary>
	/// The gate is opened before base.Awake and the mode check, so it starts open in every mode.
	/// </summary>
	protected override void Awake(){
		canReceiveGameMessages = true;
		base.Awake();
		if(InitParameters.gameMode != GameMode.GameModeMultiplayer){
			return;
		}
		// A disconnect handler exists only for intro versions that wait on disconnect; elsewhere
		// disconnectHandler stays null, and Update and OnApplicationPause pick their other branch
		// on that.
		if (MIntro.WaitOnDisconnect(InitParameters.multiplayerParams.intro.version)) {
			var disconnectHandlerObj = new GameObject("DisconnectHandler");
			disconnectHandlerObj.transform.parent = transform.parent;
			disconnectHandlerObj.AddComponent<DisconnectHandler>();
			disconnectHandler=disconnectHandlerObj.GetComponent<DisconnectHandler>();
			disconnectHandler.Init(this, InitParameters.multiplayerParams.supportRoomNameGUID);

			ui.onStartServer = disconnectHandler.ReconnectToServer;
			ui.onStopServer = disconnectHandler.StopServer;
		}

		// Player 1 is the local human and player 2 the remote peer; the casts assume the base set
		// them up that way.
		humanPlayer= (HumanPlayer)player1;
		remotePlayer= (RemotePlayer)player2;
		standardDeserializer = new StandardDeserializer();
		net= GGNetwork.instance;
		boardState=new MBoardState();
		boardState.Init();

		GGPlayerSettings.instance.Model.multiplayerMatchPlayed = true;
		GGPlayerSettings.instance.Save();

		Analytics.instance.ReportMultiplayerMatchStart();

	}

	/// <summary>
	/// Unity calls Awake before OnEnable, so net is already set here; OnDisable removes the same
	/// handler.
	/// </summary>
	void OnEnable(){
		gameDone = false;
		quitMultiplayer=false;
		if(InitParameters.gameMode==GameMode.GameModeMultiplayer){
			net.onMessageReceived += OnRemoteMessageReceived;
		}
	}

	void OnDisable() {
		if(InitParameters.gameMode==GameMode.GameModeMultiplayer){
			net.onMessageReceived -= OnRemoteMessageReceived;
		}
	}

	void Start() {
		ui.Init(this, player1.PlayerColor, player2.PlayerColor, InitParameters.numPointsToWin);
		if(InitParameters.gameMode!=GameMode.GameModeMultiplayer){
			base.Start();
			return;
		}
		// The entry fee is paid and a loss is recorded up front, so quitting mid-match leaves the
		// player charged and counted as beaten; OnGameWon reverses this on a win.
		GGPlayerSettings playerSettings = GGPlayerSettings.instance;
		oldEloRating = playerSettings.Model.eloRating;
		playerSettings.walletManager.BuyItemCoins (MultiplayerRooms.instance.FindRoomByType (InitParameters.multiplayerParams.roomType).fee);
		playerSettings.Model.eloRating = NewEloRank (playerSettings, 0);
		playerSettings.Model.multiplayerLoses++;
		playerSettings.Save ();

		// For intro versions that wait on start, play begins only when the peer's BEGIN_GAME_PLAY
		// arrives and Deserialize runs BeginPlay; the waiting banner is shown until then.
		if (MIntro.WaitOnStart (InitParameters.multiplayerParams.intro.version)) {
			net.Send (MessageIDS.BEGIN_GAME_PLAY, true);
			ui.waitingForOpponentToStartMessage.SetActive (true);

		} else {
			BeginPlay ();
		}

		MatchController.MatchParameters.MultiplayerParams mparams 
			= InitParameters.multiplayerParams;
		if (!string.IsNullOrEmpty (mparams.opponentBocceId)) {
			ui.SetOpponentBocce(ScriptableObjectSingleton<BocceShopConfig>.instance.GetBocceById (mparams.opponentBocceId));
		}
	}

	/// <summary>
	/// Closes the gate before base.Start, so remote messages are queued until a throw or reset
	/// override reopens it. Message-menu callbacks pause and resume; the turn timer is reset to its
	/// full length.
	/// </summary>
	private void BeginPlay() {
		canReceiveGameMessages = false;		
		base.Start();
		messageMenu.onMessage += delegate() {
			isPaused=true;
		};
		messageMenu.onResume += delegate() {
			Time.timeScale=1;
			isPaused=false;
		};
		multiplayerTimer= multiplayerMaxTime;
		ui.waitingForOpponentToStartMessage.SetActive(false);
	}

	/// <summary>
	/// ThrowJack, RethrowJack, ThrowBall and ResetBallsOnJackDrown all reopen the gate once a new
	/// throw is ready, which lets queued messages be replayed.
	/// </summary>
	protected override void ThrowJack() {
		base.ThrowJack();
		canReceiveGameMessages = true;
	}

	public override void RethrowJack(BallBase oldJack) {
		multiplayerTimer= multiplayerMaxTime;
		base.RethrowJack(oldJack);
		canReceiveGameMessages = true;
	}

	protected override void ThrowBall() {
		base.ThrowBall();
		canReceiveGameMessages = true;
	}

	/// <summary>
	/// The timer is refilled after the base call, so the throw of the jack does not eat into the
	/// next turn's time.
	/// </summary>
	public override void JackThrown() {
		base.JackThrown();
		multiplayerTimer= multiplayerMaxTime;
	}

	private void ReportJackDrowned(BallBase jack) {
		new MJackDrowned { JackPosition= jack.startPosition }.Send(net);
	}

	/// <summary>
	/// Only the active client sends the throw; the peer replays it with its remote player.
	/// </summary>
	public override void BallThrown(BallBase ball) {
		base.BallThrown(ball);
		if(InitParameters.gameMode!=GameMode.GameModeMultiplayer){
			return;
		}
		if (InitParameters.activePlayerTag == 0) {
			SendThrowBall(ball);
		}
	}

	/// <summary>
	/// Each settled throw refills the timer and the active client sends the resulting board. The
	/// gate is then closed, so the passive side's board update waits until a new throw starts.
	/// </summary>
	public override void BallThrownAndStopped() {
		if(InitParameters.gameMode!=GameMode.GameModeMultiplayer){
			base.BallThrownAndStopped();
			return;
		}
		multiplayerTimer= multiplayerMaxTime;
		ui.stopTimer(InitParameters.activePlayerTag);
		if (InitParameters.activePlayerTag == 0) {
			SendBoardState();
		}
		canReceiveGameMessages = false;
		base.BallThrownAndStopped();
	}

	protected override void ResetBallsOnJackDrown() {
		base.ResetBallsOnJackDrown();
		canReceiveGameMessages = true;
	}
	
	public void SendBoardState() {
		Debug.Log("Sending board state");
		boardState.Send(thrown, jack, net);
	}

	private void SendThrowBall(BallBase ball) {
		new MThrowBall {
			ballPosition= ball.transform.position,
			ballVelocity= ball.GetComponent<Rigidbody>().velocity,
		}.Send(net);
	}

	/// <summary>
	/// Aim updates are throttled: with timeBetweenUpdates at 1, a drag of three seconds sends about
	/// three messages, while the local arrow still updates every frame.
	/// </summary>
	public override void PointArrow(Vector3 pointOnFloor) {
		if(InitParameters.gameMode!=GameMode.GameModeMultiplayer){
			base.PointArrow(pointOnFloor);
			return;
		}
		timeToArrowUpdate-= Time.deltaTime;
		if(timeToArrowUpdate<=0){
			timeToArrowUpdate= timeBetweenUpdates;
			new MChooseThrowDir {
				activePoint= pointOnFloor
			}.Send(net);
		}
		base.PointArrow(pointOnFloor);
	}

	/// <summary>
	/// In multiplayer only the active client scores a stopped ball itself; the passive client waits
	/// for the board update and then calls RemoteBallStoppedNotify.
	/// </summary>
	public override void BallStoppedNotify() {
		if (InitParameters.gameMode == GameMode.GameModeMultiplayer) {
			if (InitParameters.activePlayerTag == 0) {
				base.BallStoppedNotify();
			}
		} else {
			base.BallStoppedNotify();	
		}
	}

	/// <summary>
	/// Calls the base handler directly, bypassing the active-client check in the override above.
	/// </summary>
	public void RemoteBallStoppedNotify() {
		base.BallStoppedNotify();
	}

	/// <summary>
	/// Only the active client judges drownings. For the jack, the gate is closed and the peer is
	/// told before the base handling; the gate is reopened if that leaves the active player in a
	/// throw.
	/// </summary>
	public override void BallDrownedNotify(BallBase ball) {
		if(InitParameters.gameMode!=GameMode.GameModeMultiplayer){
			base.BallDrownedNotify(ball);
			return;
		}
		if(!isActiveClient){
			return;
		}
		if(!ball.isJack)
		{
			base.BallDrownedNotify(ball);
			return;
		}
		canReceiveGameMessages = false;
		ReportJackDrowned(ball);
		base.BallDrownedNotify(ball);
		if (players [InitParameters.activePlayerTag].inThrow) {
			canReceiveGameMessages = true;
		}
	}

	private void DoOnLeadUpdateComplete(Action onComplete)
	{
		if (onComplete != null) {
			onComplete ();
		}
	}

	/// <summary>
	/// The result skips the leaderboard when pids are in the intro, both are non-empty, and either
	/// the opponent is oneself or the game against that opponent was already counted; onComplete
	/// then runs at once and a warning is shown. Otherwise the game is recorded and the coins are
	/// sent as score, with onComplete run from the server callback.
	/// </summary>
	private void UpdateLeaderboards(int coins, Action onComplete)
	{
		var mparams = InitParameters.multiplayerParams;
		string pid1 = mparams.player1Pid;
		string pid2 = mparams.player2Pid;

		var playedGamesManager = SingletonInit<PlayedGamesManager>.instance;
		if (MIntro.HasPidInIntro (mparams.multiplayerVersion)) {
			if (mparams.player1Pid == mparams.player2Pid
			    || playedGamesManager.IsGamePlayed (mparams.player2Pid)) {
				if (!string.IsNullOrEmpty (pid1) &&
					!string.IsNullOrEmpty (pid2)) {
					DoOnLeadUpdateComplete (onComplete);
					UITools.SetActive (ui.gameDone.notCountingInLeaderboardsWarning, true);
					return;
				}
			}
		}
		playedGamesManager.OnGamePlayed (mparams.player2Pid, (int)mparams.roomType);
		UITools.SetActive (ui.gameDone.notCountingInLeaderboardsWarning, false);
		
		GGServerRequestsBackend.UpdateRequest request = new GGServerRequestsBackend.UpdateRequest (
			GGPlayerSettings.instance.Level (),
			GGPlayerSettings.instance.Model.name,
			GameConstants.Instance.CountryForFlag(GGPlayerSettings.instance.Model.flag).countryName.ToLower());
		request.SetScore (coins);

		BehaviourSingletonInit<GGServerRequestsBackend>.instance.UpdateUser (request, delegate(GGServerRequestsBackend.ServerRequest serverRequest) {
			DoOnLeadUpdateComplete (onComplete);
		});
	}

	/// <summary>
	/// Runs for either outcome: a tie counts as a win, since myScore &gt;= oppScore. On a win the
	/// Elo is recomputed from oldEloRating with a score of 1, and the loss booked at Start is
	/// swapped for a win.
	/// </summary>
	protected override void OnGameWon() {
		if(InitParameters.gameMode!=GameMode.GameModeMultiplayer){
			base.OnGameWon();
			return;
		}
		canReceiveGameMessages = true;
		GameDoneNotify();
		int myScore = playerScores [0];
		int oppScore = playerScores [1];
		bool playerWon = myScore >= oppScore;

		GGPlayerSettings playerSettings = GGPlayerSettings.instance;
		float actualScore = playerWon ? 1 : 0;
		if (playerWon)
		{
			playerSettings.Model.eloRating=oldEloRating;
			playerSettings.Model.eloRating = NewEloRank (playerSettings, actualScore);	
			playerSettings.Model.multiplayerWins++;
			playerSettings.Model.multiplayerLoses--;
		}

		// Coins and level score come from the room only on a win; a loss adds zero of each.
		int playerCoins = 0;
		float playerScore = 0;
		
		if (playerWon)
		{
			playerCoins = MultiplayerRooms.instance.FindRoomByType(InitParameters.multiplayerParams.roomType).prize;
			playerScore = MultiplayerRooms.instance.FindRoomByType(InitParameters.multiplayerParams.roomType).score;
		}

		Debug.Log ("Coins val " + playerCoins);
		UpdateLeaderboards(playerCoins, () => {
			RefreshLeads();
		});

		// Level values are read before gamesWon and coins change, so the done screen can animate
		// from old progress to new.
		float oldLevelProgress = playerSettings.LevelProgress();
		int oldLevel = playerSettings.Level();
		string oldLevelName = playerSettings.LevelName();

		playerSettings.Model.gamesWon += playerScore;
		playerSettings.walletManager.AddCurrency(CurrencyType.coins, playerCoins);
		playerSettings.Save();

		if (oldLevel < playerSettings.Level ())
		{
			Analytics.instance.PlayerReachedNewLevel ();
		}

		float newLevelProgress = playerSettings.LevelProgress ();
		string newLevelName = playerSettings.LevelName ();
		ReportGameEnd();
		MainNavigationManager.InitParameters.multiplayerPush = true;
		MultiplayerGameDone.GameParams doneParams = MultiplayerGameDone.GameParams.FromMatch (this)
			.SetWinnings(playerCoins)
			.SetLevels (oldLevelProgress, newLevelProgress)
			.SetLevelNames (oldLevelName, newLevelName)
			.SetPlayerLevels(oldLevel.ToString(), InitParameters.multiplayerParams.opponentLevel.ToString());
		SetUpRematchButtons();
		Debug.Log ("BEFORE ACHIVEMENT");
		UpdateAchivement (doneParams, playerWon, playerCoins);
		Debug.Log ("SHOW ANIM");
		ui.gameDone.ShowAnim(doneParams
			.SetDelegate(delegate() {
				Debug.Log("Done");
				OnGameWonComplete();
			}));

		Analytics.instance.ReportMultiplayerDuration(InitParameters.multiplayerParams.roomType.ToString(), duration);
	}

	/// <summary>
	/// Cached positions are read before the cache is cleared, so each display can show its move
	/// from the old rank; the opponent display is shown only when pids travel in the intro.
	/// </summary>
	private void RefreshLeads()
	{
		var mparams = InitParameters.multiplayerParams;
		PlayerPosition oldPosPlayer1 = BehaviourSingletonInit<LeaderboardPositionInfoManager>.instance
			.TryGetPlayerFromCachedList (mparams.player1Pid);
		PlayerPosition oldPosPlayer2 = BehaviourSingletonInit<LeaderboardPositionInfoManager>.instance
			.TryGetPlayerFromCachedList (mparams.player2Pid);
		BehaviourSingletonInit<LeaderboardPositionInfoManager>.instance.ClearPlayerCache ();

		ui.gameDone.display1.gameObject.SetActive (true);
		ui.gameDone.display1.FetchPlayerInfo (mparams.player1Pid, new LeaderboardPositionDisplay.OldPositionInfo () {hasOldPosition = (oldPosPlayer1 != null), oldPosition = oldPosPlayer1});
		if (MIntro.HasPidInIntro (mparams.multiplayerVersion)) {
			ui.gameDone.display2.gameObject.SetActive (true);
			ui.gameDone.display2.FetchPlayerInfo (mparams.player2Pid, new LeaderboardPositionDisplay.OldPositionInfo () {hasOldPosition = (oldPosPlayer2 != null), oldPosition = oldPosPlayer2});
		} else {
			ui.gameDone.display2.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Predicts the opponent's coins after this match: with 100 coins, a fee of 50 and a prize of
	/// 90, they have 50 if the local player won and 190 if they lost. Rematch stays on only if both
	/// sides can pay the fee, and all buttons are disabled once the peer is gone.
	/// </summary>
	private void SetUpRematchButtons() {
		MultiplayerRooms.RoomInfo roomInfo = MultiplayerRooms.instance.FindRoomByType(InitParameters.multiplayerParams.roomType);
		int opponentCoins = InitParameters.multiplayerParams.opponentCoins + ((playerScores[0] >= playerScores[1]) ? -roomInfo.fee : roomInfo.prize);
		if (net.ConnectedPlayers() < 1) {
			ui.DisableRematchButtons();
		}
		else if (opponentCoins < roomInfo.fee || GGPlayerSettings.instance.Model.coins < roomInfo.fee) {
			ui.DisableRematchOnly();
		}
		else {
			ui.UpdateRematchButton(opponentRematchStatus);
		}
	}
	
	protected override void OnGameWonComplete() {
		base.OnGameWonComplete();
	}
	
	public override void onRematch(bool success) {
		if(InitParameters.gameMode !=GameMode.GameModeMultiplayer){
			return;
		}
		if(success){
			SendRematchRequest();
		} else{
			LoadNextScene();
		}
	}

	/// <summary>
	/// The match reloads as soon as both sides have accepted, whichever accept arrived second;
	/// OnOpponentAcceptRematch covers the other order.
	/// </summary>
	private void SendRematchRequest() {
		myRematchStatus = RematchStatus.Accepted;
		net.Send(MessageIDS.REMATCH_ACCEPT, true);
		if (opponentRematchStatus == RematchStatus.Accepted){
			Analytics.instance.ReportMultiplayerRematch(InitParameters.multiplayerParams.roomType.ToString(), true);
			ScreenNavigation.instance.LoadMatch (InitParameters);
		}
		else if (opponentRematchStatus == RematchStatus.Unknown) {
			Analytics.instance.ReportMultiplayerRematch(InitParameters.multiplayerParams.roomType.ToString(), false);
			ui.RematchSent();
		}
	}
	
	/// <summary>
	/// In multiplayer, leaving counts as declining the rematch and shuts the server down before the
	/// base scene change.
	/// </summary>
	public override void LoadNextScene() {
		if(InitParameters.gameMode==GameMode.GameModeMultiplayer){
			myRematchStatus=RematchStatus.Declined;
			net.Send(MessageIDS.REMATCH_DECLINE, true);
			GGNetwork.instance.StopServer();
		}
		base.LoadNextScene();
	}

	/// <summary>
	/// Standard Elo expectation: at 1200 against 1000 it is 1/(1+10^(-0.5)), about 0.76.
	/// </summary>
	private float ExpectedEloScore(GGPlayerSettings player, float opponentEloRank){
		return 1 / (1 + Mathf.Pow (10, (opponentEloRank - player.Model.eloRating) / 400));
	}	
	
	/// <summary>
	/// With that expectation a loss changes the rating by -0.76·K and a win by +0.24·K, K being
	/// InitParameters.EloRatingK.
	/// </summary>
	private float NewEloRank(GGPlayerSettings player, float score){
		float expectedScore = ExpectedEloScore (player, InitParameters.multiplayerParams.eloRank);
		return player.Model.eloRating + InitParameters.EloRatingK * (score - expectedScore);
	}
	
	void Update() {
		if(InitParameters.gameMode!=GameMode.GameModeMultiplayer){
			return;
		}

		// Stored messages are replayed before new ones are polled, so remote messages keep their
		// arrival order.
		if (canReceiveGameMessages && storedMessages.Count > 0) {
			ReceiveStoredMessage();
		}

		if(net.HasData()){
			// Only handle one message per update
			net.PollMessage(this);
		}
		// After the result only the rematch button is kept in step with the peer's presence.
		if (gameDone)
		{
			if (net.ConnectedPlayers () < 1)
			{
				opponentRematchStatus=RematchStatus.Declined;
				ui.UpdateRematchButton(opponentRematchStatus);
			}
			return;
		}
		// With a disconnect handler, its delegate callbacks handle opponent loss; play simply
		// halts while the connection is down.
		if (MIntro.WaitOnDisconnect(InitParameters.multiplayerParams.intro.version)) {
			if (!disconnectHandler.isConnectionOk) {
				return;	
			}
		}
		else {
			if(quitMultiplayer){
				return;
			}
			// Without a handler, a vanished opponent mid-game is a forfeit win for the local
			// player, after the dialog closes and OnDisconnected runs.
			if(net.ConnectedPlayers()<1){
				if(!isGameWon()){
					GGNetwork.instance.StopServer();
					quitMultiplayer=true;
					GameDoneNotify();
					UIDialog.instance.ShowOk("Opponent Forfeited","" + InitParameters.player2Name + " has forfeited! You Won!", "OK", OnDisconnected);
					isPaused = true;
				}
				else {
					opponentRematchStatus=RematchStatus.Declined;
					ui.UpdateRematchButton(opponentRematchStatus);
				}
				return;
			}
		}

		duration += Time.deltaTime;
		// Both clients count the timer down, but only the active client ends the match; the
		// passive side shows it only for versions above 2. On expiry, OnTimeout records a loss for
		// the local player.
		if(players[InitParameters.activePlayerTag].inThrow){
			if(InitParameters.activePlayerTag==0 || InitParameters.multiplayerParams.multiplayerVersion > 2){
				ui.SetTimer (Mathf.Max (multiplayerTimer, 0), multiplayerMaxTime, InitParameters.activePlayerTag);
			}
			multiplayerTimer-= Time.deltaTime;
			if(InitParameters.activePlayerTag!=0){
				return;
			}
			if(multiplayerTimer>0){
				return;
			}
			GGNetwork.instance.StopServer();
			quitMultiplayer=true;
			GameDoneNotify();
			UIDialog.instance.ShowOk("Timed Out","You ran out of time","OK",OnTimeout);
			isPaused = true;
		}
	}
	
	void FixedUpdate() {
		base.FixedUpdate();
	}
	
	/// <summary>
	/// New players get the next free index in players as their tag.
	/// </summary>
	private void CreateHumanPlayer() {
		GameObject playerObj = new GameObject ("Human");
		HumanPlayer player = playerObj.AddComponent<HumanPlayer> ();
		player.PlayerTag = players.Count;
		player.PlayerColor = new Color (0.1f, 1f, 0f);
		players.Add (player);
	}
	
	private void CreateRemotePlayer() {
		GameObject playerObj = new GameObject ("Remote");
		RemotePlayer remote = playerObj.AddComponent<RemotePlayer> ();
		remote.PlayerTag = players.Count;
		remote.PlayerColor = new Color(0f, 0.6f, 1f);
		players.Add (remote);
	}
	
	/// <summary>
	/// Versions up to 2 cannot receive presets, but the message is still shown locally.
	/// </summary>
	public override void SendPresetMessage(string message) {
		if(InitParameters.gameMode!=GameMode.GameModeMultiplayer){
			return;
		}
		if (InitParameters.multiplayerParams.multiplayerVersion > 2) {
			new MPresetMessage { msg= message }.Send(net);
		}
		else {
			Debug.Log("Opponent version doesn't support messaging");
		}
		
		if (isGameWon()) {
			ui.RematchMessageToOpponent(message);
		}
		else {
			ui.MessageToOpponent(message);
		}
	}

	private void OnRemoteSync(MGameSync sync) {
		Debug.Log ("OnRemoteSync");
		Time.timeScale = 1;
		isPaused = false;
		StartCoroutine(DoOnRemoteSync(sync));
	}

	/// <summary>
	/// Waits until a ball moves, the gate opens, someone is in a throw or the game is won, then
	/// rebuilds the board from the peer's snapshot.
	/// </summary>
	private IEnumerator DoOnRemoteSync(MGameSync sync) {
		while (isAllBallsStill () && (!canReceiveGameMessages && !IsPlayerInThrow() && !isGameWon())) {
			yield return null;
		}
		canReceiveGameMessages = false;
		
		DestroyBallsAndJack ();
		foreach (PlayerBase player in players) {
			player.DestroyHeldBall();
		}
		// The peer's tags are mirrored: its player 0 is local player 1, so the active tag, both
		// scores and every ball's owner are swapped.
		InitParameters.activePlayerTag = (sync.activePlayerTag == 0) ? 1 : 0;
		Debug.Log (InitParameters.activePlayerTag);
		playerScores [0] = sync.p2Score;
		playerScores [1] = sync.p1Score;
		
		if (sync.isJackThrown) {
			GameObject ballObject = (GameObject)Instantiate (jackPrefab);
			jack = ballObject.GetComponent<BallBase> ();
			jack.InitWithBallData (sync.jack);
		} else {
			ThrowJack ();
			canReceiveGameMessages = true;
			yield break;
		}
		foreach (BallData ball in sync.thrown) {
			int ballTag = (ball.playerTag == 0) ? 1 : 0;
			BallBase ballObj = players[ballTag].CreateBallGeneric (ballPrefab);
			ballObj.InitWithBallData (ball);
			thrown.Add (ballObj);
		}
		
		ShowScores (false);
		if (sync.inThrow) {
			ui.SetActivePlayer (InitParameters.activePlayerTag);
			players[InitParameters.activePlayerTag].StartTurn(ballPrefab);
			// The ball StartTurn hands over is also subtracted: with 4 balls per frame and 1
			// already thrown, 2 are shown.
			ui.SetBallsCount(InitParameters.activePlayerTag, frameBallsCount - ThrownBallsOfPlayer(InitParameters.activePlayerTag) - 1);
		}
		if (sync.trackingBall) {
			if (thrown.Count > 0) {
				thrown [thrown.Count - 1].trackingBall = true;
			} else {
				jack.trackingBall = true;
			}
		}
		if (sync.isCamMoving) {
			// With no thrown ball the camera follows the jack, as tracking does above.
			cameraController.ballStop = jack.getBallPosition ().z + cameraController.minDistance * 0.33f;
			cameraController.FollowBall (thrown.Count > 0 ? thrown [thrown.Count - 1] : jack);
		}

		canReceiveGameMessages = true;
		yield break;
	}
	
	/// <summary>
	/// Reports a completed rematch when the local side had already accepted, and only updates the
	/// button while the local vote is still Unknown.
	/// </summary>
	private void OnOpponentAcceptRematch() {
		opponentRematchStatus = RematchStatus.Accepted;
		if (myRematchStatus == RematchStatus.Accepted) {
			Analytics.instance.ReportMultiplayerRematch(InitParameters.multiplayerParams.roomType.ToString(), true);
			ScreenNavigation.instance.LoadMatch (InitParameters);
		}
		else if (myRematchStatus == RematchStatus.Unknown) {
			Analytics.instance.ReportMultiplayerRematch(InitParameters.multiplayerParams.roomType.ToString(), false);
			ui.UpdateRematchButton (opponentRematchStatus);
		}
	}
	
	private void OnOpponentDeclineRematch() {
		opponentRematchStatus= RematchStatus.Declined;
		ui.UpdateRematchButton (opponentRematchStatus);
	}
	
	/// <summary>
	/// Drains every pending message at once, while Update polls one per frame.
	/// </summary>
	private void OnRemoteMessageReceived(GGNetwork net) {
		if(InitParameters.gameMode!=GameMode.GameModeMultiplayer){
			return;
		}
		while(net.HasData()) {
			net.PollMessage(this);
		}
	}
	
	/// <summary>
	/// A remote jack drowning with no thrown balls means the jack is thrown again; otherwise the
	/// balls are reset for the frame.
	/// </summary>
	private void OnRemoteJackDrowned(MJackDrowned jd) {
		Debug.Log("Remote drowned the jack");
		if (canReceiveGameMessages)
		{
			canReceiveGameMessages = false;
			jack.BallDrowned();
			jack.ResetBall(jd.JackPosition);
			if (thrown.Count == 0) {
				jack.RethrowBall();
				RethrowJack(jack);
			}
			else {
				ResetBallsOnJackDrown();
			}
		}
		else 
		{
			StoreMessage(jd);
		}
	}
	
	private void OnRemoteThrowBall(MThrowBall tb) {
		Debug.Log("Remote Throw Ball");
		if (canReceiveGameMessages)
		{
			remotePlayer.ThrowBall(tb);
			StartCoroutine(DoOnRemoteThrowBall(tb));
		}
		else 
		{
			StoreMessage(tb);
		}
	}

	/// <summary>
	/// Waits until the active player is in a throw again; the coroutine does nothing else.
	/// </summary>
	private IEnumerator DoOnRemoteThrowBall(MThrowBall tb) {
		while (!players[InitParameters.activePlayerTag].inThrow) {
			yield return null;
		}
	}
	
	private void OnRemoteChooseThrowDir(MChooseThrowDir ctd) {
		Debug.Log("Remote Choose Direction");
		remotePlayer.RemoteArrowUpdate(ctd.activePoint);
	}
	
	private void OnRemotePresetMessage(MPresetMessage msg) {
		Debug.Log("Remote sent a message");
		if (isGameWon()) {
			ui.RematchMessageFromOpponent(msg.msg);
		}
		else {
			ui.MessageFromOpponent(msg.msg);
		}
	}
	
	/// <summary>
	/// boardState is overwritten by each BOARD_UPDATE, so a queued update keeps its own copy;
	/// ReceiveStoredMessage restores it into boardState before calling here again.
	/// </summary>
	private void OnBoardUpdate() {
		Debug.Log("Remote board update");
		if (canReceiveGameMessages)
		{
			canReceiveGameMessages = false;
			StartCoroutine(DoOnBoardUpdate());
		}
		else 
		{
			var newMsg = new MBoardState ();
			newMsg.Init (boardState);
			StoreMessage(newMsg);
		}
	}
	
	/// <summary>
	/// The local simulation is left to settle first, then the peer's positions overwrite the jack
	/// and as many thrown balls as both sides have, and balls inactive on the peer are hidden.
	/// </summary>
	private IEnumerator DoOnBoardUpdate() {
		Debug.Log("DoOnBoardUpdate");
		while (true) {
			if (isAllBallsStill())
			{
				break;
			}
			yield return null;
		}
		if (boardState.ballsCount != thrown.Count) {
			Debug.LogError("Error, incorrect number of thrown balls!");
		}

		if (jack != null) {
			jack.gameObject.SetActive (true);
			jack.RemoteUpdatePos (boardState.jack);
		}

		Debug.Log ("BALLS COUNT: " + boardState.ballsCount);
		int ballsToUpdate = Mathf.Min (boardState.ballsCount, thrown.Count);
		for (int i = 0; i < ballsToUpdate; i++) {
			thrown [i].gameObject.SetActive (boardState.balls [i].ballActive == 1);
			if (!thrown [i].gameObject.activeSelf) {
				continue;
			}
			thrown [i].RemoteUpdatePos (boardState.balls [i]);
		}

		// One fixed step lets physics take the new positions before scoring; the gate reopens only
		// if a throw is under way.
		yield return new WaitForFixedUpdate ();
		RemoteBallStoppedNotify ();
		if (players [InitParameters.activePlayerTag].inThrow) {
			canReceiveGameMessages = true;
		}
	}
	
	private void OnRematchDecline(bool success) {
		LoadNextScene ();
	}
	
	/// <summary>
	/// Time-out is a loss, with the opponent given the winning score.
	/// </summary>
	private void OnTimeout(bool success) {
		NavigationManager.instance.Pop (true);
		playerScores [1] = InitParameters.numPointsToWin;
		playerScores [0] = 0;
		OnGameWon();
	}

	/// <summary>
	/// Disconnect without a handler is a win, with the local player given the winning score.
	/// </summary>
	private void OnDisconnected(bool success) {
		NavigationManager.instance.Pop (true);
		playerScores [0] = InitParameters.numPointsToWin;
		playerScores [1] = 0;
		OnGameWon();
	}

	void OnApplicationPause(bool paused) {
		// Without a disconnect handler, pausing the app leaves the match (resuming does nothing), and
		// in multiplayer the menu is told to return to the multiplayer screen. With one, the
		// connection is dropped on pause and re-established on resume.
		if (disconnectHandler == null) {
			if (!paused) return;
			if (InitParameters.gameMode == GameMode.GameModeMultiplayer) {
				MainNavigationManager.InitParameters.multiplayerPush = true;
			}
			base.PlayerWantsToExit ();
		} else {
			if(paused)
			{
				disconnectHandler.StopServer();
			}
			else {
				disconnectHandler.ReconnectToServer();
			} 
		}
	}

	public override bool HasOpponentDeclinedRematch() {
		return opponentRematchStatus == RematchStatus.Declined;
	}

	/// <summary>
	/// Each disconnect mode uses its own end flag.
	/// </summary>
	public override bool IsMultiplayerDisconnect() {
		return MIntro.WaitOnDisconnect (InitParameters.multiplayerParams.intro.version) ? gameDone : quitMultiplayer;
	}

	public void GameDoneNotify(){
		gameDone = true;
	}

	void DisconnectHandlerDelegate.OnGameShouldFinishBecauseOfDisconnect(bool currentPlayerForfeited, string msg)
	{
		FinishGameOnDisconnect (currentPlayerForfeited, msg);
	}

	/// <summary>
	/// With no network at all the local player loses at once; otherwise time is frozen while the
	/// handler waits for the peer.
	/// </summary>
	void DisconnectHandlerDelegate.OnDisconnect()
	{
		canReceiveGameMessages = false;
		if (!GGSupportMenu.instance.isNetworkConnected ()) {
			GameDoneNotify();
			playerScores[1] = InitParameters.numPointsToWin;
			playerScores[0] = 0;
			NavigationManager.instance.Pop(true);
			OnGameWon();
		} else {
			Time.timeScale = 0;
			isPaused = true;
		}
	}

	/// <summary>
	/// Intro versions without chained disconnects forfeit the local player when both sides have
	/// dropped in this chain and it was not waiting. A player who was waiting resumes and sends a
	/// full sync so the returning peer can rebuild the board.
	/// </summary>
	void DisconnectHandlerDelegate.OnReconnect(bool currentPlayerWasWaiting)
	{
		if ((!MIntro.CanDoChainDisconnects (InitParameters.multiplayerParams.intro.version))
		    && !currentPlayerWasWaiting
		    && disconnectHandler.hasOpponentExitedInThisChain 
		    && disconnectHandler.hasExitedInThisChain) {
			FinishGameOnDisconnect (true, "Disconnected! You forfeit the match!");
			return;
		}
		if (currentPlayerWasWaiting) {
			Debug.Log ("Returning to Both Connected");
			Time.timeScale = 1;
			isPaused = false;
			StartCoroutine (SendGameSync ());
		}
	}

	bool DisconnectHandlerDelegate.isGameRunning() {
		return !gameDone;
	}

	void DisconnectHandlerDelegate.UpdateWaitingTime(float timeRemaining)
	{
		ui.UpdateDisconnect (Mathf.Max(0, timeRemaining));
	}

	void DisconnectHandlerDelegate.StopShowingWaitingTime()
	{
		ui.DeactivateDisconnect ();
	}

	/// <summary>
	/// The result is applied only after the message is dismissed; the flag decides which side gets
	/// the winning score.
	/// </summary>
	private void FinishGameOnDisconnect(bool currentPlayerForfeited, string msg){
		Time.timeScale = 1;
		isPaused = false;

		GameDoneNotify ();
		ui.showText (msg, () => {
			if (!currentPlayerForfeited) {
				NavigationManager.instance.Pop (true);
				playerScores [0] = InitParameters.numPointsToWin;
				playerScores [1] = 0;
				OnGameWon ();
			} else {
				NavigationManager.instance.Pop (true);
				playerScores [1] = InitParameters.numPointsToWin;
				playerScores [0] = 0;
				OnGameWon ();
			}
		});
	}

	/// <summary>
	/// Uses the same wait as DoOnRemoteSync and keeps the gate shut while building the snapshot.
	/// Scores go out in local order; the receiver swaps them.
	/// </summary>
	private IEnumerator SendGameSync() {
		while (isAllBallsStill () && (!canReceiveGameMessages && !IsPlayerInThrow() && !isGameWon())) {
			yield return null;
		}
		canReceiveGameMessages = false;
		
		MGameSync syncMsg = new MGameSync ();
		syncMsg.activePlayerTag = InitParameters.activePlayerTag;
		syncMsg.p1Score = playerScores [0];
		syncMsg.p2Score = playerScores [1];
		syncMsg.InitBallData (jack != null, jack, thrown, players [InitParameters.activePlayerTag].inThrow, players [InitParameters.activePlayerTag].ball);
		syncMsg.isCamMoving = cameraController.IsMoving();
		syncMsg.Send (net);
		canReceiveGameMessages = true;
	}

	private bool IsPlayerInThrow() {
		foreach(PlayerBase player in players) {
			if (player.inThrow) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// type is not set, so it keeps its default ThrowBall, the first enum value.
	/// </summary>
	private void StoreMessage(MThrowBall tb) {
		Debug.Log("Storing message");
		StoredMessage storedMessage = new StoredMessage();
		storedMessage.throwBall = tb;
		storedMessages.Add(storedMessage);
	}

	private void StoreMessage(MBoardState state) {
		Debug.Log("Storing message");
		StoredMessage storedMessage = new StoredMessage();
		storedMessage.type = StoredMessage.Type.BoardState;
		storedMessage.boardState = state;
		storedMessages.Add(storedMessage);
	}

	private void StoreMessage(MJackDrowned jd) {
		Debug.Log("Storing message");
		StoredMessage storedMessage = new StoredMessage();
		storedMessage.type = StoredMessage.Type.JackDrowned;
		storedMessage.jackDrowned = jd;
		storedMessages.Add(storedMessage);
	}

	private void StoreMessage(StoredMessage.Type msgType) {
		Debug.Log("Storing Message");
		StoredMessage storedMessage = new StoredMessage();
		storedMessage.type = msgType;
		storedMessages.Add(storedMessage);
	}

	/// <summary>
	/// FIFO replay of one stored message. A replayed handler can close the gate again or queue the
	/// message anew.
	/// </summary>
	private void ReceiveStoredMessage() {
		if (storedMessages.Count == 0 || !canReceiveGameMessages) return;
		Debug.Log("Loading message from stored");
		StoredMessage msg = storedMessages[0];
		storedMessages.RemoveAt(0);
		switch(msg.type) {
			case StoredMessage.Type.ThrowBall:
				OnRemoteThrowBall(msg.throwBall);
				break;
			case StoredMessage.Type.BoardState:
				boardState = msg.boardState;
				OnBoardUpdate();
				break;
			case StoredMessage.Type.JackDrowned:
				OnRemoteJackDrowned(msg.jackDrowned);
				break;
			case StoredMessage.Type.BeginGame:
				BeginPlay();
				break;
			default:
				Debug.Log("shouldn't happen");
				break;
		}
	}

	/// <summary>
	/// Gameplay messages go through the gate handlers; aim, chat, rematch votes and sync apply at
	/// once, and unknown ids go to the standard deserializer.
	/// </summary>
	void GGNetworkDeserializer.Deserialize(int type, GGNetwork net) {
		switch (type) {
		case MessageIDS.THROW_BALL:
			Debug.Log("Remote player threw ball");
			MThrowBall mThrowBall= new MThrowBall();
			mThrowBall.Deserialize(net);
			OnRemoteThrowBall(mThrowBall);
			break;
		case MessageIDS.CHOOSE_THROW_DIR:
			Debug.Log("Remote player is choosing direction");
			MChooseThrowDir mChooseThrowDir= new MChooseThrowDir();
			mChooseThrowDir.Deserialize(net);
			OnRemoteChooseThrowDir(mChooseThrowDir);
			break;
		case MessageIDS.BOARD_UPDATE:
			Debug.Log("Updating board state");
			boardState.Deserialize(net);
			OnBoardUpdate();
			break;
		case MessageIDS.JACK_DROWN:
			var mJackDrown = new MJackDrowned();
			mJackDrown.Deserialize(net);
			OnRemoteJackDrowned(mJackDrown);
			break;
		case MessageIDS.PRESET_MESSAGE:
			var msg = new MPresetMessage();
			msg.Deserialize(net);
			OnRemotePresetMessage(msg);
			break;
		case MessageIDS.REMATCH_ACCEPT:
			OnOpponentAcceptRematch();
			break;
		case MessageIDS.REMATCH_DECLINE:
			OnOpponentDeclineRematch();
			break;
		case MessageIDS.GAME_SYNC:
			var sync = new MGameSync();
			sync.Deserialize(net);
			OnRemoteSync(sync);
			break;
		case MessageIDS.BEGIN_GAME_PLAY:
			if(canReceiveGameMessages){
				BeginPlay();
			}
			else {
				StoreMessage(StoredMessage.Type.BeginGame);
			}
			break;
		default:
			standardDeserializer.Deserialize(type, net);
			break;
		}
	}
}
