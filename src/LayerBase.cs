using UnityEngine;

public delegate void OnClickAction();
public delegate void OnClickActionWithTag(int tag);

/// <summary>
/// One screen of the main menu. Menu shows one layer at a time and calls onEnter and onExit as it
/// switches between them.
/// </summary>
public class LayerBase : UIAbstractContainer
{
    public virtual void onEnter()
    {
    }

    public virtual void onExit()
    {
    }

    /// <summary>
    /// The back arrow in the bottom-left corner, 10 pixels in, as the menu's layers have it.
    /// </summary>
    protected void AddBackButton(UIToolkit sprites2, OnClickAction onTap)
    {
        float margin = 10f;
        UIButton back = UIZoomButton.create(sprites2, "back-arrow.png", "back-arrow.png", 0, 0);
        back.pixelsFromTopLeft((int)((Screen.height - back.height - margin) / UI.scaleFactor), (int)(margin / UI.scaleFactor));
        back.onTouchUpInside += delegate(UIButton a) {
            onTap();
        };
        addChild(back);
    }
} // LayerBase
