/*
 * Tests that build the play-along scene in code, boot it through the host and then drive it as a
 * user would, with clicks, key presses, pointer events and file-dialog answers, letting time pass
 * with RunSeconds, RunFrames and Step. BuildScene wires every reference by reflection while the
 * scene root is inactive, Enter registers and loads it, and most tests then wait on Scanned before
 * acting. Midi and Png write fixture files into the host's data folder, which tests hand over
 * through AppConfig or a queued dialog answer. Results are read back from static config state,
 * private fields and the host's records of played notes, loaded scenes, instantiated prefabs and
 * logged errors. A test that calls UnityHost.Reset and then Enter again starts a fresh scene, and
 * its expected counts start over.
 */
using System;
using System.IO;
using System.Linq;
using MidiPlayerTK;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The MIDI play-along scene (A1-A7), built as the scene holds it: the controller, the two song
/// players, the note scan, the tubes and their falling-note references, the inspector's calls
/// (speed dropdown, seek slider); the test acts as the user.
/// </summary>
public class PlayAlongTests : HostTest
{
    /// <summary>
    /// Enter registers BuildScene under this name and loads it by the same name, and the
    /// ScenesLoaded assertions count it, so all of these must use one string.
    /// </summary>
    const string SceneName = "Main/Scenes/Embedded/AstroWhacker";
    /// <summary>
    /// Pitch-class names in semitone order from C, where index i % 12 names tube i, so tube 4 is E
    /// and tube 15 is DSharp2; tube names, the "ref" field names and every expected tube list come
    /// from this array.
    /// </summary>
    static readonly string[] Classes = { "C", "CSharp", "D", "DSharp", "E", "F", "FSharp", "G", "GSharp", "A", "ASharp", "B" };

    /// <summary>
    /// Library song n, counted from 1; A2 checks n = 1..10, and A3 expects Track(1) after a refused
    /// import.
    /// </summary>
    static string Track(int n) => Path.Combine(Application.streamingAssetsPath, "Astro Whacker", "Tracks", n + ".mid");

    /// <summary>
    /// Looked up again on each use, so after a scene reload these return the new scene's components
    /// rather than those of the scene that was unloaded.
    /// </summary>
    static AppController App => UnityEngine.Object.FindObjectOfType<AppController>();
    static TracksController Tracks => UnityEngine.Object.FindObjectOfType<TracksController>();

    /// <summary>
    /// Reads a private AppController field by reflection and returns its GameObject, whether the
    /// field holds a GameObject or any Component; the field must be set, because a null value
    /// passes the as-cast and then throws when gameObject is read.
    /// </summary>
    static GameObject Of(string field)
    {
        var value = Field(typeof(AppController), field).GetValue(App);
        return value as GameObject ?? ((Component)value).gameObject;
    }

    /// <summary>
    /// Fails the test at the click itself when the host reports it could not deliver it, instead of
    /// at some later and less direct assertion.
    /// </summary>
    static void Click(string appField) => Assert.True(UnityHost.Click(Of(appField)));

    /// <summary>
    /// Places a UI object at local (x, y) with a trigger BoxCollider2D of w by h; tubes are 80 by
    /// 200 and the note ball 80 by 80.
    /// </summary>
    static GameObject Box(string name, Transform parent, float x, float y, float w, float h, params Type[] components)
    {
        var go = Ui(name, parent, components);
        go.transform.localPosition = new Vector3(x, y, 0);
        var box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(w, h);
        return go;
    }

