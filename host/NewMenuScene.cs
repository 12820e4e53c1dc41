// What the Unity scene "NewMenuScene" holds: the navigation manager and the NGUI-style screens, with their widgets and prefabs.
using System;
using System.Collections.Generic;
using Alretor;
using static SceneParts;
using UnityEngine;
using BallType = BocceShopConfig.BocceType;
using Show = BocceShopTab.ShowType;

/// <summary>
/// Builds NewMenuScene from code. Build creates each screen hidden except the top panel, wires the
/// screens to the MainNavigationManager and lists them in nav.objects. The static helpers build the
/// repeated parts: the dialog, the customisation screen, shop items, tabs, packs and ball widgets.
/// </summary>
public static class NewMenuScene
{
	public static void Build()
	{
		// Add and Obj come from SceneParts; with no parent these objects sit at the scene root.
		MainNavigationManager nav = Add<MainNavigationManager>("NavigationManager");
		Add<ScreenNavigation>("ScreenNavigation");

		GameObject top = Obj("TopPanel");
		top.AddComponent<TopPanel>();
		PlayerDisplay display = Add<PlayerDisplay>("PlayerDisplay", top);
		display.name = Label("PlayerName", display);
		display.flag = Add<UISprite>("Flag", display);
		display.levelLabel = Label("Level", display);
		display.levelNameLabel = Label("LevelName", display);

		// The single-player screen becomes nav.firstScreen. Its league tab sits 300 units to the
		// right inside the scroll view, and the League screen it opens is a separate root object,
		// listed on its own in nav.objects.
		GameObject single = Obj("SinglePlayer", null, false);
		SinglePlayerLayer singleLayer = single.AddComponent<SinglePlayerLayer>();
		singleLayer.scroll = Add<UIScrollView>("SinglePlayerScroll", single);
		UIWidget leagueTab = Add<UIWidget>("LeagueTab", singleLayer.scroll);
		leagueTab.transform.localPosition = new Vector3(300, 0, 0);
		singleLayer.leagueTab = leagueTab.transform;
		singleLayer.exclamationLeague = Add<UISprite>("LeagueExclamation", leagueTab);
		// LeagueButton and PassAndPlay both send their methods to the single-player screen.
		Click("LeagueButton", leagueTab, single, "OnLeague");
		Click("PassAndPlay", single, single, "StartPassAndPlay");
		FBLikeButton like = Add<FBLikeButton>("FBLike", single);
		like.ballText = Label("LikeReward", like);
		singleLayer.league = Obj("League", null, false);
		singleLayer.league.AddComponent<UILayer>();
		Label("LeagueTitle", singleLayer.league, "League");

		GameObject shop = Obj("Shop", null, false);
		shop.AddComponent<UILayer>();
		// BocceShop and ShopLayer share the one UITabController on the shop object, and all five
		// tabs are added to it in this order: three ball tabs, then coins and dollars.
		BocceShop bocceShop = shop.AddComponent<BocceShop>();
		ShopLayer shopLayer = shop.AddComponent<ShopLayer>();
		UITabController shopTabs = shop.AddComponent<UITabController>();
		bocceShop.uiTabController = shopTabs;
		shopLayer.tabController = shopTabs;
		// One item prefab serves all three ball tabs. The Owned tab lists owned balls of both
		// types, and each of the other two lists unowned balls of one type.
		BocceShopItem prefab = ShopItemPrefab();
		ShopTab("Owned", shopTabs, bocceShop, prefab, Show.OnlyShowOwned, BallType.Standard, BallType.Pro);
		ShopTab("Standard", shopTabs, bocceShop, prefab, Show.OnlyShowNotOwned, BallType.Standard);
		ShopTab("Pro", shopTabs, bocceShop, prefab, Show.OnlyShowNotOwned, BallType.Pro);
		// Only these two tabs are stored on ShopLayer.
		shopLayer.coinsTab = Tab("Coins", shopTabs, Packs("ShopCoins", shop, "Coin packs"));
		shopLayer.dollarsTab = Tab("Dollars", shopTabs, Packs("ShopDollars", shop, "G$ packs"));
		nav.shop = shopLayer;

		// Customisation returns the layer object. The separate view object it also builds is
		// reached through the layer and is not listed in nav.objects.
		GameObject custom = Customisation();

		GameObject daily = Obj("DailyPrize", null, false);
		DailyPrizeWithImage prize = daily.AddComponent<DailyPrizeWithImage>();
		prize.prizeLabel = Label("PrizeLabel", daily);
		prize.particle = Add<Particle2D>("PrizeParticles", daily);
		prize.inAnimation = Add<UIAnimationElement>("PrizeIn", daily);
		prize.outAnimation = Add<UIAnimationElement>("PrizeOut", daily);

		GameObject tournaments = Obj("Tournaments", null, false);
		tournaments.AddComponent<UILayer>();
		TournamenSelectLayer tournamentList = tournaments.AddComponent<TournamenSelectLayer>();
		tournamentList.view = Add<UIScrollView>("TournamentScroll", tournaments);
		// The tournament table sits inside the scroll view and is moved 120 down; its first entry
		// is the Tournament1 widget.
		tournamentList.table = Add<UITable>("TournamentTable", tournamentList.view);
		tournamentList.firstObject = Add<UIWidget>("Tournament1", tournamentList.table).transform;
		tournamentList.table.transform.localPosition = new Vector3(0, -120, 0);

		GameObject players = Obj("PlayerInfo", null, false);
		players.AddComponent<UILayer>();
		PlayerInfoSelectLayer playerList = players.AddComponent<PlayerInfoSelectLayer>();
		playerList.view = Add<UIScrollView>("PlayerInfoScroll", players);
		playerList.topItem = Add<UIWidget>("PlayerInfoTop", playerList.view);
		playerList.topItem.transform.localPosition = new Vector3(0, -200, 0);

		GameObject purchase = Obj("PurchaseDialog", null, false);
		DisplayPurchaseDialog purchaseDialog = purchase.AddComponent<DisplayPurchaseDialog>();
		Label("PurchaseTitle", purchase, "New bocce ball!");
		purchaseDialog.inAnimation = Add<UIAnimationElement>("PurchaseIn", purchase);
		purchaseDialog.outAnimation = Add<UIAnimationElement>("PurchaseOut", purchase);
		// The purchase dialog's delay is set to 1. Its ball is a UIBocceBall widget from Ball
		// below, not a physics ball.
		purchaseDialog.delay = 1;
		purchaseDialog.bocceBall = Ball("PurchasedBall", purchase);

		GameObject currency = Obj("CurrencyPurchase", null, false);
		currency.AddComponent<UILayer>();
		CurrencyPurchaseLayer currencyLayer = currency.AddComponent<CurrencyPurchaseLayer>();
		currencyLayer.coinPacks = Packs("CoinPacks", currency, "Coin packs");
		currencyLayer.dollarPacks = Packs("DollarPacks", currency, "G$ packs");

		// The menu's dialog is built at the scene root, and the multiplayer screen likewise, with
		// a null parent.
		UIDialog dialog = BuildDialog(null);
		nav.multiplayer = NewMenuSceneNetwork.Build(null);

		// The list order is the order in which the screens are handed to the navigation manager;
		// single appears both as firstScreen and in the list.
		nav.firstScreen = single;
		nav.objects = new List<GameObject> { top, single, singleLayer.league, shop, custom, daily, tournaments, players,
			purchase, currency, dialog.gameObject, nav.multiplayer };
	}

