using System;
using System.Collections.Generic;
using ProtoModels;
using UnityEngine;

/// <summary>
/// Screen for the league. It shows the next pairing, or the final rank once the league is over, and
/// the ranked table below it. It also has the button that plays the next match, resets the league,
/// or reports the wait time.
/// </summary>
public class LeagueLayer : LayerBase
{
    private UIToolkit sprites;
    private UIToolkit sprites2;
    private UIToolkit fonts;
    private UIText futura19;
    private UIText futura14;
    private UISprite clockOnButton;
    private UISprite clockWithTime;
    private UITextInstance time;

    private MainMenuLayer mainMenuLayer;
    private DialogLayer dialogLayer;

    private LayerBase activeLayer;
    private Stack<LayerBase> history = new Stack<LayerBase>();
    private bool inAnimation = false;
    private static int BuyProVersionDialog = 0;
    private GGZoomButton actionButton;

    public event OnClickAction onBack;

    #region Layer Handling
    /// <summary>
    /// Hides the banner ad while this layer is on screen. onExit shows it again.
    /// </summary>
    public override void onEnter()
    {
      base.onEnter();
      Ads.instance.hideBanner(true);
    }

    public override void onExit()
    {
      base.onExit();
      Ads.instance.hideBanner(false);
    }

    private void GoBack()
    {
      Application.LoadLevel("MenuScene");
    }
    #endregion

    #region Create display
    /// <summary>
    /// CreateMatchDisplay must run before CreateLeagueList, because the table is placed below
    /// actionButton, which CreateMatchDisplay creates.
    /// </summary>
    public void Init(UIToolkit sprites, UIToolkit sprites2, UIToolkit fonts)
    {
      this.sprites = sprites;
      this.sprites2 = sprites2;
      this.fonts = fonts;

      futura19 = new UIText(fonts, "futura-19", "futura-19.png");
      futura14 = new UIText(fonts, "futura-14", "futura-14.png");

      ((UIAbstractContainer)this).beginUpdates();

      CreateMatchDisplay();
      CreateLeagueList();

      float num = 10f;
      UIButton pause = UIZoomButton.create(sprites2, "back-arrow.png", "back-arrow.png", 0, 0);
      // Puts the arrow in the bottom-left corner with a 10-pixel margin. Offsets are computed in
      // screen pixels and divided by UI.scaleFactor before being passed.
      pause.pixelsFromTopLeft((int)((Screen.height - pause.height - num) / UI.scaleFactor), (int)(num / UI.scaleFactor));
      pause.onTouchUpInside += delegate(UIButton a)
      {
        onBack();
      };
      ((UIAbstractContainer)this).addChild((UISprite) pause);

      ((UIAbstractContainer)this).endUpdates();
    }

