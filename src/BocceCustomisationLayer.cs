/*
 * Runs the bocce customisation screen. On enable it hides other layers, shows the 3D view and
 * resets every tab to the player's saved looks, and on disable it undoes this and deletes the
 * assembled bocce. GetCurrentBocceInfo totals the prices of unowned active looks across tabs and
 * turns their summed line length into an accuracy value. UpdateDisplay shows both on the save
 * button and the aim slider. Clicking or exiting saves straight away when nothing costs money, or
 * else opens a dialog to buy, visit the shop or reset. The left and right arrows forward to the
 * active tab's controller.
 */
using UnityEngine;
using System.Collections.Generic;

public class BocceCustomisationLayer : UILayer {
	public BocceAssembler bocceAssembler;
	public GameObject bocceCustomizationView;
	public BocceCustomisationCamera cam;
	public List<GameObject> hideLayers = new List<GameObject>();
	public List<CustomisationTabController> tabs = new List<CustomisationTabController>();


	public UITabController tabController;
	public UISprite saveButtonSprite;
	public UILabel saveButtonText;
	public UILabel saveButtonPrice;
	public Material shopBocceMaterial;
	public UISprite aimSlider;

	public GameObject shopLayer { get { return (NavigationManager.instance as MainNavigationManager).shop.gameObject; } }
	void Awake(){
		ResetBocce();
	}

	void OnEnable(){	
		foreach (GameObject go in hideLayers) {
			go.SetActive(false);
		}
		
		bocceCustomizationView.SetActive(true);
		bocceAssembler.gameObject.SetActive(true);
		ResetBocce();
		Ads.instance.hideBanner(true);
		UpdateDisplay ();
	}

	/// <summary>
	/// The affordability properties read the player's balances when called, so they reflect the
	/// balances at that moment.
	/// </summary>
	struct CurrentBocceInfo{
		public int coins;
		public int dollars;
		public float accuracy;
		public bool isCostingMoney { get { return coins > 0 || dollars > 0; } }
		public bool needsCoins { get { return GGPlayerSettings.instance.Model.coins < coins; } }
		public bool needsDollars { get { return GGPlayerSettings.instance.Model.giraffeDollars < dollars; } }
		/// <summary>
		/// This is also true when nothing costs anything, since zero is always covered.
		/// </summary>
		public bool isAffordable { get{
				return GGPlayerSettings.instance.Model.coins >= coins && GGPlayerSettings.instance.Model.giraffeDollars >=  dollars;
			} }
	}
	CurrentBocceInfo GetCurrentBocceInfo(){
		CurrentBocceInfo currentInfo = new CurrentBocceInfo ();

		float lineLength = 0;

		foreach (CustomisationTabController tab in tabs) {
			BocceModelConfig.ModelLook look = tab.GetActiveLook();

			// Owned looks add no cost but still count toward line length.
			if(look.isOwned == false){
				currentInfo.coins += look.coinPrice;
				currentInfo.dollars += look.dollarPrice;
			}
			
			lineLength += look.lineLength;
		}
		
		FloatRange difficulty = BocceModelConfig.instance.difficultyMultRange;
		// The line length's position within the difficulty range is clamped to 0..1 and mapped to
		// 0.1..0.9. For example, with a range of 1..3, a length of 2 gives 0.5, and a length of 4
		// clamps to 0.9. The 0.05 floor keeps a zero-width range from dividing by zero.
		currentInfo.accuracy = Mathf.Lerp(0.1f,0.9f,Mathf.Clamp01((lineLength-difficulty.min)/Mathf.Max(0.05f,difficulty.max-difficulty.min)));

		return currentInfo;
	}
	void UpdateDisplay(){			
		CurrentBocceInfo info = GetCurrentBocceInfo ();

		string priceText = string.Empty;
		// The dollar part comes first, followed by ", " and the coin part when both are owed.
		if (info.dollars > 0) {
			priceText += GGFormat.FormatPrice (info.dollars,false)+"(G$)";
		}

		if (info.coins > 0) {
			priceText += (info.dollars > 0 ? ", " : string.Empty) +GGFormat.FormatPrice (info.coins,false)+"(Coin)";
		}
		if (info.isCostingMoney) {
			UITools.ChangeText(saveButtonText,"Buy Now!");
		}else{
			UITools.ChangeText(saveButtonText,"Done");
		}
		UITools.ChangeText(saveButtonPrice,priceText);	

		aimSlider.fillAmount = info.accuracy;
		// The button turns red once either total exceeds the player's balance.
		saveButtonSprite.spriteName = info.isAffordable ? "btn-green" : "btn-red";
	}

	void OnDisable(){
		Ads.instance.hideBanner(false);
		if (bocceAssembler != null) {
			BocceModelConfig.instance.DeleteBocce(bocceAssembler);
			bocceAssembler.gameObject.SetActive(false);
		}
		cam.ResetCamPosition();
		
		foreach (GameObject go in hideLayers) {
			go.SetActive(true);
		}
		bocceCustomizationView.SetActive(false);
	}

	private void ResetBocce(){
		Debug.Log(tabs.Count);
		foreach (CustomisationTabController tab in tabs) {
			tab.Init();
		}
		UpdateDisplay ();
	}

	/// <summary>
	/// The button buys when any unowned look is selected, and otherwise saves and leaves.
	/// </summary>
	public void OnClick(){
		if (GetCurrentBocceInfo ().isCostingMoney) {
			OnBuyBocce();
		} else {
			SaveBocceAndExit();
		}
	}

