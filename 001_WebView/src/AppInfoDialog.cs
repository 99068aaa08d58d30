/*
 * Builds and wires an app-info dialog: a static factory instantiates the dialog prefab through the
 * base Dialog.Create, fills its texts, icon and position, then maps the displayed app name to an
 * AppName and an install type taken from per-app build-type strings in the loaded profile. The
 * play button's listener works out the install type again at click time and hands it to
 * AppExecutor, or for one app closes the dialog and loads an embedded scene instead. The video
 * button opens a lessons page built from the name. A mobile path fires a deep link and watches
 * application focus for up to three seconds, shared through the lostFocus field, to decide whether
 * to offer a download link.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TMPro;

public class AppInfoDialog : Dialog
{
    [Header("Global Objects")]
    [SerializeField] private GameObject dialogBase;
    [Header("Buttons")]
    [SerializeField] private Button playNowButton;
    [SerializeField] private Button videoLessonsButton;
    [SerializeField] private Button closeButton;
    [SerializeField] private Button expandButton;
    [Header("Dialog Elements")]
    [SerializeField] private TextMeshProUGUI appNameText;
    [SerializeField] private TextMeshProUGUI appTaglineText;
    [SerializeField] private TextMeshProUGUI appTag1Text;
    [SerializeField] private TextMeshProUGUI appTag2Text;
    [SerializeField] private TextMeshProUGUI appTag3Text;
    [SerializeField] private RectTransform tagsParent;
    [SerializeField] private Image trailerThumbnail;
    [SerializeField] private Image appIconImage;
    [SerializeField] private Image buildIcon;
    [SerializeField] private Sprite iconStandalone, iconWindowsStore, iconAppleStore, iconAndroid;
    [SerializeField] private GameObject betaStamp;

    /// <summary>
    /// Written by CheckBuildType on the instance; inside the static Create the same name refers to
    /// the parameter, which receives CheckBuildType's return value.
    /// </summary>
    private AppInstallType currentInstallType;

    /// <summary>
    /// Set by OnApplicationFocus and polled by CheckAppRun; true means the application went to the
    /// background after the deep link fired, which CheckAppRun takes as a sign the target app
    /// opened.
    /// </summary>
    protected bool lostFocus;
    /// <summary>
    /// Picked in CheckAppRun after the wait and captured by the confirmation dialog's callback, so
    /// it is read when the user confirms rather than when that dialog is created.
    /// </summary>
    protected string dynamicLink;



    /// <summary>
    /// The parameters currentAppName and currentInstallType are overwritten when appName matches
    /// one of the seven cases; otherwise the values passed in (None by default) go to the
    /// install-info search. The "as" cast yields null if the prefab at that resource path has no
    /// AppInfoDialog, and the field writes that follow would then throw.
    /// </summary>
    public static AppInfoDialog Create(string appName, string appTagline, string appTag1, string appTag2, string appTag3, Vector2 dialogPosition, Sprite appIcon, System.Action onExit = null, AppName currentAppName = AppName.None, AppInstallType currentInstallType = AppInstallType.None)
    {
        AppInfoDialog dialog = Dialog.Create("Dialogs/App Info Dialog", onExit) as AppInfoDialog;
        dialog.appNameText.text = appName;
        dialog.appTaglineText.text = appTagline;
        dialog.appTag1Text.text = appTag1;
        dialog.appTag2Text.text = appTag2;
        dialog.appTag3Text.text = appTag3;
        dialog.dialogBase.transform.localPosition = dialogPosition;
        dialog.appIconImage.sprite = appIcon;

        // Matching is exact and case-sensitive on the display string; an unknown name leaves both
        // values as passed in.
        switch (appName)
        {
            case "Baby Composer":
                currentAppName = AppName.BabyComposer;
                // For example, buildTypeBC equal to "Standalone" gives WindowsStandalone; any
                // other string, null included, gives UWPNormal.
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
            default:
                break;
        }


        // GetChild(1) relies on the button's second child carrying the label; auto-sizing capped
        // at 36 lets the text shrink to fit the button rather than overflow.
        dialog.playNowButton.transform.GetChild(1).GetComponent<TextMeshProUGUI>().enableAutoSizing = true;
        dialog.playNowButton.transform.GetChild(1).GetComponent<TextMeshProUGUI>().fontSizeMax = 36f;

        AppInstallInfo appInstall = new AppInstallInfo();

        // Only this app with a UWP build separates a schools install from a normal one, chosen by
        // user type; every other case searches with the type derived in the switch above.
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

        // GetComponentInChildren returns the first TextMeshProUGUI in the button's hierarchy, so
        // the label must come before any other text component there.
        dialog.playNowButton.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("play-now");

        // For this app the label and build icon are hidden and a child named "Soon" is shown; the
        // click listener below still has a branch for it.
        if (appName == "Harmony City")
        {
            dialog.playNowButton.transform.Find("Button Text").gameObject.SetActive(false);
            dialog.playNowButton.transform.Find("Build Icon").gameObject.SetActive(false);
            dialog.playNowButton.transform.Find("Soon").gameObject.SetActive(true);
            dialog.buildIcon.gameObject.SetActive(false);
        }

        // Re-enables the build icon and shows the beta stamp for this app only.
        if (appName == "Astro Whacker")
        {
            dialog.playNowButton.transform.Find("Build Icon").gameObject.SetActive(true);
            dialog.playNowButton.GetComponentInChildren<TextMeshProUGUI>().text = Language.Get("play-now");
            dialog.betaStamp.SetActive(true);
        }


        // The lambda captures appName and dialog and reads the profile when clicked, so the
        // install type reflects the profile at click time, not at creation.
        dialog.playNowButton.onClick.AddListener(() =>
        {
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
                        // Educator users get the schools build; any other userType gets the normal
                        // UWP build.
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
                case "Astro Whacker":
                    installType = AppInstallType.WindowsStandalone;
                    SceneTransitions _transitions = new SceneTransitions();
                    // Closes the dialog by invoking the close button's handlers, then transitions
                    // to the embedded scene using the overlay from a GameObject named
                    // "Controller", which must exist in the loaded scene or Find returns null.
                    dialog.closeButton.onClick.Invoke();
                    _transitions.ExitSceneTo(false, null, GameObject.Find("Controller").GetComponent<WorldSceneController>().whiteOverlay, "Main/Scenes/Embedded/AstroWhacker");
                    break;
                default:
                    break;
            }
        });

        dialog.videoLessonsButton.onClick.AddListener(() =>
        {
            // Lowercases the name and strips spaces to form the page suffix; for example "Some
            // App" becomes "someapp".
            var slug = appName.ToString().ToLower();
            slug = slug.Replace(" ", "");
            Application.OpenURL("http://www.studio-lessons.example/videolessons-" + slug);
        });

        // The layout rebuild is deferred through a coroutine so it runs a frame after the texts
        // are set.
        dialog.StartCoroutine(dialog.ForceLayoutRefresh());

        return dialog;
    }

    /// <summary>
    /// Maps a build-type string to an install type: exactly "Standalone" gives WindowsStandalone,
    /// anything else gives UWPNormal; the result is stored on the instance field and also returned.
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

    public IEnumerator ForceLayoutRefresh()
    {
        // Waiting one frame lets the tag texts assigned in Create be processed before the tags
        // container is rebuilt, so its layout uses their new sizes.
        yield return null;
        LayoutRebuilder.ForceRebuildLayoutImmediate(tagsParent);
    }

    /// <summary>
    /// Stopping by name only affects coroutines started by name, so the check is started by name
    /// too and an earlier check is cancelled.
    /// </summary>
    public IEnumerator HandleMobileAppOpening(AppName appName)
    {
        StopCoroutine("CheckAppRun");
        StartCoroutine("CheckAppRun", appName);
        yield return null;
    }

    // mobile function
    private void OnApplicationFocus(bool focusStatus)
    {
        // Unity calls this when the application loses or regains focus; losing it sets lostFocus
        // and regaining it clears it, so a quick return to the app before the loop checks would
        // hide the earlier loss.
        if (focusStatus == false)
        {
            lostFocus = true;
            return;
        }

        lostFocus = false;
    }

    // mobile function
    private IEnumerator CheckAppRun(AppName appName)
    {
        // Fires the deep link first, then measures how long the application keeps focus
        // afterwards.
        AppExecutorByDeeplink.ExecuteAppByDeeplink(appName);

        float startTime = Time.time;
        float elapsedTime = 0f;

        // Polls once per frame; if the target app takes focus after 1.2 seconds the loop exits
        // then, otherwise it exits once elapsed reaches 3. Time.time is scaled, so with a time
        // scale of zero the timeout never advances.
        while (elapsedTime < 3 && !lostFocus)
        {
            elapsedTime = Time.time - startTime;
            yield return null;
        }

        // The link is chosen whether or not focus was lost but is used only in the fallback below;
        // an app with no case leaves dynamicLink at its previous value.
        switch (appName)
        {
            case AppName.AstroWhacker:
                dynamicLink = "https://astrowhacker.applink.example/download";
                break;
            case AppName.BabyComposer:
                dynamicLink = "https://babycomposer.applink.example/download";
                break;
            case AppName.CorneliusComposer:
                // Educator users get the schools download link, everyone else the standard one.
                if (ProfileHandler.loadedProfileData.userType == "Educator")
                {
                    dynamicLink = "https://ccforschools.applink.example/download";
                    Debug.Log("CC for Educators.");
                }
                else
                {
                    dynamicLink = "https://corneliuscomposer.applink.example/download";
                    Debug.Log("CC for Students.");
                }
                break;
            case AppName.FluteMaster:
                dynamicLink = "https://flutemaster.applink.example/download";
                break;
            case AppName.HarmonyCity:
                dynamicLink = "https://harmonycity.applink.example/download";
                break;
            case AppName.HelloMusic:
                dynamicLink = "https://hellomusic.applink.example/download";
                break;
            case AppName.RhythmicVillage:
                dynamicLink = "https://rhythmicvillage.applink.example/download";
                break;
            default:
                break;
        }

        // Focus never lost within the window is taken to mean the app did not open, so a
        // confirmation dialog offers the download link under a message that covers both no
        // internet and app not installed.
        if (lostFocus == false)
        {
            Debug.Log("Lost Focus is: " + lostFocus);
            AppConfirmationDialog.Create(Language.Get("no-internet-app-not-installed"), () => { Application.OpenURL(dynamicLink); }, null);
        }
        else
        {
            Debug.Log("Lost Focus is: " + lostFocus);
        }
    }


}
