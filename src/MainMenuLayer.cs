using UnityEngine;

/// <summary>
/// The root layer: one button per mode, rate, like and leaderboard, each raising its event. The
/// badges, the like reward and the tutorial hand are shown only while the layer is and they are
/// switched on.
/// </summary>
public class MainMenuLayer : LayerBase
{
    public event OnClickAction onArcade;
    public event OnClickAction onPassToPlay;
    public event OnClickAction onLeague;
    public event OnClickAction onTournament;
    public event OnClickAction onRate;
    public event OnClickAction onLike;
    public event OnClickAction onGameCenter;

    public UISprite tutorialHand;

    private UISprite leagueBadge;
    private UISprite tournamentBadge;
    private UISprite likeReward;
    private UITextInstance likeRewardText;

    private bool leagueBadgeShown = false;
    private bool tournamentBadgeShown = false;
    private bool tutorialShown = false;
    private bool likeRewardHidden = false;

    public void Init(UIToolkit sprites, UIToolkit sprites2, UIToolkit fonts, UIToolkit ads)
    {
        beginUpdates();

        // The four modes in a column down the middle, the smaller buttons along the bottom.
        UIButton arcade = AddButton(sprites2, "arcade-button.png", 200, 0, UIyAnchor.Top, UIxAnchor.Center, () => onArcade());
        AddButton(sprites2, "pass-and-play-button.png", 300, 0, UIyAnchor.Top, UIxAnchor.Center, () => onPassToPlay());
        UIButton league = AddButton(sprites2, "league-button.png", 400, 0, UIyAnchor.Top, UIxAnchor.Center, () => onLeague());
        UIButton tournament = AddButton(sprites2, "tournament-button.png", 500, 0, UIyAnchor.Top, UIxAnchor.Center, () => onTournament());
        AddButton(sprites, "rate-app-button.png", 20, 20, UIyAnchor.Bottom, UIxAnchor.Left, () => onRate());
        UIButton like = AddButton(sprites, "like-button.png", 20, 120, UIyAnchor.Bottom, UIxAnchor.Left, () => onLike());
        AddButton(sprites, "leaderboard-button.png", 20, 20, UIyAnchor.Bottom, UIxAnchor.Right, () => onGameCenter());

        leagueBadge = AddNextTo(sprites.addSprite("exclamation-badge.png", 0, 0), league);
        tournamentBadge = AddNextTo(sprites.addSprite("exclamation-badge.png", 0, 0), tournament);
        likeReward = AddNextTo(ads.addSprite("like-reward.png", 0, 0), like);

        UIText futura14 = new UIText(fonts, "futura-14", "futura-14.png");
        likeRewardText = futura14.addTextInstance("+" + GGPlayerSettings.instance.CoinsForLike() + " coins", 0, 0);
        likeRewardText.pixelsFromTopLeft((int)((-like.localPosition.y + like.height / 2) / UI.scaleFactor), (int)((like.localPosition.x + like.width + likeReward.width) / UI.scaleFactor));
        addChild(likeRewardText);

        // The hand points at arcade from its lower right.
        tutorialHand = sprites.addSprite("tutorial-hand.png", 0, 0);
        tutorialHand.pixelsFromTopLeft((int)((-arcade.localPosition.y + arcade.height / 2) / UI.scaleFactor), (int)((arcade.localPosition.x + arcade.width / 2) / UI.scaleFactor));
        addChild(tutorialHand);

        endUpdates();

        // The reward is given once, so it is not offered after the page was liked.
        hideLikeReward(GGPlayerSettings.instance.Model.playerLikedFacebookPage);
        showTutorial(false);
        showLeagueExclamationBadge(false);
        showTournamentExclamationBadge(false);
    }

    private UIButton AddButton(UIToolkit toolkit, string filename, int top, int left, UIyAnchor yAnchor, UIxAnchor xAnchor, OnClickAction action)
    {
        UIButton button = UIZoomButton.create(toolkit, filename, filename, 0, 0);
        button.pixelsFromTopLeft(top, left, yAnchor, xAnchor);
        button.onTouchUpInside += delegate(UIButton a) {
            action();
        };
        addChild(button);
        return button;
    }

    /// <summary>
    /// Puts the sprite at the upper right of the button, half its height above the button's top.
    /// </summary>
    private UISprite AddNextTo(UISprite sprite, UIButton button)
    {
        sprite.pixelsFromTopLeft((int)((-button.localPosition.y - sprite.height / 2) / UI.scaleFactor), (int)((button.localPosition.x + button.width) / UI.scaleFactor));
        addChild(sprite);
        return sprite;
    }

    public void showLeagueExclamationBadge(bool show)
    {
        leagueBadgeShown = show;
        leagueBadge.hidden = hidden || !show;
    }

    public void showTournamentExclamationBadge(bool show)
    {
        tournamentBadgeShown = show;
        tournamentBadge.hidden = hidden || !show;
    }

    public void showTutorial(bool show)
    {
        tutorialShown = show;
        tutorialHand.hidden = hidden || !show;
    }

    public void hideLikeReward(bool hide)
    {
        likeRewardHidden = hide;
        likeReward.hidden = hidden || hide;
        likeRewardText.hidden = hidden || hide;
    }

    /// <summary>
    /// Showing the layer shows every child, so the parts that are switched off are hidden again.
    /// </summary>
    public override bool hidden
    {
        get { return base.hidden; }
        set
        {
            base.hidden = value;
            if (tutorialHand != null)
            {
                showLeagueExclamationBadge(leagueBadgeShown);
                showTournamentExclamationBadge(tournamentBadgeShown);
                showTutorial(tutorialShown);
                hideLikeReward(likeRewardHidden);
            }
        }
    }
} // MainMenuLayer
