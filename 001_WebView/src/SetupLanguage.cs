/*
 * Lets the user pick one of three interface languages. Start fades in and finds or creates the
 * shared "Profile" handler, then reloads the profile. SetLanguage highlights the chosen flag and
 * loads that language. It records the choice in the profile, saves, and moves on to name and role
 * setup.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SetupLanguage : MonoBehaviour
{

    [SerializeField] private SceneTransitions SceneTransitions;

    [SerializeField] private GameObject anchoringArea;
    [SerializeField] private GameObject whiteOverlay;
    [SerializeField] private Button confirmButton;

    [SerializeField] private Text buttonPressText;
    [SerializeField] private Text balloonSubtitle;

    [SerializeField] private ProfileHandler ProfileHandler;

    [SerializeField] private Image flagEN;
    [SerializeField] private Image flagPT;
    [SerializeField] private Image flagDE;

    [SerializeField] private Sprite spriteENup;
    [SerializeField] private Sprite spriteENselected;
    [SerializeField] private Sprite spritePTup;
    [SerializeField] private Sprite spritePTselected;
    [SerializeField] private Sprite spriteDEup;
    [SerializeField] private Sprite spriteDEselected;

    private void Start()
    {
        SceneTransitions.EnterScene(whiteOverlay, false);

        // When no "Profile" object exists, one is created with a ProfileHandler, so GetComponent
        // below finds a handler.
        if (GameObject.Find("Profile") == false)
        {
            GameObject profileObject = new GameObject("Profile");
            profileObject.AddComponent<ProfileHandler>();
        }
        ProfileHandler = GameObject.Find("Profile").GetComponent<ProfileHandler>();
        ProfileHandler.LoadData();
    }

    /// <summary>
    /// Each known code selects its own flag and resets the other two. For example, "pt_pt" shows
    /// the PT selected sprite, loads Portuguese, and stores "pt_pt" in the profile.
    /// </summary>
    public void SetLanguage(string lang)
    {
        switch (lang)
        {
            case "en_gb":
                flagEN.sprite = spriteENselected;
                flagPT.sprite = spritePTup;
                flagDE.sprite = spriteDEup;
                Language.Load(LanguageZone.EnglishUnitedKingdom, true);
                ProfileHandler.loadedProfileData.language = "en_gb";
                break;
            case "pt_pt":
                flagEN.sprite = spriteENup;
                flagPT.sprite = spritePTselected;
                flagDE.sprite = spriteDEup;
                Language.Load(LanguageZone.PortugueseDefault, true);
                ProfileHandler.loadedProfileData.language = "pt_pt";
                break;
            case "de_de":
                flagEN.sprite = spriteENup;
                flagPT.sprite = spritePTup;
                flagDE.sprite = spriteDEselected;
                Language.Load(LanguageZone.GermanDefault, true);
                ProfileHandler.loadedProfileData.language = "de_de";
                break;
            // An unknown code changes nothing, yet the profile is still saved and the scene still
            // exits.
            default:
                break;
        }

        ProfileHandler.SaveDataToJson();
        SceneTransitions.ExitSceneTo(false, null, whiteOverlay, "Setup Name Role");
    }

}
