/*
 * Shows one tooltip at a time near the pointer; the tooltip is created from a Resources prefab on
 * the first Show. Showing waits out the delay in a coroutine and drops the request if the input
 * mode changed meanwhile. It then sets the text, waits for the end of the frame, positions the
 * tooltip inside the canvas, and scales and fades it in. Hiding stops any pending show and scales
 * the tooltip up while fading it out. The canvas camera is deactivated when that fade ends, and
 * showing reactivates it.
 */
using DG.Tweening;
using System.Collections;
using TMPro;
using UnityEngine;

public class Tooltips : MonoBehaviour {
    private static Tooltips instance;

    [SerializeField]
    private RectTransform tooltip;
    [SerializeField]
    private TextMeshProUGUI text;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private CanvasGroup tooltipGraphics;

    public const float tooltipDelay = 0.5f;
    const float tooltipForwardAnimationDuration = .25f;
    const float tooltipBackwardAnimationDuration = .125f;
    const float touchOffsetY = 70;

    RectTransform canvasRectTransform;

    IEnumerator showTooltipRoutine;

    /// <summary>
    /// The delay defaults to the shared 0.5 s value.
    /// </summary>
    public static void Show(string text, float tooltipDelay = tooltipDelay) {
        if (instance == null) {
            var tooltipPrefab = Resources.Load<GameObject>("Prefabs/Tooltip");
            var instanceObj = Instantiate(tooltipPrefab);
            instance = instanceObj.GetComponent<Tooltips>();

            // A new tooltip starts transparent, so it is not visible before its first fade-in.
            instance.tooltipGraphics.alpha = 0;
        }
        instance.showTooltip(text, tooltipDelay, tooltipForwardAnimationDuration);
    }

    public static void Hide() {
        if (instance != null) {
            instance.hideTooltip(tooltipBackwardAnimationDuration);
        }
    }

    void showTooltip(string text, float delay, float duration) {
        // Null or empty text shows nothing and leaves any visible tooltip or pending show
        // untouched.
        if (string.IsNullOrEmpty(text)) return;

        // A new show replaces a pending one, so only the latest text appears.
        if (showTooltipRoutine != null) {
            StopCoroutine(showTooltipRoutine);
        }
        showTooltipRoutine = animateShowTooltip(text, delay, duration);
        StartCoroutine(showTooltipRoutine);
    }

    void hideTooltip(float duration) {
        animateHideTooltip(duration);
    }

    IEnumerator animateShowTooltip(string text, float delay, float duration) {
        if (delay > 0f) {
            var inputMode = PointerInput.InputMode;
            yield return new WaitForSeconds(delay);
            // The show is dropped if the input mode switched between mouse and touch during the
            // delay.
            if (inputMode != PointerInput.InputMode) yield break;
        }

        this.text.text = text;
        // Waiting until the end of the frame means the rect read by positionTooltip is taken after
        // that frame's updates have run with the new text.
        yield return Yielders.EndOfFrame;
        positionTooltip();

        // Running tweens are killed so that a hide in progress does not fight the fade-in.
        tooltip.DOKill();
        tooltipGraphics.DOKill();

        tooltip.DOScale(Vector3.one, duration).SetEase(Ease.Linear);
        tooltipGraphics.DOFade(1f, duration).SetEase(Ease.Linear);

        instance.canvas.worldCamera.gameObject.SetActive(true);
    }

    void animateHideTooltip(float duration) {
        if (showTooltipRoutine != null) {
            StopCoroutine(showTooltipRoutine);
        }

        tooltip.DOKill();
        tooltipGraphics.DOKill();

        tooltip.DOScale(Vector3.one * 1.5f, duration).SetEase(Ease.Linear);
        tooltipGraphics.DOFade(0f, duration).SetEase(Ease.Linear).OnComplete(() => {
            instance.canvas.worldCamera.gameObject.SetActive(false);
        });
    }

    void positionTooltip() {
        if (canvasRectTransform == null) {
            canvasRectTransform = canvas.GetComponent<RectTransform>();
        }

        Vector2 inputPos;
        if (PointerInput.InputMode == InputMode.Touch) {
            inputPos = Input.GetTouch(0).position;
        } else {
            inputPos = Input.mousePosition;
        }

        // The screen position is converted to world space through the canvas camera, and z is set
        // to zero.
        Vector3 mousePosOnCanvas = canvas.worldCamera.ScreenToWorldPoint(inputPos);
        mousePosOnCanvas.z = 0;

        tooltip.position = mousePosOnCanvas;

        var size = tooltip.rect;
        var pos = tooltip.localPosition;

        // The tooltip moves up by half its height. On touch it moves up another 70 units so the
        // finger does not cover it; with a mouse it moves right by half its width.
        pos.y += 0.5f * size.height;
        if (PointerInput.InputMode == InputMode.Touch) {
            pos.y += touchOffsetY;
        } else {
            pos.x += 0.5f * size.width;
        }

        var pivot = tooltip.pivot;
        var canvasRect = canvasRectTransform.rect;
        float canvasWidth = canvasRect.width / 2;
        float canvasHeight = canvasRect.height / 2;

        // Each edge is clamped to half the canvas size, taking the pivot into account. For
        // example, with a width of 200, a pivot x of 0.5 and a canvas width of 1000, pos.x is held
        // at or above -500 + 100 = -400.
        if (pos.x - size.width * pivot.x < -canvasWidth) {
            pos.x = -canvasWidth + size.width * pivot.x;
        }

        if (pos.x + size.width * (1f - pivot.x) > canvasWidth) {
            pos.x = canvasWidth - size.width * (1f - pivot.x);
        }

        if (pos.y - size.height * pivot.y < -canvasHeight) {
            pos.y = -canvasHeight + size.height * pivot.y;
        }

        if (pos.y + size.height * (1f - pivot.y) > canvasHeight) {
            pos.y = canvasHeight - size.height * (1f - pivot.y);
        }

        tooltip.localPosition = pos;
    }
}
