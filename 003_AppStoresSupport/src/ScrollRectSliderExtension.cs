using UnityEngine;
using UnityEngine.UI;

/* This script makes it easier to add sliders when using a ScrollRect. When using scroll wheels or buttons,
   with this script you always get a nice snap (no inbetween stops).
 */

/* If not specified otherwise, the sliders will be enabled when the content width/height is bigger than the
   viewport width/height, and disabled when the content width/height is smaller than the viewport
   width/height (i.e. there is nothing to scroll). You can change the behaviour by changing the minimum
   (content is empty) slider values as required. */
public class ScrollRectSliderExtension : MonoBehaviour
{
    /// <summary>
    /// Either slider may be left null; that axis is then neither synced nor shown.
    /// </summary>
    public Slider VerticalSlider;
    public Slider HorizontalSlider;

    /// <summary>
    /// Taken from this GameObject in Awake, so a ScrollRect must sit on the same object.
    /// </summary>
    private ScrollRect scrollRect;

    /// <summary>
    /// Both directions are listened to; setting a value to what it already is raises no new change,
    /// so the two updates do not loop.
    /// </summary>
    private void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();

        // Register events
        if (VerticalSlider != null)
        {
            VerticalSlider.onValueChanged.AddListener(onVerticalSliderValueChanged);
            scrollRect.onValueChanged.AddListener(updateVerticalSlider);
        }

        if (HorizontalSlider != null)
        {
            HorizontalSlider.onValueChanged.AddListener(onHorizontalSliderValueChanged);
            scrollRect.onValueChanged.AddListener(updateHorizontalSlider);
        }
    }

    private void OnDestroy()
    {
        // Remove registered events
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

    // Needed for initialization, otherwise the slider will be wrongly set to visible/hidden
    private void LateUpdate()
    {
        updateSlidersVisibility();
    }


    // Update scroll position when slider changes
    private void onVerticalSliderValueChanged(float value)
    {
        scrollRect.verticalNormalizedPosition = value;
    }

    private void onHorizontalSliderValueChanged(float value)
    {
        scrollRect.horizontalNormalizedPosition = value;
    }

    // Update slider when scroll position changes
    private void updateVerticalSlider(Vector2 value)
    {
        VerticalSlider.value = value.y;
    }

    private void updateHorizontalSlider(Vector2 value)
    {
        HorizontalSlider.value = value.x;
    }


    // Enable or disable the sliders
    private void updateSlidersVisibility()
    {
        if (VerticalSlider != null)
        {
            // Use 0.01f epsilon to avoid the following case: Content fills the entire viewport. In this case always the slider stays enabled,
            // because the content height will always be slightly bigger than the viewport height.
            if (scrollRect.viewport.rect.height > scrollRect.content.rect.height - 0.01f)
            {
                // Activation is only changed on a real switch, which avoids needless enable and
                // disable calls each frame.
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
            // Use 0.01f epsilon to avoid the following case: Content fills the entire viewport. In this case always the slider stays enabled,
            // because the content width will always be slightly bigger than the viewport width.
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
