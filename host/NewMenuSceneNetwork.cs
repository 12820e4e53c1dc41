// The "Multiplayer" screen of NewMenuScene: clicking it looks for an opponent (MultiplayerController).
using UnityEngine;

public static class NewMenuSceneNetwork
{
	public static GameObject Build(Transform parent)
	{
		GameObject screen = new GameObject("Multiplayer");
		screen.transform.SetParent(parent, false);
		screen.SetActive(false);
		MultiplayerController controller = screen.AddComponent<MultiplayerController>();
		controller.roomType = MultiplayerRoomType.Beginner;
		controller.status = SceneParts.Label("MultiplayerStatus", screen.transform, "Play online: click to find an opponent");
		return screen;
	}
}
