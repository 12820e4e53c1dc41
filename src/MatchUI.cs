/*
 * Init must run before anything else: it keeps the match and builds the score board, and every
 * later setter writes the same state to both the score board and the labels. Player indices 0 and
 * 1 become the suffixes 1 and 2 in label names, and the local player is always tag 0. Pause,
 * resume and rematch choices go out through events or straight to the match, and noFeeForRematch,
 * once set, keeps the rematch button hidden.
 */
using System;
using System.Collections;
using UnityEngine;

// The match screen: score board, names, scores, turn, messages, pause menu and the end panel.
// Texts are UILabels on children named as SetLabel is called with.
public class MatchUI : MonoBehaviour
{
    public UIBocceBall bottomBocceBall;
    public UIBocceBall opponentBocceBall;
    public MultiplayerGameDone gameDone;
    public GameObject waitingForOpponentToStartMessage;
    public MessageMenu messageMenu;
    public GameObject pauseButton, pauseMenu, messagesButton, rematchButton, noRematchButton;

    public event Action onPause, onResume, onRateComplete;
    public Action onStartServer, onStopServer;

    MatchController match;
    ScoreBoardLayer scoreBoard;
    bool noFeeForRematch;

    void SetLabel(string child, string text)
    {
        UITools.ChangeChildText(this, child, text);
    }

    /// <summary>
    /// Any tag other than 0 gives player 2's name.
    /// </summary>
    string PlayerName(int tag)
    {
        return tag == 0 ? MatchController.InitParameters.player1Name : MatchController.InitParameters.player2Name;
    }

    public void Init(MatchController match, Color player1Color, Color player2Color, int numPointsToWin)
    {
        this.match = match;
        MatchController.MatchParameters p = MatchController.InitParameters;
        scoreBoard = new ScoreBoardLayer();
        // Both toolkits are found by GameObject name, so the scene needs objects called
        // UIToolkit-Sprites and UIToolkit-Sprites2.
        scoreBoard.Init(GameObject.Find("UIToolkit-Sprites").GetComponent<UIToolkit>(), GameObject.Find("UIToolkit-Sprites2").GetComponent<UIToolkit>(),
            p.player1Flag, p.player2Flag, player1Color, player2Color, numPointsToWin);
        SetLabel("Player1", p.player1Name + " (" + GameConstants.Instance.CountryForFlag(p.player1Flag).countryName + ")");
        SetLabel("Player2", p.player2Name + " (" + GameConstants.Instance.CountryForFlag(p.player2Flag).countryName + ")");
        // Both players start at zero with nothing pending.
        SetScores(0, 0, 0);
        SetScores(1, 0, 0);
        // The messages button is shown only in multiplayer mode.
        messagesButton.SetActive(p.gameMode == MatchController.GameMode.GameModeMultiplayer);
    }

    public void SetScores(int player, int score, int pendingPoints)
    {
        // The board gets the banked score and the total with the pending points: for score 3 with
        // 2 pending it gets 3 and 5, and the label reads "3 (+2)", while 0 pending shows just "3".
        scoreBoard.SetScores(player, score, score + pendingPoints);
        SetLabel("Score" + (player + 1), score + (pendingPoints > 0 ? " (+" + pendingPoints + ")" : ""));
    }

    public void SetBallsCount(int player, int ballsLeft)
    {
        scoreBoard.SetBallsCount(player, ballsLeft);
        SetLabel("Balls" + (player + 1), ballsLeft + " balls");
    }

    public void ResetBalls()
    {
        SetBallsCount(0, 4);
        SetBallsCount(1, 4);
    }

    public void SetActivePlayer(int tag)
    {
        SetLabel("Turn", PlayerName(tag) + " throws");
    }

    public void showText(string text, Action onDone)
    {
        StartCoroutine(DoShowText(text, onDone));
    }

