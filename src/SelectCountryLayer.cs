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
        // Every flag is laid out at the size of the first, so the array must not be empty.
        UITextureInfo flagInfo    = toolkit.textureInfoForFilename(flagSpriteFilenames[0]);
        UISprite labelHeight      = messageToolkit.addSprite(messageFilename, 0, 0);

        float pixelToYUnits = 1.0f / UI.scaleFactor;

       float flagWidth = flagInfo.frame.width ;
       float flagHeight = flagInfo.frame.height ;

       Debug.Log(flagWidth);
       float yy = Screen.height - (backInfo.sourceSize.y) - (60 * UI.scaleFactor) - labelHeight.height;
       int numberOfFlagsInRow = 3;
       // For example, 10 flags in rows of 3 give 4 rows.
       int numberOfFlagRows = Mathf.CeilToInt(flagSpriteFilenames.Length / (float)numberOfFlagsInRow);

       int x = 0;
       int y = 0;
       int tag = 0;

       Debug.Log(Screen.width);
       float padding = flagWidth * 0.1f;
       float width = (Screen.width - (numberOfFlagsInRow + 1) * padding) /  numberOfFlagsInRow;
       // Dividing by rows + 1 leaves room for the label above the grid.
       float height = (yy - (numberOfFlagRows + 1) * padding) / (numberOfFlagRows + 1);

       // The scale never exceeds 1 and is held down by whichever of width or height is tighter.
       float scale = Mathf.Min(1.0f, width / flagWidth);
       scale = Mathf.Min(scale, height / flagHeight);

       padding *= scale;
       flagWidth *= scale;
       flagHeight *= scale;

       float blockWidth = flagWidth * numberOfFlagsInRow + padding * (numberOfFlagsInRow+1);

       float left = (this.width - blockWidth) / 2 + padding;
       float top = Screen.height - (numberOfFlagRows+1) * (flagHeight + padding) - backInfo.sourceSize.y;

       float xx = left;
       float yyyy = top;

        foreach (string flag in flagSpriteFilenames) {

			UIButton button = UIButton.create(toolkit, flag, flag, 0, 0);
			// Copied on each pass so that every closure keeps its own index. Capturing tag,
			// declared outside the loop, would give every button the final count.
			int buttonTag = tag;
            button.onTouchUpInside += delegate(UIButton button1) {
				onCountrySelected(buttonTag);
			};

			button.localScale = new Vector3(scale, scale, button.localScale.z);
			button.pixelsFromTopLeft((int)(yyyy * pixelToYUnits), (int)(xx * pixelToYUnits), UIyAnchor.Top, UIxAnchor.Left);
            
			tag++;

            // Works out the position of the next button after tag++. For example, tag 4 gives row
            // 1, column 1.
            y = tag / numberOfFlagsInRow;
            x = tag % numberOfFlagsInRow;

            xx = left + x * (flagWidth + padding);
            yyyy = top + y * (flagHeight + padding); ;

            addChild(button);
        }

        UIButton backBtn = UIZoomButton.create(messageToolkit, "back-arrow.png", "back-arrow.png", (int)padding, (int)(Screen.height - padding - backInfo.sourceSize.y));
        
        // Multiplying and dividing by the scale factor cancel, so the label sits 60 units from the
        // top.
        labelHeight.pixelsFromTopLeft((int)((60 * UI.scaleFactor) / UI.scaleFactor), (int)padding, UIyAnchor.Top, UIxAnchor.Left);
        addChild(labelHeight);

        backBtn.onTouchUpInside += delegate(UIButton a) {

            Debug.Log("On back");

            onBack();
        };
        addChild(backBtn);

        endUpdates();
    }
} // SelectCountryLayer
