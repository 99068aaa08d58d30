/*
 * Exercises the hub's extra tools in a hosted Unity world. Each test boots the WorldOfMusic scene
 * from a profile written to the data folder, then opens a tool through its dialog's Create or
 * builds the sidebar or export objects by hand. It drives the tool with pointer presses, key
 * presses, typed text and a looping tone fed in as microphone input, and moves time forward with
 * UnityHost's frame stepping. The helpers read and write the controllers' private fields by name
 * through Get and Set, so renaming a field breaks these tests even when the tool still works. Most
 * tests end by asserting that no errors were logged.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The hub's extra tools (T1-T8, C5): the menus built as the sidebar holds them, each tool opened
/// through its Create from its prefab, and the user's clicks, keys and microphone input.
/// </summary>
public class ExtraToolsTests : HostTest
{
    /// <summary>
    /// Recorded takes land in this folder because BootWorld writes its path into the profile. Tests
    /// count the files in it to see what a recording or a deletion did.
    /// </summary>
    static string Recordings => Path.Combine(UnityHost.DataFolder, "Recordings");

    /// <summary>The world scene with its profile (recordings under the data folder) loaded.</summary>
    static void BootWorld(string tuner = "Ukulele")
    {
        // showedRecorderWarning starts true so the recorder opens without its info message. The
        // folder test clears the flag on the loaded profile so that it can see that message.
        var profile = new ProfileHandler.ProfileData { recordingsPath = Recordings, tuner = tuner, showedRecorderWarning = true };
        // The profile is written before Boot so that it is already on disk when the ProfileHandler
        // created by the boot callback starts.
        File.WriteAllText(Path.Combine(UnityHost.DataFolder, "Profile.json"), JsonUtility.ToJson(profile));
        UnityHost.Boot(typeof(AppStartup).Assembly, "WorldOfMusic", () => new GameObject("Profile").AddComponent<ProfileHandler>());
        // One frame lets the booted scene's objects run their start-up code before a test touches
        // them.
        UnityHost.Step();
    }

    /// <summary>Opens a tool's dialog and gives its controller once it has started.</summary>
    static T Open<T>(Action create) where T : Component
    {
        // Create only instantiates the dialog. The Step lets the new controller start, and Last
        // takes the newest instance, because a test may have opened more than one dialog of the
        // same type.
        create();
        UnityHost.Step();
        return UnityEngine.Object.FindObjectsOfType<T>().Last();
    }

    /// <summary>
    /// Reads the Button stored in a named controller field, so the tests press the same object the
    /// controller listens to.
    /// </summary>
    static Button Button(object owner, string field) => Get<Button>(owner, field);

    static void Click(object owner, string field) => Press(Button(owner, field).gameObject);

    /// <summary>A click as a hand makes it: down in one frame, up in the next.</summary>
    static void Press(GameObject target)
    {
        // Asserting the pointer-down makes a target the pointer cannot reach fail at once, instead
        // of silently clicking nothing. The Step puts the down and the up in separate frames.
        Assert.True(UnityHost.PointerDown(target));
        UnityHost.Step();
        UnityHost.PointerUp(target);
    }

    // ---- T1 ----

    /// <summary>The sidebar's extra tools panel with its two submenus, as the world scene holds them.</summary>
    static ExtraToolsController BuildExtraTools(out DigitalInstrumentsController instruments, out GameObject lessons)
    {
        // The root stays inactive while the fields are wired. Unity does not wake components on an
        // inactive object, so the controllers' Awake and OnEnable run only at SetActive(true),
        // after every reference is set.
        var root = Ui("Sidebar", null, typeof(Canvas));
        root.SetActive(false);
        var sidebar = root.AddComponent<SidebarController>();
        // The world map's own controller (not these tools') stays asleep.
        var world = Ui("Controller", null);
        // The world controller is handed to the sidebar, but its object is never activated, so the
        // sidebar has a reference to use while the world map itself does nothing.
        world.SetActive(false);
        Set(sidebar, "worldSceneController", world.AddComponent<WorldSceneController>());
        var panel = Ui("Extra Tools", root.transform);
        var tools = panel.AddComponent<ExtraToolsController>();
        var instrumentsWindow = Ui("Digital Instruments Window", root.transform);
        // Both submenus start hidden, which the later asserts rely on when clicks open them.
        instrumentsWindow.SetActive(false);
        instruments = instrumentsWindow.AddComponent<DigitalInstrumentsController>();
        lessons = Ui("Lessons Levels", root.transform);
        lessons.SetActive(false);
        lessons.AddComponent<LessonsLevelsController>();
        // Each tool button is set on both controllers under different names. buttonLessons becomes
        // the sidebar's lessonsLevelsButton, and buttonDigitalInstruments becomes its
        // digitalInstrumentsButton.
        foreach (var (field, name) in new[] { ("buttonDigitalInstruments", "Digital Instruments"), ("buttonLessons", "Lessons") })
        {
            var button = Ui(name, panel.transform, typeof(Image), typeof(Button));
            Set(tools, field, button.GetComponent<Button>());
            Set(sidebar, field == "buttonLessons" ? "lessonsLevelsButton" : "digitalInstrumentsButton", button);
        }
        Set(tools, "digitalInstruments", instrumentsWindow);
        Set(tools, "lessonsLevels", lessons);
        Set(tools, "SidebarController", sidebar);
        Set(sidebar, "sideBarExtraTools", panel);
        Set(sidebar, "digitalInstrumentsWindow", instrumentsWindow);
        Set(sidebar, "lessonsLevels", lessons);
        // Activating the root wakes every controller at once with its references in place, and the
        // Step lets them start.
        root.SetActive(true);
        UnityHost.Step();
        return tools;
    }

    [Fact]
    public void T1_ToolButtonsOpenTheirDialogsAndOneSubmenuAtATime()
    {
        BootWorld();
        var tools = BuildExtraTools(out var instruments, out var lessons);

        // Opening the instruments submenu shows its window and dims its sidebar button to half
        // alpha.
        Click(tools, "buttonDigitalInstruments");
        Assert.True(instruments.gameObject.activeSelf);
        Assert.Equal(0.5f, Button(tools, "buttonDigitalInstruments").GetComponent<Image>().color.a);
        UnityHost.Step();
        // Opens the drum sequencer from inside the instruments submenu, which puts its prefab
        // first in the list checked below.
        Click(instruments, "drumsSequencerButton");
        // Opening lessons closes the instruments submenu and restores that button's full alpha, so
        // the two submenus are not shown together.
        Click(tools, "buttonLessons");
        Assert.False(instruments.gameObject.activeSelf);
        Assert.True(lessons.activeSelf);
        Assert.Equal(1f, Button(tools, "buttonDigitalInstruments").GetComponent<Image>().color.a);
        Click(tools, "buttonMetronome");
        Click(tools, "buttonAudioRecorder");
        Click(tools, "buttonTuner");
        UnityHost.Step();

        // Instantiated holds prefab paths in load order. Paths ending in Microphone are filtered
        // out, so the list holds the four tool dialogs in the order they were clicked.
        Assert.Equal(new[] { "Dialogs/MiniApps/DrumsSequencer", "Dialogs/MiniApps/Metronome", "Dialogs/MiniApps/AudioRecorder", "Dialogs/MiniApps/Tuner Dialog" },
            UnityHost.Instantiated.Where(p => p.StartsWith("Dialogs/MiniApps/") && !p.EndsWith("Microphone")));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void SubmenuBlockersCloseThemAndResetTheSidebarButtons()
    {
        BootWorld();
        var tools = BuildExtraTools(out var instruments, out var lessons);
        Click(tools, "buttonDigitalInstruments");
        UnityHost.Step();
        Click(instruments, "blocker");
        Assert.False(instruments.gameObject.activeSelf);
        // The blocker must clear the controller's open flag and restore the button's alpha, not
        // only hide the window.
        Assert.False(tools.digitalInstrumentsSwitch);
        Assert.Equal(1f, Button(tools, "buttonDigitalInstruments").GetComponent<Image>().color.a);

        Click(tools, "buttonLessons");
        UnityHost.Step();
        Assert.True(tools.isLessonsBarVisible);
        Click(lessons.GetComponent<LessonsLevelsController>(), "blocker");
        Assert.False(lessons.activeSelf);
        Assert.False(tools.isLessonsBarVisible);

        // The panel's own blocker hides the whole extra tools panel.
        Click(tools, "blocker");
        Assert.False(tools.gameObject.activeSelf);
        Assert.Empty(UnityHost.Errors);
    }

    // ---- T2 ----

    static AudioRecorderController OpenRecorder() => Open<AudioRecorderController>(() => AudioRecorderDialog.Create());

    /// <summary>
    /// Rows are found as AudioFileController children of the lister's parentObject, so the count
    /// reflects the list as built rather than the files on disk.
    /// </summary>
    static AudioFileController[] Rows(AudioRecorderController recorder) =>
        Get<GameObject>(Get<AudiofileLister>(recorder, "audiofileLister"), "parentObject").GetComponentsInChildren<AudioFileController>();

    /// <summary>Records a tone for the given time with the Rec button, then waits for the list.</summary>
    static void Record(AudioRecorderController recorder, float seconds)
    {
        // A 5 s, 440 Hz tone, looped, feeds the microphone for a take of any length.
        UnityHost.SetMicrophoneInput(UnityHost.CreateToneClip(440, 5), loop: true);
        Click(recorder, "buttonRec");
        UnityHost.RunSeconds(seconds);
        Click(recorder, "buttonRec");
        // Waiting 1.6 s after stopping gives the recorder time to write the file and rebuild the
        // list before the caller reads the rows.
        UnityHost.RunSeconds(1.6f);
    }

    [Fact]
    public void T2_RecordsTheMicrophoneToAWavThatTheListShowsAndPlays()
    {
        BootWorld();
        var recorder = OpenRecorder();
        UnityHost.SetMicrophoneInput(UnityHost.CreateToneClip(440, 5), loop: true);
        Click(recorder, "buttonRec");
        UnityHost.RunSeconds(2.1f);
        // After 2.1 s the timer shows 00:02. The display shows whole seconds, so the extra tenth
        // is dropped.
        Assert.Equal("00:02", Get<TextMeshProUGUI>(recorder, "audioTimeText").text);
        Click(recorder, "buttonRec");
        UnityHost.RunSeconds(1.6f);

        var file = Assert.Single(Directory.GetFiles(Recordings));
        // A single file named pathSave plus .wav shows that the take was written once, into the
        // recordings folder.
        Assert.Equal(recorder.pathSave + ".wav", file);
        var row = Assert.Single(Rows(recorder));
        Assert.Equal(Path.GetFileName(file), row.textFilename.text);
        // The new row's Base image carries the lister's highlight sprite.
        Assert.Same(Get<Sprite>(Get<AudiofileLister>(recorder, "audiofileLister"), "uiBaseHightlight"), row.transform.Find("Base").GetComponent<Image>().sprite);
        var clip = Get<AudioClip>(row, "audioClip");
        // The saved clip lasts the 2.1 s recorded, give or take at most 0.05 s more.
        Assert.InRange(clip.length, 2.1f, 2.15f);
        var samples = new float[clip.samples];
        clip.GetData(samples, 0);
        // A peak near 0.5 shows that the tone's samples reached the file, not silence.
        Assert.InRange(samples.Max(), 0.49f, 0.51f);

        Click(row, "buttonPlay");
        UnityHost.RunSeconds(1.05f);
        Assert.True(Get<AudioSource>(row, "audioSource").isPlaying);
        // About 1.05 s into a clip of roughly 2.1 s, the progress bar sits near half, between 0.45
        // and 0.52.
        Assert.InRange(Get<Slider>(row, "progressBar").value, 0.45f, 0.52f);
        // Another 1.2 s takes playback to about 2.25 s, past the clip's end, so the row reports it
        // is no longer playing.
        UnityHost.RunSeconds(1.2f);
        Assert.False(row.isThisAudioPlaying);
        Assert.Empty(UnityHost.Errors);

        // A file that gives no clip: its row ignores play, and clicks anywhere throw nothing.
        File.WriteAllText(Path.Combine(Recordings, "broken.wav"), "not audio");
        // Rebuilds the list from disk so that the unreadable file gets a row.
        Get<AudiofileLister>(recorder, "audiofileLister").InstantiateAudioFiles(false);
        UnityHost.RunSeconds(0.2f);
        var broken = Rows(recorder).Single(r => r.textFilename.text == "broken.wav");
        Click(broken, "buttonPlay");
        UnityHost.RunSeconds(0.2f);
        Assert.False(broken.isThisAudioPlaying);
        // Only exceptions are checked here, so other logged errors from reading the bad file do
        // not fail the test.
        Assert.DoesNotContain(UnityHost.Errors, e => e.Type == LogType.Exception);
    }

    [Fact]
    public void RecorderTimerShowsWholeSecondsIntoTheNextMinute()
    {
        BootWorld();
        var recorder = OpenRecorder();
        UnityHost.FrameTime = 0.25f;
        Click(recorder, "buttonRec");
        UnityHost.RunFrames(239);  // 59.75 s
        Assert.Equal("00:59", Text(recorder, "audioTimeText"));
        UnityHost.RunFrames(1);
        // One more 0.25 s frame reaches 60 s, and the display rolls over to 01:00.
        Assert.Equal("01:00", Text(recorder, "audioTimeText"));
    }

    [Fact]
    public void DeletingARecordingAsksFirstThenEmptiesTheList()
    {
        BootWorld();
        var recorder = OpenRecorder();
        // A 0.5 s take gives exactly one row to delete.
        Record(recorder, 0.5f);
        var row = Assert.Single(Rows(recorder));

        Click(row, "buttonDeleteFile");
        UnityHost.Step();
        var confirm = UnityEngine.Object.FindObjectOfType<ConfirmDialog>();
        Assert.Equal("Do you want to delete this recording?", Get<TextMeshProUGUI>(confirm, "messageTextObject").text);
        // Delete first only asks: the confirm dialog appears, and Cancel leaves the file on disk.
        Press(confirm.transform.Find("Cancel Button").gameObject);
        Assert.Single(Directory.GetFiles(Recordings));

        Click(row, "buttonDeleteFile");
        UnityHost.Step();
        // Confirming this time deletes the file, and the 1.2 s wait lets the list rebuild.
        Press(UnityEngine.Object.FindObjectsOfType<ConfirmDialog>().Last().transform.Find("Confirm Button").gameObject);
        UnityHost.RunSeconds(1.2f);
        Assert.Empty(Directory.GetFiles(Recordings));
        Assert.Empty(Rows(recorder));
        // With no rows left, the EmptyList object shows at full scale.
        Assert.Equal(1f, GameObject.Find("EmptyList").transform.localScale.x);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void ChoosingAFolderSavesItAndReopensTheRecorderOnIt()
    {
        BootWorld();
        // Clearing the flag on the loaded profile makes the recorder open with its one-time info
        // message.
        ProfileHandler.loadedProfileData.showedRecorderWarning = false;
        var recorder = OpenRecorder();
        Assert.True(Get<GameObject>(recorder, "infoMessage").activeSelf);
        Click(recorder, "buttonMessageOk");
        Assert.False(Get<GameObject>(recorder, "infoMessage").activeSelf);

        Click(recorder, "buttonSetRecordingFolder");
        // No file dialog answer has been queued yet, so this click leaves the recorder as it is,
        // with still only one instance made.
        Assert.Equal(1, UnityHost.Instantiated.Count(p => p == "Dialogs/MiniApps/AudioRecorder"));

        string other = Path.Combine(UnityHost.DataFolder, "Other");
        // With a folder answered, the recorder shows an open-folder dialog and then instantiates a
        // fresh recorder on the chosen path.
        UnityHost.AnswerFileDialog(other);
        Click(recorder, "buttonSetRecordingFolder");
        UnityHost.RunSeconds(0.5f);
        Assert.Equal(UnityHost.FileDialogKind.OpenFolder, UnityHost.FileDialogsShown.Last().Kind);
        Assert.Equal(2, UnityHost.Instantiated.Count(p => p == "Dialogs/MiniApps/AudioRecorder"));
        // The profile on disk now holds the new folder, and the warning is marked as shown because
        // of the earlier OK.
        var saved = JsonUtility.FromJson<ProfileHandler.ProfileData>(File.ReadAllText(Path.Combine(UnityHost.DataFolder, "Profile.json")));
        Assert.Equal(other, saved.recordingsPath);
        Assert.True(saved.showedRecorderWarning);

        // Single confirms that the reopened recorder is the only one left, and its take goes to
        // the new folder.
        Record(UnityEngine.Object.FindObjectsOfType<AudioRecorderController>().Single(), 0.3f);
        Assert.Single(Directory.GetFiles(other));
        Assert.Empty(UnityHost.Errors);
    }


    // ---- T3 ----

    /// <summary>The scene's camera with its listener, and the export's controller with its inspector-wired buttons.</summary>
    static AudioRecordingController BuildExport(out Button start, out Button stop, out Button export)
    {
        // Adds a listener, as the scene's camera would carry one, since the export records what
        // the app sounds.
        new GameObject("Main Camera").AddComponent<AudioListener>();
        var root = Ui("Export", null, typeof(Canvas));
        var controller = root.AddComponent<AudioRecordingController>();
        start = Ui("Start", root.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        stop = Ui("Stop", root.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        export = Ui("Export", root.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        // The buttons are wired to the three public methods the way the inspector would wire them,
        // so Press drives the same calls.
        start.onClick.AddListener(controller.StartRecording);
        stop.onClick.AddListener(controller.StopRecording);
        export.onClick.AddListener(controller.Export);
        return controller;
    }

    /// <summary>Records what the app sounds for the time (a tone played half a second in, if any), then exports to the path.</summary>
    static byte[] Export(string fileName, float seconds, float tone)
    {
        BuildExport(out var start, out var stop, out var export);
        var source = new GameObject("Tone").AddComponent<AudioSource>();
        // With a tone of 0 the source gets no clip and Play sounds nothing, which gives an
        // all-silent take.
        if (tone > 0) source.clip = UnityHost.CreateToneClip(440, tone, 48000);
        Press(start.gameObject);
        // The tone starts 0.5 s after recording begins. The silence before it is trimmed, so the
        // tone's length sets the exported length.
        UnityHost.RunSeconds(0.5f);
        source.Play();
        UnityHost.RunSeconds(seconds);
        Press(stop.gameObject);
        string path = Path.Combine(UnityHost.DataFolder, fileName);
        // The answer is queued before Export so the save dialog returns this path. Without an
        // answer nothing is written, as the cancelling test shows.
        UnityHost.AnswerFileDialog(path);
        Press(export.gameObject);
        UnityHost.Step();
        // Another extension than mp3 or wav gets ".wav" added.
        return File.ReadAllBytes(path.EndsWith(".mp3") || path.EndsWith(".wav") ? path : path + ".wav");
    }

    /// <summary>
    /// Reads the message from the InformationDialog that the export leaves open.
    /// </summary>
    static string InformationText => Get<TextMeshProUGUI>(UnityEngine.Object.FindObjectOfType<InformationDialog>(), "dialogText").text;

    [Fact]
    public void T3_ExportsTheAppsSoundTrimmedToMp3()
    {
        BootWorld();
        var mp3 = Export("take.mp3", 1.5f, 1f);

        // Frames of 1152 stereo samples at 48 kHz, 160 kbps: 480 bytes each, the flushed tail included.
        Assert.Equal(new byte[] { 0xFF, 0xFB, 0xA4 }, mp3.Take(3));
        // A 1 s tone is 48000 samples. (48000 + 1151) / 1152 rounds up to 42 frames, and 42 × 480
        // gives 20160 bytes.
        Assert.Equal((48000 + 1151) / 1152 * 480, mp3.Length);
        Assert.Equal("The file was exported.", InformationText);
        // Exactly one save dialog was shown, and it offered mp3 and wav.
        var dialog = UnityHost.FileDialogsShown.Single();
        Assert.Equal(UnityHost.FileDialogKind.SaveFile, dialog.Kind);
        Assert.Equal(new[] { "mp3", "wav" }, dialog.Extensions);
        // The listener volume is back at 1 once the export is done.
        Assert.Equal(1f, AudioListener.volume);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void ExportWritesWavAndKeepsAnAllSilentTake()
    {
        BootWorld();
        var wav = Export("take.wav", 1.5f, 1f);
        Assert.Equal("RIFF", System.Text.Encoding.ASCII.GetString(wav, 0, 4));
        // A second of stereo 16-bit, less the tone's first frame (a zero, trimmed with the silence).
        Assert.Equal((48000 - 1) * 2 * 2, BitConverter.ToInt32(wav, 40));

        // Reset clears the host so that each export starts from an empty world.
        UnityHost.Reset();
        BootWorld();
        // An .ogg name is saved as silence.ogg.wav. Its data size of 2 shows the silent take is
        // kept rather than trimmed to nothing.
        wav = Export("silence.ogg", 1f, 0);
        Assert.Equal(2, BitConverter.ToInt32(wav, 40));
        Assert.Equal("The file was exported.", InformationText);

        UnityHost.Reset();
        BootWorld();
        // Silence exported as mp3 still yields one 480-byte frame.
        Assert.Equal(480, Export("silence.mp3", 1f, 0).Length);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void CancellingTheExportWritesNothing()
    {
        BootWorld();
        // No file dialog answer is queued, so the export writes no wav and opens no information
        // dialog.
        BuildExport(out _, out _, out var export);
        Press(export.gameObject);
        UnityHost.Step();
        Assert.Empty(Directory.GetFiles(UnityHost.DataFolder, "*.wav"));
        Assert.Null(UnityEngine.Object.FindObjectOfType<InformationDialog>());
    }

    // ---- T4 ----

    /// <summary>Opens the tuner and lets its microphone start (a few frames).</summary>
    static TunerDialog OpenTuner()
    {
        UnityHost.FrameTime = 0.1f;  // the pitch analysis runs every frame; 10 frames a second keep the test short
        var tuner = TunerDialog.Create();
        // At 0.1 s a frame, these 10 frames give the microphone a second to start.
        UnityHost.RunFrames(10);
        return tuner;
    }

    /// <summary>
    /// Reads the tuner's position in its list of strings, which advances as each string's note is
    /// heard in tune.
    /// </summary>
    static int StringIndex(TunerDialog tuner) => Get<int>(tuner, "currentStringIndex");

    static void Hear(float hz) => UnityHost.SetMicrophoneInput(UnityHost.CreateToneClip(hz, 1), loop: true);

    /// <summary>Plays each string's note into the microphone until the tuner moves to the next.</summary>
    static void TuneStrings(TunerDialog tuner, params float[] hz)
    {
        for (int i = 0; i < hz.Length; i++)
        {
            Hear(hz[i]);
            // The index must pass i within the RunUntil limit of 10, or the failure message names
            // the string that was not tuned.
            Assert.True(UnityHost.RunUntil(() => StringIndex(tuner) > i, 10), "string " + i);
        }
    }

    static float Needle(TunerDialog tuner) => Get<Image>(tuner, "needle").transform.localPosition.y;

    [Fact]
    public void T4_TunesEachUkuleleStringFromTheMicrophoneFinishesAndRestarts()
    {
        BootWorld("Ukulele");
        var tuner = OpenTuner();
        Assert.Equal("Ukulele", Get<TextMeshProUGUI>(tuner, "currentInstrumentText").text);

        Hear(385f);  // the G string a little flat: the needle points down, to tune up
        UnityHost.RunSeconds(1.5f);
        Assert.True(Needle(tuner) < -10);
        // A flat note only moves the needle below -10, and the tuner stays on the first string.
        Assert.Equal(0, StringIndex(tuner));

        // Plays the ukulele's four strings in order: G, C, E, then A. After the last one, the
        // finished tab appears.
        TuneStrings(tuner, 392f, 261.63f, 329.63f, 440f);
        var finished = Get<GameObject>(tuner, "tabFinishedTunning");
        Assert.True(UnityHost.RunUntil(() => finished.activeSelf, 2));

        // Restart hides the finished tab and goes back to the first string, which then tunes
        // again.
        Click(tuner, "buttonRestartTuner");
        Assert.False(finished.activeSelf);
        TuneStrings(tuner, 392f);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void TunerSwitchesToTheGuitarAndSavesTheChoice()
    {
        BootWorld("Ukulele");
        var tuner = OpenTuner();
        Click(tuner, "buttonInstrumentSwitchRight");
        // Switching right shows Guitar, and 0.6 s later the choice is in the loaded profile.
        Assert.Equal("Guitar", Get<TextMeshProUGUI>(tuner, "currentInstrumentText").text);
        UnityHost.RunSeconds(0.6f);
        Assert.Equal("Guitar", ProfileHandler.loadedProfileData.tuner);
        TuneStrings(tuner, 82.41f, 110f);  // the low E and the A
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void TunerPointsTheNeedleForAWrongNoteAndIgnoresTheWrongOctave()
    {
        BootWorld("Ukulele");
        var tuner = OpenTuner();
        Hear(440f);  // A on the G string: above, tune down
        UnityHost.RunSeconds(1.5f);
        Assert.True(Needle(tuner) > 10);
        Hear(196f);  // a G, but an octave below the string's range: it never counts
        UnityHost.RunSeconds(4f);
        // Four seconds of the low G leave the tuner on its first string.
        Assert.Equal(0, StringIndex(tuner));
        Assert.Empty(UnityHost.Errors);
    }

    // ---- C5 ----

    static Color Rgb(int r, int g, int b) => new Color(r / 255f, g / 255f, b / 255f);

    [Fact]
    public void C5_FretsDisplayShowsTheGuitarStringsInTheirColoursAndNames()
    {
        BootWorld();
        var root = new GameObject("Frets Display");
        root.SetActive(false);
        var display = root.AddComponent<TunerFretsDisplay>();
        var stringTemplate = new GameObject("String", typeof(SpriteRenderer));
        var nameTemplate = new GameObject("Name", typeof(TextMeshPro));
        Set(display, "stringSpriteRenderer", stringTemplate.transform);
        Set(display, "textName", nameTemplate.transform);
        root.SetActive(true);

        // SetupStringsOnly builds six strings and six names from the two templates.
        // UpdateCurrentString(1) colours the A string in grey and leaves string 0 at a low alpha.
        display.SetupStringsOnly();
        display.UpdateCurrentString(1);
        var strings = Get<System.Collections.Generic.List<Transform>>(display, "instrumentStrings");
        var names = Get<System.Collections.Generic.List<Transform>>(display, "stringNames");
        Assert.Equal(new[] { "E", "A", "D", "G", "B", "E" }, names.Select(n => n.GetComponent<TextMeshPro>().text));
        Assert.Equal(Rgb(220, 227, 236), strings[1].GetComponent<SpriteRenderer>().color);  // A: grey
        Assert.Equal(Rgb(220, 227, 236), names[1].GetComponent<TextMeshPro>().color);
        Assert.Equal(0.15686275f, strings[0].GetComponent<SpriteRenderer>().color.a);

        // Once lit, each string takes its own colour, and the two E strings share the same one.
        display.LightUpAllStrings();
        Assert.Equal(new[] { Rgb(248, 209, 0), Rgb(220, 227, 236), Rgb(127, 188, 3), Rgb(254, 148, 11), Rgb(163, 85, 174), Rgb(248, 209, 0) },
            strings.Select(s => s.GetComponent<SpriteRenderer>().color));
    }

    [Fact]
    public void AlteredNotesTakeTheTwoNaturalsColoursAndTheirSpelling()
    {
        ChordBuildingColors.GetMainChordColors(StepType.C, 1, out var root, out var alter);
        Assert.Equal((Rgb(234, 10, 42), Rgb(127, 188, 3)), (root, alter));  // C#: C's red, then D's green
        ChordBuildingColors.GetMainChordColors(StepType.D, -1, out root, out alter);
        Assert.Equal((Rgb(127, 188, 3), Rgb(234, 10, 42)), (root, alter));  // Db: swapped
        Assert.Equal(0.1176471f, ChordBuildingColors.GetBuildingColors(StepType.A).Chord7TextColor.r, 4);  // light fill: dark text
        Assert.Equal(0.9607844f, ChordBuildingColors.GetBuildingColors(StepType.C).Chord7TextColor.r, 4);  // red fill: light text

        // With the last argument false, semitone 10 is spelt with a flat, Bb, while NoteType 10
        // names it A#. C lowered by one wraps round to semitone 11 rather than -1.
        MusicUtils.ConvertSemitoneToStepAndAlter(10, out var step, out int flat, false);
        Assert.Equal("Bb", MusicUtils.ConvertStepAndAlterToString(step, flat));
        Assert.Equal("A#", ((NoteType)10).ToName());
        Assert.Equal(11, MusicUtils.ConvertStepAndAlterToSemitone(StepType.C, -1));
    }

    // ---- T5 ----

    static MetronomeController OpenMetronome() => Open<MetronomeController>(() => MetronomeDialog.Create());

    static string Text(object owner, string field) => Get<TextMeshProUGUI>(owner, field).text;

    [Fact]
    public void T5_MetronomeTicksAtTheChosenTempo()
    {
        BootWorld();
        var metronome = OpenMetronome();
        // A freshly opened metronome shows 90 and Andante.
        Assert.Equal(("90", "Andante"), (Text(metronome, "textBPM"), Text(metronome, "textTempo")));

        Get<Slider>(metronome, "sliderMetronome").value = 119;  // the user drags the slider
        // Setting the slider to 119 and clicking plus once gives 120, shown as Alegro and written
        // to the project tempo.
        Click(metronome, "buttonTempoPlus");
        Assert.Equal(("120", "Alegro"), (Text(metronome, "textBPM"), Text(metronome, "textTempo")));
        Assert.Equal(120, CommonProjectVariables.projectTempo);

        int tics = 0, tacs = 0;
        Get<Sequencer>(metronome, "sequenceTic").OnBeat += () => tics++;
        Get<Sequencer>(metronome, "sequenceTac").OnBeat += () => tacs++;
        Click(metronome, "buttonStartStop");
        UnityHost.RunSeconds(1.9f);  // four beats at 120 bpm: tic, tac, tac, tac
        // At 120 bpm a beat falls every 0.5 s, at 0, 0.5, 1 and 1.5 s, so four beats fit inside
        // 1.9 s.
        Assert.Equal((1, 3), (tics, tacs));

        // After stopping, another second adds no beats and the driver reports it is not playing.
        Click(metronome, "buttonStartStop");
        UnityHost.RunSeconds(1f);
        Assert.Equal((1, 3), (tics, tacs));
        Assert.False(Get<SequencerDriver>(metronome, "sequenceMetronome").IsPlaying);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void TapTempoSetsTheTempoFromFiveTapsWithinSixSeconds()
    {
        BootWorld();
        UnityHost.FrameTime = 0.125f;
        var metronome = OpenMetronome();
        var driver = Get<SequencerDriver>(metronome, "sequenceMetronome");
        // Each Click takes one 0.125 s frame and three more frames follow, so taps come 0.5 s
        // apart, and 60 / 0.5 gives 120 bpm. The fill shows for the first four taps, and the fifth
        // starts the driver.
        for (int tap = 0; tap < 5; tap++)
        {
            Click(metronome, "buttonTapTempo");
            Assert.Equal(tap < 4, Get<Image>(metronome, "tapFill").gameObject.activeSelf);
            Assert.Equal(tap == 4, driver.IsPlaying);
            UnityHost.RunFrames(3);  // a tap every half second
        }
        Assert.Equal(("120", 120), (Text(metronome, "textBPM"), driver.bpm));

        // Three quick taps followed by 6.5 s of waiting close the six-second window: the fill
        // hides and tapCount returns to 0.
        for (int tap = 0; tap < 3; tap++) Click(metronome, "buttonTapTempo");
        UnityHost.RunSeconds(6.5f);  // too slow: the window closes and the taps start again
        Assert.False(Get<Image>(metronome, "tapFill").gameObject.activeSelf);
        Assert.Equal(0, Get<int>(metronome, "tapCount"));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void MetronomeOpensOnTheProjectTempoAndNamesIt()
    {
        BootWorld();
        // A project tempo of 200 opens the metronome at 200 bpm, named Prestissimo, with the fast
        // slider sprite.
        CommonProjectVariables.projectTempo = 200;
        var metronome = OpenMetronome();
        Assert.Equal(200, Get<SequencerDriver>(metronome, "sequenceMetronome").bpm);
        Assert.Equal("Prestissimo", Text(metronome, "textTempo"));
        Assert.Same(Get<Sprite>(metronome, "spriteFast"), Get<Image>(metronome, "imageSliderButton").sprite);

        var slider = Get<Slider>(metronome, "sliderMetronome");
        // Moving the slider renames the tempo and swaps the sprite: 40 is Largo with the slow
        // sprite, and 107 is Andante with the medium one.
        slider.value = 40;
        Assert.Equal("Largo", Text(metronome, "textTempo"));
        Assert.Same(Get<Sprite>(metronome, "spriteSlow"), Get<Image>(metronome, "imageSliderButton").sprite);
        slider.value = 107;
        Assert.Equal("Andante", Text(metronome, "textTempo"));
        Assert.Same(Get<Sprite>(metronome, "spriteMedium"), Get<Image>(metronome, "imageSliderButton").sprite);
    }

    // ---- T6 ----

    static DrumsSequencerController OpenDrums() => Open<DrumsSequencerController>(() => DrumsSequencerDialog.Create());

    /// <summary>
    /// Finds a beat by its path under the dialog's parent, as Step n followed by the voice's beat,
    /// so renaming an object in the prefab breaks this lookup.
    /// </summary>
    static GameObject Beat(DrumsSequencerController drums, int step, string voice) => drums.transform.parent.Find($"Step {step}/{voice} Beat").gameObject;

    [Fact]
    public void T6_DrumSequencerPlaysThePatternClickedInAtTheTypedTempo()
    {
        BootWorld();
        var drums = OpenDrums();
        var bpm = Get<TMP_InputField>(drums, "bpmValue");
        Assert.Equal("90", bpm.text);
        // Two backspaces clear the 90, then 120 and Enter submit the new value.
        Type(bpm.gameObject, "\b\b120\n");
        Assert.Equal(120, Get<SequencerDriver>(drums, "sequencerDriver").bpm);

        foreach (var (step, voice) in new[] { (1, "Kick"), (3, "Kick"), (2, "Snare"), (4, "Snare"), (4, "Hi-Hat") })
            Press(Beat(drums, step, voice));
        // Kicks on steps 1 and 3 give the kick sequence true, false, true, false. Clicked beats
        // show at full alpha and the others at 0.2.
        Assert.Equal(new[] { true, false, true, false }, Get<Sequencer>(drums, "sequencerKick").sequence);
        Assert.Equal(1f, Beat(drums, 1, "Kick").GetComponent<Image>().color.a);
        Assert.Equal(0.2f, Beat(drums, 2, "Kick").GetComponent<Image>().color.a);

        int kicks = 0, snares = 0, hats = 0;
        Get<Sequencer>(drums, "sequencerKick").OnBeat += () => kicks++;
        Get<Sequencer>(drums, "sequencerSnare").OnBeat += () => snares++;
        Get<Sequencer>(drums, "sequencerHiHat").OnBeat += () => hats++;
        Click(drums, "buttonStartStop");
        Assert.True(Get<GameObject>(drums, "onGlow").activeSelf);
        UnityHost.RunSeconds(3.9f);  // eight steps at 120 bpm: the pattern twice
        // Over two passes, kicks on steps 1 and 3 make 4, snares on 2 and 4 make 4, and the hi-hat
        // on step 4 makes 2.
        Assert.Equal((4, 4, 2), (kicks, snares, hats));

        // Stopping clears isPlaying, and the following second sounds no further kicks.
        Click(drums, "buttonStartStop");
        Assert.False(drums.isPlaying);
        UnityHost.RunSeconds(1f);
        Assert.Equal(4, kicks);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void DrumTempoStaysWithin40And240()
    {
        BootWorld();
        CommonProjectVariables.projectTempo = 239;
        var drums = OpenDrums();
        // Starting from 239, two increases stop at 240 in both the field and the project tempo.
        Click(drums, "buttonMetronomeIncrease");
        Click(drums, "buttonMetronomeIncrease");
        Assert.Equal(("240", 240), (Get<TMP_InputField>(drums, "bpmValue").text, CommonProjectVariables.projectTempo));

        var bpm = Get<TMP_InputField>(drums, "bpmValue").gameObject;
        // Three backspaces clear the field. A typed 300 is clamped to 240, and text that is not a
        // number falls to 40 for both the field and the driver.
        Type(bpm, "\b\b\b300\n");
        Assert.Equal("240", Get<TMP_InputField>(drums, "bpmValue").text);
        Type(bpm, "\b\b\bfast\n");
        Assert.Equal(("40", 40), (Get<TMP_InputField>(drums, "bpmValue").text, Get<SequencerDriver>(drums, "sequencerDriver").bpm));
        // Decreasing at 40 stays at 40.
        Click(drums, "buttonMetronomeDecrease");
        Assert.Equal(40, drums.sequenceBPM);
        Assert.Equal(240, CommonProjectVariables.projectTempo);  // typing leaves the project tempo
    }

    [Fact]
    public void ABeatClickedAgainLeavesThePatternAndPreviewsOnlyWhenStopped()
    {
        BootWorld();
        var drums = OpenDrums();
        var snare = Beat(drums, 2, "Snare");
        var preview = Get<AudioSource>(snare.GetComponent<BeatButtonsController>(), "audioSource");
        // The beat's preview source gets a tone, also set as the snare sound, so that a press
        // while stopped plays it.
        preview.clip = UnityHost.CreateToneClip(200, 1);
        Set(snare.GetComponent<BeatButtonsController>(), "soundSnare", preview.clip);
        Press(snare);
        Assert.True(preview.isPlaying);
        // A second press takes step 2, which is index 1, out of the snare pattern.
        Press(snare);
        Assert.False(Get<Sequencer>(drums, "sequencerSnare").sequence[1]);

        preview.Stop();
        // While the sequencer plays, a press adds the beat back without playing the preview.
        Click(drums, "buttonStartStop");
        Press(snare);
        Assert.True(Get<Sequencer>(drums, "sequencerSnare").sequence[1]);
        Assert.False(preview.isPlaying);
    }

    // ---- T7 ----

    static PercussionLibraryController OpenPercussion() => Open<PercussionLibraryController>(() => PercussionLibraryDialog.Create());

    static GameObject Room(PercussionLibraryController library) => Get<GameObject>(library, "instrumentRoom");

    /// <summary>
    /// Hints are legacy UI Text, unlike the TextMeshPro labels that Text reads.
    /// </summary>
    static string HintText(object controller, string field = "textHint") => Get<Text>(controller, field).text;

    [Fact]
    public void T7_LongPressOpensAnInstrumentThatAPressOrPPlaysAndTheArrowsBrowse()
    {
        BootWorld();
        var library = OpenPercussion();
        Assert.Equal("Claves", Text(library, "instrumentCurrentName"));
        // Holding the pointer on Maracas for 2.1 s opens it close up and hides the room.
        Assert.True(UnityHost.PointerDown(Room(library).transform.Find("Maracas").gameObject));
        UnityHost.RunSeconds(2.1f);
        UnityHost.PointerUp();
        Assert.False(Room(library).activeSelf);
        Assert.Equal("Maracas", Text(library, "instrumentCurrentName"));
        Assert.Equal("Click the instrument or press P to play it. Use the arrows to see the others.", HintText(library));

        // Both a click on the shown instrument and the P key play its sound.
        UnityHost.Click(Get<Image>(library, "instrumentCurrentSprite").gameObject);
        Assert.True(Get<AudioSource>(library, "audioSource").isPlaying);
        UnityHost.RunSeconds(0.3f);
        UnityHost.PressKey(KeyCode.P);
        UnityHost.Step();
        Assert.True(Get<AudioSource>(library, "audioSource").isPlaying);
        // Right from Maracas shows Tambourine, and two lefts then reach Handclaps, the instrument
        // before Maracas.
        UnityHost.PressKey(KeyCode.RightArrow);
        UnityHost.Step();
        Assert.Equal("Tambourine", Text(library, "instrumentCurrentName"));
        UnityHost.PressKey(KeyCode.LeftArrow);
        UnityHost.RunFrames(2);
        UnityHost.PressKey(KeyCode.LeftArrow);
        UnityHost.Step();
        Assert.Equal("Handclaps", Text(library, "instrumentCurrentName"));

        // Back returns to the room and to its hint.
        Click(library, "buttonBack");
        Assert.True(Room(library).activeSelf);
        Assert.Equal("Click an instrument to see it up close.", HintText(library));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void ShortPressesOpenNothingAndTheArrowsWrapToShowAndPlay()
    {
        BootWorld();
        var library = OpenPercussion();
        // A 1 s hold opens nothing, even after 1.5 s more of waiting, so the room stays shown.
        Assert.True(UnityHost.PointerDown(Room(library).transform.Find("Drum").gameObject));
        UnityHost.RunSeconds(1f);
        UnityHost.PointerUp();
        UnityHost.RunSeconds(1.5f);
        Assert.True(Room(library).activeSelf);

        var sources = Get<AudioSource[]>(library, "instrumentAudioSources");
        UnityHost.PressKey(KeyCode.LeftArrow);  // from the first: the last one shows and sounds
        UnityHost.Step();
        Assert.True(sources[15].isPlaying);
        Assert.Equal(15, Get<int>(library, "currentInstrument"));
        Assert.Equal("Timpani", Text(library, "instrumentCurrentName"));
        UnityHost.PressKey(KeyCode.RightArrow);  // past the last: the first shows and sounds
        UnityHost.Step();
        Assert.True(sources[0].isPlaying);
        Assert.Equal(0, Get<int>(library, "currentInstrument"));
        Assert.Equal("Claves", Text(library, "instrumentCurrentName"));
        // Browsing with the arrows also leaves the room hidden.
        Assert.False(Room(library).activeSelf);
    }

    // ---- T8 ----

    [Fact]
    public void T8_JammersPlayTheirNotesFromTheKeysAndShowTheOfflineHints()
    {
        BootWorld();
        var tubes = Open<TubeJammerController>(() => TubeJammerDialog.Create());
        UnityHost.RunFrames(2);
        Assert.False(Get<GameObject>(tubes, "fullscreenButton").activeSelf);  // no internet here
        Assert.Equal("Click the tubes or press the keys Q to I to play.", HintText(tubes, "hintText"));
        // Pressing Q plays a tube from the keyboard.
        UnityHost.PressKey(KeyCode.Q);
        UnityHost.Step();
        Assert.True(tubes.AudioSource.isPlaying);
        UnityHost.RunSeconds(5f);
        Assert.Equal("Drag the window to move it.", HintText(tubes, "hintText"));  // the online tip is skipped
        var keys = Get<GameObject[]>(tubes, "Keys");
        // A pressed tube plays only briefly: 0.3 s later the source has stopped, even though the
        // pointer is still down.
        UnityHost.PointerDown(keys[1]);
        Assert.True(tubes.AudioSource.isPlaying);
        UnityHost.RunSeconds(0.3f);
        Assert.False(tubes.AudioSource.isPlaying);
        UnityHost.PointerEnter(keys[2]);  // dragged on to the next tube
        Assert.True(tubes.AudioSource.isPlaying);
        UnityHost.PointerUp();

        // The xylophone answers the top key, I, and shows its own hint.
        var xylo = Open<XyloJammerController>(() => XyloJammerDialog.Create());
        UnityHost.PressKey(KeyCode.I);
        UnityHost.Step();
        Assert.True(xylo.AudioSource.isPlaying);
        Assert.Equal("Click the bars or press the keys Q to I to play.", HintText(xylo, "hintText"));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void ToolWindowsMoveDownAndBack()
    {
        BootWorld();
        var xylo = Open<XyloJammerController>(() => XyloJammerDialog.Create());
        var window = Get<RectTransform>(xylo, "dialogBase");
        Click(xylo, "buttonMoveWindow");
        // The first click anchors the window at the bottom centre, 435 up. The second click
        // restores the centre anchor and turns the button's rotation back to 0.
        Assert.Equal((new Vector2(0.5f, 0), 435f), (window.anchorMin, window.anchoredPosition.y));
        Click(xylo, "buttonMoveWindow");
        Assert.Equal((new Vector2(0.5f, 0.5f), 0f), (window.anchorMin, window.anchoredPosition.y));
        Assert.Equal(0f, Get<Button>(xylo, "buttonMoveWindow").transform.localEulerAngles.z, 3);
    }
}
