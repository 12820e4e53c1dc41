/*
 * Builds and runs the league screen. It shows a see-through match panel with the human player
 * against the next opponent, a play or restart button, and below it a table of all league members
 * sorted by rank. Init creates the fonts, then calls CreateMatchDisplay, whose action button
 * CreateLeagueList needs to place the table, then adds a back arrow that raises onBack. The action
 * button resets a finished league, starts the next match through MatchController.InitParameters,
 * or shows a dialog with the waiting time. Update fades the countdown clocks and text in or out,
 * and rewrites the countdown while the next match is still locked.
 */
using System;
using System.Collections.Generic;
using ProtoModels;
using UnityEngine;

public class LeagueLayer : LayerBase
{
    private UIToolkit sprites;
    private UIToolkit sprites2;
    private UIToolkit fonts;
    private UIText futura19;
    private UIText futura14;
    /// <summary>
    /// The two clock sprites and the countdown text exist only if the league was not over when the
    /// display was built. Update takes null as meaning there is nothing to refresh.
    /// </summary>
    private UISprite clockOnButton;
    private UISprite clockWithTime;
    private UITextInstance time;

    private MainMenuLayer mainMenuLayer;
    private DialogLayer dialogLayer;

    private LayerBase activeLayer;
    private Stack<LayerBase> history = new Stack<LayerBase>();
    private bool inAnimation = false;
    /// <summary>
    /// Tag value that marks the dialog as the pro-version offer, so onDialogDone opens the store
    /// only for that dialog.
    /// </summary>
    private static int BuyProVersionDialog = 0;
    /// <summary>
    /// Assigned in CreateMatchDisplay and read by CreateLeagueList, whose table top is measured
    /// from this button.
    /// </summary>
    private GGZoomButton actionButton;

    /// <summary>
    /// Raised when the back arrow built in Init is released.
    /// </summary>
    public event OnClickAction onBack;

    #region Layer Handling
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
    public void Init(UIToolkit sprites, UIToolkit sprites2, UIToolkit fonts)
    {
      this.sprites = sprites;
      this.sprites2 = sprites2;
      this.fonts = fonts;

      futura19 = new UIText(fonts, "futura-19", "futura-19.png");
      futura14 = new UIText(fonts, "futura-14", "futura-14.png");

      // The children created by the calls below are added inside this beginUpdates/endUpdates
      // pair.
      beginUpdates();

      CreateMatchDisplay();
      // Must run after CreateMatchDisplay, because actionButton is still null before that call.
      CreateLeagueList();

      float margin = 10f;
      UIButton pause = UIZoomButton.create(sprites2, "back-arrow.png", "back-arrow.png", 0, 0);
      // Places the arrow's bottom edge margin pixels above the screen bottom. As everywhere in
      // this class, scaled pixel values are divided by UI.scaleFactor before they go to
      // pixelsFromTopLeft.
      pause.pixelsFromTopLeft((int)((Screen.height - pause.height - margin) / UI.scaleFactor), (int)(margin / UI.scaleFactor));
      pause.onTouchUpInside += delegate(UIButton a)
      {
        onBack();
      };
      addChild(pause);

      endUpdates();
    }

