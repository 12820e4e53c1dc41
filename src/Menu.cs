/*
 * Drives the main menu scene. It builds every menu layer once, wires up their events, and moves
 * between them with a horizontal slide, while a stack records the way back. SetActiveLayer is the
 * single entry point for showing a layer. Forward moves push the current layer, and GoBack pops
 * it, so Escape and each back button unwind the same stack. One shared DialogLayer serves every
 * prompt, and the integer tag written just before it is shown decides what Yes does. Choices made
 * along the way collect in a MatchParameters value, which is stored in MatchController before the
 * match scene loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu : MonoBehaviour {
	/// <summary>
	/// These values are stored in dialogLayer.tag, and onDialogDone compares against them to pick
	/// the action for Yes.
	/// </summary>
	private static int ExitDialogTag = 1;
	private static int BuyDialogTag = 2;
	private static int NoMoneyDialogTag = 3;
    private static int TipDialog = 4;
	private static int BuyProVersionDialog = 5;
	private static int BuyProDifficulty = 6;

	private UIToolkit sprites;
	private UIToolkit sprites2;
	private UIToolkit fonts;
	private MainMenuLayer mainMenuLayer;
	private SelectCountryLayer selectCountry;
	private SelectCountryLayer selectOpponent;
	private DifficultySelectLayer difficultyLayer;
	private RateAppLayer rateAppLayer;
	private LeagueLayer leagueLayer;
	private LayerBase activeLayer;
	private DialogLayer dialogLayer;
	private int tournamentType;
	private TournamentSelectLayer tournamentSelectLayer;
	private MatchController.MatchParameters parameters;
	/// <summary>
	/// Holds the layers left by forward moves, with the most recent on top. GoBack pops from here.
	/// </summary>
	private Stack<LayerBase> history = new Stack<LayerBase>();
	/// <summary>
	/// Stays true for the whole slide. While it is set, SetActiveLayer ignores requests and GoBack
	/// leaves the history untouched.
	/// </summary>
	private bool inAnimation = false;
	/// <summary>
	/// This is the loop condition for DoAnimateHand. Clearing it stops the hand only after its
	/// current two-second cycle.
	/// </summary>
	private bool animateHand = false;
	
	public UIToolkit ads;
	/// <summary>
	/// It is never assigned, so it keeps the default 0, which still differs from the tags 1 to 6
	/// above.
	/// </summary>
	private static int LikeDialogTag;
	private UIText futura14;
    private UIText futura19;

	private void Awake() {
        // WaitForSeconds in ChangeLayerAnim and DoAnimateHand counts scaled time, so slides and
        // the hand only advance while timeScale is above zero.
        Time.timeScale = 1;

		GGPlayerSettings player = GGPlayerSettings.instance;

	    Debug.Log("Creating android banner");
        Ads.instance.createBanner();
        
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
        GameNetwork.instance.authenticate();
    }

	/// <summary>
	/// Shows the tutorial overlay and starts the hand loop when show is true. Hiding only clears
	/// the flag, and the running coroutine exits at its next loop check.
	/// </summary>
	private void showTutorial(bool show) {
		mainMenuLayer.showTutorial(show);
		animateHand = show;
		if(show) {
			StartCoroutine("DoAnimateHand");
		}
	}

	private void Start() {
		sprites = GameObject.Find("UIToolkit-Sprites").GetComponent<UIToolkit>();
		sprites2 = GameObject.Find("UIToolkit-Sprites2").GetComponent<UIToolkit>();
		fonts = GameObject.Find("UIToolkit-Fonts").GetComponent<UIToolkit>();
		futura14 = new UIText(fonts, "futura-14", "futura-14.png");
        futura19 = new UIText(fonts, "futura-19", "futura-19.png");
		
		parameters = new MatchController.MatchParameters();

		CreateMainMenuLayer();
		GGPlayerSettings player = GGPlayerSettings.instance;
		// Runs on first launch only. The flag is saved before the tutorial appears, so the
		// tutorial is shown once.
		if(player.Model.shownMainMenuTutorial == false) {
			player.Model.shownMainMenuTutorial = true;
			player.Save();

			showTutorial(true);
			ConfigBase config = ConfigBase.instance;
		    // The promotion tip opens as a dialog over the main menu, so the main menu is pushed
		    // to history. Its tag falls into the default branch of onDialogDone, which goes back.
		    if(config.isPromotedUser == true && !string.IsNullOrEmpty(config.promotionMessage))
		        ShowTipDialog(config.promotionMessage);
		}
		Ads.instance.hideBanner(false);

	    Analytics.instance.ReportScreen("Main");
	}
	
	/// <summary>
	/// With an empty history this targets mainMenuLayer. If that is already active, SetActiveLayer
	/// does nothing. During a slide it does nothing either, so no history entry is lost.
	/// </summary>
	private void GoBack() {
		LayerBase newActiveLayer = mainMenuLayer;
		
		if (history.Count > 0 && !inAnimation) {
			newActiveLayer = history.Pop();

			Debug.Log("Remove layer from queue " + history.Count );
		}
		
		SetActiveLayer(newActiveLayer, true);
	}
	
	/// <summary>
	/// Makes layer the visible one, dropping requests for the current layer or during a slide. The
	/// very first call, with activeLayer null, just unhides the layer, with no slide and no history
	/// entry. Later calls run onExit on the old layer, push it unless isBack, and start the slide.
	/// onEnter and activeLayer change at once, before the slide completes.
	/// </summary>
	private void SetActiveLayer(LayerBase layer, bool isBack) {
		if (layer == activeLayer || inAnimation) {
			return;
		}
		
		if (activeLayer == null) {
			layer.hidden = false;
		}
		else {
			activeLayer.onExit();

			if (!isBack) {
				Debug.Log("Add layer to queue " + history.Count );
				history.Push(activeLayer);
			}
			
			StartCoroutine(ChangeLayerAnim(activeLayer, layer, isBack));
		}
		
		
		layer.onEnter();
		
		activeLayer = layer;
	}
	
	/// <summary>
	/// Slides the new layer in from one screen edge while the old one leaves by the other edge over
	/// 0.25 s, then hides the old one. Going forward, the new layer enters from the right and the
	/// old one leaves to the left; going back reverses both.
	/// </summary>
	private IEnumerator ChangeLayerAnim(LayerBase oldActiveLayer, LayerBase newActiveLayer, bool isBack) {
		inAnimation = true;
		
		// Waits one frame before moving anything. inAnimation is already set, so layer changes
		// during that frame are ignored.
		yield return null;
		
		float duration = 0.25f;
		
		Vector3 newLayerStartPos = new Vector3(0, 0, newActiveLayer.localPosition.z);
		Vector3 newLayerEndPos = new Vector3(0, 0, newActiveLayer.localPosition.z);
		
		newActiveLayer.hidden = false;
		
		if (isBack) {
			newLayerStartPos.x = -Screen.width;
		}
		else {
			newLayerStartPos.x = Screen.width;
		}
		
		//animate using a different animation type
		newActiveLayer.fromTo(duration, UIAnimationProperty.Position, newLayerStartPos, newLayerEndPos, Easing.Linear.easeOut);
		// The old layer's target mirrors the new layer's start. With Screen.width 800 going
		// forward, the new layer runs from x 800 to 0 and the old one to x -800.
		oldActiveLayer.fromTo(duration, UIAnimationProperty.Position, oldActiveLayer.localPosition, new Vector3(-newLayerStartPos.x, 0, oldActiveLayer.localPosition.z), Easing.Linear.easeOut);
		
		//wait for the animation to finish
		yield return new WaitForSeconds(duration);
		
		// The old layer is hidden only after the wait, so it stays drawn while it slides off
		// screen.
		oldActiveLayer.hidden = true;
		
		inAnimation = false;
	}

	private void CreateMainMenuLayer() {
		UISprite background = sprites2.addSprite("menu-background.png", 0, 0, 6);
		Vector3 bckg_scale = background.scale;
		// Stretches the background to cover the screen but never shrinks it. A 1920-wide screen
		// over a 960-wide image gives x scale 2, while a 640-wide screen keeps 1.
		bckg_scale.x = Mathf.Max(Screen.width / background.width, 1);
		bckg_scale.y = Mathf.Max(Screen.height / background.height, 1);
		background.scale = bckg_scale;
		
		mainMenuLayer = new MainMenuLayer();
		mainMenuLayer.Init(sprites, sprites2, fonts, this.ads);
		mainMenuLayer.hidden = true;
		
		selectCountry = new SelectCountryLayer();
		selectCountry.Init(sprites, sprites2, "select-country-label.png");
		selectCountry.hidden = true;
		
		selectOpponent = new SelectCountryLayer();
		selectOpponent.Init(sprites, sprites2, "select-opponent-label.png");
		selectOpponent.hidden = true;
		
		difficultyLayer = new DifficultySelectLayer();
		difficultyLayer.Init(sprites, sprites2, futura14);
		difficultyLayer.hidden = true;
		
		rateAppLayer = new RateAppLayer();
		rateAppLayer.Init(fonts, sprites);
		rateAppLayer.hidden = true;

		dialogLayer = new DialogLayer();
		// This is the single dialog instance for every prompt. Each Show method and the difficulty
		// handler reset tag, text and style before showing it.
		dialogLayer.Init(fonts, sprites, null, DialogLayer.Style.YesNo);
		dialogLayer.SetText("Exit App?");
		dialogLayer.hidden = true;
		
		tournamentSelectLayer = new TournamentSelectLayer();
		tournamentSelectLayer.Init(fonts, sprites, sprites2, futura14, futura19);
		tournamentSelectLayer.hidden = true;		
		
		tournamentSelectLayer.onBack += delegate() {
			GoBack();
		};
		
		// An owned tournament goes straight to country selection, with its type remembered for
		// onCountrySelected. An unowned one opens the purchase or upgrade prompt instead.
		tournamentSelectLayer.onTournamentSelected += delegate(int tournamentType) {
			if (PlayerInventory.instance.isTournamentOwned(tournamentType)) {
				this.tournamentType = tournamentType;
				this.parameters.gameMode = MatchController.GameMode.GameModeTournament;
				SetActiveLayer(selectCountry, false);
			}
			else {
				ShowTournamentDialog(tournamentType);
			}
		};
		
		// Yes runs the action chosen by the tag and then returns to the previous layer, while No
		// just goes back. The exit tag quits without going back.
		dialogLayer.onDialogDone += delegate(bool success) {
			if (success) {
				if(dialogLayer.tag == ExitDialogTag) {
					Debug.Log("Quit");
					Application.Quit();
				}
				else if(dialogLayer.tag == BuyProVersionDialog) {
					GGSupportMenu.instance.OpenStoreUrl(ConfigBase.instance.proVersionPackage, ConfigBase.instance.rateProvider);
					GoBack();
				}
				else if(dialogLayer.tag == LikeDialogTag) {
					Debug.Log("Like");
					GGSupportMenu.instance.showFacebookLike();
					if(GGSupportMenu.instance.isNetworkConnected())
						mainMenuLayer.hideLikeReward(true);					
					GoBack();
				}
				else if(dialogLayer.tag == BuyDialogTag) {
					// data holds the tournament type set by ShowTournamentDialog, and
					// BuyTournament checks the coins again before buying.
					BuyTournament(dialogLayer.data);
					GoBack();
				}
				else if(dialogLayer.tag == BuyProDifficulty) {
					GGSupportMenu.instance.OpenStoreUrl(ConfigBase.instance.proVersionPackage, ConfigBase.instance.rateProvider);
					GoBack();
				}
				else {
					GoBack();
				}
			}
			else {
				GoBack();
			}
		};
		
        leagueLayer = new LeagueLayer();

        // leagueLayer is initialised here only when a league already exists. Otherwise the country
        // handler initialises it right after creating the league.
        if (LeagueController.instance.isLeagueInProgress())
        {
            leagueLayer.Init(sprites, sprites2, fonts);
        }
		leagueLayer.hidden = true;

        mainMenuLayer.onGameCenter += delegate() {
            GameNetwork.instance.showLeaderboard();
        };

		rateAppLayer.onDialogDone += delegate(bool a) {
			GoBack();
		};

     	mainMenuLayer.onArcade += delegate() {
            showTutorial(false);
			parameters.gameMode = MatchController.GameMode.GameModeArcade;
			SetActiveLayer(difficultyLayer, false);
        };

		mainMenuLayer.onPassToPlay += delegate() {
            showTutorial(false);
			parameters.gameMode = MatchController.GameMode.GameModePassToPlay;
			SetActiveLayer(selectCountry, false);
        };
		
		mainMenuLayer.onLeague += delegate() {
			parameters.gameMode = MatchController.GameMode.GameModeLeague;
            showTutorial(false);

			// Without a running league, the user first picks a flag, and that pick creates the
			// league.
			if (!LeagueController.instance.isLeagueInProgress()) {
				SetActiveLayer(selectCountry, false);
			} 
            else {
				SetActiveLayer(leagueLayer, false);
			}
		};
		
		mainMenuLayer.onRate += delegate() {
            if(ConfigBase.instance.canUseRate == false)
                return;
			Debug.Log("On rate");
            rateAppLayer.SetText(rateAppLayer.RandomRateText());
			SetActiveLayer(rateAppLayer, false);
        };
		
		mainMenuLayer.onLike += delegate() {
			ShowLikeDialog();
        };
		
		mainMenuLayer.onTournament += delegate() {
            SetActiveLayer(tournamentSelectLayer, false);
        };

		difficultyLayer.onBack += delegate() {
            GoBack();
		};

		// Noob is always accepted. Any other level opens the pro-upgrade prompt when a pro build
		// is available and this build is not it; otherwise the level is accepted.
		difficultyLayer.onDifficultySelect += delegate(PlayerInventory.Item item) {
			if(item == PlayerInventory.Item.Noob) {
				parameters.difficulty = item;
				SetActiveLayer(selectCountry, false);
			}
			else {
				if(!ConfigBase.instance.isProVersion
					&& ConfigBase.instance.isProVersionAvailable) {
					dialogLayer.tag = BuyProDifficulty;
					dialogLayer.SetText("Upgrade to Pro? No Ads, All Tournaments, No Waiting, All Difficulties!");
					dialogLayer.SetStyle(DialogLayer.Style.YesNo);
					SetActiveLayer(dialogLayer, false);
				}
				else {
					parameters.difficulty = item;
					SetActiveLayer(selectCountry, false);
				}
			}
        };
		
		selectCountry.onBack += delegate() {
			Debug.Log("On back");
			GoBack();
		};
		
		// tag is the flag index from SelectCountryLayer, and its use depends on the mode chosen
		// earlier. Tournament and league create their content and leave this flow. Arcade and
		// pass-to-play store player one's flag and continue to the opponent picker.
		selectCountry.onCountrySelected += delegate(int tag) {
			if (parameters.gameMode == MatchController.GameMode.GameModeTournament) {
				TournamentController.instance.CreateTournament(tournamentType, tag);

                Debug.Log("Tournament " + tournamentType);
                Application.LoadLevel("TournamentScene");
			}
			else if (parameters.gameMode == MatchController.GameMode.GameModeArcade) {
				parameters.player1Flag = tag;
				
				SetActiveLayer(selectOpponent, false);
			}
			else if (parameters.gameMode == MatchController.GameMode.GameModeLeague) {
				// During a slide the layer change would be ignored, so the flag is too.
				if (inAnimation) return;
				LeagueController.instance.CreateLeagueWithFlag(tag);
				leagueLayer.Init(sprites, sprites2, fonts);
				leagueLayer.hidden = true;
				
				SetActiveLayer(leagueLayer, false);

				// Removes the country picker that the move to the league layer just pushed. Back
				// from the league layer then skips the picker and returns to the layer before it,
				// the main menu when entered from there.
				history.Pop();
			}
			else {
				parameters.player1Flag = tag;
				
				SetActiveLayer(selectOpponent, false);
			}
		};

		selectOpponent.onBack += delegate() {
			GoBack();
		};
		
		selectOpponent.onCountrySelected += delegate(int tag) {
			parameters.player2Flag = tag;
			// Stores the collected choices in MatchController's static field before the match
			// scene loads.
			MatchController.InitParameters = parameters;

			if (MatchController.InitParameters.gameMode == MatchController.GameMode.GameModePassToPlay)
				Analytics.instance.PassAndPlayGameStart();

			Application.LoadLevel("MatchScene");
		};

        leagueLayer.onBack += delegate() {
            GoBack();
        };

		SetActiveLayer(mainMenuLayer, false);
	}

    void OnApplicationPause(bool paused)
    {
		Debug.Log("Pozvala se blalalal");
        // On resume, the rate prompt opens over whichever layer is active, whenever
        // GGPlayerSettings allows it.
        if(!paused && GGPlayerSettings.instance.CanUseRate())
        {
            SetActiveLayer(rateAppLayer, false);
        }
    }
	
	/// <summary>
	/// Runs every physics step. The league badge is switched on while a next match is active and is
	/// not cleared here. The tournament badge follows canPlayerBuyTournament on every step.
	/// </summary>
	void FixedUpdate() {
		LeagueController controller = LeagueController.instance;
		
		if (mainMenuLayer != null) {
			if (controller.isNextMatchActive()) {
				mainMenuLayer.showLeagueExclamationBadge(true);
            }
            mainMenuLayer.showTournamentExclamationBadge(PlayerInventory.instance.canPlayerBuyTournament());
		}

		if (leagueLayer != null) {
			leagueLayer.Update();
		}
	}

	/// <summary>
	/// Spends coins only when they cover the price. For example, 500 coins and a price of 300 buy
	/// the tournament and save 200 coins; otherwise nothing changes.
	/// </summary>
	private void BuyTournament(int tournamentType) 
	{
		GGPlayerSettings player = GGPlayerSettings.instance;
		PlayerInventory inventory = PlayerInventory.instance;
			
		int money = player.Model.coins;
		int price = inventory.priceForTournament(tournamentType);
		if (price <= money) {
			inventory.buyTournament(tournamentType);
			player.Model.coins -= price;
			player.Save();
		}
	}

	/// <summary>
	/// Chooses the prompt from the coin count and the pro configuration. Without a pro build,
	/// enough coins gives a Yes/No purchase that carries the type in data, and too few coins gives
	/// an Ok notice. With a pro build that is not this one, it offers the upgrade.
	/// </summary>
	private void ShowTournamentDialog(int tournamentType) 
	{
		GGPlayerSettings player = GGPlayerSettings.instance;
		PlayerInventory inventory = PlayerInventory.instance;
		
		int money = player.Model.coins;
		int price = inventory.priceForTournament(tournamentType);

        if (!ConfigBase.instance.isProVersionAvailable) {
			if (price <= money) {
	            dialogLayer.tag = BuyDialogTag;
	            dialogLayer.data = tournamentType;
				dialogLayer.SetText("Buy " + inventory.tournamentName(tournamentType) + " for " + price + " coins?");
				dialogLayer.SetStyle(DialogLayer.Style.YesNo);
			}
			else {
	            dialogLayer.tag = NoMoneyDialogTag;
				dialogLayer.SetText("Not enough coins! Play more matches to earn coins. You can also like our facebook page.");
				dialogLayer.SetStyle(DialogLayer.Style.Ok);
			}
		}
		else if (ConfigBase.instance.isProVersionAvailable && !ConfigBase.instance.isProVersion) {
            dialogLayer.tag = BuyProVersionDialog;
			dialogLayer.SetText("Upgrade to Pro? No Ads, All Tournaments, No Waiting, All Difficulties!");
			dialogLayer.SetStyle(DialogLayer.Style.YesNo);
		}

       	SetActiveLayer(dialogLayer, false);
	}

	private void ShowExitDialog() {
        dialogLayer.tag = ExitDialogTag;
		dialogLayer.SetText("Exit App?");
		dialogLayer.SetStyle(DialogLayer.Style.YesNo);
				
		SetActiveLayer(dialogLayer, false);
	}

    private void ShowTipDialog(string message) {
        dialogLayer.tag = TipDialog;
		dialogLayer.SetText(message);
		dialogLayer.SetStyle(DialogLayer.Style.Ok);
				
		SetActiveLayer(dialogLayer, false);
    }

	private void ShowLikeDialog() {
        dialogLayer.tag = LikeDialogTag;
		dialogLayer.SetText("Like Our Facebook page and win Free coins. We post all our Free games and updates there!");
		dialogLayer.SetStyle(DialogLayer.Style.YesNo);
				
		SetActiveLayer(dialogLayer, false);
	}

	/// <summary>
	/// Escape unwinds history, and at the root it asks whether to exit.
	/// </summary>
	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if(history.Count > 0) {
                GoBack();
			}
			else {
				ShowExitDialog();
			}
		}
	}

	/// <summary>
	/// Moves the tutorial hand 20 units right and down over one second and back over the next. It
	/// repeats from the position read at the start until animateHand is false.
	/// </summary>
	IEnumerator DoAnimateHand()
	{
		Vector3 handPos = mainMenuLayer.tutorialHand.localPosition;

		while(animateHand)
		{
			float duration = 1f;
			float distance = 20;

			mainMenuLayer.tutorialHand.to(duration, UIAnimationProperty.Position, handPos + new Vector3(distance, -distance, 0), Easing.Linear.easeInOut);
            yield return new WaitForSeconds(duration);

			mainMenuLayer.tutorialHand.to(duration, UIAnimationProperty.Position, handPos, Easing.Linear.easeInOut);
            yield return new WaitForSeconds(duration);
		}
	}

    private UIButton CreateScaleButton(string filename) {
        return UIButton.create(sprites, filename, filename, 0, 0);
    }
}
