/*
 * Positions the slider child across this sprite's width by a fraction.
 */
using UnityEngine;

public class HitSlider : MonoBehaviour
{
	public GameObject slider;

	float width;

	void OnEnable ()
	{
		var sprite = GetComponent<UISprite>();
		width = sprite.width;
		slider.transform.localPosition = new Vector3(-width / 2, 0, 0);
	}

	public void UpdateSlider(float fractionalExtension)
	{
		// Width 200, fraction 0.5: x = -100 + 100 = 0, the centre.
		slider.transform.localPosition = new Vector3(-width / 2 + width * fractionalExtension, 0, 0);
	}
}
