/*
 * Extends a custom scroll rect so other code can react when a drag starts or ends, by assigning
 * callbacks that run after the base drag handling.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ScrollRectWithDragEvents : CustomScrollRect
{
    public System.Action OnBeginDragAction;
    public System.Action OnEndDragAction;

    public override void OnBeginDrag(PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);

        OnBeginDragAction?.Invoke();
    }

    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        OnEndDragAction?.Invoke();
    }
}
