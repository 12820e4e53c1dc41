using UnityEngine;

public class TopPanel : MonoBehaviour
{	
	/// <summary>
	/// Looked up through the navigation manager on every access; nothing is cached here.
	/// </summary>
	public static TopPanel Default
	{
		get
		{
			var navigation = NavigationManager.instance;
			return navigation.GetObject<TopPanel>();
		}
	}

	public void SetActive(bool active)
	{
		UITools.SetActive(gameObject, active);
	}
}
