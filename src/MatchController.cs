/*
 * Runs a two-sided bocce match in a Unity scene. It holds the static match setup, builds the arena
 * and both players in Awake, and then repeats frames. Each frame starts with a jack throw;
 * FixedUpdate then waits for a stop notice and for every ball to settle, and BallThrownAndStopped
 * either picks the next thrower or, after eight thrown entries, scores the frame. A frame's points
 * are the scoring side's balls that lie nearer the jack than the other side's best ball, capped at
 * numPointsToWin. Once a side reaches that target, OnGameWon reports the result, grants rewards
 * and leaves the scene; players, thrown and playerScores are shared state indexed by player tag 0
 * or 1, and many methods are virtual so a derived controller can change the flow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ProtoModels;

// everything that is related to the match itself.
public class MatchController : MonoBehaviour {

    /// <summary>
    /// Backing store for InitParameters; static, so a setup chosen before the match scene loads is
    /// still there during the match. Read it through InitParameters, which creates a default when
    /// it is null.
    /// </summary>
    public static MatchParameters parameters;
    public float fieldLeght;

    public AudioClip clapping;
    public AudioClip cheerHard;
    public AudioClip cheerMedium;
    /// <summary>
    /// PlaySound does nothing while this source is unassigned.
    /// </summary>
    public AudioSource myAudio;
    
    /// <summary>
    /// Set by BallThrown when a jack ball arrives and cleared by DestroyBallsAndJack. While it is
    /// null, distance and position queries return neutral values (0, null or the zero vector).
    /// </summary>
    protected BallBase jack;
    public GameObject jackPrefab;
    public GameObject ballPrefab;

    protected GameObject arena;
    /// <summary>
    /// CreateArena instantiates this when StageConfig returns null for the configured arena type.
    /// </summary>
    public GameObject defaultArena; // use this one if no one is setup in config


    // debug counters
    private int framesCount = 0;
    /// <summary>
    /// Set to 3 in Start, where framesCount is also reset; NewFrame counts framesCount up.
    /// </summary>
    private int numberOfFrames;
    private int overallScore = 0;

    /// <summary>
    /// Numbered from 0 in declaration order. The mode decides which opponent Awake creates, whether
    /// pausing stops time, and how OnGameWon reports and rewards.
    /// </summary>
    public enum GameMode{
        GameModeArcade = 0,
        GameModePassToPlay,
        GameModeLeague,
        GameModeTournament,
        GameModeMultiplayer
    }

    /// <summary>
    /// The getter never returns null: on first access it fills the static field through
    /// CreateDefault, so merely reading it during startup builds a default setup.
    /// </summary>
    public static MatchParameters InitParameters { // use this on matchstart to set all the params i.e. human vs human or human vs AI
        get { 
            if( parameters == null) parameters = MatchParameters.CreateDefault();
            return MatchController.parameters; 
        }
        set { MatchController.parameters = value; }
    }

    /// <summary>
    /// Holds one match's setup. The field initializers read GGPlayerSettings and
    /// SinglePlayerBocceConfig at construction, so those instances must exist before one is made.
    /// The Set methods overwrite fields for league, multiplayer or tournament play, and the event
    /// hooks forward to an optional delegate.
    /// </summary>
    public class MatchParameters {
        public int player1Flag = GGPlayerSettings.instance.Model.flag;
        public int player2Flag = 0;
        /// <summary>
        /// Uses the saved name unless it is the literal Anonymous, in which case the label is You.
        /// </summary>
        public string player1Name = 
            GGPlayerSettings.instance.Name() != "Anonymous" ? 
            GGPlayerSettings.instance.Name() : "You";
        public string player2Name = "AI";
        
        /// <summary>
        /// Index into players (0 or 1) of the side throwing now; the controller rewrites it in
        /// Start, ThrowBall, RethrowJack and NewFrame.
        /// </summary>
        public int activePlayerTag = 0;
        public GameMode gameMode = GameMode.GameModePassToPlay;
        /// <summary>
        /// Start lowers any value above 10 to 10.
        /// </summary>
        public int numPointsToWin = 10;
        public PlayerInventory.Item difficulty = PlayerInventory.Item.HardModeItem;
        public Tournament tournament = null;
        public ArenaType arenaType;
        public int EloRatingK;
        /// <summary>
        /// Picks a random index of the configured bocce sets each time a MatchParameters is
        /// created; the integer Random.Range excludes its upper bound.
        /// </summary>
        public int SinglePlayerOpponentBocce = UnityEngine.Random.Range(0, SinglePlayerBocceConfig.instance.bocce.Count);

        /// <summary>
        /// When this is set, OnMatchComplete hands the result to it, and OnGameWon then skips its
        /// own reporting, rewards and scene change.
        /// </summary>
        public MatchEventsDelegate eventsDelegate = null;

        /// <summary>
        /// Optional. When it is not null, Awake applies it after the difficulty item, so it takes
        /// over from that setting.
        /// </summary>
        public BoccePlayerDefinition.SkillDefinition aiSkill;

        public void OnStartMatch(MatchController match){
            if(eventsDelegate != null)
                eventsDelegate.StartMatch(match);
        }

        public void OnMatchComplete(MatchController match, int totalScoreDifference){
            if(eventsDelegate != null)
                eventsDelegate.MatchComplete(match, totalScoreDifference);
        }

        /// <summary>
        /// Fills both sides from the league, with the human member as player 1 and the given
        /// opponent as player 2, and casts the opponent's stored difficulty number to the inventory
        /// item enum.
        /// </summary>
        public void SetLeague(LeagueMemberDAO opponent){
            LeagueController league = LeagueController.instance;
            LeagueMemberDAO human = league.HumanPlayer();

            gameMode = GameMode.GameModeLeague;
            player1Name = human.name;
            player1Flag = human.flag;
            player2Name = opponent.name;
            player2Flag = opponent.flag;
            difficulty = (PlayerInventory.Item)opponent.difficulty;
        }

        /// <summary>
        /// Value type, so SetMultiplayer stores a copy and later edits to the caller's struct do
        /// not reach multiplayerParams, although its list field still refers to the same list.
        /// </summary>
        public struct MultiplayerParams{
            public string opponentName;
            public int opponentFlag;
            public int activeTag;
            public float eloRank;
            public int multiplayerWins;
            public int multiplayerLoses;
            public bool multiplayerLosesKnown;
            public MultiplayerRoomType roomType;

            public int opponentLevel;
            public int opponentCoins;

            public ArenaType MPArena;

            public int multiplayerVersion;

            public string player1Pid;
            public string player2Pid;

            public List<SinglePlayerBocceConfig.BoccePartInfo> bocceInfo;
            public string supportRoomNameGUID;

            public MIntro intro;

            public string opponentBocceId;

            /// <summary>
            /// Builds a new list of fresh BoccePartInfo objects that copy only lookIndex and type,
            /// so later edits to the source parts do not affect it. A null info throws at the Count
            /// log.
            /// </summary>
            public void setBocceInfo(List<SinglePlayerBocceConfig.BoccePartInfo> info){
                Debug.Log(info.Count);
                this.bocceInfo = new List<SinglePlayerBocceConfig.BoccePartInfo> ();
                foreach(var part in info){
                    var pInf= new SinglePlayerBocceConfig.BoccePartInfo();
                    pInf.lookIndex = part.lookIndex;
                    pInf.type = part.type;
                    bocceInfo.Add(pInf);
                }
            }
        }

        public MultiplayerParams multiplayerParams;

        /// <summary>
        /// Looks up the room for mp.roomType twice, once for its score target and once for its Elo
        /// K factor; Start still caps numPointsToWin at 10.
        /// </summary>
        public void SetMultiplayer(MultiplayerParams mp){
            player2Name = mp.opponentName;
            player2Flag = mp.opponentFlag;
            gameMode = GameMode.GameModeMultiplayer;
            activePlayerTag = mp.activeTag;
            numPointsToWin = MultiplayerRooms.instance.FindRoomByType(mp.roomType).scoreToWin;
            arenaType = mp.MPArena;
            EloRatingK = MultiplayerRooms.instance.FindRoomByType(mp.roomType).EloRatingK;
            multiplayerParams = mp;
        }

        /// <summary>
        /// Player 2 is taken from the tournament's NextOpponent at the moment of this call, and the
        /// player 1 fields are left as they were.
        /// </summary>
        public void SetTournament(Tournament t){
            gameMode = GameMode.GameModeTournament;
            tournament = t;
            LeagueMemberDAO opponent = tournament.NextOpponent();
            player2Name = opponent.name;
            player2Flag = opponent.flag;
            difficulty = (PlayerInventory.Item)opponent.difficulty;
        }

        public static MatchParameters CreateDefault() {
            return new MatchParameters();
        }
    } // end MatchParam cls

    /// <summary>
    /// In multiplayer mode this defers to MultiplayerMatchController.Instance. Otherwise it needs a
    /// scene object named MatchController: GameObject.Find returns null without one, and the
    /// GetComponent call then throws.
    /// </summary>
    public static MatchController Instance(){
        if(InitParameters.gameMode == GameMode.GameModeMultiplayer) {
            Debug.Log("Multiplayer");
            return MultiplayerMatchController.Instance();
        }

        Debug.Log("Singleplayer");
        return GameObject.Find("MatchController").GetComponent<MatchController>();
    }

    /// <summary>
    /// Set by the onPause, onResume and onRateComplete handlers that Start attaches to ui.
    /// </summary>
    public bool isPaused{
        get;
        protected set;
    }
    /// <summary>
    /// Returns 0 only when side 0 leads strictly; a tie such as 5 : 5 gives 1.
    /// </summary>
    public int PlayerWinnerTag(){
        return playerScores[0] > playerScores[1] ? 0 : 1;
    }

    /// <summary>
    /// Example: scores of 7 and 4 give 3 for player 0 and -3 for player 1; (player + 1) % 2 selects
    /// the other side.
    /// </summary>
    public int ScoreDifferenceForPlayer(int player){
        return playerScores[player] - playerScores[(player + 1) % 2];
    }

    public void ballInGame()
    {
       
    }

    private void PlaySound(AudioClip sound)
    {
        if(myAudio == null || sound == null) return;
        myAudio.PlayOneShot(sound);
    }

    /// <summary>
    /// Match score per side, indexed by player tag. UpdateScores raises one entry per finished
    /// frame and never past numPointsToWin.
    /// </summary>
    protected int[] playerScores = new int[2];

    /// <summary>
    /// Tags come from players.Count at the time of adding, so the local human always gets tag 0 and
    /// the second player gets tag 1. OnStartMatch fires last, after the players and camera exist.
    /// </summary>
    protected virtual void Awake() {
        CreateArena();
        arrow = ArrowController.Instance();
        areaMarker = AreaMarkerController.Instance();
        {
            GameObject humanGo = new GameObject("Human");
            HumanPlayer human = humanGo.AddComponent<HumanPlayer>();
            human.PlayerTag = players.Count;
            human.PlayerColor = new Color(0.1f, 1f, 0f, 1f);
            players.Add(human);
        }
    
        if(InitParameters.gameMode == GameMode.GameModePassToPlay){

            // Pass-and-play replaces both names with fixed labels and draws each flag at random
            // from the GameConstants.Flags count, so the two flags may match.
            InitParameters.player1Name = "Player1";
            InitParameters.player1Flag = UnityEngine.Random.Range(0, Enum.GetNames(typeof(GameConstants.Flags)).Length);
            InitParameters.player2Name = "Player2";
            InitParameters.player2Flag = UnityEngine.Random.Range(0, Enum.GetNames(typeof(GameConstants.Flags)).Length);

            GameObject humanGo2 = new GameObject("Human");
            HumanPlayer human2 = humanGo2.AddComponent<HumanPlayer>();
            human2.PlayerTag = players.Count;
            human2.PlayerColor = new Color(0, 0.6f, 1f, 1f);
            players.Add(human2);
        }else if(InitParameters.gameMode == GameMode.GameModeMultiplayer){

            GameObject remoteGo = new GameObject("Remote");
            RemotePlayer remote = remoteGo.AddComponent<RemotePlayer>();
            remote.PlayerTag = players.Count;
            remote.PlayerColor = new Color(0, 0.6f, 1f,1f);
            players.Add(remote);

                     
        }else {
            GameObject aiGo = new GameObject("AI");
            AIPlayer ai = aiGo.AddComponent<AIPlayer>();
            ai.PlayerTag = players.Count;
            ai.PlayerColor = new Color(0, 0.1f, 0.8f, 1f);
            ai.SetDifficulty( InitParameters.difficulty );
            if(InitParameters.aiSkill != null){
                ai.SetDifficulty(InitParameters.aiSkill);
            }
            players.Add(ai);
        }
        cameraController = CameraBehaviour.Instance();
        // Keeps the device screen from dimming during the match.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        InitParameters.OnStartMatch(this);
    }

    /// <summary>
    /// Valid only after Awake has filled players; before that, the indexer throws.
    /// </summary>
    public PlayerBase player1 { get { return players[0]; } }
    public PlayerBase player2 { get { return players[1]; } }

    protected void Start()
    {
        // timeScale is global, so it is set back to 1 here; the pause handlers below set it to 0.
        Time.timeScale = 1;
        if(InitParameters.numPointsToWin > 10){
            Debug.Log("Max numPointsToWin = 10! Setting value to this.");
            InitParameters.numPointsToWin = 10;
        }

        // Outside multiplayer, pausing also stops scaled time. In multiplayer only the flag
        // changes, so the match keeps running while the pause UI is shown.
        if (InitParameters.gameMode != GameMode.GameModeMultiplayer) {
            ui.onPause  += delegate {
                isPaused = true;
                Time.timeScale = 0f;
            }; 
        } else {
            ui.onPause  += delegate {
                isPaused = true;
            };             
        }
        ui.onResume +=  delegate {
            Time.timeScale = 1;
            isPaused = false;    
        };

        // When the rating prompt closes, this restores time and, if a side has reached the target,
        // loads the menu through LoadNextLevel.
        ui.onRateComplete += delegate {
            Time.timeScale = 1;
            isPaused = false;
            if(isGameWon()) LoadNextLevel();

        };

        framesCount = 0; numberOfFrames = 3; overallScore = 0;

        // Chooses who opens the first frame: multiplayer keeps the tag set by SetMultiplayer, a
        // player who has not seen the tutorial lets side 1 open, and otherwise the opener is
        // random across players (0 or 1 with two players).
        if (InitParameters.gameMode == GameMode.GameModeMultiplayer) {
            //skip   
        } else if (!GGPlayerSettings.instance.Model.shownTutorial) {
                InitParameters.activePlayerTag = 1; //AI on tutorial.
        } else {
        InitParameters.activePlayerTag = UnityEngine.Random.Range(0, players.Count);
        }

        // Example: tag 0 in arcade shows You Start!, tag 0 in pass-and-play shows Player1 Start!,
        // and tag 1 shows the player 2 name followed by Starts!.
        string firstText = InitParameters.activePlayerTag == 0 ? 
            ((InitParameters.gameMode == GameMode.GameModePassToPlay) ?  InitParameters.player1Name : "You")+" Start!" : 
            InitParameters.player2Name+" Starts!";

        // NewFrame runs only from the text callback, so the first jack throw waits until the
        // banner has been shown.
        ui.showText(firstText, delegate {
            NewFrame();
        });
        
        Ads.instance.hideBanner(false);
    }

    

    // starts a new frame with new jack
    protected virtual void ThrowJack(){
        Debug.Log("Active player: "+InitParameters.activePlayerTag);
        // The active player spawns the jack from jackPrefab; BallThrown stores it once a ball with
        // isJack arrives.
        players[InitParameters.activePlayerTag].StartJackThrow(jackPrefab);
        ui.SetActivePlayer(InitParameters.activePlayerTag);
    }

    protected void CreateArena(){
        // Falls back to defaultArena when the config has no arena for this type, and activates the
        // clone explicitly.
        GameObject selectedArena = StageConfig.instance.GetArena (InitParameters.arenaType);
        if(selectedArena == null){
            selectedArena = defaultArena;
        }
        arena = Instantiate(selectedArena);
        arena.SetActive(true);
    }

    // called when jack is being thrown but falls into water.
    public virtual void RethrowJack(BallBase oldJack){
        // The turn passes to the other side, which restarts the throw with the same jack object.
        InitParameters.activePlayerTag = OtherPlayerTag(InitParameters.activePlayerTag);
        Debug.Log("Rethrow jack - active player: "+InitParameters.activePlayerTag);
        players[InitParameters.activePlayerTag].RestartJackThrow(oldJack);
        ui.SetActivePlayer(InitParameters.activePlayerTag);
    }

    /// <summary>
    /// Returns 0 while there is no jack, so every ball then looks equally close.
    /// </summary>
    public float DistanceFromJack(BallBase ball){
        if(jack == null){
            return 0;
        }
        return Vector3.Distance(jack.getBallPosition(), ball.getBallPosition());
    }

    /// <summary>
    /// Scans the active thrown balls. found++ == 0 lets the first active ball set the starting
    /// minimum, and because the test is strict, a tie keeps the earlier ball. Returns null when
    /// there is no jack or no active ball.
    /// </summary>
    public BallBase BallClosestToJack(){
        if(jack == null){
            return null;
        }
        float closestDistance = 0f;
        BallBase ballClosest = null;

        int found = 0;
        for (int i = 0; i < thrown.Count; i++) {
            BallBase ball = thrown[i];
            if(!ball.gameObject.activeSelf){
                continue;
            }
            if(found++ == 0 || DistanceFromJack(ball) < closestDistance){
                closestDistance = DistanceFromJack(ball);
                ballClosest = ball;
            }
        }
        return ballClosest;
    }

    /// <summary>
    /// Maps 0 to 1 and 1 to 0; it assumes exactly two sides.
    /// </summary>
    private int OtherPlayerTag(int tag)
    {
        return (tag + 1) % 2;
    }

    /// <summary>
    /// With no active ball near a jack, the current thrower continues until it has more than 3
    /// entries in thrown, and then the other side takes over. Otherwise the side that is not
    /// closest throws next, unless it already has 4 entries, in which case the closest side throws
    /// again. Example: side 0 is closest and side 1 has 4 entries, so side 0 throws.
    /// </summary>
    int NextPlayerTag(){
        BallBase closestBall = BallClosestToJack();
        int ballsThrown = 0;
        
        if(closestBall == null) {
            for (int i = 0; i < thrown.Count; i++) {
                if(thrown[i].PlayerTag == InitParameters.activePlayerTag) {
                    ballsThrown ++;
                }
            }
            
            if (ballsThrown > 3) { //magic number 3: 3+1=4 frameBallsCount
                return OtherPlayerTag(InitParameters.activePlayerTag);
            }
            return InitParameters.activePlayerTag;
        }

        int nextPlayerTag = OtherPlayerTag(closestBall.PlayerTag);
        ballsThrown = 0;
        for (int i = 0; i < thrown.Count; i++) {
            if(thrown[i].PlayerTag == OtherPlayerTag(closestBall.PlayerTag)) {
                ballsThrown ++;
            }
        }

        if (ballsThrown > 3) {    //magic number 3: 3+1=4 frameBallsCount
            nextPlayerTag = closestBall.PlayerTag;
        }
        
        return nextPlayerTag;        
    }

    public int ThrownCount(){
        return thrown.Count;
    }

    /// <summary>
    /// Eight entries end the frame, four per side with frameBallsCount at 4; entries added by
    /// LoseBall count as well.
    /// </summary>
    public bool CheckIfAllBallsAreThrown(){
        if(thrown.Count > 7) return true;
        return false;
    }

    protected void DestroyBallsAndJack(){
        // Destroys every thrown ball and every object tagged Jack, not only the stored jack, and
        // then clears the references so the next frame starts empty.
        for (int i = 0; i < thrown.Count; i++) { 
            Destroy(thrown[i].gameObject);
        }
        thrown.Clear();
        
        GameObject[] jacks = GameObject.FindGameObjectsWithTag ("Jack");
        foreach(var jackObj in jacks){
            Destroy(jackObj);
        }
        jack = null;
    }

    /// <summary>
    /// The first pass starts minDistance at the last active ball of that tag, and the second pass
    /// lowers it to the true minimum. With no active ball of the tag the result stays 100, so any
    /// opposing ball within 100 units counts as closer.
    /// </summary>
    float FindMinDistanceOfBallWithTag(int tag){
        float minDistance = 100; 
        for (int i = 0; i < thrown.Count; i++) {
            if(!thrown[i].gameObject.activeSelf){
                continue;
            }
            if(thrown[i].PlayerTag == tag){
                minDistance = DistanceFromJack(thrown[i]);
            }
        }
        for (int i = 0; i < thrown.Count; i++) {
            if(!thrown[i].gameObject.activeSelf) {
                continue;
            }
            if(thrown[i].PlayerTag == tag && DistanceFromJack(thrown[i]) < minDistance){
                minDistance = DistanceFromJack(thrown[i]);
            }
        }
        return minDistance; // if there're more than 1 ball closest to jack
    }

    public Vector3 GetJackPosition(){
        if(jack == null){
            return Vector3.zero;
        }
        return jack.transform.position;
    }

    /// <summary>
    /// The scoring side owns the closest ball, or is the active side when there is none. It earns
    /// one point for each of its active balls strictly closer than the opponent's best. Example:
    /// side 0 at 0.4, 0.9 and 2.0 against side 1's best of 1.2 gives 2 points.
    /// </summary>
    private int CalculatePointsForFrame(){
        int points = 0;
        BallBase closestBall = BallClosestToJack();
        int ballsPlayer = (closestBall != null) ? closestBall.PlayerTag : InitParameters.activePlayerTag;
        int opponent = OtherPlayerTag(ballsPlayer);
        float minDistanceFromOtherPlayer = FindMinDistanceOfBallWithTag(opponent);
        for (int i = 0; i < thrown.Count; i++) {
            if(!thrown[i].gameObject.activeSelf){
                continue;
            }
            if(thrown[i].PlayerTag == ballsPlayer && DistanceFromJack(thrown[i]) < minDistanceFromOtherPlayer){
                points++;
            }
        }
        Debug.Log("Points: "+points);
        return points;
    }

    /// <summary>
    /// Runs on every FixedUpdate step. The marker is hidden when there is no jack or no active
    /// ball. With one active ball it points at that ball; otherwise it shows a radius equal to the
    /// opponent's best distance, in the color of the side holding the point.
    /// </summary>
    void SetAreaMarker(){
        int ballsCount = 0;
        for (int i = 0; i < thrown.Count; i++) {
            if(thrown[i].gameObject.activeSelf){
                ballsCount++;
            }
        }
        if(jack == null || ballsCount == 0){
            areaMarker.Hide(true);
            return;
        }
        
        areaMarker.Hide(false);
        areaMarker.SetOrigin(jack.getBallPosition());
        BallBase closestBall = BallClosestToJack();
        int ballsTag = closestBall.PlayerTag;
        areaMarker.SetColor(players[ballsTag].PlayerColor);
        if(ballsCount < 2){
            areaMarker.pointTo(closestBall.getBallPosition());
            return;
        }
        int opponent = OtherPlayerTag(ballsTag);
        areaMarker.SetDistance(FindMinDistanceOfBallWithTag(opponent));
    }

    /// <summary>
    /// Inactive balls and balls below y -5 are skipped, so a ball falling off the field cannot keep
    /// this check false.
    /// </summary>
    public bool isAllBallsStill(){
        if(jack != null) {
            if(!jack.isBallStill()){
                return false;    
            }          
        }
        
        foreach(var ball in thrown){
            if(!ball.gameObject.activeSelf){
                continue;
            }
            Vector3 position = ball.transform.position;
            if(position.y < -5f) {
                continue;
            }
            if(!ball.isBallStill()) { 
                return false;
            }
        }
        return true;
    }

    // starts ball throw for next player
    protected virtual void ThrowBall(){
        // NextPlayerTag picks the side before its turn starts. The count shown is the balls left
        // after this one; for example, 4 - 1 - 1 = 2 when that side already has one entry.
        UITools.SetActive(ui.bottomBocceBall, false);
        InitParameters.activePlayerTag = NextPlayerTag();
        ui.SetActivePlayer(InitParameters.activePlayerTag);
        players[InitParameters.activePlayerTag].StartTurn(ballPrefab);
        ui.SetBallsCount(InitParameters.activePlayerTag, frameBallsCount - ThrownBallsOfPlayer(InitParameters.activePlayerTag) - 1);
    }

    /// <summary>
    /// Needs jack to be set; it clears the jack's firstThrow flag, starts the first ball turn and
    /// refreshes the marker.
    /// </summary>
    public virtual void JackThrown(){
        jack.firstThrow = false;
        ThrowBall();
        SetAreaMarker();
    }

    /// <summary>
    /// A jack is stored but not added to thrown, so the counts stay per side. For a regular ball,
    /// all start positions are snapshotted, and the camera stop point is placed a third of its
    /// minDistance past the jack along z before the camera follows the ball.
    /// </summary>
    public virtual void BallThrown(BallBase ball){
        if(ball.isJack){
            jack = ball;
            UpdateAllBallPositions();
            return;
        }
        thrown.Add(ball);
        UpdateAllBallPositions();
        cameraController.ballStop = jack.getBallPosition().z + cameraController.minDistance * 0.33f;
        cameraController.FollowBall(ball);
    }

    /// <summary>
    /// Requires a jack. The startPosition snapshots taken here are what BallDrownedNotify and
    /// ResetBallsOnJackDrown restore after the jack drowns.
    /// </summary>
    protected void UpdateAllBallPositions(){
        jack.startPosition = jack.transform.position;
        foreach(var ball in thrown){
            ball.startPosition = ball.transform.position;
        }
    }

    /// <summary>
    /// Reached from FixedUpdate once everything is still. An empty thrown list means the jack has
    /// just landed. Mid-frame, scores are previewed and the camera returns before the next throw.
    /// After the last ball, the scoring balls blink for 1.5 seconds, the score text is shown, and
    /// then the match ends or a new frame begins.
    /// </summary>
    public virtual void BallThrownAndStopped(){
        if(thrown.Count == 0){
            JackThrown();
            return;  
        }
        SetAreaMarker();

        // ShowScores(false) runs before UpdateScores, so the pending points appear on top of the
        // old total. On a finished frame UpdateScores then adds them, and ShowScores(true) shows
        // the new total with nothing pending.
        ShowScores(false);
        UpdateScores();
        if(!CheckIfAllBallsAreThrown()){
            ShowScores(true);
             // move camera back and throw the next ball
            cameraController.MoveToInitialPosition(delegate {
                ThrowBall();
            });
        } else {
            showWinningBalls = true;
            WaitForAndExecute(1.5f, delegate {
                showWinningBalls = false;
            // get match score difference based on distance between jacks / balls
                BallBase ballClosest = BallClosestToJack();
                int points = CalculatePointsForFrame();
                // Cheers play only when side 0 scores: more than 2 points adds the hard cheer and
                // exactly 2 adds the medium one, on top of the clapping.
                bool sideZeroWins = (ballClosest != null ? ballClosest.PlayerTag : InitParameters.activePlayerTag) == 0;

                PlaySound(clapping);
                if(sideZeroWins){
                    if(points > 2){
                        PlaySound(cheerHard);
                    } else if(points > 1){
                        PlaySound(cheerMedium);
                    }
                }

                cameraController.StopFollowingAndReset();

            // update scores
                ShowScores(true);
                string scores = playerScores[0]+" : "+playerScores[1];

                ui.showText(scores, delegate {
                    if(isGameWon()){
                        int score1 = playerScores[0], score2 = playerScores[1];

                        PlaySound(clapping);
                        PlaySound(cheerHard);

                        if(InitParameters.gameMode != GameMode.GameModePassToPlay){
                            // A tie counts as a human win here, as it does in OnGameWon.
                            bool humanWon = score1 >= score2;
                            ui.showText(humanWon ? "You Win!" : "You Lose!", delegate {
                                OnGameWon();
                            });
                        }else{
                            OnGameWon();
                        }
                    }else{
                        NewFrame();
                    }
                });
            });
        }
    }

    public virtual void PointArrow(Vector3 pointOnFloor) { // used for gm behaviour
        arrow.PointTo(pointOnFloor);
    }

    /// <summary>
    /// Ignored while the active player is still throwing; otherwise it sets the flag that
    /// FixedUpdate polls.
    /// </summary>
    public virtual void BallStoppedNotify(){
        if (players [InitParameters.activePlayerTag].inThrow) {
            return;
        }
        ballStopped = true;
    }

    /// <summary>
    /// A drowned jack goes back to its start position. With no balls thrown yet, only the jack is
    /// rethrown and the turn passes; otherwise ResetBallsOnJackDrown restores the balls. A drowned
    /// regular ball counts as stopped.
    /// </summary>
    public virtual void BallDrownedNotify(BallBase ball){
        if(ball.isJack){

            ball.ResetBall(ball.startPosition);
            if(thrown.Count == 0){ // restart only jack
                ball.RethrowBall();
                RethrowJack(ball);
            } else { // as per new rules restart all balls and rethrow jack
                ResetBallsOnJackDrown();
            }


        }else{
            BallStoppedNotify();
        }
    }

    // on jack drown all thrown balls are reset to position before jack has been thrown
    // and then start jack rethrow process
    protected virtual void ResetBallsOnJackDrown(){
        PlayerBase player = players[InitParameters.activePlayerTag];
        // The newest entry in thrown is left out of the loop below; the active player's current
        // ball is handled through BallDrowned instead.
        player.ball.BallDrowned(); //last ball still needs to throw.

        for(int i = 0; i < thrown.Count - 1; ++i){
            if(thrown[i].transform.position != thrown[i].startPosition) {
                thrown[i].ResetBall(thrown[i].startPosition);
            }
        }
    }

    /// <summary>
    /// Adds an inactive ball for the active side, so it counts as used while being ignored by
    /// distance checks; it does nothing once the side has frameBallsCount entries.
    /// </summary>
    protected void LoseBall() {
       if(ThrownBallsOfPlayer(InitParameters.activePlayerTag) >= frameBallsCount) return;
       BallBase ball = players[InitParameters.activePlayerTag].CreateBallGeneric(ballPrefab);
       ball.gameObject.SetActive(false);
       ui.SetBallsCount(InitParameters.activePlayerTag, frameBallsCount - ThrownBallsOfPlayer(InitParameters.activePlayerTag) - 1);
       thrown.Add(ball);
    }

    public virtual void SendPresetMessage(string message){

    }

    public virtual void onRematch(bool success){

    }

    /// <summary>
    /// Counts inactive entries too, so balls added by LoseBall are included.
    /// </summary>
    public int ThrownBallsOfPlayer(int playerTag){
        int count = 0;
        foreach(var ball in thrown){
            if(ball.PlayerTag == playerTag) count ++;
        }
        return count;
    }

    /// <summary>
    /// Adds points only when the frame is complete and a ball holds the point. The sum is capped;
    /// for example, 8 + 3 with a target of 10 gives 10.
    /// </summary>
    public void UpdateScores(){
        if(jack == null) return;
        if(!CheckIfAllBallsAreThrown()){
            return;
        }
        BallBase ballClosest = BallClosestToJack();
        if(ballClosest == null) return;
        int playerTag = ballClosest.PlayerTag;
        int points = CalculatePointsForFrame();

        //clamp score below number of points to win the game
        playerScores[playerTag] = Mathf.Min(InitParameters.numPointsToWin, playerScores[playerTag] + points);
    }


    /// <summary>
    /// Shows both totals, with a pending bonus for the side holding the point. Passing true on a
    /// finished frame hides the bonus, because UpdateScores has already added it.
    /// </summary>
    public void ShowScores(bool checkIfBallsAreThrown){
        if(jack == null) return;
        BallBase ballClosest = BallClosestToJack();
        if(ballClosest == null) return;

        int playerTag = ballClosest.PlayerTag;
        int points = CalculatePointsForFrame();

        int pointToAdd = 0;
        if( CheckIfAllBallsAreThrown() && checkIfBallsAreThrown ){
            pointToAdd = 0;
        }else{
            pointToAdd = points;
        }

        int otherPlayerTag = OtherPlayerTag(playerTag);
        ui.SetScores(playerTag, playerScores[playerTag], pointToAdd);
        ui.SetScores(otherPlayerTag, playerScores[otherPlayerTag], 0);
    }

    /// <summary>
    /// True once either side reaches the target; the cap in UpdateScores keeps scores from going
    /// past it.
    /// </summary>
    public bool isGameWon(){
        foreach(int score in playerScores){
            if(score >= InitParameters.numPointsToWin){
                return true;
            }
        }
        return false;
    }

    private delegate void OnComplete();

    /// <summary>
    /// Runs the callback after delay seconds of scaled time, so a timeScale of 0 holds it back. The
    /// coroutine belongs to this component.
    /// </summary>
    void WaitForAndExecute(float delay, OnComplete onComplete){
        StartCoroutine(DoWaitForAndExecute(delay, onComplete));
    }


    IEnumerator DoWaitForAndExecute(float delay, OnComplete onComplete){
        yield return new WaitForSeconds(delay);
        onComplete();
    }


    bool showWinningBalls = false;
    /// <summary>
    /// Blink state for the winning balls: val moves between valueMin and valueMax at valueGrowth
    /// per second and reverses direction at each bound.
    /// </summary>
    float val = 1, valueMin = 0f, valueMax = 1f, valueGrowth = 3f;
    protected List<PlayerBase> players = new List<PlayerBase>();
    protected List<BallBase> thrown = new List<BallBase>();
    /// <summary>
    /// Balls per side per frame; NextPlayerTag and CheckIfAllBallsAreThrown use the matching
    /// constants 3 and 7.
    /// </summary>
    protected int frameBallsCount = 4;

    /// <summary>
    /// On each physics step, the marker is refreshed. When a stop was reported and nothing is
    /// moving, BallThrownAndStopped runs once and the flag is cleared. While showWinningBalls is
    /// set, the scoring balls' alpha pulses; with a 0.02 s fixed step and valueGrowth of 3, val
    /// changes by 0.06 per step.
    /// </summary>
    protected void FixedUpdate() {

        SetAreaMarker();
        if(ballStopped && isAllBallsStill()){
            
            BallThrownAndStopped();
            ballStopped = false;
        }
        if(!CheckIfAllBallsAreThrown()) {
            return;
        }
        if(!showWinningBalls) {
            return;
        }
        val += valueGrowth * Time.fixedDeltaTime;

        val = Mathf.Clamp(val, valueMin, valueMax);
        if(val >= valueMax || val <= valueMin){
            valueGrowth *= -1;
        }
        BallBase ballClosest = BallClosestToJack();
        int playerTag = (ballClosest != null) ? ballClosest.PlayerTag : InitParameters.activePlayerTag;
        int otherPlayerTag = OtherPlayerTag(playerTag);
        float minDistanceFromOtherPlayer = FindMinDistanceOfBallWithTag(otherPlayerTag);
        Color color = players[playerTag].PlayerColor;
        color.a = val;
        for (int i = 0; i < thrown.Count; i++) {
            BallBase ball = thrown[i];
            if(!ball.gameObject.activeSelf){
                continue;
            }
            if(ball.PlayerTag == playerTag && DistanceFromJack(ball) < minDistanceFromOtherPlayer) {
                ball.SetBallColor(color);
            }
        }
    }

    protected bool ballStopped = false;

    /// <summary>
    /// The side that held the point last frame opens the next one. Then all balls and jacks are
    /// destroyed and the jack throw starts. On the first call there is no jack, so the tag chosen
    /// in Start stays.
    /// </summary>
    protected virtual void NewFrame(){
        areaMarker.Hide(true);
        BallBase ballClosest = BallClosestToJack();
        if(jack != null && ballClosest != null) {
            InitParameters.activePlayerTag = ballClosest.PlayerTag;
            ui.SetActivePlayer(InitParameters.activePlayerTag);
        }

    	DestroyBallsAndJack();

        //debug
        framesCount++;

            ui.ResetBalls();
            ThrowJack();
    }

    protected AreaMarkerController areaMarker;
    protected CameraBehaviour cameraController;
    public MatchUI ui;
    protected ArrowController arrow;

    /// <summary>
    /// True when rating is allowed and side 0 leads strictly.
    /// </summary>
    bool canShowRate(){
        return (GGPlayerSettings.instance.CanUseRate() && playerScores[0] > playerScores[1]);
    }

    /// <summary>
    /// Reports the finished game to the active achievement, if there is one, and records its
    /// progress before and after into doneParams for the result screen.
    /// </summary>
    protected void UpdateAchivement(MultiplayerGameDone.GameParams doneParams, bool isPlayerWinner, int coins){
        var achiv = GGStoryAchivementsController.instance.activeAchivement;
        if(achiv != null) {
            Debug.Log("Active Achivement " + achiv.name + " player won " + isPlayerWinner + " coins " + coins);
            var prevProg = achiv.progress;
            achiv.ReportGameFinished(new GGStoryAchivementBase.GameFinishedParams(){ 
                initParameters = InitParameters,
                isPlayerWinner = isPlayerWinner,
                coinsWon = coins
            });
            var nextProg = achiv.progress;
            Debug.Log("Prev progress " + prevProg + " next progress " + nextProg);
            doneParams.SetMissionProgress(achiv.name, prevProg, nextProg);
        }
    }

    /// <summary>
    /// If an events delegate exists, it alone handles the end. Otherwise tournament and league
    /// results are reported, game counters are saved, rewards are looked up for a win, a title is
    /// chosen, and the result screen appears when there is a score gain or in pass-and-play; every
    /// other case goes straight to OnGameWonComplete. Side 0 is the human and wins ties.
    /// </summary>
    protected virtual void OnGameWon() {

        int score1 = playerScores[0], score2 = playerScores[1];
        int scoreDifference = score1 - score2;

        if(InitParameters.eventsDelegate != null){
            InitParameters.OnMatchComplete(this, scoreDifference);
            return;
        } else if(InitParameters.gameMode == GameMode.GameModeTournament){
            InitParameters.tournament.AdvanceToNextRound();            
            InitParameters.tournament.ReportHumanScore(score1,score2);
        }else if(InitParameters.gameMode == GameMode.GameModeLeague){
            LeagueController.instance.ReportGameScore(score1, score2);
        }

        bool playerWon = score1 >= score2;
        LeagueController league = LeagueController.instance;
        GGPlayerSettings playerSettings = GGPlayerSettings.instance;

        if(InitParameters.gameMode == GameMode.GameModeLeague){
            playerSettings.Model.leagueGamesPlayed ++;
        }else{
            playerSettings.Model.arcadeGamesPlayed ++;
        }
        playerSettings.Save();

        {

            bool leagueOver = InitParameters.gameMode == GameMode.GameModeLeague && league.isLeagueOver();

            //new score formula,
            float deltaScore = playerWon ? SinglePlayerRewards.instance.ScoreLookUp(InitParameters.gameMode) : 0;
            int deltaCoins = playerWon ? SinglePlayerRewards.instance.CoinsLookUp(InitParameters.gameMode) : 0;

            // A first league or arcade game grants the score reward even on a loss and adds the
            // coin reward once more, so a first win pays coins twice.
            if((InitParameters.gameMode == GameMode.GameModeLeague && playerSettings.Model.leagueGamesPlayed == 1) || 
                  (InitParameters.gameMode == GameMode.GameModeArcade && playerSettings.Model.arcadeGamesPlayed == 1)){
                deltaScore = SinglePlayerRewards.instance.ScoreLookUp(InitParameters.gameMode);
                deltaCoins += SinglePlayerRewards.instance.CoinsLookUp(InitParameters.gameMode);
            }

            string title = string.Empty;

            if(leagueOver) {
                int ranking = league.RankForMember(league.HumanPlayer());
                // RankForMember counts from 0, so a ranking of 0 is shown as 1 Place.
                title = "Tournament Completed! Ranking: " + (ranking + 1) + " Place";
                Analytics.instance.ReportLeagueFinish(ranking, league);   
            } else if(playerWon && InitParameters.gameMode != GameMode.GameModePassToPlay) {
                title = "You Won!";
            } else if(InitParameters.gameMode == GameMode.GameModeLeague && playerSettings.Model.leagueGamesPlayed == 1) {
             
               title = "First League Game Complete!";
            } else if(InitParameters.gameMode == GameMode.GameModeArcade && playerSettings.Model.arcadeGamesPlayed == 1) {

                title = "First Arcade Game Complete!";
            }else if(InitParameters.gameMode == GameMode.GameModePassToPlay){
                
                if(score1 > score2) title = "Player1 wins!";
                else title = "Player2 wins!";
            }

            ReportGameEnd();


            var doneParams = MultiplayerGameDone.GameParams.FromMatch(this).SetWinnings(deltaCoins).HidePlayerStars();
            ui.DisableRematchButtons();

            UpdateAchivement(doneParams, playerWon, deltaCoins);

            // Winnings are saved only on a positive score change. The level is read before and
            // after the save so the result screen can animate progress, and analytics is told of a
            // level-up.
            if(deltaScore > 0) {

                float prevProg = playerSettings.LevelProgress();
                int prevLevel = playerSettings.Level();

                string prevLevelName = playerSettings.LevelName();

                playerSettings.Model.gamesWon += deltaScore;
                playerSettings.walletManager.AddCurrency(CurrencyType.coins, deltaCoins);
                playerSettings.Save();

                if(prevLevel < playerSettings.Level()) {
                    Analytics.instance.PlayerReachedNewLevel();
                } 
                float newProg = playerSettings.LevelProgress();
                string newLevelName = playerSettings.LevelName();

                ui.gameDone.ShowAnim(doneParams
                    .SetLevelNames(prevLevelName, newLevelName)
                    .SetLevels(prevProg, newProg)
                    .SetDelegate(delegate { Debug.Log("Done");
                        OnGameWonComplete();
                }));
                Debug.Log("score report");
                GameNetwork.instance.reportScore(playerSettings.Model.score);
            }else if(InitParameters.gameMode == GameMode.GameModePassToPlay){
                

                float prevProg = playerSettings.LevelProgress();
                float newProg = prevProg;
                string sameName = playerSettings.LevelName();

                ui.gameDone.ShowAnim(doneParams
                    .SetLevelNames(sameName, sameName)
                    .SetLevels(prevProg, newProg)
                    .SetDelegate(delegate { Debug.Log("Done");
                        OnGameWonComplete();
                }));            
            } else {
                OnGameWonComplete();
            }

            // Marks the tutorial as seen after every finished match that reaches this point, so
            // the next Start picks the opener at random.
            GGPlayerSettings.instance.Model.shownTutorial = true;
            GGPlayerSettings.instance.Save();
        } 
    }

    protected void ReportGameEnd(){
        // League mode has no case and falls through to default, so nothing is reported here.
        switch(InitParameters.gameMode){
            case GameMode.GameModeArcade: Analytics.instance.ReportArcadeGameEnd(MatchController.InitParameters.difficulty.ToString()); break; 
            case GameMode.GameModePassToPlay: Analytics.instance.ReportPassAndPlayGameEnd(); break;
            case GameMode.GameModeTournament: Analytics.instance.ReportTournamentGameEnd(MatchController.InitParameters.tournament); break;
            case GameMode.GameModeMultiplayer: Analytics.instance.ReportMultiplayerMatchEnd(InitParameters.multiplayerParams.roomType.ToString());break;
            
            default: break;
        }
    }

    protected virtual void OnGameWonComplete() {
        // Restores timeScale so the next scene does not start frozen, then leaves through
        // LoadNextScene.
        Time.timeScale = 1;
        LoadNextScene();
    }
    
    protected void LoadNextLevel(){
        // Loads the menu scene by name; onRateComplete calls it once the game has been won.
        Application.LoadLevel("NewMenuScene");

    }

    public virtual void PlayerWantsToExit() {
        // In multiplayer, the network server is stopped before leaving.
        if(InitParameters.gameMode == GameMode.GameModeMultiplayer){
            GGNetwork.instance.StopServer();
        }
        LoadNextScene();
    }

    public virtual void LoadNextScene(){
        ScreenNavigation.instance.LoadMain();
    }

    /// <summary>
    /// Default for this controller; a derived controller can override it.
    /// </summary>
    public virtual bool HasOpponentDeclinedRematch(){
        return true;
    }

    public virtual bool IsMultiplayerDisconnect(){
        return false;
    }

}
