/*
 * Gives the missions asset's progress values a saved copy in missions.txt, one line for each
 * mission in list order. Init copies the lines onto the missions by index, and Save rewrites every
 * line whenever a mission moves.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// The missions in order (Resources/GGStoryAchivementsController.json); the active one is the first not complete.
public class GGStoryAchivementsController : ScriptableObjectSingleton<GGStoryAchivementsController>
{
    public List<GGStoryAchivementBase> achivements = new List<GGStoryAchivementBase>();

    static string path { get { return Path.Combine(Application.persistentDataPath, "missions.txt"); } }

    public GGStoryAchivementBase activeAchivement {
        // Null once every mission is complete.
        get { return achivements.Find(a => !a.isComplete); }
    }

    protected override void Init()
    {
        if (!File.Exists(path)) return;
        string[] lines = File.ReadAllLines(path);
        // Extra lines are ignored and missing ones keep the asset's progress; a line that is not
        // an integer makes int.Parse throw.
        for (int i = 0; i < lines.Length && i < achivements.Count; i++) achivements[i].progress = int.Parse(lines[i]);
    }

    public void Save()
    {
        File.WriteAllLines(path, achivements.ConvertAll(a => a.progress.ToString()));
    }
}