    private void CreateMatchDisplay()
    {
      float num = 10f;

      float num3 = Screen.height * 0.3390625f;
      float num4 = 280f * UI.scaleFactor;
      float num6 = Screen.width * 0.5f;

      LeagueController league = LeagueController.instance;

      UISprite sprite = sprites2.addSprite("panel-center.png");
      // When 2.5 panel widths do not fit the screen, the centre moves right by the overflow. With
      // a 300-wide panel on a 700-wide screen, num6 goes from 350 to 400.
      if (sprite.width * 2.5 > Screen.width)
      {
        num6 += sprite.width * 2.5f - (float)Screen.width;
      }
      sprite.setSize(num4 * 0.5f, sprite.height);
      float top = 60 * UI.scaleFactor;
      sprite.pixelsFromTopLeft((int)(top / UI.scaleFactor), (int)(num6 / UI.scaleFactor));
      Color color = sprite.color;
      color.a = 0.25f;
      sprite.color = color;
      ((UIAbstractContainer)this).addChild((UISprite) sprite);

      UISprite sprite2 = sprites2.addSprite("panel-center.png");
      // The negative width makes this half mirror the first one around num6, so the two halves
      // form one panel.
      sprite2.setSize(-num4 * 0.5f, sprite.height);
      sprite2.pixelsFromTopLeft((int)(-sprite.localPosition.y / UI.scaleFactor), (int)(num6 / UI.scaleFactor));
      sprite2.color = color;
      ((UIAbstractContainer)this).addChild((UISprite) sprite2);

      // The image is chosen once, at creation. The tap handler checks the league state again at
      // tap time.
      var file = (league.isLeagueOver() ? "restart-button.png" : "play-button.png");
      actionButton = GGZoomButton.create(sprites2, file, file, 0, 0);
      float x = sprite.localPosition.x - ((sprite.width * 0.8f));
      // Scales the button to fit the space left of the panel, clamped to 75–100% of its size.
      float scale =  x / actionButton.width;
      scale = Mathf.Clamp(scale, 0.75f, 1.0f);
      actionButton.localScale = new Vector3(scale, scale, 1.0f);

      // Mathf.Max keeps the button from starting left of the screen edge.
      actionButton.pixelsFromTopLeft((int)((-sprite.localPosition.y + sprite.height * 0.5 - actionButton.height * 0.5) / UI.scaleFactor), Mathf.Max(0, (int)((sprite.localPosition.x - sprite.width - actionButton.width * 0.35) / UI.scaleFactor)));
      ((UIAbstractContainer)this).addChild((UISprite) actionButton);

      dialogLayer = new DialogLayer();
      dialogLayer.Init(fonts, sprites, futura19, DialogLayer.Style.Ok);
      dialogLayer.hidden = true;
      dialogLayer.onDialogDone += (bool success) =>
      {
        // Opens the store only for the purchase prompt, which sets its tag to BuyProVersionDialog
        // before it is shown.
        if (success && dialogLayer.tag == BuyProVersionDialog)
        {
          GGSupportMenu.instance.OpenStoreUrl(ConfigBase.instance.proVersionPackage, ConfigBase.instance.rateProvider);
        }
        dialogLayer.hidden = true;
      };

      actionButton.onTouchUpInside += (UIButton a) =>
      {

        if (league.isLeagueOver())
        {
          league.ResetLeague();
          Application.LoadLevel("MenuScene");
        }
        else if (league.isNextMatchActive())
        {
          // The parameters go to MatchScene through a static field, which keeps its value across
          // LoadLevel. It must be assigned before the scene loads.
          MatchController.MatchParameters @params = MatchController.MatchParameters.CreateDefault();

          LeagueMemberDAO human = league.HumanPlayer();
          LeagueMemberDAO opponent = league.NextOpponent();

          // The opponent's integer difficulty is reused as a PlayerInventory.Item value.
          @params.difficulty = (PlayerInventory.Item)opponent.difficulty;
          @params.player1Flag = human.flag;
          @params.player2Flag = opponent.flag;
          @params.player2Name = opponent.name;
          @params.gameMode = MatchController.GameMode.GameModeLeague;

          Debug.Log("p1f, p2f, dif " + @params.player1Flag + "," + @params.player2Flag + "," + @params.difficulty.ToString());
          MatchController.InitParameters = @params;
          league.AdvanceToNextRound();
          Application.LoadLevel("MatchScene");
        }
        else
        {
          if (!ConfigBase.instance.isProVersionAvailable)
          {
            dialogLayer.ShowOkWithText("Next Match will be active in " + formatTimeSpanHuman(league.TimeTillNextMatchActive()) + "! (Arcade mode is always active)");
          }
          else
          {
            dialogLayer.tag = BuyProVersionDialog;
            dialogLayer.ShowYesNoWithText("Next Match will be active in " + formatTimeSpanHuman(league.TimeTillNextMatchActive()) + "! Do you want to buy a Pro version?");
            dialogLayer.SetStyle(DialogLayer.Style.YesNo);
          }
        }

      };

      // x2 is the horizontal centre of the "vs" block, a quarter of the button width to the right
      // of the panel centre.
      float x2 = num6 + (actionButton.width * 0.25f);

      LeagueMemberDAO humanPlayer = league.HumanPlayer();

      if (!league.isLeagueOver())
      {
        UISprite sprite3 = sprites.addSprite("vs-string.png");
        sprite3.pixelsFromTopLeft((int)((-sprite.localPosition.y + (sprite.height - sprite3.height) * 0.5) / UI.scaleFactor), (int)((x2 - (float)sprite3.width * 0.5f) / UI.scaleFactor));
        ((UIAbstractContainer)this).addChild((UISprite) sprite3);
        // Width given to each name. The names sit 0.7 of this distance to the left and right of
        // the "vs" sprite.
        float num11 = sprite.width - actionButton.width * 0.25f - (float)sprite3.width;
        CreateFlagAndName(humanPlayer.flag, humanPlayer.name, -sprite.localPosition.y + (float)sprite.height * 0.5f, x2 - (float)num11 * 0.7f, (float)num11);

        LeagueMemberDAO nextOpponent = league.NextOpponent();
        CreateFlagAndName(nextOpponent.flag, nextOpponent.name, -sprite.localPosition.y + (float)sprite.height * 0.5f, x2 + (float)num11 * 0.7f, (float)num11);

        clockOnButton = sprites.addSprite("clock-icon.png");
        clockOnButton.pixelsFromTopLeft((int)((-actionButton.localPosition.y - actionButton.height * 0.3f - clockOnButton.height * 0.25) / UI.scaleFactor), (int)((actionButton.localPosition.x + actionButton.width * 0.3 - clockOnButton.width * 0.5f) / UI.scaleFactor));
        ((UIAbstractContainer)this).addChild((UISprite) clockOnButton);

        // The clock icons and timer start fully transparent. Update sets their real colours every
        // frame.
        Color color2 = clockOnButton.color; color2.a = 0;
        clockOnButton.color = color2;

        futura14.wrapMode = UITextLineWrapMode.None;
        // The placeholder gives the text instance a width, so the timer can be centred under the
        // "vs" sprite.
        time = futura14.addTextInstance("00:00:00", 0, 0);
        time.pixelsFromTopLeft((int)((-sprite3.localPosition.y + sprite3.height + (clockOnButton.height - time.height) * 0.5) / UI.scaleFactor), (int)((sprite3.localPosition.x + (sprite3.width - time.width) * 0.5) / UI.scaleFactor));
        addChild(time);
        time.color = color2;

        clockWithTime = sprites.addSprite("clock-icon.png");
        clockWithTime.pixelsFromTopLeft((int)((-sprite3.localPosition.y + sprite3.height) / UI.scaleFactor), (int)((time.localPosition.x - clockWithTime.width) / UI.scaleFactor));
        ((UIAbstractContainer)this).addChild((UISprite) clockWithTime);
        clockWithTime.color = color2;
      }
      else
      {
        float num2 = sprite.width - actionButton.width * 0.25f;
        float y = -sprite.localPosition.y + (float)sprite.height * 0.5f;
        float x3 = x2 - num2 * 0.7f;
        CreateFlagAndName(humanPlayer.flag, humanPlayer.name, y, x3, num2 * 0.4f);

        // RankForMember is zero-based, so 1 is added to get the displayed place.
        UITextInstance textInstance = futura19.addTextInstance("Rank: " + (league.RankForMember(humanPlayer) + 1) + " place", 0f, 0f);
        textInstance.pixelsFromTopLeft((int)((y - textInstance.height * 0.5) / UI.scaleFactor), (int)((x3 + (double)(num2 * 0.3f)) / UI.scaleFactor));
        addChild(textInstance);
      }

      futura14.wrapMode = UITextLineWrapMode.None;
      string text = "League complete";
      if (!league.isLeagueOver())
      {
        text = "Matches Remaining: " + league.MatchesRemaining();
      }
      UITextInstance textInstance2 = futura14.addTextInstance(text, 0f, 0f);
      textInstance2.pixelsFromTopLeft((int)((-sprite.localPosition.y + (float)sprite.height) / UI.scaleFactor), (int)((x2 - (float)textInstance2.width * 0.5f) / UI.scaleFactor));
      addChild(textInstance2);
    }