	void SaveBocce(){
		foreach (CustomisationTabController tab in tabs) {
			tab.OnSaveBocce();
		}
	}

	void SaveBocceAndExit(){
		SaveBocce();
		NavigationManager.instance.Pop(false);
	}

	void OnBuyBocce(){
		CurrentBocceInfo  info = GetCurrentBocceInfo();
		string priceText = string.Empty;
		// Only the currencies the player is short of are listed in the shortfall message.
		if (info.needsCoins) {
			priceText += info.coins + "(Coin)";
		}

		if(info.needsDollars){
			priceText += (string.IsNullOrEmpty(priceText) ? string.Empty : " and ")+info.dollars+"(G$)";
		}

		if (info.needsCoins || info.needsDollars) {
			// Each dialog callback pops once before acting. Yes opens the shop and No reverts the
			// tabs to their saved looks.
			UIDialog.instance.ShowYesNo ("Not enough money!", "You need " + priceText + " to buy this Bocce Ball", "Shop", "Reset", delegate(bool success) 
			                             {
				NavigationManager.instance.Pop(false);
				if (success) {
					GoToShop ();
				}
				else {
					ResetBocce ();
				}
			});
		}
		else{
			if (info.coins > 0) {
				priceText += info.coins + "(Coin)";
			}
			if (info.dollars > 0) {
				priceText += (string.IsNullOrEmpty(priceText) ? string.Empty : " and ")+info.dollars+"(G$)";
			}
			UIDialog.instance.ShowYesNo ("Buy Bocce Ball?", "Buy this bocce ball for " + priceText + "?", "Buy", "Reset", delegate(bool success) 
			                             {
				NavigationManager.instance.Pop(false);
				if (success)
					BuyBocce (); else
					ResetBocce ();
			});
		}
	}
	void Exit(){		
		NavigationManager.instance.Pop(false);
	}
	
	/// <summary>
	/// Tabs are marked owned before SaveBocce runs, so the price labels refreshed during saving
	/// show "owned". Afterwards the totals are zero, so the button reads Done.
	/// </summary>
	void BuyBocce(){
		CurrentBocceInfo info = GetCurrentBocceInfo();
		GGPlayerSettings.instance.BuyItemCoins(info.coins);
		GGPlayerSettings.instance.BuyItemDollars(info.dollars);
		foreach (CustomisationTabController tab in tabs) {
			tab.OnBuyBocce();
		}
		
		SaveBocce ();
		UpdateDisplay();
	}

	void Update(){
		// isEntered and escActivatesPop are inherited from UILayer.
		if (isEntered && escActivatesPop && Input.GetKeyDown(KeyCode.Escape)) {
			OnExit();
		}
	}

	public void OnExit(){
		
		// Leaving with unpaid looks asks first. Declining reverts the tabs to their saved looks
		// and then pops again to leave.
		if (GetCurrentBocceInfo().isCostingMoney) {			
			UIDialog.instance.ShowYesNo ("You bocce ball will be lost!", "If you exit your bocce ball will be lost! Buy this bocce ball?", "Buy", "Exit", delegate(bool success) 
			                             {
				NavigationManager.instance.Pop(false);
				if (success) {
					// Need to pay for bocce
					BuyBocce ();
				}
				else {
					ResetBocce();
					Exit ();
				}
			});
		}
		else{
			SaveBocce ();
			NavigationManager.instance.Pop(false);
		}
	}
	
	/// <summary>
	/// Pops once, then either saves and exits with a second pop or just pops again.
	/// </summary>
	void OnSave(bool success){
		NavigationManager.instance.Pop(false);

		if (success) {
			SaveBocceAndExit ();
		} else {
			NavigationManager.instance.Pop(false);

		}
	} 
	
	void OnNotEnoughMoney(bool success){
		NavigationManager.instance.Pop(false);

		if (success) {
			NavigationManager.instance.Push (shopLayer,true);
		} else {
			NavigationManager.instance.Pop(false);
		}
	}

	void GoToShop(){
		CurrentBocceInfo info = GetCurrentBocceInfo ();
		// The dollars tab is chosen whenever any dollars are owed, even if coins are owed too.
		ShopLayer.TabEnum tab = ShopLayer.TabEnum.Coins;
		if (info.dollars > 0) {
			tab = ShopLayer.TabEnum.Dollars;
		}
		shopLayer.GetComponent<ShopLayer> ().ShowTab (tab);
		NavigationManager.instance.Push (shopLayer, true);
	}

	public void OnRight(){
		// Does nothing when the active tab has no layer or that layer has no
		// CustomisationTabController.
		GameObject tabLayer = tabController.GetLayerForTab (tabController.activeTab);
		if (tabLayer == null) {
			return;		
		}

		CustomisationTabController tab = tabLayer.GetComponent<CustomisationTabController> ();
		if (tab != null) {
			tab.OnClickRight();
			UpdateDisplay ();
		}
	}

	public void OnLeft(){		
		GameObject tabLayer = tabController.GetLayerForTab (tabController.activeTab);
		if (tabLayer == null) {
			return;		
		}
		
		CustomisationTabController tab = tabLayer.GetComponent<CustomisationTabController> ();
		if (tab != null) {
			tab.OnClickLeft();
			UpdateDisplay ();
		}
	}
	
	public void OnShowAimInfo(){
		UIDialog.instance.ShowOk ("Accuracy", "Accuracy affects how precise (accurate) the bocce ball is in game!", "Ok", null);
	}

	public void OnModelUpdated(){
		bocceAssembler.SetMaterial(shopBocceMaterial,true);

	}
}