    private void CreateMatchDisplay()
    {
      // Each mirrored half gets half of this width, so the whole panel is 280 units wide before
      // scaling.
      float panelWidth = 280f * UI.scaleFactor;
      float centerX = Screen.width * 0.5f;

      LeagueController league = LeagueController.instance;

      UISprite panel = sprites2.addSprite("panel-center.png");
      // When 2.5 panel widths do not fit the screen, the centre moves right by the overflow. With
      // a 300-wide panel on a 700-wide screen, centerX goes from 350 to 400.
      if (panel.width * 2.5 > Screen.width)
      {
        centerX += panel.width * 2.5f - Screen.width;
      }
      panel.setSize(panelWidth * 0.5f, panel.height);
      float top = 60 * UI.scaleFactor;
      panel.pixelsFromTopLeft((int)(top / UI.scaleFactor), (int)(centerX / UI.scaleFactor));
      Color panelColor = panel.color;
      panelColor.a = 0.25f;
      panel.color = panelColor;
      addChild(panel);

      UISprite mirroredPanel = sprites2.addSprite("panel-center.png");
      // The negative width makes this half mirror the first one around centerX, so the two halves
      // form one panel.
      mirroredPanel.setSize(-panelWidth * 0.5f, panel.height);
      // The negated local y of the first half is its distance from the top, so both halves share
      // one top edge.
      mirroredPanel.pixelsFromTopLeft((int)(-panel.localPosition.y / UI.scaleFactor), (int)(centerX / UI.scaleFactor));
      mirroredPanel.color = panelColor;
      addChild(mirroredPanel);

      // The image is chosen once at build time, while the click handler checks isLeagueOver again
      // when it is pressed.
      var file = (league.isLeagueOver() ? "restart-button.png" : "play-button.png");
      actionButton = GGZoomButton.create(sprites2, file, file, 0, 0);
      // The button scale follows the free room left of the panel. With the panel at x 200 and 140
      // wide, x = 200 - 112 = 88; a 100-wide button then scales to 0.88. Any x under 75 clamps to
      // 0.75.
      float x = panel.localPosition.x - ((panel.width * 0.8f));
      float scale =  x / actionButton.width;
      scale = Mathf.Clamp(scale, 0.75f, 1.0f);
      actionButton.localScale = new Vector3(scale, scale, 1.0f);

      // Vertically centred on the panel and placed left of it. Mathf.Max keeps the left offset
      // from going below zero.
      actionButton.pixelsFromTopLeft((int)((-panel.localPosition.y + panel.height * 0.5 - actionButton.height * 0.5) / UI.scaleFactor), Mathf.Max(0, (int)((panel.localPosition.x - panel.width - actionButton.width * 0.35) / UI.scaleFactor)));
      addChild(actionButton);

      dialogLayer = new DialogLayer();
      dialogLayer.Init(fonts, sprites, futura19, DialogLayer.Style.Ok);
      dialogLayer.hidden = true;
      // The store opens only when the user confirms and the tag shows the pro offer. The dialog is
      // hidden after every answer.
      dialogLayer.onDialogDone += (bool success) =>
      {
        if (success && dialogLayer.tag == BuyProVersionDialog)
        {
          GGSupportMenu.instance.OpenStoreUrl(ConfigBase.instance.proVersionPackage, ConfigBase.instance.rateProvider);
        }
        dialogLayer.hidden = true;
      };

      actionButton.onTouchUpInside += (UIButton a) =>
      {

        // All three cases are checked when the button is clicked, so the league may have changed
        // since the display was built.
        if (league.isLeagueOver())
        {
          league.ResetLeague();
          Application.LoadLevel("MenuScene");
        }
        else if (league.isNextMatchActive())
        {
          MatchController.MatchParameters @params = MatchController.MatchParameters.CreateDefault();

          // The parameters are read from NextOpponent before AdvanceToNextRound is called, so they
          // describe the match about to be played.
          LeagueMemberDAO human = league.HumanPlayer();
          LeagueMemberDAO opponent = league.NextOpponent();

          @params.difficulty = (PlayerInventory.Item)opponent.difficulty;
          @params.player1Flag = human.flag;
          @params.player2Flag = opponent.flag;
          @params.player2Name = opponent.name;
          @params.gameMode = MatchController.GameMode.GameModeLeague;

          Debug.Log("p1f, p2f, dif " + @params.player1Flag + "," + @params.player2Flag + "," + @params.difficulty.ToString());
          // InitParameters is assigned through the type before LoadLevel, so the match scene can
          // read it after the scene change.
          MatchController.InitParameters = @params;
          league.AdvanceToNextRound();
          Application.LoadLevel("MatchScene");
        }
        else
        {
          // If isProVersionAvailable is false, only the waiting time is shown. Otherwise the same
          // message comes with a yes/no offer to buy.
          if (!ConfigBase.instance.isProVersionAvailable)
          {
            dialogLayer.ShowOkWithText("Next Match will be active in " + formatTimeSpanHuman(league.TimeTillNextMatchActive()) + "! (Arcade mode is always active)");
          }
          else
          {
            // The tag is set before the dialog is shown, so the done handler can recognise this
            // dialog.
            dialogLayer.tag = BuyProVersionDialog;
            dialogLayer.ShowYesNoWithText("Next Match will be active in " + formatTimeSpanHuman(league.TimeTillNextMatchActive()) + "! Do you want to buy a Pro version?");
            dialogLayer.SetStyle(DialogLayer.Style.YesNo);
          }
        }

      };

      // vsCenterX is the horizontal centre of the "vs" block, a quarter of the button width to the
      // right of the panel centre.
      float vsCenterX = centerX + (actionButton.width * 0.25f);

      LeagueMemberDAO humanPlayer = league.HumanPlayer();

      // A league in progress shows both players around the "vs" image. A finished league shows
      // only the human player and the final place.
      if (!league.isLeagueOver())
      {
        UISprite vs = sprites.addSprite("vs-string.png");
        vs.pixelsFromTopLeft((int)((-panel.localPosition.y + (panel.height - vs.height) * 0.5) / UI.scaleFactor), (int)((vsCenterX - vs.width * 0.5f) / UI.scaleFactor));
        addChild(vs);
        // Names wrap within this width, which is what is left of the panel after the vs image and
        // a quarter of the button.
        float nameWidth = panel.width - actionButton.width * 0.25f - vs.width;
        // The two players are centred 0.7 name widths either side of vsCenterX.
        CreateFlagAndName(humanPlayer.flag, humanPlayer.name, -panel.localPosition.y + panel.height * 0.5f, vsCenterX - nameWidth * 0.7f, nameWidth);

        LeagueMemberDAO nextOpponent = league.NextOpponent();
        CreateFlagAndName(nextOpponent.flag, nextOpponent.name, -panel.localPosition.y + panel.height * 0.5f, vsCenterX + nameWidth * 0.7f, nameWidth);

        clockOnButton = sprites.addSprite("clock-icon.png");
        // Puts this clock near the lower right of the action button.
        clockOnButton.pixelsFromTopLeft((int)((-actionButton.localPosition.y - actionButton.height * 0.3f - clockOnButton.height * 0.25) / UI.scaleFactor), (int)((actionButton.localPosition.x + actionButton.width * 0.3 - clockOnButton.width * 0.5f) / UI.scaleFactor));
        addChild(clockOnButton);

        // All three clock elements start with alpha 0, and Update makes them visible while the
        // next match is locked.
        Color hidden = clockOnButton.color; hidden.a = 0;
        clockOnButton.color = hidden;

        futura14.wrapMode = UITextLineWrapMode.None;
        // The "00:00:00" placeholder fixes the text width used to centre it under the vs image.
        time = futura14.addTextInstance("00:00:00", 0, 0);
        time.pixelsFromTopLeft((int)((-vs.localPosition.y + vs.height + (clockOnButton.height - time.height) * 0.5) / UI.scaleFactor), (int)((vs.localPosition.x + (vs.width - time.width) * 0.5) / UI.scaleFactor));
        addChild(time);
        time.color = hidden;

        clockWithTime = sprites.addSprite("clock-icon.png");
        // This clock sits directly left of the countdown text, with its top at the bottom of the
        // vs image.
        clockWithTime.pixelsFromTopLeft((int)((-vs.localPosition.y + vs.height) / UI.scaleFactor), (int)((time.localPosition.x - clockWithTime.width) / UI.scaleFactor));
        addChild(clockWithTime);
        clockWithTime.color = hidden;
      }
      else
      {
        float nameWidth = panel.width - actionButton.width * 0.25f;
        float y = -panel.localPosition.y + panel.height * 0.5f;
        float nameX = vsCenterX - nameWidth * 0.7f;
        CreateFlagAndName(humanPlayer.flag, humanPlayer.name, y, nameX, nameWidth * 0.4f);

        // RankForMember is zero-based, so 1 is added. A rank of 0 prints "Rank: 1 place".
        UITextInstance rank = futura19.addTextInstance("Rank: " + (league.RankForMember(humanPlayer) + 1) + " place", 0f, 0f);
        rank.pixelsFromTopLeft((int)((y - rank.height * 0.5) / UI.scaleFactor), (int)((nameX + (double)(nameWidth * 0.3f)) / UI.scaleFactor));
        addChild(rank);
      }

      // CreateFlagAndName leaves futura14 set to wrap, so wrapping is turned off again before this
      // label is added.
      futura14.wrapMode = UITextLineWrapMode.None;
      string text = "League complete";
      if (!league.isLeagueOver())
      {
        text = "Matches Remaining: " + league.MatchesRemaining();
      }
      UITextInstance remaining = futura14.addTextInstance(text, 0f, 0f);
      // Placed under the panel and centred on vsCenterX.
      remaining.pixelsFromTopLeft((int)((-panel.localPosition.y + panel.height) / UI.scaleFactor), (int)((vsCenterX - remaining.width * 0.5f) / UI.scaleFactor));
      addChild(remaining);
    }

