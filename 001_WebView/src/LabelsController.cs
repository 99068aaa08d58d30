/*
 * Coordinates the hover labels of the sidebar buttons in two sets, one for the main buttons and
 * one for the extra tools, and picks the set from SidebarController.isExtraToolsVisible. On
 * enable, every label of the current set is shown at full alpha and fades after two seconds, and
 * the other set is deactivated. While the user hovers, HideAllExcept shows the chosen label and
 * starts an immediate fade on the rest of that set. Each label's parent must carry a
 * ButtonLabelController, which owns the fade coroutines.
 */
using UnityEngine;

public class LabelsController : MonoBehaviour
{
    [SerializeField] private SidebarController sidebarController;
    [SerializeField] private GameObject[] labelsMain, labelsTools;

    ButtonLabelController parentControllerMain, parentControllerTools;

    void OnEnable()
    {
        Enable();
    }

    /// <summary>
    /// Only the current set is walked. A label from the other set matches nothing here, so it is
    /// left unchanged.
    /// </summary>
    public void HideAllExcept(GameObject highlightedLabel)
    {
        if (!sidebarController.isExtraToolsVisible)
        {
            for (int i = 0; i < labelsMain.Length; i++)
            {
                if (labelsMain[i].gameObject != highlightedLabel)
                {
                    labelsMain[i].transform.parent.GetComponent<ButtonLabelController>().StopAllCoroutines();
                    // The fade runs on the button's own coroutine list, so its StopAllCoroutines
                    // halts it when the label is hovered again.
                    labelsMain[i].transform.parent.GetComponent<ButtonLabelController>().StartCoroutine(labelsMain[i].transform.parent.GetComponent<ButtonLabelController>().HideLabel(0));
                }
                else if (labelsMain[i].gameObject == highlightedLabel)
                {
                    // SetActive is needed because Enable deactivates one set's labels while the
                    // other set is shown. EnableLabel then sets full alpha and schedules the fade.
                    labelsMain[i].SetActive(true);
                    labelsMain[i].transform.parent.GetComponent<ButtonLabelController>().EnableLabel();
                }
            }
        }
        else
        {
            for (int i = 0; i < labelsTools.Length; i++)
            {
                if (labelsTools[i].gameObject != highlightedLabel)
                {
                    labelsTools[i].transform.parent.GetComponent<ButtonLabelController>().StopAllCoroutines();
                    labelsTools[i].transform.parent.GetComponent<ButtonLabelController>().StartCoroutine(labelsTools[i].transform.parent.GetComponent<ButtonLabelController>().HideLabel(0));
                }
                else if (labelsTools[i].gameObject == highlightedLabel)
                {
                    labelsTools[i].SetActive(true);
                    labelsTools[i].transform.parent.GetComponent<ButtonLabelController>().EnableLabel();
                }
            }
        }
    }

    void Enable()
    {
        // Stops only this component's coroutines. Label fades belong to the button controllers and
        // are reset by EnableLabel.
        StopAllCoroutines();
        if (!sidebarController.isExtraToolsVisible)
        {
            for (int i = 0; i < labelsMain.Length; i++)
            {
                parentControllerMain = labelsMain[i].transform.parent.gameObject.GetComponent<ButtonLabelController>();
            
                labelsMain[i].SetActive(true);
                parentControllerMain.EnableLabel();
            }

            for (int i = 0; i < labelsTools.Length; i++)
            {
                parentControllerTools = labelsTools[i].transform.parent.gameObject.GetComponent<ButtonLabelController>();
                // Tools labels are hidden outright while the main set is shown, with no fade.
                labelsTools[i].SetActive(false);
            }
        }
        else
        {
            for (int i = 0; i < labelsMain.Length; i++)
            {
                parentControllerMain = labelsMain[i].transform.parent.gameObject.GetComponent<ButtonLabelController>();
            
                labelsMain[i].SetActive(false);
            }

            for (int i = 0; i < labelsTools.Length; i++)
            {
                parentControllerTools = labelsTools[i].transform.parent.gameObject.GetComponent<ButtonLabelController>();
                labelsTools[i].SetActive(true);
                parentControllerTools.EnableLabel();
            }
        }
    }
}
