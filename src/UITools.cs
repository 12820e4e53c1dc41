using System.Collections;
using UnityEngine;

public static class UITools {

	public enum AlignSide {
		Top,
		Left
	}

	public static void ChangeText(this UILabel label, string text) {
		label.text = text;
	}

	public static void ChangeText(UILabel label, int number) {
		label.text = number.ToString();
	}

	/// <summary>
	/// Shows the text on the label of the named child, or hides that child when the text is null.
	/// </summary>
	public static void ChangeChildText(Component parent, string child, string text) {
		Transform t = parent.transform.Find(child);
		t.gameObject.SetActive(text != null);
		if (text != null) t.GetComponent<UILabel>().text = text;
	}

	public static void SetActive(GameObject go, bool active) {
		if (go != null && go.activeSelf != active) go.SetActive(active);
	}

	public static void SetActive(Component component, bool active) {
		if (component != null) SetActive(component.gameObject, active);
	}

	/// <summary>
	/// Moves the scroll view so the widget sits offset pixels below the view's top edge (the scroll's
	/// origin in its parent).
	/// </summary>
	public static void AlignToTopOnScroll(UIWidget widget, UIScrollView scroll, float offset) {
		Vector3 relative = widget.cachedTransform.position - scroll.transform.position;
		Vector3 position = scroll.transform.localPosition;
		scroll.transform.localPosition = new Vector3(position.x, -relative.y - offset, position.z);
	}

	/// <summary>
	/// Moves the scroll view so the widget sits offset pixels right of the view's left edge.
	/// </summary>
	public static void AlignToLeftOnScroll(UIWidget widget, UIScrollView scroll, float offset, bool animate) {
		Vector3 relative = widget.cachedTransform.position - scroll.transform.position;
		Vector3 position = scroll.transform.localPosition;
		scroll.transform.localPosition = new Vector3(offset - relative.x, position.y, position.z);
	}

	/// <summary>
	/// Waits a frame for the table to lay out, then aligns.
	/// </summary>
	public static IEnumerator DoAlignToTopOnScroll(UIWidget widget, UIScrollView scroll, float offset, AlignSide side) {
		yield return null;
		if (side == AlignSide.Top) AlignToTopOnScroll(widget, scroll, offset);
		else AlignToLeftOnScroll(widget, scroll, offset, false);
	}
}
