using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps optional sliders and a ScrollRect on the same object in sync both ways.
/// </summary>
public class ScrollRectSliderExtension : MonoBehaviour
{
    public Slider VerticalSlider;
    public Slider HorizontalSlider;

    ScrollRect scrollRect;

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();

        if (VerticalSlider != null)
        {
            VerticalSlider.onValueChanged.AddListener(onVerticalSliderValueChanged);
            // The two listeners feed each other, so each change loops back once. It settles
            // because setting the same value does not invoke the event again.
            scrollRect.onValueChanged.AddListener(updateVerticalSlider);
        }

        if (HorizontalSlider != null)
        {
            HorizontalSlider.onValueChanged.AddListener(onHorizontalSliderValueChanged);
            scrollRect.onValueChanged.AddListener(updateHorizontalSlider);
        }
    }

    void OnDestroy()
    {
        if (VerticalSlider != null)
        {
            VerticalSlider.onValueChanged.RemoveListener(onVerticalSliderValueChanged);
            scrollRect.onValueChanged.RemoveListener(updateVerticalSlider);
        }

        if (HorizontalSlider != null)
        {
            HorizontalSlider.onValueChanged.RemoveListener(onHorizontalSliderValueChanged);
            scrollRect.onValueChanged.RemoveListener(updateHorizontalSlider);
        }
    }

    /// <summary>
    /// Runs in LateUpdate so the visibility check uses sizes laid out this frame.
    /// </summary>
    void LateUpdate()
    {
        updateSlidersVisibility();
    }

    void onVerticalSliderValueChanged(float value)
    {
        scrollRect.verticalNormalizedPosition = value;
    }

    void onHorizontalSliderValueChanged(float value)
    {
        scrollRect.horizontalNormalizedPosition = value;
    }

    void updateVerticalSlider(Vector2 value)
    {
        VerticalSlider.value = value.y;
    }

    void updateHorizontalSlider(Vector2 value)
    {
        HorizontalSlider.value = value.x;
    }

    void updateSlidersVisibility()
    {
        if (VerticalSlider != null)
        {
            // The 0.01 tolerance hides the slider when the content only just fits, so it does not
            // flicker from rounding.
            if (scrollRect.viewport.rect.height > scrollRect.content.rect.height - 0.01f)
            {
                // Checks activeSelf first to avoid calling SetActive every frame.
                if (VerticalSlider.gameObject.activeSelf)
                {
                    VerticalSlider.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!VerticalSlider.gameObject.activeSelf)
                {
                    VerticalSlider.gameObject.SetActive(true);
                }
            }
        }

        if (HorizontalSlider != null)
        {
            if (scrollRect.viewport.rect.width > scrollRect.content.rect.width - 0.01f)
            {
                if (HorizontalSlider.gameObject.activeSelf)
                {
                    HorizontalSlider.gameObject.SetActive(false);
                }
            }
            else
            {
                if (!HorizontalSlider.gameObject.activeSelf)
                {
                    HorizontalSlider.gameObject.SetActive(true);
                }
            }
        }
    }
}
