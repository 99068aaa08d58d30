/*
 * Shows and fades the text label of one sidebar button. Hovering in the WorldOfMusic scene hands
 * off to LabelsController.HideAllExcept, which shows the hovered label and restarts fades on the
 * others. Leaving the button fades its label at once. Every fade is a HideLabel coroutine on this
 * component, so the handlers and EnableLabel stop all running coroutines first, leaving at most
 * one fade active.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class ButtonLabelController : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private SidebarController sidebarController;
    [SerializeField] private LabelsController labelsController;
    [SerializeField] public TextMeshProUGUI buttonLabel;

    public void OnPointerEnter(PointerEventData pointerEventData)
    {
        // The object named Spread Sheet is excluded here and in HideLabel, so its label never
        // fades.
        if (SceneManager.GetActiveScene().name == "WorldOfMusic" && gameObject.name != "Spread Sheet")
        {
            if (!sidebarController.isExitSliderVisible && !sidebarController.isSearchBarVisible)
            {
                StopAllCoroutines();
                labelsController.HideAllExcept(buttonLabel.gameObject);
            }
        }
    }

    public void OnPointerExit(PointerEventData pointerEventData)
    {
            StopAllCoroutines();
            StartCoroutine(HideLabel(0));
    }

    public void StopFadeCoroutine()
    {
        StopAllCoroutines();
    }

    public IEnumerator HideLabel(float time)
    {
        yield return new WaitForSeconds(time);
        if (gameObject.name != "Spread Sheet")
        {
            // Alpha drops by 2 per second of frame time, so a fully opaque label fades out in
            // about half a second. The loop ends once alpha reaches zero or below.
            while(buttonLabel.color.a > 0)
            {
                buttonLabel.color = new Color(buttonLabel.color.r, buttonLabel.color.g, buttonLabel.color.b, buttonLabel.color.a - Time.deltaTime * 2);
                yield return null;
            }
        }
    }

    public void EnableLabel()
    {
        StopAllCoroutines();
        buttonLabel.GetComponent<TextMeshProUGUI>().color = new Color(buttonLabel.color.r, buttonLabel.color.g, buttonLabel.color.b, 1);
        StartCoroutine(HideLabel(2));
    }
}
