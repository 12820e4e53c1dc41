/*
 * Exposes a button's UILabel text field; the component has no behaviour.
 */
using UnityEngine;

public class ButtonWithText : MonoBehaviour {

	public UILabel text;
}
