/*
 * Forwards the pointer enter, exit, down, up and click events this object gets from the
 * EventSystem to Target, with the same event data. Another object can then react to pointer input
 * on this object's area.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PointerEventsDispatcher : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler,
	IPointerDownHandler, IPointerUpHandler, IPointerClickHandler {
	/// <summary>
	/// ExecuteEvents.Execute runs only the handlers on Target itself; its parents and children are
	/// not searched.
	/// </summary>
	public GameObject Target;

	public void OnPointerEnter(PointerEventData ev) {
		ExecuteEvents.Execute(Target, ev, ExecuteEvents.pointerEnterHandler);
	}

	public void OnPointerExit(PointerEventData ev) {
		ExecuteEvents.Execute(Target, ev, ExecuteEvents.pointerExitHandler);
	}

	public void OnPointerDown(PointerEventData ev) {
		ExecuteEvents.Execute(Target, ev, ExecuteEvents.pointerDownHandler);
	}

	public void OnPointerUp(PointerEventData ev) {
		ExecuteEvents.Execute(Target, ev, ExecuteEvents.pointerUpHandler);
	}

	public void OnPointerClick(PointerEventData ev) {
		ExecuteEvents.Execute(Target, ev, ExecuteEvents.pointerClickHandler);
	}
}
