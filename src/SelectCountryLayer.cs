/*
 * Builds a grid of flag buttons, three per row and scaled down to fit the screen, plus a title
 * label and a back arrow. Each flag raises onCountrySelected with its index in
 * GameConstants.Instance.FlagsFilenames, and the arrow raises onBack. Neither event is
 * null-checked, so both need handlers before a tap.
 */
using UnityEngine;

public class SelectCountryLayer : LayerBase
{
    public event OnClickAction onBack;
    public event OnClickActionWithTag onCountrySelected;

	protected string[] flagSpriteFilenames;

    public void Init(UIToolkit toolkit, UIToolkit messageToolkit, string messageFilename) {
		flagSpriteFilenames = GameConstants.Instance.FlagsFilenames;
		
        beginUpdates();



        UITextureInfo backInfo    = messageToolkit.textureInfoForFilename("back-arrow.png");
        // The first flag's frame sizes every cell, so the list must not be empty.
        UITextureInfo flagInfo    = toolkit.textureInfoForFilename(flagSpriteFilenames[0]);
        UISprite label      = messageToolkit.addSprite(messageFilename, 0, 0);

        float pixelsToUnits = 1.0f / UI.scaleFactor;

       float flagWidth = flagInfo.frame.width ;
       float flagHeight = flagInfo.frame.height ;

       Debug.Log(flagWidth);
       float availableHeight = Screen.height - (backInfo.sourceSize.y) - (60 * UI.scaleFactor) - label.height;
       int numberOfFlagsInRow = 3;
       int numberOfFlagRows = Mathf.CeilToInt(flagSpriteFilenames.Length / (float)numberOfFlagsInRow);

       int column = 0;
       int row = 0;
       int tag = 0;

       Debug.Log(Screen.width);
       float padding = flagWidth * 0.1f;
       float width = (Screen.width - (numberOfFlagsInRow + 1) * padding) /  numberOfFlagsInRow;
       // Row height is divided by rows + 1, leaving one spare row. With 10 flags there are 4 rows,
       // so the height is split 5 ways.
       float height = (availableHeight - (numberOfFlagRows + 1) * padding) / (numberOfFlagRows + 1);

       // Flags are never enlarged: scale is at most 1 and must also fit both the cell width and
       // the cell height.
       float scale = Mathf.Min(1.0f, width / flagWidth);
       scale = Mathf.Min(scale, height / flagHeight);

       padding *= scale;
       flagWidth *= scale;
       flagHeight *= scale;

       float blockWidth = flagWidth * numberOfFlagsInRow + padding * (numberOfFlagsInRow+1);

       // Centres the block horizontally within the layer.
       float left = (this.width - blockWidth) / 2 + padding;
       float top = Screen.height - (numberOfFlagRows+1) * (flagHeight + padding) - backInfo.sourceSize.y;

       float buttonX = left;
       float buttonY = top;

        foreach (string flag in flagSpriteFilenames) {

			UIButton button = UIButton.create(toolkit, flag, flag, 0, 0);
			// Copies tag so each handler keeps its own index rather than the counter's final
			// value.
			int buttonTag = tag;
            button.onTouchUpInside += delegate(UIButton button1) {
				onCountrySelected(buttonTag);
			};

			button.localScale = new Vector3(scale, scale, button.localScale.z);
			button.pixelsFromTopLeft((int)(buttonY * pixelsToUnits), (int)(buttonX * pixelsToUnits), UIyAnchor.Top, UIxAnchor.Left);
            
			tag++;

            // These positions are for the next button. After the fourth button, tag becomes 4, so
            // the fifth goes to row 1, column 1.
            row = tag / numberOfFlagsInRow;
            column = tag % numberOfFlagsInRow;

            buttonX = left + column * (flagWidth + padding);
            buttonY = top + row * (flagHeight + padding);

            addChild(button);
        }

        UIButton backBtn = UIZoomButton.create(messageToolkit, "back-arrow.png", "back-arrow.png", (int)padding, (int)(Screen.height - padding - backInfo.sourceSize.y));
        
        label.pixelsFromTopLeft((int)((60 * UI.scaleFactor) / UI.scaleFactor), (int)padding, UIyAnchor.Top, UIxAnchor.Left);
        addChild(label);

        backBtn.onTouchUpInside += delegate(UIButton a) {

            Debug.Log("On back");

            onBack();
        };
        addChild(backBtn);

        endUpdates();
    }
} // SelectCountryLayer
