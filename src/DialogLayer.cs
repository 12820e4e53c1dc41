using UnityEngine;

/// <summary>
/// Prompt with a text and either Yes and No or a single Ok. Whoever shows it sets tag (and data)
/// first and reads them back in onDialogDone.
/// </summary>
public class DialogLayer : LayerBase
{
    public enum Style { YesNo, Ok }

    public delegate void DialogDoneDelegate(bool success);
    public event DialogDoneDelegate onDialogDone;

    public int tag;
    public int data;

    private Style style;
    private UISprite dialog;
    private UITextInstance text;
    private UIButton yes;
    private UIButton no;
    private UIButton ok;

    /// <summary>
    /// Without a font of its own the dialog uses futura-19 from fontsToolkit.
    /// </summary>
    public void Init(UIToolkit fontsToolkit, UIToolkit sprites, UIText font, Style style)
    {
        beginUpdates();

        dialog = sprites.addSprite("dialog.png", 0, 0);
        dialog.positionCenter();

        if (font == null)
        {
            font = new UIText(fontsToolkit, "futura-19", "futura-19.png");
        }
        font.lineWrapWidth = dialog.width * 0.9f / UI.scaleFactor;
        font.wrapMode = UITextLineWrapMode.MinimumLength;
        Color textColor = new Color(67 / 255.0f, 70 / 255.0f, 54 / 255.0f);
        text = font.addTextInstance("", 0, 0, 1.0f, 0, textColor, UITextAlignMode.Center, UITextVerticalAlignMode.Top);
        text.positionFromCenter(-0.05f, -0.005f);

        yes = UIZoomButton.create(sprites, "yes-button.png", "yes-button.png", 0, 0);
        yes.pixelsFromCenter(60, 50);
        yes.onTouchUpInside += delegate(UIButton a) {
            onDialogDone(true);
        };

        no = UIZoomButton.create(sprites, "no-button.png", "no-button.png", 0, 0);
        no.pixelsFromCenter(60, -75);
        no.onTouchUpInside += delegate(UIButton a) {
            onDialogDone(false);
        };

        // Ok only acknowledges, so it confirms nothing: a tag left at 0 must not act as a yes.
        ok = UIZoomButton.create(sprites, "ok-button.png", "ok-button.png", 0, 0);
        ok.pixelsFromCenter(60, 0);
        ok.onTouchUpInside += delegate(UIButton a) {
            onDialogDone(false);
        };

        addChild(dialog, yes, no, ok);
        addChild(text);

        endUpdates();

        SetStyle(style);
    }

    public void SetText(string newText)
    {
        text.text = newText;
    }

    public void SetStyle(Style newStyle)
    {
        style = newStyle;
        if (!hidden)
        {
            ShowStyleButtons();
        }
    }

    public void ShowOkWithText(string newText)
    {
        SetText(newText);
        SetStyle(Style.Ok);
        hidden = false;
    }

    public void ShowYesNoWithText(string newText)
    {
        SetText(newText);
        SetStyle(Style.YesNo);
        hidden = false;
    }

    private void ShowStyleButtons()
    {
        yes.hidden = style != Style.YesNo;
        no.hidden = style != Style.YesNo;
        ok.hidden = style != Style.Ok;
    }

    /// <summary>
    /// Showing the layer shows every child, so the buttons of the other style are hidden again.
    /// </summary>
    public override bool hidden
    {
        get { return base.hidden; }
        set
        {
            base.hidden = value;
            if (!value && yes != null)
            {
                ShowStyleButtons();
            }
        }
    }
} // DialogLayer
