/*
 * A rate-the-app dialog layer: a dialog sprite with wrapped text and two buttons. Each button
 * reports through onDialogDone and analytics, and the rate button also opens the rating page. The
 * text is not in the child list, so hidden and layoutChildren pass changes on to it.
 */
using UnityEngine;

public class RateAppLayer : LayerBase
{
    public delegate void DialogDoneDelegate(bool success);
    public event DialogDoneDelegate onDialogDone;
    
    private UIButton rate;
    private UIButton later;
    private UISprite smiley;
    private UISprite dialog;
    private UITextInstance text;
    public string[] rateTexts;

    public RateAppLayer()
    {
        rateTexts = new string[]{"If you like this game, please Rate It! More ratings means more New Features!",
                                     "By rating this game you are helping us to keep it Free!",
                                     "Like this Game? Give your support by Rating!",
                                     "We hope you enjoy this game! Please support us by Rating!"
        };
    }

    public void Init(UIToolkit fontsToolkit, UIToolkit sprites)
    {
        dialog = sprites.addSprite("dialog.png", 0, 0);

        UIText font19 = new UIText(fontsToolkit, "futura-19", "futura-19.png");
        // Wraps at 90% of the dialog width, converted from pixels by the UI scale factor.
        font19.lineWrapWidth = dialog.width * 0.9f / UI.scaleFactor;
        font19.wrapMode = UITextLineWrapMode.MinimumLength;
        Color textColor = new Color(67 / 255.0f, 70 / 255.0f, 54 / 255.0f);
        text = font19.addTextInstance(RandomRateText(), 0, 0, 1.0f, 0, textColor, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
        text.positionFromCenter(-0.05f, -0.005f);
        text.parentUIObject = this;

        dialog.positionCenter();

        later = UIZoomButton.create(sprites, "later-button.png", "later-button.png", 0, 0);
        later.pixelsFromCenter(60, -75);
        // onDialogDone is raised without a null check, so a handler must be attached before either
        // button is tapped.
        later.onTouchUpInside += delegate(UIButton a) {
            onDialogDone(false);
			Analytics.instance.OnRateDialogClosed(false);
        };
        
        rate = UIZoomButton.create(sprites, "rate-button.png", "rate-button.png", 0, 0);
        rate.pixelsFromCenter(60, 50);
        rate.onTouchUpInside += delegate(UIButton a) {
			onDialogDone(true);
            GGSupportMenu.instance.showRateApp(ConfigBase.instance.rateProvider);
			Analytics.instance.OnRateDialogClosed(true);
        };

        addChild(dialog, rate, later);
    }

    public string RandomRateText()
    {
        // Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
        // Length-1. An empty array would make the modulo divide by zero.
        return rateTexts[Random.Range(0, rateTexts.Length) % rateTexts.Length];
    }

    public void SetText(string newText)
    {
        text.text = newText;
    }

    public override bool hidden
    {
        get { return base.hidden; }
        set 
        {
            // text is null until Init runs, so before then only the base flag changes.
            if (text != null)
            {
                text.hidden = value;
            }
            base.hidden = value;
        }
    }

    protected override void layoutChildren()
    {
        // The text is attached through parentUIObject rather than addChild, so its position is
        // refreshed here along with the children.
        text.refreshPosition();
        base.layoutChildren();
    }
} // RateAppLayer
