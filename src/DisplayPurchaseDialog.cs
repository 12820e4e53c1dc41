/*
 * Shows the bought bocce ball as a modal: it pushes itself, plays the in animation, waits `delay`
 * seconds, plays the out animation, then pops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DisplayPurchaseDialog : MonoBehaviour {

	public UIAnimationElement inAnimation;
	public UIAnimationElement outAnimation;
	public float delay;

	public UIBocceBall bocceBall;
	public List<UISprite> bocceBalls = new List<UISprite>();

	public void ShowBocceBall(BocceShopConfig.BocceConfig bocce) {
		bocceBall.SetBocceBall(bocce);
		NavigationManager.instance.PushModal(gameObject);
		ShowWithAnim();
	}

	private void ShowWithAnim() {
		StopAllCoroutines();
		StartCoroutine(DoShowAnim());
	}

	/// <summary>
	/// Both animations are stopped first, so a second purchase restarts the sequence cleanly. The
	/// modal is popped only after the out animation ends.
	/// </summary>
	private IEnumerator DoShowAnim() {
		inAnimation.Stop();
		outAnimation.Stop();
		yield return StartCoroutine(inAnimation.PlayCoroutine(null));
		yield return new WaitForSeconds(delay);
		yield return StartCoroutine(outAnimation.PlayCoroutine(null));
		NavigationManager.instance.Pop(false);
	}

}
