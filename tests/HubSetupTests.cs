using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

/// <summary>
/// The hub's first-run setup (W1-W7): each scene is built as the scene holds it (objects inactive,
/// components added, serialized fields set, the inspector's On Click calls added, then activated),
/// and the test acts as the user.
/// </summary>
public class HubSetupTests : HostTest
{
    /// <summary>
    /// Child objects, serialized fields ("avatar" + part) and the paths passed to GameObject.Find
    /// all use these names exactly, so renaming one breaks the lookups.
    /// </summary>
    static readonly string[] Parts = { "Head", "Hair", "Eyes", "Eyebrows", "Mouth", "Hat", "Additions" };

    /// <summary>
    /// Write the file before adding a ProfileHandler, because the handler reads it when it starts.
    /// </summary>
    static void WriteProfile(string json) => File.WriteAllText(ProfilePath, json);

    static Sprite AvatarSprite(string path)
    {
        var sprite = Resources.Load<Sprite>("Avatar Studio/" + path);
        // Fails here on a missing resource. Otherwise a later Assert.Same(null, null) would pass
        // without checking anything.
        Assert.NotNull(sprite);
        return sprite;
    }

    // ---- building what a scene holds ----

    /// <summary>An inactive scene root holding the scene's SceneTransitions and its white overlay.</summary>
    static GameObject SceneRoot(string name, out SceneTransitions transitions, out GameObject overlay)
    {
        // The root stays inactive so that, as with a loaded scene, Awake and OnEnable of added
        // components wait until the fields are set and the root is activated.
        var root = Ui(name, null, typeof(Canvas));
        root.SetActive(false);
        transitions = root.AddComponent<SceneTransitions>();
        overlay = Ui("White Overlay", root.transform, typeof(Image));
        return root;
    }

    static void BuildSetupLanguage()
    {
        var root = SceneRoot("Setup Language", out var transitions, out var overlay);
        var setup = root.AddComponent<SetupLanguage>();
        Set(setup, "SceneTransitions", transitions);
        Set(setup, "whiteOverlay", overlay);
        foreach (var (field, code) in new[] { ("flagEN", "en_gb"), ("flagPT", "pt_pt"), ("flagDE", "de_de") })
        {
            var flag = Ui(field, root.transform, typeof(Image), typeof(Button));
            // Each pass of the loop gets its own code, so each flag calls SetLanguage with its own
            // value.
            flag.GetComponent<Button>().onClick.AddListener(() => setup.SetLanguage(code));
            Set(setup, field, flag.GetComponent<Image>());
        }
        root.SetActive(true);
    }

