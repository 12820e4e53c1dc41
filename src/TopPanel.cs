/*
 * Looks up the shared top panel through NavigationManager and toggles its visibility.
 */
using UnityEngine;

public class TopPanel : MonoBehaviour
{	
	public static TopPanel Default
	{
		get
		{
			return NavigationManager.instance.GetObject<TopPanel>();
		}
	}

	public void SetActive(bool active)
	{
		UITools.SetActive(gameObject, active);
	}
}