    /// <summary>
    /// Pads to two digits, for example 7 becomes "07". Values of 10 and above are returned
    /// unchanged.
    /// </summary>
    private string formatTime(int time)
    {
      if (time < 10)
      {
        return "0" + time;
      }
      return time.ToString();
    }

    /// <summary>
    /// The hours field appears only for spans of an hour or more. 1h 2m 3s gives "01:02:03", and 4m
    /// 5s gives "04:05".
    /// </summary>
    private string formatTimeSpan(TimeSpan span)
    {
      string timeString = string.Empty;
      if (span.TotalHours >= 1)
      {
        timeString += formatTime(span.Hours) + ":";
      }
      timeString += formatTime(span.Minutes) + ":" + formatTime(span.Seconds);
      return timeString;
    }

    /// <summary>
    /// Zero parts are left out, and "and" is added only before the seconds. 1h 0m 5s gives "1 hours
    /// and 5 seconds". A zero span gives an empty string.
    /// </summary>
    private string formatTimeSpanHuman(TimeSpan span)
    {
      string timeString = string.Empty;
      if (span.TotalHours >= 1)
      {
        timeString += span.Hours + " hours ";
      }
      if (span.Minutes > 0)
      {
        timeString += span.Minutes + " minutes ";
      }
      if (span.Seconds > 0)
      {
        if (timeString != string.Empty)
        {
          timeString += "and ";
        }
        timeString += span.Seconds + " seconds";
      }
      return timeString;
    }

