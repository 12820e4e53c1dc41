// What MatchScene holds for network play: the preset message menu and the end panel's leaderboard positions.
using UnityEngine;
using static SceneParts;

public static class MatchSceneNetwork
{
	/// <summary>
	/// Must run after BuildUI has set ui.gameDone. The message menu hangs under the MatchUI object
	/// and starts hidden. Its close button sends OnMessagesClosed to the UI, and the UI and the
	/// controller both get the same menu.
	/// </summary>
	public static void Build(MultiplayerMatchController mc, MatchUI ui)
	{
		GameObject menuObject = new GameObject("MessageMenu");
		menuObject.transform.SetParent(ui.transform, false);
		menuObject.SetActive(false);
		MessageMenu menu = menuObject.AddComponent<MessageMenu>();
		Click("CloseMessages", menuObject.transform, ui.gameObject, "OnMessagesClosed");

		// The message button is built without a parent and turned into the menu's button prefab;
		// its Fav click targets the button itself.
		GameObject buttonObject = new GameObject("MessageButton");
		MessageButton button = buttonObject.AddComponent<MessageButton>();
		button.message = Label("Text", buttonObject.transform, null);
		button.fav = Click("Fav", buttonObject.transform, buttonObject, "OnFavourite").gameObject.AddComponent<UISprite>();
		button.ui = ui;
		menu.buttonPrefab = Engine.MakePrefab(buttonObject).GetComponent<MessageButton>();
		ui.messageMenu = menu;
		mc.messageMenu = menu;

		Transform done = ui.gameDone.transform;
		ui.gameDone.display1 = Position("Position1", done);
		ui.gameDone.display2 = Position("Position2", done);
		ui.gameDone.notCountingInLeaderboardsWarning = Label("NotCounting", done, "Not counting in leaderboards: opponent played before").gameObject;
		ui.gameDone.notCountingInLeaderboardsWarning.SetActive(false);
	}

	/// <summary>
	/// A hidden label carrying a LeaderboardPositionDisplay that points back at that same label.
	/// </summary>
	static LeaderboardPositionDisplay Position(string name, Transform parent)
	{
		UILabel label = Label(name, parent, null);
		label.gameObject.SetActive(false);
		LeaderboardPositionDisplay display = label.gameObject.AddComponent<LeaderboardPositionDisplay>();
		display.label = label;
		return display;
	}
}
