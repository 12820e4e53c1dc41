using UnityEngine;

/// <summary>
/// A zoom button whose create returns its own type.
/// </summary>
public class GGZoomButton : UIZoomButton
{
    public static new GGZoomButton create(UIToolkit toolkit, string filename, string highlightedFilename, int xPos, int yPos)
    {
        return create<GGZoomButton>(toolkit, filename, highlightedFilename, xPos, yPos);
    }
} // GGZoomButton
