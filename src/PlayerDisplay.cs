using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class PlayerDisplay : MonoBehaviour {
    public UILabel name;
    public UISprite flag;
    public UILabel levelLabel;
    public UILabel levelNameLabel;

    public void Init() {
        var model = GGPlayerSettings.instance;

        UITools.ChangeText(name, model.GetName());
        GameConstants.SetFlag(flag, model.Model.flag);
        UITools.ChangeText(levelLabel, model.Level());
        UITools.ChangeText(levelNameLabel, model.LevelName());
    }

    /// <summary>
    /// Refreshes on every enable, so a name, flag or level changed while the menu was hidden shows
    /// when it reopens.
    /// </summary>
    void OnEnable() {
        Init();
    }

}
