/*
 * Shows a localized tooltip for a UI element: with a mouse, on hover after the shared delay; with
 * touch, after a long press and with no delay. Pointer down hides any tooltip and starts a
 * coroutine that checks the pointer phase every frame. Pointer up or exit hides the tooltip and
 * stops that coroutine. The text is looked up from translationPath at show time, so a changed path
 * takes effect on the next tooltip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LocalizedTooltip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler {
    [SerializeField]
    public string translationPath;
    [SerializeField]
    private bool dontCancelLongPress;

    private Graphic graphic;
    /// <summary>
    /// Running long-press coroutine, kept so that stopTooltip can stop it; null when none is
    /// running.
    /// </summary>
    private IEnumerator longPressRoutine;
    /// <summary>
    /// Set to false once GetComponent finds no Graphic, so the lookup is not repeated. While it is
    /// false, the tooltip is shown without a Graphic check.
    /// </summary>
    private bool maybeHasGraphic = true;

    public void OnPointerEnter(PointerEventData ev) {
        if (PointerInput.InputMode == InputMode.Mouse) {
            ShowTooltip(ev, Tooltips.tooltipDelay);
        }
    }

    public void OnPointerUp(PointerEventData ev) {
        stopTooltip();
    }

    public void OnPointerExit(PointerEventData ev) {
        stopTooltip();
    }

    public void OnPointerDown(PointerEventData ev) {
        Tooltips.Hide();
        longPressRoutine = handleLongPress(ev);
        StartCoroutine(longPressRoutine);
    }

    public void SetTranslationPath(string newPath) {
        translationPath = newPath;
    }

    public string GetTranslationPath() {
        return translationPath;
    }

    public void ShowTooltip(PointerEventData ev, float tooltipDelay) {
        // Ignores events whose position lies outside this element's rect, for example a long press
        // that has drifted off it.
        if (!RectTransformUtility.RectangleContainsScreenPoint((RectTransform)transform, ev.position, ev.enterEventCamera)) return;

        if (maybeHasGraphic && graphic == null) {
            graphic = GetComponent<Graphic>();
            if (graphic == null) {
                maybeHasGraphic = false;
            }
        }

        // An element whose Graphic is disabled shows no tooltip.
        if (!maybeHasGraphic || graphic.enabled) {
            Tooltips.Show(Language.Get(translationPath), tooltipDelay);
        }
    }

    private IEnumerator handleLongPress(PointerEventData ev) {
        while (true) {
            yield return null;
            if (PointerInput.Phase == PointerPhase.Long) {
                longPressRoutine = null;

                if (PointerInput.InputMode == InputMode.Touch) {
                    if (!dontCancelLongPress) {
                        // On touch, unless dontCancelLongPress is set, the long press becomes a
                        // cancelled press: the click is blocked, and exit and up events are sent
                        // to the pressed object. The tooltip is shown only after these events, so
                        // any hide they trigger happens first.
                        ev.eligibleForClick = false;
                        ExecuteEvents.Execute<IPointerExitHandler>(ev.pointerPress, ev, ExecuteEvents.pointerExitHandler);
                        ExecuteEvents.Execute<IPointerUpHandler>(ev.pointerPress, ev, ExecuteEvents.pointerUpHandler);
                    }
                    ShowTooltip(ev, 0f);
                }
                yield break;
            }
        }
    }

    private void stopTooltip() {
        Tooltips.Hide();
        if (longPressRoutine != null) {
            StopCoroutine(longPressRoutine);
            longPressRoutine = null;
        }
    }
}
