using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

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

// The missions in order (Resources/GGStoryAchivementsController.json); the active one is the first not complete.
public class GGStoryAchivementsController : ScriptableObjectSingleton<GGStoryAchivementsController>
{
    public List<GGStoryAchivementBase> achivements = new List<GGStoryAchivementBase>();

    static string path { get { return Path.Combine(Application.persistentDataPath, "missions.txt"); } }

    public GGStoryAchivementBase activeAchivement {
        get { return achivements.Find(a => !a.isComplete); }
    }

    protected override void Init()
    {
        if (!File.Exists(path)) return;
        string[] lines = File.ReadAllLines(path);
        for (int i = 0; i < lines.Length && i < achivements.Count; i++) achivements[i].progress = int.Parse(lines[i]);
    }

    public void Save()
    {
        File.WriteAllLines(path, achivements.ConvertAll(a => a.progress.ToString()));
    }
}
