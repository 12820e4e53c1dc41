using UnityEngine;

/// <summary>
/// One cup button per tournament type with its name and "owned" or its price, and a back arrow.
/// Menu decides whether a tap plays the tournament or offers to buy it.
/// </summary>
public class TournamentSelectLayer : LayerBase
{
    public event OnClickActionWithTag onTournamentSelected;
    public event OnClickAction onBack;

    private UITextInstance[] prices;

    public void Init(UIToolkit fonts, UIToolkit sprites, UIToolkit sprites2, UIText futura14, UIText futura19)
    {
        PlayerInventory inventory = PlayerInventory.instance;
        int count = inventory.tournamentsCount;
        prices = new UITextInstance[count];

        beginUpdates();

        UITextureInfo info = sprites.textureInfoForFilename("cup-button.png");
        // The cups share the width evenly, in one row across the middle of the screen.
        float padding = (Screen.width - count * info.frame.width) / (count + 1);
        float top = (Screen.height - info.frame.height) / 2;

        for (int i = 0; i < count; i++)
        {
            float left = padding + i * (info.frame.width + padding);
            int tournamentType = i;

            UIButton button = UIZoomButton.create(sprites, "cup-button.png", "cup-button.png", 0, 0);
            button.pixelsFromTopLeft((int)(top / UI.scaleFactor), (int)(left / UI.scaleFactor));
            button.onTouchUpInside += delegate(UIButton a) {
                onTournamentSelected(tournamentType);
            };
            addChild(button);

            UITextInstance name = futura19.addTextInstance(inventory.tournamentName(i), 0, 0);
            name.pixelsFromTopLeft((int)((top - name.height) / UI.scaleFactor), (int)((left + (button.width - name.width) / 2) / UI.scaleFactor));
            addChild(name);

            prices[i] = futura14.addTextInstance("", 0, 0);
            prices[i].pixelsFromTopLeft((int)((top + button.height) / UI.scaleFactor), (int)(left / UI.scaleFactor));
            addChild(prices[i]);
        }

        AddBackButton(sprites2, delegate() { onBack(); });

        endUpdates();
        ShowPrices();
    }

    /// <summary>
    /// A tournament bought from the dialog shows as owned when the menu comes back here.
    /// </summary>
    public override void onEnter()
    {
        base.onEnter();
        ShowPrices();
    }

    private void ShowPrices()
    {
        PlayerInventory inventory = PlayerInventory.instance;
        for (int i = 0; i < prices.Length; i++)
        {
            prices[i].text = inventory.isTournamentOwned(i) ? "owned" : inventory.priceForTournament(i) + " coins";
        }
    }
} // TournamentSelectLayer
