// The TournamentScene file: the old menu's three toolkits, the tournament screen and the ScreenNavigation object that brings each match back here.
using UnityEngine;

public static class TournamentScene
{
	public static void Build()
	{
		foreach (string name in new[] { "UIToolkit-Sprites", "UIToolkit-Sprites2", "UIToolkit-Fonts" }) {
			new GameObject(name).AddComponent<UIToolkit>();
		}
		new GameObject("TournamentMenu").AddComponent<TournamentMenu>();
		new GameObject("ScreenNavigation").AddComponent<ScreenNavigation>();
	}
}
