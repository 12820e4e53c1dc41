using System;

// A mission: win a number of games against the computer or other players.
[Serializable]
public class GGStoryAchivementBase
{
    public class GameFinishedParams
    {
        public MatchController.MatchParameters initParameters;
        public bool isPlayerWinner;
        public int coinsWon;
    }

    public string name;
    public int gamesToWin;
    public int progress;

    public bool isComplete { get { return progress >= gamesToWin; } }

    // Pass-and-play is two people on one device, so it moves no mission.
    public void ReportGameFinished(GameFinishedParams p)
    {
        if (!p.isPlayerWinner || p.initParameters.gameMode == MatchController.GameMode.GameModePassToPlay) return;
        progress++;
        GGStoryAchivementsController.instance.Save();
    }
}
