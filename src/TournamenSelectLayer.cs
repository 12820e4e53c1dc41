/*
 * Once, on the eleventh frame after enabling, repositions the table and aligns the first object to
 * the scroll view's top.
 */
using UnityEngine;

public class TournamenSelectLayer: MonoBehaviour
{
	public Transform firstObject;
	public UIScrollView view;
	public UITable table;
	int tableRepositionCount;
	protected bool isAligned;

	void OnEnable ()
	{
		tableRepositionCount = 0;
		isAligned = false;
	}

	void Update ()
	{
		// Past the eleventh frame the method does nothing.
		if (tableRepositionCount > 10)
		{
			return;
		}
		if (tableRepositionCount == 10)
		{
			table.Reposition();
		}

		if (tableRepositionCount++ == 10 && !isAligned)
		{
			UITools.AlignToTopOnScroll(firstObject.GetComponent<UIWidget>(), view, -10f);
			isAligned = true;
		}
	}
}
