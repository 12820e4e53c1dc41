// Stands in for the UIToolkit UI library: toolkit, sprites and buttons (placeholders of one fixed size), easing, animations, enums.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum UIAnimationProperty { Position }
public enum UIxAnchor { Left, Right, Center }
public enum UIyAnchor { Top, Bottom, Center }
public enum UITextLineWrapMode { None, MinimumLength, AlwaysHyphenate }
public enum UITextAlignMode { Center }
public enum UITextVerticalAlignMode { Top }

/// <summary>
/// This stub fixes the scale factor at 1; UIToolkit sets it from the screen resolution.
/// </summary>
public class UI { public static int scaleFactor => 1; }

public class UITextureInfo
{
	public Rect frame;
	public Vector2 sourceSize;
}

public static class Easing
{
	public static class Linear
	{
		public static float easeOut(float t) => t;
		public static float easeInOut(float t) => t;
	}
}

// The art is missing: animations end on their target value at once.
public static class UIAnimationExtensions
{
	public static void fromTo(this UIObject o, float duration, UIAnimationProperty p, Vector3 from, Vector3 target, Func<float, float> ease) => o.localPosition = target;
	public static void to(this UISprite o, float duration, UIAnimationProperty p, Vector3 target, Func<float, float> ease) => o.localPosition = target;
}

public class UIToolkit : MonoBehaviour
{
	public const int Size = 64;

	public UISprite addSprite(string file) => addSprite(file, 0, 0);
	public UISprite addSprite(string file, int x, int y, int depth = 0)
	{
		var s = new GameObject(file).AddComponent<UISprite>();
		s.depth = depth;
		s.pixelsFromTopLeft(y, x);
		return s;
	}

	/// <summary>
	/// This stub gives every file a 64-pixel square frame, while UIToolkit looks up the file's
	/// frame in its texture atlas.
	/// </summary>
	public UITextureInfo textureInfoForFilename(string file) =>
		new UITextureInfo { frame = new Rect(0, 0, Size, Size), sourceSize = new Vector2(Size, Size) };
}

// UIToolkit-style half of the one UISprite class: positions are screen pixels, y pointing down as negative localPosition.y.
public partial class UISprite
{
	public bool hidden;
	public Vector3 localPosition { get => transform.localPosition; set => transform.localPosition = value; }
	public Vector3 localScale { get => transform.localScale; set => transform.localScale = value; }
	public Vector3 scale { get => localScale; set => localScale = value; }

	public void pixelsFromTopLeft(int top, int left) => localPosition = new Vector3(left, -top, localPosition.z);

	public void pixelsFromTopLeft(int top, int left, UIyAnchor yAnchor, UIxAnchor xAnchor)
	{
		float x = xAnchor == UIxAnchor.Left ? left : xAnchor == UIxAnchor.Right ? Screen.width - left - width : (Screen.width - width) / 2f + left;
		float y = yAnchor == UIyAnchor.Top ? top : yAnchor == UIyAnchor.Bottom ? Screen.height - top - height : (Screen.height - height) / 2f + top;
		localPosition = new Vector3(x, -y, localPosition.z);
	}

	public void pixelsFromCenter(int y, int x) => pixelsFromTopLeft(y, x, UIyAnchor.Center, UIxAnchor.Center);
	public void positionCenter() => pixelsFromCenter(0, 0);
	// Moves the origin from the top-left corner to the middle.
	public void centerize() => localPosition += new Vector3(width / 2f, -height / 2f, 0);
	public void setSize(float w, float h) { width = (int)w; height = (int)h; }
}

public class UIButton : UISprite
{
	public delegate void UIButtonTouchUpInside(UIButton sender);
	public event UIButtonTouchUpInside onTouchUpInside;
	public string filename;
	static readonly List<UIButton> all = new List<UIButton>();

	public static UIButton create(UIToolkit toolkit, string file, string highlightedFile, int x, int y) => create<UIButton>(toolkit, file, highlightedFile, x, y);

	protected static T create<T>(UIToolkit toolkit, string file, string highlightedFile, int x, int y) where T : UIButton
	{
		var b = new GameObject(file).AddComponent<T>();
		b.filename = file;
		b.pixelsFromTopLeft(y, x);
		all.Add(b);
		return b;
	}

	public void Tap() => onTouchUpInside?.Invoke(this);

	public static IEnumerable<UIButton> Visible()
	{
		all.RemoveAll(b => b == null);
		return all.Where(b => !b.hidden && b.gameObject.activeInHierarchy).ToList();
	}
}

public class UIZoomButton : UIButton
{
	/// <summary>
	/// This stub builds a plain button, while UIToolkit's zoom button also scales up while it is
	/// touched.
	/// </summary>
	public static new UIZoomButton create(UIToolkit toolkit, string file, string highlightedFile, int x, int y) => create<UIZoomButton>(toolkit, file, highlightedFile, x, y);
}
