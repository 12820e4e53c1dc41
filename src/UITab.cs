using UnityEngine;

/// <summary>
/// A tab button: clicking it shows its layer.
/// </summary>
public class UITab : MonoBehaviour {

	public UITabController controller;
	public GameObject layer;

	public void OnClick() {
		controller.Select(this);
	}
}
