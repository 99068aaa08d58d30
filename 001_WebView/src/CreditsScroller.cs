using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// a ScrollRect that communicates whenever the user begins and stops pressing
//   this way, the credits controller can know that it should reposition or interrupt
//   the credits scroll
public class CreditsScroller : ScrollRect {
    /// <summary>
    /// Invoked without a null check, so both actions must be set before any drag.
    /// </summary>
    public Action OnBeginDragAction;
    public Action OnEndDragAction;

    public override void OnBeginDrag(PointerEventData eventData) {
        base.OnBeginDrag(eventData);

        // Called after the base ScrollRect has handled the drag start.
        OnBeginDragAction();
    }

    public override void OnEndDrag(PointerEventData eventData) {
        base.OnEndDrag(eventData);

        OnEndDragAction();
    }
}
