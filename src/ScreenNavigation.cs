using UnityEngine;

// Moves between the menu scenes and the match; every match ends back in the scene it was started from.
public class ScreenNavigation : MonoBehaviour
{
    static string mainScene;
    static ScreenNavigation instance_;

    public static ScreenNavigation instance {
        get {
            if (instance_ == null) {
                GameObject go = GameObject.Find("ScreenNavigation");
                instance_ = go != null ? go.GetComponent<ScreenNavigation>() : new GameObject("ScreenNavigation").AddComponent<ScreenNavigation>();
            }
            return instance_;
        }
    }

    void Awake()
    {
        instance_ = this;
        if (Application.loadedLevelName != "MatchScene") mainScene = Application.loadedLevelName;
    }

    public void LoadMatch(MatchController.MatchParameters p)
    {
        MatchController.InitParameters = p;
        Application.LoadLevel("MatchScene");
    }

    public void LoadMain()
    {
        Application.LoadLevel(mainScene ?? "MenuScene");
    }
}