    /// <summary>
    /// The scene: tubes (row 1 at x 0..1100, row 2 from 1200) in "Instrument" at y 0, their
    /// references 1540 above (a note falls 350 a second, so it reaches a tube's top 4 s after it
    /// appears, when the audible player sounds it), the Play Collider over the tube row.
    /// </summary>
    static void BuildScene()
    {
        // Tagged MainCamera so Camera.main can find it.
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        var prefabs = new GameObject("Prefabs");
        // Templates sit under an inactive parent, so their components do not wake until copies are
        // instantiated.
        prefabs.SetActive(false);
        var root = Ui("AstroWhacker", null);
        // The root stays inactive while every reference is set by reflection; activating it at the
        // end lets Awake and OnEnable of its components run with all fields already filled.
        root.SetActive(false);

        var controller = Ui("Controller", root.transform, typeof(AudioSource));
        var app = controller.AddComponent<AppController>();
        var song = Ui("Song Midi Player", root.transform).AddComponent<MidiExternalPlayer>();
        var balls = Ui("Song Note Balls", root.transform).AddComponent<MidiExternalPlayer>();
        Ui("Midi Stream Player", root.transform, typeof(MidiStreamPlayer));
        var loading = Ui("Loading", root.transform);
        var score = Ui("Score", root.transform, typeof(ScoreSpriteBounce));
        var points = Ui("Points", score.transform, typeof(Text));
        var percentage = Ui("Percentage", score.transform, typeof(TextMeshProUGUI));

        var tc = Ui("Tracks Controller", root.transform).AddComponent<TracksController>();
        // Built disabled; Scanned only returns true after this controller becomes active and
        // enabled.
        tc.enabled = false;
        var slider = Ui("Slider Progress", root.transform, typeof(Slider), typeof(EventTrigger));
        var trigger = slider.GetComponent<EventTrigger>();
        // Wires the seek slider the way the inspector's EventTrigger does: pointer down calls
        // SliderPointerDown and pointer up calls StartSeek. Each loop pass deconstructs a fresh
        // call variable, so the two lambdas invoke different methods.
        foreach (var (id, call) in new (EventTriggerType, Action)[] { (EventTriggerType.PointerDown, app.SliderPointerDown), (EventTriggerType.PointerUp, app.StartSeek) })
        {
            var entry = new EventTrigger.Entry { eventID = id };
            entry.callback.AddListener(_ => call());
            trigger.triggers.Add(entry);
        }
        var check = Ui("Midi Notes Check", root.transform).AddComponent<MidiNotesCheck>();

        var instrument = Ui("Instrument", root.transform, typeof(XyloColors));
        var references = Ui("References", root.transform);
        // Centred at x 1150 and 2400 wide, it spans -50 to 2350, which covers tube 0 (-40..40)
        // through tube 23 (2260..2340) at the tubes' height of 200.
        Box("Play Collider", instrument.transform, 1150, 0, 2400, 200);
        var game = Ui("Game Controller", root.transform).AddComponent<GameController>();
        var tubes = new GameObject[24];
        var refs = new GameObject[24];
        // 24 tubes at x = i × 100 in two octaves of 12; i = 12 gives "C2" at x 1200, which starts
        // the second row.
        for (int i = 0; i < 24; i++)
        {
            string name = Classes[i % 12] + (i < 12 ? "" : "2");
            float x = i * 100;
            tubes[i] = Box(name, instrument.transform, x, 0, 80, 200, typeof(Image));
            tubes[i].tag = "TubeButton";
            Ui("Key", tubes[i].transform, typeof(Image));
            var hit = tubes[i].AddComponent<TubeHit>();
            Set(hit, "textScore", points.GetComponent<Text>());
            Set(hit, "textPercentage", percentage.GetComponent<TextMeshProUGUI>());
            // Keys follow tube order from A, so tube 0 answers to A and tube 23 to X.
            hit.tubeKey = KeyCode.A + i;
            // Tubes start inactive; after the scan, ActiveTubes reads back the ones that are
            // active.
            tubes[i].SetActive(false);
            refs[i] = Ui("Ref " + name, references.transform);
            // Each reference shares its tube's x; the y offset is local to the References object.
            refs[i].transform.localPosition = new Vector3(x, -535, 0);
            refs[i].SetActive(false);
            // Fills the TracksController fields named "ref" plus the tube name, for example refC
            // and refDSharp2, so each of the 24 names needs a matching field.
            Set(tc, "ref" + name, refs[i]);
        }
        // XyloKeys holds each tube's Image in tube order, the same order as the tubes and refs
        // arrays.
        Set(instrument.GetComponent<XyloColors>(), "XyloKeys", tubes.Select(t => t.GetComponent<Image>()).ToArray());
        // The hue comes from the pitch class, i % 12 / 12, so both octaves share a colour; A6
        // expects E (i = 4) to show hue 4/12.
        Set(instrument.GetComponent<XyloColors>(), "ColorsXylo", tubes.Select((t, i) => (Color32)Color.HSVToRGB(i % 12 / 12f, 1, 1)).ToArray());
        // MidiNotesCheck gets tube and reference arrays with matching indices, and ActiveTubes and
        // Tube read tubeObjects back from it.
        Set(check, "tubeObjects", tubes);
        Set(check, "referenceObjects", refs);
        Set(check, "tracksController", tc.gameObject);

        // Note ball template, tagged MidiNoteBall; tests count live balls by that tag, and
        // FindGameObjectsWithTag skips this template because it sits under the inactive Prefabs
        // object.
        var note = Box("Note", prefabs.transform, 0, 0, 80, 80, typeof(Image));
        note.tag = "MidiNoteBall";
        var glow = Ui("Glow", note.transform, typeof(Image));
        var noteBase = Ui("Base", note.transform, typeof(Image));
        var noteName = Ui("Name", note.transform, typeof(TextMeshProUGUI));
        var noteController = note.AddComponent<NoteController>();
        Set(noteController, "imageNoteGlow", glow.GetComponent<Image>());
        Set(noteController, "imageNoteBase", noteBase.GetComponent<Image>());
        Set(noteController, "noteName", noteName);
        Set(noteController, "pointsObj", Ui("Points Up", prefabs.transform, typeof(TextMeshProUGUI), typeof(PointsUp)));
        Set(tc, "notePrefab", note);
        Set(tc, "notesParent", Ui("Notes", root.transform));
        // TracksController gets both song players, the progress slider and the loading overlay,
        // and AppController below gets the same players and overlay, so both controllers act on
        // one pair of players.
        foreach (var (field, value) in new (string, object)[] { ("songMidiPlayer", song), ("songNoteBalls", balls), ("sliderProgress", slider.GetComponent<Slider>()), ("loadingOverlay", loading) })
            Set(tc, field, value);

        var overlay = Ui("Bad Feedback", root.transform, typeof(Image), typeof(BadFeedbackOverlay));
        Set(overlay.GetComponent<BadFeedbackOverlay>(), "imageOverlay", overlay.GetComponent<Image>());
        // Hidden at build; A5 expects it to show on the fifth miss and hide again within about a
        // second.
        overlay.SetActive(false);
        foreach (var (field, value) in new (string, object)[] { ("scoreObj", score), ("textScore", points.GetComponent<Text>()), ("textPercentage", percentage.GetComponent<TextMeshProUGUI>()), ("badFeedbackOverlayObj", overlay) })
            Set(game, field, value);

        var trackList = Ui("Track List", root.transform).AddComponent<TrackListController>();
        // Hidden at build; A5 expects the finish dialog's Change Track button to show it.
        trackList.gameObject.SetActive(false);
        var trackButton = Ui("Track Button", prefabs.transform, typeof(Image), typeof(Button));
        var file = trackButton.AddComponent<AstroTrackFile>();
        file.buttonTrack = trackButton.GetComponent<Button>();
        file.trackTitle = Ui("Title", trackButton.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        Set(trackList, "trackButtonObj", trackButton);
        Set(trackList, "tracksContentObj", Ui("Content", trackList.transform).transform);

        var speed = Ui("Speed Dropdown", root.transform).AddComponent<TMP_Dropdown>();
        // An option's index is its place in this list: index 3 is "1", the normal speed chosen
        // below, and index 1 is "0.5", which A4 expects to see as MPTK_Speed.
        speed.AddOptions(new[] { "0.25", "0.5", "0.75", "1", "1.25", "1.5", "1.75", "2" }.ToList());
        // Set before the listener is added, so this starting value does not call SetSpeed.
        speed.value = 3;
        speed.onValueChanged.AddListener(_ => tc.SetSpeed());
        var sidebar = Ui("Sidebar", root.transform);
        Ui("Sidebar Base", sidebar.transform, typeof(Image));
        var gameButton = Ui("Button Game", sidebar.transform, typeof(Image), typeof(Button));
        var playButton = Ui("Button Play Pause", root.transform, typeof(Image), typeof(Button));
        var background = Ui("buttonImportBackground", root.transform, typeof(Button));
        background.SetActive(false);
        foreach (var (field, value) in new (string, object)[] {
            ("songMidiPlayer", song), ("songNoteBalls", balls), ("loadingOverlay", loading), ("speedDropdown", speed),
            ("tracklistObj", trackList.gameObject), ("buttonImportBackground", background.GetComponent<Button>()),
            ("buttonKeysSwitch", Ui("Button Keys", root.transform, typeof(Image), typeof(Button)).GetComponent<Button>()),
            ("buttonGameMode", gameButton.GetComponent<Button>()), ("scoreObj", score),
            ("buttonPlay", playButton.GetComponent<Button>()), ("imagePlayPauseButton", playButton.GetComponent<Image>()),
            ("buttonOptions", Ui("Button Options", root.transform, typeof(Button), typeof(ButtonAddons)).GetComponent<Button>()),
            ("transformInstrument", instrument.transform), ("transformReferences", references.transform), ("sidebarObj", sidebar) })
            Set(app, field, value);
        root.SetActive(true);
    }

    /// <summary>Starts the hub, enters the scene (the welcome splash already seen) and waits for the scan to set the tubes up.</summary>
    static void Enter(bool scanned = true)
    {
        AppConfig.showedSplashScreen = true;
        BootHub();
        // The scene name is registered with its builder before LoadScene asks for it.
        UnityHost.RegisterScene(SceneName, BuildScene);
        SceneManager.LoadScene(SceneName);
        // With scanned false the test only loads the scene, for paths where the scan ends in a
        // message and Scanned never holds; otherwise the scan gets three seconds.
        Assert.True(!scanned || UnityHost.RunUntil(Scanned, 3f));
    }

    /// <summary>
    /// Writes a format-1 file into the data folder: track 0 the tempo (120) and time signature (6/8),
    /// then one named track per part (channel 1..16 as NAudio numbers them), a note a beat from
    /// beat `start`; with `zeroOff` the notes end with velocity-0 note-ons.
    /// </summary>
    static string Midi(string file, params (string name, int channel, int start, int[] notes)[] parts) => Midi(file, false, parts);

    static string Midi(string file, bool zeroOff, params (string name, int channel, int start, int[] notes)[] parts)
    {
        // Format 1 at 480 ticks per quarter note; every tick value below is a multiple of this one
        // beat.
        var events = new NAudio.Midi.MidiEventCollection(1, 480);
        var conductor = events.AddTrack();
        // Numerator 6 and a denominator given as a power of two (2^3 = 8) make 6/8; 24 clocks per
        // click and 8 thirty-seconds per quarter are the usual MIDI values.
        conductor.Add(new NAudio.Midi.TimeSignatureEvent(0, 6, 3, 24, 8));
        // 500000 microseconds per quarter note is 0.5 s a beat, or 120 beats per minute, so a note
        // at start 10 begins at tick 4800, 5 s into the song.
        conductor.Add(new NAudio.Midi.TempoEvent(500000, 0));
        conductor.Add(new NAudio.Midi.MetaEvent(NAudio.Midi.MetaEventType.EndTrack, 0, 0));
        foreach (var (name, channel, start, notes) in parts)
        {
            var track = events.AddTrack();
            // A null name writes no track-name event; A7 uses this to check unnamed parts, which
            // the getter reads as "" and the dropdown lists as "Track 2".
            if (name != null) track.Add(new NAudio.Midi.TextEvent(name, NAudio.Midi.MetaEventType.SequenceTrackName, 0));
            long t = start * 480;
            foreach (int n in notes)
            {
                // Notes are one beat long and back to back, each starting where the previous one
                // ends as t grows by 480. NAudio numbers channels from 1, while the player reports
                // them from 0, as A4 and A7 show (1 becomes 0, 10 becomes 9).
                track.Add(new NAudio.Midi.NoteOnEvent(t, channel, n, 100, 480));
                // Each note gets an explicit end event; with zeroOff that event is a note-on of
                // velocity 0, which MIDI treats as a note-off, and the scan must not count it as a
                // note.
                track.Add(zeroOff ? new NAudio.Midi.NoteEvent(t + 480, channel, NAudio.Midi.MidiCommandCode.NoteOn, n, 0) : new NAudio.Midi.NoteEvent(t + 480, channel, NAudio.Midi.MidiCommandCode.NoteOff, n, 0));
                t += 480;
            }
            // The track ends where its last note ends, for example tick 1440 for three notes from
            // start 0; an empty note array ends at the start tick.
            track.Add(new NAudio.Midi.MetaEvent(NAudio.Midi.MetaEventType.EndTrack, 0, t));
        }
        // Files go into the host's data folder under the given name, so reusing a name overwrites
        // the earlier file.
        string path = Path.Combine(UnityHost.DataFolder, file);
        NAudio.Midi.MidiFile.Export(path, events);
        return path;
    }

    /// <summary>The scan has set the tubes up and the tracks controller has started (it hides the loading overlay).</summary>
    static bool Scanned() => Tracks != null && Tracks.isActiveAndEnabled && !Of("loadingOverlay").activeSelf;

    /// <summary>
    /// Names of the active tubes in tube order, which is pitch order from the low C, so expected
    /// lists go from low to high; the first A1 test sorts both sides instead.
    /// </summary>
    static string[] ActiveTubes() => UnityEngine.Object.FindObjectOfType<MidiNotesCheck>().tubeObjects.Where(t => t.activeSelf).Select(t => t.name).ToArray();

    // ---- A1 play with falling notes ----

    [Fact]
    public void A1_PlayDropsTheMelodyOnItsTubesAndSoundsItFourSecondsLater()
    {
        Enter();
        // The default song makes five tubes active and leaves six hitOnTime entries.
        Assert.Equal(new[] { "C", "E", "DSharp", "G", "C2" }.OrderBy(n => n), ActiveTubes().OrderBy(n => n));
        Assert.Equal(6, GameConfig.hitOnTime.Count);

        Click("buttonPlay");
        UnityHost.RunSeconds(0.5f);
        // Half a second in, exactly one ball has spawned, named Note0 for the first note, while
        // the audible player is still silent in the lead-in.
        Assert.Equal("Note0", GameObject.FindGameObjectsWithTag("MidiNoteBall").Single().name);
        Assert.DoesNotContain(UnityHost.MidiNotesPlayed, n => n.Player == "Song Midi Player");
        // At 4.1 s in all, past the four-second lead-in, the song player has sounded one note
        // only: middle C, 60.
        UnityHost.RunSeconds(3.6f);
        var sounded = UnityHost.MidiNotesPlayed.Where(n => n.Player == "Song Midi Player").ToList();
        Assert.Equal(60, sounded.Single().Note);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void A1_PauseHoldsBothPlayers_StopRewindsAndClearsTheNotes_EvenInTheLeadIn()
    {
        Enter();
        var song = Get<MidiExternalPlayer>(App, "songMidiPlayer");
        var balls = Get<MidiExternalPlayer>(App, "songNoteBalls");
        var play = Of("buttonPlay").GetComponent<Button>();

        Click("buttonPlay");
        UnityHost.RunSeconds(1f);
        // The play button cannot be clicked during the first second of play; 4 s after stop it can
        // be clicked again.
        Assert.False(play.interactable);
        Click("buttonStop");
        UnityHost.RunSeconds(4f);
        Assert.True(play.interactable);
        Assert.False(song.MPTK_IsPlaying);
        Assert.Empty(GameObject.FindGameObjectsWithTag("MidiNoteBall"));

        Click("buttonPlay");
        // 4.6 s takes the song past its lead-in, so both players are moving when it is paused.
        UnityHost.RunSeconds(4.6f);
        Click("buttonPlay");
        Assert.True(AppConfig.isSongPaused);
        double at = song.MPTK_Position, ballsAt = balls.MPTK_Position;
        var y = GameObject.FindGameObjectsWithTag("MidiNoteBall").Select(n => n.transform.position.y).ToArray();
        UnityHost.RunSeconds(1f);
        // While paused, neither player's position nor any ball's height changes.
        Assert.Equal((at, ballsAt), (song.MPTK_Position, balls.MPTK_Position));
        Assert.Equal(y, GameObject.FindGameObjectsWithTag("MidiNoteBall").Select(n => n.transform.position.y).ToArray());
        Click("buttonPlay");
        UnityHost.RunSeconds(0.5f);
        // Half a second after resuming, the song is more than 400 ms further on, so it goes on
        // from the paused spot at about normal speed.
        Assert.True(song.MPTK_Position > at + 400);

        Click("buttonStop");
        UnityHost.Step();
        // One step after stop, both players are back at 0 and the progress time reads 00:00.
        Assert.Equal((0d, 0d), (song.MPTK_Position, balls.MPTK_Position));
        Assert.Empty(GameObject.FindGameObjectsWithTag("MidiNoteBall"));
        Assert.Equal("00:00", Tracks.sliderProgressTime.text);
    }

    [Fact]
    public void A1_TheScanCountsNoteOnsOfTheTrack_NotTheirVelocityZeroEnds_AndSkipsAnEmptyTrackOnce()
    {
        // Thirteen notes that end in velocity-0 note-ons; although six of them lie above 71, only
        // the first-octave tubes C to B are expected to be active.
        AppConfig.importedFilePath = Midi("zero.mid", true, ("Tune", 1, 0, new[] { 60, 62, 64, 65, 67, 69, 71, 72, 74, 76, 77, 79, 81 }));
        Enter();
        Assert.Equal(new[] { "C", "D", "E", "F", "G", "A", "B" }, ActiveTubes());
        // 14 hitOnTime entries and a maximum of 13 × pointsIncrease: one score step for each of
        // the 13 note-ons, and none for their velocity-0 ends.
        Assert.Equal(14, GameConfig.hitOnTime.Count);
        Assert.Equal(13 * GameConfig.pointsIncrease, GameConfig.maxScore);

        UnityHost.Reset();
        // The first part is empty, so Enter(false) is used, because the scan ends in a message;
        // after it the scene moves on to track 2, Tune.
        AppConfig.importedFilePath = Midi("empty.mid", ("Silence", 1, 0, new int[0]), ("Tune", 2, 0, new[] { 60 }), ("Bass", 3, 0, new[] { 40 }));
        Enter(false);
        UnityHost.RunSeconds(2.5f);
        // Only one dialog prefab appears within 2.5 s, so the empty track is skipped once.
        Assert.Equal(new[] { "Dialogs/AppMessageDialog" }, UnityHost.Instantiated.Where(p => p.StartsWith("Dialogs/")));
        Assert.Equal("This track has no notes. The next track will be played.", UnityEngine.Object.FindObjectOfType<AppMessageDialog>().GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.Equal(2, MidiValues.trackNumber);

        UnityHost.Reset();
        // A file whose only part is empty gets a different message and stays on track 1.
        AppConfig.importedFilePath = Midi("silent.mid", ("Silence", 1, 0, new int[0]));
        Enter(false);
        UnityHost.RunSeconds(2.5f);
        Assert.Equal("This MIDI file has no notes.", UnityEngine.Object.FindObjectOfType<AppMessageDialog>().GetComponentInChildren<TextMeshProUGUI>().text);
        Assert.Equal(1, MidiValues.trackNumber);
    }

    // ---- A2 library tracks ----

    static string FileNameText => Get<TextMeshProUGUI>(App, "textFileName").text;

    [Fact]
    public void A2_TheTrackListOffersTheTenLibrarySongsAndPlaysTheOneClicked()
    {
        Enter();
        // The first library song's title shows on entry.
        Assert.Equal("<i>Now playing:</i> <b>A Space Odissey - Richard Strauss</b>", FileNameText);
        Click("buttonChangeTrack");
        UnityHost.RunFrames(2);
        var buttons = Of("tracklistObj").GetComponentsInChildren<AstroTrackFile>();
        // One button per song, in the order of AstroTracks.Tracks.
        Assert.Equal(AstroTracks.Tracks, buttons.Select(b => b.trackTitle.text));
        Assert.Equal(10, AstroTracks.Tracks.Count);

        // buttons[4] is the fifth song, and libraryFileNumber ends as 5, one more than the index;
        // the name reads "Importing file..." while it loads and the song's title once the scan is
        // done.
        Assert.True(UnityHost.Click(buttons[4].gameObject));
        Assert.Equal("<i>Importing file...</i>", FileNameText);
        UnityHost.RunSeconds(2.1f);
        Assert.True(UnityHost.RunUntil(Scanned, 2f));
        Assert.Equal("<i>Now playing:</i> <b>Canon in D - J. Pachelbel</b>", FileNameText);
        Assert.Equal(new[] { "CSharp", "D", "E", "FSharp", "A", "B" }, ActiveTubes());
        Assert.Equal(5, AppConfig.libraryFileNumber);
    }

    [Fact]
    public void A2_EveryLibraryTrackHasAMelodyPartOnTrackOne()
    {
        // Checks the shipped files directly, without the scene: each has two tracks, and track 1
        // is named Melody and holds at least five note-ons.
        var getter = new GameObject("Getter").AddComponent<MidiPropertiesGetter>();
        for (int n = 1; n <= 10; n++)
        {
            var file = new NAudio.Midi.MidiFile(Track(n), false);
            Assert.Equal(2, file.Tracks);
            Assert.Equal("Melody", getter.GetTrackName(Track(n), 1));
            Assert.True(file.Events[1].OfType<NAudio.Midi.NoteOnEvent>().Count() >= 5);
        }
    }

    // ---- A3 import a MIDI file and a background ----

    static void Import(string path)
    {
        // Queues the path the next file dialog returns, clicks import, lets 2.1 s pass and then
        // waits up to 2 s more for the scan.
        UnityHost.AnswerFileDialog(path);
        Click("buttonImportFile");
        UnityHost.RunSeconds(2.1f);
        Assert.True(UnityHost.RunUntil(Scanned, 2f));
    }

    static string Png(int width, int height)
    {
        string path = Path.Combine(UnityHost.DataFolder, "sky.png");
        // A 33-byte file that holds only a PNG-style header. The width is big-endian in bytes
        // 16–19 and the height in bytes 20–23, with only the low two bytes of each written, so
        // sizes up to 65535 fit; 1920 gives bytes 7 and 128.
        var bytes = new byte[33];
        new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R' }.CopyTo(bytes, 0);
        bytes[18] = (byte)(width >> 8); bytes[19] = (byte)width; bytes[22] = (byte)(height >> 8); bytes[23] = (byte)height;
        File.WriteAllBytes(path, bytes);
        return path;
    }

    [Fact]
    public void A3_AnImportedFileAndBackgroundReplaceTheSongAndTheSceneArt()
    {
        Enter();
        Import(Midi("my song.mid", ("Lead", 1, 0, new[] { 60, 64, 67 })));
        Assert.Equal(new[] { "mid" }, UnityHost.FileDialogsShown.Single().Extensions);
        Assert.Equal("Import a MIDI file", UnityHost.FileDialogsShown.Single().Title);
        Assert.Equal("<i>Now playing:</i> <b>my song.mid</b>", FileNameText);
        Assert.Equal(new[] { "C", "E", "G" }, ActiveTubes());

        UnityHost.PressKey(KeyCode.I, EventModifiers.Alt);
        UnityHost.Step();
        UnityHost.AnswerFileDialog(Png(1920, 1080));
        Click("buttonImportBackground");
        var custom = Get<Image>(App, "customBackgroundImage");
        // The custom background shows, with the width of the picked file, and the default
        // background is hidden.
        Assert.True(custom.gameObject.activeSelf);
        Assert.Equal(1920, custom.sprite.texture.width);
        Assert.False(Of("backgroundImage").activeSelf);

        // X is tube 23's key; a second after it is pressed, the scene is still scanned and keeps
        // both the custom background and the imported file's name.
        UnityHost.PressKey(KeyCode.X);
        UnityHost.RunSeconds(1f);
        Assert.True(Scanned());
        Assert.Equal(1080, Get<Image>(App, "customBackgroundImage").sprite.texture.height);
        Assert.Equal("<i>Now playing:</i> <b>my song.mid</b>", FileNameText);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void A3_ANewFileStartsOnItsFirstPart_ACancelKeepsTheSong()
    {
        AppConfig.importedFilePath = Midi("trio.mid", ("One", 1, 0, new[] { 60 }), ("Two", 2, 0, new[] { 62 }), ("Three", 3, 0, new[] { 64 }));
        // Track 3 is chosen before entry, and only E, the third part's 64, is active.
        MidiValues.trackNumber = 3;
        Enter();
        Assert.Equal(new[] { "E" }, ActiveTubes());

        // With no path queued the dialog comes back cancelled, and the scene is not loaded again.
        UnityHost.AnswerFileDialog();
        Click("buttonImportFile");
        UnityHost.RunSeconds(2.5f);
        Assert.Single(UnityHost.ScenesLoaded.Where(s => s == SceneName));

        Import(Midi("duo.mid", ("Lead", 1, 0, new[] { 67 }), ("Bass", 2, 0, new[] { 43 })));
        // A new file resets the part to track 1 even though track 3 was chosen before, and no
        // message dialog appears.
        Assert.Equal(1, MidiValues.trackNumber);
        Assert.Equal(new[] { "G" }, ActiveTubes());
        Assert.DoesNotContain("Dialogs/AppMessageDialog", UnityHost.Instantiated);
    }

    [Fact]
    public void A3_AFileThatIsNoMidiOrIsGoneIsRefused_AndTheSceneGoesBackToTheFirstLibraryTrack()
    {
        Enter();
        string path = Path.Combine(UnityHost.DataFolder, "notes.mid");
        // Plain text under a .mid name, so the extension alone does not get it accepted.
        File.WriteAllText(path, "not a MIDI file");
        UnityHost.AnswerFileDialog(path);
        Click("buttonImportFile");
        UnityHost.RunSeconds(2.5f);
        var dialog = UnityEngine.Object.FindObjectOfType<AppMessageDialog>();
        Assert.Equal("This file is not a valid MIDI file.", dialog.GetComponentInChildren<TextMeshProUGUI>().text);

        // Confirming the message reloads the scene, the fourth load counted, with library track 1
        // and without opening any URL.
        dialog.OnConfirmButtonClick();
        Reloaded(4);
        Assert.Empty(UnityHost.OpenedUrls);
        Assert.Equal(Track(1), AppConfig.midiFile);
        Assert.Equal("<i>Now playing:</i> <b>A Space Odissey - Richard Strauss</b>", FileNameText);

        UnityHost.Reset();
        // A path to a file that does not exist gives the same message within one step.
        AppConfig.importedFilePath = Path.Combine(UnityHost.DataFolder, "gone.mid");
        Enter(false);
        UnityHost.Step();
        Assert.Equal("This file is not a valid MIDI file.", UnityEngine.Object.FindObjectOfType<AppMessageDialog>().GetComponentInChildren<TextMeshProUGUI>().text);
    }

    // ---- A4 part, speed, transpose and seek ----

    static GameObject TracksDropdown => Get<TMP_Dropdown>(Tracks, "tracksDropdown").gameObject;

    /// <summary>
    /// ScenesLoaded counts from the last Reset, so within a test the expected total rises by one
    /// for each reload, for example 3, 4 and 5 in A4.
    /// </summary>
    static void Reloaded(int scenes) => Assert.True(UnityHost.RunUntil(() => UnityHost.ScenesLoaded.Count == scenes && Scanned(), 3f));

    [Fact]
    public void A4_PartSpeedAndTransposeReloadTheSongAsChosen()
    {
        AppConfig.importedFilePath = Midi("duo.mid", ("Lead", 1, 0, new[] { 60, 64, 67 }), ("Bass", 2, 0, new[] { 36, 43 }));
        Enter();
        // The part dropdown lists track names in file order.
        Assert.Equal(new[] { "Lead", "Bass" }, Get<TMP_Dropdown>(Tracks, "tracksDropdown").options.Select(o => o.text));

        // Choosing Bass (index 1) reloads with the bass part, where 36 and 43 make C and G active.
        Assert.True(UnityHost.ChooseOption(TracksDropdown, 1));
        Reloaded(3);
        Assert.Equal(1, Get<TMP_Dropdown>(Tracks, "tracksDropdown").value);
        Assert.Equal(new[] { "C", "G" }, ActiveTubes());

        // +1 shows at once and is still shown after the reload; 37 and 44 now make CSharp and
        // GSharp active, and the song player has transpose 1.
        Click("buttonTransposeIncrease");
        Assert.Equal("+1", Get<TextMeshProUGUI>(App, "transposeValueText").text);
        Reloaded(4);
        Assert.Equal(new[] { "CSharp", "GSharp" }, ActiveTubes());
        Assert.Equal(1, Get<MidiExternalPlayer>(App, "songMidiPlayer").transpose);
        Assert.Equal("+1", Get<TextMeshProUGUI>(App, "transposeValueText").text);

        // Speed index 1 reloads the scene with both players at half speed.
        Assert.True(UnityHost.ChooseOption(Of("speedDropdown"), 1));
        Reloaded(5);
        Assert.Equal(0.5f, Get<MidiExternalPlayer>(App, "songMidiPlayer").MPTK_Speed);
        Assert.Equal(0.5f, Get<MidiExternalPlayer>(App, "songNoteBalls").MPTK_Speed);
        Assert.Equal(1, Get<TMP_Dropdown>(App, "speedDropdown").value);
    }

    [Fact]
    public void A4_SeekMovesBothPlayersAndSoundsOnFromThereAfterTheLeadIn()
    {
        Enter();
        // Game mode is on after entry and blocks seeking, so it is switched off first.
        Click("buttonGameMode");
        Click("buttonPlay");
        UnityHost.RunSeconds(4.5f);
        var slider = Tracks.sliderProgress;
        // The slider's maximum is 6000, and after release the song sits at 3000..3001, half of it,
        // while the ball player may be up to 300 ahead.
        Assert.Equal(6000f, slider.maxValue);
        Assert.True(UnityHost.PointerDown(slider.gameObject));
        Assert.True(AppConfig.isSongSeeking);
        UnityHost.PointerUp();
        UnityHost.RunSeconds(0.2f);
        var song = Get<MidiExternalPlayer>(App, "songMidiPlayer");
        Assert.InRange(song.MPTK_Position, 3000, 3001);
        Assert.InRange(Get<MidiExternalPlayer>(App, "songNoteBalls").MPTK_Position, 3000, 3300);
        // After the seek the audible player sounds nothing for 3.8 s, a lead-in again, and the
        // first note it sounds after that is 76.
        int heard = UnityHost.MidiNotesPlayed.Count(n => n.Player == "Song Midi Player");
        UnityHost.RunSeconds(3.8f);
        Assert.Equal(heard, UnityHost.MidiNotesPlayed.Count(n => n.Player == "Song Midi Player"));
        UnityHost.RunSeconds(1.2f);
        Assert.Equal(76, UnityHost.MidiNotesPlayed.Where(n => n.Player == "Song Midi Player").Skip(heard).First().Note);
        Assert.False(AppConfig.isSongSeeking);
    }

    [Fact]
    public void A4_TransposeStopsAtAnOctave_AndGameModeBlocksSeeking()
    {
        // Starting at the upper bound, an increase neither reloads the scene nor changes the
        // value.
        AppConfig.transposeValue = 12;
        Enter();
        Click("buttonTransposeIncrease");
        UnityHost.RunSeconds(0.5f);
        Assert.Single(UnityHost.ScenesLoaded.Where(s => s == SceneName));
        Assert.Equal(12, AppConfig.transposeValue);

        UnityHost.Reset();
        // At the lower bound a decrease does reload (3 loads), but the value stays -12.
        AppConfig.transposeValue = -12;
        Enter();
        Assert.Equal("-12", Get<TextMeshProUGUI>(App, "transposeValueText").text);
        Click("buttonTransposeDecrease");
        Reloaded(3);
        Assert.Equal(-12, AppConfig.transposeValue);

        Assert.True(AppConfig.gameMode);
        // Called directly while game mode is on, and seeking stays off.
        App.SliderPointerDown();
        Assert.False(AppConfig.isSongSeeking);

        UnityHost.Reset();
        AppConfig.transposeValue = 12;
        // A +12 transpose would take pitch 120 to 132, above MIDI's top value of 127; after 1.5 s
        // there is one ball, Note0, and no error has been logged.
        AppConfig.importedFilePath = Midi("high.mid", ("Lead", 1, 0, new[] { 120, 60 }));
        Enter();
        Click("buttonPlay");
        UnityHost.RunSeconds(1.5f);
        Assert.Equal(new[] { "Note0" }, GameObject.FindGameObjectsWithTag("MidiNoteBall").Select(n => n.name));
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void A4_ThePartsChannelIsMutedInAGameAndLoudOtherwise_TheOthersStayLow()
    {
        // The lead's one note starts at beat 10, 5 s in, so with the four-second lead-in it sounds
        // about 9 s after play, inside the 10 s run; the bass fills the beats before it.
        AppConfig.importedFilePath = Midi("late.mid", ("Lead", 1, 10, new[] { 72 }), ("Bass", 2, 0, new[] { 36, 38, 40, 41, 43, 45, 47, 48, 50, 52, 53, 55 }));
        Enter();
        Click("buttonPlay");
        UnityHost.RunSeconds(10f);
        var heard = UnityHost.MidiNotesPlayed.Where(n => n.Player == "Song Midi Player").ToList();
        // In game mode the part's channel 0 sounds at volume 0, while the other channel plays at
        // volume 0.3 with the velocity 100 that was written.
        Assert.Equal((0, 0f), (heard.Single(n => n.Note == 72).Channel, heard.Single(n => n.Note == 72).Volume));
        Assert.All(heard.Where(n => n.Note != 72), n => Assert.Equal((1, 0.3f, 100), (n.Channel, n.Volume, n.Velocity)));

        // After game mode is switched off and the song is played again, the lead's last sounding
        // is at full volume and velocity 127.
        Click("buttonGameMode");
        UnityHost.Step();
        Click("buttonPlay");
        UnityHost.RunSeconds(10f);
        var lead = UnityHost.MidiNotesPlayed.Where(n => n.Player == "Song Midi Player" && n.Note == 72).Last();
        Assert.Equal((1f, 127), (lead.Volume, lead.Velocity));
    }

    // ---- A5 game mode and score ----

    static TubeHit Tube(string name) => UnityEngine.Object.FindObjectOfType<MidiNotesCheck>().tubeObjects.Single(t => t.name == name).GetComponent<TubeHit>();

    /// <summary>Waits until note n is in its tube's hit window, then presses the tube's key.</summary>
    static void HitOnTime(int n, string tube)
    {
        // Gives up after 6 s; the tube's currentNote must equal n, so the key is not pressed while
        // some other note is in that tube.
        Assert.True(UnityHost.RunUntil(() => GameConfig.hitOnTime[n] && Tube(tube).currentNote == n, 6f));
        UnityHost.PressKey(Tube(tube).tubeKey);
        UnityHost.Step();
    }

    static GameFinishDialog FinishDialog => UnityEngine.Object.FindObjectOfType<GameFinishDialog>();

    /// <summary>
    /// Reads the text of a legacy Text child, or of a TextMeshProUGUI child when there is no Text;
    /// the path must exist.
    /// </summary>
    static string Child(Component dialog, string path) =>
        dialog.transform.Find(path).GetComponent<Text>()?.text ?? dialog.transform.Find(path).GetComponent<TextMeshProUGUI>().text;

    [Fact]
    public void A5_NotesHitInTheirWindowScoreAndTheEndShowsTheScore()
    {
        Enter();
        Assert.True(AppConfig.gameMode);
        // Out of 100, at 20 points a hit, as the results below show: two hits give 40 pt and four
        // give 80%.
        Assert.Equal(100, GameConfig.maxScore);
        Click("buttonPlay");
        // Note 2 is left unhit, so four of the five notes score.
        HitOnTime(0, "C");
        HitOnTime(1, "G");
        Assert.Equal("<AT>40 <size=30%>pt</size>", Get<Text>(Tube("C"), "textScore").text);
        HitOnTime(3, "E");
        HitOnTime(4, "DSharp");
        Assert.Equal("80%", Get<TextMeshProUGUI>(Tube("C"), "textPercentage").text);
        // Each hit sounds its pitch on the stream player.
        Assert.Equal(new[] { 60, 67, 76, 75 }, UnityHost.MidiNotesPlayed.Where(n => n.Player == "Midi Stream Player").Select(n => n.Note));

        // The finish dialog opens by itself at the song's end; two frames later it reads 80 pt,
        // 80% and "Great job!", and gameScore is back to 0.
        Assert.True(UnityHost.RunUntil(() => FinishDialog != null, 6f));
        UnityHost.RunFrames(2);
        Assert.Equal(("80 pt", "80%", "Great job!"), (Child(FinishDialog, "Score Points"), Child(FinishDialog, "Score Percentage"), Child(FinishDialog, "Message")));
        Assert.Equal(0, GameConfig.gameScore);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void A5_StopShowsTheScoreSoFar_WhoseButtonsChangeTheTrackOrPlayAgain()
    {
        Enter();
        Click("buttonPlay");
        HitOnTime(0, "C");
        Click("buttonStop");
        UnityHost.RunFrames(2);
        // Stopping after one hit shows 20 pt, 20% and "Keep practising!".
        Assert.Equal(("20 pt", "20%", "Keep practising!"), (Child(FinishDialog, "Score Points"), Child(FinishDialog, "Score Percentage"), Child(FinishDialog, "Message")));
        Assert.True(UnityHost.Click(FinishDialog.transform.Find("Button Change Track").gameObject));
        UnityHost.RunSeconds(0.5f);
        Assert.True(FinishDialog == null);
        Assert.True(Of("tracklistObj").activeSelf);

        Click("buttonPlay");
        HitOnTime(0, "C");
        Click("buttonStop");
        UnityHost.RunFrames(2);
        // Restart closes the dialog and plays the song again.
        Assert.True(UnityHost.Click(FinishDialog.transform.Find("Button Restart").gameObject));
        UnityHost.RunSeconds(0.5f);
        Assert.True(FinishDialog == null);
        Assert.True(AppConfig.isSongPlaying);
        Assert.Empty(UnityHost.Errors);
    }

    [Fact]
    public void A5_EveryFifthMissSoundsAChordAndShakesTheScreen()
    {
        Enter();
        var overlay = Get<GameObject>(UnityEngine.Object.FindObjectOfType<GameController>(), "badFeedbackOverlayObj");
        // Four presses on E while nothing is playing leave the overlay hidden; the fifth press
        // shows it, and the notes recorded are then exactly 45, 47 and 77.
        for (int i = 0; i < 4; i++)
        {
            UnityHost.PressKey(Tube("E").tubeKey);
            UnityHost.RunFrames(2);
        }
        Assert.False(overlay.activeSelf);
        UnityHost.PressKey(Tube("E").tubeKey);
        UnityHost.Step();
        Assert.True(overlay.activeSelf);
        Assert.Equal(new[] { 45, 47, 77 }, UnityHost.MidiNotesPlayed.Select(n => n.Note));
        // After 1.1 s the overlay is hidden again and the miss counter is back to 0.
        UnityHost.RunSeconds(1.1f);
        Assert.False(overlay.activeSelf);
        Assert.Equal(0, GameConfig.wrongNotesCounter);
    }

    // ---- A6 free play on the tubes ----

    static int[] StreamNotes() => UnityHost.MidiNotesPlayed.Where(n => n.Player == "Midi Stream Player").Select(n => n.Note).ToArray();

    [Fact]
    public void A6_ATouchedTubePlaysItsOwnPitchWhileTheSongIsStopped()
    {
        Enter();
        Assert.True(UnityHost.PointerDown(Tube("E").gameObject));
        Assert.True(UnityHost.PointerDown(Tube("C2").gameObject));
        Assert.True(UnityHost.PointerDown(Tube("DSharp").gameObject));
        // Tube i sounds pitch 48 + i, so E (4) gives 52, C2 (12) gives 60 and DSharp (3) gives 51,
        // each on channel 0, preset 1, with duration 2000.
        Assert.Equal(new[] { 52, 60, 51 }, StreamNotes());
        Assert.All(UnityHost.MidiNotesPlayed, n => Assert.Equal((0, 1, 2000L), (n.Channel, n.Preset, n.Duration)));
        // E's image now shows its colour of hue 4/12.
        Assert.Equal((Color)(Color32)Color.HSVToRGB(4 / 12f, 1, 1), Tube("E").GetComponent<Image>().color);
    }

    [Fact]
    public void A6_WhilePlayingATouchPlaysNothing_InAGameItIsAHit()
    {
        Enter();
        Click("buttonGameMode");
        Click("buttonPlay");
        UnityHost.RunSeconds(0.5f);
        // In free play during a song, a touch sounds nothing and does not count as a miss.
        UnityHost.PointerDown(Tube("E").gameObject);
        Assert.Empty(StreamNotes());
        Assert.Equal(0, GameConfig.wrongNotesCounter);

        // With game mode back on and the song playing, touching C while note 0 is in it scores
        // pointsIncrease and sounds 60.
        Click("buttonGameMode");
        Click("buttonPlay");
        Assert.True(UnityHost.RunUntil(() => GameConfig.hitOnTime[0] && Tube("C").currentNote == 0, 6f));
        UnityHost.PointerDown(Tube("C").gameObject);
        Assert.Equal(GameConfig.pointsIncrease, GameConfig.gameScore);
        Assert.Equal(new[] { 60 }, StreamNotes());
    }

    // ---- A7 MIDI properties ----

    [Fact]
    public void A7_TheFileGivesTrackNamesChannelsTimeSignatureAndTempo()
    {
        // A Lead part on NAudio channel 3 and an unnamed part on channel 10.
        string path = Midi("props.mid", ("Lead", 3, 0, new[] { 60 }), (null, 10, 0, new[] { 36 }));
        var getter = new GameObject("Getter").AddComponent<MidiPropertiesGetter>();
        // Track 1 gives its name, track 2 with no name event gives "", and track 3, which does not
        // exist, gives "notrack".
        Assert.Equal(("Lead", "", "notrack"), (getter.GetTrackName(path, 1), getter.GetTrackName(path, 2), getter.GetTrackName(path, 3)));
        // Channels come back counted from 0, so 3 becomes 2 and 10 becomes 9, and GetTrackChannel
        // also stores its result in MidiValues.channelNumber.
        Assert.Equal(2, getter.GetTrackChannel(path, 1));
        Assert.Equal(2, MidiValues.channelNumber);
        Assert.Equal(9, getter.GetTrackChannel(path, 2));
        // 6/8 and 120 are read from the tempo and time-signature events written by Midi.
        Assert.Equal("6/8", getter.GetTimeSignature(path, 2));
        Assert.Equal(120f, getter.GetBpm(path));
        // Opening with FileShare.None only succeeds if the getter has left no open handle on the
        // file.
        File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose();

        // A format-0 file with no tempo event still reads as 120, the MIDI default tempo.
        var untimed = new NAudio.Midi.MidiEventCollection(0, 480);
        untimed.AddTrack().Add(new NAudio.Midi.MetaEvent(NAudio.Midi.MetaEventType.EndTrack, 0, 0));
        NAudio.Midi.MidiFile.Export(path, untimed);
        Assert.Equal(120f, getter.GetBpm(path));
    }

    [Fact]
    public void A7_AnUnnamedPartIsListedByNumber_AMissingTrackHasNoChannel()
    {
        AppConfig.importedFilePath = Midi("parts.mid", ("Lead", 1, 0, new[] { 60 }), (null, 2, 0, new[] { 62 }));
        Enter();
        // The unnamed second part is listed as "Track 2".
        Assert.Equal(new[] { "Lead", "Track 2" }, Get<TMP_Dropdown>(Tracks, "tracksDropdown").options.Select(o => o.text));

        var getter = new GameObject("Getter").AddComponent<MidiPropertiesGetter>();
        // Track 5 does not exist, so its channel reads 0, and two frames later an error dialog is
        // showing.
        Assert.Equal(0, getter.GetTrackChannel(AppConfig.importedFilePath, 5));
        UnityHost.RunFrames(2);
        Assert.Equal("Something went wrong: the channels of this MIDI file could not be read.",
            UnityEngine.Object.FindObjectOfType<AppMessageDialog>().GetComponentInChildren<TextMeshProUGUI>().text);
    }
}
