/*
 * Each time it is enabled, aligns the top item within the scroll view.
 */
using UnityEngine;

public class PlayerInfoSelectLayer : MonoBehaviour {
    public UIWidget topItem;
    public UIScrollView view;

    void OnEnable() {
        UITools.AlignToTopOnScroll(topItem, view, 8f);
    }
}
