// Stands in for the ad service (banners): prints what it is asked.
using UnityEngine;

public class Ads
{
	static Ads _instance;
	public static Ads instance => _instance ??= new Ads();

	public void createBanner() => Debug.Log("Ads: createBanner");
	public void hideBanner(bool hide) => Debug.Log("Ads: hideBanner " + hide);
}
