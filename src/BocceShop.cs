/*
 * Turns on the default top panel whenever the shop is enabled.
 */
using UnityEngine;

public class BocceShop : MonoBehaviour {
	public UITabController uiTabController;
	public void OnEnable(){
		TopPanel.Default.SetActive(true);
	}

	public void Refresh(){
	}
}
