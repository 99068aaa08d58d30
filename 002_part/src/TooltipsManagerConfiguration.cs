using UnityEngine;

/// <summary>
/// Where TooltipsManager puts a tooltip: the pivot of the tooltip that sits on the pointer, and on
/// touch an offset that keeps the finger off it. The same placement as 003's Tooltips.
/// </summary>
public static class TooltipsManagerConfiguration
{
    //=========================================================================
    // On touch the tooltip is centred above the finger and 70 units higher.
    public static readonly Vector2 TooltipPivotForTouch = new Vector2(0.5f, 0f);
    public static readonly Vector2 TooltipOffsetForTouch = new Vector2(0f, 70f);

    // With a mouse the tooltip's bottom left corner sits on the pointer.
    public static readonly Vector2 TooltipPivotForMouse = new Vector2(0f, 0f);
}
