/*
 * Drives the app's scenes from its first scene through Game, Parents Area and credits, with
 * UnityHost standing in for the engine, disk, microphone and input. BootMuji starts every run;
 * ReturningUser seeds the data folder first when a test needs saved settings. ToGame and
 * ToParentsArea chain those steps into the scene a test starts from. Each Build method registers a
 * scene that the app can load by name. UserSettings.Active and the files under
 * UnityHost.DataFolder are shared by all these steps. GiveTheMujiItsStates needs Game already
 * loaded, because it attaches states to whichever Muji is then at the root; tests then steer the
 * Muji's moods with Sing, ClearMicrophoneInput and GameController.EnableDisableBeatSystem.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The Muji app (H1-H9), from its start (InitialSetup, then "Intro"): each scene is built as the
/// scene holds it (objects inactive, components added, serialized fields set, then activated), a
/// test plays the animator's part for the Muji's states, and acts as the user. The licence is never
/// given: every run is the demo.
/// </summary>
public class MujiAppTests : HostTest
{
    /// <summary>
    /// FindObjectOfType returns only active objects and gives null when there is none, so the tests
    /// assert null on this to show a dialog has closed or never opened.
    /// </summary>
    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    /// <summary>
    /// Finds the first label whose text matches exactly and takes the Button under that label's
    /// parent, so the button must share the label's parent. First throws when no label matches,
    /// failing the test at this line; when two labels match, the earlier one in the hierarchy is
    /// used.
    /// </summary>
    static Button ButtonNamed(Component root, string text) =>
        root.GetComponentsInChildren<TextMeshProUGUI>().First(t => t.text == text).transform.parent.GetComponentInChildren<Button>();

    /// <summary>What an earlier run leaves: the version file and the default user's settings.</summary>
    static void ReturningUser(Action<UserSettings> settings = null)
    {
        // The Internal folder is created before the write because WriteAllText does not create
        // missing directories.
        Directory.CreateDirectory(Path.Combine(UnityHost.DataFolder, "Internal"));
        File.WriteAllText(Path.Combine(UnityHost.DataFolder, "Internal", "version.json"), "{\"Value\": 10003}");
        // Starts from the defaults, so only what the optional callback changes differs from a
        // fresh user; a null callback is skipped.
        var saved = UserSettings.GetDefault();
        settings?.Invoke(saved);
        // Clearing the active settings after saving makes the boot read them back from disk, as a
        // restart would, instead of reusing the object built here.
        saved.Save();
        UserSettings.Active = null;
    }

    /// <summary>A 2 s song the user keeps in a folder of their own.</summary>
    static string SongFile(string name)
    {
        // The clip's name is later compared with the file name without its extension, e.g. "La
        // Song".
        string path = Path.Combine(UnityHost.DataFolder, "My Songs", name + ".wav");
        // A 330 Hz tone lasting 2 s; H7 relies on that length when it expects the preview to have
        // stopped 3 s later.
        SavWav.Save(path, UnityHost.CreateToneClip(330, 2));
        return path;
    }

    /// <summary>First run up to the unlock offer: English, policy accepted.</summary>
    static void FirstRunToUnlockOffer()
    {
        // The single step after boot lets the language dialog appear before its button is looked
        // up; each half second after a choice lets the next dialog open.
        BootMuji();
        UnityHost.Step();
        ButtonNamed(Find<LanguageDialog>(), "English (en-GB)").onClick.Invoke();
        UnityHost.RunSeconds(0.5f);
        var policy = Find<PrivacyPolicyDialog>();
        // The Confirm button starts inactive (H1 checks this); Transform.Find still reaches it
        // because it searches inactive children, and ticking the policy toggle must come first.
        policy.GetComponentInChildren<Toggle>().isOn = true;
        policy.transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
        UnityHost.RunSeconds(0.5f);
    }

    /// <summary>
    /// All eight Mujis in enum order; Game's toggles and the song rows are created in this order,
    /// so a child's index matches its place here.
    /// </summary>
    static readonly MujiType[] Mujis = { MujiType.Do, MujiType.Re, MujiType.Mi, MujiType.Fa, MujiType.Sol, MujiType.La, MujiType.Si, MujiType.Do2 };

    /// <summary>
    /// GameObject.Find returns only active objects, so this gives null for a toggle that has been
    /// deactivated.
    /// </summary>
    static GameObject Toggle(MujiType muji) => GameObject.Find("Game/Toggles/" + muji);

    /// <summary>
    /// The Game scene: the selector (a toggle per Muji, in enum order), the bars, the music and
    /// the karaoke; the Muji comes from the pool.
    /// </summary>
    static void BuildGame()
    {
        // The root is inactive while components are added, so the controllers' Awake and OnEnable
        // run only at SetActive(true), after every field below is set, as when a real scene loads.
        var root = Ui("Game", null, typeof(Canvas));
        root.SetActive(false);
        var ui = root.AddComponent<UIController>();
        var toggles = Ui("Toggles", root.transform, typeof(CanvasGroup));
        foreach (var muji in Mujis)
        {
            // Each toggle's Image is its target graphic; H2 reads this image's alpha to tell
            // locked from free Mujis (0.2 for a locked one).
            var toggle = Ui(muji.ToString(), toggles.transform, typeof(Image), typeof(AwesomeToggle), typeof(ButtonScale));
            toggle.GetComponent<AwesomeToggle>().targetGraphic = toggle.GetComponent<Image>();
        }
        Set(ui, "togglesParent", toggles.GetComponent<RectTransform>());
        Set(ui, "canvasGroup", toggles.GetComponent<CanvasGroup>());
        Set(ui, "togglesParticleSystem", Ui("Toggles Particles", root.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>());
        var parents = Ui("Parents Area Button", root.transform, typeof(Image), typeof(Button));
        // The parents button starts inactive; when H2 and ToParentsArea look it up with
        // GameObject.Find, which skips inactive objects, it must have been shown. Its click goes
        // straight to UIController's handler.
        parents.SetActive(false);
        parents.GetComponent<Button>().onClick.AddListener(ui.OnParentsAreaButtonClick);
        Set(ui, "parentsAreaButton", parents.GetComponent<Button>());
        var bars = root.AddComponent<BarsController>();
        var music = root.AddComponent<MusicController>();
        root.AddComponent<KaraokeController>();
        // The lines after activation set the starting values on objects the controllers hold in
        // their fields.
        root.SetActive(true);
        // The microphone bar and the clock's white shine come in when the Muji wakes.
        Get<CanvasGroup>(bars, "microphoneCanvasGroup").alpha = 0f;
        Get<SpriteRenderer>(bars, "alarmClockWhiteThing").color = new Color(1f, 1f, 1f, 0f);
        // The music sources start silent: the music fades in.
        foreach (var source in music.GetComponentsInChildren<AudioSource>())
            source.volume = 0f;
        // The scene's toggles are in no group: UIController switches them itself.
        foreach (var toggle in toggles.GetComponentsInChildren<AwesomeToggle>())
            Set(toggle, "_group", null);
        // The dancing loop and the idle music repeat; H4 checks that the loop is still playing
        // seconds after its start.
        Get<AudioSource>(music, "dancingMusicSourceLoop").loop = true;
        Get<AudioSource>(music, "idleMusicSource").loop = true;
    }

    /// <summary>A returning user through the intro (demo offer: trial, logos skipped) into Game.</summary>
    static void ToGame(Action<UserSettings> settings = null)
    {
        ReturningUser(settings);
        UnityHost.RegisterScene("Game", BuildGame);
        BootMuji();
        UnityHost.RunSeconds(0.5f);
        Find<UnlockFullVersionDialog>().transform.Find("Trial Button").GetComponent<Button>().onClick.Invoke();
        UnityHost.RunSeconds(1f);
        for (int i = 0; i < 3; i++)
        {
            UnityHost.PressKey(KeyCode.Space);
            UnityHost.RunFrames(2);
        }
        Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "Game", 2f));
        UnityHost.RunSeconds(0.5f);
    }

    /// <summary>
    /// Single requires exactly one MujiController without a parent: controllers with a parent are
    /// ignored, and no root Muji or more than one throws and fails the test.
    /// </summary>
    static MujiController Muji => UnityEngine.Object.FindObjectsOfType<MujiController>().Single(m => m.transform.parent == null);

    /// <summary>
    /// The animator's part (the controller asset is not written): the Muji's states with their
    /// behaviours, and the transitions on the parameters the behaviours set. The Muji starts asleep.
    /// </summary>
    static Animator GiveTheMujiItsStates()
    {
        // The states go on the current root Muji's animator. H3 calls this again after a new Muji
        // is chosen, so the states land on whichever Muji is at the root then.
        var animator = Muji.GetComponent<Animator>();
        // Each state gets a fresh behaviour instance and a length in seconds, which sets when its
        // normalized time reaches 1; Awakening, for example, lasts 3 s.
        void State<T>(string name, float length) where T : StateMachineBehaviour =>
            UnityHost.AddAnimatorState(animator, name, length, ScriptableObject.CreateInstance<T>());
        State<SleepingStateController>("Sleeping", 2f);
        State<AwakeningStateController>("Awakening", 3f);
        State<IdleStateController>("Idle", 2f);
        State<SleepyStateController>("Sleepy", 2f);
        State<StartStopDancingStateController>("StartStopDancing", 1f);
        State<DancingStateController>("Dancing", 2f);
        // A state counts as ended once normalized time reaches 1, i.e. after its whole length;
        // transitions gated on this wait out the state, such as the 1 s of StartStopDancing.
        bool ended(Animator a) => a.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f;
        void To(string from, string to, Func<Animator, bool> condition) => UnityHost.AddAnimatorTransition(animator, from, to, condition);
        // ShouldWakeUp is a trigger, taken once the alarm has rung for 1.5 s.
        float ringingSince = -1f;
        // ringingSince is shared across the checks of this closure, and -1 means no timing is
        // running. Example: ShouldWakeUp is set at 10 s, so 10 is recorded; the checks at 10.5 s
        // and 11.4 s return false; the check at 11.5 s clears both and takes the transition.
        To("Sleeping", "Awakening", a =>
        {
            if (!a.GetBool("ShouldWakeUp")) return false;
            if (ringingSince < 0f) ringingSince = Time.time;
            if (Time.time - ringingSince < 1.5f) return false;
            // Resetting the timer lets a later sleep wait its own 1.5 s; clearing the bool
            // consumes it like a trigger, so the transition fires once.
            ringingSince = -1f;
            a.SetBool("ShouldWakeUp", false);
            return true;
        });
        To("Awakening", "Idle", ended);
        To("Idle", "StartStopDancing", a => a.GetBool("ShouldDance"));
        To("Idle", "Sleepy", a => a.GetBool("ShouldSleep"));
        // StartStopDancing lies between Idle and Dancing in both directions. After its 1 s it goes
        // on to Dancing while ShouldDance holds, or back to Idle once ShouldDance is cleared;
        // Dancing leaves as soon as ShouldDance is false.
        To("StartStopDancing", "Dancing", a => ended(a) && a.GetBool("ShouldDance"));
        To("StartStopDancing", "Idle", a => ended(a) && !a.GetBool("ShouldDance"));
        To("Dancing", "StartStopDancing", a => !a.GetBool("ShouldDance"));
        // Sleepy ends in Sleeping only if ShouldSleep is still set when its 2 s are up; the H3
        // sleepy test expects singing to take the Muji back to Idle instead.
        To("Sleepy", "Sleeping", a => ended(a) && a.GetBool("ShouldSleep"));
        To("Sleepy", "Idle", a => ended(a) && !a.GetBool("ShouldSleep"));
        // One step lets the animator enter its first state, Sleeping, before the caller reads it.
        UnityHost.Step();
        return animator;
    }

    /// <summary>
    /// A 440 Hz tone fed in as microphone input; the tests stand for silence with
    /// ClearMicrophoneInput.
    /// </summary>
    static void Sing() => UnityHost.SetMicrophoneInput(UnityHost.CreateToneClip(440, 2), true);

    /// <summary>The Muji starts dancing to the singing it hears.</summary>
    static void StartDancing(Animator animator)
    {
        // The beat system is set to 1 and ShouldDance is set before the jump, so the way to
        // Dancing is open as soon as StartStopDancing's 1 s ends, without waiting for the singing
        // to raise the beat value.
        Sing();
        GameController.EnableDisableBeatSystem(true, 1);
        animator.SetBool("ShouldDance", true);
        UnityHost.GoToAnimatorState(animator, "StartStopDancing");
    }

    /// <summary>
    /// Both read through named fields of the scene's controllers, so they follow whatever objects
    /// those controllers currently hold.
    /// </summary>
    static AudioSource Source(string field) => Get<AudioSource>(Find<MusicController>(), field);

    static string Lyrics => Get<TextMeshProUGUI>(Find<KaraokeController>(), "textObj").text;

    /// <summary>Equal within a frame's change.</summary>
    static void Near(float expected, float actual, float tolerance = 0.02f) => Assert.InRange(actual, expected - tolerance, expected + tolerance);

    /// <summary>
    /// Looks at every loaded AudioSource and matches by clip name, so it is true if any source is
    /// playing that clip, whichever controller owns it.
    /// </summary>
    static bool Playing(string clip) =>
        UnityEngine.Object.FindObjectsOfType<AudioSource>().Any(s => s.isPlaying && s.clip != null && s.clip.name == clip);

    /// <summary>
    /// The Parents Area scene: the settings rows (buttons wired to the controller as the
    /// inspector's On Click calls), the sensitivity slider (0 to 100), the microphone level bar.
    /// </summary>
    static void BuildParentsArea()
    {
        // Built like Game: inactive while fields are set, activated last.
        var root = Ui("Parents Area", null, typeof(Canvas));
        root.SetActive(false);
        var area = root.AddComponent<ParentsAreaController>();
        var content = Ui("Content", root.transform, typeof(CanvasGroup));
        Set(area, "parentsAreaParentObject", content);
        Set(area, "parentsAreaCanvasGroup", content.GetComponent<CanvasGroup>());
        Set(area, "canvasTransform", root.transform);
        var rows = Ui("Rows", content.transform);
        Set(area, "rowButtonsParent", rows.transform);
        // Each row is a button named after its setting and wired to its handler; ClickRow looks
        // them up by these names under Parents Area/Content/Rows, so renaming an entry breaks that
        // lookup.
        foreach (var (name, click) in new (string, UnityEngine.Events.UnityAction)[] {
            ("Language Left", area.OnLanguageLeftButtonClick), ("Language Right", area.OnLanguageRightButtonClick),
            ("Instrument Left", area.OnInstrumentLeftButtonClick), ("Instrument Right", area.OnInstrumentRightButtonClick),
            ("Note Names Left", area.OnNoteNamesLeftButtonClick), ("Note Names Right", area.OnNoteNamesRightButtonClick),
            ("Reset", area.OnResetButtonClick), ("Credits", area.OnCreditsButtonClick),
            ("Studio Website", area.OnCyroliaWebsiteButtonClick), ("Publisher Website", area.OnLanvelioWebsiteButtonClick) })
            Ui(name, rows.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(click);
        // A Slider's default range is 0 to 1, hence the maximum of 100. H8 sets 42.6 and expects
        // the label "(43)" and a saved sensitivity of 0.43, i.e. rounded and divided by 100.
        var slider = Ui("Sensitivity", content.transform, typeof(Slider)).GetComponent<Slider>();
        slider.maxValue = 100f;
        slider.onValueChanged.AddListener(area.OnMicrophoneSensitivitySliderValueChanged);
        Set(area, "microphoneSensitivitySlider", slider);

        // The custom songs window: a row per Muji and the previewer.
        var window = Ui("Custom Songs", root.transform, typeof(CanvasGroup));
        // The window sits under the root beside Content. H7 expects its canvas group at alpha 1
        // when open and 0 after Back, and Content's group, listed in disableWhenOpen, to drop to 0
        // while the window is open and return to 1 after.
        var chooser = window.AddComponent<ChooseCustomSongsWindow>();
        Set(chooser, "thisCanvasGroup", window.GetComponent<CanvasGroup>());
        Set(chooser, "disableWhenOpen", new[] { content.GetComponent<CanvasGroup>() });
        // Added after the loop above, this is the last row; its click opens the chooser window.
        Ui("Custom Songs", rows.transform, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(chooser.ShowCustomSongChooser);
        // One previewer is shared by all eight rows; H7 checks its AudioSource for the chosen song
        // playing.
        var previewer = Ui("Previewer", window.transform, typeof(AudioSource), typeof(SongPreviewer)).GetComponent<SongPreviewer>();
        Set(previewer, "audioSource", previewer.GetComponent<AudioSource>());
        foreach (var muji in Mujis)
        {
            var row = Ui(muji.ToString(), window.transform);
            var field = row.AddComponent<SongImportField>();
            // Each row knows its Muji through mujiType and shares the one previewer.
            Set(field, "mujiType", muji);
            Set(field, "songPreviewer", previewer);
            foreach (var (name, click) in new (string, UnityEngine.Events.UnityAction)[] { ("Select", field.OnSelectButtonClick), ("Reset", field.OnResetButtonClick) })
            {
                var button = Ui(name, row.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
                button.onClick.AddListener(click);
                // The field name comes from the button name, so "Select" gives selectButton and
                // "Reset" gives resetButton.
                Set(field, name.ToLower() + "Button", button);
            }
            Set(field, "pathText", Ui("Path", row.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        }
        root.SetActive(true);
    }

    /// <summary>
    /// Found by path, which works only while the window and the row are active.
    /// </summary>
    static SongImportField SongRow(MujiType muji) => GameObject.Find("Parents Area/Custom Songs/" + muji).GetComponent<SongImportField>();

    static void ClickIn(Component row, string name) => row.transform.Find(name).GetComponent<Button>().onClick.Invoke();

    /// <summary>Picks the file in the file browser by typing its path as the file's name.</summary>
    static void ChooseFile(string path)
    {
        // Instead of browsing folders, the full path is typed into the name field and Confirm is
        // pressed. The 0.3 s gives the choice time to be handled; a refused file leaves the dialog
        // open, which H7 checks.
        var browser = Find<FileBrowserDialog>();
        browser.transform.Find("File Name Input").GetComponent<TMP_InputField>().text = path;
        browser.transform.Find("Confirm Button").GetComponent<Button>().onClick.Invoke();
        UnityHost.RunSeconds(0.3f);
    }

    /// <summary>
    /// Looked up anew on each use, so it reads the current Parents Area scene and gives null once
    /// that scene is gone.
    /// </summary>
    static ParentsAreaController Area => Find<ParentsAreaController>();

    static string AreaText(string field) => Get<TextMeshProUGUI>(Area, field).text;

    static void ClickRow(string name) => GameObject.Find("Parents Area/Content/Rows/" + name).GetComponent<Button>().onClick.Invoke();

    /// <summary>Reads the child-proof sequence and presses its figures in that order.</summary>
    static void PassTheGate()
    {
        // The sequence label lists localized figure names separated by a comma and two spaces.
        // Each word is matched against Language.Get of every key to find its index, and that index
        // picks the child under Figures, so those children must be in the order square, triangle,
        // circle, star. A word that matches no figure gives -1, and GetChild throws.
        var gate = Find<ChildProofSystemDialog>();
        var figures = new[] { "square", "triangle", "circle", "star" };
        foreach (var word in gate.transform.Find("Sequence").GetComponent<TextMeshProUGUI>().text.Split(",  "))
            gate.transform.Find("Figures").GetChild(Array.FindIndex(figures, f => Language.Get(f) == word)).GetComponent<Button>().onClick.Invoke();
        UnityHost.RunSeconds(0.5f);
    }

    /// <summary>From the Game's parents button into the Parents Area, behind its gate.</summary>
    static void ToParentsArea(Action<UserSettings> settings = null)
    {
        // The Parents Area builder is registered before the button is pressed, so the scene can be
        // built when the app asks for it; the gate is awaited for up to 2 s and given 0.3 s to
        // settle before PassTheGate reads it.
        ToGame(settings);
        UnityHost.RegisterScene("Parents Area", BuildParentsArea);
        GameObject.Find("Game/Parents Area Button").GetComponent<Button>().onClick.Invoke();
        Assert.True(UnityHost.RunUntil(() => Find<ChildProofSystemDialog>() != null, 2f));
        UnityHost.RunSeconds(0.3f);
    }

    static void BootMuji()
    {
        // Intro is registered before Boot so it can be built when InitialSetup moves on; the app's
        // types come from InitialSetup's assembly, and three frames let the first scene start.
        UnityHost.RegisterScene("Intro", BuildIntro);
        UnityHost.Boot(typeof(InitialSetup).Assembly, "InitialSetup", () => new GameObject("InitialSetup").AddComponent<InitialSetup>());
        UnityHost.RunFrames(3);
    }

    static void BuildIntro()
    {
        // Three logo images under logosParent, each shown for 0.5 s with 1 s between them; ToGame
        // and H1 press a key per logo rather than waiting them out.
        var root = Ui("Intro", null, typeof(Canvas));
        root.SetActive(false);
        var intro = root.AddComponent<IntroController>();
        var logos = Ui("Logos", root.transform);
        for (int i = 0; i < 3; i++)
            Ui("Logo " + i, logos.transform, typeof(Image));
        Set(intro, "logosParent", logos.GetComponent<RectTransform>());
        Set(intro, "logoDuration", 0.5f);
        Set(intro, "logoIntervalDuration", 1f);
        root.SetActive(true);
    }

    // ---- H1 intro ----

    [Fact]
    public void H1_FirstRunChoosesLanguageAcceptsPolicyGoesOnAsDemoPicksInstrumentAndReachesGame()
    {
        // A first run has no version file and no saved settings, so the language dialog comes
        // first.
        BootMuji();
        UnityHost.Step();

        var language = Find<LanguageDialog>();
        ButtonNamed(language, "Deutsch (de-DE)").onClick.Invoke();
        UnityHost.RunSeconds(0.5f);

        var policy = Find<PrivacyPolicyDialog>();
        // The Confirm button stays hidden until the policy is accepted.
        var confirm = policy.transform.Find("Confirm").gameObject;
        Assert.False(confirm.activeSelf);
        policy.GetComponentInChildren<Toggle>().isOn = true;
        confirm.GetComponent<Button>().onClick.Invoke();
        UnityHost.RunSeconds(0.5f);

        var unlock = Find<UnlockFullVersionDialog>();
        unlock.transform.Find("Trial Button").GetComponent<Button>().onClick.Invoke();
        UnityHost.RunSeconds(0.5f);

        var instruments = Find<InstrumentDialog>();
        // The instrument dialog appears only on a first run; Language.Get resolves in the German
        // chosen above.
        Assert.Equal(Language.Get("choose-instrument"), instruments.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
        // The button is found by the localized name, and its first child must show the
        // instrument's sprite. The NotNull check stops the equality from passing with two nulls.
        var maracas = ButtonNamed(instruments, Instrument.Maracas.ToLocalizedName());
        Assert.Equal(Instrument.Maracas.ToInstrumentImage(), maracas.transform.GetChild(0).GetComponent<Image>().sprite);
        Assert.NotNull(Instrument.Maracas.ToInstrumentImage());
        maracas.onClick.Invoke();
        UnityHost.RunSeconds(1f);
        // After the instrument is picked the default microphone (null) is recording while the app
        // is still in Intro.
        Assert.True(Microphone.IsRecording(null));
        Assert.Equal(new[] { "InitialSetup", "Intro" }, UnityHost.ScenesLoaded);

        // With no key pressed the logos run their course until Game loads.
        UnityHost.RunSeconds(7.5f);
        Assert.Equal("Game", UnityHost.ScenesLoaded.Last());
        Assert.Equal(LanguageType.German, UserSettings.Active.Language);
        Assert.Equal(Instrument.Maracas, UserSettings.Active.Instrument);
        // The licence is never given, so the app must still report the demo.
        Assert.False(Userdata.HasFullVersion());
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void H1_ReturningUserSkipsLanguagePolicyAndInstrument_TheDemoOfferStillShows_AndKeysSkipTheLogos()
    {
        // The saved version file and settings make the language and policy dialogs stay away, yet
        // the unlock offer still shows.
        ReturningUser();
        BootMuji();
        UnityHost.RunSeconds(0.5f);
        Assert.Null(Find<LanguageDialog>());
        Assert.Null(Find<PrivacyPolicyDialog>());

        Find<UnlockFullVersionDialog>().transform.Find("Trial Button").GetComponent<Button>().onClick.Invoke();
        UnityHost.RunSeconds(1f);
        Assert.Null(Find<InstrumentDialog>());

        // Three logos of 2 s each: a key jumps to the next logo, a key on the last one ends them.
        for (int i = 0; i < 3; i++)
        {
            // Return on the second press checks that either key skips; two frames per press let
            // each key be read before the next.
            UnityHost.PressKey(i == 1 ? KeyCode.Return : KeyCode.Space);
            UnityHost.RunFrames(2);
        }
        UnityHost.RunSeconds(1f);
        Assert.Equal("Game", UnityHost.ScenesLoaded.Last());
    }

    [Fact]
    public void H1_BackOnTheUnlockOfferReopensTheLanguageChoice_ItalianTakesInternationalNames()
    {
        FirstRunToUnlockOffer();
        // Find sees only active objects, so the language dialog is absent while the offer is up.
        Assert.NotNull(Find<UnlockFullVersionDialog>());
        Assert.False(Find<LanguageDialog>() != null);

        // Back on the unlock offer closes it and brings back the language dialog, active, without
        // moving on to the instrument dialog.
        BackButton.onClick.Invoke();
        UnityHost.RunSeconds(0.5f);

        Assert.Null(Find<UnlockFullVersionDialog>());
        Assert.True(Find<LanguageDialog>().gameObject.activeSelf);
        Assert.Null(Find<InstrumentDialog>());

        // Italian takes the international note names.
        ButtonNamed(Find<LanguageDialog>(), "Italiano (it-IT)").onClick.Invoke();
        // The choice is applied at once: the language and its note-name system are set as soon as
        // the button is clicked.
        Assert.Equal(LanguageType.Italian, UserSettings.Active.Language);
        Assert.Equal(NoteNames.CDEFGAB, UserSettings.Active.NoteNames);
    }

    // ---- H2 selector ----

    [Fact]
    public void H2_DemoChoosesATrialMuji_ALockedOneOffersTheFullGame_AndTheParentsButtonLeaves()
    {
        // Do is the starting Muji in the demo; its toggle is on and out of the pointer's reach, so
        // it cannot be chosen again.
        ToGame();
        Assert.Equal(MujiType.Do, Muji.mujiType);
        Assert.True(Toggle(MujiType.Do).GetComponent<AwesomeToggle>().isOn);
        Assert.False(UnityHost.PointerCanReach(Toggle(MujiType.Do)));

        // Click returns whether the pointer reached the toggle. Choosing Re changes
        // GameController's current type and the root Muji, and turns Do's toggle off, since
        // UIController switches the toggles itself.
        Assert.True(UnityHost.Click(Toggle(MujiType.Re)));
        UnityHost.Step();
        Assert.Equal(MujiType.Re, GameController.GetCurrentMujiType());
        Assert.Equal(MujiType.Re, Muji.mujiType);
        Assert.False(Toggle(MujiType.Do).GetComponent<AwesomeToggle>().isOn);
        Assert.False(UnityHost.PointerCanReach(Toggle(MujiType.Re)));

        // A locked Muji's toggle is drawn at alpha 0.2; clicking it opens the full game features
        // dialog, leaves the toggle off and keeps Re chosen.
        Assert.Equal(0.2f, Toggle(MujiType.Fa).GetComponent<Image>().color.a, 3);
        UnityHost.Click(Toggle(MujiType.Fa));
        UnityHost.RunSeconds(0.5f);
        Assert.NotNull(Find<FullGameFeaturesDialog>());
        Assert.False(Toggle(MujiType.Fa).GetComponent<AwesomeToggle>().isOn);
        Assert.Equal(MujiType.Re, GameController.GetCurrentMujiType());

        // By now the parents button is shown at alpha 0.16; clicking it loads Parents Area, which
        // is checked by the last scene loaded.
        UnityHost.RunSeconds(2f);
        var parents = GameObject.Find("Game/Parents Area Button");
        Assert.Equal(0.16f, parents.GetComponent<Image>().color.a, 2);
        parents.GetComponent<Button>().onClick.Invoke();
        UnityHost.RunSeconds(1f);
        Assert.Equal("Parents Area", UnityHost.ScenesLoaded.Last());
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void H2_TheOtherTogglesShakeInTurns_TheChosenOneNever()
    {
        ToGame();
        UnityHost.Click(Toggle(MujiType.Mi));
        UnityHost.RunSeconds(0.6f); // a shake begun before the choice ends first
        float chosen = 0, others = 0;
        // Over 300 frames the largest z rotation of the chosen toggle and of the others is kept;
        // the chosen one must stay at 0 and some other must pass 1 degree.
        for (int frame = 0; frame < 300; frame++)
        {
            UnityHost.Step();
            chosen = Math.Max(chosen, Math.Abs(Toggle(MujiType.Mi).transform.localRotation.eulerAngles.z));
            foreach (var muji in Mujis.Where(m => m != MujiType.Mi))
                others = Math.Max(others, Math.Abs(Toggle(muji).transform.localRotation.eulerAngles.z));
        }
        Assert.Equal(0f, chosen);
        Assert.True(others > 1f);
    }

    // ---- H3 moods ----

    [Fact]
    public void H3_SingingWakesTheMujiWhoDancesThenSilenceSendsItBackToSleep()
    {
        // With the states in place and no singing the Muji stays asleep for 2 s while a clip named
        // Microphone plays.
        ToGame();
        var animator = GiveTheMujiItsStates();
        UnityHost.RunSeconds(2f);
        Assert.Equal("Sleeping", UnityHost.AnimatorStateName(animator));
        Assert.True(Playing("Microphone"));

        Sing();
        // Singing sets ShouldWakeUp within 8 s; the alarm start clip plays, and the toggles stay
        // out of reach until the Muji is awake.
        Assert.True(UnityHost.RunUntil(() => animator.GetBool("ShouldWakeUp"), 8f));
        Assert.True(Playing("Alarm Clock Start"));
        Assert.False(UnityHost.PointerCanReach(Toggle(MujiType.Re)));

        // Once dancing, the toggles can be reached and the label shows Do's name in the user's
        // note-name system at full opacity, while Do's loop plays.
        Assert.True(UnityHost.RunUntil(() => UnityHost.AnimatorStateName(animator) == "Dancing", 8f));
        Assert.True(UnityHost.PointerCanReach(Toggle(MujiType.Re)));
        var note = Get<TextMeshProUGUI>(Find<UIController>(), "togglesText");
        Assert.Equal(MujiType.Do.MujiTypeToLocalizedName(UserSettings.Active.NoteNames), note.text);
        Assert.Equal(1f, note.color.a);
        Assert.True(Playing("Music Do Loop"));

        // Silence takes the Muji through Idle, with the idle music, back to Sleeping; 2.5 s later
        // the toggles' canvas group has faded to 0.
        UnityHost.ClearMicrophoneInput();
        Assert.True(UnityHost.RunUntil(() => UnityHost.AnimatorStateName(animator) == "Idle", 20f));
        Assert.True(Playing("Music Idle"));
        Assert.True(UnityHost.RunUntil(() => UnityHost.AnimatorStateName(animator) == "Sleeping", 20f));
        UnityHost.RunSeconds(2.5f);
        Assert.Equal(0f, GameObject.Find("Game/Toggles").GetComponent<CanvasGroup>().alpha, 2);
        Assert.Empty(UnityHost.Errors);
    }

    /// <summary>The Muji woken by singing, then put back to sleep with the beat system on.</summary>
    static Animator WokenOnceThenAsleep()
    {
        // Singing brings the Muji to Awakening, which has already reset the alarm timer; then the
        // microphone is cleared and the animator is forced back to Sleeping with the beat value at
        // 0, so the next waking waits its own 1.5 s.
        ToGame();
        var animator = GiveTheMujiItsStates();
        Sing();
        Assert.True(UnityHost.RunUntil(() => UnityHost.AnimatorStateName(animator) == "Awakening", 8f));
        UnityHost.ClearMicrophoneInput();
        UnityHost.GoToAnimatorState(animator, "Sleeping");
        GameController.EnableDisableBeatSystem(true, 0);
        UnityHost.RunSeconds(3f);
        return animator;
    }

    [Fact]
    public void H3_AMujiWokenOnceWakesFromItsNextSleepToo()
    {
        var animator = WokenOnceThenAsleep();
        Assert.Equal("Sleeping", UnityHost.AnimatorStateName(animator));

        Sing();
        Assert.True(UnityHost.RunUntil(() => UnityHost.AnimatorStateName(animator) == "Awakening", 8f));
    }

    [Fact]
    public void H3_AMujiChosenInItsSleepShowsItsNameWhenItWakes()
    {
        WokenOnceThenAsleep();
        UnityHost.Click(Toggle(MujiType.Re));
        UnityHost.RunSeconds(0.5f);
        // The earlier states belong to the first Muji; after Re is chosen they are given again to
        // the Muji now at the root.
        var animator = GiveTheMujiItsStates();
        Sing();
        Assert.True(UnityHost.RunUntil(() => UnityHost.AnimatorStateName(animator) == "Awakening", 8f));
        var note = Get<TextMeshProUGUI>(Find<UIController>(), "togglesText");
        Assert.Equal(MujiType.Re.MujiTypeToLocalizedName(UserSettings.Active.NoteNames), note.text);
        Assert.Equal(1f, note.color.a);
    }

    [Fact]
    public void H3_ASleepyMujiThatHearsSingingStaysAwake()
    {
        ToGame();
        var animator = GiveTheMujiItsStates();
        // With the beat value at 0 and the Muji put in Idle, the app is expected to set
        // ShouldSleep within 1 s, which moves the Muji to Sleepy.
        GameController.EnableDisableBeatSystem(true, 0);
        UnityHost.GoToAnimatorState(animator, "Idle");
        Assert.True(UnityHost.RunUntil(() => UnityHost.AnimatorStateName(animator) == "Sleepy", 1f));

        // Singing while sleepy plays Quick Wake Up and takes the Muji out of Sleepy to a state
        // other than Sleeping, with the toggles fully shown.
        Sing();
        Assert.True(UnityHost.RunUntil(() => Playing("Quick Wake Up"), 2f));
        Assert.True(UnityHost.RunUntil(() => UnityHost.AnimatorStateName(animator) != "Sleepy", 3f));
        Assert.NotEqual("Sleeping", UnityHost.AnimatorStateName(animator));
        Assert.Equal(1f, GameObject.Find("Game/Toggles").GetComponent<CanvasGroup>().alpha, 2);
    }

    // ---- H4 music ----

    [Fact]
    public void H4_TheMujiDancesToItsCustomSongThroughTheInstrumentsMixer()
    {
        // The song file exists before boot, so its saved path is valid; Drum is the instrument
        // whose mixer the dancing loop must use.
        string song = SongFile("La Song");
        ToGame(settings => { settings.Instrument = Instrument.Drum; settings.SetCustomSongPathForMuji(MujiType.La, song); });
        // La is chosen before the states are added, so they go to La's Muji.
        UnityHost.Click(Toggle(MujiType.La));
        var animator = GiveTheMujiItsStates();

        StartDancing(animator);
        UnityHost.RunSeconds(2f);
        var loop = Source("dancingMusicSourceLoop");
        Assert.True(loop.isPlaying);
        // A custom song plays straight from the loop source, with the start source silent, at
        // about 0.2 volume; it has no lyrics, so the karaoke text stays empty.
        Assert.Equal("La Song", loop.clip.name);
        Assert.False(Source("dancingMusicSourceStart").isPlaying);
        Assert.Equal(0.2f, loop.volume, 1);
        Assert.Equal(Instrument.Drum.LoadAudioMixer().audioMixer.name, loop.outputAudioMixerGroup.audioMixer.name);
        Assert.Equal("", Lyrics);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void H4_WithoutACustomSong_OrWhenItsFileIsGone_TheMujisOwnSongPlaysItsStartThenItsLoop()
    {
        // The saved path names a file that was never written, so the Muji's own music is used.
        ToGame(settings => settings.SetCustomSongPathForMuji(MujiType.Do, Path.Combine(UnityHost.DataFolder, "gone.wav")));
        var animator = GiveTheMujiItsStates();

        StartDancing(animator);
        // One step after starting, the start clip is playing and the loop is still at time 0; 0.2
        // s later the loop source has begun playing.
        UnityHost.Step();
        Assert.Equal("Music Do Start", Source("dancingMusicSourceStart").clip.name);
        Assert.True(Source("dancingMusicSourceStart").isPlaying);
        Assert.Equal(0f, Source("dancingMusicSourceLoop").time);
        UnityHost.RunSeconds(0.2f);
        Assert.True(Source("dancingMusicSourceLoop").time > 0f);
        Assert.Equal("Music Do Loop", Source("dancingMusicSourceLoop").clip.name);
    }

    [Fact]
    public void H4_StoppingTheDanceFadesItsMusicOutAndTheIdleMusicIn()
    {
        ToGame();
        var animator = GiveTheMujiItsStates();
        StartDancing(animator);
        UnityHost.RunSeconds(1f);

        // Silence and a beat value of 0 end the dance. After 1.5 s the idle music plays at about
        // 0.4, and a second later the dancing loop has stopped while the idle music goes on.
        UnityHost.ClearMicrophoneInput();
        GameController.EnableDisableBeatSystem(true, 0);
        UnityHost.RunSeconds(1.5f);
        Assert.True(Source("idleMusicSource").isPlaying);
        Assert.Equal(0.4f, Source("idleMusicSource").volume, 1);
        UnityHost.RunSeconds(1f);
        Assert.False(Source("dancingMusicSourceLoop").isPlaying);
        Assert.True(Source("idleMusicSource").isPlaying);
    }

    // ---- H5 karaoke ----

    [Fact]
    public void H5_TheMujisSongShowsItsLinesWordByWordInTime_ToTheLastLine()
    {
        ToGame();
        var animator = GiveTheMujiItsStates();
        StartDancing(animator);
        // Timeline from the start: empty one step in; at 2.5 s the first line shows with "Do re"
        // coloured and "mi" plain; at 3.5 s the text is blank between lines; at 4.4 s the second
        // line has "fa" coloured; at 6.4 s the song is over and the text is empty. The colour can
        // be any eight-digit RGBA hex.
        UnityHost.Step();
        Assert.Equal("", Lyrics);

        UnityHost.RunSeconds(2.5f);
        Assert.Matches("^<color=#[0-9A-F]{8}>Do re</color> mi$", Lyrics);
        UnityHost.RunSeconds(1f);
        Assert.Equal("", Lyrics);
        UnityHost.RunSeconds(0.9f);
        Assert.Matches("^<color=#[0-9A-F]{8}>fa</color> sol(</color>)? la$", Lyrics);
        UnityHost.RunSeconds(2f);
        Assert.Equal("", Lyrics);
    }

    [Fact]
    public void H5_AOneLineSongShowsInTheUsersLanguage_AndGoesWhenTheDanceStops()
    {
        // With German and Re, Re's one-line song is expected in letters, "D E".
        ToGame(settings => settings.Language = LanguageType.German);
        UnityHost.Click(Toggle(MujiType.Re));
        var animator = GiveTheMujiItsStates();
        // On a device whose locale writes decimals with a comma, the sheet's "0.5" still reads so.
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // The finally block puts the culture back even if starting the dance throws, so the rest
        // of the run does not go on under de-DE.
        try { StartDancing(animator); UnityHost.RunSeconds(1f); }
        finally { CultureInfo.CurrentCulture = culture; }
        Assert.Matches("^<color=#[0-9A-F]{8}>D</color> E$", Lyrics);

        // Clearing ShouldDance and entering StartStopDancing stops the dance; the lyrics must be
        // gone by the very next step.
        animator.SetBool("ShouldDance", false);
        UnityHost.GoToAnimatorState(animator, "StartStopDancing");
        UnityHost.Step();
        Assert.Equal("", Lyrics);
    }

    // ---- H6 bars ----

    [Fact]
    public void H6_TheAlarmBarFillsWithTheSinging_ThenTheMicrophoneBarFollowsTheWakingAndTheBeat()
    {
        ToGame();
        var animator = GiveTheMujiItsStates();
        var bars = Find<BarsController>();
        // The alarm fill mask starts at y -6.59, the empty position, and the filler sprite takes
        // Do's colour.
        var mask = Get<Transform>(bars, "alarmFillerMask");
        var fill = Get<Image>(bars, "microphoneFillerImage");
        Assert.Equal(-6.59f, mask.localPosition.y, 2);
        Assert.Equal(ColorUtility.ToHtmlStringRGBA(MujiType.Do.MujiTypeToColor()),
            ColorUtility.ToHtmlStringRGBA(Get<SpriteRenderer>(bars, "alarmFillerSpriteRenderer").color));

        Sing();
        UnityHost.RunSeconds(0.6f);
        float value = GameController.GetBeatSystemValue();
        Assert.InRange(value, 0.1f, 0.9f);
        // The mask rises in a straight line with the beat value over 6.19 units: a value of 0.5
        // puts it at -6.59 + 3.095 = -3.495, and a value of 1 at -0.4.
        Near(-6.59f + value * 6.19f, mask.localPosition.y, 0.05f);
        Assert.True(UnityHost.RunUntil(() => animator.GetBool("ShouldWakeUp"), 3f));
        Assert.True(Get<Animator>(bars, "alarmClockAnimator").GetBool("ShouldWakeUp"));

        // Waking: the bar follows the waking animation, with a burst at the first separator.
        Assert.True(UnityHost.RunUntil(() => UnityHost.AnimatorStateName(animator) == "Awakening", 3f));
        // 1.2 s into the 3 s Awakening, normalized time is about 0.4 and the fill must match it.
        // The particle check also accepts a burst that has stopped emitting if its particles
        // remain.
        UnityHost.RunSeconds(1.2f);
        Near(animator.GetCurrentAnimatorStateInfo(0).normalizedTime, fill.fillAmount);
        Assert.True(Get<ParticleSystem>(bars, "microphoneParticleSystem").particleCount > 0 || Get<ParticleSystem>(bars, "microphoneParticleSystem").isPlaying);
        // About 2.2 s into waking, the alarm clock is hidden and the microphone bar is fully
        // shown.
        UnityHost.RunSeconds(1f);
        Assert.False(Get<Transform>(bars, "alarmClockTransform").gameObject.activeSelf);
        Assert.Equal(1f, Get<CanvasGroup>(bars, "microphoneCanvasGroup").alpha, 2);

        // Awake: the bar shows the beat value, the upper half of it above the second separator.
        Assert.True(UnityHost.RunUntil(() => UnityHost.AnimatorStateName(animator) != "Awakening", 3f));
        UnityHost.ClearMicrophoneInput();
        foreach (float seconds in new[] { 1f, 14f })
        {
            UnityHost.RunSeconds(seconds);
            value = GameController.GetBeatSystemValue();
            // The lower half of beat values fills up to 0.603 and the upper half fills the
            // remaining 0.397. Example: 0.25 gives 0.3015, and 0.75 gives 0.603 + 0.1985 = 0.8015.
            float expected = value < 0.5f ? value / 0.5f * 0.603f : 0.603f + (value - 0.5f) / 0.5f * 0.397f;
            Near(expected, fill.fillAmount);
        }
        // After 15 s of silence the beat value must have fallen below half.
        Assert.True(value < 0.5f);
    }

    [Fact]
    public void H6_FallingAsleepAgainBringsBackTheAlarmBar()
    {
        ToGame();
        var animator = GiveTheMujiItsStates();
        Sing();
        // By the time singing has brought the Muji to Idle, the alarm clock is hidden.
        Assert.True(UnityHost.RunUntil(() => UnityHost.AnimatorStateName(animator) == "Idle", 12f));
        var bars = Find<BarsController>();
        Assert.False(Get<Transform>(bars, "alarmClockTransform").gameObject.activeSelf);

        UnityHost.ClearMicrophoneInput();
        // With silence and a value of 0 the Muji falls asleep. The clock returns at once, the
        // microphone bar fades to 0 within 2.5 s, and the mask again follows -6.59 + value × 6.19.
        GameController.EnableDisableBeatSystem(true, 0);
        Assert.True(UnityHost.RunUntil(() => UnityHost.AnimatorStateName(animator) == "Sleeping", 8f));
        Assert.True(Get<Transform>(bars, "alarmClockTransform").gameObject.activeSelf);
        UnityHost.RunSeconds(2.5f);
        Assert.Equal(0f, Get<CanvasGroup>(bars, "microphoneCanvasGroup").alpha, 2);
        Near(-6.59f + GameController.GetBeatSystemValue() * 6.19f, Get<Transform>(bars, "alarmFillerMask").localPosition.y, 0.05f);
    }

    // ---- H8 parents area ----

    [Fact]
    public void H8_PastTheGateAParentChangesLanguageInstrumentAndSensitivity_SavedOnTheWayBackToGame()
    {
        // Past the gate the dialog is gone, the language row shows English, and the demo keeps the
        // unlock button shown.
        ToParentsArea();
        PassTheGate();
        Assert.Null(Find<ChildProofSystemDialog>());
        Assert.Equal("English (en-GB)", AreaText("languageValue"));
        Assert.Equal("Hello Music v1.00.03", AreaText("versionLabel"));
        Assert.True(Get<GameObject>(Area, "unlockButtonObject").activeSelf);

        // One step right from English gives German and one from the starting instrument gives
        // Drum, as checked after the reload; the website row's URL is recorded by the host rather
        // than opened.
        ClickRow("Language Right");
        ClickRow("Instrument Right");
        Get<Slider>(Area, "microphoneSensitivitySlider").value = 42.6f;
        Assert.Equal("(43)", AreaText("microphoneSensitivityValue"));
        ClickRow("Publisher Website");
        Assert.Equal("http://www.music-publisher.example/index.php/home.html", UnityHost.OpenedUrls.Last());

        // The area's own level bar follows live input and is more than half full after 0.5 s of
        // the tone.
        Sing();
        UnityHost.RunSeconds(0.5f);
        Assert.True(Get<Image>(Area, "microphoneIntensityBar").fillAmount > 0.5f);

        // The settings are reloaded from disk after Back, which shows they were saved on leaving
        // and not just kept in memory; the slider's 42.6 comes back as 0.43.
        BackButton.onClick.Invoke();
        Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "Game", 2f));
        UserSettings.Load(UserSettings.DEFAULT_USER_NAME);
        Assert.Equal(LanguageType.German, UserSettings.Active.Language);
        Assert.Equal(Instrument.Drum, UserSettings.Active.Instrument);
        Assert.Equal(0.43f, UserSettings.Active.GetSensitivityForInstrument(), 3);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void H8_TheNoteNamesStepOnlyThroughTheLanguagesOwnSystems()
    {
        ToParentsArea();
        PassTheGate();
        // Three presses from each language's starting system: German goes CDEFGAB, CDEFGAH and
        // back, so it wraps after two; Spanish goes back and forth between its Ti and Si systems.
        // No system of the other language appears.
        var seen = new System.Collections.Generic.List<NoteNames>();
        ClickRow("Language Right");
        Assert.Equal(LanguageType.German, UserSettings.Active.Language);
        for (int i = 0; i < 3; i++) { seen.Add(UserSettings.Active.NoteNames); ClickRow("Note Names Right"); }
        ClickRow("Language Right");
        Assert.Equal(LanguageType.Spanish, UserSettings.Active.Language);
        for (int i = 0; i < 3; i++) { seen.Add(UserSettings.Active.NoteNames); ClickRow("Note Names Left"); }
        Assert.Equal(new[] { NoteNames.CDEFGAB, NoteNames.CDEFGAH, NoteNames.CDEFGAB,
            NoteNames.DoReMiFaSolLaTi, NoteNames.DoReMiFaSolLaSi, NoteNames.DoReMiFaSolLaTi }, seen);
        Assert.Equal(UserSettings.Active.NoteNames.ToLocalizedName(), AreaText("noteNamesValue"));
    }

    [Fact]
    public void H8_ResetAsksFirstThenPutsTheSensitivityBack_AndCancellingTheGateGoesBackToGame()
    {
        ToParentsArea();
        PassTheGate();
        // Reset goes through a confirmation dialog; after Yes the slider is back at 75 and its
        // label reads "(75)".
        Get<Slider>(Area, "microphoneSensitivitySlider").value = 20f;
        ClickRow("Reset");
        UnityHost.RunSeconds(0.3f);
        var confirm = Find<ConfirmationDialog>();
        Assert.Equal(Language.Get("question-reset-settings-to-default"), confirm.transform.Find("Question").GetComponent<TextMeshProUGUI>().text);
        confirm.transform.Find("Yes Button").GetComponent<Button>().onClick.Invoke();
        UnityHost.RunSeconds(0.3f);
        Assert.Equal(75f, Get<Slider>(Area, "microphoneSensitivitySlider").value);
        Assert.Equal("(75)", AreaText("microphoneSensitivityValue"));

        // Back on the gate itself also returns to Game.
        BackButton.onClick.Invoke();
        Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "Game", 2f));
        GameObject.Find("Game/Parents Area Button").GetComponent<Button>().onClick.Invoke();
        Assert.True(UnityHost.RunUntil(() => Find<ChildProofSystemDialog>() != null, 2f));
        UnityHost.RunSeconds(0.3f);
        BackButton.onClick.Invoke();
        Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "Game", 2f));
        // Skipping InitialSetup and Intro, the loads alternate between Game and Parents Area.
        Assert.Equal(new[] { "Game", "Parents Area", "Game", "Parents Area", "Game" }, UnityHost.ScenesLoaded.Skip(2));
    }

    // ---- H9 credits ----

    [Fact]
    public void H9_CreditsScrollInPlaceOfTheParentsArea_AndBackBringsTheAreaBack()
    {
        ToParentsArea();
        PassTheGate();
        // Opening the credits deactivates the area's content, and the credits object becomes the
        // first child of its parent.
        ClickRow("Credits");
        UnityHost.RunSeconds(0.5f);
        var credits = Find<CreditsController>();
        Assert.False(Get<GameObject>(Area, "parentsAreaParentObject").activeSelf);
        Assert.Equal(0, credits.transform.GetSiblingIndex());
        string text = Get<TextMeshProUGUI>(credits, "scrollContent").text;
        // The credits are rich text: a coloured title, the localized director heading at size 75
        // and a sprite tag.
        Assert.StartsWith("<color=#1E1E1E><size=105>Hello Music</size></color>", text);
        Assert.Contains("<size=75>" + Language.Get("credits-director") + "</size>", text);
        Assert.Contains("<sprite=\"Cyrolia Sprite Asset\" name=Cyrolia>", text);

        var scroller = credits.GetComponentInChildren<CreditsScroller>();
        // The scroll falls from 1 at a steady 100/1500 per second: after 3 s that is 0.2, so the
        // position should be near 0.8.
        UnityHost.RunSeconds(3f);
        Near(1f - 3f * 100f / 1500f, scroller.verticalNormalizedPosition, 0.03f);

        // Back destroys the credits, which Unity's == null reports for a destroyed object, and the
        // area returns fully visible.
        BackButton.onClick.Invoke();
        UnityHost.RunSeconds(0.5f);
        Assert.True(credits == null);
        Assert.True(Get<GameObject>(Area, "parentsAreaParentObject").activeSelf);
        Assert.Equal(1f, Get<CanvasGroup>(Area, "parentsAreaCanvasGroup").alpha, 2);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void H9_ADragHoldsTheCredits_TheEndOfTheScrollLeavesThemByItself()
    {
        ToParentsArea();
        PassTheGate();
        ClickRow("Credits");
        UnityHost.RunSeconds(1f);
        var scroller = Find<CreditsScroller>();

        // While the pointer is held down after a drag the automatic scroll stops, and the position
        // stays the same to three decimal places for a second; releasing the pointer lets it run
        // on.
        UnityHost.PointerDown(scroller.gameObject);
        UnityHost.PointerMove(new Vector2(0, 20));
        float held = scroller.verticalNormalizedPosition;
        UnityHost.RunSeconds(1f);
        Assert.Equal(held, scroller.verticalNormalizedPosition, 3);
        UnityHost.PointerUp(scroller.gameObject);

        // Reaching the end closes the credits without Back, within 20 s, and brings the area back.
        Assert.True(UnityHost.RunUntil(() => Find<CreditsController>() == null, 20f));
        Assert.True(Get<GameObject>(Area, "parentsAreaParentObject").activeSelf);
    }

    // ---- H7 custom songs ----

    [Fact]
    public void H7_AParentGivesSolASongOfTheirOwn_HearsItsStart_AndCanGoBackToTheOriginal()
    {
        // Opening the songs window hides the area's content group; Sol's row starts with the
        // localized word for original and with no reset button.
        string song = SongFile("Sol Song");
        ToParentsArea();
        PassTheGate();
        ClickRow("Custom Songs");
        Assert.Equal(1f, GameObject.Find("Parents Area/Custom Songs").GetComponent<CanvasGroup>().alpha);
        Assert.Equal(0f, Get<CanvasGroup>(Area, "parentsAreaCanvasGroup").alpha);
        var row = SongRow(MujiType.Sol);
        Assert.Equal(Language.Get("original"), row.transform.Find("Path").GetComponent<TextMeshProUGUI>().text);
        Assert.False(row.transform.Find("Reset").gameObject.activeSelf);

        // Select opens the file browser and ChooseFile confirms the song. The browser closes, the
        // previewer plays the file, the row shows the full path and the reset button appears.
        ClickIn(row, "Select");
        UnityHost.RunSeconds(0.3f);
        ChooseFile(song);
        Assert.Null(Find<FileBrowserDialog>());
        var preview = Find<SongPreviewer>().GetComponent<AudioSource>();
        Assert.True(preview.isPlaying);
        Assert.Equal("Sol Song", preview.clip.name);
        Assert.Equal(song, row.transform.Find("Path").GetComponent<TextMeshProUGUI>().text);
        Assert.True(row.transform.Find("Reset").gameObject.activeSelf);
        // The 2 s song has ended after 3 s; reloading from disk shows the path was saved.
        UnityHost.RunSeconds(3f);
        Assert.False(preview.isPlaying);
        UserSettings.Load(UserSettings.DEFAULT_USER_NAME);
        Assert.Equal(song, UserSettings.Active.GetCustomSongPathForMuji(MujiType.Sol));

        // Reset brings back the original label and removes the saved path, which reads back as
        // null.
        ClickIn(row, "Reset");
        Assert.Equal(Language.Get("original"), row.transform.Find("Path").GetComponent<TextMeshProUGUI>().text);
        UserSettings.Load(UserSettings.DEFAULT_USER_NAME);
        Assert.Null(UserSettings.Active.GetCustomSongPathForMuji(MujiType.Sol));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void H7_AFileThatIsNoSoundIsRefusedAndTheBrowserStays_ASongWhoseFileIsGoneIsForgotten()
    {
        // A .wav holding text, plus a saved path to a missing file; by the time the gate is
        // passed, Si's missing path has been dropped.
        string notes = Path.Combine(UnityHost.DataFolder, "notes.wav");
        File.WriteAllText(notes, "not a sound");
        ToParentsArea(settings => settings.SetCustomSongPathForMuji(MujiType.Si, Path.Combine(UnityHost.DataFolder, "gone.wav")));
        PassTheGate();
        Assert.Null(UserSettings.Active.GetCustomSongPathForMuji(MujiType.Si));

        ClickRow("Custom Songs");
        var row = SongRow(MujiType.La);
        ClickIn(row, "Select");
        UnityHost.RunSeconds(0.3f);
        // The text file is refused: the browser stays open, La's row still says original, nothing
        // is saved and the previewer is silent.
        ChooseFile(notes);
        Assert.NotNull(Find<FileBrowserDialog>());
        Assert.Equal(Language.Get("original"), row.transform.Find("Path").GetComponent<TextMeshProUGUI>().text);
        Assert.Null(UserSettings.Active.GetCustomSongPathForMuji(MujiType.La));
        Assert.False(Find<SongPreviewer>().GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void H7_BackClosesTheSongsWindowFirst_ThenLeavesTheParentsArea()
    {
        ToParentsArea();
        PassTheGate();
        ClickRow("Custom Songs");
        // With the window open, Back only closes it, restoring the area and staying in the scene;
        // a second Back leaves for Game.
        BackButton.onClick.Invoke();
        Assert.Equal(0f, GameObject.Find("Parents Area/Custom Songs").GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1f, Get<CanvasGroup>(Area, "parentsAreaCanvasGroup").alpha);
        Assert.Equal("Parents Area", UnityHost.ActiveScene);

        BackButton.onClick.Invoke();
        Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "Game", 2f));
    }
}
