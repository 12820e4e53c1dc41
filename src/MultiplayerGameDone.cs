/*
 * GameParams is built by FromMatch and filled through chained setters; ShowAnim keeps it, shows
 * the panel and writes every label in one pass, and OnContinue later hands control back through
 * onDone. Unset fields show as their defaults: null names print as empty text, and a null mission
 * name hides the mission line.
 */
using System;
using UnityEngine;

// The end panel: winner, scores, coins won, level and mission progress; "Continue" leaves.
public class MultiplayerGameDone : MonoBehaviour
{
    public class GameParams
    {
        public string winner;
        public int score1, score2, coins;
        public bool showPlayerLevels = true;
        public string playerLevel, opponentLevel, prevLevelName, newLevelName, missionName;
        public float prevLevel, newLevel;
        public int missionPrev, missionNext;
        public Action onDone;

        // The match is over: the winner holds the target, the other side is behind by the score difference.
        public static GameParams FromMatch(MatchController match)
        {
            MatchController.MatchParameters mp = MatchController.InitParameters;
            int winnerTag = match.PlayerWinnerTag();
            // The loser's score is the target plus the loser's score difference: with 12 to win
            // and a difference of -5 the loser shows 7.
            int loserScore = mp.numPointsToWin + match.ScoreDifferenceForPlayer(1 - winnerTag);
            GameParams p = new GameParams();
            p.winner = winnerTag == 0 ? mp.player1Name : mp.player2Name;
            // Tag 0 is player 1, whose score goes first.
            p.score1 = winnerTag == 0 ? mp.numPointsToWin : loserScore;
            p.score2 = winnerTag == 1 ? mp.numPointsToWin : loserScore;
            return p;
        }

        /// <summary>
        /// Each setter returns this, so calls chain, for example
        /// FromMatch(m).SetWinnings(50).SetDelegate(done).
        /// </summary>
        public GameParams SetWinnings(int coins) { this.coins = coins; return this; }
        public GameParams HidePlayerStars() { showPlayerLevels = false; return this; }
        public GameParams SetPlayerLevels(string player, string opponent) { playerLevel = player; opponentLevel = opponent; return this; }
        public GameParams SetLevelNames(string prev, string next) { prevLevelName = prev; newLevelName = next; return this; }
        public GameParams SetLevels(float prev, float next) { prevLevel = prev; newLevel = next; return this; }
        public GameParams SetDelegate(Action onDone) { this.onDone = onDone; return this; }
        public GameParams SetMissionProgress(string name, int prev, int next) { missionName = name; missionPrev = prev; missionNext = next; return this; }
    }

    public LeaderboardPositionDisplay display1, display2;
    public GameObject notCountingInLeaderboardsWarning;

    GameParams gameParams;

    void SetLabel(string child, string text)
    {
        UITools.ChangeChildText(this, child, text);
    }

    public void ShowAnim(GameParams gameParams)
    {
        this.gameParams = gameParams;
        gameObject.SetActive(true);
        SetLabel("Winner", gameParams.winner + " wins!");
        SetLabel("FinalScore", gameParams.score1 + " : " + gameParams.score2);
        SetLabel("Coins", "Coins won: " + gameParams.coins);
        // Levels are fractions shown as whole percents: 0.456 shows as 46%.
        SetLabel("Level", gameParams.prevLevelName + " " + Mathf.RoundToInt(gameParams.prevLevel * 100) + "% -> " + gameParams.newLevelName + " " + Mathf.RoundToInt(gameParams.newLevel * 100) + "%");
        // showPlayerLevels starts true, so only HidePlayerStars removes this line.
        SetLabel("PlayerLevels", gameParams.showPlayerLevels ? "Level " + gameParams.playerLevel + " vs " + gameParams.opponentLevel : null);
        SetLabel("Mission", gameParams.missionName != null ? "Mission: " + gameParams.missionName + " " + gameParams.missionPrev + " -> " + gameParams.missionNext : null);
    }

    // Calls the delegate once.
    public void OnContinue()
    {
        // Cleared before the call, so a second tap or a call made from inside done finds null and
        // does nothing; ShowAnim must have run first.
        Action done = gameParams.onDone;
        gameParams.onDone = null;
        if (done != null) done();
    }
}
