// Small builders the scene builders share: objects, labels and clickable children.
using UnityEngine;

public static class SceneParts
{
	public static T Add<T>(string name, UnityEngine.Object parent = null) where T : Component
	{
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>
	/// The parent may be a GameObject or any Component; any other Object fails the cast.
	/// worldPositionStays is false, so the child keeps its local values, and the active flag is set
	/// after parenting.
	/// </summary>
	public static GameObject Obj(string name, UnityEngine.Object parent = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.SetParent(parent is GameObject p ? p.transform : ((Component)parent).transform, false);
		go.SetActive(active);
		return go;
	}

	/// <summary>
	/// Text defaults to null and is assigned as is.
	/// </summary>
	public static UILabel Label(string name, UnityEngine.Object parent, string text = null)
	{
		UILabel label = Add<UILabel>(name, parent);
		label.text = text;
		return label;
	}

	public static UIClickMessage Click(string name, UnityEngine.Object parent, GameObject target, string method)
	{
		UIClickMessage click = Add<UIClickMessage>(name, parent);
		click.target = target;
		click.method = method;
		return click;
	}
}
