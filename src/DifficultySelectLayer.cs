using System;
using UnityEngine;

/// <summary>
/// One button per difficulty, each with its name below it, and a back arrow. Menu decides what a
/// difficulty needs.
/// </summary>
public class DifficultySelectLayer : LayerBase
{
    public delegate void DifficultySelectDelegate(PlayerInventory.Item item);
    public event DifficultySelectDelegate onDifficultySelect;
    public event OnClickAction onBack;

    private static readonly string[] buttonFilenames = { "noob-button.png", "medium-button.png", "hard-button.png" };
    private static readonly string[] names = { "Noob", "Medium", "Hard" };

    public void Init(UIToolkit sprites, UIToolkit sprites2, UIText font)
    {
        beginUpdates();

        Array items = Enum.GetValues(typeof(PlayerInventory.Item));
        UITextureInfo info = sprites.textureInfoForFilename(buttonFilenames[0]);
        // The buttons share the width evenly, for example three 64-wide buttons on 1024 pixels
        // leave four gaps of 208.
        float padding = (Screen.width - items.Length * info.frame.width) / (items.Length + 1);
        float top = (Screen.height - info.frame.height) / 2;

        int index = 0;
        foreach (PlayerInventory.Item item in items)
        {
            // Item values start at 1 (they are league stars).
            int i = (int)item - 1;
            float left = padding + index * (info.frame.width + padding);
            PlayerInventory.Item buttonItem = item;

            UIButton button = UIZoomButton.create(sprites, buttonFilenames[i], buttonFilenames[i], 0, 0);
            button.pixelsFromTopLeft((int)(top / UI.scaleFactor), (int)(left / UI.scaleFactor));
            button.onTouchUpInside += delegate(UIButton a) {
                onDifficultySelect(buttonItem);
            };
            addChild(button);

            UITextInstance text = font.addTextInstance(names[i], 0, 0);
            text.pixelsFromTopLeft((int)((top + button.height) / UI.scaleFactor), (int)((left + (button.width - text.width) / 2) / UI.scaleFactor));
            addChild(text);

            index++;
        }

        AddBackButton(sprites2, delegate() { onBack(); });

        endUpdates();
    }
} // DifficultySelectLayer