    static void BuildSetupNameRole()
    {
        var root = SceneRoot("Setup Name Role", out var transitions, out var overlay);
        var setup = root.AddComponent<SetupNameRoleController>();
        Set(setup, "SceneTransitions", transitions);
        Set(setup, "whiteOverlay", overlay);
        Set(setup, "inputName", Ui("Input Name", root.transform, typeof(Image), typeof(TMP_InputField)).GetComponent<TMP_InputField>());
        foreach (var (field, name) in new[] { ("confirmButton", "Confirm"), ("buttonEducator", "Educator"), ("buttonStudent", "Student") })
            Set(setup, field, Ui(name, root.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        root.SetActive(true);
    }

    /// <summary>
    /// The studio: its controller, the big avatar (an Avatar whose part images are children named
    /// after the parts), and an editor a part (element button and arrows under an object named
    /// after the part).
    /// </summary>
    static void BuildAvatarStudio()
    {
        var root = SceneRoot("Avatar Studio", out var transitions, out var overlay);
        var studio = root.AddComponent<AvatarStudioController>();
        Set(studio, "SceneTransitions", transitions);
        Set(studio, "whiteOverlay", overlay);
        // Starts hidden. The studio then chooses which balloon to show, and GameObject.Find
        // returns only active objects.
        var balloonAvatar = Ui("Balloon Avatar", root.transform);
        balloonAvatar.SetActive(false);
        Set(studio, "balloonAvatar", balloonAvatar);
        Set(studio, "balloonGenericFace", Ui("Balloon Generic Face", root.transform));
        Set(studio, "confirmButton", Ui("Confirm", root.transform, typeof(Image), typeof(Button)).GetComponent<Button>());

        // Named "Avatar" directly under the root, so the tests can reach parts as "Avatar
        // Studio/Avatar/<part>".
        var main = Ui("Avatar", root.transform);
        var avatar = main.AddComponent<Avatar>();
        foreach (var part in Parts)
            Set(avatar, "avatar" + part, Ui(part, main.transform, typeof(Image)).GetComponent<Image>());

        var editors = Ui("Editors", root.transform);
        foreach (var part in Parts)
        {
            var editor = Ui(part, editors.transform);
            var element = Ui("Element", editor.transform, typeof(Image), typeof(Button));
            // One editor per part, each on an object named after that part, all pointing at the
            // same big avatar.
            var partEditor = editor.AddComponent<AvatarStudio>();
            Set(partEditor, "mainAvatarObject", main);
            Set(partEditor, "thisElement", element.GetComponent<Image>());
            Set(partEditor, "elementButton", element.GetComponent<Button>());
            Set(partEditor, "arrowNext", Ui("Next", editor.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
            Set(partEditor, "arrowPrev", Ui("Previous", editor.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        }
        root.SetActive(true);
    }

    static void BuildTrailer()
    {
        // The trailer scene has no canvas or overlay, only the transition and its controller.
        var root = new GameObject("Trailer");
        root.SetActive(false);
        root.AddComponent<SceneTransitions>();
        root.AddComponent<TrailerController>();
        root.SetActive(true);
    }

    static void BuildSplash()
    {
        var root = SceneRoot("Splash", out var transitions, out var overlay);
        // A root object outside the scene's canvas. W6 checks that it is still alive and playing
        // after the move to WorldOfMusic.
        var sound = new GameObject("Sound Intro").AddComponent<AudioSource>();
        sound.clip = UnityHost.CreateToneClip(440, 4);
        var splash = root.AddComponent<SplashController>();
        Set(splash, "sceneTransitions", transitions);
        Set(splash, "whiteOverlay", overlay);
        Set(splash, "soundIntro", sound);
        var screenButton = Ui("Screen Button", root.transform, typeof(Image), typeof(Button));
        // Hidden at first. W6 expects it to be missing from GameObject.Find until two seconds have
        // passed.
        screenButton.SetActive(false);
        Set(splash, "screenButton", screenButton.GetComponent<Button>());
        var pressAnywhere = Ui("Press Anywhere", root.transform, typeof(TextMeshProUGUI));
        pressAnywhere.SetActive(false);
        Set(splash, "pressAnywhereText", pressAnywhere.GetComponent<TextMeshProUGUI>());
        root.SetActive(true);
    }

    // ---- W1 profile store ----

    [Fact]
    public void W1_FirstRunWritesADefaultProfileThatSavesAndLoadsBack()
    {
        new GameObject("Profile").AddComponent<ProfileHandler>();
        UnityHost.Step();

        Assert.True(File.Exists(ProfilePath));
        Assert.Equal("NewUser", ProfileHandler.loadedProfileData.Name);
        // A default profile does not count as created. Only confirming in the studio sets this
        // flag (see W4).
        Assert.False(Saved.isProfileCreated);

        ProfileHandler.loadedProfileData.Name = "Ana";
        ProfileHandler.loadedProfileData.Hair = "3/2";
        ProfileHandler.SaveDataToJson();

        // The next start of the app reads the file back.
        UnityHost.Reset(UnityHost.DataFolder);
        Assert.Null(ProfileHandler.loadedProfileData);
        new GameObject("Profile").AddComponent<ProfileHandler>();
        UnityHost.Step();
        Assert.Equal("Ana", ProfileHandler.loadedProfileData.Name);
        Assert.Equal("3/2", ProfileHandler.loadedProfileData.Hair);

        // An older file lacking fields keeps their defaults.
        WriteProfile("{\"Name\":\"Old\",\"userType\":\"Student\"}");
        UnityHost.Reset(UnityHost.DataFolder);
        new GameObject("Profile").AddComponent<ProfileHandler>();
        UnityHost.Step();
        Assert.Equal("Student", ProfileHandler.loadedProfileData.userType);
        Assert.Equal("en_gb", ProfileHandler.loadedProfileData.language);
        Assert.Equal("2000/01/01", ProfileHandler.loadedProfileData.dateLastTimeBannerShowed);
        Assert.True(ProfileHandler.loadedProfileData.soundEffects);
    }

    // ---- W2 language ----

    [Fact]
    public void W2_ChoosingPortugueseLoadsItSavesItAndGoesToNameSetup()
    {
        UnityHost.RegisterScene("Setup Language", BuildSetupLanguage);
        BootHub();
        Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "Setup Language", 2f));
        // Waits past the entry fade (W7 shows it is over by 0.9 s) before acting as the user.
        UnityHost.RunSeconds(1f);

        Assert.True(UnityHost.Click(GameObject.Find("flagPT")));

        // The zone uses the "pt-PT" form, while the profile keeps "pt_pt".
        Assert.Equal("pt-PT", Language.Zone);
        Assert.Equal("Primeiro escreve o teu nome.", Language.Get("name-empty"));
        // The chosen flag switches to its selected sprite and the others to their up sprites.
        Assert.Equal("spritePTselected", GameObject.Find("flagPT").GetComponent<Image>().sprite.name);
        Assert.Equal("spriteENup", GameObject.Find("flagEN").GetComponent<Image>().sprite.name);
        Assert.Equal("pt_pt", Saved.language);
        UnityHost.RunSeconds(1f);
        Assert.Equal("Setup Name Role", UnityHost.ScenesLoaded.Last());
        // Records the scene being left, which is what a later Back returns to.
        Assert.Equal("Setup Language", SceneSave.lastLoadedScene);
    }

    [Fact]
    public void W2_AppLocalizationLoadsTheProfileLanguageOnlyWhenNoneIsLoaded()
    {
        new GameObject("Localization").AddComponent<AppLocalizationController>();
        UnityHost.Step();
        // With no profile loaded, English is the default.
        Assert.Equal("en-GB", Language.Zone);

        UnityHost.Reset(UnityHost.DataFolder);
        WriteProfile("{\"language\":\"de_de\"}");
        new GameObject("Profile").AddComponent<ProfileHandler>();
        UnityHost.Step();
        new GameObject("Localization").AddComponent<AppLocalizationController>();
        UnityHost.Step();
        Assert.Equal("de-DE", Language.Zone);
        Assert.Equal("Willkommen, {0}!", Language.Get("welcome-user"));

        // A language already loaded (the user's choice at setup) stays.
        Language.Load(LanguageZone.PortugueseDefault, true);
        new GameObject("Localization").AddComponent<AppLocalizationController>();
        UnityHost.Step();
        Assert.Equal("pt-PT", Language.Zone);
    }

    // ---- W3 name and role ----

    [Fact]
    public void W3_EmptyNameShowsMessage_NamedStudentGoesToAvatarStudio()
    {
        UnityHost.RegisterScene("Setup Name Role", BuildSetupNameRole);
        SceneManager.LoadScene("Setup Name Role");
        // Two frames let Awake and Start fill in the default name and role.
        UnityHost.RunFrames(2);
        var controller = UnityEngine.Object.FindObjectOfType<SetupNameRoleController>();
        var input = GameObject.Find("Input Name");
        Assert.Equal("NewUser", input.GetComponent<TMP_InputField>().text);
        Assert.True(Get<GameObject>(controller, "checkEducator").activeSelf);
        Assert.Equal("Educator", Saved.userType);

        // Seven backspaces erase "NewUser" (7 characters) and leave the field empty.
        Type(input, new string('\b', 7));
        UnityHost.Click(GameObject.Find("Confirm"));

        // Only the message dialog is instantiated from Resources. The empty name stops the scene
        // change, as the check below confirms.
        Assert.Equal(new[] { "Dialogs/AppMessageDialog" }, UnityHost.Instantiated);
        var message = UnityEngine.Object.FindObjectOfType<AppMessageDialog>();
        Assert.Equal("Please write your name first.", message.transform.Find("Message").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("OK", message.transform.Find("Button/Text").GetComponent<TextMeshProUGUI>().text);
        UnityHost.RunSeconds(1f);
        Assert.Equal("Setup Name Role", UnityHost.ActiveScene);

        // Picking a role moves the check mark to it and clears the other one.
        UnityHost.Click(GameObject.Find("Student"));
        Assert.True(Get<GameObject>(controller, "checkStudent").activeSelf);
        Assert.False(Get<GameObject>(controller, "checkEducator").activeSelf);
        Type(input, "Ana");
        UnityHost.Click(GameObject.Find("Confirm"));

        Assert.Equal("Ana", Saved.Name);
        Assert.Equal("Student", Saved.userType);
        UnityHost.RunSeconds(1f);
        Assert.Equal("Avatar Studio", UnityHost.ScenesLoaded.Last());
    }

    // ---- W4 avatar studio ----

    [Fact]
    public void W4_FirstSetupEditsTheAvatarAndConfirmGoesToTheTrailer()
    {
        UnityHost.RegisterScene("Setup Name Role", BuildSetupNameRole);
        UnityHost.RegisterScene("Avatar Studio", BuildAvatarStudio);
        SceneManager.LoadScene("Setup Name Role");
        UnityHost.RunFrames(2);
        // Clear "NewUser" (7 backspaces), then type the new name.
        Type(GameObject.Find("Input Name"), new string('\b', 7) + "Ana");
        UnityHost.Click(GameObject.Find("Confirm"));
        Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "Avatar Studio", 2f));
        UnityHost.RunFrames(2);

        var studio = UnityEngine.Object.FindObjectOfType<AvatarStudioController>();
        // "Welcome, {0}!" filled with the typed name.
        Assert.Equal("Welcome, Ana!", Get<TextMeshProUGUI>(studio, "baloonTitle").text);
        Assert.Equal("Ana", Get<TextMeshProUGUI>(studio, "userName").text);
        // Coming from setup shows the generic face and keeps the avatar balloon hidden.
        Assert.True(GameObject.Find("Balloon Generic Face") != null);
        Assert.True(GameObject.Find("Balloon Avatar") == null);
        // The editor element uses the Small sprites and the big avatar uses the Big ones. Every
        // part starts at "1/1".
        Assert.Same(AvatarSprite("Small/Head/1/1"), GameObject.Find("Avatar Studio/Editors/Head/Element").GetComponent<Image>().sprite);
        Assert.Same(AvatarSprite("Big/Head/1/1"), GameObject.Find("Avatar Studio/Avatar/Head").GetComponent<Image>().sprite);

        // Expected results are in the tuple below. Mouth is not touched and stays "1/1".
        UnityHost.Click(GameObject.Find("Avatar Studio/Editors/Head/Next"));
        UnityHost.Click(GameObject.Find("Avatar Studio/Editors/Eyes/Previous"));
        UnityHost.Click(GameObject.Find("Avatar Studio/Editors/Hair/Element"));
        UnityHost.Click(GameObject.Find("Avatar Studio/Editors/Hat/Element"));

        Assert.Same(AvatarSprite("Small/Head/1/2"), GameObject.Find("Avatar Studio/Editors/Head/Element").GetComponent<Image>().sprite);
        Assert.Same(AvatarSprite("Big/Head/1/2"), GameObject.Find("Avatar Studio/Avatar/Head").GetComponent<Image>().sprite);
        Assert.Same(AvatarSprite("Big/Hair/2/1"), GameObject.Find("Avatar Studio/Avatar/Hair").GetComponent<Image>().sprite);
        var saved = Saved;
        Assert.Equal(("1/2", "1/2", "2/1", "1/2", "1/1"), (saved.Head, saved.Eyes, saved.Hair, saved.Hat, saved.Mouth));
        Assert.Equal("Create your own pirate!", Get<Text>(GameObject.Find("Avatar Studio/Editors/Head").GetComponent<AvatarStudio>(), "balloonSubtitle").text);

        UnityHost.Click(GameObject.Find("Confirm"));
        // Only Confirm marks the profile as created, and the name typed earlier is kept.
        Assert.True(Saved.isProfileCreated);
        Assert.Equal("Ana", Saved.Name);
        UnityHost.RunSeconds(1f);
        Assert.Equal("Trailer", UnityHost.ScenesLoaded.Last());
    }

    [Fact]
    public void W4_FromTheWorldMapTypesWrapAndConfirmGoesBack()
    {
        // A profile that was already created and is being edited from the map. The test relies on
        // "7/1" being the last hair type, so the next one wraps.
        WriteProfile("{\"Name\":\"Rui\",\"isProfileCreated\":true,\"Head\":\"2/2\",\"Hair\":\"7/1\"}");
        new GameObject("Profile").AddComponent<ProfileHandler>();
        UnityHost.Step();
        // Arriving from WorldOfMusic shows the avatar balloon instead of the generic face, and
        // Confirm returns there.
        SceneSave.lastLoadedScene = "WorldOfMusic";
        UnityHost.RegisterScene("Avatar Studio", BuildAvatarStudio);
        SceneManager.LoadScene("Avatar Studio");
        UnityHost.RunFrames(2);

        Assert.True(GameObject.Find("Balloon Avatar") != null);
        Assert.True(GameObject.Find("Balloon Generic Face") == null);
        Assert.Same(AvatarSprite("Big/Head/2/2"), GameObject.Find("Avatar Studio/Avatar/Head").GetComponent<Image>().sprite);
        var hint = Get<Text>(UnityEngine.Object.FindObjectOfType<AvatarStudioController>(), "textHint");
        Assert.Equal("<AT>Use the arrows to change your pirate.", hint.text);

        // Head "2/2" to "1/2" and Hair "7/1" to "1/1" both wrap to the first type. Two Next clicks
        // on Eyes return to "1/1".
        UnityHost.Click(GameObject.Find("Avatar Studio/Editors/Head/Element"));
        UnityHost.Click(GameObject.Find("Avatar Studio/Editors/Hair/Element"));
        UnityHost.Click(GameObject.Find("Avatar Studio/Editors/Eyes/Next"));
        UnityHost.Click(GameObject.Find("Avatar Studio/Editors/Eyes/Next"));
        Assert.Equal(("1/2", "1/1", "1/1"), (Saved.Head, Saved.Hair, Saved.Eyes));
        // After five seconds the hint moves on to its next text.
        UnityHost.RunSeconds(5f);
        Assert.Equal("<AT>Try different faces, hair and clothes!", hint.text);

        UnityHost.Click(GameObject.Find("Confirm"));
        UnityHost.RunSeconds(1f);
        Assert.Equal("WorldOfMusic", UnityHost.ScenesLoaded.Last());
    }

    [Fact]
    public void W4_AvatarLoadsItsPartsFromTheSizeFolderItsParentNames()
    {
        WriteProfile("{\"Head\":\"2/1\",\"Eyes\":\"4/2\"}");
        // The parent's name picks the size folder: Main uses X-Small, Notification Balloon uses
        // Small, Panel uses Big.
        var avatars = new[] { "Main", "Notification Balloon", "Panel" }.Select(parent =>
        {
            var holder = Ui(parent, null);
            var go = Ui("Avatar", holder.transform);
            go.SetActive(false);
            var avatar = go.AddComponent<Avatar>();
            foreach (var part in Parts)
                Set(avatar, "avatar" + part, Ui(part, go.transform, typeof(Image)).GetComponent<Image>());
            go.SetActive(true);
            return go;
        }).ToArray();
        UnityHost.Step();

        Assert.Same(AvatarSprite("X-Small/Head/2/1"), avatars[0].transform.Find("Head").GetComponent<Image>().sprite);
        Assert.Same(AvatarSprite("Small/Eyes/4/2"), avatars[1].transform.Find("Eyes").GetComponent<Image>().sprite);
        Assert.Same(AvatarSprite("Big/Additions/1/1"), avatars[2].transform.Find("Additions").GetComponent<Image>().sprite);
        // Parts missing from the profile still get a sprite (the "1/1" default), so no image is
        // left empty.
        Assert.All(avatars.SelectMany(a => a.GetComponentsInChildren<Image>()), image => Assert.NotNull(image.sprite));
    }

    // ---- W5 trailer ----

    [Fact]
    public void W5_TrailerPlaysItsClipToTheEndThenGoesToSplash()
    {
        UnityHost.RegisterScene("Trailer", BuildTrailer);
        SceneManager.LoadScene("Trailer");
        UnityHost.RunFrames(3);

        Assert.Equal(new[] { "Dialogs/Video Dialog" }, UnityHost.Instantiated);
        var dialog = UnityEngine.Object.FindObjectOfType<VideoDialog>();
        var player = dialog.GetComponentInChildren<VideoPlayer>();
        // The trailer clip lasts 3.0 s. The timings below depend on this.
        Assert.Equal(3.0, player.clip.length, 3);
        Assert.True(player.isPlaying);
        Assert.Equal("Skip video", dialog.transform.Find("Skip Button/Text").GetComponent<TextMeshProUGUI>().text);

        UnityHost.RunSeconds(1.2f);
        // About 1.8 s are left, and rounding up gives "0:02".
        Assert.Equal("0:02", dialog.transform.Find("Hidden UI/Time Text").GetComponent<TextMeshProUGUI>().text);
        Assert.True(UnityHost.RunUntil(() => UnityHost.ScenesLoaded.Last() == "Splash", 5f));
        // The 3 s clip plus the exit transition puts the scene change between 3.7 s and 4.1 s.
        Assert.InRange(Time.time, 3.7f, 4.1f);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void W5_PauseResumeSeekAndSkip()
    {
        UnityHost.RegisterScene("Trailer", BuildTrailer);
        SceneManager.LoadScene("Trailer");
        UnityHost.RunFrames(3);
        var dialog = UnityEngine.Object.FindObjectOfType<VideoDialog>();
        var player = dialog.GetComponentInChildren<VideoPlayer>();
        var hiddenUi = dialog.transform.Find("Hidden UI").gameObject;
        var timeText = hiddenUi.transform.Find("Time Text").GetComponent<TextMeshProUGUI>();
        UnityHost.RunSeconds(0.5f);

        UnityHost.PressKey(KeyCode.Space);
        UnityHost.Step();
        Assert.True(player.isPaused);
        Assert.True(hiddenUi.activeSelf);
        Assert.True(hiddenUi.transform.Find("Play Button").gameObject.activeSelf);
        double pausedAt = player.time;
        UnityHost.RunSeconds(1f);
        Assert.Equal(pausedAt, player.time);
        // Leaving the app and coming back keeps it paused.
        var focus = typeof(VideoDialog).GetMethod("OnApplicationFocus", BindingFlags.Instance | BindingFlags.NonPublic);
        focus.Invoke(dialog, new object[] { false });
        focus.Invoke(dialog, new object[] { true });
        UnityHost.RunSeconds(0.5f);
        Assert.True(player.isPaused);
        UnityHost.PressKey(KeyCode.P);
        UnityHost.RunSeconds(0.5f);
        Assert.True(player.isPlaying);
        Assert.True(player.time > pausedAt);
        Assert.False(hiddenUi.activeSelf);

        // A click on the video shows the controls; the slider seeks, pausing until it is still.
        UnityHost.Click(dialog.transform.Find("Video Blocker").gameObject);
        Assert.True(hiddenUi.activeSelf);
        UnityHost.PointerDown(hiddenUi.transform.Find("Slider").gameObject);
        // Pressing at the slider's centre seeks to half of 3.0 s, which is 1.5 s. Rounding up the
        // 1.5 s left gives "0:02".
        Assert.Equal(1.5, player.time, 3);
        Assert.Equal("0:02", timeText.text);
        Assert.True(player.isPaused);
        // Dragging far to the left clamps at 0, so the whole 3 s are left and it shows "0:03".
        UnityHost.PointerMove(new Vector2(-2000, 0));
        UnityHost.PointerUp();
        Assert.Equal(0.0, player.time, 3);
        Assert.Equal("0:03", timeText.text);
        // After release it stays paused briefly (still paused at 0.4 s, playing by 0.8 s), then
        // hides the controls.
        UnityHost.RunSeconds(0.4f);
        Assert.True(player.isPaused);
        UnityHost.RunSeconds(0.4f);
        Assert.True(player.isPlaying);
        Assert.False(hiddenUi.activeSelf);

        // Minutes and seconds of what is left, rounded up as a whole.
        var setTimeText = typeof(VideoDialog).GetMethod("SetTimeText", BindingFlags.Instance | BindingFlags.NonPublic);
        // 119.5 rounds up to 120, which is "2:00". 125.3 rounds up to 126, which is "2:06".
        setTimeText.Invoke(dialog, new object[] { 119.5 });
        Assert.Equal("2:00", timeText.text);
        setTimeText.Invoke(dialog, new object[] { 125.3 });
        Assert.Equal("2:06", timeText.text);

        UnityHost.Click(dialog.transform.Find("Skip Button").gameObject);
        UnityHost.RunSeconds(0.9f);
        // Skipping uses the same exit transition and reaches Splash within 0.9 s.
        Assert.Equal("Splash", UnityHost.ScenesLoaded.Last());
        Assert.Empty(UnityHost.Errors);
    }

    // ---- W6 splash screens and goodbye ----

    [Fact]
    public void W6_SplashTakesAClickAfterTwoSecondsAndGoesToTheWorld()
    {
        UnityHost.RegisterScene("Splash", BuildSplash);
        SceneManager.LoadScene("Splash");
        UnityHost.RunFrames(2);
        var sound = GameObject.Find("Sound Intro").GetComponent<AudioSource>();
        Assert.True(sound.isPlaying);
        // The label is found by its name, appVersion. Splash shows "v1.0.0" and the welcome dialog
        // shows "v1.0.0 Beta".
        Assert.Equal("v1.0.0", UnityEngine.Object.FindObjectOfType<SplashController>().GetComponentsInChildren<TextMeshProUGUI>()
            .Single(t => t.name == "appVersion").text);
        Assert.Null(GameObject.Find("Screen Button"));

        UnityHost.RunSeconds(2f);
        Assert.NotNull(GameObject.Find("Press Anywhere"));
        Assert.True(UnityHost.Click(GameObject.Find("Screen Button")));
        UnityHost.RunSeconds(1f);

        Assert.Equal("WorldOfMusic", UnityHost.ScenesLoaded.Last());
        // Unity's == treats a destroyed object as null, so this checks the intro sound survived
        // the scene change and is still playing.
        Assert.True(sound != null && sound.isPlaying);
    }

    [Fact]
    public void W6_AlternativeSplashSendsAnUnfinishedProfileToSetup()
    {
        void BootEdition()
        {
            UnityHost.RegisterScene("JP Splash", () =>
            {
                var root = SceneRoot("JP Splash", out var transitions, out var overlay);
                var splash = root.AddComponent<AlternativeSplashScreen>();
                Set(splash, "SceneTransitions", transitions);
                Set(splash, "whiteOverlay", overlay);
                root.SetActive(true);
            });
            // With this flag set, start goes from AppStartup to the JP Splash scene and then one
            // more scene, so three loads end the wait.
            AppMode.isZalnoRixVersion = true;
            BootHub();
            Assert.True(UnityHost.RunUntil(() => UnityHost.ScenesLoaded.Count == 3, 5f));
        }

        BootEdition();
        // A profile that is not created goes to Setup Name Role, skipping the language step.
        Assert.Equal(new[] { "AppStartup", "JP Splash", "Setup Name Role" }, UnityHost.ScenesLoaded);

        WriteProfile("{\"Name\":\"Ana\",\"isProfileCreated\":true}");
        UnityHost.Reset(UnityHost.DataFolder);
        BootEdition();
        // A created profile goes straight to the world.
        Assert.Equal("WorldOfMusic", UnityHost.ScenesLoaded.Last());
    }

    [Fact]
    public void W6_WelcomeDialogTakesAClickAfterThreeSeconds()
    {
        bool confirmed = false;
        var dialog = WelcomeSplashDialog.Create(() => confirmed = true);
        var button = dialog.transform.Find("Button Dialog").gameObject;
        UnityHost.RunFrames(2);
        Assert.Equal("v1.0.0 Beta", Get<TextMeshProUGUI>(dialog, "appVersion").text);

        // A click before three seconds is ignored and does not confirm.
        UnityHost.Click(button);
        UnityHost.RunSeconds(2.5f);
        Assert.False(confirmed);
        Assert.False(dialog.transform.Find("Press Anywhere Text").gameObject.activeSelf);

        UnityHost.RunSeconds(0.6f);
        Assert.True(dialog.transform.Find("Press Anywhere Text").gameObject.activeSelf);
        UnityHost.Click(button);
        Assert.True(confirmed);
        UnityHost.RunSeconds(0.5f);
        // Unity's == is true for a destroyed object, so this checks the dialog closed itself
        // within 0.5 s after confirming.
        Assert.True(dialog == null);
    }

    [Fact]
    public void W6_GoodbyeQuitsByItselfOrOnXOrAClickAfterFiveSeconds()
    {
        GoodbyeSceneController Goodbye(bool automatic)
        {
            var root = SceneRoot("Goodbye", out var transitions, out var overlay);
            var goodbye = root.AddComponent<GoodbyeSceneController>();
            Set(goodbye, "SceneTransitions", transitions);
            Set(goodbye, "blackOverlay", overlay);
            Set(goodbye, "automaticExit", automatic);
            root.SetActive(true);
            return goodbye;
        }

        // With automaticExit the quit comes on its own at about 3 s: not yet at 2.9 s, done by 3.1
        // s.
        Goodbye(true);
        UnityHost.RunSeconds(2.9f);
        Assert.False(UnityHost.QuitRequested);
        UnityHost.RunSeconds(0.2f);
        Assert.True(UnityHost.QuitRequested);

        UnityHost.Reset();
        Goodbye(false);
        // Pressing X before five seconds is ignored.
        UnityHost.RunSeconds(4f);
        UnityHost.PressKey(KeyCode.X);
        UnityHost.RunFrames(2);
        Assert.False(UnityHost.QuitRequested);
        UnityHost.RunSeconds(1.1f);
        // After five seconds other keys still do nothing. Only X quits.
        UnityHost.PressKey(KeyCode.Y);
        UnityHost.RunFrames(2);
        Assert.False(UnityHost.QuitRequested);
        UnityHost.PressKey(KeyCode.X);
        UnityHost.RunFrames(2);
        Assert.True(UnityHost.QuitRequested);

        UnityHost.Reset();
        Goodbye(false);
        UnityHost.RunSeconds(5.1f);
        // After five seconds a click on any object quits.
        UnityHost.Click(new GameObject("Anywhere"));
        UnityHost.RunFrames(2);
        Assert.True(UnityHost.QuitRequested);
    }

    // ---- W7 scene changes and back ----

    [Fact]
    public void W7_ExitFadesAndRemembersTheSceneSoBackReturnsThere()
    {
        UnityHost.RegisterScene("WorldOfMusic", () =>
        {
            var root = SceneRoot("WorldOfMusic", out var transitions, out var overlay);
            root.SetActive(true);
            // The overlay starts opaque and fades out: about half at 0.4 s, then hidden with alpha
            // 0 by 0.9 s.
            transitions.EnterScene(overlay, false);
            var avatar = Ui("Avatar Button", root.transform, typeof(Image), typeof(Button));
            // A null second argument means no callback. The target scene is named directly.
            avatar.GetComponent<Button>().onClick.AddListener(() => transitions.ExitSceneTo(false, null, overlay, "Options Page"));
        });
        UnityHost.RegisterScene("Options Page", () =>
        {
            var root = SceneRoot("Options Page", out var transitions, out var overlay);
            var back = root.AddComponent<BackButtonController>();
            Set(back, "SceneTransitions", transitions);
            Set(back, "whiteOverlay", overlay);
            Set(back, "backButton", Ui("Back", root.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
            root.SetActive(true);
            transitions.EnterScene(overlay, false);
        });
        SceneManager.LoadScene("WorldOfMusic");
        UnityHost.RunFrames(1);
        var overlayImage = GameObject.Find("White Overlay").GetComponent<Image>();
        UnityHost.RunSeconds(0.4f);
        Assert.InRange(overlayImage.color.a, 0.4f, 0.6f);
        UnityHost.RunSeconds(0.5f);
        Assert.False(overlayImage.gameObject.activeSelf);
        Assert.Equal(0f, overlayImage.color.a);

        UnityHost.Click(GameObject.Find("Avatar Button"));
        // The current scene is recorded at the click, before the fade starts.
        Assert.Equal("WorldOfMusic", SceneSave.lastLoadedScene);
        Assert.True(overlayImage.gameObject.activeSelf);
        // The load happens between 0.7 s and 0.9 s after the click, when the fade-out ends.
        UnityHost.RunSeconds(0.7f);
        Assert.Equal("WorldOfMusic", UnityHost.ActiveScene);
        UnityHost.RunSeconds(0.2f);
        Assert.Equal("Options Page", UnityHost.ActiveScene);

        UnityHost.Click(GameObject.Find("Back"));
        UnityHost.RunSeconds(0.9f);
        Assert.Equal(new[] { "WorldOfMusic", "Options Page", "WorldOfMusic" }, UnityHost.ScenesLoaded);
        // Back also records the scene it leaves, so lastLoadedScene now names Options Page.
        Assert.Equal("Options Page", SceneSave.lastLoadedScene);
    }

    [Fact]
    public void W7_BackWithNoSceneRecordedStays_AndANullSceneGoesToTheWorld()
    {
        var root = SceneRoot("Page", out var transitions, out var overlay);
        var back = root.AddComponent<BackButtonController>();
        Set(back, "SceneTransitions", transitions);
        Set(back, "whiteOverlay", overlay);
        Set(back, "backButton", Ui("Back", root.transform, typeof(Image), typeof(Button)).GetComponent<Button>());
        root.SetActive(true);
        UnityHost.Step();

        // With no scene recorded, Back loads nothing and the page stays.
        UnityHost.Click(GameObject.Find("Back"));
        UnityHost.RunSeconds(1f);
        Assert.Empty(UnityHost.ScenesLoaded);

        // A null target scene sends the user to WorldOfMusic.
        transitions.ExitSceneTo(false, null, overlay, null);
        UnityHost.RunSeconds(1f);
        Assert.Equal(new[] { "WorldOfMusic" }, UnityHost.ScenesLoaded);
    }
}
