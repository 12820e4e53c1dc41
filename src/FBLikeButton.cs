/*
 * Labels a coin-reward button for a Facebook like, opens the like prompt on click, and hides
 * itself once the like is recorded.
 */
using UnityEngine;
using GG;

public class FBLikeButton : MonoBehaviour {
    public UILabel ballText;


    void Awake() {
        ballText.text = "+" + GGPlayerSettings.instance.CoinsForLike() + " Coins";
    }
    void OnEnable() {
        // Runs the visibility check at once on enabling, before any frame.
        Update();
    }
    public void OnClick() {
        GGSupportMenu.instance.showFacebookLike();
    }
    public void Update() {
        var settings = GGPlayerSettings.instance;
        var shouldBeActive = !settings.Model.playerLikedFacebookPage;
        if (gameObject.activeSelf != shouldBeActive) {
            gameObject.SetActive(shouldBeActive);
        }
    }
}