    private string formatTime(int time)
    {
      // Pads to two digits: 7 gives "07" and 12 gives "12".
      if (time < 10)
      {
        return "0" + time;
      }
      return time.ToString();
    }

    private string formatTimeSpan(TimeSpan span)
    {
      string timeString = string.Empty;
      // Hours are added only for spans of an hour or more: 1 h 5 min 9 s gives "01:05:09", and 4
      // min 3 s gives "04:03".
      if (span.TotalHours >= 1)
      {
        timeString += formatTime(span.Hours) + ":";
      }
      timeString += formatTime(span.Minutes) + ":" + formatTime(span.Seconds);
      return timeString;
    }

    /// <summary>
    /// Builds a sentence fragment. 2 h 5 min 7 s gives "2 hours 5 minutes and 7 seconds", 2 min
    /// exactly gives "2 minutes " with a trailing space, and a zero span gives an empty string.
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
      // Nothing changes unless the league is in progress.
      if (!league.isLeagueInProgress())
      {
        return;
      }

      Color halfWhite = Color.white;
      halfWhite.a = 0.5f;
      Color hidden = Color.white;
      hidden.a = 0.0f;

      Color timerColor = Color.white;
      Color buttonColor = halfWhite;
      // These stay null when the display was built for a finished league.
      if (time == null || clockWithTime == null)
      {
        return;
      }
      // While the next match is playable, every clock element is hidden. Otherwise the countdown
      // text is refreshed, the text and side clock are fully opaque, and the clock on the button
      // is half transparent.
      if (league.isNextMatchActive())
      {
        buttonColor = timerColor = hidden;
      }
      else
      {
        TimeSpan span = league.TimeTillNextMatchActive();
        time.text = formatTimeSpan(span);
      }

