/*
 * Shows one tooltip at a time near the pointer. Static Show and Hide calls go to the single
 * instance that Awake registers. Show restarts a coroutine that sets the text, waits for the end
 * of the frame, places the box and then scales and fades it in. Hide stops that coroutine and
 * scales and fades the box out. The tooltip is made visible or invisible by switching the canvas
 * camera's GameObject on or off. Placement turns the pointer position into a world point and then
 * keeps the box within the canvas rect.
 */
using System.Collections;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class TooltipsManager : MonoBehaviour
{
    //=========================================================================
    [SerializeField] private bool enableTooltips = true;

    [Space]
    [SerializeField] private RectTransform tooltipRectTransform;
    [SerializeField] private TextMeshProUGUI tooltipText;
    [SerializeField] private Canvas canvas;
    private RectTransform canvasRectTransform;
    private CanvasGroup tooltipGraphics;
    private Coroutine showTooltipRoutine;
    /// <summary>
    /// Show sets this and Hide clears it, so a second Hide with no Show in between does nothing.
    /// </summary>
    private bool isShowingTooltip;

    private static TooltipsManager instance;

    //=========================================================================
    private void Awake()
    {
        // Later instances only log an error and are neither registered nor initialized, so the
        // static calls always use the first instance.
        if (instance != null)
        {
            Debug.LogError("ERROR: Multiple instances of TooltipsManager!");
            return;
        }

        SetEnabled(false);

        instance = this;
        instance.Initialize();
    }

    private void Initialize()
    {
        tooltipRectTransform.pivot = new Vector2(0.5f, 0.5f);
        tooltipGraphics = tooltipRectTransform.GetComponent<CanvasGroup>();
        tooltipGraphics.alpha = 0;
    }

    //=========================================================================
    public static void Show(PointerEventData eventData, string text)
    {
        if (instance == null)
        {
            LogUninitializedError();
            return;
        }

        if (instance.enableTooltips == false) return;

        instance.isShowingTooltip = true;
        // A new Show cancels any pending one, so only the latest text and pointer position are
        // used.
        if (instance.showTooltipRoutine != null) instance.StopCoroutine(instance.showTooltipRoutine);
        instance.showTooltipRoutine = instance.StartCoroutine(instance.ShowTooltip(eventData, text));
    }

    public static void Hide()
    {
        if (instance == null) return;

        if (instance.enableTooltips == false) return;
        
        if (instance.isShowingTooltip == false) return;

        instance.isShowingTooltip = false;

        instance.HideTooltip();
    }

    //=========================================================================
    private IEnumerator ShowTooltip(PointerEventData eventData, string text)
    {
        tooltipText.text = text;
        // The box is positioned and sized only after this frame ends, which is after the new text
        // has been assigned.
        yield return new WaitForEndOfFrame();

        if (canvasRectTransform == null)
        {
            canvasRectTransform = canvas.GetComponent<RectTransform>();
        }

        PositionTooltip(eventData, tooltipRectTransform, canvas, canvasRectTransform);

        AnimateShowTooltip();
    }

    private void HideTooltip()
    {
        // Stopping the pending routine keeps a Show that is still waiting for the frame end from
        // bringing the tooltip back after this hide.
        if (showTooltipRoutine != null)
        {
            StopCoroutine(showTooltipRoutine);
            showTooltipRoutine = null;
        }

        AnimateHideTooltip();
    }

    //=========================================================================
    private void AnimateShowTooltip()
    {
        tooltipRectTransform.DOKill();
        tooltipGraphics.DOKill();

        tooltipRectTransform.DOScale(Vector3.one, 0.25f).SetEase(Ease.Linear);
        tooltipGraphics.DOFade(1, 0.25f).SetEase(Ease.Linear);
        SetEnabled(true);
    }

    private void AnimateHideTooltip()
    {
        tooltipRectTransform.DOKill();
        tooltipGraphics.DOKill();

        tooltipRectTransform.DOScale(Vector3.one * 1.5f, 0.125f).SetEase(Ease.Linear);
        // The camera is switched off only when the fade completes. The DOKill calls at the start
        // of a later Show kill this tween before it completes, so its callback never runs.
        tooltipGraphics.DOFade(0, 0.125f).SetEase(Ease.Linear).OnComplete(() => SetEnabled(false));
    }

    //=========================================================================
    private void SetEnabled(bool enabled)
    {
        canvas.worldCamera.gameObject.SetActive(enabled);
    }

    private static void PositionTooltip(PointerEventData eventData, RectTransform tooltipRectTransform, Canvas canvas, RectTransform canvasRectTransform)
    {
        var position = eventData.position;
        // The screen point becomes a world point through the canvas camera, with z forced to 0.
        var worldPoint = canvas.worldCamera.ScreenToWorldPoint(position);
        worldPoint.z = 0;
        tooltipRectTransform.position = worldPoint;
        
        KeepRectTransformInsideScreen(tooltipRectTransform, canvasRectTransform);
    }

    private static void KeepRectTransformInsideScreen(RectTransform rectTransform, RectTransform screenRectTransform)
    {
        var pivot = rectTransform.pivot;
        var size = rectTransform.rect;
        var screen = screenRectTransform.rect;
        var anchoredPosition = rectTransform.anchoredPosition;
        
        if (PointerInput.InputMode == PointerInput.Mode.Touch)
        {
            // This moves the box so that the configured pivot, not the centre, sits on the
            // pointer. For example, a 200x100 box with a configured pivot of (0.5, 0) gives an
            // offset of (0, -50). Subtracting that raises the box by 50, so its bottom edge meets
            // the pointer.
            anchoredPosition -= Vector2.Scale(TooltipsManagerConfiguration.TooltipPivotForTouch - pivot, size.size);
            anchoredPosition += TooltipsManagerConfiguration.TooltipOffsetForTouch;
        }
        else
        {
            anchoredPosition -= Vector2.Scale(TooltipsManagerConfiguration.TooltipPivotForMouse - pivot, size.size);
        }
        
        // Each edge is tested using the share of width or height on that side of the pivot. For
        // example, with width 200, pivot 0.5 and an xMin of -400, x is raised to at least -300.
        if (anchoredPosition.x - size.width * pivot.x < screen.xMin)
            anchoredPosition.x = screen.xMin + size.width * pivot.x;

        if (anchoredPosition.x + size.width * (1 - pivot.x) > screen.xMax)
            anchoredPosition.x = screen.xMax - size.width * (1 - pivot.x);

        if (anchoredPosition.y - size.height * pivot.y < screen.yMin)
            anchoredPosition.y = screen.yMin + size.height * pivot.y;

        if (anchoredPosition.y + size.height * (1 - pivot.y) > screen.yMax)
            anchoredPosition.y = screen.yMax - size.height * (1 - pivot.y);

        rectTransform.anchoredPosition = anchoredPosition;
    }

    //=========================================================================
    private static void LogUninitializedError()
    {
        Debug.LogError("ERROR: TooltipsManager is not initialized!");
    }
}
