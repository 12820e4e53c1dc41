// The old main menu scene: the three UIToolkit toolkits the menu finds by name, the Menu with its ads toolkit, and the match's way back here.
using UnityEngine;

public static class MenuScene
{
	public static void Build()
	{
		new GameObject("UIToolkit-Sprites").AddComponent<UIToolkit>();
		new GameObject("UIToolkit-Sprites2").AddComponent<UIToolkit>();
		new GameObject("UIToolkit-Fonts").AddComponent<UIToolkit>();
		UIToolkit ads = new GameObject("UIToolkit-Ads").AddComponent<UIToolkit>();
		new GameObject("Menu").AddComponent<Menu>().ads = ads;
		new GameObject("ScreenNavigation").AddComponent<ScreenNavigation>();
	}
}