      // Each color is written only when it differs, which skips redundant assignments on repeated
      // Update calls.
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
    /// Draws a half-scale flag centred on x, with its top at 0.85 flag heights above y, and writes
    /// the name centred under it with a small gap. The name wraps at width.
    /// </summary>
    private void CreateFlagAndName(int flagNum, string nameString, float y, float x, float width)
    {
      UISprite flag = this.sprites.addSprite(GameConstants.Instance.FlagsFilenames[flagNum]);
      Vector3 scale = flag.scale;
      scale.x = scale.y = 0.5f;
      flag.scale = scale;
      flag.pixelsFromTopLeft((int)((y - flag.height * 0.85) / UI.scaleFactor), (int)((x - flag.width * 0.5) / UI.scaleFactor));
      addChild(flag);

      float gap = 5f;
      // These wrap and align settings stay on the shared futura14 and affect any later text added
      // through it.
      futura14.lineWrapWidth = width;
      futura14.wrapMode = UITextLineWrapMode.MinimumLength;
      futura14.verticalAlignMode = UITextVerticalAlignMode.Top;
      UITextInstance name = futura14.addTextInstance(nameString, 0f, 0f);
      name.pixelsFromTopLeft((int)((-flag.localPosition.y + flag.height - name.height*0.15 + gap) / UI.scaleFactor), (int)((x - name.width * 0.5) / UI.scaleFactor));
      addChild(name);
    }

