/*
 * Loads a MIDI file, plays one of its tracks through a sequencer in real time to collect every
 * note-on pitch, and then shows one tube per pitch class found. Awake picks the file path, Start
 * reads the bytes, PreloadMidiFile parses them, and ResetAndPlay builds the sequencer for
 * MidiValues.trackNumber. From then on Update advances the sequencer each frame, and
 * DispatchEvents appends transposed pitches to songNotes. When the sequencer stops,
 * CheckNullEventsTrack moves to another track if nothing was collected, and AddNotes sorts the
 * pitches into twelve pitch-class lists and picks the standard or extra tube layout. The display
 * coroutines then enable TracksController and size GameConfig.hitOnTime, and load or track errors
 * show a dialog and reload the scene with default settings.
 */
using SmfLite;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MidiNotesCheck : MonoBehaviour
{
    /// <summary>
    /// Set only by PreloadMidiFile. ResetAndPlay and CheckNullEventsTrack read its tracks, so both
    /// need a successful load first.
    /// </summary>
    private MidiFileContainer song;

    /// <summary>
    /// Stays null until ResetAndPlay runs, so Update advances nothing before then.
    /// </summary>
    private MidiTrackSequencer sequencer;

    public string midiFileName;

    /// <summary>
    /// Used only to refresh the scene after the empty-track dialogs.
    /// </summary>
    [SerializeField]
    private AppController appController;

    /// <summary>
    /// Indexed 0 to 11 for the standard layout in C to B order, and 12 to 23 for the extra layout
    /// in the same order. The extra path therefore needs at least 24 entries, and referenceObjects
    /// is indexed the same way.
    /// </summary>
    [SerializeField]
    public GameObject[] tubeObjects;

    [SerializeField]
    private GameObject[] referenceObjects;

    [SerializeField]
    private GameObject tracksController;

    /// <summary>
    /// Holds every transposed note-on pitch in playback order, with repeats kept. Its count also
    /// sizes the hit list in AddHits.
    /// </summary>
    private List<int> songNotes = new List<int>();

    [NonSerialized]
    public List<int> notesC = new List<int>() { 0, 12, 24, 36, 48, 60, 72, 84, 96, 108, 120 };

    [NonSerialized]
    public List<int> notesCSharp = new List<int>() { 1, 13, 25, 37, 49, 61, 73, 85, 97, 109, 121 };

    [NonSerialized]
    public List<int> notesD = new List<int>() { 2, 14, 26, 38, 50, 62, 74, 86, 98, 110, 122 };

    [NonSerialized]
    public List<int> notesDSharp = new List<int>() { 3, 15, 27, 39, 51, 63, 75, 87, 99, 111, 123 };

    [NonSerialized]
    public List<int> notesE = new List<int>() { 4, 16, 28, 40, 52, 64, 76, 88, 100, 112, 124 };

    [NonSerialized]
    public List<int> notesF = new List<int>() { 5, 17, 29, 41, 53, 65, 77, 89, 101, 113, 125 };

    [NonSerialized]
    public List<int> notesFSharp = new List<int>() { 6, 18, 30, 42, 54, 66, 78, 90, 102, 114, 126 };

    [NonSerialized]
    public List<int> notesG = new List<int>() { 7, 19, 31, 43, 55, 67, 79, 91, 103, 115, 127 };

    [NonSerialized]
    public List<int> notesGSharp = new List<int>() { 8, 20, 32, 44, 56, 68, 80, 92, 104, 116, 128 };

    [NonSerialized]
    public List<int> notesA = new List<int>() { 9, 21, 33, 45, 57, 69, 81, 93, 105, 117 };

    [NonSerialized]
    public List<int> notesASharp = new List<int>() { 10, 22, 34, 46, 58, 70, 82, 94, 106, 118 };

    [NonSerialized]
    public List<int> notesB = new List<int>() { 11, 23, 35, 47, 59, 71, 83, 95, 107, 119 };

    [NonSerialized]
    public List<int> pitchesC = new List<int>();

    [NonSerialized]
    public List<int> pitchesCSharp = new List<int>();

    [NonSerialized]
    public List<int> pitchesD = new List<int>();

    [NonSerialized]
    public List<int> pitchesDSharp = new List<int>();

    [NonSerialized]
    public List<int> pitchesE = new List<int>();

    [NonSerialized]
    public List<int> pitchesF = new List<int>();

    [NonSerialized]
    public List<int> pitchesFSharp = new List<int>();

    [NonSerialized]
    public List<int> pitchesG = new List<int>();

    [NonSerialized]
    public List<int> pitchesGSharp = new List<int>();

    [NonSerialized]
    public List<int> pitchesA = new List<int>();

    [NonSerialized]
    public List<int> pitchesASharp = new List<int>();

    [NonSerialized]
    public List<int> pitchesB = new List<int>();

    /// <summary>
    /// Counts the distinct pitches across the twelve lists and is set by AddNotes. A value of 12 or
    /// fewer selects the extra tube layout.
    /// </summary>
    public int sumPitches;

    /// <summary>
    /// Set by ResetAndPlay, and both Update and DispatchEvents require it before handling events.
    /// </summary>
    private bool isSequencerReady;

    /// <summary>
    /// Set by whichever display coroutine finishes the layout. Once true, a later AddNotes run
    /// returns before showing tubes again.
    /// </summary>
    private bool isTubesDisplayComplete;

    /// <summary>
    /// Tells DisplayStandardTubes whether DisplayExtraTubes will finish the layout, so on the extra
    /// path only the extra coroutine sets isTubesDisplayComplete.
    /// </summary>
    private bool extraTubes;

    public static float sequenceBpm = 500000f;

    private void Awake()
    {
        // An imported path takes precedence; otherwise the bundled track under StreamingAssets is
        // used. Start reads AppConfig.midiFile, and Unity calls Awake before Start.
        if (AppConfig.importedFilePath != "")
            AppConfig.midiFile = AppConfig.importedFilePath;
        else
            AppConfig.midiFile = Application.streamingAssetsPath + "/Astro Whacker/Tracks/1.mid";
    }

    private IEnumerator Start()
    {
        // A missing or unreadable file throws in the read and reaches the invalid-MIDI dialog.
        // PreloadMidiFile shows the same dialog for a file that is not MIDI.
        try
        {
            byte[] bytes = File.ReadAllBytes(AppConfig.midiFile);
            StartCoroutine(PreloadMidiFile(bytes));
        }
        catch
        {
            AppMessageDialog.Create(Language.Get("error-invalid-midi"), null, delegate
            {
                RestoreSceneAfterError(false);
            }, null);
        }
        yield return null;
    }

    private IEnumerator PreloadMidiFile(byte[] songFile)
    {
        try
        {
            // A file that is not MIDI shows the invalid-MIDI dialog, and the song is not played.
            song = MidiFileLoaderSmf.Load(songFile);
            MidiValues.tracksCount = song.tracks.Count();
            Debug.Log("Track Count: " + song.tracks.Count);
        }
        catch
        {
            AppMessageDialog.Create(Language.Get("error-invalid-midi"), null, delegate
            {
                RestoreSceneAfterError(false);
            }, null);
            // Leaving here means ResetAndPlay is never called with a null song.
            yield break;
        }
        // This wait sits outside the try because C# does not allow yield return inside a try block
        // that has a catch clause. It delays the first play by 0.1 seconds.
        yield return new WaitForSeconds(0.1f);
        ResetAndPlay(0f);
    }

    public void ResetAndPlay(float startTime)
    {
        try
        {
            Debug.Log("Selected Track: " + MidiValues.trackNumber);
            // A trackNumber that is not an index of song.tracks throws here and takes the
            // not-supported path, as does any exception from the sequencer's constructor or Start.
            sequencer = new MidiTrackSequencer(song.tracks[MidiValues.trackNumber], song.division, MidiNotesCheck.sequenceBpm);
            // Set before the first DispatchEvents call, so the notes at start time are recorded too.
            isSequencerReady = true;
            // The events returned by Start go through the same path as the ones Update gets from
            // Advance.
            DispatchEvents(sequencer.Start(startTime));
        }
        catch
        {
            AppMessageDialog.Create(Language.Get("error-midi-not-supported"), null, delegate
            {
                RestoreSceneAfterError(true);
            }, null);
        }
    }

    private void RestoreSceneAfterError(bool redirectCC)
    {
        // With redirectCC true, as after an unsupported track, a web page is opened before the
        // defaults are restored. An unreadable file passes false and skips the page.
        if (redirectCC)
            Application.OpenURL("http://www.musiclessons.example/corneliuscomposer");

        AppConfig.midiFile = "1.mid";
        // Pointing importedFilePath at the bundled track makes Awake in the reloaded scene load
        // that file instead of the failed one.
        AppConfig.importedFilePath = Application.streamingAssetsPath + "/Astro Whacker/Tracks/1.mid";

        // These settings go back to their defaults, so the reloaded scene starts from track 1,
        // channel 1, no transpose and normal speed.
        AppConfig.transposeValue = 0;

        MidiValues.channelNumber = 1;
        MidiValues.trackNumber = 1;
        AppConfig.libraryFileNumber = 1;
        AppConfig.speedMultiplier = 1f;

        SceneManager.LoadScene("Main/Scenes/Embedded/AstroWhacker");
    }

    private void Update()
    {
        // Advance takes the frame time in seconds, so collection runs at playback speed. Once
        // Playing turns false, DispatchEvents is no longer called from here.
        if (sequencer != null && sequencer.Playing && isSequencerReady)
            DispatchEvents(sequencer.Advance(Time.deltaTime));
    }

    /// <summary>
    /// Update calls this once per frame while the track is scanned. The call that reaches the end
    /// of the track starts CheckNullEventsTrack and AddNotes, once, on the whole scan.
    /// </summary>
    private void DispatchEvents(List<MidiEvent> events)
    {
        // This runs even when events is null, so a finished track is still checked for notes.
        if (!sequencer.Playing)
            StartCoroutine(CheckNullEventsTrack());

        if (events != null && isSequencerReady)
        {
            // AddNotes is started from the same call that delivers the last events. The loop below
            // still adds those events before AddNotes reads songNotes after its 0.1 second wait.
            if (!sequencer.Playing)
                StartCoroutine(AddNotes());
            foreach (MidiEvent @event in events)
            {
                int data = @event.data1;
                // The low nibble, which is the channel, is masked off, so note-ons on any channel
                // count. 144 is 0x90, note-on; one with velocity 0 ends a note and is not added.
                switch ((int)(@event.status & 0xF0u))
                {
                    case 144:
                        if (@event.data2 > 0)
                            songNotes.Add(data + AppConfig.transposeValue);
                        break;
                }
            }
        }
    }

    private IEnumerator CheckNullEventsTrack()
    {
        // songNotes is checked only after 2 seconds, by which time the dispatch that stopped the
        // sequencer has added its last notes.
        yield return new WaitForSeconds(2f);
        if (songNotes.Count == 0)
        {
            // A next track exists while trackNumber + 1 is still an index of the track list.
            if (song.tracks.Count > MidiValues.trackNumber + 1)
            {
                // For example, with 4 tracks and trackNumber 1, 4 > 2, so track 2 is tried next.
                // RefreshScene runs from the dialog's callback.
                MidiValues.trackNumber++;
                AppMessageDialog.Create(Language.Get("error-midi-track-zero-notes-next"), null, delegate
                {
                    appController.RefreshScene();
                }, null);
            }
            // Track 0 holds the tempo, not a part, so a previous part exists from track 2 on.
            else if (MidiValues.trackNumber - 1 >= 1)
            {
                // Reached only when no later track exists; for example, 3 tracks with trackNumber
                // 2 steps back to track 1. This branch refreshes the scene right away as well as
                // from the dialog callback.
                MidiValues.trackNumber--;
                AppMessageDialog.Create(Language.Get("error-midi-track-zero-notes-previous"), null, delegate
                {
                    appController.RefreshScene();
                }, null);
                appController.RefreshScene();
            }
            else if (song.tracks.Count == MidiValues.trackNumber + 1)
            {
                AppMessageDialog.Create(Language.Get("error-midi-file-zero-notes"), null, delegate
                {
                    appController.RefreshScene();
                }, null);
            }
        }
    }

    private IEnumerator AddNotes()
    {
        yield return new WaitForSeconds(0.1f);
        for (int i = 0; i < songNotes.Count; i++)
        {
            if (notesC.Contains(songNotes[i]))
                pitchesC.Add(songNotes[i]);
            if (notesCSharp.Contains(songNotes[i]))
                pitchesCSharp.Add(songNotes[i]);
            if (notesD.Contains(songNotes[i]))
                pitchesD.Add(songNotes[i]);
            if (notesDSharp.Contains(songNotes[i]))
                pitchesDSharp.Add(songNotes[i]);
            if (notesE.Contains(songNotes[i]))
                pitchesE.Add(songNotes[i]);
            if (notesF.Contains(songNotes[i]))
                pitchesF.Add(songNotes[i]);
            if (notesFSharp.Contains(songNotes[i]))
                pitchesFSharp.Add(songNotes[i]);
            if (notesG.Contains(songNotes[i]))
                pitchesG.Add(songNotes[i]);
            if (notesGSharp.Contains(songNotes[i]))
                pitchesGSharp.Add(songNotes[i]);
            if (notesA.Contains(songNotes[i]))
                pitchesA.Add(songNotes[i]);
            if (notesASharp.Contains(songNotes[i]))
                pitchesASharp.Add(songNotes[i]);
            if (notesB.Contains(songNotes[i]))
                pitchesB.Add(songNotes[i]);
        }
        // Distinct returns a new list, so each pitches field is replaced rather than changed in
        // place, and Sort then orders it ascending.
        pitchesC = pitchesC.Distinct().ToList();
        pitchesC.Sort();
        pitchesCSharp = pitchesCSharp.Distinct().ToList();
        pitchesCSharp.Sort();
        pitchesD = pitchesD.Distinct().ToList();
        pitchesD.Sort();
        pitchesDSharp = pitchesDSharp.Distinct().ToList();
        pitchesDSharp.Sort();
        pitchesE = pitchesE.Distinct().ToList();
        pitchesE.Sort();
        pitchesF = pitchesF.Distinct().ToList();
        pitchesF.Sort();
        pitchesFSharp = pitchesFSharp.Distinct().ToList();
        pitchesFSharp.Sort();
        pitchesG = pitchesG.Distinct().ToList();
        pitchesG.Sort();
        pitchesGSharp = pitchesGSharp.Distinct().ToList();
        pitchesGSharp.Sort();
        pitchesA = pitchesA.Distinct().ToList();
        pitchesA.Sort();
        pitchesASharp = pitchesASharp.Distinct().ToList();
        pitchesASharp.Sort();
        pitchesB = pitchesB.Distinct().ToList();
        pitchesB.Sort();
        // For example, pitches 60, 62, 64 and 72 give pitchesC 60, 72, pitchesD 62 and pitchesE
        // 64, so sumPitches is 4.
        sumPitches = 0;
        sumPitches = pitchesC.Count + pitchesCSharp.Count + pitchesD.Count + pitchesDSharp.Count + pitchesE.Count + pitchesF.Count + pitchesFSharp.Count + pitchesG.Count + pitchesGSharp.Count + pitchesA.Count + pitchesASharp.Count + pitchesB.Count;
        // Once a layout has finished, later runs stop here and only refresh the pitch lists and
        // sumPitches.
        if (isTubesDisplayComplete)
            yield break;

        // With 12 distinct pitches or fewer, any class spanning more than one octave also gets a
        // second tube. An empty track gives 0 and takes this path with no tube shown.
        if (sumPitches <= 12)
        {
            // Set before the coroutine starts, because DisplayStandardTubes, started from
            // DisplayExtraTubes, reads it to leave isTubesDisplayComplete to the extra coroutine.
            extraTubes = true;
            StartCoroutine(DisplayExtraTubes());
        }
        else
        {
            extraTubes = false;
            StartCoroutine(DisplayStandardTubes());
        }
    }

    private void AddHits()
    {
        GameConfig.hitOnTime.Clear();
        // The list is cleared first and then filled with songNotes.Count + 1 false entries; for
        // example, 40 note-ons give 41. Both display coroutines call this on the extra path, and
        // the clear keeps the list at that length.
        for (int i = 0; i < songNotes.Count + 1; i++)
            GameConfig.hitOnTime.Add(false);
    }

    private IEnumerator DisplayExtraTubes()
    {
        // The standard tubes at 0 to 11 are shown too. That coroutine runs up to its first yield
        // right away, so it activates them before the checks below.
        StartCoroutine(DisplayStandardTubes());
        // A count above 1 means the class holds at least two octaves; for example, pitchesC of 60
        // and 72 activates tube 12.
        if (pitchesC.Count > 1)
        {
            tubeObjects[12].SetActive(true);
            referenceObjects[12].SetActive(true);
        }
        if (pitchesCSharp.Count > 1)
        {
            tubeObjects[13].SetActive(true);
            referenceObjects[13].SetActive(true);
        }
        if (pitchesD.Count > 1)
        {
            tubeObjects[14].SetActive(true);
            referenceObjects[14].SetActive(true);
        }
        if (pitchesDSharp.Count > 1)
        {
            tubeObjects[15].SetActive(true);
            referenceObjects[15].SetActive(true);
        }
        if (pitchesE.Count > 1)
        {
            tubeObjects[16].SetActive(true);
            referenceObjects[16].SetActive(true);
        }
        if (pitchesF.Count > 1)
        {
            tubeObjects[17].SetActive(true);
            referenceObjects[17].SetActive(true);
        }
        if (pitchesFSharp.Count > 1)
        {
            tubeObjects[18].SetActive(true);
            referenceObjects[18].SetActive(true);
        }
        if (pitchesG.Count > 1)
        {
            tubeObjects[19].SetActive(true);
            referenceObjects[19].SetActive(true);
        }
        if (pitchesGSharp.Count > 1)
        {
            tubeObjects[20].SetActive(true);
            referenceObjects[20].SetActive(true);
        }
        if (pitchesA.Count > 1)
        {
            tubeObjects[21].SetActive(true);
            referenceObjects[21].SetActive(true);
        }
        if (pitchesASharp.Count > 1)
        {
            tubeObjects[22].SetActive(true);
            referenceObjects[22].SetActive(true);
        }
        if (pitchesB.Count > 1)
        {
            tubeObjects[23].SetActive(true);
            referenceObjects[23].SetActive(true);
        }
        // The frame wait puts the enabling of TracksController one frame after the tubes are
        // activated.
        yield return null;
        tracksController.GetComponent<TracksController>().enabled = true;
        AddHits();
        isTubesDisplayComplete = true;
    }

    private IEnumerator DisplayStandardTubes()
    {
        // A class gets its tube as soon as it holds at least one pitch.
        if (pitchesC.Count > 0)
        {
            tubeObjects[0].SetActive(true);
            referenceObjects[0].SetActive(true);
        }
        if (pitchesCSharp.Count > 0)
        {
            tubeObjects[1].SetActive(true);
            referenceObjects[1].SetActive(true);
        }
        if (pitchesD.Count > 0)
        {
            tubeObjects[2].SetActive(true);
            referenceObjects[2].SetActive(true);
        }
        if (pitchesDSharp.Count > 0)
        {
            tubeObjects[3].SetActive(true);
            referenceObjects[3].SetActive(true);
        }
        if (pitchesE.Count > 0)
        {
            tubeObjects[4].SetActive(true);
            referenceObjects[4].SetActive(true);
        }
        if (pitchesF.Count > 0)
        {
            tubeObjects[5].SetActive(true);
            referenceObjects[5].SetActive(true);
        }
        if (pitchesFSharp.Count > 0)
        {
            tubeObjects[6].SetActive(true);
            referenceObjects[6].SetActive(true);
        }
        if (pitchesG.Count > 0)
        {
            tubeObjects[7].SetActive(true);
            referenceObjects[7].SetActive(true);
        }
        if (pitchesGSharp.Count > 0)
        {
            tubeObjects[8].SetActive(true);
            referenceObjects[8].SetActive(true);
        }
        if (pitchesA.Count > 0)
        {
            tubeObjects[9].SetActive(true);
            referenceObjects[9].SetActive(true);
        }
        if (pitchesASharp.Count > 0)
        {
            tubeObjects[10].SetActive(true);
            referenceObjects[10].SetActive(true);
        }
        if (pitchesB.Count > 0)
        {
            tubeObjects[11].SetActive(true);
            referenceObjects[11].SetActive(true);
        }
        yield return null;
        tracksController.GetComponent<TracksController>().enabled = true;
        AddHits();
        // On the extra path, DisplayExtraTubes sets the flag after its own tubes, so completion
        // waits for both layouts.
        if (!extraTubes)
            isTubesDisplayComplete = true;
    }
}
