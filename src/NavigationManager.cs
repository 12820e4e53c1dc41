using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A stack of screen objects: the top one is shown, and a pushed screen hides the one under it unless
/// it is a modal dialog.
/// </summary>
public class NavigationManager : MonoBehaviour {

	public static NavigationManager instance { get; private set; }

	// Screens and dialogs of the scene, active or not; GetObject searches these and their children.
	public List<GameObject> objects = new List<GameObject>();
	public GameObject firstScreen;

	class Entry {
		public GameObject screen;
		public bool hidesPrevious;
	}

	List<Entry> stack = new List<Entry>();

	protected void Awake() {
		instance = this;
	}

	protected virtual void Start() {
		if (firstScreen != null) Push(firstScreen, true);
	}

	public bool IsTop(GameObject screen) {
		return stack.Count > 0 && stack[stack.Count - 1].screen == screen;
	}

	public void Push(GameObject screen, bool hidePrevious) {
		Entry previous = stack.Count > 0 ? stack[stack.Count - 1] : null;
		// Added before it is shown, so a screen that pops itself in OnEnable finds itself on top.
		stack.Add(new Entry { screen = screen, hidesPrevious = hidePrevious });
		if (previous != null && hidePrevious) previous.screen.SetActive(false);
		screen.SetActive(true);
	}

	public void PushModal(GameObject dialog) {
		Push(dialog, false);
	}

	/// <summary>
	/// The scene's first screen stays: there is nothing under it to go back to. With no first screen
	/// the last dialog closes.
	/// </summary>
	public void Pop(bool animate) {
		if (stack.Count == 0 || (stack.Count == 1 && stack[0].screen == firstScreen)) return;
		Entry top = stack[stack.Count - 1];
		stack.RemoveAt(stack.Count - 1);
		top.screen.SetActive(false);
		if (top.hidesPrevious && stack.Count > 0) stack[stack.Count - 1].screen.SetActive(true);
	}

	public T GetObject<T>() where T : Component {
		foreach (GameObject go in objects) {
			T component = go.GetComponentInChildren<T>(true);
			if (component != null) return component;
		}
		return null;
	}
}
