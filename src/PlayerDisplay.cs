/*
 * Fills the name, flag, level number and level name widgets from the shared player settings each
 * time the object is enabled, so reopening it shows current values.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class PlayerDisplay : MonoBehaviour {
    public UILabel name;
    public UISprite flag;
    public UILabel levelLabel;
    public UILabel levelNameLabel;

    public void Init() {
        var settings = GGPlayerSettings.instance;

        UITools.ChangeText(name, settings.GetName());
        GameConstants.SetFlag(flag, settings.Model.flag);
        UITools.ChangeText(levelLabel, settings.Level());
        UITools.ChangeText(levelNameLabel, settings.LevelName());
    }

    void OnEnable() {
        Init();
    }

}