    /// <summary>
    /// Lays the members out in the given number of columns of rows members each. With columns = 1,
    /// everything is one column. An empty list never enters the loop, so rows = 0 is never divided by.
    /// </summary>
    private void CreateLeagueList()
    {
      LeagueController league = LeagueController.instance;
      List<LeagueMemberDAO> list = league.CreateListSortedByRank();
      int columns = 1;
      // With columns fixed at 1, rows equals the member count.
      int rows = list.Count / columns;
      float margin = 5f;
      float columnWidth = Screen.width / columns - 2f * margin;
      float rowHeight = 33f;

      Vector3 localPosition = actionButton.localPosition;
      // The table starts one row height below the action button's vertical centre, in unscaled
      // units.
      float tableTop = (-localPosition.y + actionButton.height * 0.5f) / UI.scaleFactor + rowHeight;
      float rowTop = tableTop;

      float placeWidth = 15f;
      float flagWidth = 45f;
      float arrowWidth = 25f;
      // Width left after the fixed place, flag and arrow columns is split 55% to the name and 25%
      // to wins. With columnWidth 470 and scale 1, 385 remains, so the name gets 211.75 and wins
      // 96.25.
      float nameWidth = (columnWidth / UI.scaleFactor - placeWidth - flagWidth - arrowWidth) * 0.55f;
      float winsWidth = (columnWidth / UI.scaleFactor - placeWidth - flagWidth - arrowWidth) * 0.25f;
      this.futura14.lineWrapWidth = nameWidth;
      this.futura14.wrapMode = UITextLineWrapMode.MinimumLength;
      for (int i = 0; i < list.Count; i++)
      {
        // Member i goes to column i / rows and row i % rows. With one column, row is simply i.
        int column = i / rows;
        int row = i % rows;
        rowTop = tableTop + row * rowHeight;
        float x = (column * columnWidth + (column + 1) * margin) / UI.scaleFactor;
        // Each column gets its Wins and Points headers once, above its first row.
        if (row == 0)
        {
          UITextInstance winsHeader = this.futura14.addTextInstance("Wins", 0f, 0f);
          winsHeader.pixelsFromTopLeft((int)(rowTop - winsHeader.height / UI.scaleFactor), (int)(x + placeWidth + flagWidth + arrowWidth + nameWidth));
          addChild(winsHeader);
          UITextInstance pointsHeader = this.futura14.addTextInstance("Points", 0f, 0f);
          pointsHeader.pixelsFromTopLeft((int)(rowTop - pointsHeader.height / UI.scaleFactor), (int)(x + placeWidth + flagWidth + nameWidth + arrowWidth + winsWidth));
          addChild(pointsHeader);
        }
        LeagueMemberDAO leagueMember = list[i];
        UISprite separator = this.sprites.addSprite("separator-line.png");
        separator.setSize(columnWidth, separator.height);
        separator.pixelsFromTopLeft((int)rowTop, (int)x);
        addChild(separator);
        UITextInstance place = this.futura14.addTextInstance((i + 1) + ".", 0f, 0f);
        // Row contents are centred vertically in the row. Only the item height is halved and
        // converted, because rowTop and rowHeight are already unscaled.
        place.pixelsFromTopLeft((int)(rowTop + (rowHeight * 0.5f) - place.height * 0.5 / UI.scaleFactor), (int)x);
        addChild(place);
        UISprite flag = this.sprites.addSprite(GameConstants.Instance.FlagsFilenames[leagueMember.flag]);
        Vector3 scale = flag.scale;
        scale.x = scale.y = 0.5f;
        flag.scale = scale;
        flag.pixelsFromTopLeft((int)(rowTop + (rowHeight * 0.5f) - flag.height * 0.5 / UI.scaleFactor), (int)(x + placeWidth));
        addChild(flag);

        // Computer members show their difficulty as stars, and the human shows the player's level.
        int numStars = 0;
        if (! leagueMember.isHuman)
        {
          numStars = leagueMember.difficulty;
        }
        else
        {

          numStars = GGPlayerSettings.instance.Level();
        }

        // Stars are laid in a row starting at the flag's right edge, bottom-aligned with the flag.
        float starsY = -flag.localPosition.y + flag.height;
        float starsX = flag.localPosition.x + flag.width;
        for (int star = 0; star < numStars; ++star)
        {
          UISprite starSprite = this.sprites.addSprite("small-star.png");
          starSprite.pixelsFromTopLeft((int)((starsY - starSprite.height) / UI.scaleFactor), (int)((starsX + star * starSprite.width) / UI.scaleFactor));
          addChild(starSprite);
        }

        UITextInstance name = this.futura14.addTextInstance(leagueMember.name, 0f, 0f);
        name.pixelsFromTopLeft((int)(rowTop + (rowHeight * 0.5f) - name.height * 0.5 / UI.scaleFactor), (int)(x + placeWidth + flagWidth));
        addChild(name);
        int rank = league.RankForMember(leagueMember);
        int oldRank = leagueMember.prevRank;
        string filename = null;
        // A larger rank number is a lower place. prevRank 1 with a current rank of 3 gives a down
        // arrow, and equal ranks give no arrow.
        if (oldRank < rank)
        {
          filename = "down-arrow.png";
        }
        else if (oldRank > rank)
        {
          filename = "up-arrow.png";
        }
        if (filename != null)
        {
          UISprite arrow = this.sprites.addSprite(filename);
          arrow.pixelsFromTopLeft((int)(rowTop + (rowHeight * 0.5f) - arrow.height * 0.5 / UI.scaleFactor), (int)(x + placeWidth + flagWidth + nameWidth));
          addChild(arrow);
        }
        // The wins and points columns follow the arrow column, offset by the widths computed
        // above.
        UITextInstance wins = this.futura14.addTextInstance(leagueMember.wins.ToString(), 0f, 0f);
        wins.pixelsFromTopLeft((int)(rowTop + (rowHeight * 0.5f) - wins.height * 0.5 / UI.scaleFactor), (int)(x + placeWidth + flagWidth + nameWidth + arrowWidth));
        addChild(wins);
        UITextInstance points = this.futura14.addTextInstance(leagueMember.points.ToString(), 0f, 0f);
        points.pixelsFromTopLeft((int)(rowTop + (rowHeight * 0.5f) - points.height * 0.5 / UI.scaleFactor), (int)(x + placeWidth + flagWidth + nameWidth + arrowWidth + winsWidth));
        addChild(points);
      }
    }
    #endregion
}
