/*
 * A ScrollRect that reverses the off-axis scroll delta when only one axis can scroll, then hands
 * the event to ScrollRect's own handling.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CustomScrollRect : ScrollRect
{
    //=========================================================================
    public override void OnScroll(PointerEventData data)
    {
        if (IsActive() == false) return;

        var delta = data.scrollDelta;
        // With horizontal-only scrolling, a wheel delta of (0, 1) becomes (0, -1).
        if (horizontal && vertical == false)
        {
            delta.y *= -1;
        }
        if (vertical && horizontal == false)
        {
            delta.x *= -1;
        }

        data.scrollDelta = delta;

        base.OnScroll(data);
    }
}
