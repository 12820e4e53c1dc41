using System.Linq;
using System.Net.NetworkInformation;
using UnityEngine;

/// <summary>Store pages, rating and the like page, opened through Application.OpenURL.</summary>
public class GGSupportMenu {
	const string appPackage = "com.example.bocce";
	const string likePageUrl = "https://social.example.com/com.example.bocce";

	public static readonly GGSupportMenu instance = new GGSupportMenu();

	public void OpenStoreUrl(string package, string provider) {
		Application.OpenURL(provider + package);
	}

	public void showRateApp(string provider) {
		OpenStoreUrl(appPackage, provider);
	}

	/// <summary>The first like gives CoinsForLike coins and marks the page liked.</summary>
	public void showFacebookLike() {
		Application.OpenURL(likePageUrl);
		GGPlayerSettings player = GGPlayerSettings.instance;
		if (!player.Model.playerLikedFacebookPage) {
			player.Model.playerLikedFacebookPage = true;
			player.walletManager.AddCurrency(CurrencyType.coins, player.CoinsForLike());
		}
	}

	/// <summary>Loopback counts: the game's servers stand on this machine.</summary>
	public bool isNetworkConnected() {
		return NetworkInterface.GetAllNetworkInterfaces().Any(n =>
			n.OperationalStatus == OperationalStatus.Up || n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
	}
}

public class GGScreenMetrics {
	public static readonly GGScreenMetrics instance = new GGScreenMetrics();

	public float YDPI { get { return Screen.dpi; } }
}

public static class InputControl {
	public static bool mouseButton { get { return Input.GetMouseButton(0); } }
}
