/*
 * Drives the Muji app's shared UI and services through the test host. Each test boots the app,
 * opens a dialog or builds a component, and acts through Click, PressKey and the pointer calls. It
 * then advances frames or seconds so that fades, coroutines and web requests finish before it
 * asserts. The helpers find dialog children by hierarchy path, so renaming a prefab child breaks
 * these lookups. Many components are added to an inactive object, given their fields through Set,
 * and then activated, so their OnEnable sees the fields already filled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The support layer (B1-B15): the Muji app's start makes [Application] (licence data, sounds,
/// screen, the back and exit buttons) and the Scene Transitioner; dialogs open through their
/// Create, and the test acts as the user. The licence stays unbought: a licence server stand-in on
/// this machine refuses every key.
/// </summary>
public class SupportLayerTests : HostTest
{
    /// <summary>
    /// This is where the licence data lives. Tests compare its bytes to show that nothing was
    /// stored, or overwrite it to exercise loading.
    /// </summary>
    static string UserdataPath => Path.Combine(UnityHost.DataFolder, "Internal", "userdata");

    /// <summary>Starts the Muji app as the player does (its licence server stand-in too), up to its first scene, with the user's settings.</summary>
    static void BootMuji()
    {
        // The server is started before the boot so that every licence request the app makes is
        // recorded in LicenceServer.Requests.
        LicenceServer.Start();
        UnityHost.Boot(typeof(InitialSetup).Assembly, "InitialSetup", () => new GameObject("InitialSetup").AddComponent<InitialSetup>());
        // Two frames let InitialSetup finish its start before the user settings are initialized.
        // The later asserts read UserSettings.Active.
        UnityHost.RunFrames(2);
        UserSettings.Initialize();
    }

    /// <summary>
    /// Takes a slash-separated child path such as "Confirm Button/Check". A missing child makes
    /// transform.Find return null, and the .gameObject access then throws, so a renamed child fails
    /// the test at once.
    /// </summary>
    static GameObject Find(Component dialog, string path) => dialog.transform.Find(path).gameObject;

    static string TextOf(Component dialog, string path) => dialog.transform.Find(path).GetComponent<TextMeshProUGUI>().text;

    /// <summary>
    /// Single throws unless exactly one live object of the type exists, so this call also asserts
    /// that no duplicate dialog was opened.
    /// </summary>
    static T Only<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>().Single();

    /// <summary>The parental gate answered as an adult does: the shapes pressed in the order it names.</summary>
    static void AnswerGate(ChildProofSystemDialog gate, bool right = true)
    {
        // The gate names its order as comma-separated shapes, for example "star, square". Each
        // name is trimmed and its first letter capitalised to match a child under Figures, so
        // "star" clicks Figures/Star.
        var shapes = TextOf(gate, "Sequence").Split(',').Select(s => s.Trim()).ToList();
        // Only the first shape is swapped: star becomes square, and anything else becomes star.
        // The swapped name therefore always differs from the one the gate asked for.
        if (!right) shapes[0] = shapes[0] == "star" ? "square" : "star";
        foreach (var shape in shapes)
            UnityHost.Click(Find(gate, "Figures/" + char.ToUpper(shape[0]) + shape.Substring(1)));
    }

    /// <summary>Points the app's licence check (an [Application] setting) elsewhere.</summary>
    static void PointLicenceCheckAt(string url) => Set(Only<ProtectedData>(), "webserverCheckURL", url);

    /// <summary>
    /// Two frames pass before typing so the dialog's input fields exist. The caller still has to
    /// press Confirm itself.
    /// </summary>
    static InsertLicenseDialog TypeLicence(string id, string key)
    {
        var dialog = InsertLicenseDialog.Create();
        UnityHost.RunFrames(2);
        Type(Find(dialog, "ID Input"), id);
        Type(Find(dialog, "Key Input"), key);
        return dialog;
    }

    // ---- B1 licence store ----

    [Fact]
    public void B1_TheAppStartsInDemoWithAnObfuscatedLicenceFileThatLoadsBack()
    {
        BootMuji();

        Assert.False(Userdata.HasFullVersion());
        Assert.Equal(10003, Userdata.Instance.AppVersion);
        string saved = File.ReadAllText(UserdataPath);
        // The saved file must not hold the field name LicenseID as plain text.
        Assert.DoesNotContain("LicenseID", saved);
        // Clearing the instance forces Load to read the file back from disk instead of reusing the
        // object in memory.
        Userdata.Instance = null;
        Assert.True(Userdata.Load());
        Assert.Null(Userdata.Instance.LicenseKey);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void B1_ExpiryComesFromTheDate_AndAnUnreadableFileIsReplacedByTheDefault()
    {
        BootMuji();
        // A date one day in the past counts as expired and a date one day ahead does not. Neither
        // date gives the full version, because no key was ever activated.
        Userdata.Instance.LicenseExpirationDate = DateTime.UtcNow.AddDays(-1);
        Assert.True(Userdata.HasLicenseExpired());
        Assert.False(Userdata.HasFullVersion());
        Userdata.Instance.LicenseExpirationDate = DateTime.UtcNow.AddDays(1);
        Assert.False(Userdata.HasLicenseExpired());
        Assert.False(Userdata.HasFullVersion());

        // Initialize logs exactly one error for the unreadable file and falls back to data with no
        // expiry date. Load then succeeds, so the file is readable again.
        File.WriteAllText(UserdataPath, "not the app's file");
        Userdata.Initialize();
        Assert.Null(Userdata.Instance.LicenseExpirationDate);
        Assert.Single(UnityHost.Errors);
        Assert.True(Userdata.Load());
    }

    // ---- B2 licence activation ----

    [Fact]
    public void B2_TheLicenceServerRefusesTheKey_TheDialogSaysSoAndNothingIsStored()
    {
        BootMuji();
        // The file bytes and the request count are taken first. The test can then show that a
        // refusal stores nothing and sends exactly one request.
        byte[] before = File.ReadAllBytes(UserdataPath);
        int sent = LicenceServer.Requests.Count;

        // The ID is typed with spaces around it. The request below carries it trimmed, as
        // UserId=ana.
        var dialog = TypeLicence(" ana ", "ABCD-1234");
        Assert.Equal("Enter your licence key:", TextOf(dialog, "Description"));
        UnityHost.Click(Find(dialog, "Confirm Button"));
        // The connecting status appears on the click itself, before any frame runs.
        Assert.Equal("Connecting...", TextOf(dialog, "Status"));
        // RunUntil reports false if the status still reads connecting after 5 seconds, so a
        // missing answer fails the test instead of hanging it.
        Assert.True(UnityHost.RunUntil(() => TextOf(dialog, "Status") != "Connecting...", 5f));

        Assert.Equal("This licence key is not valid.", TextOf(dialog, "Status"));
        Assert.Equal(Color.red, dialog.transform.Find("Status").GetComponent<TextMeshProUGUI>().color);
        Assert.True(Find(dialog, "Confirm Button/Check").GetComponent<Image>().enabled);
        var request = Assert.Single(LicenceServer.Requests.Skip(sent));
        // The query order is fixed: user ID, key, the current language zone, product version and
        // platform. A device ID of exactly ten lowercase hex digits comes last.
        Assert.StartsWith("/license/check?UserId=ana&UserKey=ABCD-1234&LanguageZone=en-GB&ProductVersion=10003&Platform=Windows", request);
        Assert.Matches("DeviceId=[0-9a-f]{10}$", request);
        Assert.Null(Userdata.Instance.LicenseID);
        Assert.False(Userdata.HasFullVersion());
        // Byte-for-byte equality shows that a refused key leaves the licence file untouched.
        Assert.Equal(before, File.ReadAllBytes(UserdataPath));
    }

    [Fact]
    public void B2_NoServer_AnUnreadableAnswer_OrAnEmptyField()
    {
        BootMuji();
        // The check URL is pointed at a local port where no server listens. The request fails, and
        // the status adds the error text after the fixed message.
        PointLicenceCheckAt("http://127.0.0.1:9/");
        var dialog = TypeLicence("ana", "key");
        UnityHost.Click(Find(dialog, "Confirm Button"));
        Assert.True(UnityHost.RunUntil(() => TextOf(dialog, "Status") != "Connecting...", 5f));
        Assert.StartsWith("The licence key could not be checked. Please check your internet connection.\nError: ", TextOf(dialog, "Status"));

        string busy = Path.Combine(UnityHost.DataFolder, "busy.html");
        File.WriteAllText(busy, "<html>busy</html>");
        // A local HTML file reached through a file URI is an answer that is not licence data. This
        // triggers the unreadable-answer message instead of the connection one.
        PointLicenceCheckAt(new Uri(busy).AbsoluteUri);
        UnityHost.Click(Find(dialog, "Confirm Button"));
        Assert.True(UnityHost.RunUntil(() => TextOf(dialog, "Status") != "Connecting...", 5f));
        Assert.Equal("The server's answer could not be read. Please try again later.", TextOf(dialog, "Status"));

        // Three backspaces erase the three-letter key, leaving the key field empty.
        Type(Find(dialog, "Key Input"), "\b\b\b");
        UnityHost.Click(Find(dialog, "ID Input"));
        UnityHost.Step();
        // Tab moves focus from the ID field to the key field.
        UnityHost.PressKey(KeyCode.Tab);
        UnityHost.RunFrames(2);
        Assert.True(dialog.transform.Find("Key Input").GetComponent<TMP_InputField>().isFocused);
        int sent = UnityHost.RequestedUrls.Count;
        UnityHost.Click(Find(dialog, "Confirm Button"));
        UnityHost.RunFrames(3);
        // With the key field empty, Confirm sends no request, so the host's count of requested
        // URLs does not change.
        Assert.Equal(sent, UnityHost.RequestedUrls.Count);
        Assert.Null(Userdata.Instance.LicenseID);
    }

    // ---- B3 unlock flow ----

    [Fact]
    public void B3_GateThenUnlockOffer_UnlockOpensTheKeyDialog_BackReturns_TrialCancels()
    {
        BootMuji();
        int continued = 0, cancelled = 0;
        // The gate comes first. Only a correct answer leads on to the unlock offer.
        UnlockFullVersionChecks.CheckFullVersion(false, true, () => continued++, () => cancelled++);
        UnityHost.RunFrames(2);
        var gate = Only<ChildProofSystemDialog>();
        Assert.Equal("Ask an adult to unlock the full version: press the shapes in this order.", TextOf(gate, "Text"));

        AnswerGate(gate);
        UnityHost.RunSeconds(0.5f);
        // A destroyed Unity object compares equal to null through Unity's overloaded ==, while the
        // C# reference is still set. That is why the test uses == null here rather than
        // Assert.Null.
        Assert.True(gate == null);
        var offer = Only<UnlockFullVersionDialog>();
        Assert.StartsWith("How to unlock ", TextOf(offer, "Title"));
        Assert.Equal("Play the trial version", TextOf(offer, "Trial Button/Text"));
        // This offer shows no purchase or restore option, only unlock and trial.
        Assert.False(Find(offer, "Purchase").activeSelf);
        Assert.False(Find(offer, "Restore Button").activeSelf);

        UnityHost.Click(Find(offer, "Unlock Button"));
        UnityHost.RunFrames(2);
        Assert.NotNull(Only<InsertLicenseDialog>());
        // Back closes only the key dialog. The offer underneath stays open.
        Assert.True(UnityHost.Click(BackButton.gameObject));
        UnityHost.RunSeconds(0.5f);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<InsertLicenseDialog>());
        Assert.True(offer != null);

        UnityHost.Click(Find(offer, "Trial Button"));
        UnityHost.RunSeconds(0.5f);
        // With the first flag false, choosing the trial calls the cancel callback. The next test
        // passes true and sees the continue callback run instead.
        Assert.Equal((0, 1), (continued, cancelled));
        Assert.True(offer == null);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void B3_AWrongSequenceStartsOver_AnExpiredLicenceIsToldFirst_AtTheStartTrialContinues()
    {
        BootMuji();
        // A past expiry date makes the check inform the user in an information dialog before it
        // shows the gate.
        Userdata.Instance.LicenseExpirationDate = new DateTime(2020, 5, 1);
        int continued = 0;
        UnlockFullVersionChecks.CheckFullVersion(true, true, () => continued++);
        UnityHost.RunFrames(2);
        var info = Only<InformationDialog>();
        Assert.Equal("This licence expired on 2020/05/01.", TextOf(info, "Text"));
        UnityHost.Click(Find(info, "Button"));
        UnityHost.RunFrames(2);

        var gate = Only<ChildProofSystemDialog>();
        string sequence = TextOf(gate, "Sequence");
        AnswerGate(gate, right: false);
        UnityHost.RunFrames(2);
        // A wrong answer turns the sequence text this red. About half a second later the gate
        // starts over with the same sequence, and no offer appears.
        Assert.Equal(new Color32(233, 11, 41, 255), (Color32)gate.transform.Find("Sequence").GetComponent<TextMeshProUGUI>().color);
        UnityHost.RunSeconds(0.6f);
        Assert.Equal(sequence, TextOf(gate, "Sequence"));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<UnlockFullVersionDialog>());

        AnswerGate(gate);
        UnityHost.RunFrames(3);
        UnityHost.Click(Find(Only<UnlockFullVersionDialog>(), "Trial Button"));
        // With the first flag true, the trial button runs the continue callback at once, without
        // waiting for the dialog's exit fade.
        Assert.Equal(1, continued);
    }

    [Fact]
    public void B3_FeaturesDialogLeadsThroughTheGate_BackCancelsAndHidesTheButton()
    {
        BootMuji();
        int cancelled = 0;
        var features = FullGameFeaturesDialog.Create(onCancel: () => cancelled++);
        UnityHost.RunFrames(2);
        // Unlock closes the features dialog within half a second and opens the gate, which shows
        // the overlay back button.
        UnityHost.Click(Find(features, "Unlock Button"));
        UnityHost.RunSeconds(0.5f);
        Assert.True(features == null);
        Assert.NotNull(Only<ChildProofSystemDialog>());
        Assert.True(BackButton.gameObject.activeSelf);

        UnityHost.Click(BackButton.gameObject);
        UnityHost.RunSeconds(0.5f);
        // Back on the gate runs the features dialog's cancel callback once, closes the gate and
        // hides the back button again.
        Assert.Equal(1, cancelled);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ChildProofSystemDialog>());
        Assert.False(BackButton.gameObject.activeSelf);
    }

    // ---- B4 dialogs ----

    [Fact]
    public void B4_ConfirmationAsksYesNo_NoCancelsOnceAndTheDialogFadesAway()
    {
        BootMuji();
        int confirmed = 0, cancelled = 0, ended = 0;
        var dialog = ConfirmationDialog.Create("Delete it?", () => confirmed++, () => cancelled++);
        dialog.OnEndAnimationAfterCancel = () => ended++;
        var group = dialog.GetComponent<CanvasGroup>();
        UnityHost.RunFrames(1);
        Assert.Equal(("Delete it?", "Yes", "No"), (TextOf(dialog, "Question"), TextOf(dialog, "Yes Button/Text"), TextOf(dialog, "No Button/Text")));
        UnityHost.RunSeconds(0.2f);
        // After 0.2 seconds the entrance fade has finished.
        Assert.Equal(1f, group.alpha);

        // No is pressed twice and then Yes once. Only the first press counts, so cancel runs once,
        // confirm never runs, and the end-of-cancel callback runs once after the fade.
        UnityHost.Click(Find(dialog, "No Button"));
        UnityHost.Click(Find(dialog, "No Button"));
        UnityHost.Click(Find(dialog, "Yes Button"));
        UnityHost.RunSeconds(0.1f);
        // At 0.1 seconds into the exit fade the alpha is between 0.2 and 0.5. By 0.2 seconds the
        // dialog has been destroyed.
        Assert.InRange(group.alpha, 0.2f, 0.5f);
        UnityHost.RunSeconds(0.1f);
        Assert.True(dialog == null);
        Assert.Equal((0, 1, 1), (confirmed, cancelled, ended));
    }

    [Fact]
    public void B4_ClosingMidEntranceFadesOnlyWhatHadAppeared_HiddenDialogsShowAgain()
    {
        BootMuji();
        var dialog = InformationDialog.Create("Saved.", "Fine");
        UnityHost.RunFrames(1);
        // The dialog is closed 0.05 seconds into its entrance. It fades out only from the alpha it
        // had reached, so it is gone 0.07 seconds later.
        UnityHost.RunSeconds(0.05f);
        UnityHost.Click(Find(dialog, "Button"));
        UnityHost.RunSeconds(0.07f);
        Assert.True(dialog == null);

        int confirmed = 0, ended = 0;
        // With the confirm button hidden, a click on the background confirms. Because
        // fadeOutDialog is false, the dialog stays in place afterwards.
        var tap = InformationDialog.Create("Tap anywhere", onConfirm: () => confirmed++, fadeOutDialog: false, disableConfirmationButton: true);
        tap.OnEndAnimationAfterConfirm = () => ended++;
        UnityHost.RunFrames(2);
        Assert.False(Find(tap, "Button").activeSelf);
        UnityHost.Click(Find(tap, "Background"));
        Assert.Equal(1, confirmed);
        tap.Hide();
        // By 0.3 seconds after Hide the dialog is inactive, and the end-of-confirm callback has
        // run once.
        UnityHost.RunSeconds(0.3f);
        Assert.False(tap.gameObject.activeSelf);
        Assert.Equal(1, ended);
        // Show brings the dialog back at full alpha, and the background confirms again.
        tap.Show();
        UnityHost.RunSeconds(0.3f);
        Assert.Equal(1f, tap.GetComponent<CanvasGroup>().alpha);
        UnityHost.Click(Find(tap, "Background"));
        Assert.Equal(2, confirmed);
    }

    // ---- B5 language dialog ----

    [Fact]
    public void B5_EachLanguageAsksInItsOwnWords_AClickSetsAndLoadsIt()
    {
        BootMuji();
        int confirmed = 0;
        var dialog = LanguageDialog.Create(() => confirmed++);
        UnityHost.RunFrames(2);
        // Before any choice the language is English, with the en-GB zone.
        Assert.Equal((LanguageType.enGB, "en-GB"), (UserSettings.Active.Language, Language.Zone));

        // The prompt appears once per offered language, each in that language, in the same order
        // as the buttons.
        Assert.Equal(new[] { "Choose your language", "Wähle deine Sprache", "Elige tu idioma", "Scegli la tua lingua" },
            dialog.transform.Find("Texts").GetComponentsInChildren<TextMeshProUGUI>().Select(t => t.text));
        var buttons = dialog.transform.Find("Buttons").GetComponentsInChildren<Button>();
        Assert.Equal(new[] { "English (en-GB)", "Deutsch (de-DE)", "Español (es-ES)", "Italiano (it-IT)" },
            buttons.Select(b => b.GetComponentInChildren<TextMeshProUGUI>().text));

        // The third button is Spanish. One click sets the user setting, switches Language.Zone and
        // reloads the strings, so the "yes" key now reads in Spanish.
        UnityHost.Click(buttons[2].gameObject);
        Assert.Equal(1, confirmed);
        Assert.Equal(LanguageType.Spanish, UserSettings.Active.Language);
        Assert.Equal("es-ES", Language.Zone);
        Assert.Equal("Sí", Language.Get("yes"));
    }

    // ---- B6 instrument dialog ----

    [Fact]
    public void B6_OneButtonAnInstrument_AClickSetsItAndTellsTheListeners()
    {
        BootMuji();
        var heard = new List<Instrument>();
        // The listener is added before the dialog exists, so it catches the change event raised by
        // the click.
        Events.AddListener<InstrumentChangeEvent>(e => heard.Add(e.Value));
        int confirmed = 0;
        var dialog = InstrumentDialog.Create("Choose your instrument", () => confirmed++);
        UnityHost.RunFrames(2);

        Assert.Equal("Choose your instrument", TextOf(dialog, "Text"));
        var rows = dialog.transform.Find("Buttons").Cast<Transform>().ToArray();
        Assert.Equal(new[] { "Claves", "Drum", "Handclaps", "Maracas", "Tambourine" }, rows.Select(r => r.Find("Name").GetComponent<TextMeshProUGUI>().text));
        // Each row has a Name label and a Button whose Icon shows that instrument's sprite.
        Assert.Equal("maracas", rows[3].Find("Button/Icon").GetComponent<Image>().sprite.name);

        // The second row is Drum. One click stores it, raises exactly one change event and
        // confirms. The dialog is gone 0.3 seconds later, and no quit is requested.
        UnityHost.Click(rows[1].Find("Button").gameObject);
        Assert.Equal(Instrument.Drum, UserSettings.Active.Instrument);
        Assert.Equal(new[] { Instrument.Drum }, heard);
        Assert.Equal(1, confirmed);
        UnityHost.RunSeconds(0.3f);
        Assert.True(dialog == null);
        Assert.False(UnityHost.QuitRequested);
    }

    [Fact]
    public void B6_ExitQuitsAfterTheDialogCloses_TheBackAndExitCallbacksFollowIt()
    {
        BootMuji();
        var shown = new List<bool>();
        var dialog = InstrumentDialog.Create("?", backButtonAnimationCallback: shown.Add, exitButtonAnimationCallback: shown.Add);
        UnityHost.RunFrames(2);
        // Both callbacks receive true when the dialog shows its back and exit buttons.
        Assert.Equal(new[] { true, true }, shown);

        // Exit sends false to both callbacks at once, but the quit is requested only after the
        // 0.3-second close. The instrument stays Claves.
        UnityHost.Click(Find(dialog, "Exit Button"));
        Assert.Equal(new[] { true, true, false, false }, shown);
        Assert.False(UnityHost.QuitRequested);
        UnityHost.RunSeconds(0.3f);
        Assert.True(UnityHost.QuitRequested);
        Assert.Equal(Instrument.Claves, UserSettings.Active.Instrument);
    }

    // ---- B7 note colours ----

    [Fact]
    public void B7_DemoLocksThreeNotes_CustomPresetLetsANoteTakeANewColour()
    {
        BootMuji();
        var dialog = ChooseInstrumentColorsDialog.Create();
        UnityHost.RunFrames(3);
        // In the trial the colours dialog shows its locked warning.
        Assert.True(Find(dialog, "Locked Warning").activeSelf);
        var display = dialog.GetComponentInChildren<NoteColorsDisplay>();
        var notes = display.transform.Find("Notes").GetComponentsInChildren<Button>();
        Assert.Equal(new[] { "Do", "Re", "Mi", "Fa", "Sol", "La", "Si", "Do" }, notes.Select(b => b.name));
        // The two Do buttons differ in height: the first is 340 and the closing one is 200.
        Assert.Equal(new[] { 340f, 200f }, new[] { notes[0], notes[7] }.Select(b => b.GetComponent<LayoutElement>().preferredHeight));
        Assert.Equal("Re Outline", notes[1].transform.GetChild(0).GetComponent<Image>().sprite.name);
        // Fa, the fourth note, shows a lock sprite. Locked notes are filled with black at alpha
        // 10/255, as Si shows.
        Assert.Equal("lock", notes[3].transform.GetChild(0).GetComponent<Image>().sprite.name);
        Assert.Equal(NoteColors.Colors[1].Main, notes[1].targetGraphic.color);
        Assert.Equal(new Color(0, 0, 0, 10f / 255), notes[6].targetGraphic.color);
        Assert.Equal("Cyrolia", TextOf(display, "Preset/Value"));
        // Under the Cyrolia preset the notes cannot be clicked. Switching to Custom makes a note
        // open the colour picker.
        Assert.False(notes[1].interactable);

        // The presets form a cycle of four. From Cyrolia, Previous gives Custom, three Next
        // presses also reach Custom, and a fourth Next returns to Cyrolia.
        UnityHost.Click(Find(display, "Preset/Previous"));
        Assert.Equal(NoteColorsPreset.Custom, UserSettings.Active.NoteColorsPreset);
        Assert.Equal("Custom", TextOf(display, "Preset/Value"));
        UnityHost.Click(notes[1].gameObject);
        UnityHost.RunFrames(2);
        var change = Only<ChangeCustomColorsDialog>();
        Assert.Equal("Re", TextOf(change, "Note"));
        var colours = change.transform.Find("Colors").GetComponentsInChildren<Button>();
        // The picker offers every NoteColors entry in order. Its sprite preview starts at Re's
        // current colour.
        Assert.Equal(NoteColors.Colors.Select(c => c.Main), colours.Select(b => b.targetGraphic.color));
        Assert.Equal(NoteColors.Colors[1].Main, change.GetComponentInChildren<SpriteRenderer>().color);

        // Picking the tenth colour stores index 9 in Re's slot 1. The note button and the preview
        // both change at once.
        UnityHost.Click(colours[9].gameObject);
        Assert.Equal(9, UserSettings.Active.CustomNoteColorsIndexes[1]);
        Assert.Equal(NoteColors.Colors[9].Main, notes[1].targetGraphic.color);
        Assert.Equal(NoteColors.Colors[9].Main, change.GetComponentInChildren<SpriteRenderer>().color);
        // Back closes the picker and hides the back button the picker had shown.
        UnityHost.Click(BackButton.gameObject);
        UnityHost.RunSeconds(0.5f);
        Assert.True(change == null);
        Assert.False(BackButton.gameObject.activeSelf);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void B7_ALockedNoteSaysSo_PresetsCycleBothWays()
    {
        BootMuji();
        var display = ChooseInstrumentColorsDialog.Create().GetComponentInChildren<NoteColorsDisplay>();
        UnityHost.RunFrames(3);
        var notes = display.transform.Find("Notes").GetComponentsInChildren<Button>();
        UnityHost.Click(Find(display, "Preset/Next"));
        UnityHost.Click(Find(display, "Preset/Next"));
        Assert.Equal("Lanvelio 2", TextOf(display, "Preset/Value"));
        // Under Lanvelio 2, Mi (note index 2) uses colour 0.
        Assert.Equal(NoteColors.Colors[0].Main, notes[2].targetGraphic.color);
        UnityHost.Click(Find(display, "Preset/Next"));
        UnityHost.Click(Find(display, "Preset/Next"));
        Assert.Equal(NoteColorsPreset.Cyrolia, UserSettings.Active.NoteColorsPreset);

        UnityHost.Click(Find(display, "Preset/Previous"));
        // The click listener is invoked directly rather than through a pointer click. A locked
        // note answers with an information dialog and opens no picker.
        notes[3].onClick.Invoke();
        UnityHost.RunFrames(2);
        Assert.Equal("This note is locked in the trial version.", TextOf(Only<InformationDialog>(), "Text"));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<ChangeCustomColorsDialog>());
    }

    // ---- B8 user settings ----

    static string SettingsPath(string user) => Path.Combine(UnityHost.DataFolder, "Users", user, "settings.json");

    [Fact]
    public void B8_CreateLoadSaveDeleteUsers_TheLastUserComesBackNextTime()
    {
        BootMuji();
        var ana = UserSettings.Create("Ana", LanguageType.German);
        // A second user with an existing name is refused with null. The Default user always exists
        // alongside the created one.
        Assert.Null(UserSettings.Create("Ana", LanguageType.English));
        Assert.Equal(new[] { "Ana", "Default" }, UserSettings.GetUsernames().OrderBy(n => n));

        Assert.True(UserSettings.Load("Ana"));
        UserSettings.Active.Instrument = Instrument.Maracas;
        UserSettings.Active.NoteColorsPreset = NoteColorsPreset.Custom;
        // Mi's slot 2 gets colour index 8, as the reload below shows.
        UserSettings.Active.CustomNoteColorsIndexes[2] = 8;
        UserSettings.Active.SetSensitivityForInstrument(0.4f);
        Assert.True(UserSettings.Active.Save());
        // The saved file stores colours as hex text.
        Assert.Contains("\"#AA602EFF\"", File.ReadAllText(SettingsPath("Ana")));

        // Reset is given the data folder, so the saved files are kept. LoadLastUser then finds the
        // user saved last and restores that user's settings and language zone.
        UnityHost.Reset(UnityHost.DataFolder);
        Assert.True(UserSettings.LoadLastUser());
        var loaded = UserSettings.Active;
        Assert.Equal(("Ana", LanguageType.German, Instrument.Maracas, NoteColorsPreset.Custom), (loaded.Name, loaded.Language, loaded.Instrument, loaded.NoteColorsPreset));
        // Only slot 2 changed. The other slots keep their default indexes, and the closing Do
        // reuses colour 0.
        Assert.Equal(new[] { 0, 1, 8, 3, 4, 5, 6, 0 }, loaded.CustomNoteColorsIndexes);
        Assert.Equal(0.4f, loaded.GetSensitivityForInstrument());
        // MujiType.Mi looks up the active user's custom index 8 to get its main colour.
        Assert.Equal(NoteColors.Colors[8].Main, MujiType.Mi.ToMainColor());
        Assert.Equal("de-DE", Language.Zone);

        Assert.True(UserSettings.Delete("Ana"));
        // The second delete returns false because the user is already gone.
        Assert.False(UserSettings.Delete("Ana"));
        Assert.Equal(new[] { "Default" }, UserSettings.GetUsernames());
    }

    [Fact]
    public void B8_AFileWithoutCustomColoursLoadsAndSaves_AnUnreadableOneGivesTheDefaults()
    {
        // This test runs without booting the app. The settings file is written before Initialize
        // reads it.
        Directory.CreateDirectory(Path.GetDirectoryName(SettingsPath("Default")));
        File.WriteAllText(SettingsPath("Default"), "{\"Name\":\"Default\",\"Instrument\":\"Drum\"}");
        Assert.True(UserSettings.Initialize());
        Assert.Equal(Instrument.Drum, UserSettings.Active.Instrument);
        // A file without custom colours gets the default indexes 0 to 6, with 0 again for the
        // closing Do.
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 0 }, UserSettings.Active.CustomNoteColorsIndexes);
        Assert.True(UserSettings.Active.Save());

        File.WriteAllText(SettingsPath("Default"), "{ broken");
        // Given false, Initialize returns false for a broken file, gives default settings and
        // leaves the file's text unchanged. An empty file is handled the same way.
        Assert.False(UserSettings.Initialize(false));
        Assert.Equal(("Default", 1f, VoiceType.Glockenspiel), (UserSettings.Active.Name, UserSettings.Active.EffectsVolume, UserSettings.Active.Voice));
        Assert.Equal("{ broken", File.ReadAllText(SettingsPath("Default")));
        File.WriteAllText(SettingsPath("Default"), "");
        Assert.False(UserSettings.Initialize(false));
        Assert.Equal("Default", UserSettings.Active.Name);
    }

    // ---- B9 file browser ----

    static readonly ExtensionFilter[] SoundFilters = { new ExtensionFilter("Sounds", "wav", ".mp3"), new ExtensionFilter("All files") };

    /// <summary>A folder of songs: a subfolder, two sounds, a text file and a hidden sound.</summary>
    static string SongsFolder()
    {
        string root = Path.Combine(UnityHost.DataFolder, "Songs");
        Directory.CreateDirectory(Path.Combine(root, "Old"));
        // At 3000 bytes the file is about 2.93 KB. Its size shows as 2KB, so the fraction is cut
        // off rather than rounded.
        File.WriteAllBytes(Path.Combine(root, "b.mp3"), new byte[3000]);
        File.WriteAllBytes(Path.Combine(root, "a.wav"), new byte[10]);
        File.WriteAllText(Path.Combine(root, "notes.txt"), "");
        // The dot-named sound is never listed, even under the All files filter.
        File.WriteAllText(Path.Combine(root, ".hidden.wav"), "");
        return root;
    }

    static FileBrowserLine[] Lines(FileBrowserDialog dialog) =>
        dialog.transform.Find("Viewport/Content").GetComponentsInChildren<FileBrowserLine>();

    /// <summary>A drag in the header: its event trigger's press (or begin drag), the pointer moving, the release.</summary>
    static void DragHeader(Vector2 from, Vector2 to, Action press, Action release)
    {
        UnityHost.SetPointer(from);
        press();
        // A Step runs between press, move and release, so the pointer's new position is seen
        // before the drag ends.
        UnityHost.Step();
        UnityHost.SetPointer(to);
        UnityHost.Step();
        release();
    }

    static string[] Names(FileBrowserDialog dialog) => Lines(dialog).Select(l => TextOf(l, "Name")).ToArray();

    [Fact]
    public void B9_ImportListsFoldersAndSoundsAndConfirmsTheChosenFile()
    {
        BootMuji();
        string root = SongsFolder(), chosen = null;
        // The confirm callback gets the chosen path and a done callback. done(true) lets the
        // dialog close.
        var dialog = FileBrowserDialog.Create(false, (path, done) => { chosen = path; done(true); }, startingPath: root, extensionFilters: SoundFilters);
        UnityHost.RunFrames(2);

        Assert.Equal(root, dialog.transform.Find("Path Input").GetComponent<TMP_InputField>().text);
        // The sound filter leaves out notes.txt, and the dot-named file is not listed.
        Assert.Equal(new[] { "Old", "a.wav", "b.mp3" }, Names(dialog));
        // The wav file gets its own icon, while the mp3 gets the generic file icon.
        Assert.Equal(new[] { "Folder", "Wav", "File" }, Lines(dialog).Select(l => l.transform.Find("Icon").GetComponent<Image>().sprite.name));
        Assert.Equal("2KB", TextOf(Lines(dialog)[2], "Size"));
        // A folder line hides its size text.
        Assert.False(Lines(dialog)[0].transform.Find("Size").GetComponent<TextMeshProUGUI>().enabled);

        UnityHost.RunSeconds(0.5f);
        UnityHost.Click(Lines(dialog)[1].gameObject);
        Assert.True(Lines(dialog)[1].IsSelected);
        Assert.Equal("a.wav", dialog.transform.Find("File Name Input").GetComponent<TMP_InputField>().text);
        var separator = dialog.GetComponentInChildren<FileBrowserHeaderSeparator>();
        // Dragging the separator 60 pixels right sets every line's name column to 260. Refiltering
        // below rebuilds the list but keeps that width.
        DragHeader(new Vector2(500, 500), new Vector2(560, 510), () => separator.OnPointerDown(null), () => separator.OnPointerUp(null));
        Assert.All(Lines(dialog), l => Assert.Equal(260f, l.transform.Find("Name").GetComponent<LayoutElement>().preferredWidth, 2));
        // Option 1 of File Types is All files, which adds notes.txt to make four lines.
        UnityHost.ChooseOption(Find(dialog, "File Types"), 1);
        Assert.Equal(4, Lines(dialog).Length);
        Assert.All(Lines(dialog), l => Assert.Equal(260f, l.transform.Find("Name").GetComponent<LayoutElement>().preferredWidth, 2));

        // Confirm passes the folder joined with the selected name to the callback.
        UnityHost.Click(Find(dialog, "Confirm Button"));
        Assert.Equal(Path.Combine(root, "a.wav"), chosen);
        UnityHost.RunSeconds(0.3f);
        Assert.True(dialog == null);
    }

    [Fact]
    public void B9_KeysBrowseFoldersAndHistory_FiltersAndSortChangeTheList()
    {
        BootMuji();
        string root = SongsFolder();
        int cancelled = 0;
        var dialog = FileBrowserDialog.Create(false, (path, done) => done(true), () => cancelled++, startingPath: root, extensionFilters: SoundFilters);
        var pathInput = dialog.transform.Find("Path Input").GetComponent<TMP_InputField>();
        UnityHost.RunFrames(2);

        // Down arrow selects the first line, and Return opens it because it is a folder. The empty
        // Old folder lists nothing, and Backspace returns to the parent.
        UnityHost.PressKey(KeyCode.DownArrow);
        UnityHost.RunFrames(2);
        Assert.True(Lines(dialog)[0].IsSelected);
        UnityHost.PressKey(KeyCode.Return);
        UnityHost.RunFrames(2);
        Assert.Equal(Path.Combine(root, "Old"), pathInput.text);
        Assert.Empty(Names(dialog));
        UnityHost.PressKey(KeyCode.Backspace);
        UnityHost.RunFrames(2);
        Assert.Equal(root, pathInput.text);
        // Alt+Left steps back through the history to Old, which enables the Forward button.
        UnityHost.HoldKey(KeyCode.LeftAlt);
        UnityHost.PressKey(KeyCode.LeftArrow);
        UnityHost.RunFrames(2);
        UnityHost.ReleaseKey(KeyCode.LeftAlt);
        Assert.Equal(Path.Combine(root, "Old"), pathInput.text);
        Assert.True(Find(dialog, "Forward Button").GetComponent<Button>().interactable);
        UnityHost.Click(Find(dialog, "Forward Button"));
        Assert.Equal(root, pathInput.text);

        Directory.Delete(Path.Combine(root, "Old"));
        // Back toward the now-deleted Old folder leaves the path at the root. Forward then has
        // nothing left, and Back stays enabled.
        UnityHost.Click(Find(dialog, "Back Button"));
        Assert.Equal(root, pathInput.text);
        Assert.False(Find(dialog, "Forward Button").GetComponent<Button>().interactable);
        Assert.True(Find(dialog, "Back Button").GetComponent<Button>().interactable);

        Directory.CreateDirectory(Path.Combine(root, "Zed"));
        // Changing the filter refreshes the list, which now includes the new Zed folder.
        UnityHost.ChooseOption(Find(dialog, "File Types"), 1);
        Assert.Equal(new[] { "Zed", "a.wav", "b.mp3", "notes.txt" }, Names(dialog));
        // The first click on the Name header reverses the order shown above. Size then sorts
        // ascending: the folder, the empty text file, 10 bytes, then 3000 bytes.
        UnityHost.Click(Find(dialog, "Header/Name"));
        Assert.Equal(new[] { "notes.txt", "b.mp3", "a.wav", "Zed" }, Names(dialog));
        UnityHost.Click(Find(dialog, "Header/Size"));
        Assert.Equal(new[] { "Zed", "notes.txt", "a.wav", "b.mp3" }, Names(dialog));

        // Dragging the Size header onto Modified swaps the two columns of every line.
        var size = dialog.transform.Find("Header/Size").GetComponent<FileBrowserHeaderColumn>();
        DragHeader(new Vector2(1160, 540), new Vector2(990, 540), () => size.OnBeginDrag(null), () => size.OnEndDrag(null));
        Assert.Equal(new[] { "Icon", "Name", "Size", "Modified" }, Lines(dialog)[1].Columns.Select(c => c.name));
        Assert.Equal(new[] { "Highlight", "Icon", "Name", "Size", "Modified" }, Lines(dialog)[1].transform.Cast<Transform>().Select(t => t.name));
        // After sorting moves to Size, the Name header hides its sort arrow.
        Assert.False(dialog.transform.Find("Header/Name/Arrow").gameObject.activeSelf);

        File.WriteAllText(Path.Combine(root, "c.wav"), "new");
        // A file created on disk appears without a manual refresh. The loop steps frames with 20
        // ms sleeps, up to about two seconds in all, until the list grows past four.
        for (int i = 0; i < 100 && Names(dialog).Length == 4; i++) { Thread.Sleep(20); UnityHost.Step(); }
        Assert.Contains("c.wav", Names(dialog));

        // Escape cancels: the cancel callback runs once and the dialog closes.
        UnityHost.PressKey(KeyCode.Escape);
        UnityHost.RunSeconds(0.3f);
        Assert.Equal(1, cancelled);
        Assert.True(dialog == null);
    }

    [Fact]
    public void B9_ExportAsksBeforeReplacingAFile_AFailedSaveKeepsTheDialog_SizesStopAtTerabytes()
    {
        BootMuji();
        string root = SongsFolder();
        var saves = new List<string>();
        // done(false) reports a failed save, so the dialog stays open.
        var dialog = FileBrowserDialog.Create(true, (path, done) => { saves.Add(path); done(false); }, startingPath: root, extensionFilters: SoundFilters);
        UnityHost.RunFrames(2);
        var name = dialog.transform.Find("File Name Input").GetComponent<TMP_InputField>();
        Assert.Equal("New file.wav", name.text);

        // Twelve backspaces erase the default "New file.wav" before the name of an existing file
        // is typed.
        Type(name.gameObject, new string('\b', 12) + "a.wav");
        UnityHost.Click(Find(dialog, "Confirm Button"));
        UnityHost.RunFrames(2);
        var ask = Only<ConfirmationDialog>();
        Assert.Equal("\"a.wav\" already exists. Do you want to replace it?", TextOf(ask, "Question"));
        // Nothing is saved until the user agrees to replace the file. Yes then saves once, to the
        // full path.
        Assert.Empty(saves);
        UnityHost.Click(Find(ask, "Yes Button"));
        UnityHost.RunSeconds(0.3f);
        Assert.Equal(new[] { Path.Combine(root, "a.wav") }, saves);
        Assert.True(dialog != null && dialog.gameObject.activeSelf);
        string deep = Path.Combine(root, "Old", "Deep");
        Directory.CreateDirectory(deep);
        // The method is called as if the user had typed this path and left the field.
        dialog.PathInputEndEdit(deep);
        // Removing Old deletes the folder being shown, along with Deep inside it. The next refresh
        // shows the root again.
        Directory.Delete(Path.Combine(root, "Old"), true);
        UnityHost.ChooseOption(Find(dialog, "File Types"), 1);
        Assert.Equal(root, dialog.transform.Find("Path Input").GetComponent<TMP_InputField>().text);

        // A size keeps its unit up to and including 1024 of it, and units stop at terabytes. So
        // 1024 stays 1024B, 3 shifted left by 30 is 3GB, and 2 shifted left by 50 is 2048TB.
        Assert.Equal("1024B", FileBrowserColumn_Text.BytesToReadableString(1024));
        Assert.Equal("3GB", FileBrowserColumn_Text.BytesToReadableString(3L << 30));
        Assert.Equal("2048TB", FileBrowserColumn_Text.BytesToReadableString(2L << 50));
    }

    // ---- B10 microphone ----

    static MicrophoneManager Microphone() => new GameObject("Microphone").AddComponent<MicrophoneManager>();

    [Fact]
    public void B10_StartsTheMicrophone_UpdatesWhileListening_PauseResumeStop()
    {
        BootMuji();
        // The device reports 8000 to 16000 Hz, and the manager records at 16000, the top of that
        // range.
        UnityHost.SetMicrophoneCaps(8000, 16000);
        var mic = Microphone();
        int started = 0, updates = 0;
        mic.OnUpdate += () => updates++;
        // The device name is null here, meaning the default device. The error callback throws, so
        // any start error fails the test.
        mic.StartListening(null, () => started++, e => throw new Exception(e.ToString()));
        UnityHost.RunFrames(8);

        Assert.Equal(1, started);
        Assert.True(mic.IsListening);
        Assert.True(mic.AudioSource.isPlaying);
        Assert.Equal(16000, mic.InputSampleRate);
        Assert.True(UnityEngine.Microphone.IsRecording(null));
        // OnUpdate fires once per frame while listening. The eight frames include the start-up, so
        // only one or two updates are counted.
        Assert.InRange(updates, 1, 2);

        mic.PauseListening();
        UnityHost.RunFrames(3);
        // Paused frames add no updates. Three resumed frames add three, taking the count from 1–2
        // to 4–5.
        Assert.InRange(updates, 1, 2);
        mic.ResumeListening();
        UnityHost.RunFrames(3);
        Assert.InRange(updates, 4, 5);
        mic.StopListening();
        Assert.False(UnityEngine.Microphone.IsRecording(null));
        Assert.False(mic.AudioSource.isPlaying);
    }

    [Fact]
    public void B10_NoMicrophoneOffersARetry_ATimeoutStopsTheMicrophoneAndGivingUpIsTold()
    {
        BootMuji();
        UnityHost.MicrophoneDevices = new string[0];
        var mic = Microphone();
        // A 0.3-second start timeout keeps the wait short.
        Set(mic, "microphoneStartTimeout", 0.3f);
        int started = 0;
        var errors = new List<MicrophoneManager.StartListeningError>();
        // With no devices present, the manager asks whether to retry instead of failing at once.
        mic.StartListening("USB Mic", () => started++, errors.Add);
        UnityHost.RunFrames(2);
        var ask = Only<ConfirmationDialog>();
        Assert.Equal("No microphone was found.\n\nDo you want to try again?", TextOf(ask, "Question"));

        UnityHost.MicrophoneDevices = new[] { "Built-in", "USB Mic" };
        // The named device now exists, but MicrophoneAnswers set to false means it never starts
        // answering.
        UnityHost.MicrophoneAnswers = false;
        var clock = System.Diagnostics.Stopwatch.StartNew();
        UnityHost.Click(Find(ask, "Yes Button"));
        UnityHost.RunFrames(8); // the default wait holds the frame until the timeout, in real time
        Assert.True(clock.Elapsed.TotalSeconds >= 0.3);
        // After the timeout the named device is no longer recording, and the start callback never
        // ran. A second question reports the timeout.
        Assert.False(UnityEngine.Microphone.IsRecording("USB Mic"));
        Assert.Equal(0, started);
        ask = Only<ConfirmationDialog>();
        Assert.StartsWith("The microphone did not answer in time.", TextOf(ask, "Question"));
        // Answering No reports ErrorTimeout exactly once and leaves the manager uninitialized.
        UnityHost.Click(Find(ask, "No Button"));
        Assert.Equal(new[] { MicrophoneManager.StartListeningError.ErrorTimeout }, errors);
        Assert.False(mic.IsInitialized);
    }

    // ---- B11 sounds ----

    static AudioSource[] Sources => GameObject.Find("[Application]").GetComponents<AudioSource>();

    [Fact]
    public void B11_AButtonSoundsAtTheEffectsVolume_ADisabledOneIsSilent_StopLeavesItPlaying()
    {
        BootMuji();
        UserSettings.Active.EffectsVolume = 0.5f;
        var click = UnityHost.CreateToneClip(440, 1);
        // Press and release sounds are null, so only the click sound can play.
        var button = Ui("Play", null, typeof(Image), typeof(Button), typeof(ButtonEventSounds));
        var sounds = button.GetComponent<ButtonEventSounds>();
        (sounds.OnClickSound, sounds.OnPressSound, sounds.OnReleaseSound) = (click, null, null);

        UnityHost.Click(button);
        // The click plays on one of [Application]'s audio sources, at the effects volume set
        // above.
        var playing = Sources.Single(s => s.isPlaying);
        Assert.Same(click, playing.clip);
        Assert.Equal(0.5f, playing.volume);
        // StopAllSounds leaves this click playing.
        SoundsPlayer.StopAllSounds();
        Assert.True(playing.isPlaying);

        // After 1.1 seconds the one-second clip has ended. A button that is not interactable then
        // makes no sound at all.
        UnityHost.RunSeconds(1.1f);
        button.GetComponent<Button>().interactable = false;
        UnityHost.Click(button);
        Assert.DoesNotContain(Sources, s => s.isPlaying);
    }

    [Fact]
    public void B11_SoundsByIdLoopFadeAndStop_ThePoolGrows_ZeroVolumePlaysNothing()
    {
        BootMuji();
        var tone = UnityHost.CreateToneClip(220, 0.5f);
        // Five sounds start, and the two tagged music are the ones given true as the last
        // argument. A sixth at volume 0 never plays, so the pool grows to exactly five sources,
        // all playing.
        for (int i = 0; i < 5; i++) SoundsPlayer.PlaySound(tone, 1f, i < 2 ? "music" : null, 1f, 0f, i < 2);
        SoundsPlayer.PlaySound(tone, 0f);
        Assert.Equal(5, Sources.Length);
        Assert.Equal(5, Sources.Count(s => s.isPlaying));

        // Unlooping music lets both sounds end with the half-second clip. The voice sound fades
        // from 1 to 0 over one second, so at 0.6 seconds its volume is about 0.4, and by 1.1
        // seconds it has stopped.
        SoundsPlayer.UnloopSoundsWithId("music");
        SoundsPlayer.PlaySound(tone, 1f, "voice", 1f, 0f, true);
        SoundsPlayer.FadeSoundsWithId("voice", 0f, 1f);
        UnityHost.RunSeconds(0.6f);
        var voice = Sources.Single(s => s.isPlaying);
        Assert.InRange(voice.volume, 0.35f, 0.45f);
        UnityHost.RunSeconds(0.5f);
        Assert.False(voice.isPlaying);

        SoundsPlayer.PlaySound(tone, 1f, "voice", 1f, 0.5f, true);
        // StopSoundsWithId ends this looping sound too.
        SoundsPlayer.StopSoundsWithId("voice");
        UnityHost.RunSeconds(0.6f);
        Assert.DoesNotContain(Sources, s => s.isPlaying);

        // A second fade replaces the first; a fade ends with its sound; a paused sound keeps its source.
        SoundsPlayer.PlaySound(tone, 1f, "voice");
        SoundsPlayer.FadeSoundsWithId("voice", 0f, 2f);
        SoundsPlayer.FadeSoundsWithId("voice", 0f, 2f);
        UnityHost.RunSeconds(0.4f);
        // The two calls leave a single fade. At 0.4 seconds into a two-second fade from 1 to 0,
        // the volume is 1 − 0.4/2 = 0.8.
        Assert.InRange(Sources.Single(s => s.isPlaying).volume, 0.75f, 0.85f);
        UnityHost.RunSeconds(0.2f);
        SoundsPlayer.PlaySound(tone, 1f, "music");
        UnityHost.RunSeconds(0.2f);
        Assert.Equal(1f, Sources.Single(s => s.isPlaying).volume);
        SoundsPlayer.PauseSoundsWithId("music");
        SoundsPlayer.PlaySound(tone, 1f);
        SoundsPlayer.UnPauseSoundsWithId("music");
        // After unpausing, two sounds play: the paused music and the sound started in the
        // meantime.
        Assert.Equal(2, Sources.Count(s => s.isPlaying));
    }

    // ---- B12 scene transitions and overlay buttons ----

    [Fact]
    public void B12_LoadLevelFadesOutLoadsAndFadesIn_TheAppObjectsStay()
    {
        BootMuji();
        UnityHost.RegisterScene("Game", () => new GameObject("Game Controller"));
        var kept = new GameObject("Music");
        // The DontDestroyOnLoad component keeps this object through the scene change.
        kept.AddComponent<DontDestroyOnLoad>();
        var background = GameObject.Find("[Application]").transform.Find("Scene Transitioner/Background").GetComponent<Image>();
        SoundsPlayer.PlaySound(UnityHost.CreateToneClip(440, 3));
        // The app targets 60 frames per second after boot.
        Assert.Equal(60, Application.targetFrameRate);

        // Loading a level stops every sound at once.
        SceneTransitioner.LoadLevel("Game");
        Assert.DoesNotContain(Sources, s => s.isPlaying);
        UnityHost.RunSeconds(0.1f);
        // At 0.1 seconds the covering background's alpha is between 0.5 and 0.8. When the new
        // scene is active it is fully opaque and ignores raycasts. After half a second more it is
        // clear, inactive and takes raycasts again.
        Assert.InRange(background.color.a, 0.5f, 0.8f);
        Assert.True(UnityHost.RunUntil(() => UnityHost.ActiveScene == "Game", 1f));
        Assert.Equal(1f, background.color.a);
        Assert.False(background.raycastTarget);
        UnityHost.RunSeconds(0.5f);
        Assert.Equal(0f, background.color.a);
        Assert.False(background.gameObject.activeInHierarchy);
        Assert.True(background.raycastTarget);
        Assert.NotNull(GameObject.Find("Game Controller"));
        Assert.True(kept != null);
        // The app's event system survives the load together with the other app objects.
        Assert.NotNull(GameObject.Find("[Event System]"));
    }

    [Fact]
    public void B12_ATwoStepLoadWaitsForItsSecondStep_FrameRatesChange()
    {
        BootMuji();
        UnityHost.RegisterScene("Parents Area", () => new GameObject("Parents"));
        // The first step only fades and waits. The scene is not loaded until
        // CompleteLoadLevelAsync is called.
        SceneTransitioner.StartLoadLevelAsync("Parents Area");
        UnityHost.RunSeconds(0.5f);
        Assert.DoesNotContain("Parents Area", UnityHost.ScenesLoaded);
        SceneTransitioner.CompleteLoadLevelAsync(0.1f, 0.1f);
        UnityHost.RunSeconds(0.4f);
        Assert.Equal("Parents Area", UnityHost.ScenesLoaded.Last());
        // No scene with an empty name is loaded along the way.
        Assert.DoesNotContain("", UnityHost.ScenesLoaded);

        // Battery mode sets 30 frames per second. Full throttle sets -1, which is Unity's value
        // for the platform default.
        FramerateManager.BatteryMode();
        Assert.Equal(30, Application.targetFrameRate);
        FramerateManager.FullThrottleMode();
        Assert.Equal(-1, Application.targetFrameRate);
    }

    [Fact]
    public void B12_BackAndExitButtonsShowRunTheLatestCallbackAndHide()
    {
        BootMuji();
        var calls = new List<string>();
        var exit = GameObject.Find("[Application]").transform.Find("Anchoring Panel/Exit Button").gameObject;
        // Only the latest back callback runs, because the second call replaced the first.
        AnchoringPanelController.ShowBackButton(() => calls.Add("first"));
        AnchoringPanelController.ShowBackButton(() => calls.Add("back"));
        AnchoringPanelController.ShowExitButton(() => calls.Add("exit"));
        UnityHost.RunSeconds(0.2f);
        Assert.Equal(1f, BackButton.targetGraphic.color.a);
        UnityHost.Click(BackButton.gameObject);
        UnityHost.Click(exit);
        Assert.Equal(new[] { "back", "exit" }, calls);
        Assert.NotNull(AnchoringPanelController.GetBackButtonCallback());

        AnchoringPanelController.HideBackButton();
        // HideBackButton clears the stored callback at once. After its fade it deactivates the
        // button, and the exit button is left as it was.
        Assert.Null(AnchoringPanelController.GetBackButtonCallback());
        UnityHost.RunSeconds(0.2f);
        Assert.False(BackButton.gameObject.activeSelf);
        Assert.True(exit.activeSelf);
        // Show, hide and show again in the same frame ends with the button shown, because the last
        // call wins.
        AnchoringPanelController.ShowBackButton(() => calls.Add("again"));
        AnchoringPanelController.HideBackButton();
        AnchoringPanelController.ShowBackButton(() => calls.Add("again"));
        UnityHost.RunSeconds(0.2f);
        Assert.True(BackButton.gameObject.activeSelf);
    }

    // ---- B13 screen adaptation and tooltips ----

    [Fact]
    public void B13_AScreenOfAnotherShapeRescalesTheUiAndTheCamera()
    {
        BootMuji();
        var orientations = new List<ScreenOrientation>();
        Events.AddListener<ScreenOrientationChangeEvent>(e => orientations.Add(e.Orientation));
        Assert.True(ScreenChangesDispatcher.IsOrientationLandscape());
        // The two scaler components set the canvas reference resolution and the camera's
        // orthographic size from the screen's shape, once a frame has run.
        var canvas = Ui("Canvas", null, typeof(Canvas), typeof(CanvasScaler), typeof(UIScaler)).GetComponent<CanvasScaler>();
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(SpriteScaler)).GetComponent<Camera>();
        UnityHost.Step();
        // On the starting landscape screen the reference width is about 1609.9 and the camera size
        // is 400.
        Assert.Equal(1609.9f, canvas.referenceResolution.x, 1);
        Assert.Equal(400f, camera.orthographicSize);
        Assert.InRange(ScreenChangesDispatcher.GetUIScaleMultiplier(), 0.7f, 0.8f);

        // A 900 by 1200 portrait screen gives a square 1920 reference and a camera size of 720. It
        // also raises one Portrait event.
        UnityHost.ScreenWidth = 900;
        UnityHost.ScreenHeight = 1200;
        UnityHost.Step();
        Assert.Equal(new Vector2(1920, 1920), canvas.referenceResolution);
        Assert.Equal(720f, camera.orthographicSize);
        Assert.False(ScreenChangesDispatcher.IsOrientationLandscape());
        // At 1300 by 1000 the screen is landscape again, with a camera size near 456 and a
        // LandscapeLeft event.
        UnityHost.ScreenWidth = 1300;
        UnityHost.ScreenHeight = 1000;
        UnityHost.Step();
        Assert.Equal(456f, camera.orthographicSize, 1);
        Assert.True(ScreenChangesDispatcher.IsOrientationLandscape());
        Assert.Equal(new[] { ScreenOrientation.Portrait, ScreenOrientation.LandscapeLeft }, orientations);
    }

    [Fact]
    public void B13_HoveringShowsTheLocalizedTooltipAfterADelay_LeavingHidesIt()
    {
        BootMuji();
        var canvas = Ui("Canvas", null, typeof(Canvas));
        var button = Ui("Help", canvas.transform, typeof(Image), typeof(Button), typeof(LocalizedTooltip));
        ((RectTransform)button.transform).sizeDelta = new Vector2(200, 100);
        // The translation key "ok" resolves to "OK" in the active English strings.
        button.GetComponent<LocalizedTooltip>().translationPath = "ok";
        UnityHost.SetPointer(new Vector2(5, 5));
        UnityHost.Step();

        UnityHost.PointerEnter(button);
        // At 0.4 seconds after entering, the tooltip is still invisible. By 0.8 seconds its text
        // is set, it is opaque and its camera is active.
        UnityHost.RunSeconds(0.4f);
        var tips = Only<Tooltips>();
        var graphics = tips.transform.Find("Tooltip").GetComponent<CanvasGroup>();
        Assert.Equal(0f, graphics.alpha);
        UnityHost.RunSeconds(0.4f);
        Assert.Equal("OK", TextOf(tips, "Tooltip/Text"));
        Assert.Equal(1f, graphics.alpha);
        Assert.True(Find(tips, "Tooltip Camera").activeSelf);

        // Leaving hides the tooltip within 0.2 seconds and turns its camera off.
        UnityHost.PointerExit(button);
        UnityHost.RunSeconds(0.2f);
        Assert.Equal(0f, graphics.alpha);
        Assert.False(Find(tips, "Tooltip Camera").activeSelf);
    }

    [Fact]
    public void B13_SlidersScrollTheirScrollRect_TooltipsManagerShowsAndHides_PanelsResizeWithTheSlider()
    {
        BootMuji();
        var canvas = Ui("Canvas", null, typeof(Canvas));
        var view = Ui("Scroll View", canvas.transform, typeof(ScrollRect));
        // The scroll view stays inactive while it is wired, so the slider extension's OnEnable
        // sees both sliders.
        view.SetActive(false);
        var scroll = view.GetComponent<ScrollRect>();
        scroll.viewport = (RectTransform)Ui("Viewport", view.transform).transform;
        scroll.content = (RectTransform)Ui("Content", scroll.viewport).transform;
        scroll.viewport.sizeDelta = new Vector2(100, 100);
        scroll.content.sizeDelta = new Vector2(100, 300);
        var extension = view.AddComponent<ScrollRectSliderExtension>();
        extension.VerticalSlider = Ui("Vertical", canvas.transform, typeof(Slider)).GetComponent<Slider>();
        extension.HorizontalSlider = Ui("Horizontal", canvas.transform, typeof(Slider)).GetComponent<Slider>();
        view.SetActive(true);
        UnityHost.Step();
        // The content is taller than the viewport but not wider, so only the vertical slider is
        // shown.
        Assert.True(extension.VerticalSlider.gameObject.activeSelf);
        Assert.False(extension.HorizontalSlider.gameObject.activeSelf);
        // Setting the slider moves the scroll view to the same normalized position.
        extension.VerticalSlider.value = 0.25f;
        Assert.Equal(0.25f, scroll.verticalNormalizedPosition, 3);

        var manager = Ui("Tooltips", canvas.transform);
        manager.SetActive(false);
        var tips = manager.AddComponent<TooltipsManager>();
        var tip = Ui("Tooltip", manager.transform, typeof(CanvasGroup));
        Set(tips, "tooltipRectTransform", tip.transform);
        Set(tips, "tooltipText", Ui("Text", tip.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        Set(tips, "canvas", canvas.GetComponent<Canvas>());
        canvas.GetComponent<Canvas>().worldCamera = new GameObject("UI Camera", typeof(Camera)).GetComponent<Camera>();
        manager.SetActive(true);
        // Show takes a pointer event for its position, along with the text. 0.3 seconds later the
        // tooltip is fully visible.
        TooltipsManager.Show(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(10, 10) }, "Scroll me");
        UnityHost.RunSeconds(0.3f);
        Assert.Equal(("Scroll me", 1f), (tip.GetComponentInChildren<TextMeshProUGUI>().text, tip.GetComponent<CanvasGroup>().alpha));
        TooltipsManager.Hide();
        UnityHost.RunSeconds(0.2f);
        // After Hide, no active object named UI Camera can be found.
        Assert.False(GameObject.Find("UI Camera") != null);

        var panel = Ui("Panel", canvas.transform);
        panel.SetActive(false);
        var events = panel.AddComponent<HorizontalSliderEvents>();
        Set(events, "enabledSize", new Vector2(100, 80));
        Set(events, "disabledSize", new Vector2(100, 100));
        Set(events, "viewport", scroll.viewport);
        Set(events, "background", Ui("Background", canvas.transform).transform);
        panel.SetActive(true);
        // Enabling the panel gives the viewport the enabled size, 100 by 80. Disabling it restores
        // 100 by 100.
        Assert.Equal(new Vector2(100, 80), scroll.viewport.sizeDelta);
        panel.SetActive(false);
        Assert.Equal(new Vector2(100, 100), scroll.viewport.sizeDelta);

        var background = Ui("Background Image", canvas.transform, typeof(Image));
        background.SetActive(false);
        background.AddComponent<BackgroundColorSetter>();
        background.GetComponent<Image>().color = Color.black;
        background.SetActive(true);
        // When the object becomes active, BackgroundColorSetter replaces the image's black with
        // white.
        Assert.Equal(Color.white, background.GetComponent<Image>().color);
    }

    // ---- B14 input widgets ----

    static GameObject KeyButton(Transform panel, Type mapping, List<string> clicks, params KeyCode[] keys)
    {
        var button = Ui(panel.name + " OK", panel, typeof(Image), typeof(Button));
        button.SetActive(false);
        // The mapping is added while the button is inactive, so its key list is set before it is
        // enabled. A click records the panel's name.
        Set(button.AddComponent(mapping), "keys", keys.ToList());
        button.GetComponent<Button>().onClick.AddListener(() => clicks.Add(panel.name));
        button.SetActive(true);
        return button;
    }

    [Fact]
    public void B14_KeysPressTheButtonsOfTheFocusedPanel_NotWhileTyping()
    {
        BootMuji();
        var clicks = new List<string>();
        var back = Ui("Back Panel", null, typeof(FocusableObject));
        KeyButton(back.transform, typeof(KeyboardToButtonMapping), clicks, KeyCode.Return);
        var front = Ui("Front Panel", null, typeof(FocusableObject));
        var okButton = KeyButton(front.transform, typeof(KeyboardToButtonMapping_InputFields), clicks, KeyCode.Return, KeyCode.KeypadEnter);
        var field = Ui("Name", front.transform, typeof(Image), typeof(TMP_InputField));
        Set(okButton.GetComponent<KeyboardToButtonMapping_InputFields>(), "inputFields", new List<TMP_InputField> { field.GetComponent<TMP_InputField>() });
        // This mapping ignores focus depth and answers Space from any object.
        KeyButton(Ui("Anywhere", null).transform, typeof(KeyboardToButtonMappingWithoutFocusDepth), clicks, KeyCode.Space);
        UnityHost.Step();

        // With both panels active, the front panel's button takes the key.
        UnityHost.PressKey(KeyCode.KeypadEnter);
        UnityHost.RunFrames(2);
        Assert.Equal(new[] { "Front Panel" }, clicks);
        // While the input field has focus, Return does not press the button.
        UnityHost.Click(field);
        UnityHost.PressKey(KeyCode.Return);
        UnityHost.RunFrames(2);
        Assert.Single(clicks);

        // Hiding the front panel hands Return to the back panel's button.
        front.SetActive(false);
        UnityHost.PressKey(KeyCode.Return);
        UnityHost.RunFrames(2);
        UnityHost.PressKey(KeyCode.Space);
        UnityHost.RunFrames(2);
        Assert.Equal(new[] { "Front Panel", "Back Panel", "Anywhere" }, clicks);
    }

    [Fact]
    public void B14_ToggleGroupKeepsOneOn_ButtonsScaleOnHoverAndPress_EventsPassOn_ScrollAndDrag()
    {
        BootMuji();
        var canvas = Ui("Canvas", null, typeof(Canvas));
        var group = Ui("Group", canvas.transform, typeof(AwesomeToggleGroup)).GetComponent<AwesomeToggleGroup>();
        var toggles = new[] { "Do", "Re" }.Select(n =>
        {
            var go = Ui(n, group.transform, typeof(Image));
            go.SetActive(false);
            var t = go.AddComponent<AwesomeToggle>();
            Set(t, "_group", group);
            // The toggle's group is set while the object is inactive, so it joins the group when
            // it is enabled.
            go.SetActive(true);
            return t;
        }).ToArray();
        toggles[0].isOn = true;
        var changes = new List<bool>();
        toggles[0].onValueChanged.AddListener(changes.Add);
        // Clicking Re turns Do off. A second click on Re leaves it on, because this group keeps
        // one toggle on.
        UnityHost.Click(toggles[1].gameObject);
        UnityHost.Click(toggles[1].gameObject);
        Assert.Equal((false, true), (toggles[0].isOn, toggles[1].isOn));
        // Do's listener hears only the single change to false.
        Assert.Equal(new[] { false }, changes);
        var other = Ui("Other", canvas.transform, typeof(AwesomeToggleGroup)).GetComponent<AwesomeToggleGroup>();
        // Once Re is moved to a group that allows switching off, clicking Do turns Do on without
        // turning Re off.
        other.allowSwitchOff = true;
        toggles[1].group = other;
        UnityHost.Click(toggles[0].gameObject);
        Assert.Equal((true, true), (toggles[0].isOn, toggles[1].isOn));

        // The note colour button prefab scales to 1.1 on hover and 1.05 while pressed. It returns
        // to 1 after release and exit.
        var button = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Dialogs/Note Color Button"), canvas.transform);
        UnityHost.Step();
        UnityHost.PointerEnter(button);
        UnityHost.RunSeconds(0.2f);
        Assert.Equal(1.1f, button.transform.localScale.x, 3);
        UnityHost.PointerDown(button);
        UnityHost.RunSeconds(0.2f);
        Assert.Equal(1.05f, button.transform.localScale.x, 3);
        UnityHost.PointerUp(button);
        UnityHost.PointerExit(button);
        UnityHost.RunSeconds(0.2f);
        Assert.Equal(1f, button.transform.localScale.x, 3);

        int clicked = 0;
        button.GetComponent<Button>().onClick.AddListener(() => clicked++);
        // The covering image forwards its pointer events to the button, so one click on the cover
        // clicks the button once.
        var cover = Ui("Cover", canvas.transform, typeof(Image), typeof(PointerEventsDispatcher));
        cover.GetComponent<PointerEventsDispatcher>().Target = button;
        UnityHost.Click(cover);
        Assert.Equal(1, clicked);

        var strip = Ui("Strip", canvas.transform, typeof(Image));
        strip.SetActive(false);
        var scroll = strip.AddComponent<ScrollRectWithDragEvents>();
        scroll.viewport = (RectTransform)strip.transform;
        scroll.content = (RectTransform)Ui("Content", strip.transform).transform;
        ((RectTransform)strip.transform).sizeDelta = new Vector2(200, 100);
        scroll.content.sizeDelta = new Vector2(1000, 100);
        // The strip scrolls only horizontally: 1000 wide of content inside a 200-wide strip.
        scroll.vertical = false;
        int drags = 0;
        scroll.OnBeginDragAction = () => drags++;
        scroll.OnEndDragAction = () => drags += 10;
        strip.SetActive(true);
        UnityHost.Step();
        float start = scroll.content.anchoredPosition.x;
        // One scroll-wheel step moves the content left.
        UnityHost.ScrollOn(strip, new Vector2(0, -1));
        Assert.True(scroll.content.anchoredPosition.x < start);
        // A drag calls the begin action once (+1) and the end action once (+10), giving 11.
        UnityHost.Drag(strip, new Vector2(-50, 0));
        Assert.Equal(11, drags);
    }

    // ---- B15 utilities ----

    sealed class SquareCache : CachedLoader<int, int>
    {
        /// <summary>
        /// Counts how often the cache really calls load. The value for each key is its square.
        /// </summary>
        public int Loads;
        protected override int load(int key) { Loads++; return key * key; }
    }

    [Fact]
    public void B15_EventsReachTheirListenersUntilRemoved_APackRemovesItsOwnOnDestroy()
    {
        var heard = new List<string>();
        Action<InstrumentChangeEvent> listener = e => heard.Add("a" + e.Value);
        Events.AddListener(listener);
        var holder = new GameObject("Listener").AddComponent<ButtonScale>();
        // The pack is tied to the holder component. When its object is destroyed, the pack's
        // listeners are removed.
        Events.AddListenersPack(holder).AddListener<InstrumentChangeEvent>(e => heard.Add("b" + e.Value));
        Events.Raise(new InstrumentChangeEvent { Value = Instrument.Drum });
        UnityEngine.Object.Destroy(holder.gameObject);
        // Destroy takes effect at the end of the frame, so a Step is needed before the next Raise.
        UnityHost.Step();
        Events.Raise(new InstrumentChangeEvent { Value = Instrument.Claves });
        Events.RemoveListener(listener);
        Events.Raise(new InstrumentChangeEvent { Value = Instrument.Maracas });
        Assert.Equal(new[] { "aDrum", "bDrum", "aClaves" }, heard);
        // Removing a listener that is no longer registered throws.
        Assert.Throws<Exception>(() => Events.RemoveListener(listener));
        // GetVersionAsString splits 21007 into 2, 10 and 07.
        Assert.Equal(("v1.00.03", "2.10.07"), (Version.AsString, Version.GetVersionAsString(21007)));
    }

    [Fact]
    public void B15_SlicesSortsHistoryCachesScalesAndTheTimeService()
    {
        var list = new List<int> { 9, 1, 2, 3, 4 };
        // GetListSlice(1, 4) covers list items 1 to 3, that is 1, 2 and 3. Removing 2 through the
        // slice also removes it from the list, and the slice shrinks to 1 and 3.
        var slice = list.GetListSlice(1, 4);
        Assert.Equal((3, 1, 3), (slice.Count, slice.IndexOf(2), slice[2]));
        slice.Remove(2);
        Assert.Equal(new[] { 9, 1, 3, 4 }, list);
        Assert.Equal(new[] { 1, 3 }, slice);
        // WrapIndex(-1) on the four remaining items gives the last index, 3.
        Assert.Equal(3, list.WrapIndex(-1));

        var pairs = new List<(int key, string tag)> { (2, "a"), (1, "b"), (2, "c"), (1, "d") };
        // Items with equal keys keep their order: the 1s stay as b then d, and the 2s as a then c.
        pairs.StableInsertionSort((x, y) => x.key.CompareTo(y.key));
        Assert.Equal("bdac", string.Concat(pairs.Select(p => p.tag)));

        var history = new HistoryGeneric<string>();
        history.Add("A"); history.Add("B"); history.Add("C");
        // Back returns the entry before the current one. Adding D after going back drops the
        // forward entry, so later Backs give B and then A.
        Assert.Equal("B", history.Back());
        history.Add("D");
        Assert.False(history.CanGoForward());
        Assert.Equal(("B", "A"), (history.Back(), history.Back()));

        var cache = new SquareCache();
        // The second Load of 3 is served from the cache. Clear forgets it, so the next Load calls
        // load again.
        Assert.Equal((9, 9, 1), (cache.Load(3), cache.Load(3), cache.Loads));
        cache.Clear();
        cache.Load(3);
        Assert.Equal(2, cache.Loads);

        // DiatonicUntil(12) lists major-scale steps in semitones up to and including 12.
        // DiatonicNoteOf(10) is 17: index 10 is one octave (12) plus step 3 of the scale (5).
        Assert.Equal(new[] { 0, 2, 4, 5, 7, 9, 11, 12 }, Scales.DiatonicUntil(12));
        Assert.Equal(17, Scales.DiatonicNoteOf(10));
        // Applying Xor twice with the same key gives the input back.
        Assert.Equal("zebra", StringEncryption.Xor(StringEncryption.Xor("zebra", "k3y"), "k3y"));
        var filled = new int[3];
        filled.Fill(1);
        Assert.Equal(new[] { 1, 1, 1 }, filled);

        UnityHost.RunFrames(3);
        // After frames run, UnityService's frame count and time match Unity's Time values.
        Assert.Equal((Time.frameCount, Time.time), (UnityService.frameCount, UnityService.time));
    }
}
