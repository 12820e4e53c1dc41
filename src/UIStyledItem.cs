using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Gives its sprite the look of a named style, e.g. "Button.Affirmative".
/// </summary>
public class UIStyledItem : MonoBehaviour {

	[Serializable]
	public class Style {
		public string name;
		public string spriteName;
		public Color color = Color.white;
	}

	public List<Style> styles = new List<Style>();

	public void SetStyle(string styleName) {
		UISprite sprite = GetComponent<UISprite>();
		foreach (Style style in styles) {
			if (style.name == styleName) {
				sprite.spriteName = style.spriteName;
				sprite.color = style.color;
			}
		}
	}

	/// <summary>
	/// One state of a widget group: the objects it shows and the ones it hides.
	/// </summary>
	[Serializable]
	public class StyleSet {
		public List<GameObject> show = new List<GameObject>();
		public List<GameObject> hide = new List<GameObject>();

		public void Apply() {
			foreach (GameObject go in hide) UITools.SetActive(go, false);
			foreach (GameObject go in show) UITools.SetActive(go, true);
		}
	}
}
