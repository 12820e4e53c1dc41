/*
 * Places a colored, labelled line for one stage group across a horizontal span, with edge sprites
 * matching the given height.
 */
using UnityEngine;
using System;

public class StageGroupLine : MonoBehaviour {
    public UILabel label;
    public UISprite line;
    public UISprite leftEdge;
    public UISprite rightEdge;
    public int additionalWidth = 300;
    public int sizeQuant = 32;
    public void Init(PlayerCareerStageDefinition.StageGroupDefinition group, int minx, int maxx, float height) {
        // Pads both ends by additionalWidth, so a span of 0 to 500 becomes -300 to 800.
        maxx += additionalWidth;
        minx -= additionalWidth;
        gameObject.SetActive(true);
        label.text = group.name.ToUpper();
        line.color = Color.Lerp(group.color, Color.black, 0.25f);
        leftEdge.color = rightEdge.color = group.color;

        var widget = GetComponent<UIWidget>();
        var pos = widget.cachedTransform.localPosition;
        pos.x = group.position.x;
        pos.y = group.position.y;
        widget.cachedTransform.localPosition = pos;
        pos.y = 0;

        // Rounds the width up to a multiple of sizeQuant: an 1100 span with a quant of 32 gives 35
        // * 32 = 1120.
        line.width = Mathf.CeilToInt(Mathf.Abs(maxx - minx) / (float)sizeQuant) * sizeQuant;
        // Subtracting group.position.x places the line's center at the span midpoint.
        pos.x = -group.position.x + (maxx + minx) * 0.5f;
        line.cachedTransform.localPosition = pos;

        leftEdge.height = Mathf.FloorToInt(height);
        rightEdge.height = Mathf.FloorToInt(height);
    }
}
