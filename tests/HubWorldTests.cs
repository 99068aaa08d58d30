/*
 * Tests that build the hub's world map, its sidebar and its dialogs in code, drive them through
 * UnityHost as a user would (clicks, keys, pointer drags, frames and seconds), and then check the
 * shared UnityHost records: instantiated prefabs, opened URLs, loaded scenes and errors. OpenWorld
 * registers a scene builder and loads it, so BuildWorld and, when asked, BuildSidebar run at load.
 * BuildWorld is also called directly when a test needs no scene load. Each builder keeps its roots
 * inactive while it wires serialized fields through Set, then activates them. Launch tests point
 * an environment variable at a log file first, so each launch writes a line that RecordLaunches
 * reads back.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The hub's world map and what it opens (W8-W13): the scene's controllers are built as the scene
/// holds them, the dialogs open through their Create, and the test acts as the user.
/// </summary>
public class HubWorldTests : HostTest
{
    public override void Dispose()
    {
        // Clears the launch-log variable so tests that run after this one don't write launch lines
        // into a file in the data folder.
        Environment.SetEnvironmentVariable("HUB_LAUNCH_LOG", null);
        base.Dispose();
    }

    /// <summary>The programs started (their path and arguments), as the stand-in programs note them.</summary>
    static Func<int, string[]> RecordLaunches()
    {
        // The log sits in UnityHost.DataFolder and is set before any world is opened, so every
        // launch during the test can reach it.
        string log = Path.Combine(UnityHost.DataFolder, "launched.txt");
        Environment.SetEnvironmentVariable("HUB_LAUNCH_LOG", log);
        // The returned function takes the number of launches the caller expects. It returns
        // whatever lines the log holds once that many are there, or once the wait runs out.
        return count =>
        {
            // Each check reads the file again, and a missing file counts as no lines, so a launch
            // that hasn't happened yet reads as empty rather than throwing.
            string[] lines() => File.Exists(log) ? File.ReadAllLines(log) : new string[0];
            // Polls at most 100 times, 50 ms apart, so it waits up to about 5 seconds. For
            // example, launched(2) returns as soon as a second line appears. If the second line
            // never comes it returns the lines it has, and the caller's assertion then fails on
            // them.
            for (int i = 0; i < 100 && lines().Length < count; i++) System.Threading.Thread.Sleep(50);
            return lines();
        };
    }

    /// <summary>Opens an app's preview from the world map and waits for it to take clicks.</summary>
    static AppPreDialog Preview(string button)
    {
        // GameObject.Find sees only active objects, so the named button has to be active in the
        // loaded world.
        UnityHost.Click(GameObject.Find(button));
        // Two frames let the new preview reach the state where its buttons respond. Clicking
        // earlier in the same frame is not what these tests rely on.
        UnityHost.RunFrames(2);
        // Takes the last preview found because some tests open a second preview without closing
        // the first.
        return UnityEngine.Object.FindObjectsOfType<AppPreDialog>().Last();
    }

    /// <summary>
    /// Presses the dialog's "Play Now Button" child. Transform.Find returns null for a missing
    /// child, so a dialog without that button ends in a null-reference exception here.
    /// </summary>
    static void Play(Dialog dialog) => UnityHost.Click(dialog.transform.Find("Play Now Button").gameObject);

    /// <summary>
    /// Reads a TextMeshProUGUI that the dialog holds in the named field, through the shared Get
    /// helper.
    /// </summary>
    static TextMeshProUGUI Text(Component dialog, string field) => Get<TextMeshProUGUI>(dialog, field);

    /// <summary>The world's app buttons in the search's group order.</summary>
    static readonly string[] AppButtons = { "buttonBabyComposer", "buttonHelloMusic", "buttonRhythmicVillage", "buttonFluteMaster",
        "buttonCorneliusComposer", "buttonHarmonyCity", "buttonAstroWhack" };

    /// <summary>
    /// The world map: its controller on "Controller", the app buttons, the notifications (welcome
    /// and the balloon), the click blocker, the planets, the behaviour stars, the tour and the
    /// countdown.
    /// </summary>
    static WorldSceneController OpenWorld(bool withSidebar = false)
    {
        // The builder runs when the scene loads, not at registration. BuildSidebar comes second
        // because it looks up the WorldSceneController to read the world's app buttons.
        UnityHost.RegisterScene("WorldOfMusic", () =>
        {
            BuildWorld();
            if (withSidebar) BuildSidebar();
        });
        UnityEngine.SceneManagement.SceneManager.LoadScene("WorldOfMusic");
        // Two frames let the loaded controllers run their start-up, such as showing the
        // notifications or the blocker state, before the test looks at them.
        UnityHost.RunFrames(2);
        return UnityEngine.Object.FindObjectOfType<WorldSceneController>();
    }

    static WorldSceneController BuildWorld()
    {
        // The root stays inactive until every field is set, so the world's components don't start
        // with unset references.
        var root = Ui("WorldOfMusic", null, typeof(Canvas));
        root.SetActive(false);
        var transitions = root.AddComponent<SceneTransitions>();
        var world = Ui("Controller", root.transform).AddComponent<WorldSceneController>();
        Set(world, "SceneTransitions", transitions);
        Set(world, "whiteOverlay", Ui("White Overlay", root.transform, typeof(Image)));
        // The app buttons plus the partner link, portal and video-channel buttons each get an
        // Image and a Button. The world field name is also the object name, so tests can find each
        // one by its field name.
        foreach (var field in AppButtons.Concat(new[] { "buttonLinkZalnorix", "buttonPortal", "buttonYoutube" }))
            Set(world, field, Ui(field, root.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        // Only the two planets get ButtonAddons, because the tests check that component's enabled
        // state and its EnableSounds setting.
        foreach (var field in new[] { "buttonBehaviourGoodPlanet", "buttonBehaviourBadPlanet" })
            Set(world, field, Ui(field, root.transform, typeof(Image), typeof(Button), typeof(ButtonAddons)).GetComponent<Button>());

        // Notifications and the balloon start hidden. The first test then expects the balloon to
        // carry an app's notification text after a button click.
        var notifications = Ui("Notifications", root.transform);
        notifications.SetActive(false);
        Ui("Welcome Balloon", notifications.transform);
        var balloon = Ui("Notification Balloon", notifications.transform);
        balloon.SetActive(false);
        var tour = Ui("Educator Tour", root.transform);
        tour.SetActive(false);
        // The balloon controller gets a reference to the tour component, so the balloon and the
        // tour are wired together before activation.
        Set(balloon.AddComponent<NotificationBalloonsController>(), "educatorTour", tour.AddComponent<EducatorTour>());
        Set(world, "notifications", notifications);
        Set(world, "notificationBalloonsController", balloon.GetComponent<NotificationBalloonsController>());
        Set(world, "educatorTourObj", tour);
        // Ambience Sound has no parent, so it sits at the scene root and is still found by name
        // from the options test.
        Set(world, "ambienceSound", Ui("Ambience Sound", null, typeof(AudioSource)));
        // The blocker starts inactive. The first test expects it active while a preview is open
        // and gone again once the preview closes.
        var blocker = Ui("Wom Click Blocker", root.transform, typeof(Image), typeof(Button));
        blocker.SetActive(false);
        Set(world, "womClickBlocker", blocker);
        // The stars controller gets no reference into the world. It is only present under the
        // root.
        Ui("Behaviour Controller", root.transform, typeof(StarsController));
        // The countdown starts inactive. The educator test expects it to become active and grow
        // from scale zero to scale one.
        var countdown = Ui("Countdown", root.transform);
        countdown.SetActive(false);
        Set(world, "countdownObj", countdown);
        // Activating the root last starts all the wired components together.
        root.SetActive(true);
        return world;
    }

    /// <summary>
    /// The sidebar beside the world map: options, search and exit buttons, the extra-tools panel
    /// (a "Tuner" button with its label), the search bar (the world's app buttons in search
    /// order) and the exit slider (its On Value Changed calls BlackOutFade).
    /// </summary>
    static void BuildSidebar()
    {
        // Needs the world built first. The search reads the app buttons from this controller's
        // fields.
        var world = UnityEngine.Object.FindObjectOfType<WorldSceneController>();
        // The sidebar is a separate Canvas at the scene root, inactive until it is fully wired.
        var bar = Ui("Sidebar", null, typeof(Canvas));
        bar.SetActive(false);
        var sidebar = bar.AddComponent<SidebarController>();
        // All three buttons are marked visible before activation, so the sidebar starts with
        // options, search and exit shown.
        foreach (var flag in new[] { "isoptionsVisible", "isSearchButtonVisible", "isExitButtonVisible" })
            Set(sidebar, flag, true);
        // Builds a button named after its panel entry, with the extra components passed plus an
        // Image and a Button. It adds a "Label" child tagged "Label" and a ButtonLabelController
        // pointing at it. It returns the label, not the button, because the labels controller
        // works on the labels.
        GameObject Labelled(string name, Transform parent, params Type[] components)
        {
            var button = Ui(name, parent, components.Concat(new[] { typeof(Image), typeof(Button) }).ToArray());
            var label = Ui("Label", button.transform, typeof(TextMeshProUGUI));
            label.tag = "Label";
            Set(button.AddComponent<ButtonLabelController>(), "buttonLabel", label.GetComponent<TextMeshProUGUI>());
            return label;
        }
        // The sidebar reaches the labels through mainControllerObject, so both controllers share
        // this object.
        var labels = Ui("Labels", bar.transform, typeof(LabelsController)).GetComponent<LabelsController>();
        Set(sidebar, "mainControllerObject", labels.gameObject);
        // The labels controller holds the three main labels in the order options, search, exit.
        // Only the options button gets ObjectPoppingAnimation.
        Set(labels, "labelsMain", new[] { Labelled("Options", bar.transform, typeof(ObjectPoppingAnimation)), Labelled("Search", bar.transform), Labelled("Exit", bar.transform) });
        // Finds a direct child of the sidebar by name. The buttons made by Labelled above have to
        // exist before these lookups.
        GameObject Child(string name) => bar.transform.Find(name).gameObject;
        Set(sidebar, "options", Child("Options"));
        Set(sidebar, "optionsButton", Child("Options").GetComponent<Button>());
        Set(sidebar, "exit", Child("Exit"));
        Set(sidebar, "exitButton", Child("Exit").GetComponent<Button>());
        Set(sidebar, "searchButton", Child("Search").GetComponent<Button>());
        // The button that toggles the extra-tools panel. The panel test expects one click to slide
        // the panel 150 units along x.
        Set(sidebar, "buttonToggleExtraTools", Ui("Extra Tools Button", bar.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        // These two fields hold plain image objects under the sidebar, separate from the panel's
        // windows of the same purpose built below.
        foreach (var field in new[] { "digitalInstrumentsButton", "lessonsLevelsButton" })
            Set(sidebar, field, Ui(field, bar.transform, typeof(Image)));
        // The extra-tools panel starts hidden. The sidebar and the ExtraToolsController both point
        // at the same two windows in it.
        var tools = Ui("Extra Tools", bar.transform);
        tools.SetActive(false);
        var extraTools = tools.AddComponent<ExtraToolsController>();
        extraTools.digitalInstruments = Ui("Digital Instruments Window", tools.transform);
        extraTools.lessonsLevels = Ui("Lessons Levels", tools.transform);
        Set(sidebar, "sideBarExtraTools", tools);
        Set(sidebar, "digitalInstrumentsWindow", extraTools.digitalInstruments);
        Set(sidebar, "lessonsLevels", extraTools.lessonsLevels);
        // The tuner's label is a second label group, and it is shown as the panel slides in.
        Set(labels, "labelsTools", new[] { Labelled("Tuner", tools.transform) });

        // The search bar starts hidden and is opened by the search button or by Ctrl+F.
        var search = Ui("Search Bar", bar.transform);
        search.SetActive(false);
        var searchController = search.AddComponent<SearchController>();
        Set(searchController, "searchInput", Ui("Search Input", search.transform, typeof(Image), typeof(TMP_InputField)).GetComponent<TMP_InputField>());
        // Copies the world's buttons in AppButtons order, so the search opens the first of them
        // that matches.
        Set(searchController, "appButtons", AppButtons.Select(f => Get<Button>(world, f)).ToArray());
        Set(sidebar, "sideBarSearch", search);

        // The exit slider panel starts hidden until the exit button is pressed.
        var exitBar = Ui("Exit Slider", bar.transform);
        exitBar.SetActive(false);
        var exitController = exitBar.AddComponent<SidebarExitController>();
        var slider = Ui("Slider", exitBar.transform, typeof(Slider)).GetComponent<Slider>();
        ((RectTransform)slider.transform).sizeDelta = new Vector2(300, 40);
        // Calls BlackOutFade on every value change, whatever the value. The release-snaps-back
        // test expects the fade to stop with no scene change.
        slider.onValueChanged.AddListener(_ => exitController.BlackOutFade());
        Set(exitController, "sliderExit", slider);
        Set(exitController, "audioClipShutdown", UnityHost.CreateToneClip(440, 1));
        Set(exitController, "audioSource", Ui("Shutdown Sound", null, typeof(AudioSource)).GetComponent<AudioSource>());
        // The overlay starts inactive. A full drag is expected to show it at half alpha, and a
        // partial drag that is released is expected to leave it hidden.
        var blackOverlay = Ui("Black Overlay", bar.transform, typeof(Image));
        blackOverlay.SetActive(false);
        Set(exitController, "blackOverlay", blackOverlay);
        Set(sidebar, "sideBarExit", exitBar);
        bar.SetActive(true);
    }

    // ---- W8 world map ----

    [Fact]
    public void W8_AppButtonOpensPreDialogWithNotificationAndBlocker()
    {
        // A student profile that has been created, so the world opens without the first-run steps.
        LoadProfile("{\"Name\":\"Ana\",\"userType\":\"Student\",\"isProfileCreated\":true}");
        var world = OpenWorld();

        // One click has several effects: a preview, the blocker and the app's balloon notice.
        UnityHost.Click(GameObject.Find("buttonBabyComposer"));

        // Exactly one prefab is instantiated, so the click creates no other dialog.
        Assert.Equal(new[] { "Dialogs/App Pre Dialog" }, UnityHost.Instantiated);
        var dialog = UnityEngine.Object.FindObjectOfType<AppPreDialog>();
        // The tag string holds slash-separated tags, and the first three fill the preview's three
        // tag fields in order.
        var tags = Language.Get("bc-tags").Split('/');
        Assert.Equal("Baby Composer", Text(dialog, "appNameText").text);
        Assert.Equal(Language.Get("bc-tagline"), Text(dialog, "appTaglineText").text);
        Assert.Equal((tags[0], tags[1], tags[2]), (Text(dialog, "appTag1Text").text, Text(dialog, "appTag2Text").text, Text(dialog, "appTag3Text").text));
        Assert.Equal(new Vector3(100, 200, 0), Get<GameObject>(dialog, "dialogBase").transform.localPosition);
        Assert.Same(world.iconBC, Get<Image>(dialog, "appIconImage").sprite);
        Assert.Equal(Language.Get("play-now"), dialog.transform.Find("Play Now Button/Button Text").GetComponent<TextMeshProUGUI>().text);
        Assert.True(GameObject.Find("Wom Click Blocker").activeSelf);
        var balloon = GameObject.Find("Notification Balloon").GetComponent<NotificationBalloonsController>();
        // The stored message marks line breaks as "<br>", and the balloon shows them as newlines.
        Assert.Equal(Language.Get("notification-game-bc").Replace("<br>", "\n"), balloon.messageText.text);

        // Waits for the preview to take clicks before pressing close, as Preview does.
        UnityHost.RunFrames(2);
        UnityHost.Click(dialog.transform.Find("Close Button").gameObject);
        // Half a second lets the close run out. Comparing with null uses Unity's equality, which
        // treats a destroyed object as null.
        UnityHost.RunSeconds(0.5f);
        Assert.True(dialog == null);
        // The blocker is no longer found because Find skips inactive objects, so closing the
        // preview turned it off.
        Assert.Null(GameObject.Find("Wom Click Blocker"));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W8_PlanetsAndTourOnlyForEducators_LinksAndCountdown()
    {
        LoadProfile("{\"userType\":\"Educator\"}");
        // Builds the world without loading a scene, so the controller starts from the activation
        // inside BuildWorld.
        var world = BuildWorld();
        var countdown = Get<GameObject>(world, "countdownObj");
        UnityHost.RunFrames(2);
        Assert.True(world.buttonBehaviourBadPlanet.interactable && world.buttonBehaviourBadPlanet.GetComponent<ButtonAddons>().enabled);
        Assert.True(Get<GameObject>(world, "educatorTourObj").activeSelf);
        // Educators in the normal edition don't see the partner link button, so Find returns null.
        Assert.False(GameObject.Find("buttonLinkZalnorix") != null);
        // The countdown has scale zero after two frames. After 0.8 seconds it is expected to be
        // shown at full scale.
        Assert.Equal(Vector3.zero, countdown.transform.localScale);
        UnityHost.RunSeconds(0.8f);
        Assert.True(countdown.activeSelf);
        Assert.Equal(Vector3.one, countdown.transform.localScale);
        UnityHost.Click(GameObject.Find("buttonYoutube"));
        Assert.Equal(new[] { "https://www.youtube.com/c/ExampleMusicChannel" }, UnityHost.OpenedUrls);

        // A student in the partner edition: no planets, no tour, the partner link shows.
        UnityHost.Reset();
        // The partner-edition flag is set after Reset, so it holds for the second world. The URL
        // list check below shows that Reset emptied the opened-URL record.
        AppMode.isZalnoRixVersion = true;
        LoadProfile("{\"userType\":\"Student\"}");
        world = OpenWorld();
        // For a student, neither planet check may hold: the button is not interactable and its
        // ButtonAddons are disabled.
        Assert.False(world.buttonBehaviourGoodPlanet.interactable || world.buttonBehaviourGoodPlanet.GetComponent<ButtonAddons>().enabled);
        Assert.False(Get<GameObject>(world, "educatorTourObj").activeSelf);
        UnityHost.Click(GameObject.Find("buttonLinkZalnorix"));
        Assert.Equal(new[] { "https://www.partner-site.example/" }, UnityHost.OpenedUrls);
    }

    // ---- W9 launching a companion app ----

    [Fact]
    public void W9_PlayStartsTheBundledApp()
    {
        // Set before the world opens, so every launch in this test is logged.
        var launched = RecordLaunches();
        LoadProfile("{\"userType\":\"Student\"}");
        OpenWorld();

        Play(Preview("buttonRhythmicVillage"));

        // Exactly one launch for one Play. Trim drops any trailing whitespace the log line may
        // carry.
        var line = Assert.Single(launched(1));
        Assert.EndsWith(Path.Combine("cyrolia-apps", "rhythmic-village", "Rhythmic Village.exe"), line.Trim());

        // Harmony City shows "Soon" in place of its label, yet Play still starts it.
        var soon = Preview("buttonHarmonyCity");
        // This app's play button shows the "Soon" child in place of its text.
        Assert.True(In(soon, "Play Now Button/Soon").activeSelf);
        Assert.False(In(soon, "Play Now Button/Button Text").activeSelf);
        Play(soon);
        // The second launch is the last line once two are present.
        Assert.EndsWith(Path.Combine("cyrolia-apps", "harmony-city", "Harmony City.exe"), launched(2).Last().Trim());
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W9_StoreBuildsStartThroughExplorer_EducatorsGetTheSchoolsEdition()
    {
        var launched = RecordLaunches();
        // Both composer builds are set to the store type, and the tour is marked as seen, so no
        // tour gets in the way of the clicks.
        LoadProfile("{\"userType\":\"Educator\",\"educatorSeenTour\":true,\"buildTypeBC\":\"UWP\",\"buildTypeCC\":\"UWP\"}");
        OpenWorld();

        Play(Preview("buttonBabyComposer"));
        Play(Preview("buttonCorneliusComposer"));

        // 13 is the length of "explorer.exe " with its space, so the substring is the argument
        // passed to it. The second entry is the schools listing, because the profile is an
        // educator's.
        Assert.Equal(new[] { "shell:AppsFolder\\Cyrolia.BabyComposer-Becomethenextmusicprodigy_avrvw92ebwzvp!App",
            "shell:AppsFolder\\Cyrolia.CorneliusComposerforSchools_avrvw92ebwzvp!App" },
            launched(2).Select(l => l.Substring(l.IndexOf("explorer.exe ") + 13)));
    }

    [Fact]
    public void W9_AstroWhackerClosesThePreviewAndGoesToItsEmbeddedScene()
    {
        LoadProfile("{\"userType\":\"Student\"}");
        OpenWorld();
        var dialog = Preview("buttonAstroWhack");
        // This app's preview shows the beta stamp.
        Assert.True(Get<GameObject>(dialog, "betaStamp").activeSelf);

        Play(dialog);
        // Half a second lets the preview close before the scene change is checked.
        UnityHost.RunSeconds(0.5f);
        Assert.True(dialog == null);
        Assert.Null(GameObject.Find("Wom Click Blocker"));
        // The embedded scene is expected among the loaded scenes within one second of Play.
        Assert.True(UnityHost.RunUntil(() => UnityHost.ScenesLoaded.LastOrDefault() == "Main/Scenes/Embedded/AstroWhacker", 1f));
        // The world's scene name is recorded as the last loaded scene when the embedded scene
        // loads.
        Assert.Equal("WorldOfMusic", SceneSave.lastLoadedScene);
    }

    [Fact]
    public void W9_InfoDialogLoadsTheTrailerAndPlaysIt()
    {
        LoadProfile("{\"userType\":\"Student\"}");
        OpenWorld();
        var preview = Preview("buttonFluteMaster");
        // The expand button opens the info dialog on top of the still-open preview.
        UnityHost.Click(preview.transform.Find("expandButton").gameObject);

        Assert.Equal("Dialogs/App Info Dialog", UnityHost.Instantiated.Last());
        var info = UnityEngine.Object.FindObjectOfType<AppInfoDialogController>();
        // References are taken before the frames run so the checks that follow see the same
        // objects change.
        var spinner = info.loadingImage.gameObject;
        var playVideo = Get<Button>(info, "videoPlayButton").gameObject;
        // After one frame the description, video address and thumbnail are filled in, and the
        // blocker is already off.
        UnityHost.RunFrames(1);
        Assert.Equal(Language.Get("fm-description"), Text(info, "appDescriptionText").text);
        Assert.Equal("https://studio.example/redirect/product-trailer-flute-master", info.GetComponentInChildren<YouTubePlayer>().VideoUrl);
        Assert.Same(Resources.Load<Sprite>("Trailer Thumbnails/Flute Master"), Get<Image>(info, "trailerThumbnailAlternative").sprite);
        Assert.Null(GameObject.Find("Wom Click Blocker"));
        // Three more frames let loading finish: the spinner hides, play shows and the connection
        // notice appears.
        UnityHost.RunFrames(3);
        Assert.False(spinner.activeSelf);
        Assert.True(playVideo.activeSelf);
        Assert.True(info.transform.Find("Internet Connection Required").gameObject.activeSelf);

        UnityHost.Click(playVideo);
        // Pressing play swaps the button's image to the pause sprite and then hides the button.
        Assert.Same(Get<Sprite>(info, "videoPlayButtonPauseSprite"), playVideo.GetComponent<Image>().sprite);
        Assert.False(playVideo.activeSelf);
        UnityHost.Click(info.transform.Find("videoLessonsButton").gameObject);
        Assert.Equal(new[] { "http://www.studio-lessons.example/videolessons-flutemaster" }, UnityHost.OpenedUrls);
        // The info dialog closes first, then the preview, and only the preview's destruction is
        // waited for.
        UnityHost.Click(info.transform.Find("Close Button").gameObject);
        UnityHost.Click(preview.transform.Find("Close Button").gameObject);
        UnityHost.RunSeconds(0.5f);
        Assert.True(preview == null);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W9_DeepLinkUnansweredForThreeSecondsOffersTheAppsOwnDownload()
    {
        LoadProfile("{\"userType\":\"Student\"}");
        OpenWorld();
        var dialog = Preview("buttonRhythmicVillage");

        // The coroutine is started by hand. It opens the app's own URL scheme at once.
        dialog.StartCoroutine(dialog.HandleMobileAppOpening(AppName.RhythmicVillage));
        Assert.Equal(new[] { "rhythmicvillage://" }, UnityHost.OpenedUrls);
        // At 2.9 seconds no confirmation exists yet. At 3.1 seconds it does, which puts the
        // timeout between the two.
        UnityHost.RunSeconds(2.9f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<AppConfirmationDialog>());
        UnityHost.RunSeconds(0.2f);
        var confirm = UnityEngine.Object.FindObjectOfType<AppConfirmationDialog>();
        Assert.Equal(Language.Get("no-internet-app-not-installed"), confirm.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
        // The confirmation needs two frames before it takes clicks, like the preview.
        UnityHost.RunFrames(2);
        UnityHost.Click(confirm.transform.Find("Confirm Button").gameObject);
        // Confirming opens the app's download page as the last opened URL.
        Assert.Equal("https://rv.applinks.example/download", UnityHost.OpenedUrls.Last());
    }

    [Fact]
    public void W9_InstallLookupReadsTheRegistry_StoreRedirects()
    {
        LoadProfile("{\"userType\":\"Educator\"}");
        // Writes an install location under the uninstall key that the search reads for this app in
        // standalone form.
        UnityHost.SetRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall\{D89189A3-8740-4931-B6CB-3EEE78A8790A}_is1",
            "InstallLocation", @"C:\Apps\Flute Master\");
        // The standalone lookup returns a WindowsAppInstallInfo that carries the path read from
        // the registry.
        var found = Assert.IsType<WindowsAppInstallInfo>(AppExecutor.SearchAppInstallInfo(AppName.FluteMaster, AppInstallType.WindowsStandalone));
        Assert.True(found.IsInstalled);
        Assert.Equal(@"C:\Apps\Flute Master\", found.InstallPath);
        // Apps with no registry entry, or no store install, report as not installed.
        Assert.False(AppExecutor.SearchAppInstallInfo(AppName.HelloMusic, AppInstallType.WindowsStandalone).IsInstalled);
        Assert.False(AppExecutor.SearchAppInstallInfo(AppName.HarmonyCity, AppInstallType.UWPNormal).IsInstalled);
        // Assert.Throws needs the exact type, so this combination throws a plain Exception.
        Assert.Throws<Exception>(() => AppExecutor.ExecuteApp(AppName.FluteMaster, AppInstallType.MacAppStoreSchool));

        // Not in /Applications: the store page, the schools listing for an educator (the normal one
        // for a game with no schools edition).
        AppExecutor.ExecuteApp(AppName.CorneliusComposer, AppInstallType.MacAppStore);
        // Neither app is in /Applications, so each opens its store page. The first gets the
        // schools listing because the profile is an educator's.
        AppExecutor.ExecuteApp(AppName.FluteMaster, AppInstallType.MacAppStore);
        // The redirect is private and static, so it is called through reflection. For a store
        // build it opens the store's product page.
        typeof(AppExecutor).GetMethod("RedirectToLinkInstallVersion", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)
            .Invoke(null, new object[] { AppName.HelloMusic, AppInstallType.UWPNormal });
        Assert.Equal(new[] { "https://apps.apple.com/app/apple-store-id/id1483073255", "https://apps.apple.com/app/apple-store-id/id1473417794",
            "ms-windows-store://pdp/?PFN=Cyrolia.HelloMusic_avrvw92ebwzvp" }, UnityHost.OpenedUrls);

        // The search walks every branch and hands back an open key.
        UnityHost.SetRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Vendor\Other", "Version", "1");
        // Two sibling branches under the same parent, so the search has to walk past the first to
        // reach the wanted key.
        UnityHost.SetRegistryValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Vendor\Apps\Hub", "Path", @"C:\Hub");
        // (the test project also sees the framework's Microsoft.Win32.Registry, so the stand-in's key is reached by reflection)
        dynamic machine = typeof(UnityHost).Assembly.GetType("Microsoft.Win32.Registry").GetField("LocalMachine").GetValue(null);
        // SearchPath is given the open parent key and the full path, and returns a key object.
        dynamic key = typeof(RegistryEditorSearcher).GetMethod("SearchPath").Invoke(null, new object[] { machine.OpenSubKey(@"SOFTWARE\Vendor"), @"HKEY_LOCAL_MACHINE\SOFTWARE\Vendor\Apps\Hub" });
        // The null-conditional call yields null when no key is returned, so the assertion fails on
        // a value rather than throwing.
        Assert.Equal(@"C:\Hub", (string)key?.GetValue("Path"));
    }

    // ---- W10 sidebar ----

    [Fact]
    public void W10_CtrlFSearchOpensTheAppFound_ExitSliderGoesToGoodbye()
    {
        LoadProfile("{\"userType\":\"Student\"}");
        OpenWorld(withSidebar: true);
        var sidebar = UnityEngine.Object.FindObjectOfType<SidebarController>();

        // Ctrl+F opens the search bar. Each Step runs a frame so the key, the typing and Return
        // are each handled in turn.
        UnityHost.PressKey(KeyCode.F, EventModifiers.Control);
        UnityHost.Step();
        Assert.True(sidebar.isSearchBarVisible);
        UnityHost.Step();
        UnityHost.TypeText("flute");
        UnityHost.Step();
        UnityHost.PressKey(KeyCode.Return);
        UnityHost.Step();
        // Return opens the preview for the first matching app and closes the search bar.
        var preview = UnityEngine.Object.FindObjectOfType<AppPreDialog>();
        Assert.Equal("Flute Master", Text(preview, "appNameText").text);
        Assert.Null(GameObject.Find("Search Bar"));
        Assert.False(sidebar.isSearchBarVisible);
        UnityHost.RunFrames(2);
        UnityHost.Click(preview.transform.Find("Close Button").gameObject);
        UnityHost.RunSeconds(0.5f);

        // The exit button shows the slider panel.
        UnityHost.Click(GameObject.Find("Exit"));
        Assert.True(sidebar.isExitSliderVisible);
        UnityHost.PointerDown(GameObject.Find("Sidebar/Exit Slider/Slider"));
        // A 2000-unit move drags the 300-unit slider to its end.
        UnityHost.PointerMove(new Vector2(2000, 0));
        UnityHost.Step();
        Assert.True(GameObject.Find("Shutdown Sound").GetComponent<AudioSource>().isPlaying);
        // One frame after the full drag, the shutdown sound plays and the overlay is at half
        // alpha.
        Assert.Equal(0.5f, GameObject.Find("Black Overlay").GetComponent<Image>().color.a, 3);
        Assert.True(UnityHost.RunUntil(() => UnityHost.ScenesLoaded.Last() == "Goodbye", 1f));
    }

    [Fact]
    public void W10_SearchOpensTheFirstMatchOfThreeLettersOrMore()
    {
        LoadProfile("{\"userType\":\"Student\"}");
        OpenWorld(withSidebar: true);
        var balloon = GameObject.Find("Notification Balloon").GetComponent<NotificationBalloonsController>();
        // Opens the search, clears the field with nine backspaces (more than any term used here),
        // types the term and presses the bar's search button.
        void Search(string term)
        {
            UnityHost.Click(GameObject.Find("Sidebar/Search"));
            UnityHost.Step();
            UnityHost.TypeText(new string('\b', 9) + term);
            UnityHost.Step();
            UnityHost.Click(GameObject.Find("Sidebar/Search Bar/searchButton"));
        }

        // A two-letter term finds nothing and shows the nothing-found notice, so a term needs at
        // least three letters.
        Search("co");
        Assert.Equal(Language.Get("search-nothing-found"), balloon.messageText.text);
        Search("kazoo");
        // An unknown term opens no dialog and still closes the bar.
        Assert.Empty(UnityHost.Instantiated);
        Assert.Null(GameObject.Find("Sidebar/Search Bar"));
        // The term matches two apps in AppButtons, and the first in that order opens, along with
        // its balloon notice.
        Search("com");
        Assert.Equal("Baby Composer", Text(UnityEngine.Object.FindObjectOfType<AppPreDialog>(), "appNameText").text);
        Assert.Equal(Language.Get("notification-game-bc").Replace("<br>", "\n"), balloon.messageText.text);
    }

    [Fact]
    public void W10_PanelsAreExclusive_ExtraToolsSlideInWithTheirLabels_ExitSnapsBack()
    {
        LoadProfile("{\"userType\":\"Student\"}");
        OpenWorld(withSidebar: true);
        var sidebar = UnityEngine.Object.FindObjectOfType<SidebarController>();
        var tools = GameObject.Find("Sidebar").transform.Find("Extra Tools");
        var tunerLabel = tools.Find("Tuner/Label").GetComponent<TextMeshProUGUI>();
        // The world x of the panel before opening, as the reference for the 150-unit slide.
        float closedX = tools.position.x;

        UnityHost.Click(GameObject.Find("Sidebar/Extra Tools Button"));
        UnityHost.RunSeconds(0.3f);
        Assert.Equal(closedX + 150, tools.position.x, 3);
        Assert.Equal(1f, tunerLabel.color.a);
        // While the tools panel is open, the main search label is inactive.
        Assert.False(GameObject.Find("Sidebar/Search/Label") != null);

        // Opening the search closes the extra tools, and the exit button then closes the search,
        // so only one panel is shown at a time.
        UnityHost.Click(GameObject.Find("Sidebar/Search"));
        Assert.False(tools.gameObject.activeSelf || sidebar.isExtraToolsVisible);
        Assert.True(sidebar.isSearchBarVisible);
        UnityHost.Click(GameObject.Find("Sidebar/Exit"));
        Assert.False(sidebar.isSearchBarVisible);
        Assert.Null(GameObject.Find("Sidebar/Search Bar"));

        var slider = GameObject.Find("Sidebar/Exit Slider/Slider").GetComponent<Slider>();
        // A frame passes before the drag, so the newly shown slider takes pointer events.
        UnityHost.Step();
        UnityHost.PointerDown(slider.gameObject);
        UnityHost.PointerMove(new Vector2(100, 0));
        UnityHost.Step();
        // A 100-unit drag moves the slider only part of the way.
        Assert.InRange(slider.value, 0.6f, 0.97f);
        UnityHost.PointerUp();
        UnityHost.Step();
        // Releasing before the end snaps the value back to 0 and leaves the overlay hidden. The
        // second of waiting confirms that no goodbye scene loads.
        Assert.Equal(0f, slider.value);
        Assert.Null(GameObject.Find("Sidebar/Black Overlay"));
        UnityHost.RunSeconds(1f);
        Assert.Empty(UnityHost.ScenesLoaded.Where(s => s == "Goodbye"));
    }

    [Fact]
    public void W10_HoverShowsOneLabelAndFadesTheOthers()
    {
        LoadProfile("{\"userType\":\"Student\"}");
        OpenWorld(withSidebar: true);
        // Labels are reached by path under the sidebar, so a label that has gone inactive makes
        // this lookup throw.
        TextMeshProUGUI Label(string button) => GameObject.Find("Sidebar/" + button + "/Label").GetComponent<TextMeshProUGUI>();
        Assert.Equal(1f, Label("Exit").color.a);
        // Labels start fully shown and have faded out after 2.6 seconds.
        UnityHost.RunSeconds(2.6f);
        Assert.True(Label("Exit").color.a <= 0);

        UnityHost.PointerEnter(GameObject.Find("Sidebar/Exit"));
        UnityHost.Step();
        // Hovering shows a label within one frame.
        Assert.Equal(1f, Label("Exit").color.a);
        UnityHost.PointerEnter(GameObject.Find("Sidebar/Options"));
        UnityHost.RunSeconds(0.3f);
        Assert.Equal(1f, Label("Options").color.a);
        // Moving to another button shows its label while the previous one fades and stops part
        // way, between 0.01 and 0.5 after 0.3 seconds.
        Assert.InRange(Label("Exit").color.a, 0.01f, 0.5f);
        UnityHost.PointerExit(GameObject.Find("Sidebar/Options"));
        UnityHost.RunSeconds(0.6f);
        // Leaving every button fades all labels out within 0.6 seconds.
        Assert.True(Label("Options").color.a <= 0 && Label("Exit").color.a <= 0);

        // Back over a label that began to fade: it stays shown.
        UnityHost.PointerEnter(GameObject.Find("Sidebar/Exit"));
        UnityHost.PointerEnter(GameObject.Find("Sidebar/Options"));
        UnityHost.RunSeconds(0.3f);
        UnityHost.PointerEnter(GameObject.Find("Sidebar/Exit"));
        UnityHost.RunSeconds(0.3f);
        Assert.Equal(1f, Label("Exit").color.a);
    }

    [Fact]
    public void W10_ViewOptionsCycleWhatTheAppButtonsShowAndSaveIt()
    {
        LoadProfile();
        // The view options act on children of an object tagged "AppButtons". Its four parts make
        // the shown state readable.
        var apps = Ui("Bubble", null);
        apps.tag = "AppButtons";
        foreach (var part in new[] { "Title", "Base", "Icon", "App Name" })
            Ui(part, apps.transform);
        var root = Ui("View Options", null);
        // Inactive until both buttons are set. The state text is not wired by the test.
        root.SetActive(false);
        var view = root.AddComponent<ViewOptions>();
        foreach (var field in new[] { "buttonLeft", "buttonRight" })
            Set(view, field, Ui(field, root.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        root.SetActive(true);
        UnityHost.Step();
        // GetComponentsInChildren leaves out inactive children by default, and Skip(1) drops the
        // parent's own Transform, so this lists only the parts that are shown.
        string Shown() => string.Join(",", apps.GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name));
        var text = Get<TextMeshProUGUI>(view, "viewStateText");

        UnityHost.Click(GameObject.Find("View Options/buttonRight"));
        // One step right gives state 2 (base and icon) and saves it.
        Assert.Equal(("Base,Icon", Language.Get("view-icons"), 2), (Shown(), text.text, Saved.appViewOptions));
        UnityHost.Click(GameObject.Find("View Options/buttonRight"));
        UnityHost.Click(GameObject.Find("View Options/buttonRight"));
        // Two more steps right go 2→3→0, wrapping to state 0 with nothing shown.
        Assert.Equal(("", Language.Get("view-nothing"), 0), (Shown(), text.text, Saved.appViewOptions));
        UnityHost.Click(GameObject.Find("View Options/buttonLeft"));
        // One step left from 0 wraps to 3, which shows only the name.
        Assert.Equal(("App Name", Language.Get("view-names"), 3), (Shown(), text.text, Saved.appViewOptions));
    }

    // ---- W11 options ----

    static OptionsDialogController OpenOptions(string profile)
    {
        // Opening options goes through the world and the sidebar, so the dialog sees the world's
        // buttons and sounds.
        LoadProfile(profile);
        OpenWorld(withSidebar: true);
        UnityHost.Click(GameObject.Find("Sidebar/Options"));
        UnityHost.RunFrames(2);
        return UnityEngine.Object.FindObjectOfType<OptionsDialogController>();
    }

    /// <summary>
    /// Finds a descendant by path under the component's object. A missing path ends in a
    /// null-reference exception.
    /// </summary>
    static GameObject In(Component dialog, string path) => dialog.transform.Find(path).gameObject;

    [Fact]
    public void W11_OptionsRenameTurnSoundsOffChangeLanguage_OkSavesTheName()
    {
        var options = OpenOptions("{\"Name\":\"Ana\",\"userType\":\"Student\"}");
        Assert.Equal("Dialogs/Options", UnityHost.Instantiated.Last());
        Assert.Equal(("Ana", "v1.0.0"), (Text(options, "savedUsername").text, Text(options, "appVersion").text));
        // Opening options marks the discounts button as seen.
        Assert.True(Saved.seenDiscountsButton);

        UnityHost.Click(In(options, "changeUsernameButton"));
        // Three backspaces erase the three-letter saved name before the new one is typed.
        Type(In(options, "Name Input Object/Name Input"), "\b\b\bRui");
        UnityHost.Click(In(options, "Name Input Object/Submit"));
        Assert.Equal("Rui", Text(options, "savedUsername").text);

        UnityHost.Click(In(options, "soundsEffects"));
        Assert.False(Saved.soundEffects);
        // Turning sound effects off reaches the world's planet ButtonAddons at once, and turning
        // ambience off disables the world's AudioSource.
        Assert.False(GameObject.Find("buttonBehaviourGoodPlanet").GetComponent<ButtonAddons>().EnableSounds);
        UnityHost.Click(In(options, "soundsAmbience"));
        Assert.False(GameObject.Find("Ambience Sound").GetComponent<AudioSource>().enabled);

        // Option 1 of the language list sets the Portuguese zone, saves it and swaps the flag.
        Assert.True(UnityHost.ChooseOption(In(options, "Language"), 1));
        Assert.Equal(("pt-PT", "pt_pt"), (Language.Zone, Saved.language));
        Assert.Same(Get<Sprite>(options, "flagPt_pt"), Get<Image>(options, "flag").sprite);

        // The name and sound settings shown below are read from the saved values after OK.
        UnityHost.Click(In(options, "OK Button"));
        UnityHost.RunSeconds(0.5f);
        Assert.True(options == null);
        Assert.Equal(("Rui", false, false, "pt_pt"), (Saved.Name, Saved.soundEffects, Saved.soundAmbience, Saved.language));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W11_OkWithoutRenamingKeepsTheName_AppsConfiguratorSwitchesTheBuild()
    {
        var options = OpenOptions("{\"Name\":\"Ana\",\"userType\":\"Student\"}");
        UnityHost.Click(In(options, "appsConfiguratorButton"));
        UnityHost.Step();
        // Each app has its own configurator row, found by the app's name under the configurator.
        var row = options.transform.Find("Apps Configurator/Cornelius Composer").GetComponent<AppConfiguratorController>();
        var icon = Get<Image>(row, "appVersionIcon");
        Assert.Same(Get<Sprite>(row, "spriteStandalone"), icon.sprite);

        // Right from standalone gives the store build and saves it at once, before any OK.
        UnityHost.Click(In(row, "buttonRight"));
        Assert.Same(Get<Sprite>(row, "spriteUWP"), icon.sprite);
        Assert.Equal("UWP", Saved.buildTypeCC);
        UnityHost.Click(In(row, "buttonLeft"));
        // Two steps left bring the row back to the same store build, as the final assertion
        // expects. The other app's build stays standalone.
        UnityHost.Click(In(row, "buttonLeft"));
        // The secondary OK closes only the configurator tab and leaves the options dialog open.
        UnityHost.Click(In(options, "buttonOkSecondary"));
        Assert.False(Get<GameObject>(options, "appsConfiguratorTab").activeSelf);

        UnityHost.Click(In(options, "OK Button"));
        UnityHost.RunSeconds(0.5f);
        Assert.Equal(("Ana", "UWP", "Standalone"), (Saved.Name, Saved.buildTypeCC, Saved.buildTypeBC));
    }

    [Fact]
    public void W11_EducatorsSetTheAlerts_BehaviourSwitchLocksThePlanets()
    {
        // Movement alerts are off in the profile, so the movement toggle starts off.
        var options = OpenOptions("{\"userType\":\"Educator\",\"educatorSeenTour\":true,\"behaviourControllerMovement\":false}");
        Assert.True(Get<GameObject>(options, "subareaBehaviourController").activeSelf);
        Assert.True(Get<Button>(options, "behaviourAlertOptionsButton").interactable);

        UnityHost.Click(In(options, "alertOptionsButton"));
        Assert.False(Get<AwesomeToggle>(options, "toggleAlertMovement").isOn);
        // One press turns destroy alerts off. The saved triple is destroy, movement and sound.
        UnityHost.Click(In(options, "toggleAlertDestroy"));
        UnityHost.Click(In(options, "buttonOkAlertOptions"));
        Assert.Equal((false, false, true), (Saved.behaviourControllerDestroy, Saved.behaviourControllerMovement, Saved.behaviourControllerSound));
        // After the alert options close, the primary slider reads 0.2.
        Assert.Equal(0.2f, Get<Slider>(options, "sliderPrimary").value);

        // Turning the behaviour switch off saves it, locks the world's bad planet and disables the
        // alert options and the linked ratings.
        UnityHost.Click(In(options, "behaviourController"));
        Assert.False(Saved.behaviourController);
        Assert.False(GameObject.Find("buttonBehaviourBadPlanet").GetComponent<Button>().interactable);
        Assert.False(Get<Button>(options, "behaviourAlertOptionsButton").interactable);
        Assert.False(Get<AwesomeToggle>(options, "interlinkedRatings").interactable);
    }

    [Fact]
    public void W11_MicrophoneListShowsTheDevicesOrIsLocked()
    {
        UnityHost.MicrophoneDevices = new[] { "Built-in", "USB Mic" };
        // The saved microphone index is 1, so the second device is selected when the dialog opens.
        var options = OpenOptions("{\"microphone\":1}");
        var dropdown = In(options, "Microphone").GetComponent<TMP_Dropdown>();
        Assert.Equal(new[] { "Built-in", "USB Mic" }, dropdown.options.Select(o => o.text));
        Assert.Equal(1, dropdown.value);
        Assert.True(UnityHost.ChooseOption(dropdown.gameObject, 0));
        Assert.Equal(0, Saved.microphone);

        UnityHost.Reset();
        // With no devices the list holds a single notice entry and is locked.
        UnityHost.MicrophoneDevices = new string[0];
        dropdown = In(OpenOptions(null), "Microphone").GetComponent<TMP_Dropdown>();
        Assert.Equal("No devices available!", Assert.Single(dropdown.options).text);
        Assert.False(dropdown.interactable);
    }

    // ---- W12 credits ----

    [Fact]
    public void W12_CreditsFromOptionsScrollToTheEndInFifteenSecondsThenClose()
    {
        var options = OpenOptions(null);
        UnityHost.Click(In(options, "creditsButton"));
        Assert.Equal("Dialogs/Credits", UnityHost.Instantiated.Last());
        var credits = UnityEngine.Object.FindObjectOfType<CreditsDialog>();
        var scroll = credits.GetComponentInChildren<ScrollRect>();
        UnityHost.RunFrames(2);
        // The credits start at the top, where the normalized position is 1.
        Assert.Equal(1f, scroll.verticalNormalizedPosition, 3);

        UnityHost.RunSeconds(8f);
        // After 8 of about 15 seconds the position is near the middle: 1 − 8/15 ≈ 0.47, inside the
        // 0.45–0.55 range.
        Assert.InRange(scroll.verticalNormalizedPosition, 0.45f, 0.55f);
        UnityHost.RunSeconds(7.2f);
        // Still open at 15.2 seconds and closed by 15.8 seconds. The options dialog that opened it
        // stays.
        Assert.True(credits != null);
        UnityHost.RunSeconds(0.6f);
        Assert.True(credits == null);
        Assert.True(options != null);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W12_BackClosesTheCreditsBeforeTheEnd()
    {
        // Created on its own, without options.
        var credits = CreditsDialog.Create();
        UnityHost.RunSeconds(3f);
        UnityHost.Click(credits.transform.Find("Back Button").gameObject);
        UnityHost.RunSeconds(0.3f);
        Assert.True(credits == null);
        // Running well past the normal end checks that the closed dialog's scrolling leaves no
        // errors.
        UnityHost.RunSeconds(13f);
        Assert.Empty(UnityHost.Errors);
    }

    // ---- W13 portal, donation and message dialogs ----

    [Fact]
    public void W13_PortalFromTheWorldGreetsTheEducatorAndOpensSignupAndLogin()
    {
        LoadProfile("{\"userType\":\"Educator\",\"educatorSeenTour\":true}");
        OpenWorld();
        // The portal button opens the portal dialog, whose title and text follow the educator
        // profile.
        UnityHost.Click(GameObject.Find("buttonPortal"));
        UnityHost.RunFrames(2);

        var portal = UnityEngine.Object.FindObjectOfType<PortalDialogController>();
        Assert.Equal(Language.Get("portal-dialog-educator-title"), Text(portal, "dialogTitle").text);
        Assert.Equal(Language.Get("portal-dialog-educator-text"), Text(portal, "dialogText").text);
        SignupLoginClose(portal);
    }

    /// <summary>Both buttons open the portal's pages; the close button closes the dialog.</summary>
    static void SignupLoginClose(Component dialog)
    {
        // The two URLs are expected as the only ones opened, so callers must not have opened
        // others before.
        UnityHost.Click(In(dialog, "buttonCreateAccount"));
        UnityHost.Click(In(dialog, "buttonLogin"));
        Assert.Equal(new[] { "https://portal.example/signup", "https://portal.example/login" }, UnityHost.OpenedUrls);
        UnityHost.Click(In(dialog, "Close Button"));
        // A short wait lets the dialog close before it is checked as destroyed.
        UnityHost.RunSeconds(0.3f);
        Assert.True(dialog == null);
    }

    [Fact]
    public void W13_PortalTextsFollowTheRole_DonationOpensThePortalPages()
    {
        LoadProfile("{\"userType\":\"Student\"}");
        // The portal is created directly. Its text follows the student profile, and no URLs are
        // opened here.
        PortalDialog.Create();
        UnityHost.RunFrames(2);
        Assert.Equal(Language.Get("portal-dialog-student-text"), Text(UnityEngine.Object.FindObjectOfType<PortalDialogController>(), "dialogText").text);

        bool exited = false;
        var donation = DonationDialog.Create(() => exited = true);
        UnityHost.RunFrames(2);
        SignupLoginClose(donation);
        // Closing the donation dialog with its close button doesn't call its exit callback.
        Assert.False(exited);
    }

    [Fact]
    public void W13_MessageAndConfirmDialogsShowTheirTextAndAnswerOnce()
    {
        int exits = 0, confirms = 0, cancels = 0;
        // An empty button text gives a button that shows "OK", as the next assertion expects.
        var message = AppMessageDialog.Create("Saved.", "", () => exits++);
        var confirmation = AppConfirmationDialog.Create("Sure?", () => confirms++, () => cancels++);
        var confirm = ConfirmDialog.Create("Delete the recording?", () => confirms++);
        var info = MessageDialog.Create("Done.", () => exits++);
        var lessons = LessonsDialog.Create();
        UnityHost.RunFrames(2);
        string Shown(Component dialog, string child) => In(dialog, child).GetComponent<TextMeshProUGUI>().text;
        Assert.Equal(("Saved.", "OK", "Sure?", "Delete the recording?", "Done."),
            (Shown(message, "Message"), Shown(message, "Button/Text"), Shown(confirmation, "Text"), Shown(confirm, "Message"), Shown(info, "Message")));

        // Every button is pressed in the same frame. The message button is pressed twice, and the
        // confirmation gets cancel before confirm.
        foreach (var (dialog, button) in new (Component, string)[] { (message, "Button"), (message, "Button"), (confirmation, "Cancel Button"),
            (confirmation, "Confirm Button"), (confirm, "Confirm Button"), (info, "Button"), (lessons, "OK Button") })
            UnityHost.Click(In(dialog, button));
        UnityHost.RunSeconds(0.3f);
        // Each dialog answers only its first press. Exits count the message once and the info
        // once, confirms count only the confirm dialog, and cancels count the confirmation's
        // cancel.
        Assert.Equal((2, 1, 1), (exits, confirms, cancels));
        // After 0.3 seconds every dialog, the lessons dialog included, has been destroyed.
        Assert.True(message == null && confirmation == null && confirm == null && info == null && lessons == null);
        Assert.Empty(UnityHost.Errors);
    }
}