	/// <summary>
	/// The modal dialog: title, text and the "Yes", "No" and "Ok" buttons (their labels show the button texts).
	/// </summary>
	public static UIDialog BuildDialog(Transform parent = null)
	{
		// The dialog starts hidden. Yes, No and Ok are each a click that sends its method to the
		// dialog object and also carries the UILabel stored for that button.
		GameObject go = Obj("Dialog", parent, false);
		UIDialog dialog = go.AddComponent<UIDialog>();
		dialog.titleLabel = Label("DialogTitle", go);
		dialog.textLabel = Label("DialogText", go);
		dialog.yesLabel = Click("Yes", go, go, "OnYes").gameObject.AddComponent<UILabel>();
		dialog.noLabel = Click("No", go, go, "OnNo").gameObject.AddComponent<UILabel>();
		dialog.okLabel = Click("Ok", go, go, "OnOk").gameObject.AddComponent<UILabel>();
		return dialog;
	}

	/// <summary>
	/// Builds two objects: a hidden 3D view holding the ball, its assembler and the customisation
	/// camera, and the hidden layer with one tab per BoccePropertyType. Each property type gets a
	/// camera spot and a ball spot in the view, registered together as one display position. It
	/// also gets a tab part with coin, dollar and message sprites and labels.
	/// </summary>
	static GameObject Customisation()
	{
		GameObject view = Obj("CustomisationView", null, false);
		BocceAssembler assembler = Add<BocceAssembler>("ShopBocce", view);
		assembler.gameObject.AddComponent<Renderer>();
		BocceCustomisationCamera cam = Add<BocceCustomisationCamera>("CustomisationCamera", view);
		cam.bocceHolder = assembler.transform;

		GameObject go = Obj("Customisation", null, false);
		BocceCustomisationLayer layer = go.AddComponent<BocceCustomisationLayer>();
		layer.bocceAssembler = assembler;
		layer.shopBocceMaterial = new Material();
		layer.bocceCustomizationView = view;
		layer.cam = cam;
		layer.tabController = go.AddComponent<UITabController>();
		foreach (BoccePropertyType type in Enum.GetValues(typeof(BoccePropertyType))) {
			Transform at = Obj("Cam" + type, view).transform;
			// Every camera spot gets the same world position (0, 1.5, -3), while the ball spot
			// stays at its default.
			at.position = new Vector3(0, 1.5f, -3);
			Transform ball = Obj("Ball" + type, view).transform;
			// The ball spot serves as both the look-at and the ball transform.
			cam.camTransforms.Add(new BocceCustomisationCamera.BocceDisplayPositions { type = type, camTransform = at, lookAtTransform = ball, bocceTransform = ball });

			GameObject part = Obj("Part" + type, go, false);
			CustomisationTabController tab = part.AddComponent<CustomisationTabController>();
			tab.cam = cam;
			tab.modelType = type;
			tab.bocceAssembler = assembler;
			tab.customisationLayer = layer;
			tab.coinsSprite = Add<UISprite>("CoinPrice", part);
			tab.coinsLabel = Label("CoinPriceLabel", tab.coinsSprite);
			tab.dollarsSprite = Add<UISprite>("DollarPrice", part);
			tab.dollarsLabel = Label("DollarPriceLabel", tab.dollarsSprite);
			tab.msgSprite = Add<UISprite>("Message", part);
			tab.msgLabel = Label("MessageLabel", tab.msgSprite);
			layer.tabs.Add(tab);
			// Tab adds each part to the layer's tab controller in enum order: BocceBall, Pattern,
			// Ring.
			Tab(type.ToString(), layer.tabController, part);
		}
		Click("Left", go, go, "OnLeft");
		Click("Right", go, go, "OnRight");
		Click("Exit", go, go, "OnExit");
		Click("AimInfo", go, go, "OnShowAimInfo");
		layer.aimSlider = Add<UISprite>("AimSlider", go);
		// The save button: "Done", or "Buy Now!" with the price of the unowned looks.
		layer.saveButtonSprite = Click("Done", go, go, "OnClick").gameObject.AddComponent<UISprite>();
		layer.saveButtonText = Label("SaveText", layer.saveButtonSprite);
		layer.saveButtonPrice = Label("SavePrice", layer.saveButtonSprite);
		return go;
	}

