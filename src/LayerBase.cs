using UnityEngine;

public delegate void OnClickAction();
public delegate void OnClickActionWithTag(int tag);

/// <summary>
/// One screen of the main menu. Menu shows one layer at a time and calls onEnter and onExit as it
/// switches between them.
/// </summary>
public class LayerBase : UIAbstractContainer
{
    public virtual void onEnter()
    {
    }

    public virtual void onExit()
    {
    }
} // LayerBase
