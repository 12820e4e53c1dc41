// Stands in for the UIToolkit UI library: UI objects, containers, bitmap-font texts (8x16 px per character).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIObject
{
	public Vector3 localPosition { get; set; }
	public virtual bool hidden { get; set; }
}

public class UIAbstractContainer : UIObject
{
	public List<object> children = new List<object>();

	public void addChild(params UISprite[] sprites) => children.AddRange(sprites);
	public void addChild(UITextInstance text) => children.Add(text);
	public void beginUpdates() { }
	public void endUpdates() => layoutChildren();
	protected virtual void layoutChildren() { }

	public override bool hidden
	{
		get => base.hidden;
		set
		{
			base.hidden = value;
			foreach (var c in children)
				if (c is UISprite s) s.hidden = value; else ((UIObject)c).hidden = value;
		}
	}

	public float width => Screen.width;
	public float height => Screen.height;
}

public class UIText
{
	public float lineWrapWidth;
	public UITextLineWrapMode wrapMode;
	public UITextVerticalAlignMode verticalAlignMode;

	public UIText(UIToolkit toolkit, string fontName, string fontFile) { }

	public UITextInstance addTextInstance(string text, float x, float y) => new UITextInstance(text) { localPosition = new Vector3(x, -y, 0) };

	/// <summary>
	/// This stub ignores scale, depth, alignment and vertical alignment; UIToolkit uses them to
	/// size, layer and place the text.
	/// </summary>
	public UITextInstance addTextInstance(string text, float x, float y, float scale, int depth, Color color, UITextAlignMode align, UITextVerticalAlignMode vAlign)
	{
		var t = addTextInstance(text, x, y);
		t.color = color;
		return t;
	}
}

public class UITextInstance : UIObject
{
	static readonly List<UITextInstance> all = new List<UITextInstance>();
	readonly GameObject go;
	public string text;
	public Color color = Color.white;
	public UIObject parentUIObject;

	public UITextInstance(string text) { this.text = text; go = new GameObject("UIText"); all.Add(this); }

	/// <summary>
	/// Width here is a fixed 8 pixels per character, while UIToolkit measures the font's glyphs.
	/// </summary>
	public float width => 8 * (text ?? "").Length;
	public float height => 16;

	public void pixelsFromTopLeft(int top, int left) => localPosition = new Vector3(left, -top, localPosition.z);
	// Fractions of the screen from its middle.
	public void positionFromCenter(float top, float left) =>
		localPosition = new Vector3(Screen.width * (0.5f + left) - width / 2, -(Screen.height * (0.5f + top) - height / 2), localPosition.z);
	public void refreshPosition() { }

	public static IEnumerable<UITextInstance> Visible()
	{
		all.RemoveAll(t => t.go == null);
		return all.Where(t => !t.hidden && t.go.activeInHierarchy).ToList();
	}
}