	/// <summary>
	/// Built without a parent and made into a prefab, and the prefab's BocceShopItem is what gets
	/// returned.
	/// </summary>
	static BocceShopItem ShopItemPrefab()
	{
		GameObject go = Obj("ShopItem");
		go.AddComponent<UIWidget>().height = 160;
		BocceShopItem item = go.AddComponent<BocceShopItem>();
		item.priceGameObject = Obj("Price", go);
		item.priceLabel = Label("PriceLabel", item.priceGameObject);
		item.buttonSprite = Add<UISprite>("Button", go);
		item.buttonLabel = Label("ButtonLabel", item.buttonSprite);
		// The button's sprite switches by style name: green for Button.Affirmative, blue for
		// Normal and grey for Disabled.
		UIStyledItem styled = item.buttonSprite.gameObject.AddComponent<UIStyledItem>();
		styled.styles.Add(new UIStyledItem.Style { name = "Button.Affirmative", spriteName = "btn-green" });
		styled.styles.Add(new UIStyledItem.Style { name = "Button.Normal", spriteName = "btn-blue" });
		styled.styles.Add(new UIStyledItem.Style { name = "Button.Disabled", spriteName = "btn-grey" });
		item.lockedLabel = Label("LockedLabel", go);
		GameObject button = item.buttonSprite.gameObject, locked = item.lockedLabel.gameObject;
		// Owned and not owned use the same set (button shown, locked label hidden); only locked
		// inverts it.
		item.ownedStyle = new UIStyledItem.StyleSet { show = { button }, hide = { locked } };
		item.notOwnedStyle = new UIStyledItem.StyleSet { show = { button }, hide = { locked } };
		item.locked = new UIStyledItem.StyleSet { show = { locked }, hide = { button } };
		item.bocceBall = Ball("Ball", go);
		// Each performance category gets one fill sprite and one label; the label shows the
		// category's name and sits under its fill.
		foreach (BocceShopConfig.PerformanceCategory category in Enum.GetValues(typeof(BocceShopConfig.PerformanceCategory))) {
			UISprite fill = Add<UISprite>(category + "Fill", go);
			item.categories.Add(new BocceShopItem.PerformanceCategoryConfig { category = category, fillSprite = fill, label = Label(category + "Label", fill, category.ToString()) });
		}
		return Engine.MakePrefab(go).GetComponent<BocceShopItem>();
	}

