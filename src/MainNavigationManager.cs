using UnityEngine;

public class MainNavigationManager : NavigationManager {

	public class InitParams {
		public bool multiplayerPush;
	}

	static InitParams initParameters = new InitParams();
	public static InitParams InitParameters { get { return initParameters; } }

	public ShopLayer shop;
	public GameObject multiplayer;

	protected override void Start() {
		base.Start();
		// Coming back from a multiplayer match opens the multiplayer screen again, once.
		if (InitParameters.multiplayerPush) {
			InitParameters.multiplayerPush = false;
			Push(multiplayer, true);
		}
	}
}
