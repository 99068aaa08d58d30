/*
 * Builds and runs a popup that presents one app. Create fills the dialog's texts, position and
 * icon, derives an install type from the loaded profile's build-type string for that app, and
 * wires the close, play and expand buttons. Play either launches the app through AppExecutor with
 * an install type worked out at click time, or, for the app that runs as a scene, closes the
 * dialog and switches scene. A separate path, HandleMobileAppOpening, fires a deep link, waits up
 * to three seconds for the application to lose focus, and offers a download link if focus never
 * went away. The lostFocus flag, set by OnApplicationFocus and read by CheckAppRun, is the state
 * those two share.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AppPreDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] GameObject whiteOverlay;
    [SerializeField] GameObject dialogBase;

    [Header("Buttons")]
    [SerializeField] Button playNowButton;
    [SerializeField] Button closeButton;
    [SerializeField] Button expandButton;

    [Header("Dialog Elements")]
    [SerializeField] TextMeshProUGUI appNameText;
    [SerializeField] TextMeshProUGUI appTaglineText;
    [SerializeField] TextMeshProUGUI appTag1Text;
    [SerializeField] TextMeshProUGUI appTag2Text;
    [SerializeField] TextMeshProUGUI appTag3Text;
    [SerializeField] RectTransform tagsParent;
    [SerializeField] Image appIconImage;
    [SerializeField] Image buildIcon;
    [SerializeField] Sprite iconStandalone;
    [SerializeField] Sprite iconWindowsStore;
    [SerializeField] Sprite iconAppleStore;
    [SerializeField] Sprite iconAndroid;
    /// <summary>
    /// Create switches this on for the scene-based app only; for every other name it stays as the
    /// prefab has it.
    /// </summary>
    [SerializeField] GameObject betaStamp;

    /// <summary>
    /// Written as a side effect of CheckBuildType. Inside Create, a parameter with the same name
    /// shadows this field.
    /// </summary>
    AppInstallType currentInstallType;

    /// <summary>
    /// True while the application is out of focus. CheckAppRun takes a switch to true during its
    /// wait as a sign that the deep link opened another app.
    /// </summary>
    protected bool lostFocus;
    /// <summary>
    /// CheckAppRun picks this after its wait and opens it only if the user confirms the dialog.
    /// </summary>
    protected string dynamicLink;

    /// <summary>
    /// The currentAppName and currentInstallType parameters are overwritten whenever appName
    /// matches a known name, so the values passed in only matter for an unmatched name.
    /// </summary>
    public static AppPreDialog Create(string appName, string appTagline, string appTag1, string appTag2, string appTag3,
        Vector2 dialogPosition, Sprite appIcon,
        System.Action onExit = null, AppName currentAppName = AppName.None, AppInstallType currentInstallType = AppInstallType.None, bool lostFocus = false)
    {
        // The result is cast to AppPreDialog, so the object created from this path must be of this
        // type, or the cast throws InvalidCastException.
        AppPreDialog dialog = (AppPreDialog)Dialog.Create("Dialogs/App Pre Dialog", onExit);

        dialog.appNameText.text = appName;
        dialog.appTaglineText.text = appTagline;
        dialog.appTag1Text.text = appTag1;
        dialog.appTag2Text.text = appTag2;
        dialog.appTag3Text.text = appTag3;
        dialog.dialogBase.transform.localPosition = dialogPosition;
        dialog.appIconImage.sprite = appIcon;

        Debug.Log(appName.ToString());

        // Find looks the blocker up by name when the button is clicked; the info dialog may have
        // hidden it already, and then there is nothing to hide.
        dialog.closeButton.onClick.AddListener(delegate
        {
            GameObject.Find("Wom Click Blocker")?.SetActive(false);
        });

        // Maps the display name to its AppName and to an install type from that app's profile
        // build type: "Standalone" gives WindowsStandalone and anything else gives UWPNormal. A
        // name that matches no case leaves both parameters as passed, None by default.
        switch (appName)
        {
            case "Baby Composer":
                currentAppName = AppName.BabyComposer;
                currentInstallType = dialog.CheckBuildType(ProfileHandler.loadedProfileData.buildTypeBC);
                break;
            case "Rhythmic Village":
                currentAppName = AppName.RhythmicVillage;
                currentInstallType = dialog.CheckBuildType(ProfileHandler.loadedProfileData.buildTypeRV);
                break;
            case "Flute Master":
                currentAppName = AppName.FluteMaster;
                currentInstallType = dialog.CheckBuildType(ProfileHandler.loadedProfileData.buildTypeFM);
                break;
            case "Hello Music":
                currentAppName = AppName.HelloMusic;
                currentInstallType = dialog.CheckBuildType(ProfileHandler.loadedProfileData.buildTypeHM);
                break;
            case "Cornelius Composer":
                currentAppName = AppName.CorneliusComposer;
                currentInstallType = dialog.CheckBuildType(ProfileHandler.loadedProfileData.buildTypeCC);
                break;
            case "Harmony City":
                currentAppName = AppName.HarmonyCity;
                currentInstallType = dialog.CheckBuildType(ProfileHandler.loadedProfileData.buildTypeHC);
                break;
            case "Astro Whacker":
                currentAppName = AppName.AstroWhacker;
                currentInstallType = dialog.CheckBuildType(ProfileHandler.loadedProfileData.buildTypeAW);
                break;
        }
        // Child index 1 of the play button must carry a TextMeshProUGUI, or GetComponent returns
        // null and the assignment throws. With auto sizing on, the label shrinks to fit and never
        // grows past 36.
        dialog.playNowButton.transform.GetChild(1).GetComponent<TextMeshProUGUI>().enableAutoSizing = true;
        dialog.playNowButton.transform.GetChild(1).GetComponent<TextMeshProUGUI>().fontSizeMax = 36;

        AppInstallInfo installInfo = new();

        // For this app with a build type of exactly "UWP", the search ignores CheckBuildType's
        // result: an "Educator" user type gets UWPSchools and every other user gets UWPNormal.
        if (ProfileHandler.loadedProfileData.buildTypeCC == "UWP" && appName == "Cornelius Composer")
        {
            if (ProfileHandler.loadedProfileData.userType == "Educator")
            {
                AppExecutor.SearchAppInstallInfo(currentAppName, AppInstallType.UWPSchools);
            }
            else
            {
                AppExecutor.SearchAppInstallInfo(currentAppName, AppInstallType.UWPNormal);
            }
        }
        else
        {
            AppExecutor.SearchAppInstallInfo(currentAppName, currentInstallType);
        }

        Debug.Log(currentInstallType);

        // The first TextMeshProUGUI among the button's children gets the localized label. The two
        // name checks below then adjust the button for particular apps.
        dialog.playNowButton.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("play-now");

        // This app shows only the "Soon" child, with no label and no build icons. Its case in the
        // click handler below still calls ExecuteApp.
        if (appName == "Harmony City")
        {
            dialog.playNowButton.transform.Find("Button Text").gameObject.SetActive(false);
            dialog.playNowButton.transform.Find("Build Icon").gameObject.SetActive(false);
            dialog.playNowButton.transform.Find("Soon").gameObject.SetActive(true);
            dialog.buildIcon.gameObject.SetActive(false);
        }

        // This app gets the button's build icon and the beta stamp. The label is set again to the
        // same localized text.
        if (appName == "Astro Whacker")
        {
            dialog.playNowButton.transform.Find("Build Icon").gameObject.SetActive(true);
            dialog.playNowButton.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("play-now");
            dialog.betaStamp.SetActive(true);
        }

        // The handler captures appName, so it works from the name given at creation. Any build
        // type other than "Standalone" maps to UWPNormal (UWPSchools for an educator's Cornelius Composer).
        dialog.playNowButton.onClick.AddListener(delegate
        {

            // Starts as None. For a name outside the switch nothing runs and the value is never
            // used.
            AppInstallType installType = AppInstallType.None;

            switch (appName)
            {
                case "Baby Composer":
                    if (ProfileHandler.loadedProfileData.buildTypeBC == "Standalone")
                    {
                        installType = AppInstallType.WindowsStandalone;
                    }
                    else
                    {
                        installType = AppInstallType.UWPNormal;
                    }

                    AppExecutor.ExecuteApp(AppName.BabyComposer, installType);
                    break;
                case "Rhythmic Village":
                    if (ProfileHandler.loadedProfileData.buildTypeRV == "Standalone")
                    {
                        installType = AppInstallType.WindowsStandalone;
                    }
                    else
                    {
                        installType = AppInstallType.UWPNormal;
                    }

                    AppExecutor.ExecuteApp(AppName.RhythmicVillage, installType);

                    break;
                case "Flute Master":
                    if (ProfileHandler.loadedProfileData.buildTypeFM == "Standalone")
                    {
                        installType = AppInstallType.WindowsStandalone;
                    }
                    else
                    {
                        installType = AppInstallType.UWPNormal;
                    }

                    AppExecutor.ExecuteApp(AppName.FluteMaster, installType);
                    break;
                case "Hello Music":
                    if (ProfileHandler.loadedProfileData.buildTypeHM == "Standalone")
                    {
                        installType = AppInstallType.WindowsStandalone;
                    }
                    else
                    {
                        installType = AppInstallType.UWPNormal;
                    }

                    AppExecutor.ExecuteApp(AppName.HelloMusic, installType);
                    break;
                case "Cornelius Composer":
                    if (ProfileHandler.loadedProfileData.buildTypeCC == "Standalone")
                    {
                        installType = AppInstallType.WindowsStandalone;
                    }
                    else
                    {
                        // Mirrors the search in Create, so the type launched matches the type
                        // looked up for the same user.
                        installType = ProfileHandler.loadedProfileData.userType == "Educator" ? AppInstallType.UWPSchools : AppInstallType.UWPNormal;
                    }

                    AppExecutor.ExecuteApp(AppName.CorneliusComposer, installType);
                    break;
                case "Harmony City":
                    if (ProfileHandler.loadedProfileData.buildTypeHC == "Standalone")
                    {
                        installType = AppInstallType.WindowsStandalone;
                    }
                    else
                    {
                        installType = AppInstallType.UWPNormal;
                    }

                    AppExecutor.ExecuteApp(AppName.HarmonyCity, installType);
                    break;
                // This app opens inside this program. Invoking close first runs every close
                // listener, including the blocker hide added above. The scene switch then uses the
                // white overlay of the WorldSceneController on the "Controller" object.
                case "Astro Whacker":
                    installType = AppInstallType.WindowsStandalone;

                    SceneTransitions st = new();
                    dialog.closeButton.onClick.Invoke();

                    st.ExitSceneTo(false, null, GameObject.Find("Controller").GetComponent<WorldSceneController>().whiteOverlay, "Main/Scenes/Embedded/AstroWhacker");
                    break;
            }

        });

        // Opens the info dialog with the same texts and icon, placed at (0, 0).
        dialog.expandButton.onClick.AddListener(delegate
        {
            AppInfoDialog.Create(appName, appTagline, appTag1, appTag2, appTag3, new Vector2(0, 0), appIcon);
        });

        // Started on the dialog itself, so the layout rebuild happens one frame after the tag
        // texts are set.
        dialog.StartCoroutine(dialog.ForceLayoutRefresh());

        return dialog;
    }

    /// <summary>
    /// Returns WindowsStandalone only for exactly "Standalone". Any other string, including null or
    /// empty, gives UWPNormal. The result is also stored in currentInstallType.
    /// </summary>
    private AppInstallType CheckBuildType(string buildType)
    {
        if (buildType == "Standalone")
        {
            currentInstallType = AppInstallType.WindowsStandalone;
        }
        else
        {
            currentInstallType = AppInstallType.UWPNormal;
        }

        return currentInstallType;
    }

    /// <summary>
    /// Waits one frame, then forces tagsParent to rebuild its layout at once, so the tag row is
    /// laid out for the texts Create assigned.
    /// </summary>
    public IEnumerator ForceLayoutRefresh()
    {
        yield return null;
        LayoutRebuilder.ForceRebuildLayoutImmediate(tagsParent);
    }

    /// <summary>
    /// Restarts the deep-link check for appName so only one CheckAppRun runs at a time. This
    /// coroutine itself ends after a single frame.
    /// </summary>
    public IEnumerator HandleMobileAppOpening(AppName appName)
    {
        // Stopping by string name only ends coroutines started by string name, so CheckAppRun is
        // started by name on the next line.
        StopCoroutine("CheckAppRun");
        StartCoroutine("CheckAppRun", appName);

        yield return null;
    }

    /// <summary>
    /// lostFocus ends up as the opposite of focusStatus on each focus change.
    /// </summary>
    private void OnApplicationFocus(bool focusStatus)
    {
        if (!focusStatus)
        {
            lostFocus = true;
        }
        else
        {
            lostFocus = false;
        }
    }

    /// <summary>
    /// Fires the deep link, then polls once per frame until three seconds of game time pass or
    /// focus is lost. For example, if focus is lost at 1.2 s, the loop ends early and no dialog
    /// appears. If focus stays the full 3 s, a confirmation offers the download link.
    /// </summary>
    IEnumerator CheckAppRun(AppName appName)
    {
        AppExecutorByDeeplink.ExecuteAppByDeeplink(appName);
        float startTime = Time.time;
        float elapsedTime = 0f;
        float timeout = 3f;

        // Time.time is scaled game time. With Time.timeScale at 0, elapsed time stays 0 and only a
        // focus loss ends the loop.
        while (elapsedTime < timeout && !lostFocus)
        {
            elapsedTime = Time.time - startTime;
            yield return null;
        }

        // A link is chosen in both outcomes but used only in the still-focused branch below. An
        // unlisted name leaves dynamicLink as it was.
        switch (appName)
        {
            case AppName.AstroWhacker:
                dynamicLink = "https://aw.applinks.example/download";
                break;
            case AppName.BabyComposer:
                dynamicLink = "https://bc.applinks.example/download";
                break;
            case AppName.CorneliusComposer:
                // Educators and other users get separate download links.
                if (ProfileHandler.loadedProfileData.userType == "Educator")
                {
                    dynamicLink = "https://ccschools.applinks.example/download";
                    Debug.Log("CC for Educators.");
                }
                else
                {
                    dynamicLink = "https://cc.applinks.example/download";
                    Debug.Log("CC for Students.");
                }
                break;
            case AppName.FluteMaster:
                dynamicLink = "https://fm.applinks.example/download";
                break;
            case AppName.HarmonyCity:
                dynamicLink = "https://hc.applinks.example/download";
                break;
            case AppName.HelloMusic:
                dynamicLink = "https://hm.applinks.example/download";
                break;
            case AppName.RhythmicVillage:
                dynamicLink = "https://rv.applinks.example/download";
                break;
            default:
                break;
        }

        // Still in focus after the wait means no other app took over. The confirmation's accept
        // action opens the link, and no cancel action is given.
        if (!lostFocus)
        {
            Debug.Log("Lost Focus is: " + lostFocus);
            AppConfirmationDialog.Create(Language.Get("no-internet-app-not-installed"),
                () =>
                {
                    Application.OpenURL(dynamicLink);
                }, null);
        }
        else
        {
            Debug.Log("Lost Focus is: " + lostFocus);
        }
    }
}
