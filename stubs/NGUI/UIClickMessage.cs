// Stands in for the NGUI UI library's part of a button: a click sent on to a method of another object, as wired in the scene.
using UnityEngine;

/// <summary>
/// A button wired in the scene to a public method of another object.
/// </summary>
public class UIClickMessage : MonoBehaviour {

	public GameObject target;
	public string method;

	public void OnClick() {
		target.SendMessage(method);
	}
}