    public void Update()
    {
      LeagueController league = LeagueController.instance;
      // Nothing is updated unless a league is in progress.
      if (!league.isLeagueInProgress())
      {
        return;
      }

      Color white = Color.white;
      Color color = Color.white;
      color.a = 0.5f;
      Color color2 = Color.white;
      color2.a = 0.0f;

      Color timerColor = white;
      Color buttonColor = color;
      // The timer widgets exist only when the league was not over when the display was created.
      if (time == null || clockWithTime == null)
      {
        return;
      }
      // While the match is playable, the timer and both clocks are hidden. While waiting, the
      // timer is opaque and the button clock is at half alpha.
      if (league.isNextMatchActive())
      {
        buttonColor = timerColor = color2;
      }
      else
      {
        TimeSpan span = league.TimeTillNextMatchActive();
        time.text = formatTimeSpan(span);
      }

      // Colours are assigned only when they change, so the widgets are not touched again every
      // frame.
      if (time.color != timerColor)
      {
        time.color = timerColor;
      }
      if (clockOnButton.color != buttonColor)
      {
        clockOnButton.color = buttonColor;
      }
      if (clockWithTime.color != timerColor)
      {
        clockWithTime.color = timerColor;
      }
    }

    /// <summary>
    /// Draws a half-scale flag and the name under it, centred on x. It changes the shared futura14
    /// wrap settings, and later text inherits them.
    /// </summary>
    private void CreateFlagAndName(int flagNum, string nameString, float y, float x, float width)
    {
      // flagNum is used directly as an index into FlagsFilenames.
      UISprite sprite = this.sprites.addSprite(GameConstants.Instance.FlagsFilenames[flagNum]);
      Vector3 scale = sprite.scale;
      scale.x = scale.y = 0.5f;
      sprite.scale = scale;
      sprite.pixelsFromTopLeft((int)((y - sprite.height * 0.85) / UI.scaleFactor), (int)((x - sprite.width * 0.5) / UI.scaleFactor));
      ((UIAbstractContainer)this).addChild(sprite);

      float num = 5f;
      futura14.lineWrapWidth = width;
      futura14.wrapMode = UITextLineWrapMode.MinimumLength;
      futura14.verticalAlignMode = UITextVerticalAlignMode.Top;
      UITextInstance textInstance = futura14.addTextInstance(nameString, 0f, 0f);
      textInstance.pixelsFromTopLeft((int)((-sprite.localPosition.y + sprite.height - textInstance.height*0.15 + num) / UI.scaleFactor), (int)((x - textInstance.width * 0.5) / UI.scaleFactor));
      addChild(textInstance);
    }