    /// <summary>
    /// onDone is called directly after the 1.5 second wait, so callers must pass one.
    /// </summary>
    IEnumerator DoShowText(string text, Action onDone)
    {
        SetLabel("Message", text);
        yield return new WaitForSeconds(1.5f);
        SetLabel("Message", null);
        onDone();
    }

    public void OnPause()
    {
        pauseButton.SetActive(false);
        pauseMenu.SetActive(true);
        // onPause and onResume are raised without a null check, so a handler must be attached
        // before the pause and resume buttons are used.
        onPause();
    }

    public void OnResume()
    {
        pauseMenu.SetActive(false);
        pauseButton.SetActive(true);
        onResume();
    }

    // Resumes first, so the scene left does not stay frozen.
    public void OnExit()
    {
        OnResume();
        match.PlayerWantsToExit();
    }

    public void OnRematch() { match.onRematch(true); }
    public void OnNoRematch() { match.onRematch(false); }
    public void OnMessages() { messageMenu.Open(); }
    public void OnMessagesClosed() { messageMenu.Close(); }
    public void MessageWasFavourited() { messageMenu.Refresh(); }

    public void SetOpponentBocce(BocceShopConfig.BocceConfig bocce)
    {
        opponentBocceBall.SetBocceBall(bocce);
        UITools.SetActive(opponentBocceBall, true);
    }

    public void SetTimer(float timeLeft, float maxTime, int activePlayerTag)
    {
        // CeilToInt rounds up, so 0.2 s left still reads "1 s" and the label reaches "0 s" only
        // once the time is out.
        SetLabel("Timer", PlayerName(activePlayerTag) + ": " + Mathf.CeilToInt(timeLeft) + " s");
    }

    public void stopTimer(int player)
    {
        SetLabel("Timer", null);
    }

    public void UpdateDisconnect(float timeLeft)
    {
        SetLabel("Disconnect", "Opponent disconnected, waiting " + Mathf.CeilToInt(timeLeft) + " s");
    }

    public void DeactivateDisconnect()
    {
        SetLabel("Disconnect", null);
    }

    /// <summary>
    /// The opponent is labelled with player 2's name and the local player with player 1's.
    /// </summary>
    public void MessageFromOpponent(string msg) { SetLabel("OpponentMessage", PlayerName(1) + ": " + msg); }
    public void MessageToOpponent(string msg) { SetLabel("MyMessage", PlayerName(0) + ": " + msg); }
    public void RematchMessageFromOpponent(string msg) { MessageFromOpponent(msg); }
    public void RematchMessageToOpponent(string msg) { MessageToOpponent(msg); }

    public void UpdateRematchButton(MultiplayerMatchController.RematchStatus opponentStatus)
    {
        // The rematch button shows unless DisableRematchOnly was called or the opponent declined;
        // the decline button always shows, and any status besides Accepted or Declined passes null
        // to the status label.
        rematchButton.SetActive(!noFeeForRematch && opponentStatus != MultiplayerMatchController.RematchStatus.Declined);
        noRematchButton.SetActive(true);
        SetLabel("RematchStatus", opponentStatus == MultiplayerMatchController.RematchStatus.Accepted ? "Opponent wants a rematch"
            : opponentStatus == MultiplayerMatchController.RematchStatus.Declined ? "Opponent left" : null);
    }

    public void RematchSent()
    {
        rematchButton.SetActive(false);
        SetLabel("RematchStatus", "Waiting for opponent");
    }

    public void DisableRematchOnly()
    {
        // Never cleared in this class, so later UpdateRematchButton calls keep the rematch button
        // hidden.
        noFeeForRematch = true;
        rematchButton.SetActive(false);
        noRematchButton.SetActive(true);
    }

    public void DisableRematchButtons()
    {
        // Unlike DisableRematchOnly this leaves the flag alone, so a later UpdateRematchButton can
        // show the rematch button again.
        rematchButton.SetActive(false);
        noRematchButton.SetActive(false);
    }
}

