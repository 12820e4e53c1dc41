/*
 * Single-player menu layer that scrolls the league tab to the left, keeps the league exclamation
 * shown, and starts league or pass-and-play navigation.
 */
using UnityEngine;

public class SinglePlayerLayer : UILayer
{
    public UIScrollView scroll;
    public GameObject league;
    public Transform leagueTab;

    Transform firstTab;

    protected bool isAligned;
    int tableRepositionCount;

    public UISprite exclamationLeague;

    void OnEnable()
    {
        tableRepositionCount = 0;
        isAligned = false;
        firstTab = leagueTab;
        UITools.AlignToLeftOnScroll(firstTab.GetComponent<UIWidget>(), scroll, 50f, false);
    }

    void Update()
    {
        // Repeats the alignment once, on the eleventh frame after enabling, since the count is
        // compared before incrementing; isAligned blocks later repeats.
        if (tableRepositionCount++ == 10 && !isAligned)
        {
            UITools.AlignToLeftOnScroll(firstTab.GetComponent<UIWidget>(), scroll, 50f, false);
            isAligned = true;
        }

        // Always true, so the marker is switched on only if found inactive.
        bool leagueExcActive = true;
        if (leagueExcActive != exclamationLeague.cachedGameObject.activeSelf)
        {
            exclamationLeague.cachedGameObject.SetActive(leagueExcActive);
        }
        base.Update();
    }

    public void OnLeague() {
        NavigationManager.instance.Push(this.league, true);
        // The tutorial flag is written and saved only the first time.
        if (!GGPlayerSettings.instance.Model.shownMainMenuTutorial) {
            GGPlayerSettings.instance.Model.shownMainMenuTutorial = true;
            GGPlayerSettings.instance.Save();
        }
    }
	public void StartPassAndPlay()
	{

		MatchController.MatchParameters parameters = MatchController.MatchParameters.CreateDefault();
		parameters.gameMode = MatchController.GameMode.GameModePassToPlay;
		ScreenNavigation.instance.LoadMatch(parameters);
	}
}