    /// <summary>
    /// Lays the members out in num columns of num2 rows. With num = 1, everything is one column. An
    /// empty list never enters the loop, so num2 = 0 is never divided by.
    /// </summary>
    private void CreateLeagueList()
    {
      LeagueController league = LeagueController.instance;
      List<LeagueMemberDAO> list = league.CreateListSortedByRank();
      int num = 1;
      int num2 = list.Count / num;
      float num3 = 5f;
      float num4 = Screen.width / num - 2f * num3;
      float num5 = 33f;

      Vector3 localPosition = actionButton.localPosition;
      // The table starts 33 units below the vertical centre of actionButton.
      float num6 = (-localPosition.y + actionButton.height * 0.5f) / UI.scaleFactor + num5;
      float num7 = num6;

      float num8 = 15f;
      float num9 = 45f;
      float num10 = 25f;
      // After the fixed gaps of 15 + 45 + 25, the rest of the row goes 55/25/20 to name, wins and
      // points. With 400 units, that gives 315 split into 173.25, 78.75 and 63.
      float num11 = (num4 / UI.scaleFactor - num8 - num9 - num10) * 0.55f;
      float num12 = (num4 / UI.scaleFactor - num8 - num9 - num10) * 0.25f;
      float num13 = (num4 / UI.scaleFactor - num8 - num9 - num10) * 0.2f;
      this.futura14.lineWrapWidth = num11;
      this.futura14.wrapMode = UITextLineWrapMode.MinimumLength;
      for (int i = 0; i < list.Count; i++)
      {
        int num14 = i / num2;
        int num15 = i % num2;
        num7 = num6 + num15 * num5;
        float x = ((float)num14 * num4 + (float)(num14 + 1) * num3) / UI.scaleFactor;
        // The "Wins" and "Points" headers appear only above the first row of each column.
        if (num15 == 0)
        {
          UITextInstance textInstance = this.futura14.addTextInstance("Wins", 0f, 0f);
          textInstance.pixelsFromTopLeft((int)(num7 - textInstance.height / UI.scaleFactor), (int)(x + num8 + num9 + num10 + num11));
          addChild(textInstance);
          UITextInstance textInstance2 = this.futura14.addTextInstance("Points", 0f, 0f);
          textInstance2.pixelsFromTopLeft((int)(num7 - textInstance2.height / UI.scaleFactor), (int)(x + num8 + num9 + num11 + num10 + num12));
          addChild(textInstance2);
        }
        LeagueMemberDAO leagueMember = list[i];
        UISprite sprite = this.sprites.addSprite("separator-line.png");
        sprite.setSize(num4, sprite.height);
        sprite.pixelsFromTopLeft((int)num7, (int)x);
        ((UIAbstractContainer)this).addChild(sprite);
        UITextInstance textInstance3 = this.futura14.addTextInstance((i + 1) + ".", 0f, 0f);
        textInstance3.pixelsFromTopLeft((int)(num7 + (num5 * 0.5f) - textInstance3.height * 0.5 / UI.scaleFactor), (int)x);
        addChild(textInstance3);
        UISprite sprite2 = this.sprites.addSprite(GameConstants.Instance.FlagsFilenames[leagueMember.flag]);
        Vector3 scale = sprite2.scale;
        scale.x = scale.y = 0.5f;
        sprite2.scale = scale;
        sprite2.pixelsFromTopLeft((int)(num7 + (num5 * 0.5f) - sprite2.height * 0.5 / UI.scaleFactor), (int)(x + num8));
        ((UIAbstractContainer)this).addChild(sprite2);

        // AI members show their difficulty as stars. The human shows the player's own rank.
        int numStars = 0;
        if (! leagueMember.isHuman)
        {
          numStars = leagueMember.difficulty;
        }
        else
        {

          numStars = GGPlayerSettings.instance.Level();
        }

        float starsY = -sprite2.localPosition.y + sprite2.height;
        float starsX = sprite2.localPosition.x + sprite2.width;
        for (int star = 0; star < numStars; ++star)
        {
          UISprite starSprite = this.sprites.addSprite("small-star.png");
          starSprite.pixelsFromTopLeft((int)((starsY - starSprite.height) / UI.scaleFactor), (int)((starsX + star * starSprite.width) / UI.scaleFactor));
          ((UIAbstractContainer)this).addChild(starSprite);
        }

        UITextInstance textInstance4 = this.futura14.addTextInstance(leagueMember.name, 0f, 0f);
        textInstance4.pixelsFromTopLeft((int)(num7 + (num5 * 0.5f) - textInstance4.height * 0.5 / UI.scaleFactor), (int)(x + num8 + num9));
        addChild(textInstance4);
        int num16 = league.RankForMember(leagueMember);
        int oldRank = leagueMember.prevRank;
        string filename = null;
        // A lower rank number is a better place. A rank number above prevRank means the member
        // dropped, so a down arrow is shown. An unchanged rank shows no arrow.
        if (oldRank < num16)
        {
          filename = "down-arrow.png";
        }
        else if (oldRank > num16)
        {
          filename = "up-arrow.png";
        }
        if (filename != null)
        {
          UISprite sprite3 = this.sprites.addSprite(filename);
          sprite3.pixelsFromTopLeft((int)(num7 + (num5 * 0.5f) - sprite3.height * 0.5 / UI.scaleFactor), (int)(x + num8 + num9 + num11));
          ((UIAbstractContainer)this).addChild(sprite3);
        }
        UITextInstance textInstance5 = this.futura14.addTextInstance(leagueMember.wins.ToString(), 0f, 0f);
        textInstance5.pixelsFromTopLeft((int)(num7 + (num5 * 0.5f) - textInstance5.height * 0.5 / UI.scaleFactor), (int)(x + num8 + num9 + num11 + num10));
        addChild(textInstance5);
        UITextInstance textInstance6 = this.futura14.addTextInstance(leagueMember.points.ToString(), 0f, 0f);
        textInstance6.pixelsFromTopLeft((int)(num7 + (num5 * 0.5f) - textInstance6.height * 0.5 / UI.scaleFactor), (int)(x + num8 + num9 + num11 + num10 + num12));
        addChild(textInstance6);
      }
    }
    #endregion
}
