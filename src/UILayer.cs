using UnityEngine;

/// <summary>
/// A screen of the navigation stack; Escape goes back while it is the top screen.
/// </summary>
public class UILayer : MonoBehaviour {

	public bool escActivatesPop = true;

	public bool isEntered { get { return NavigationManager.instance != null && NavigationManager.instance.IsTop(gameObject); } }

	protected void Update() {
		if (isEntered && escActivatesPop && Input.GetKeyDown(KeyCode.Escape)) {
			NavigationManager.instance.Pop(false);
		}
	}
}