	/// <summary>
	/// Each ball tab is a hidden &lt;name&gt;Balls layer holding a scroll view with a table inside
	/// it. The types array can name more than one ball type, as the Owned tab does.
	/// </summary>
	static void ShopTab(string name, UITabController tabs, BocceShop shop, BocceShopItem prefab, Show show, params BallType[] types)
	{
		GameObject layer = Obj(name + "Balls", tabs, false);
		BocceShopTab tab = layer.AddComponent<BocceShopTab>();
		tab.shop = shop;
		tab.shopItemPrefab = prefab;
		tab.showType = show;
		tab.types.AddRange(types);
		tab.scroll = Add<UIScrollView>(name + "Scroll", layer);
		tab.table = Add<UITable>(name + "Table", tab.scroll);
		Tab(name, tabs, layer);
	}

	/// <summary>
	/// The UITab is a child of the controller's object and points back at the controller, and it is
	/// also appended to controller.tabs.
	/// </summary>
	static UITab Tab(string name, UITabController controller, GameObject layer)
	{
		UITab tab = Add<UITab>(name + "Tab", controller);
		tab.controller = controller;
		tab.layer = layer;
		controller.tabs.Add(tab);
		return tab;
	}

	/// <summary>
	/// A hidden group with one label carrying the given text.
	/// </summary>
	static GameObject Packs(string name, UnityEngine.Object parent, string text)
	{
		GameObject go = Obj(name, parent, false);
		Label(name + "Label", go, text);
		return go;
	}

	/// <summary>
	/// A UI ball widget, not a physics ball: its sprite prefab is a child sprite named
	/// &lt;name&gt;Layer, and its shadow scale is 0.8 by 0.3.
	/// </summary>
	static UIBocceBall Ball(string name, UnityEngine.Object parent)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<UISprite>();
		UIBocceBall ball = go.AddComponent<UIBocceBall>();
		ball.spritePrefab = Add<UISprite>(name + "Layer", go);
		ball.shadowScale = new Vector3(0.8f, 0.3f, 1);
		return ball;
	}
}
