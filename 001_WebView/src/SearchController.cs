/*
 * Handles the sidebar search bar. A typed term is matched against fixed keyword groups, one per
 * app, and the first match opens that app. A match runs the click handler of the app's button, or,
 * for the last group, opens the Xylo Jammer dialog directly. A search starts from the search
 * button or the Return key, and each search ends by hiding the bar and clearing
 * SidebarController.isSearchBarVisible.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class SearchController : MonoBehaviour
{
    [SerializeField] private SidebarController SidebarController;
    [SerializeField] private Button blocker, searchButton;
    [SerializeField] public TMP_InputField searchInput;
    [SerializeField] private WorldSceneController WorldSceneController;
    [SerializeField] private Button extraToolsButton;
    [SerializeField] private DigitalInstrumentsController DigitalInstrumentsController;
    [SerializeField] private NotificationBalloonsController notificationBalloonsController;

    private string[] searchableBabyComposer = new string[]{"Baby Composer", "BabyComposer", "Babies"};
    private string[] searchableHelloMusic = new string[]{"Hello Music", "HelloMusic"};
    private string[] searchableRhythmicVillage = new string[]{"Rhythmic Village", "RhythmicVillage", "Vilage", "Ritmyc", "Rhithmyc", "Drums", "Kids"};
    private string[] searchableFluteMaster = new string[]{"Flute Master", "FluteMaster", "Bisel"};
    private string[] searchableCorneliusComposer = new string[]{"Cornelius Composer", "CorneliusComposer", "Sheet Music", "Score", "Notes"};
    private string[] searchableHarmonyCity = new string[]{"Harmony City", "HarmonyCity", "Guitar", "Ukulele", "Chords", "Tabs"};
    private string[] searchableAstroWhacker = new string[]{"Astro Whacker", "AstroWhacker", "Astro", "Whacker", "BoomWhackers", "AstroWaker", "Midi"};
    private string[] searchableXyloJammer = new string[]{"Xylo Jammer", "XyloJammer", "Xylophone", "Xilofone", "Xilo"};
    /// <summary>
    /// The group index is also the appButtons index for groups 0 to 6, so the assignment order in
    /// Start must match the button order set in the inspector.
    /// </summary>
    private string[][] searchableElements = new string[8][];
    private Vector2 searchInputPosition;
    private bool searchCompleted;
    [SerializeField] private Button[] appButtons;

    void Start()
    {
        searchableElements[0] = searchableBabyComposer;
        searchableElements[1] = searchableHelloMusic;
        searchableElements[2] = searchableRhythmicVillage;
        searchableElements[3] = searchableFluteMaster;
        searchableElements[4] = searchableCorneliusComposer;
        searchableElements[5] = searchableHarmonyCity;
        searchableElements[6] = searchableAstroWhacker;
        searchableElements[7] = searchableXyloJammer;

        // Focuses the input when the bar first starts, so typing goes straight into it.
        searchInput.ActivateInputField();
        searchInput.Select();
        searchInputPosition = searchInput.transform.position;

        blocker.onClick.AddListener(delegate {
            gameObject.SetActive(false);
            SidebarController.isSearchBarVisible = false;
        });

        searchButton.onClick.AddListener(delegate
        {
            SearchTerm(searchInput.text);
            
        });
    }
    
    void SearchTerm(string term)
    {
        // Terms of two characters or fewer report nothing found without searching.
        if (term.Length > 2)
        {
            for (int elementGroup = 0; elementGroup < searchableElements.Length; elementGroup++)
            {
                for (int element = 0; element < searchableElements[elementGroup].Length; element++)
                {
                    
                    // The term must be a substring of a keyword, ignoring case. So "vil" hits
                    // "Rhythmic Village" in group 2, while a longer phrase that contains a keyword
                    // does not match.
                    if ((searchableElements[elementGroup][element].IndexOf(term, System.StringComparison.OrdinalIgnoreCase) != -1) && term != "" && !searchCompleted)
                    {
                        if(elementGroup < 7)
                        {
                            appButtons[elementGroup].onClick.Invoke();
                        }

                        if(elementGroup == 7)
                        {
                            XyloJammerDialog.Create();
                        }

                        Debug.Log(">>" + elementGroup);
                        // The break leaves only the keyword loop, and this flag stops later groups
                        // from matching, so the first group wins. For example, "com" opens group 0
                        // through "Baby Composer" before Cornelius Composer is reached.
                        searchCompleted = true;
                        break;
                    }
                }
                
            }

            if (!searchCompleted)
            {
                notificationBalloonsController.transform.gameObject.SetActive(true);
                notificationBalloonsController.ShowNotification(Language.Get("search-nothing-found"));
            }
        } else {
            notificationBalloonsController.transform.gameObject.SetActive(true);
            notificationBalloonsController.ShowNotification(Language.Get("search-nothing-found"));
        }

        gameObject.SetActive(false);
        SidebarController.isSearchBarVisible = false;
        // Reset so the next search starts unmatched.
        searchCompleted = false;
    }

    void OnGUI() 
    {
        Event e = Event.current;
        
        // Return acts like the search button. Because SearchTerm deactivates this object, OnGUI
        // stops being called until the bar is shown again.
        if(e.isKey && e.keyCode == KeyCode.Return)
        {
            SearchTerm(searchInput.text);
        }
    }
}
