/*
 * Lets the user cycle how app buttons are drawn, using four modes stored in the profile's
 * appViewOptions: 0 hides every part, 1 shows titles, 2 shows base and icon, and 3 shows names.
 * The right button steps to the next mode and the left button to the previous one, wrapping
 * between 3 and 0. Each Show or Hide method changes the children of every tagged button and writes
 * its own mode number back, which is what the next click's switch reads.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ViewOptions : MonoBehaviour
{
    /// <summary>
    /// Filled once in Start. FindGameObjectsWithTag returns only active objects, so buttons
    /// activated later are not updated.
    /// </summary>
    private GameObject[] appsButtonsGameobjects;

    [SerializeField]
    private ProfileHandler ProfileHandler;
    [SerializeField]
    private Button buttonLeft;
    [SerializeField]
    private Button buttonRight;
    [SerializeField]
    private TextMeshProUGUI viewStateText;

    private void Awake()
    {
        // Loads the profile in Awake, so appViewOptions is ready before Start wires the buttons
        // and any click reads it.
        ProfileHandler.LoadData();
    }

    void Start()
    {
        appsButtonsGameobjects = GameObject.FindGameObjectsWithTag("AppButtons");

        buttonRight.onClick.AddListener(() =>
        {
            // Forward step: for example, in mode 1 (titles) a click calls ShowAppIcons, which
            // stores 2, and from mode 3 it wraps to HideAllElements, which stores 0.
            switch (ProfileHandler.loadedProfileData.appViewOptions)
            {
                case 0:
                    {
                        viewStateText.text = Language.Get("view-titles");
                        ShowAppTitles();
                    }
                    break;

                case 1:
                    {
                        viewStateText.text = Language.Get("view-icons");
                        ShowAppIcons();
                    }
                    break;

                case 2:
                    {
                        viewStateText.text = Language.Get("view-names");
                        ShowAppNames();
                    }
                    break;

                case 3:
                    {
                        viewStateText.text = Language.Get("view-nothing");
                        HideAllElements();
                    }
                    break;
            }
        });

        buttonLeft.onClick.AddListener(() =>
        {
            // Backward step, the mirror of the right button: 0 goes to names (3), 1 to nothing
            // (0), 2 to titles (1), and 3 to icons (2).
            switch (ProfileHandler.loadedProfileData.appViewOptions)
            {
                case 0:
                    {
                        viewStateText.text = Language.Get("view-names");
                        ShowAppNames();
                    }
                    break;

                case 1:
                    {
                        viewStateText.text = Language.Get("view-nothing");
                        HideAllElements();
                    }
                    break;

                case 2:
                    {
                        viewStateText.text = Language.Get("view-titles");
                        ShowAppTitles();
                    }
                    break;

                case 3:
                    {
                        viewStateText.text = Language.Get("view-icons");
                        ShowAppIcons();
                    }
                    break;
            }
        });
    }

    public void ShowAppTitles()
    {
        foreach(GameObject appsButtonsGameobject in appsButtonsGameobjects)
        {
            // transform.Find with a plain name looks up a direct child, so each tagged button
            // needs children named Title, Base, Icon and App Name.
            appsButtonsGameobject.transform.Find("Title").gameObject.SetActive(true);
            appsButtonsGameobject.transform.Find("Base").gameObject.SetActive(false);
            appsButtonsGameobject.transform.Find("Icon").gameObject.SetActive(false);
            appsButtonsGameobject.transform.Find("App Name").gameObject.SetActive(false);

            // The mode is written and the profile saved inside the loop, once per button. With no
            // tagged buttons nothing is saved and the stored mode stays as it was, though the
            // caller has already changed the label text.
            ProfileHandler.loadedProfileData.appViewOptions = 1;
            ProfileHandler.SaveDataToJson();
        }
    }

    public void ShowAppIcons()
    {
        foreach (GameObject appsButtonsGameobject in appsButtonsGameobjects)
        {
            appsButtonsGameobject.transform.Find("Title").gameObject.SetActive(false);
            appsButtonsGameobject.transform.Find("Base").gameObject.SetActive(true);
            appsButtonsGameobject.transform.Find("Icon").gameObject.SetActive(true);
            appsButtonsGameobject.transform.Find("App Name").gameObject.SetActive(false);

            ProfileHandler.loadedProfileData.appViewOptions = 2;
            ProfileHandler.SaveDataToJson();
        }
    }

    public void ShowAppNames()
    {
        foreach (GameObject appsButtonsGameobject in appsButtonsGameobjects)
        {
            appsButtonsGameobject.transform.Find("Title").gameObject.SetActive(false);
            appsButtonsGameobject.transform.Find("Base").gameObject.SetActive(false);
            appsButtonsGameobject.transform.Find("Icon").gameObject.SetActive(false);
            appsButtonsGameobject.transform.Find("App Name").gameObject.SetActive(true);

            ProfileHandler.loadedProfileData.appViewOptions = 3;
            ProfileHandler.SaveDataToJson();
        }
    }

    public void HideAllElements()
    {
        foreach (GameObject appsButtonsGameobject in appsButtonsGameobjects)
        {
            appsButtonsGameobject.transform.Find("Title").gameObject.SetActive(false);
            appsButtonsGameobject.transform.Find("Base").gameObject.SetActive(false);
            appsButtonsGameobject.transform.Find("Icon").gameObject.SetActive(false);
            appsButtonsGameobject.transform.Find("App Name").gameObject.SetActive(false);

            ProfileHandler.loadedProfileData.appViewOptions = 0;
            ProfileHandler.SaveDataToJson();
        }
    }
}
