/*
 * Moves and resizes a viewport and its background together between two configured layouts: the
 * enabled size and position while this component is enabled, and the disabled ones while it is
 * disabled.
 */
using UnityEngine;

public class HorizontalSliderEvents : MonoBehaviour
{
    [Header("Size")]
    [SerializeField] private Vector2 enabledSize;
    [SerializeField] private Vector2 disabledSize;

    [Header("Position")]
    [SerializeField] private Vector2 enabledPosition;
    [SerializeField] private Vector2 disabledPosition;

    [Header("References")]
    [SerializeField] private RectTransform viewport;
    [SerializeField] private RectTransform background;


    private void OnEnable()
    {
        // Both rects get identical values so the background stays aligned with the viewport.
        viewport.sizeDelta = enabledSize;
        background.sizeDelta = enabledSize;

        viewport.anchoredPosition = enabledPosition;
        background.anchoredPosition = enabledPosition;
    }

    private void OnDisable()
    {
        viewport.sizeDelta = disabledSize;
        background.sizeDelta = disabledSize;

        viewport.anchoredPosition = disabledPosition;
        background.anchoredPosition = disabledPosition;
    }
}
