/*
 * Daily coin prize screen: when enabled it pops itself at once if daily coins are inactive,
 * otherwise it hides the banner ad, shows the current prize and plays the entry animation. One
 * click collects the coins, then plays the exit animation and pops the screen when it ends.
 */
using UnityEngine;
using Alretor;	  

public class DailyPrizeWithImage : MonoBehaviour {
	public UILabel prizeLabel;
	public Particle2D particle;
    public UIAnimationElement inAnimation;
    public UIAnimationElement outAnimation;
	
	protected bool isClicked = false;

	private void OnEnable () {
        // Stops any coroutine still running on this component, such as an earlier exit animation,
        // before the view restarts.
        StopAllCoroutines();
		var playerSettings = GGPlayerSettings.instance;
		if (!playerSettings.isDailyCoinsActive()) {
			NavigationManager.instance.Pop(false);
			return;
		}

        Ads.instance.hideBanner(true);
		
		this.UpdateView();
        outAnimation.Stop();
        inAnimation.Play();
		
		TopPanel.Default.SetActive(false);
	}
    private void OnDisable() {
        Ads.instance.hideBanner(false);
    }

	private void UpdateView () {
		var playerSettings = GGPlayerSettings.instance;
		
		// Current Prize
		var currentPrize = playerSettings.CurrentPrize();
		
		prizeLabel.ChangeText(currentPrize.prize + " (Coin)");
		// Reset here so each new showing accepts one click again.
		isClicked = false;
	}

	public void OnClick () {
		if(isClicked)
		{
			return;
		}
		
		var playerSettings = GGPlayerSettings.instance;

        if (playerSettings.isDailyCoinsActive()) {
            playerSettings.CollectDailyCoins();
        }
		// Set before the exit animation, so taps during it return early and cannot collect twice.
		isClicked = true;
        particle.Play();
        inAnimation.Stop();
		TopPanel.Default.SetActive(true);
		// The screen is popped only when the exit animation's coroutine calls back.
		StartCoroutine(outAnimation.PlayCoroutine(() => NavigationManager.instance.Pop(false)));
	}
}
