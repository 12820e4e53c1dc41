// Stands in for the NGUI UI library: widgets, labels, sprites (NGUI-style half of UISprite), scroll view, table, NGUITools.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width = 64, height = 64, depth;
	public Color color = Color.white;
	public Transform cachedTransform => transform;
	public GameObject cachedGameObject => gameObject;
}

// One class for both UI libraries (the UIToolkit-style members are in stubs/UIToolkit/UIToolkit.cs).
public partial class UISprite : UIWidget
{
	public string spriteName;
	public float fillAmount = 1;
}

public class UILabel : UIWidget
{
	public string text;
}

public class UIScrollView : MonoBehaviour { }

public class UITable : MonoBehaviour
{
	// Stacks the active children downwards, each below the previous one's height (64 if it has no widget).
	public void Reposition()
	{
		float y = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			var go = transform.GetChild(i).gameObject;
			if (!go.activeSelf) continue;
			go.transform.localPosition = new Vector3(0, y, 0);
			var w = go.GetComponent<UIWidget>();
			y -= w != null ? w.height : 64;
		}
	}
}

public static class NGUITools
{
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		var go = Object.Instantiate(prefab);
		go.transform.SetParent(parent.transform, false);
		return go;
	}
}
