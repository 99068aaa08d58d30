/*
 * Drives the in-scene sidebar. Start sets which buttons show, sizes the glow background for the
 * current scene, and wires click handlers for the extra-tools panel, the options dialog, the
 * search bar and the exit slider. The three panels are kept mutually exclusive through the public
 * isSearchBarVisible, isExitSliderVisible and isExtraToolsVisible flags, so each opener first
 * closes whichever other panel is flagged open. The extra-tools panel slides with a DOTween move
 * from a position captured in Start. Its state is shared with ExtraToolsController, whose switches
 * and windows are reset through RestoreExtraButtonsState. OnGUI repeats the search toggle for a
 * keyboard shortcut.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SidebarController : MonoBehaviour
{
    [Header("General GameObjects")]
    [SerializeField]
    private SceneTransitions SceneTransitions;
    [SerializeField]
    private WorldSceneController worldSceneController;
    [SerializeField]
    private GameObject sideBarExtraTools;
    [SerializeField]
    private GameObject sideBarLessonsBar;
    [SerializeField]
    private GameObject sideBarSearch;
    [SerializeField]
    private GameObject sideBarExit;
    [SerializeField]
    private GameObject whiteOverlay;
    [SerializeField]
    private GameObject anchoringArea;
    [SerializeField]
    private NotificationBalloonsController NotificationBalloonsController;
    [SerializeField]
    private GameObject digitalInstrumentsWindow;
    [SerializeField]
    private GameObject lessonsLevels;
    [SerializeField]
    private ProfileHandler ProfileHandler;
    [SerializeField]
    private ExtraToolsController ExtraToolsController;
    [SerializeField]
    private InternetConnectionCheck InternetConnectionCheck;
    [SerializeField]
    private GameObject mainControllerObject;
    [SerializeField]
    private Sprite spriteOptionsNormal;
    [SerializeField]
    private Sprite spriteOptionsAlert;

    [Header("Button Gameobjects")]
    [SerializeField]
    private Button buttonToggleExtraTools;
    [SerializeField]
    private GameObject backButton;
    [SerializeField]
    private GameObject backDisabledButton;
    [SerializeField]
    private GameObject options;
    [SerializeField]
    private GameObject exit;
    [SerializeField]
    private Button optionsButton;
    [SerializeField]
    private GameObject search;
    [SerializeField]
    private Button searchButton;
    [SerializeField]
    private Button exitButton;
    [SerializeField]
    private GameObject avatarSmall;
    [SerializeField]
    private Button avatarSmallButton;
    [SerializeField]
    private GameObject digitalInstrumentsButton;
    [SerializeField]
    private GameObject lessonsLevelsButton;

    [Header("Rect Transforms")]
    [SerializeField]
    private RectTransform mainElementsBackground;
    [SerializeField]
    private RectTransform glowBackground;
    [SerializeField]
    private RectTransform paddingBottom;

    [Header("Visible Elements")]
    [SerializeField]
    private bool isBackButtonVisible = false;
    [SerializeField]
    private bool isBackDisabledButtonVisible = false;
    [SerializeField]
    private bool isAvatarVisible = false;
    [SerializeField]
    private bool isoptionsVisible = false;
    [SerializeField]
    private bool isSearchButtonVisible = false;
    [SerializeField]
    private bool isExitButtonVisible = false;

    /// <summary>
    /// The public flags mirror which panel is open, and the handlers set each one together with its
    /// SetActive call. Changing one without the other leaves the toggles out of step with what is
    /// shown.
    /// </summary>
    [SerializeField]
    public bool isSearchBarVisible = false;
    /// <summary>
    /// SidebarExitController clears this flag when its blocker is clicked, which keeps it in step
    /// with the exit panel being hidden there.
    /// </summary>
    [SerializeField]
    public bool isExitSliderVisible = false;
    [SerializeField]
    public bool isExtraToolsVisible = false;

    private float heightMainElementsBackground = 0;
    /// <summary>
    /// Resting position of the extra-tools panel, captured once in Start. Opening tweens to its x
    /// plus 150 and closing tweens back to this captured x, so moving the panel after Start changes
    /// where it slides from.
    /// </summary>
    private Vector2 posExtraTools;

    void Start()
    {
        // Initial visibility comes from the inspector booleans. The search button is toggled
        // through its GameObject because the field holds the Button component.
        backButton.SetActive(isBackButtonVisible);
        backDisabledButton.SetActive(isBackDisabledButtonVisible);
        avatarSmall.SetActive(isAvatarVisible);
        options.SetActive(isoptionsVisible);
        searchButton.gameObject.SetActive(isSearchButtonVisible);
        exit.SetActive(isExitButtonVisible);

        // Forces canvas layout to be rebuilt after the SetActive calls above, so the positions
        // read below reflect the newly visible set of elements.
        Canvas.ForceUpdateCanvases();

        // Glow height defaults to 200 and is raised for three scene names. For example, "Universe"
        // gives a 200 by 700 glow, and any other scene keeps 200.
        float height = 200;
        switch (SceneManager.GetActiveScene().name)
        {
            case "Avatar Studio":
                height = 300;
                break;

            case "Universe":
                height = 700;
                break;

            case "WorldOfMusic":
                height = 850;
                // In WorldOfMusic the glow is also moved to a world y of -50, keeping its x.
                glowBackground.transform.position = new Vector2(glowBackground.position.x, -50);
                break;
        }

        // The options button gets the alert sprite and popping animation only in the JPiK build,
        // in WorldOfMusic, while the profile says the discounts button hasn't been seen. Other
        // scenes leave the button as it is.
        if (AppMode.isJPiKVersion)
        {
            if(SceneManager.GetActiveScene().name == "WorldOfMusic")
            {
                if(!ProfileHandler.loadedProfileData.seenDiscountsButton)
                {
                    optionsButton.GetComponent<Image>().sprite = spriteOptionsAlert;
                    optionsButton.GetComponent<ObjectPoppingAnimation>().enabled = true;
                }
                else
                {
                    optionsButton.GetComponent<ObjectPoppingAnimation>().enabled = false;
                }
            }
        }

        glowBackground.sizeDelta = new Vector2(200, height);

        posExtraTools = sideBarExtraTools.transform.position;
        buttonToggleExtraTools.onClick.AddListener(() =>
        {
            // Opening path: closes the search and exit panels, shows the extra tools at once, then
            // slides them right by 150 over 0.25 seconds.
            if (!isExtraToolsVisible)
            {
                // Runs as a coroutine on this component, so it stops if this GameObject is
                // deactivated.
                StartCoroutine(InternetConnectionCheck.CheckInternetAccess());

                if (isSearchBarVisible)
                {
                    sideBarSearch.SetActive(false);
                    isSearchBarVisible = false;
                }

                if (isExitSliderVisible)
                {
                    sideBarExit.SetActive(false);
                    isExitSliderVisible = false;
                }

                // Disabling the button blocks further toggles until the tween's OnComplete
                // re-enables it, so a second click can't start the opposite slide mid-move.
                buttonToggleExtraTools.enabled = false;

                sideBarExtraTools.SetActive(true);
                // The flag is set before the slide finishes, so the other handlers treat the panel
                // as open during the tween.
                isExtraToolsVisible = true;

                var sequence = DOTween.Sequence();
                sequence.Restart();
                var tweener = sideBarExtraTools.transform.DOMoveX(posExtraTools.x + 150, 0.25f);
                sequence.Append(tweener);
                sequence.OnComplete(() =>
                {
                    buttonToggleExtraTools.enabled = true;

                    // After the slide, labels tagged "Label" whose parent has one of the five tool
                    // names get full alpha with their RGB kept; other labels are left alone.
                    // FindGameObjectsWithTag returns only active objects, so this runs after the
                    // panel has been activated.
                    GameObject[] labels = GameObject.FindGameObjectsWithTag("Label");
                    for(int i = 0; i < labels.Length; i++)
                    {
                        TextMeshProUGUI labelText = labels[i].GetComponent<TextMeshProUGUI>();

                        if (labels[i].transform.parent.name == "Audio Recorder" ||
                            labels[i].transform.parent.name == "Tuber" ||
                            labels[i].transform.parent.name == "Metronome" ||
                            labels[i].transform.parent.name == "Digital Instruments" ||
                            labels[i].transform.parent.name == "Lessons")
                        {
                            labels[i].GetComponent<TextMeshProUGUI>().color = new Color(labelText.color.r, labelText.color.g, labelText.color.b, 1);
                        }
                    }
                    // Disabling and then re-enabling LabelsController makes Unity call its
                    // OnDisable and OnEnable callbacks, if it defines them.
                    mainControllerObject.GetComponent<LabelsController>().enabled = false;
                    mainControllerObject.GetComponent<LabelsController>().enabled = true;
                });

                // Activating / desactivating GameObjects on extra tools panel opening / closing
                mainControllerObject.GetComponent<LabelsController>().enabled = false;
                mainControllerObject.GetComponent<LabelsController>().enabled = true;
            }
            else
            {
                // Closing path: resets the tool switches and windows first, then slides back to
                // the captured x. The flag stays true and the panel stays active until the tween
                // completes.
                RestoreExtraButtonsState();
                buttonToggleExtraTools.enabled = false;

                var sequence = DOTween.Sequence();
                sequence.Restart();
                var tweener = sideBarExtraTools.transform.DOMoveX(posExtraTools.x, 0.25f);
                sequence.Append(tweener);
                sequence.OnComplete(() =>
                {
                    isExtraToolsVisible = false;
                    buttonToggleExtraTools.enabled = true;
                    sideBarExtraTools.SetActive(false);

                    // Activating / desactivating GameObjects on extra tools panel opening / closing
                    mainControllerObject.GetComponent<LabelsController>().enabled = false;
                    mainControllerObject.GetComponent<LabelsController>().enabled = true;
                });
            }
            // Runs on every toggle. Because its scan finds only active buttons, this is what
            // applies the profile's sound setting to buttons in a freshly opened panel.
            SoundProfileController.CheckSoundProfileState();
        });

        optionsButton.onClick.AddListener(() =>
        {
            // Clicking options always resets the button to the normal sprite and stops the
            // popping, whatever the scene or build.
            OptionsDialog.Create(worldSceneController);

            optionsButton.GetComponent<Image>().sprite = spriteOptionsNormal;
            optionsButton.GetComponent<ObjectPoppingAnimation>().enabled = false;
        });

        searchButton.onClick.AddListener(() =>
        {
            // Opening search closes the exit slider. If the extra tools are open, it hides them
            // outright without the slide tween and also clears the lessons bar and
            // digital-instruments state on ExtraToolsController.
            if (!isSearchBarVisible)
            {
                if (isExitSliderVisible)
                {
                    sideBarExit.SetActive(false);
                    isExitSliderVisible = false;
                }

                if (isExtraToolsVisible)
                {
                    sideBarExtraTools.SetActive(false);
                    sideBarLessonsBar.SetActive(false);
                    ExtraToolsController.digitalInstruments.SetActive(false);
                    isExtraToolsVisible = false;
                    ExtraToolsController.isLessonsBarVisible = false;
                    ExtraToolsController.digitalInstrumentsSwitch = false;

                    RestoreExtraButtonsState();
                }

                sideBarSearch.SetActive(true);

                // Activating and selecting the input puts keyboard focus in the search box, so
                // typing goes there straight away.
                sideBarSearch.GetComponent<SearchController>().searchInput.ActivateInputField();
                sideBarSearch.GetComponent<SearchController>().searchInput.Select();
                isSearchBarVisible = true;
            }
            else
            {
                sideBarSearch.SetActive(false);
                isSearchBarVisible = false;
            }
        });

        exitButton.onClick.AddListener(() =>
        {
            // Opening the exit slider closes search and the extra tools. It also separately closes
            // the lessons levels and digital instruments if ExtraToolsController reports them
            // open.
            if (!isExitSliderVisible)
            {
                if (isSearchBarVisible)
                {
                    sideBarSearch.SetActive(false);
                    isSearchBarVisible = false;
                }

                if (isExtraToolsVisible)
                {
                    sideBarExtraTools.SetActive(false);
                    isExtraToolsVisible = false;

                    RestoreExtraButtonsState();
                }

                if(ExtraToolsController.isLessonsBarVisible)
                {
                    ExtraToolsController.lessonsLevels.SetActive(false);
                    ExtraToolsController.isLessonsBarVisible = false;
                }

                if(ExtraToolsController.digitalInstrumentsSwitch)
                {
                    ExtraToolsController.digitalInstruments.SetActive(false);
                    ExtraToolsController.digitalInstrumentsSwitch = false;
                }

                sideBarExit.SetActive(true);
                isExitSliderVisible = true;
            }
            else
            {
                sideBarExit.SetActive(false);
                isExitSliderVisible = false;
            }
        });
    }

    /// <summary>
    /// Returns both tool buttons to full opacity, clears ExtraToolsController's two switches, and
    /// hides the instruments window and the lessons levels. Every path that closes the extra tools
    /// calls this.
    /// </summary>
    public void RestoreExtraButtonsState()
    {
        digitalInstrumentsButton.GetComponent<Image>().SetAlpha(1f);
        sideBarExtraTools.GetComponent<ExtraToolsController>().lessonsLevelsSwitch = false;

        lessonsLevelsButton.GetComponent<Image>().SetAlpha(1f);
        sideBarExtraTools.GetComponent<ExtraToolsController>().digitalInstrumentsSwitch = false;

        digitalInstrumentsWindow.SetActive(false);
        lessonsLevels.SetActive(false);
    }

    //Activate search with ctrl f
    private void OnGUI()
    {
        // Mirrors the search button handler. OnGUI can receive several events per frame, but only
        // a KeyDown with Control held and the F key toggles the search bar.
        Event e = Event.current;

        if (e.type == EventType.KeyDown && e.control && e.keyCode == KeyCode.F)
        {
            if (!isSearchBarVisible)
            {
                if (isExitSliderVisible)
                {
                    sideBarExit.SetActive(false);
                    isExitSliderVisible = false;
                }

                if (isExtraToolsVisible)
                {
                    sideBarExtraTools.SetActive(false);
                    sideBarLessonsBar.SetActive(false);
                    ExtraToolsController.digitalInstruments.SetActive(false);
                    isExtraToolsVisible = false;
                    ExtraToolsController.isLessonsBarVisible = false;
                    ExtraToolsController.digitalInstrumentsSwitch = false;

                    RestoreExtraButtonsState();
                }

                sideBarSearch.SetActive(true);

                sideBarSearch.GetComponent<SearchController>().searchInput.ActivateInputField();
                sideBarSearch.GetComponent<SearchController>().searchInput.Select();
                isSearchBarVisible = true;
            }
            else
            {
                sideBarSearch.SetActive(false);
                isSearchBarVisible = false;
            }
        }
    }
}
