/*
 * Sets up the world map scene. It shows the partner link button only when
 * AppMode.isZalnoRixVersion is set and wires the link buttons. Each game button gets a listener
 * that opens AppPreDialog with a localized tagline, three tags and an icon, then shows a
 * game-specific notification balloon and activates a click blocker. Planet buttons work only for
 * "Educator" profiles, and an educator whose educatorSeenTour is false gets the tour object.
 * ProfileHandler.loadedProfileData is read without being loaded here, so it must already hold
 * data. Two coroutines delay the sound-profile check by 1s and the countdown object's appearance
 * by 0.8s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorldSceneController : MonoBehaviour
{

    #region UnityEditor Reference
    [Header("General Gameobjects")]
    [SerializeField] private SceneTransitions SceneTransitions = null;
    [SerializeField] public GameObject whiteOverlay = null;
    /// <summary>
    /// Each icon is passed by the listener whose localization keys share its suffix, e.g. iconBC
    /// goes with "bc-tags" and "bc-tagline".
    /// </summary>
    [SerializeField] public Sprite iconBC = null;
    [SerializeField] public Sprite iconRV = null;
    [SerializeField] public Sprite iconFM = null;
    [SerializeField] public Sprite iconHM = null;
    [SerializeField] public Sprite iconCC = null;
    [SerializeField] public Sprite iconHC = null;
    [SerializeField] public Sprite iconAW = null;
    [SerializeField] private GameObject notifications = null;
    [SerializeField] private NotificationBalloonsController notificationBalloonsController = null;
    [SerializeField] private GameObject ambienceSound = null;
    [SerializeField] private GameObject educatorTourObj = null;
    /// <summary>
    /// Activated after any game dialog opens; nothing in this file deactivates it.
    /// </summary>
    [SerializeField] private GameObject womClickBlocker = null;
    /// <summary>
    /// Optional: ShowCountdownObj checks it for null before use.
    /// </summary>
    [SerializeField] private GameObject countdownObj = null;

    [Header("Buttons")]
    [SerializeField] private Button backButton = null;
    [SerializeField] public Button buttonRhythmicVillage = null;
    [SerializeField] public Button buttonBabyComposer = null;
    [SerializeField] public Button buttonFluteMaster = null;
    [SerializeField] public Button buttonHarmonyCity = null;
    [SerializeField] public Button buttonHelloMusic = null;
    [SerializeField] public Button buttonCorneliusComposer = null;
    [SerializeField] public Button buttonSongsPyramid = null;
    [SerializeField] public Button buttonSoundCave = null;
    [SerializeField] public Button buttonAstroWhack = null;
    [SerializeField] private Button buttonLinkZalnorix = null;
    [SerializeField] private Button buttonPortal = null;
    [SerializeField] private Button buttonYoutube = null;
    [SerializeField] private Button buttonLinkClassplash = null;
    [SerializeField] public Button buttonBehaviourGoodPlanet = null;
    [SerializeField] public Button buttonBehaviourBadPlanet = null;

    [SerializeField] private GameObject glowLinks = null;

    #endregion

    /// <summary>
    /// Holds the message last built by ShowGameSelectNotification, the only place it is written and
    /// read.
    /// </summary>
    private string gameSelectMessage;

    /// <summary>
    /// Marks the ambience object persistent so it keeps playing when the scene changes.
    /// </summary>
    void Awake()
    {
        //Prevent the ambience sound object gets destroyed between the scene changes
        DontDestroyOnLoad(ambienceSound);
    }

    void Start() 
    {
        if (AppMode.isZalnoRixVersion)
        {
            buttonLinkZalnorix.gameObject.SetActive(true);
        }
        else
        {
            buttonLinkZalnorix.gameObject.SetActive(false);
        }
        

        // The listener is attached even when the button is hidden, so it only fires in the partner
        // mode.
        buttonLinkZalnorix.onClick.AddListener(delegate
        {
            Application.OpenURL("https://www.partner-site.example/");
        });
        buttonPortal.onClick.AddListener(delegate
        {
            PortalDialog.Create();
        });
        buttonYoutube.onClick.AddListener(delegate
        {
            Application.OpenURL("https://www.youtube.com/c/ExampleMusicChannel");
        });
        
        SceneTransitions.EnterScene(whiteOverlay, false);


        buttonBabyComposer.onClick.AddListener(delegate
        {
            // The localized string must have at least three '/'-separated parts. For example,
            // "a/b/c" yields tags a, b and c, and any further parts are ignored. With fewer parts,
            // indexing throws, and the dialog, notification and blocker steps never run.
            string[] tagsWords = Language.Get("bc-tags").Split('/');
            AppPreDialog.Create("Baby Composer", Language.Get("bc-tagline"),
                tagsWords[0], tagsWords[1], tagsWords[2],
                new Vector2(100, 200), iconBC);
            ShowGameSelectNotification("bc");
			// Turned on after the dialog is created, blocking clicks on the map while the dialog
			// is up.
			womClickBlocker.SetActive(true);
        });
        buttonRhythmicVillage.onClick.AddListener(delegate
        {
            string[] tagsWords = Language.Get("rv-tags").Split('/');
            AppPreDialog.Create("Rhythmic Village", Language.Get("rv-tagline"),
                tagsWords[0], tagsWords[1], tagsWords[2],
                new Vector2(300, 345), iconRV);
            ShowGameSelectNotification("rv");
			womClickBlocker.SetActive(true);
        });
        buttonFluteMaster.onClick.AddListener(delegate
        {
            string[] tagsWords = Language.Get("fm-tags").Split('/');
            AppPreDialog.Create("Flute Master", Language.Get("fm-tagline"),
                tagsWords[0], tagsWords[1], tagsWords[2],
                new Vector2(500, 200), iconFM);
            ShowGameSelectNotification("fm");
			womClickBlocker.SetActive(true);
        });
        buttonHelloMusic.onClick.AddListener(delegate
        {
            string[] tagsWords = Language.Get("hm-tags").Split('/');
            AppPreDialog.Create("Hello Music", Language.Get("hm-tagline"),
                tagsWords[0], tagsWords[1], tagsWords[2],
                new Vector2(-25, -125), iconHM);
            ShowGameSelectNotification("hm");
			womClickBlocker.SetActive(true);
        });
        buttonCorneliusComposer.onClick.AddListener(delegate
        {
            string[] tagsWords = Language.Get("cc-tags").Split('/');
            AppPreDialog.Create("Cornelius Composer", Language.Get("cc-tagline"),
                tagsWords[0], tagsWords[1], tagsWords[2],
                new Vector2(300, -145), iconCC);
            ShowGameSelectNotification("cc");
			womClickBlocker.SetActive(true);
        });
        buttonHarmonyCity.onClick.AddListener(delegate
        {
            string[] tagsWords = Language.Get("hc-tags").Split('/');
            AppPreDialog.Create("Harmony City", Language.Get("hc-tagline"),
                tagsWords[0], tagsWords[1], tagsWords[2],
                new Vector2(500, -165), iconHC);
            ShowGameSelectNotification("hc");
			womClickBlocker.SetActive(true);
        });
        buttonAstroWhack.onClick.AddListener(delegate {
            string[] tagsWords = Language.Get("aw-tags").Split('/');
            AppPreDialog.Create("Astro Whacker", Language.Get("aw-tagline"),
                tagsWords[0], tagsWords[1], tagsWords[2],
                new Vector2(500, 300 ), iconAW);
            ShowGameSelectNotification("aw");
			womClickBlocker.SetActive(true);
        });

        // Main Notification
        notifications.SetActive(true);
        // GetChild(1) is the second child, so the notifications object needs at least two
        // children.
        notifications.transform.GetChild(1).gameObject.SetActive(true);

        StartCoroutine(CheckSoundProfileState());

        // Any userType other than "Educator", such as "Student" or empty, disables both planet
        // buttons and their ButtonAddons.
        if(ProfileHandler.loadedProfileData.userType == "Educator")
        {
            //Good Planet Actions
            buttonBehaviourGoodPlanet.interactable = true;
            buttonBehaviourGoodPlanet.GetComponent<ButtonAddons>().enabled = true;
            
            //Bad Planet Actions
            buttonBehaviourBadPlanet.interactable = true;
            buttonBehaviourBadPlanet.GetComponent<ButtonAddons>().enabled = true;
        }
        else
        {
            //Good Planet Actions
            buttonBehaviourGoodPlanet.interactable = false;
            buttonBehaviourGoodPlanet.GetComponent<ButtonAddons>().enabled = false;
            
            //Bad Planet Actions
            buttonBehaviourBadPlanet.interactable = false;
            buttonBehaviourBadPlanet.GetComponent<ButtonAddons>().enabled = false;
        }

        // Shown only for educators whose educatorSeenTour flag is still false; this file never
        // sets the flag.
        if (ProfileHandler.loadedProfileData.userType == "Educator" && !ProfileHandler.loadedProfileData.educatorSeenTour) 
        {
            Debug.Log("Showing Tour...");
            educatorTourObj.SetActive(true);
        }

        StartCoroutine(ShowCountdownObj());
    }

    //Notification pop-up events in World Scene.
    public void ShowGameSelectNotification(string app)
    {
        // Maps the code passed by a game button listener to its notification key; any other code
        // falls back to the generic "notification-game-selected" text.
        switch(app)
        {
            case "rv":
                gameSelectMessage = Language.Get("notification-game-rv");
                break;
            case "bc":
                gameSelectMessage = Language.Get("notification-game-bc");
                break;
            case "hm":
                gameSelectMessage = Language.Get("notification-game-hm");
                break;
            case "cc":
                gameSelectMessage = Language.Get("notification-game-cc");
                break;
            case "hc":
                gameSelectMessage = Language.Get("notification-game-hc");
                break;
            case "fm":
                gameSelectMessage = Language.Get("notification-game-fm");
                break;
            case "aw":
                gameSelectMessage = Language.Get("notification-game-aw");
                break;  
            default:
                gameSelectMessage = Language.Get("notification-game-selected");
                break;
        }

        // Localized texts mark line breaks with "<br>"; they are turned into real newlines before
        // display.
        gameSelectMessage = gameSelectMessage.Replace("<br>","\n");
        
        // The balloon object is activated before ShowNotification is called so its object is
        // active when the message arrives.
        notificationBalloonsController.gameObject.SetActive(true);
        notificationBalloonsController.ShowNotification(gameSelectMessage);
            
    }

    public IEnumerator CheckSoundProfileState()
    {
        // Waits one second after scene start before the static sound-profile check runs.
        yield return new WaitForSeconds(1);
        SoundProfileController.CheckSoundProfileState();
    }

    public IEnumerator ShowCountdownObj()
    {
        if(countdownObj != null)
        {
            // Scaling to zero hides the object even if it is already active; after the 0.8s wait
            // it is activated and restored to full size.
            countdownObj.transform.localScale = new Vector3 (0,0,0);
        }

        yield return new WaitForSeconds(.8f);

        if(countdownObj != null)
        {
            countdownObj.SetActive(true);
            countdownObj.transform.localScale = new Vector3 (1,1,1);
        }
    }

}
