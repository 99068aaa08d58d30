/*
 * Drives the hub's world-map tools by building each scene piece in code and operating it through
 * UnityHost. UnityHost advances frames and time, delivers clicks and pointer events, and records
 * instantiated resources, web views, opened and requested URLs, loaded scenes, quit requests and
 * logged errors. Builders create their roots inactive, fill private fields by name with Set and
 * only then activate them, so each component wakes with its references in place. Assertions read
 * private fields with Get and check persisted values through Saved and the shared BehaviourState,
 * which LoadProfile or a written profile file seeds first. Dispose releases the local HTTP
 * listeners and environment variables that the helpers create.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Vuplex.WebView;
using Xunit;

/// <summary>
/// The hub's tools on the world map (W14-W21): lesson and sheet browsers, class countdown,
/// behaviour stars and alarm, educator tour, banner and offer, version check, world animations,
/// touch keyboard. Each part is built as its scene or prefab holds it, and the test acts as the user.
/// </summary>
public class HubToolsTests : HostTest
{
    /// <summary>
    /// The page that level 2 of the lessons bar is expected to load; the popup test shows level 1
    /// loading a different page of the same site.
    /// </summary>
    const string Level2 = "https://www.lessons.example/wom-slide-mission-explorer-ENG";

    /// <summary>
    /// Reads a private Button field of any component by its field name.
    /// </summary>
    static Button ButtonOf<T>(T component, string field) => Get<Button>(component, field);

    // ---- W14 lesson and sheet browsers ----

    static void BuildLessonsBar()
    {
        var bar = Ui("Lessons Bar", null);
        // Deactivating before AddComponent makes Unity defer the controller's Awake until the bar
        // is activated, after every field below is set.
        bar.SetActive(false);
        var lessons = bar.AddComponent<LessonsLevelsController>();
        // The sidebar's tools bar, which the bar's blocker hands the close to (not woken here).
        var sidebar = Ui("Sidebar", null);
        sidebar.SetActive(false);
        // The sidebar object stays inactive, so its controllers never wake; the lessons controller
        // only holds references to them.
        Set(lessons, "ExtraToolsController", sidebar.AddComponent<ExtraToolsController>());
        Set(lessons, "SidebarController", sidebar.AddComponent<SidebarController>());
        // Four level buttons named "Level 1" to "Level 4", stored in buttonLevel1 to buttonLevel4;
        // the tests find them by name with GameObject.Find.
        for (int level = 1; level <= 4; level++)
            Set(lessons, "buttonLevel" + level, Ui("Level " + level, bar.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        // Activating now runs the controller's Awake with all of its fields filled.
        bar.SetActive(true);
    }

    [Fact]
    public void W14_LevelTwoOpensItsLessonInTheBrowserWithBackAndFullscreen()
    {
        LoadProfile();
        BuildLessonsBar();
        // One step gives the bar's components a frame to start before the click.
        UnityHost.Step();

        UnityHost.Click(GameObject.Find("Level 2"));
        // Four frames let the dialog load; the click instantiates only the inline browser resource
        // and opens a single web view.
        UnityHost.RunFrames(4);
        Assert.Equal(new[] { "Dialogs/InlineBrowser" }, UnityHost.Instantiated);
        var browser = UnityEngine.Object.FindObjectOfType<InlineBrowserController>();
        var view = UnityHost.WebViews.Single();
        // The level number picks both the page and the header icon: level 2 loads Level2 and shows
        // the browser's iconLevel2 sprite, with the loading image already hidden.
        Assert.Equal(Level2, view.Url);
        Assert.Same(Get<Sprite>(browser, "iconLevel2"), Get<Image>(browser, "levelIcon").sprite);
        Assert.False(Get<Image>(browser, "loadingImage").gameObject.activeSelf);
        var back = ButtonOf(browser, "urlBackButton");
        // After a little over a second on the level's first page, back stays off because there is
        // nothing to go back to yet.
        UnityHost.RunSeconds(1.1f);
        Assert.False(back.interactable);

        // Following a link inside the level adds history; 1.2 seconds later back becomes
        // clickable, and pressing it returns the view to Level2.
        UnityHost.WebViewClickLink(view, Level2 + "/slide-3");
        UnityHost.RunSeconds(1.2f);
        Assert.True(back.interactable);
        UnityHost.Click(back.gameObject);
        UnityHost.RunFrames(2);
        Assert.Equal(Level2, view.Url);

        // Fullscreen hands the current address to the system browser instead of navigating in
        // place; 1.5 seconds later the label overlay has been hidden.
        UnityHost.Click(ButtonOf(browser, "fullscreenButton").gameObject);
        Assert.Equal(new[] { Level2 }, UnityHost.OpenedUrls);
        UnityHost.RunSeconds(1.5f);
        Assert.False(Get<GameObject>(browser, "labels").activeSelf);
        // Errors holds what was logged as an error during the run; none are expected.
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W14_APopupTakesBackAndFullscreenUntilHomeOrItsCloseRemovesIt()
    {
        LoadProfile();
        // Create(1) opens the level 1 page directly, without going through the lessons bar.
        InlineBrowserDialog.Create(1);
        UnityHost.RunFrames(4);
        var browser = UnityEngine.Object.FindObjectOfType<InlineBrowserController>();
        var main = UnityHost.WebViews.Single();
        var back = ButtonOf(browser, "urlBackButton");
        var fullscreen = ButtonOf(browser, "fullscreenButton").gameObject;

        UnityHost.WebViewClickLink(main, "https://www.lessons.example/page");
        // The popup opened from the main view becomes a separate object named WebViewPopup, found
        // by that name below.
        var popup = UnityHost.WebViewOpenPopup(main, "https://www.lessons.example/quiz");
        UnityHost.RunFrames(4);
        Assert.NotNull(GameObject.Find("WebViewPopup"));
        // With the popup up, the main view is on level 1's page and back stays off until the popup
        // itself navigates.
        Assert.Equal("https://www.lessons.example/wom-slide-mission-sailor-ENG", main.Url);
        Assert.False(back.interactable);
        UnityHost.WebViewClickLink(popup, "https://www.lessons.example/quiz/2");
        UnityHost.RunSeconds(1.2f);
        Assert.True(back.interactable);
        // While a popup is open, fullscreen opens the popup's current address rather than the main
        // view's.
        UnityHost.Click(fullscreen);
        Assert.Equal("https://www.lessons.example/quiz/2", UnityHost.OpenedUrls.Last());

        // Back goes back in the popup, not in the main view.
        UnityHost.Click(back.gameObject);
        UnityHost.RunFrames(2);
        // The popup steps back from its second page to its first, while the main view's history
        // still holds three entries, so back acted on the popup alone.
        Assert.Equal("https://www.lessons.example/quiz", popup.Url);
        Assert.Equal(3, UnityHost.WebViewHistory(main).Count);

        // Home drops the popup and reloads the level's page with back off.
        UnityHost.Click(ButtonOf(browser, "homeButton").gameObject);
        // Home removes the popup and turns back off; fullscreen then opens level 1's page again.
        UnityHost.RunFrames(2);
        Assert.Null(GameObject.Find("WebViewPopup"));
        Assert.False(back.interactable);
        UnityHost.Click(fullscreen);
        Assert.Equal("https://www.lessons.example/wom-slide-mission-sailor-ENG", UnityHost.OpenedUrls.Last());

        // A popup that asks to close goes too.
        popup = UnityHost.WebViewOpenPopup(main, "https://www.lessons.example/video");
        // A second popup that asks to close through its own page is removed the same way as by
        // home.
        UnityHost.RunFrames(4);
        UnityHost.WebViewRequestClose(popup);
        UnityHost.RunFrames(2);
        Assert.Null(GameObject.Find("WebViewPopup"));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W14_SheetBrowserOpensTheSheetHidesItsLabelsAndClosesOnItsButton()
    {
        LoadProfile();
        // The sheet browser opens a spreadsheet address in its one web view.
        var dialog = BrowserDialog.Create();
        UnityHost.RunFrames(4);
        var browser = dialog.GetComponent<BrowserController>();
        var main = UnityHost.WebViews.Single();
        Assert.StartsWith("https://docs.google.com/spreadsheets/", main.Url);
        // As in the lessons browser, a popup takes over what fullscreen opens.
        var popup = UnityHost.WebViewOpenPopup(main, "https://docs.google.com/forms/x");
        UnityHost.RunFrames(4);
        UnityHost.Click(ButtonOf(browser, "fullscreenButton").gameObject);
        Assert.Equal("https://docs.google.com/forms/x", UnityHost.OpenedUrls.Last());
        // After 2.5 seconds the sheet browser's labels are hidden.
        UnityHost.RunSeconds(2.5f);
        Assert.False(Get<GameObject>(browser, "labels").activeSelf);

        // The close button is found by its name inside the dialog; half a second later the dialog
        // is destroyed and its web view is gone.
        UnityHost.Click(dialog.transform.Find("Close Button").gameObject);
        UnityHost.RunSeconds(0.5f);
        // Unity's overloaded equality makes a destroyed object compare equal to null, which a
        // reference check would not show.
        Assert.True(dialog == null);
        Assert.Empty(UnityHost.WebViews);
        Assert.Empty(UnityHost.Errors);
    }

    // ---- W15 class countdown ----

    /// <summary>
    /// The world map's countdown canvas (tagged CountdownCanvas): the clock, its buttons, the timer
    /// input whose On Value Changed calls SetSelectedTimer, and the small clock.
    /// </summary>
    static void BuildCountdown()
    {
        var canvas = Ui("Countdown Canvas", null, typeof(Canvas), typeof(GraphicRaycaster));
        // Built inactive and tagged like the world scene's canvas, so the controller wakes only
        // once every field is set.
        canvas.SetActive(false);
        canvas.tag = "CountdownCanvas";
        var countdown = canvas.AddComponent<ClassCountdownController>();
        Set(countdown, "canvasParent", canvas);
        Set(countdown, "clockObj", Ui("Clock", canvas.transform, typeof(Image)));
        // Two distinct generated clips fill the tick and finish sounds; the tests tell them apart
        // only by reference.
        Set(countdown, "audioClock", UnityHost.CreateToneClip(800, 0.5f));
        Set(countdown, "audioClockFinish", UnityHost.CreateToneClip(600, 2f));
        // The start/stop button has a TextMeshPro child whose text the tests read as "Start" or
        // "Stop".
        var startStop = Ui("Start Stop", canvas.transform, typeof(Image), typeof(Button));
        Ui("Text", startStop.transform, typeof(TextMeshProUGUI));
        Set(countdown, "buttonStartStop", startStop.GetComponent<Button>());
        // One preset button per minute count of 30, 45 and 60; each goes into its own
        // buttonSetTimer field and all three into allTimerButtons.
        Set(countdown, "allTimerButtons", new[] { 30, 45, 60 }.Select(m =>
        {
            var button = Ui("Timer " + m, canvas.transform, typeof(Image), typeof(Button));
            Set(countdown, "buttonSetTimer" + m, button.GetComponent<Button>());
            return button;
        }).ToArray());
        var input = Ui("Timer Input", canvas.transform, typeof(Image), typeof(TMP_InputField)).GetComponent<TMP_InputField>();
        // The input's value-changed event calls SetSelectedTimer, so typed text changes the
        // selected number of minutes.
        input.onValueChanged.AddListener(countdown.SetSelectedTimer);
        Set(countdown, "inputSelectedTimer", input);
        canvas.SetActive(true);
    }

    [Fact]
    public void W15_AOneMinuteCountdownRunsAcrossScenesTicksAndRingsAtZero()
    {
        // Frames of 0.05 seconds make RunSeconds and RunUntil advance in twentieths of a second,
        // fine enough for the per-second text checks.
        UnityHost.FrameTime = 0.05f;
        // Registering the builder makes each load of WorldOfMusic build a new countdown canvas, as
        // opening the world scene does.
        UnityHost.RegisterScene("WorldOfMusic", BuildCountdown);
        SceneManager.LoadScene("WorldOfMusic");
        UnityHost.RunFrames(2);
        var countdown = UnityEngine.Object.FindObjectOfType<ClassCountdownController>();
        var input = Get<TMP_InputField>(countdown, "inputSelectedTimer");
        var startStop = ButtonOf(countdown, "buttonStartStop");
        var audio = Get<AudioSource>(countdown, "audioSource");
        // The input starts on 30 minutes.
        Assert.Equal("30", input.text);

        // The main button opens the options panel that holds the timer input and the presets.
        UnityHost.Click(ButtonOf(countdown, "buttonMain").gameObject);
        Assert.True(Get<GameObject>(countdown, "optionsObj").activeSelf);
        // Two backspaces clear "30" and "1" selects one minute; after five seconds of running the
        // text reads 00:00:55, that is 60 minus 5 seconds.
        Type(input.gameObject, "\b\b1");
        // Start flips the button label to Stop, closes the options and locks the input while
        // running.
        UnityHost.Click(startStop.gameObject);
        Assert.Equal("Stop", startStop.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.False(Get<GameObject>(countdown, "optionsObj").activeSelf);
        Assert.False(input.interactable);
        UnityHost.RunSeconds(5f);
        Assert.Equal("00:00:55", Get<TextMeshProUGUI>(countdown, "countdownText").text);

        // Elsewhere only the small clock shows, and the canvas takes no clicks.
        SceneManager.LoadScene("Avatar Studio");
        UnityHost.RunFrames(2);
        Assert.True(countdown != null);
        Assert.True(Get<GameObject>(countdown, "smallCountdownObj").activeSelf);
        Assert.False(countdown.GetComponent<GraphicRaycaster>().enabled);
        // The tick clip starts in the last ten seconds; on the first frame it plays, the small
        // clock reads 00:00:09.
        Assert.True(UnityHost.RunUntil(() => audio.isPlaying, 50f));
        Assert.Equal("00:00:09", Get<TextMeshProUGUI>(countdown, "smallCountdownText").text);
        Assert.Same(Get<AudioClip>(countdown, "audioClock"), audio.clip);

        // At zero the finish clip replaces the tick, the clock swaps to its shake sprite and the
        // main button is locked; 5.1 seconds later the button reads Start again, the main button
        // is usable, the sprite is normal and the audio has stopped.
        Assert.True(UnityHost.RunUntil(() => audio.clip == Get<AudioClip>(countdown, "audioClockFinish"), 11f));
        Assert.Same(Get<Sprite>(countdown, "clockShake"), Get<GameObject>(countdown, "clockObj").GetComponent<Image>().sprite);
        Assert.False(ButtonOf(countdown, "buttonMain").interactable);
        UnityHost.RunSeconds(5.1f);
        Assert.Equal("Start", startStop.GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.True(ButtonOf(countdown, "buttonMain").interactable);
        Assert.Same(Get<Sprite>(countdown, "clockNormal"), Get<GameObject>(countdown, "clockObj").GetComponent<Image>().sprite);
        Assert.False(audio.isPlaying);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W15_StopAsksFirst_ANewStartTicksAgain_AndTheWorldKeepsTheRunningClock()
    {
        // No FrameTime is set here, so the first part runs at the host's default frame length.
        UnityHost.RegisterScene("WorldOfMusic", BuildCountdown);
        SceneManager.LoadScene("WorldOfMusic");
        UnityHost.RunFrames(2);
        var countdown = UnityEngine.Object.FindObjectOfType<ClassCountdownController>();
        var startStop = ButtonOf(countdown, "buttonStartStop").gameObject;
        var text = Get<TextMeshProUGUI>(countdown, "countdownText");
        var audio = Get<AudioSource>(countdown, "audioSource");

        // The 45 preset and then start: one step later the text begins with 00:44:59.
        UnityHost.Click(ButtonOf(countdown, "buttonSetTimer45").gameObject);
        UnityHost.Click(startStop);
        UnityHost.Step();
        Assert.StartsWith("00:44:59", text.text);

        // Stop asks; cancel keeps it running, confirm stops it.
        UnityHost.Click(startStop);
        // Two frames give the confirmation dialog time to appear before it is searched for.
        UnityHost.RunFrames(2);
        var dialog = UnityEngine.Object.FindObjectOfType<AppConfirmationDialog>();
        Assert.Equal("Are you sure you want to stop?", dialog.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
        UnityHost.Click(dialog.transform.Find("Cancel Button").gameObject);
        // Cancel keeps the count going: a second later it reads 00:44:58.
        UnityHost.RunSeconds(1f);
        Assert.StartsWith("00:44:58", text.text);

        // Back in the world, the scene's own copy of the canvas goes and the running one stays.
        SceneManager.LoadScene("WorldOfMusic");
        UnityHost.RunFrames(3);
        // The copy built by the reload is removed, leaving the original controller as the only
        // one, with its raycaster enabled again in the world.
        Assert.Same(countdown, UnityEngine.Object.FindObjectsOfType<ClassCountdownController>().Single());
        Assert.True(countdown.GetComponent<GraphicRaycaster>().enabled);
        SceneManager.LoadScene("Avatar Studio");
        UnityHost.RunFrames(2);
        // A second trip out and back leaves the same running controller for the stop below.
        SceneManager.LoadScene("WorldOfMusic");
        UnityHost.RunFrames(3);

        // A stop in the last ten seconds leaves the next run ticking at its end too.
        UnityHost.FrameTime = 0.05f;
        // Confirming the stop ends the 45-minute run and the label reads Start again.
        UnityHost.Click(startStop);
        UnityHost.RunFrames(2);
        UnityHost.Click(UnityEngine.Object.FindObjectOfType<AppConfirmationDialog>().transform.Find("Confirm Button").gameObject);
        Assert.Equal("Start", startStop.GetComponentInChildren<TextMeshProUGUI>().text);
        // Three backspaces clear "45", the third having nothing left to remove, and "1" selects
        // one minute again.
        Type(Get<TMP_InputField>(countdown, "inputSelectedTimer").gameObject, "\b\b\b1");
        // Two identical runs: each must tick again from 00:00:09, so a stop confirmed during the
        // ticking has to leave the next run able to tick; 52 seconds covers the fifty or so
        // seconds before the last ten.
        for (int run = 0; run < 2; run++)
        {
            UnityHost.RunSeconds(0.5f);
            UnityHost.Click(startStop);
            Assert.True(UnityHost.RunUntil(() => audio.isPlaying, 52f));
            Assert.Equal("00:00:09", text.text);
            UnityHost.Click(startStop);
            UnityHost.RunFrames(2);
            UnityHost.Click(UnityEngine.Object.FindObjectOfType<AppConfirmationDialog>().transform.Find("Confirm Button").gameObject);
            Assert.False(audio.isPlaying);
        }

        // A stop asked before zero and confirmed while the end alarm plays ends the alarm too.
        UnityHost.Click(startStop);
        Assert.True(UnityHost.RunUntil(() => audio.isPlaying, 52f));
        // Stop is clicked while ticking and left unanswered; the run still reaches zero and the
        // finish clip plays under the open dialog.
        UnityHost.Click(startStop);
        Assert.True(UnityHost.RunUntil(() => audio.clip == Get<AudioClip>(countdown, "audioClockFinish"), 11f));
        // Confirming then ends the alarm: the main button is usable again and the clock is back on
        // its normal sprite.
        UnityHost.Click(UnityEngine.Object.FindObjectOfType<AppConfirmationDialog>().transform.Find("Confirm Button").gameObject);
        Assert.True(ButtonOf(countdown, "buttonMain").interactable);
        Assert.Same(Get<Sprite>(countdown, "clockNormal"), Get<GameObject>(countdown, "clockObj").GetComponent<Image>().sprite);
        Assert.Empty(UnityHost.Errors);
    }

    // ---- W16 behaviour stars, alarm and crash ----

    /// <summary>Five objects under a layout row, each with its sound and the given graphic.</summary>
    static GameObject[] Row(string name, Transform parent, Type graphic)
    {
        // The row's parent carries a horizontal layout; its five children are named after the row
        // with their index from 0 to 4.
        var row = Ui(name, parent, typeof(HorizontalLayoutGroup));
        return Enumerable.Range(0, 5).Select(i => Ui(name + " " + i, row.transform, graphic, typeof(AudioSource))).ToArray();
    }

    /// <summary>
    /// The world map's behaviour controller: stars on the root, the alarm (active, as the scene
    /// starts it) and the crash under it, the planets, bars and ship damage.
    /// </summary>
    static StarsController BuildBehaviour()
    {
        var root = Ui("Behaviour Controller", null, typeof(Canvas));
        // Wiring happens while the root is inactive, so the stars, alarm and explode components
        // wake together once it is activated.
        root.SetActive(false);
        var stars = root.AddComponent<StarsController>();
        var alarmObj = Ui("Alarm", root.transform);
        var alarm = alarmObj.AddComponent<AlarmController>();
        var explode = Ui("Explode", root.transform).AddComponent<ExplodeShip>();
        // The explode component is given these scene transitions, and the crash test expects a
        // switch to Crash Shutdown through it.
        var transitions = root.AddComponent<SceneTransitions>();
        var barTop = Ui("Bar Top", root.transform);
        var barBottom = Ui("Bar Bottom", root.transform);
        // The broken-screen object starts inactive and is shared by the alarm and the explode
        // component.
        var broken = Ui("Screen Broken", root.transform, typeof(AudioSource), typeof(ObjectOrbiting));
        broken.SetActive(false);
        Set(stars, "alarmObj", alarmObj);
        Set(stars, "alarmController", alarm);
        // Five stars, five orbiting stars that all start inactive, and five alarm stars under the
        // alarm, each made by Row.
        Set(stars, "starObjs", Row("Star", root.transform, typeof(Image)));
        var orbiting = Row("Orbiting Star", root.transform, typeof(Image));
        foreach (var star in orbiting) star.SetActive(false);
        Set(stars, "orbitingStars", orbiting);
        var win = Ui("Stars Win", root.transform);
        win.SetActive(false);
        Set(stars, "starsWinObj", win);
        // The stars and alarm controllers are given the same top and bottom bars.
        Set(stars, "barTop", barTop);
        Set(stars, "barBottom", barBottom);
        Set(alarm, "starsController", stars);
        Set(alarm, "explodeShip", explode);
        Set(alarm, "barTop", barTop);
        Set(alarm, "barBottom", barBottom);
        Set(alarm, "starsObjs", Row("Alarm Star", alarmObj.transform, typeof(Image)).Select(g => g.GetComponent<Image>()).ToArray());
        Set(alarm, "screenBroken", broken);
        Set(explode, "screenBroken", broken);
        Set(explode, "sceneTransitions", transitions);
        Set(explode, "blackOverlay", Ui("Black Overlay", root.transform, typeof(Image)));
        Set(explode, "exitSound", new GameObject("Exit Sound").AddComponent<AudioSource>());
        Set(explode, "planetWom", Ui("Planet", root.transform).AddComponent<ObjectOrbiting>());
        root.SetActive(true);
        return stars;
    }

    /// <summary>
    /// Reads the w component of the alarm's ship damage mask padding, which in a RectMask2D is the
    /// top padding; the tests observe 70 at alarmCount 2, 160 after one repair from there, and 0 at
    /// three or more.
    /// </summary>
    static float DamagePadding(StarsController stars) => Get<AlarmController>(stars, "alarmController").shipDamageMask.padding.w;

    [Fact]
    public void W16_AGoodChoiceEarnsAStarABadOneTakesItAndThreeMoreCrashTheShip()
    {
        // Fine frames keep the multi-second waits below close to their stated lengths.
        UnityHost.FrameTime = 0.05f;
        LoadProfile();
        var stars = BuildBehaviour();
        UnityHost.Step();
        var alarmObj = Get<GameObject>(stars, "alarmObj");

        // A good choice shows the win object at once; after 7.6 seconds the count reads 2 on the
        // controller and in BehaviourState, the first orbiting star is lit and the win object is
        // gone.
        UnityHost.Click(stars.buttonGoodPlanet.gameObject);
        Assert.True(Get<GameObject>(stars, "starsWinObj").activeSelf);
        UnityHost.RunSeconds(7.6f);
        Assert.Equal((2, 2), (stars.starsConquered, BehaviourState.starsConquered));
        Assert.True(Get<GameObject[]>(stars, "orbitingStars")[0].activeSelf);
        Assert.False(Get<GameObject>(stars, "starsWinObj").activeSelf);

        // With a star in hand, a bad choice takes the star and does no damage.
        UnityHost.Click(stars.buttonBadPlanet.gameObject);
        // The alarm appears at once; after 2.1 seconds the star is taken, leaving 1, with no alarm
        // counted, and 8 seconds later the alarm object is gone.
        Assert.True(alarmObj.activeSelf);
        UnityHost.RunSeconds(2.1f);
        Assert.Equal((1, 0), (BehaviourState.starsConquered, BehaviourState.alarmCount));
        Assert.False(Get<GameObject[]>(stars, "orbitingStars")[0].activeSelf);
        UnityHost.RunSeconds(8f);
        Assert.False(alarmObj.activeSelf);

        // With none, each bad choice damages the ship more; the third crashes it.
        foreach (var padding in new[] { 160f, 70f })
        {
            // Each pass is a bad choice, 3.1 seconds for the damage to apply, then 7 seconds for
            // the alarm to end; the padding reads 160 after the first pass and 70 after the
            // second.
            UnityHost.Click(stars.buttonBadPlanet.gameObject);
            UnityHost.RunSeconds(3.1f);
            Assert.Equal(padding, DamagePadding(stars));
            UnityHost.RunSeconds(7f);
        }
        // Two damaging alarms do not break the screen yet.
        Assert.False(Get<GameObject>(Get<AlarmController>(stars, "alarmController"), "screenBroken").activeSelf);
        // The third damaging choice brings alarmCount to 3, hides the good planet and within four
        // more seconds switches to Crash Shutdown.
        UnityHost.Click(stars.buttonBadPlanet.gameObject);
        UnityHost.RunSeconds(6.1f);
        Assert.Equal(3, BehaviourState.alarmCount);
        Assert.False(stars.buttonGoodPlanet.gameObject.activeSelf);
        Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "Crash Shutdown", 4f));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W16_AGoodChoiceRepairsLinkedDamage_KeptForTheNextScene()
    {
        LoadProfile();
        // Seeding alarmCount 2 before building shows the damage restored from shared state at
        // start, padding 70.
        BehaviourState.alarmCount = 2;
        var stars = BuildBehaviour();
        UnityHost.Step();
        Assert.Equal(70f, DamagePadding(stars));

        // With linked ratings, the good choice repairs one step, from 70 to 160, instead of
        // playing the win object, and counts one star.
        UnityHost.Click(stars.buttonGoodPlanet.gameObject);
        Assert.Equal(160f, DamagePadding(stars));
        Assert.False(Get<GameObject>(stars, "starsWinObj").activeSelf);
        Assert.Equal(1, stars.starsConquered);

        // The rebuilt controller reads the repaired damage from BehaviourState, so the padding
        // stays 160 in the next scene.
        UnityEngine.Object.DestroyImmediate(stars.gameObject);
        stars = BuildBehaviour();
        UnityHost.Step();
        Assert.Equal(160f, DamagePadding(stars));
    }

    [Fact]
    public void W16_UnlinkedRatingsKeepStars_AndWithoutDestroyTheFourthAlarmStillShowsFullDamage()
    {
        UnityHost.FrameTime = 0.05f;
        // The profile turns off both the interlinked ratings and the destroy setting.
        LoadProfile("{\"behaviourControllerInterlinkedRatings\":false,\"behaviourControllerDestroy\":false}");
        BehaviourState.starsConquered = 3;
        BehaviourState.alarmCount = 3;
        var stars = BuildBehaviour();
        UnityHost.Step();
        // Three stars conquered light only the first two orbiting stars, as two stars lit only the
        // first in the first W16 test; alarmCount 3 shows full damage at padding 0.
        Assert.Equal(new[] { true, true, false }, Get<GameObject[]>(stars, "orbitingStars").Take(3).Select(o => o.activeSelf));
        Assert.Equal(0f, DamagePadding(stars));

        // A fourth alarm counts 4 but keeps the three stars and the full damage; the bad planet
        // stays and no scene is loaded, so there is no crash.
        UnityHost.Click(stars.buttonBadPlanet.gameObject);
        UnityHost.RunSeconds(3.1f);
        Assert.Equal((4, 3), (BehaviourState.alarmCount, stars.starsConquered));
        Assert.Equal(0f, DamagePadding(stars));
        UnityHost.RunSeconds(7f);
        Assert.True(stars.buttonBadPlanet.gameObject.activeSelf);
        Assert.Empty(UnityHost.ScenesLoaded);

        // Unlinked, a good choice earns a star even with the ship damaged.
        UnityHost.Click(stars.buttonGoodPlanet.gameObject);
        // Unlinked, the good choice earns a fourth star despite four alarms and leaves the alarm
        // count at 4.
        UnityHost.RunSeconds(7.6f);
        Assert.Equal((4, 4), (BehaviourState.starsConquered, BehaviourState.alarmCount));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W16_BadFeedbackShakesTheAreaAndFlashesTheOverlayOnce()
    {
        var root = Ui("Tube", null);
        root.SetActive(false);
        var feedback = root.AddComponent<BadFeedbackOverlay>();
        root.SetActive(true);
        var overlay = Get<Image>(feedback, "imageOverlay");
        var area = Get<GameObject>(feedback, "anchoringArea").transform;
        // The overlay starts fully transparent; the run has to raise its alpha and then set it
        // back.
        overlay.color = new Color(1, 0, 0, 0);

        // The coroutine is started by hand: at 0.25 seconds the area is off the origin, at 0.5
        // seconds the overlay is opaque, and by 1.05 seconds the overlay is hidden, transparent
        // again and the area back at zero.
        feedback.StartCoroutine(feedback.BadFeedback());
        UnityHost.RunSeconds(0.25f);
        Assert.NotEqual(Vector3.zero, area.localPosition);
        UnityHost.RunSeconds(0.25f);
        Assert.Equal(1f, overlay.color.a, 2);
        UnityHost.RunSeconds(0.55f);
        Assert.False(overlay.gameObject.activeSelf);
        Assert.Equal(0f, overlay.color.a, 2);
        Assert.Equal(Vector3.zero, area.localPosition);

        // A later run shows the overlay again.
        feedback.StartCoroutine(feedback.BadFeedback());
        // The first run ended with the overlay inactive, so this shows that each run reactivates
        // it.
        UnityHost.RunSeconds(0.5f);
        Assert.True(overlay.gameObject.activeSelf);
    }

    // ---- W17 educator tour and notifications ----

    /// <summary>
    /// The world map's notification balloon (under Notifications) and, inactive, the educator tour
    /// with the planets, the stars and the ship damage it highlights; the world activates the tour.
    /// </summary>
    static EducatorTour BuildTourAndBalloon(out NotificationBalloonsController balloon)
    {
        var world = Ui("World", null, typeof(Canvas));
        var tourObj = Ui("Educator Tour", world.transform);
        // The tour stays inactive until a test activates it, which starts the tour.
        tourObj.SetActive(false);
        var tour = tourObj.AddComponent<EducatorTour>();
        var notifications = Ui("Notifications", world.transform);
        // Notifications stay inactive until the balloon's fields are set and are activated at the
        // end, so the balloon wakes fully wired.
        notifications.SetActive(false);
        balloon = Ui("Notification Balloon", notifications.transform).AddComponent<NotificationBalloonsController>();
        Set(balloon, "educatorTour", tour);
        Set(balloon, "confirmButton", Ui("Confirm", balloon.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        Set(balloon, "soundMessageOpen", UnityHost.CreateToneClip(500, 0.3f));
        Set(balloon, "notificationsPositionReference", Ui("Shown", world.transform).GetComponent<RectTransform>());
        // The shown position reference sits at y 300; the student test checks that the balloon
        // slides there.
        Get<RectTransform>(balloon, "notificationsPositionReference").position = new Vector3(0, 300, 0);
        Set(balloon, "notificationPositionOriginal", Ui("Hidden", world.transform).GetComponent<RectTransform>());

        var planets = Ui("Planets", world.transform);
        foreach (var planet in new[] { "planetGood", "planetBad" })
            Set(tour, planet, Ui(planet, planets.transform, typeof(Image), typeof(Button)));
        // The stars and the ship damage start inactive with popping animations; the damage has a
        // RectMask2D child whose padding the skip test reads.
        var starsObj = Ui("Stars", Ui("Stars Parent", world.transform).transform, typeof(ObjectPoppingAnimation));
        starsObj.SetActive(false);
        Set(tour, "starsObj", starsObj);
        Set(tour, "stars", Enumerable.Range(0, 3).Select(i => Ui("Star " + i, starsObj.transform, typeof(Image))).ToArray());
        var damage = Ui("Ship Damage", Ui("Ship", world.transform).transform, typeof(ObjectPoppingAnimation));
        Ui("Mask", damage.transform, typeof(RectMask2D));
        damage.SetActive(false);
        Set(tour, "shipDamage", damage);
        // The tour and the balloon reference each other: the balloon's clicks advance the tour,
        // and the tour drives the balloon's messages.
        Set(tour, "notificationBalloonsController", balloon);
        notifications.SetActive(true);
        return tour;
    }

    /// <summary>Clicks the balloon, then waits for the next message to slide in.</summary>
    static void ClickBalloon(NotificationBalloonsController balloon)
    {
        // The assertion fails the test if the click missed the confirm button; the 1.3 second wait
        // covers the next message sliding in.
        Assert.True(UnityHost.Click(Get<Button>(balloon, "confirmButton").gameObject));
        UnityHost.RunSeconds(1.3f);
    }

    [Fact]
    public void W17_AnEducatorClicksThroughTheSevenPartTourAndItIsSavedAsSeen()
    {
        UnityHost.FrameTime = 0.05f;
        LoadProfile();
        var tour = BuildTourAndBalloon(out var balloon);
        // One step before activation lets the balloon start outside the tour; the skip test
        // activates the tour without this step.
        UnityHost.Step();
        tour.gameObject.SetActive(true);
        // 1.6 seconds after activation the blocker is up, and the balloon has moved under the tour
        // with the first phrase and the open sound assigned.
        UnityHost.RunSeconds(1.6f);
        Assert.True(Get<GameObject>(tour, "blocker").activeSelf);
        Assert.Same(tour.transform, balloon.transform.parent);
        Assert.Equal(Language.Get("educator-tour-phrase1"), balloon.messageText.text);
        Assert.Same(Get<AudioClip>(balloon, "soundMessageOpen"), Get<AudioSource>(balloon, "audioSource").clip);

        var planetGood = Get<GameObject>(tour, "planetGood");
        // Parts 2 to 7 each follow one balloon click and show their own phrase; part 2 disables
        // the good planet's button and part 3 shows the stars.
        for (int part = 2; part <= 7; part++)
        {
            ClickBalloon(balloon);
            Assert.Equal(Language.Get("educator-tour-phrase" + part), balloon.messageText.text);
            if (part == 2) Assert.False(planetGood.GetComponent<Button>().enabled);
            if (part == 3) Assert.True(Get<GameObject>(tour, "starsObj").activeSelf);
        }
        // After part 7 the good planet is usable again and back under Planets.
        Assert.True(planetGood.GetComponent<Button>().enabled);
        Assert.Same(GameObject.Find("Planets").transform, planetGood.transform.parent);
        // 1.8 seconds later the tour object has closed, the tour is saved as seen, and the balloon
        // is back under Notifications with the first default message.
        UnityHost.RunSeconds(1.8f);
        Assert.False(tour.gameObject.activeSelf);
        Assert.True(Saved.educatorSeenTour);
        Assert.Equal(Language.Get("default-notification1"), balloon.messageText.text);
        Assert.Same(GameObject.Find("Notifications").transform, balloon.transform.parent);

        // Outside the tour, the balloon goes by itself after ten seconds.
        UnityHost.RunSeconds(10.6f);
        Assert.False(balloon.gameObject.activeSelf);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W17_AStudentGetsTheDefaultMessageSilently_AndAClickHidesIt()
    {
        // A student profile with sound effects off gets no tour, the default message and no clip
        // on the balloon's audio source.
        LoadProfile("{\"userType\":\"Student\",\"soundEffects\":false}");
        BuildTourAndBalloon(out var balloon);
        UnityHost.Step();
        Assert.Equal("Hello!\nChoose a planet to start playing.", balloon.messageText.text);
        Assert.Null(Get<AudioSource>(balloon, "audioSource").clip);
        Assert.False(Get<Button>(balloon, "confirmButton").enabled);
        // After 0.55 seconds of sliding the balloon rests at the shown reference, (0, 300, 0).
        UnityHost.RunSeconds(0.55f);
        Assert.Equal(new Vector3(0, 300, 0), balloon.transform.position);

        // A new message gets its own full ten seconds.
        UnityHost.RunSeconds(8f);
        // ShowNotification at 8 seconds restarts the ten-second timer: 16 seconds after start the
        // balloon is still shown, which the first timer alone would not allow.
        balloon.ShowNotification("Rhythmic Village");
        UnityHost.RunSeconds(8f);
        Assert.True(balloon.gameObject.activeSelf);
        // A click on confirm hides the balloon within 0.55 seconds.
        UnityHost.Click(Get<Button>(balloon, "confirmButton").gameObject);
        UnityHost.RunSeconds(0.55f);
        Assert.False(balloon.gameObject.activeSelf);
    }

    [Fact]
    public void W17_TheShipDamageUncoversStepByStep_AndASkipInTheLastPartEndsTheTour()
    {
        UnityHost.FrameTime = 0.05f;
        LoadProfile();
        var tour = BuildTourAndBalloon(out var balloon);
        // Here the tour is activated with no prior step.
        tour.gameObject.SetActive(true);
        UnityHost.RunSeconds(1.6f);
        // Parts 2 to 5 bring up the ship damage; its mask padding starts at 230 and reads 70 two
        // seconds later, so the damage is uncovered gradually.
        for (int part = 2; part <= 5; part++) ClickBalloon(balloon);
        var mask = Get<GameObject>(tour, "shipDamage").GetComponentInChildren<RectMask2D>();
        Assert.Equal(230f, mask.padding.w);
        UnityHost.RunSeconds(2f);
        Assert.Equal(70f, mask.padding.w);

        // Parts 6 and 7 keep the tour open; one more click on the last part ends it, hides the
        // damage, resets its padding to 300 and saves the tour as seen.
        ClickBalloon(balloon);
        ClickBalloon(balloon);
        Assert.True(tour.gameObject.activeSelf);
        ClickBalloon(balloon);
        Assert.False(tour.gameObject.activeSelf);
        Assert.False(Get<GameObject>(tour, "shipDamage").activeSelf);
        Assert.Equal(300f, mask.padding.w);
        Assert.True(Saved.educatorSeenTour);
        Assert.Empty(UnityHost.Errors);
    }

    // ---- W18 banner and special offer ----

    /// <summary>
    /// The user's AppData (Roaming beside LocalLow), as the host provides it: the hub's own folder
    /// under LocalLow/Tonebridge and, for each app given, its folder with Internal/userdata.
    /// </summary>
    static void AppData(params string[] appsWithUserData)
    {
        var appData = Path.Combine(UnityHost.DataFolder, "AppData");
        // Outside Windows, .NET takes the application data folder from XDG_CONFIG_HOME, so
        // pointing it here sends the hub's folder lookups under the host's data folder.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", appData);
        // The hub's own folder is created even when no app is given.
        Directory.CreateDirectory(Path.Combine(appData, "LocalLow", "Tonebridge", "World of Music"));
        foreach (var app in appsWithUserData)
        {
            var folder = Path.Combine(appData, "LocalLow", "Tonebridge", app, "Internal");
            Directory.CreateDirectory(folder);
            // The file is left empty; only its existence matters to these tests.
            File.WriteAllText(Path.Combine(folder, "userdata"), "");
        }
    }

    /// <summary>
    /// Each HttpListener started by Serve is kept here so that Dispose can close it.
    /// </summary>
    readonly System.Collections.Generic.List<HttpListener> servers = new System.Collections.Generic.List<HttpListener>();

    /// <summary>
    /// Closing a listener stops its serving loop; the environment variables are cleared so later
    /// tests do not inherit them.
    /// </summary>
    public override void Dispose()
    {
        foreach (var server in servers) server.Close();
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
        Environment.SetEnvironmentVariable("ProgramFiles", null);
        base.Dispose();
    }

    static BannerController BuildBanner()
    {
        var root = Ui("Banner Controller", null);
        root.SetActive(false);
        var banner = root.AddComponent<BannerController>();
        var bannerObj = Ui("Banner", root.transform);
        bannerObj.SetActive(false);
        // The banner starts hidden at y 700, away from positionBanner, which the controller slides
        // it to.
        bannerObj.transform.position = new Vector3(0, 700, 0);
        Set(banner, "bannerObj", bannerObj);
        Set(banner, "buttonOk", Ui("OK", bannerObj.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        Set(banner, "buttonBanner", Ui("Banner Button", bannerObj.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        root.SetActive(true);
        return banner;
    }

    [Fact]
    public void W18_WithNoFullAppTheBannerSlidesInLinksToSubscriptionsAndOkClosesIt()
    {
        // User data for a single app still counts as no full version, so the banner shows.
        AppData("Hello Music");
        LoadProfile();
        var banner = BuildBanner();
        UnityHost.Step();
        var bannerObj = Get<GameObject>(banner, "bannerObj");
        Assert.True(bannerObj.activeSelf);
        UnityHost.RunSeconds(0.55f);
        // After 0.55 seconds the banner has reached positionBanner's height, and today's date is
        // saved in yyyy/MM/dd form.
        Assert.Equal(Get<Transform>(banner, "positionBanner").position.y, bannerObj.transform.position.y);
        Assert.Equal(DateTime.Now.ToString("yyyy/MM/dd"), Saved.dateLastTimeBannerShowed);
        Assert.False(Saved.foundFullVersion);

        // The banner button opens the subscriptions page; OK slides the banner out and hides it
        // within 0.55 seconds.
        UnityHost.Click(GameObject.Find("Banner Button"));
        Assert.Equal(new[] { "https://www.tonebridge.example/wom/jpik_subscriptions" }, UnityHost.OpenedUrls);
        UnityHost.Click(GameObject.Find("OK"));
        UnityHost.RunSeconds(0.55f);
        Assert.False(bannerObj.activeSelf);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W18_TheBannerComesBackOnlyAfter28Days_AndAFullAppHidesIt()
    {
        // AppData with only the hub's own folder, so no full version is found in the date cases.
        AppData();
        // 27 days since the last showing keeps the banner hidden and the old date; 28 days shows
        // it and saves today.
        foreach (var (daysAgo, shown) in new[] { (27, false), (28, true) })
        {
            // Each case starts from a reset host over the same data folder, so the AppData folders
            // stay in place.
            UnityHost.Reset(UnityHost.DataFolder);
            var date = DateTime.Now.AddDays(-daysAgo).ToString("yyyy/MM/dd");
            LoadProfile("{\"dateLastTimeBannerShowed\":\"" + date + "\"}");
            var shownBanner = BuildBanner();
            UnityHost.Step();
            Assert.Equal(shown, Get<GameObject>(shownBanner, "bannerObj").activeSelf);
            Assert.Equal(shown ? DateTime.Now.ToString("yyyy/MM/dd") : date, Saved.dateLastTimeBannerShowed);
        }

        UnityHost.Reset(UnityHost.DataFolder);
        // With user data for these two apps present, a full version is recorded, the banner stays
        // hidden and 2000/01/01 is stored as the last shown date.
        AppData("Baby Composer", "Rhythmic Village");
        LoadProfile("{}");
        var banner = BuildBanner();
        UnityHost.Step();
        Assert.False(Get<GameObject>(banner, "bannerObj").activeSelf);
        Assert.True(Saved.foundFullVersion);
        Assert.Equal("2000/01/01", Saved.dateLastTimeBannerShowed);
    }

    static void EnterWorldAsEducator(int specialOfferCounter)
    {
        // The profile is written directly with the given counter; the offer component gets its own
        // ProfileHandler, and two frames let both run before the checks.
        File.WriteAllText(ProfilePath, "{\"specialOfferCounter\":" + specialOfferCounter + "}");
        var root = new GameObject("Special Offer");
        root.SetActive(false);
        Set(root.AddComponent<SpecialOfferTeachersNotification>(), "profileHandler", new GameObject("Profile").AddComponent<ProfileHandler>());
        root.SetActive(true);
        UnityHost.RunFrames(2);
    }

    [Fact]
    public void W18_TheThirdVisitOffersTheSchoolEditionAndItsButtonOpensTheOffer()
    {
        // Counter 3 instantiates the message dialog with the special-offer text and a "See the
        // offer" button, and saves the counter as 4.
        EnterWorldAsEducator(3);
        Assert.Equal(new[] { "Dialogs/AppMessageDialog" }, UnityHost.Instantiated);
        var dialog = UnityEngine.Object.FindObjectOfType<AppMessageDialog>();
        Assert.Equal(Language.Get("teachers-special-offer"), dialog.transform.Find("Message").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("See the offer", dialog.transform.Find("Button/Text").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal(4, Saved.specialOfferCounter);

        // The dialog's button opens the offer page.
        UnityHost.Click(dialog.transform.Find("Button").gameObject);
        Assert.Equal(new[] { "https://www.music-publisher.example/worldofmusicforschools" }, UnityHost.OpenedUrls);
    }

    [Fact]
    public void W18_TheOfferShowsOnVisitsThreeTenAndEveryTwentieth()
    {
        // Counters 10, 20 and 40 offer while 1, 4 and 30 do not, so "every twentieth" means
        // multiples of 20; each visit saves the counter plus one.
        foreach (var (visit, offered) in new[] { (1, false), (4, false), (10, true), (20, true), (30, false), (40, true) })
        {
            UnityHost.Reset(UnityHost.DataFolder);
            EnterWorldAsEducator(visit);
            Assert.Equal(offered, UnityHost.Instantiated.Count == 1);
            Assert.Equal(visit + 1, Saved.specialOfferCounter);
        }
    }

    // ---- W19 connection and version check ----

    [Fact]
    public void W19_OfflineTheConnectionCheckHidesWhatNeedsTheInternet()
    {
        LoadProfile();
        var root = Ui("App Info", null);
        root.SetActive(false);
        var check = root.AddComponent<InternetConnectionCheck>();
        Set(check, "internetConnectionRequired", Ui("Connection Required", root.transform, typeof(TextMeshProUGUI)));
        Set(check, "buttonOnlineLessons", Ui("Online Lessons", root.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        root.SetActive(true);
        // The flag is set true first, so the check itself has to turn it false.
        InternetConnectionCheck.isInternetAvailable = true;

        // The coroutine makes a single request; when it fails, the flag turns false, the trailer
        // text changes, the video buttons hide and the online lessons button is locked.
        check.StartCoroutine(check.CheckInternetAccess());
        UnityHost.RunFrames(2);
        Assert.False(InternetConnectionCheck.isInternetAvailable);
        Assert.Equal("Internet Connection Required to Watch the App Trailer!", GameObject.Find("Connection Required").GetComponent<TextMeshProUGUI>().text);
        Assert.False(Get<GameObject>(check, "videoPlayButton").activeSelf);
        Assert.False(Get<GameObject>(check, "fullscreenButton").activeSelf);
        Assert.False(Get<Button>(check, "buttonOnlineLessons").interactable);
        Assert.Equal(new[] { "http://youtube.com" }, UnityHost.RequestedUrls);
    }

    /// <summary>Serves body to every request on a free port of 127.0.0.1; returns the URL.</summary>
    string Serve(string body)
    {
        // Port 0 makes the system pick a free port; the probe is stopped at once so the
        // HttpListener can bind that port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        servers.Add(listener);
        // A background loop answers each request with the body as UTF-8 until Dispose closes the
        // listener.
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                var bytes = Encoding.UTF8.GetBytes(body);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        });
        return $"http://127.0.0.1:{port}/standalone_win.txt?";
    }

    /// <summary>The world's version checker; its URL setting points at the given server when one is given.</summary>
    static AppMessageDialog CheckVersion(string url = null)
    {
        var go = new GameObject("Version Checker");
        go.SetActive(false);
        var checker = go.AddComponent<VersionAutoChecker>();
        // Without a url the checker keeps its own versionUrl; the offline tests run it that way
        // and expect the offline messages.
        if (url != null) checker.versionUrl = url;
        go.SetActive(true);
        // Three seconds cover the request and the dialog; null comes back when no message dialog
        // appeared.
        UnityHost.RunSeconds(3f);
        return UnityEngine.Object.FindObjectOfType<AppMessageDialog>();
    }

    static string MessageOf(AppMessageDialog dialog) => dialog.transform.Find("Message").GetComponent<TextMeshProUGUI>().text;

    /// <summary>
    /// The installer address opened by both the update button and the forced-update button.
    /// </summary>
    const string Installer = "https://downloads.example/wom-download/builds/World%20of%20Music%20Installer%20(Windows).exe";

    [Fact]
    public void W19_ANewerVersionOnTheServerOffersTheUpdate_AndAGoodCheckRestartsTheOfflineAllowance()
    {
        // An old connection date and a server answer of 1.1.0: the update message shows and the
        // connection date becomes today.
        LoadProfile("{\"dateLastTimeInternetConnected\":\"2000/01/01\"}");
        var dialog = CheckVersion(Serve("1.1.0"));
        Assert.StartsWith("http://127.0.0.1:", UnityHost.RequestedUrls.Single());
        Assert.Equal(Language.Get("version-new-found"), MessageOf(dialog));
        Assert.Equal(DateTime.Now.ToString("yyyy/MM/dd"), Saved.dateLastTimeInternetConnected);

        // The update button opens the installer but, unlike the forced case, does not quit.
        UnityHost.Click(dialog.transform.Find("Button").gameObject);
        Assert.Equal(new[] { Installer }, UnityHost.OpenedUrls);
        Assert.False(UnityHost.QuitRequested);
    }

    [Fact]
    public void W19_TheSameVersionSaysNothing_AndXForcesTheUpdateAndQuits()
    {
        LoadProfile();
        // An answer of 1.0.0 shows no dialog yet still refreshes the connection date.
        Assert.Null(CheckVersion(Serve("1.0.0")));
        Assert.Equal(DateTime.Now.ToString("yyyy/MM/dd"), Saved.dateLastTimeInternetConnected);

        UnityHost.Reset(UnityHost.DataFolder);
        LoadProfile();
        // An answer of "X" brings the outdated message; its button opens the installer and 1.6
        // seconds later quit is requested.
        var dialog = CheckVersion(Serve("X"));
        Assert.Equal(Language.Get("version-outdated"), MessageOf(dialog));
        UnityHost.Click(dialog.transform.Find("Button").gameObject);
        Assert.Equal(new[] { Installer }, UnityHost.OpenedUrls);
        UnityHost.RunSeconds(1.6f);
        Assert.True(UnityHost.QuitRequested);
    }

    [Fact]
    public void W19_OfflineTheAppCountsFifteenDaysThenStopsAtEveryStart()
    {
        LoadProfile();
        // With no server given the check fails; a fresh profile gets the full allowance, shown as
        // the text followed by the day count and a closing bold tag, and today's date is saved.
        var dialog = CheckVersion();
        Assert.Equal(Language.Get("version-cant-check-updates") + "15</b>", MessageOf(dialog));
        Assert.Equal(DateTime.Now.ToString("yyyy/MM/dd"), Saved.dateLastTimeInternetConnected);

        var tenDaysAgo = DateTime.Now.AddDays(-10).ToString("yyyy/MM/dd");
        UnityHost.Reset(UnityHost.DataFolder);
        LoadProfile("{\"dateLastTimeInternetConnected\":\"" + tenDaysAgo + "\"}");
        // Ten days since the last connection leaves 15 minus 10, that is 5 days.
        Assert.EndsWith("5</b>", MessageOf(CheckVersion()));

        // Past the allowance both ways out of the message quit, and the next start is no different.
        var sixteenDaysAgo = DateTime.Now.AddDays(-16).ToString("yyyy/MM/dd");
        // Written directly, so the profile holds the 16-day-old date for both starts below.
        File.WriteAllText(ProfilePath, "{\"dateLastTimeInternetConnected\":\"" + sixteenDaysAgo + "\"}");
        // On each start the outdated message shows, the old date is kept, and the button quits
        // without opening any URL.
        for (int start = 0; start < 2; start++)
        {
            UnityHost.Reset(UnityHost.DataFolder);
            LoadProfile();
            dialog = CheckVersion();
            Assert.Equal(Language.Get("version-outdated"), MessageOf(dialog));
            Assert.Equal(sixteenDaysAgo, Saved.dateLastTimeInternetConnected);
            UnityHost.Click(dialog.transform.Find("Button").gameObject);
            UnityHost.Step();
            Assert.True(UnityHost.QuitRequested);
            Assert.Empty(UnityHost.OpenedUrls);
        }
    }

    [Fact]
    public void W19_AConnectionDateInTheFutureEndsTheOfflineTimeAndSendsToTheInstaller()
    {
        // A date three days ahead brings the offline time-limit message; its button opens the
        // installer and quits after 1.6 seconds.
        LoadProfile("{\"dateLastTimeInternetConnected\":\"" + DateTime.Now.AddDays(3).ToString("yyyy/MM/dd") + "\"}");
        var dialog = CheckVersion();
        Assert.Equal(Language.Get("version-offline-timelimit"), MessageOf(dialog));
        UnityHost.Click(dialog.transform.Find("Button").gameObject);
        Assert.Equal(new[] { Installer }, UnityHost.OpenedUrls);
        UnityHost.RunSeconds(1.6f);
        Assert.True(UnityHost.QuitRequested);
    }

    // ---- W20 world animations and avatar press ----

    [Fact]
    public void W20_GeneratedCloudsDriftLeftAndWrapAroundWithNewLooks()
    {
        var template = new GameObject("Cloud").AddComponent<Cloud>();
        // The template sits far away at y -5000; the last check shows the layer never moves it, so
        // the clouds are other objects.
        template.transform.position = new Vector3(0, -5000, 0);
        var layerObj = new GameObject("Cloud Layer");
        // The layer is inactive while its settings are filled, so the clouds are generated with
        // them.
        layerObj.SetActive(false);
        var layer = layerObj.AddComponent<CloudLayerGenerated>();
        layer.Prefab = template;
        layer.NumClouds = 3;
        layer.ValidSpeedRange = new Vector2(100, 200);
        layer.ValidScaleRange = new Vector2(0.5f, 1);
        layer.ValidHeightRange = new Vector2(100, 300);
        layerObj.SetActive(true);
        UnityHost.Step();

        // Three clouds, each under the layer with speed, height and scale inside the given ranges
        // and x between -1950 and 3900.
        Assert.Equal(3, layer.Clouds.Count);
        Assert.All(layer.Clouds, c =>
        {
            Assert.Same(layerObj.transform, c.transform.parent);
            Assert.InRange(c.Speed, 100, 200);
            Assert.InRange(c.transform.localPosition.x, -1950, 3900);
            Assert.InRange(c.transform.localPosition.y, 100, 300);
            Assert.InRange(c.transform.localScale.x, 0.5f, 1);
        });
        var cloud = layer.Clouds[0];
        float x = cloud.transform.position.x;
        UnityHost.RunFrames(60);
        // Sixty frames move the cloud left by one Speed's worth, within 0.05.
        Assert.InRange(cloud.transform.position.x, x - cloud.Speed - 0.05f, x - cloud.Speed + 0.05f);

        // Placed at -3899 with speed 500, one step carries it further left and the layer wraps it
        // to 3900 with a new speed from the range.
        cloud.transform.position = new Vector3(-3899, 150, 0);
        cloud.Speed = 500;
        UnityHost.Step();
        Assert.Equal(3900, cloud.transform.position.x);
        Assert.InRange(cloud.Speed, 100, 200);
        Assert.Equal(new Vector3(0, -5000, 0), template.transform.position);
    }

    /// <summary>The world's avatar button with what its press reaches: the balloon, the sidebar's panels, the studio's scene change.</summary>
    static GameObject BuildAvatarButton(out NotificationBalloonsController balloon, out SidebarController sidebar)
    {
        // The tour builder is used only for its balloon; the tour stays inactive.
        BuildTourAndBalloon(out balloon);
        var root = Ui("World Avatar", null, typeof(Canvas));
        root.SetActive(false);
        // The sidebar object stays inactive; its controllers are only references for the handler.
        var tools = Ui("Sidebar", null);
        tools.SetActive(false);
        sidebar = tools.AddComponent<SidebarController>();
        var avatar = Ui("Avatar", root.transform, typeof(Image));
        var handler = avatar.AddComponent<AvatarClickHandler>();
        Set(handler, "NotificationBalloonsController", balloon);
        Set(handler, "SceneTransitions", root.AddComponent<SceneTransitions>());
        Set(handler, "whiteOverlay", Ui("White Overlay", root.transform, typeof(Image)));
        Set(handler, "SidebarController", sidebar);
        Set(handler, "extraToolsController", tools.AddComponent<ExtraToolsController>());
        Set(handler, "labelsController", tools.AddComponent<LabelsController>());
        root.SetActive(true);
        return avatar;
    }

    [Fact]
    public void W20_AShortTapOnTheAvatarShowsTheBalloonAndClosesSidebarPanels_ALongPressOpensTheStudio()
    {
        LoadProfile("{\"userType\":\"Student\"}");
        var avatar = BuildAvatarButton(out var balloon, out var sidebar);
        // Eleven seconds let the start-up balloon hide on its ten-second timer before the presses.
        UnityHost.RunSeconds(11f);
        Assert.False(balloon.gameObject.activeSelf);
        sidebar.isExitSliderVisible = true;

        // A half-second press counts as short: on release the balloon shows the default message
        // and the exit slider closes, with no scene change a second later.
        UnityHost.PointerDown(avatar);
        UnityHost.RunSeconds(0.5f);
        UnityHost.PointerUp();
        Assert.True(balloon.gameObject.activeSelf);
        Assert.Equal("Hello!\nChoose a planet to start playing.", balloon.messageText.text);
        Assert.False(sidebar.isExitSliderVisible);
        Assert.False(Get<GameObject>(avatar.GetComponent<AvatarClickHandler>(), "ExitSlider").activeSelf);
        UnityHost.RunSeconds(1f);
        Assert.Empty(UnityHost.ScenesLoaded);

        // With the lessons bar open, a short tap still ends the press.
        Get<ExtraToolsController>(avatar.GetComponent<AvatarClickHandler>(), "extraToolsController").isLessonsBarVisible = true;
        // Even with the lessons bar flagged visible, a short press releases cleanly and loads no
        // scene within two seconds.
        UnityHost.PointerDown(avatar);
        UnityHost.RunSeconds(0.5f);
        UnityHost.PointerUp();
        UnityHost.RunSeconds(2f);
        Assert.Empty(UnityHost.ScenesLoaded);

        // Held 1.1 seconds with no release, the press counts as long and Avatar Studio loads
        // within another second.
        UnityHost.PointerDown(avatar);
        UnityHost.RunSeconds(1.1f);
        Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "Avatar Studio", 1f));
        Assert.Empty(UnityHost.Errors);
    }

    /// <summary>
    /// Sprite.Create uses Unity's default of 100 pixels per unit, so 200 by 100 pixels is a sprite
    /// 2 by 1 units in size.
    /// </summary>
    static Sprite SpriteOf(int widthPixels, int heightPixels) =>
        Sprite.Create(new Texture2D(widthPixels, heightPixels), new Rect(0, 0, widthPixels, heightPixels), new Vector2(0.5f, 0.5f));

    [Fact]
    public void W20_ColoursPingPong_ShadowsFadeWithHeight_AndFollowersSnapToTheirTarget()
    {
        var sky = new GameObject("Sky").AddComponent<SpriteRenderer>();
        // The sky's alpha of 0.5 must survive the colour change, which only moves red, green and
        // blue between black and white.
        sky.color = new Color(1, 1, 1, 0.5f);
        var changerObj = new GameObject("Colours");
        changerObj.SetActive(false);
        var changer = changerObj.AddComponent<ColorChanger>();
        changer.SpriteRenderers = new System.Collections.Generic.List<SpriteRenderer> { sky };
        (changer.Color1, changer.Color2) = (Color.black, Color.white);
        changerObj.SetActive(true);

        var ship = new GameObject("Ship");
        // The ship starts at scale 2 and the shadow at (1, 0.5); the shadow's scale is checked
        // against the ship's later.
        ship.transform.localScale = new Vector3(2, 2, 1);
        var shadowObj = new GameObject("Shadow");
        shadowObj.SetActive(false);
        shadowObj.transform.localScale = new Vector3(1, 0.5f, 1);
        var shadow = shadowObj.AddComponent<ShadowController>();
        shadow.ObjectTransform = ship.transform;
        Set(shadow, "shadowRenderer", shadowObj.AddComponent<SpriteRenderer>());
        shadowObj.SetActive(true);
        var follower = new GameObject("Follower").AddComponent<GameObjectFollow>();
        follower.Target = ship;
        UnityHost.Step();

        // The percent is near 0.5 at 0.5 seconds and again at 1.5 seconds, with red midway, so it
        // rises and then comes back down.
        UnityHost.RunSeconds(0.5f);
        Assert.InRange(changer.CurrentPercent, 0.5f, 0.55f);
        Assert.Equal(0.5f, sky.color.a);
        UnityHost.RunSeconds(1f);
        Assert.InRange(changer.CurrentPercent, 0.45f, 0.55f);
        Assert.InRange(sky.color.r, 0.45f, 0.55f);

        // The ship raised to height 1000 and grown from 2 to 4: the shadow's alpha is 0.9, it
        // stays at y 0 under x 300, its scale doubles to (2, 1), and the follower sits on the
        // ship.
        ship.transform.localPosition = new Vector3(300, 1000, 0);
        ship.transform.localScale = new Vector3(4, 4, 1);
        UnityHost.Step();
        Assert.Equal(0.9f, shadowObj.GetComponent<SpriteRenderer>().color.a, 3);
        Assert.Equal(new Vector3(300, 0, 0), shadowObj.transform.localPosition);
        Assert.Equal(new Vector2(2, 1), (Vector2)shadowObj.transform.localScale);
        Assert.Equal(ship.transform.position, follower.transform.position);
    }

    [Fact]
    public void W20_TheBackgroundStretchesToTheCamera_AndASpriteSitsOnTopOfItsTarget()
    {
        var camera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        // An orthographic size of 5 makes the view 10 units tall.
        camera.orthographicSize = 5;
        var background = new GameObject("Background");
        background.SetActive(false);
        var backgroundSprite = background.AddComponent<SpriteRenderer>();
        backgroundSprite.sprite = SpriteOf(200, 100);
        var stretch = background.AddComponent<SpriteRendererStretchToScreen>();
        Set(stretch, "spriteRenderer", backgroundSprite);
        Set(stretch, "worldCamera", camera);
        background.SetActive(true);
        var ground = new GameObject("Ground").AddComponent<SpriteRenderer>();
        ground.sprite = SpriteOf(100, 200);
        var top = new GameObject("Top");
        top.AddComponent<SpriteRenderer>().sprite = SpriteOf(100, 100);
        top.AddComponent<PositionOnTop>().Target = ground;
        UnityHost.RunFrames(2);

        // Height: 10 units over a 1-unit sprite gives scale 10; width: 10 × 1920 / 1080 ≈ 17.78
        // units over 2 units gives about 8.89.
        Assert.Equal(10f / 1080 * 1920 / 2, background.transform.localScale.x, 3);
        Assert.Equal(10f, background.transform.localScale.y, 3);
        // The ground is 2 units tall and centred at 0, so its top edge is at 1; half of the 1-unit
        // top sprite puts it at y 1.5.
        Assert.Equal(new Vector3(0, 1.5f, 0), top.transform.position);

        // A width of 1080 makes the view square, giving x scale 10 / 2 = 5; the ground at x 2 and
        // 4 units tall puts the top sprite at (2, 2.5).
        UnityHost.ScreenWidth = 1080;
        ground.transform.position = new Vector3(2, 0, 0);
        ground.sprite = SpriteOf(100, 400);
        UnityHost.RunFrames(2);
        Assert.Equal(5f, background.transform.localScale.x, 3);
        Assert.Equal(new Vector3(2, 2.5f, 0), top.transform.position);
    }

    [Fact]
    public void W20_PoppingStopsWhenItsComponentIsDisabled_AndOrbitingGoesBackHome()
    {
        var stars = new GameObject("Stars").AddComponent<ObjectPoppingAnimation>();
        // Popping runs on its own: at 0.25 seconds the scale is off one, and after the component
        // is disabled the scale returns to one.
        UnityHost.RunSeconds(0.25f);
        Assert.NotEqual(Vector3.one, stars.transform.localScale);
        UnityHost.RunSeconds(0.5f);
        stars.enabled = false;
        UnityHost.RunSeconds(1.5f);
        Assert.Equal(Vector3.one, stars.transform.localScale);

        var planet = new GameObject("Planet");
        planet.transform.localPosition = new Vector3(10, 20, 0);
        var orbiting = planet.AddComponent<ObjectOrbiting>();
        orbiting.horizontalMove = true;
        // After a second of horizontal orbit the planet sits 0.1 from a point 0.1 left of home, so
        // on a circle of radius 0.1 around it; disabling returns it to (10, 20, 0) at once, with
        // no frame.
        UnityHost.RunSeconds(1f);
        Assert.NotEqual(new Vector3(10, 20, 0), planet.transform.localPosition);
        Assert.InRange(Vector3.Distance(new Vector3(9.9f, 20, 0), planet.transform.localPosition), 0.099f, 0.101f);
        orbiting.enabled = false;
        Assert.Equal(new Vector3(10, 20, 0), planet.transform.localPosition);
    }

    // ---- W21 touch keyboard and screen ----

    static object KeyboardStatic(string name) =>
        typeof(StandaloneTouchKeyboard).GetField(name, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);

    /// <summary>
    /// Under touch, focus on a text field starts Windows' touch keyboard (TabTip under Program
    /// Files) and a focus elsewhere closes it through user32; ForceLandscape asks user32 for both
    /// landscape ways.
    /// </summary>
    [Fact]
    public void W21_UnderTouchFocusOnATextFieldOpensTheTouchKeyboard()
    {
        // An EventSystem is needed so that clicks move focus to the input fields.
        new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
        new GameObject("Touch Keyboard").AddComponent<StandaloneTouchKeyboardVisibilityManager>();
        var input = Ui("Name Input", null, typeof(Image), typeof(TMP_InputField));
        UnityHost.Step();

        // With no touches yet, focus on the field starts no keyboard and TouchKeyboard stays 0.
        UnityHost.Click(input);
        UnityHost.Step();
        Assert.Equal(0, UnityHost.TouchKeyboard);

        // A touch that has begun switches to touch input; moving focus away and back now starts
        // the keyboard, gives a nonzero process id and sets the private open flag.
        UnityHost.SetTouches(new Touch { position = new Vector2(960, 540), phase = TouchPhase.Began });
        UnityHost.Click(Ui("Elsewhere", null, typeof(Image), typeof(Button)));
        UnityHost.Step();
        UnityHost.Click(input);
        UnityHost.Step();
        Assert.NotEqual(0, UnityHost.TouchKeyboard);
        Assert.True((bool)KeyboardStatic("isKeyboardOpen"));

        // The user closes the keyboard; focus on another field opens it again.
        using (var keyboard = System.Diagnostics.Process.GetProcessById(UnityHost.TouchKeyboard))
        {
            // Waiting for the exit makes sure the process is gone before the next field takes
            // focus.
            keyboard.Kill();
            keyboard.WaitForExit();
        }
        UnityHost.Click(Ui("Class Input", null, typeof(Image), typeof(TMP_InputField)));
        UnityHost.Step();
        Assert.NotEqual(0, UnityHost.TouchKeyboard);
        // Focus on the button closes the keyboard: the id returns to 0 and the open flag is false.
        UnityHost.Click(GameObject.Find("Elsewhere"));
        UnityHost.Step();
        Assert.Equal(0, UnityHost.TouchKeyboard);
        Assert.False((bool)KeyboardStatic("isKeyboardOpen"));
        Assert.Empty(UnityHost.Errors);
        ForceLandscape.SetScreenOrientationToLandscape();
        // The host records the rotation preference that ForceLandscape sets; 5 is the value
        // expected when both landscape ways are allowed.
        Assert.Equal(5, UnityHost.DisplayAutoRotationPreferences);
    }

    [Fact]
    public void W21_ALinkLabelTintsOnHoverAndPressAndOpensItsOwnText()
    {
        var label = Ui("Link", null, typeof(TextMeshProUGUI));
        // The label is inactive while its text reference is set, so the link component wakes with
        // it.
        label.SetActive(false);
        var text = label.GetComponent<TextMeshProUGUI>();
        text.color = new Color(0.5f, 0.5f, 0.5f, 1);
        text.text = "https://www.tonebridge.example/privacy";
        Set(label.AddComponent<ButtonTextLink>(), "text", text);
        label.SetActive(true);

        // Hover lifts red from 0.5 to 0.6, press lowers it to 0.575, and release returns it to 0.6
        // and opens the label's own text as the address; exit restores 0.5.
        UnityHost.PointerEnter(label);
        Assert.Equal(0.6f, text.color.r, 3);
        UnityHost.PointerDown(label);
        Assert.Equal(0.575f, text.color.r, 3);
        UnityHost.PointerUp(label);
        Assert.Equal(0.6f, text.color.r, 3);
        Assert.Equal(new[] { "https://www.tonebridge.example/privacy" }, UnityHost.OpenedUrls);
        UnityHost.PointerExit(label);
        Assert.Equal(0.5f, text.color.r, 3);

        // With empty text a submit opens nothing, so only the earlier address stays recorded.
        text.text = "";
        UnityHost.Submit(label);
        Assert.Single(UnityHost.OpenedUrls);
    }
}
