using System;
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
    static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    static Button ButtonNamed(Component root, string text) =>
        root.GetComponentsInChildren<Button>().First(b => b.GetComponentInChildren<TextMeshProUGUI>()?.text == text);

    static Button BackButton => GameObject.Find("[Application]").transform.Find("Anchoring Panel/Back Button").GetComponent<Button>();

    /// <summary>What an earlier run leaves: the version file and the default user's settings.</summary>
    static void ReturningUser()
    {
        Directory.CreateDirectory(Path.Combine(UnityHost.DataFolder, "Internal"));
        File.WriteAllText(Path.Combine(UnityHost.DataFolder, "Internal", "version.json"), "{\"Value\": 10003}");
        UserSettings.GetDefault().Save();
        UserSettings.Active = null;
    }

    /// <summary>First run up to the unlock offer: English, policy accepted.</summary>
    static void FirstRunToUnlockOffer()
    {
        BootMuji();
        UnityHost.Step();
        ButtonNamed(Find<LanguageDialog>(), "English (en-GB)").onClick.Invoke();
        UnityHost.RunSeconds(0.5f);
        var policy = Find<PrivacyPolicyDialog>();
        policy.GetComponentInChildren<Toggle>().isOn = true;
        policy.transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
        UnityHost.RunSeconds(0.5f);
    }

    static void BootMuji()
    {
        UnityHost.RegisterScene("Intro", BuildIntro);
        UnityHost.Boot(typeof(InitialSetup).Assembly, "InitialSetup", () => new GameObject("InitialSetup").AddComponent<InitialSetup>());
        UnityHost.RunFrames(3);
    }

    static void BuildIntro()
    {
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
        BootMuji();
        UnityHost.Step();

        var language = Find<LanguageDialog>();
        ButtonNamed(language, "Deutsch (de-DE)").onClick.Invoke();
        UnityHost.RunSeconds(0.5f);

        var policy = Find<PrivacyPolicyDialog>();
        var confirm = policy.transform.Find("Confirm").gameObject;
        Assert.False(confirm.activeSelf);
        policy.GetComponentInChildren<Toggle>().isOn = true;
        confirm.GetComponent<Button>().onClick.Invoke();
        UnityHost.RunSeconds(0.5f);

        var unlock = Find<UnlockFullVersionDialog>();
        unlock.transform.Find("Trial/Button").GetComponent<Button>().onClick.Invoke();
        UnityHost.RunSeconds(0.5f);

        var instruments = Find<InstrumentDialog>();
        Assert.Equal(Language.Get("choose-instrument"), instruments.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
        ButtonNamed(instruments, Instrument.Maracas.ToLocalizedName()).onClick.Invoke();
        UnityHost.RunSeconds(1f);
        Assert.True(Microphone.IsRecording(null));
        Assert.Equal(new[] { "InitialSetup", "Intro" }, UnityHost.ScenesLoaded);

        UnityHost.RunSeconds(7.5f);
        Assert.Equal("Game", UnityHost.ScenesLoaded.Last());
        Assert.Equal(LanguageType.German, UserSettings.Active.Language);
        Assert.Equal(Instrument.Maracas, UserSettings.Active.Instrument);
        Assert.False(Userdata.HasFullVersion());
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void H1_ReturningUserSkipsLanguagePolicyAndInstrument_TheDemoOfferStillShows_AndKeysSkipTheLogos()
    {
        ReturningUser();
        BootMuji();
        UnityHost.RunSeconds(0.5f);
        Assert.Null(Find<LanguageDialog>());
        Assert.Null(Find<PrivacyPolicyDialog>());

        Find<UnlockFullVersionDialog>().transform.Find("Trial/Button").GetComponent<Button>().onClick.Invoke();
        UnityHost.RunSeconds(1f);
        Assert.Null(Find<InstrumentDialog>());

        // Three logos of 2 s each: a key jumps to the next logo, a key on the last one ends them.
        for (int i = 0; i < 3; i++)
        {
            UnityHost.PressKey(i == 1 ? KeyCode.Return : KeyCode.Space);
            UnityHost.RunFrames(2);
        }
        UnityHost.RunSeconds(1f);
        Assert.Equal("Game", UnityHost.ScenesLoaded.Last());
    }

    [Fact]
    public void H1_BackOnTheUnlockOfferReopensTheLanguageChoice()
    {
        FirstRunToUnlockOffer();
        Assert.NotNull(Find<UnlockFullVersionDialog>());
        Assert.False(Find<LanguageDialog>() != null);

        BackButton.onClick.Invoke();
        UnityHost.RunSeconds(0.5f);

        Assert.Null(Find<UnlockFullVersionDialog>());
        Assert.True(Find<LanguageDialog>().gameObject.activeSelf);
        Assert.Null(Find<InstrumentDialog>());
    }
}
