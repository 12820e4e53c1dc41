/*
 * Draws a bocce ball from stacked pooled sprites: a shadow disc, the colored background, the
 * pattern, a light overlay and a shadow overlay. Sizes come from the host UIWidget, and depth
 * rises with pool order. In the editor the layers are rebuilt every frame so edits show at once.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class UIBocceBall : MonoBehaviour {

	public UISprite spritePrefab;

	/// <summary>
	/// Scale and offset of the drop shadow, as fractions of the widget size and of the shadow size.
	/// </summary>
	public Vector3 shadowScale;
	public Vector3 shadowDisplace;

	public List<UISprite> sprites = new List<UISprite>();

	public string patternSpriteName;
	public Color color = Color.white;
	public Color patternColor = Color.black;
	public string bckSpriteName = "BocceMask";

	public void SetBocceBall(BocceShopConfig.BocceConfig bocce) {
		patternSpriteName = bocce.patternSpriteName;
		patternColor = bocce.patternColor;
		color = bocce.bocceColor;
		bckSpriteName = bocce.bckSpriteName;
		Init();
	}

	private void Init() {
		// Nothing is built without a prefab to clone.
		if (spritePrefab == null) return;

		UIWidget widget = GetComponent<UIWidget>();

		UITools.SetActive(spritePrefab, false);
		int index = 0; UISprite sprite = null;

		index = GetNextSprite(index, out sprite);
		// Example: a widget 100 by 100 with shadowScale (0.8, 0.2) gives an 80 by 20 shadow.
		sprite.width = (int) (widget.width * shadowScale.x);
		sprite.height = (int) (widget.height * shadowScale.y);
		// This is set after GetNextSprite resets the position. With height 100, shadow height 20
		// and shadowDisplace.y of 0.5, y is -50 - 10 = -60.
		sprite.cachedTransform.localPosition = new Vector3(0, -widget.height * 0.5f, 0) - new Vector3(sprite.width * shadowDisplace.x, sprite.height * shadowDisplace.y, 0);
		sprite.spriteName = "DiscShadow";
		sprite.color = Color.black;

		index = GetNextSprite(index, out sprite);
		sprite.width = widget.width;
		sprite.height = widget.height;
		sprite.spriteName = bckSpriteName;
		sprite.color = color;

		index = GetNextSprite(index, out sprite);
		sprite.width = widget.width;
		sprite.height = widget.height;
		sprite.spriteName = patternSpriteName;
		sprite.color = patternColor;

		index = GetNextSprite(index, out sprite);
		sprite.width = widget.width;
		sprite.height = widget.height;
		sprite.spriteName = "BocceLightOverlay";
		sprite.color = Color.white;

		index = GetNextSprite(index, out sprite);
		sprite.width = widget.width;
		sprite.height = widget.height;
		sprite.spriteName = "BocceShadow";
		sprite.color = Color.black;


		// Depth follows pool order above the widget's own depth, so later layers draw over earlier
		// ones.
		for (int i = 0; i < sprites.Count; i++) {
			UISprite item = sprites[i];
			item.depth = widget.depth + i;
		}
	}

	void Update() {
		// With ExecuteInEditMode, this rebuilds the layers every frame in the editor, including
		// play mode there.
		if (Application.isEditor) Init();
	}

	private int GetNextSprite(int index, out UISprite sprite) {
		if (index >= sprites.Count) {
			// A new sprite is cloned only when the pool is short; each Init takes five sprites in
			// the same order.
			var newSprite = NGUITools.AddChild(gameObject, spritePrefab.gameObject).GetComponent<UISprite>();
			sprites.Add(newSprite);
		}

		sprite = sprites[index];
		sprite.cachedTransform.localPosition = Vector3.zero;
		UITools.SetActive(sprite, true);
		return ++index;
	}
}
