using System.Collections;
using UnityEngine;

/// <summary>
/// A widget animation of a fixed duration.
/// </summary>
public class UIAnimationElement : MonoBehaviour {

	public float duration = 0.5f;

	public void Play() {
		Stop();
		StartCoroutine(PlayCoroutine(null));
	}

	public void Stop() {
		StopAllCoroutines();
	}

	public IEnumerator PlayCoroutine(System.Action onComplete) {
		yield return new WaitForSeconds(duration);
		if (onComplete != null) onComplete();
	}
}
