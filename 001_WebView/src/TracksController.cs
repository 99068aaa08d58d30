/*
 * Drives one playback session of a MIDI song, spawning falling notes for a chosen track. Start
 * fills a dropdown with the file's track names and wires the player listeners.
 * PlayDelayedSequencers starts a note-ball player ahead of the audible player, and each NoteOn the
 * note-ball player emits on the selected track becomes a coloured note under the matching tube.
 * FixedUpdate advances a millisecond timer that drives the progress slider and time label. DoSeek
 * and SeekDelayedSequencers move both players to the slider position. Track and speed changes
 * reset everything through scene reloads, with shared state kept in the static AppConfig,
 * MidiValues and GameConfig.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using MidiPlayerTK;
using SmfLite;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class TracksController : MonoBehaviour
{
    private MidiFileContainer song;
    public MidiTrackSequencer sequencer;

    [SerializeField] private MidiExternalPlayer songMidiPlayer;
    [SerializeField] private MidiExternalPlayer songNoteBalls;

    [Header("references")]
    [SerializeField] private GameObject refC;
    [SerializeField] private GameObject refCSharp;
    [SerializeField] private GameObject refD;
    [SerializeField] private GameObject refDSharp;
    [SerializeField] private GameObject refE;
    [SerializeField] private GameObject refF;
    [SerializeField] private GameObject refFSharp;
    [SerializeField] private GameObject refG;
    [SerializeField] private GameObject refGSharp;
    [SerializeField] private GameObject refA;
    [SerializeField] private GameObject refASharp;
    [SerializeField] private GameObject refB;
    [SerializeField] private GameObject refC2;
    [SerializeField] private GameObject refCSharp2;
    [SerializeField] private GameObject refD2;
    [SerializeField] private GameObject refDSharp2;
    [SerializeField] private GameObject refE2;
    [SerializeField] private GameObject refF2;
    [SerializeField] private GameObject refFSharp2;
    [SerializeField] private GameObject refG2;
    [SerializeField] private GameObject refGSharp2;
    [SerializeField] private GameObject refA2;
    [SerializeField] private GameObject refASharp2;
    [SerializeField] private GameObject refB2;
    
    [SerializeField] private GameObject notePrefab;
    [SerializeField] private GameObject notereference;

    [SerializeField] private GameObject notesParent;
    /// <summary>
    /// Holds only the x and y of the last anchor used, so spawned notes get z 0 whatever the
    /// anchor's depth.
    /// </summary>
    private Vector2 initialNotePosition;

    /// <summary>
    /// Suffix for spawned note names. TubeHit looks notes up as "Note" plus its currentNote, so
    /// this count is what ties a spawned object to that index.
    /// </summary>
    public int noteCounter = 0;
    Color32 noteColor;

    [SerializeField] private MidiPropertiesGetter midiPropertiesGetter;
    [SerializeField] private MidiNotesCheck midiNotesCheck;
    [SerializeField] private TMP_Dropdown tracksDropdown;

    [SerializeField] private GameObject loadingOverlay;

    [SerializeField] private AppController appController;
    [SerializeField] public Slider sliderProgress;
    [SerializeField] private GameObject progressBigTime;
    [SerializeField] public Text sliderProgressTime;
    [SerializeField] private TextMeshProUGUI stateText;
    [SerializeField] private TextMeshProUGUI currentTimeText;
    [SerializeField] private TextMeshProUGUI bpmText;

    public float sequenceBpm;

    public string midiFileName;
    string midiFilePath;
    string trackName;

    string timeSignature;

    int timeSignatureNumerator;
    int timeSignatureDenominator;

    private string noteName;

    [SerializeField] private Button SyncButton;

    public float currentTime;
    public float currentTicks;

    bool syncWaiting;

    string timeMinutes;
    string timeSeconds;

    int totalTicks;
    /// <summary>
    /// Song time in milliseconds as counted by FixedUpdate. It is written straight into the
    /// progress slider, and DoSeek reads the slider back as a millisecond player position.
    /// </summary>
    public float timerPlayback;
    /// <summary>
    /// Pending start offset in milliseconds. It is added once to timerPlayback on the first playing
    /// tick after a start or seek, then cleared.
    /// </summary>
    public float newPosition;

    private string[] timeSignatureSplit = new string[] { "4", "4" };

    [SerializeField] private TextMeshProUGUI statusDebug;

    /// <summary>
    /// Milliseconds of song time per real second, e.g. 1000 at normal speed and 1500 at speed 1.5;
    /// only Start recomputes it.
    /// </summary>
    float secondsMultiplierFromSpeed = 1000;

    /// <summary>
    /// Full event lists, each read from its player when that player starts a MIDI file.
    /// </summary>
    public List<MPTKEvent> mptkEvents;
    public List<MPTKEvent> mptkEventsSongMidiPlayer;
    int counter;

    void Start()
    {
        midiFileName = AppConfig.midiFile;
        midiFilePath = midiFileName;

        // Tempo starts at a fixed 120. The label in SetProgressTime shows the player's own tempo
        // instead.
        sequenceBpm = 120;
        AppConfig.songBpm = sequenceBpm;

        // initialize track names, and create into a list
        List<string> trackNames = new List<string>();

        // Tracks are queried with 1-based numbers. A track reported as "notrack" is left out, and
        // an empty or single-space name becomes "Track n", so an unnamed third track shows as
        // "Track 3".
        for (int i = 0; i < MidiValues.tracksCount; i++)
        {
            // get track name, add track name into list
            trackName = midiPropertiesGetter.GetTrackName(midiFilePath, i + 1);

            if (trackName != "notrack")
            {
                if (trackName == "" || trackName == " ")
                {
                    trackName = "Track " + (i + 1);
                }
                trackNames.Add(trackName);
            }
        }

        // apply track names to dropdown
        tracksDropdown.ClearOptions();
        tracksDropdown.AddOptions(trackNames);

        // The dropdown index is the stored 1-based track number minus one, so track 2 selects
        // option index 1.
        tracksDropdown.value = MidiValues.trackNumber - 1;
        tracksDropdown.RefreshShownValue();

        // The channel is read from the file for the selected track here. ProcessNoteBalls later
        // overwrites it with the channel of each NoteOn it spawns a note for.
        MidiValues.channelNumber = midiPropertiesGetter.GetTrackChannel(midiFilePath, tracksDropdown.value + 1);
        
        // listen to song midi event start play
        songNoteBalls.OnEventStartPlayMidi.AddListener((string midiName) =>
        {
            // Each listener reads its player's whole event list, from tick 0 to the end, when that
            // player starts a MIDI file.
            mptkEvents = songNoteBalls.MPTK_ReadMidiEvents(0, long.MaxValue);
        });

        songMidiPlayer.OnEventStartPlayMidi.AddListener((string midiName) =>
        {
            mptkEventsSongMidiPlayer = songMidiPlayer.MPTK_ReadMidiEvents(0, long.MaxValue);
        });

        // check for changes in tracks dropdown
        tracksDropdown.onValueChanged.AddListener(delegate (int a) {
            // Any selection reloads the scene through SetTubesTrack, so Start runs again for the
            // new track.
            SetTubesTrack();
        });
        
        AppConfig.isSongReady = true;

        AppConfig.songBpm = Mathf.RoundToInt(AppConfig.songBpm);

        // Maximum score is one fewer than the number of hitOnTime entries, times the points per
        // hit: 21 entries at 10 points give 200.
        GameConfig.maxScore = (GameConfig.hitOnTime.Count - 1) * GameConfig.pointsIncrease;

        loadingOverlay.SetActive(false);

        // Notes are spawned only from the note-ball player's note events, never from the audible
        // player.
        songNoteBalls.OnEventNotesMidi.AddListener(ProcessNoteBalls);

        // Converts real seconds into song milliseconds at the chosen speed, e.g. speed 0.5 gives
        // 500.
        secondsMultiplierFromSpeed = 1000 * AppConfig.speedMultiplier;

        // More than 10 objects tagged TubeButton sets the tooManyNotes flag; exactly 10 leaves it
        // false.
        if (GameObject.FindGameObjectsWithTag("TubeButton").Length > 10)
        {
            AppConfig.tooManyNotes = true;
        }
        else
        {
            AppConfig.tooManyNotes = false;
        }
    }

    /// <summary>
    /// Starts the note-ball player first and the audible player waitingTime seconds later, so each
    /// note is spawned that long before it is heard. The play and pause buttons unlock only after
    /// both players are running.
    /// </summary>
    public IEnumerator PlayDelayedSequencers(float waitingTime)
    {
        progressBigTime.SetActive(true);
        sliderProgress.interactable = false;
        songNoteBalls.MPTK_Play();
        yield return new WaitForSeconds(waitingTime);        
        songMidiPlayer.MPTK_Play();

        // update current song midi player events list
        if(!AppConfig.gameMode )
        {
            // Outside game mode, the audible player's events are read again here after it starts,
            // as well as in its start listener.
            mptkEventsSongMidiPlayer = songMidiPlayer.MPTK_ReadMidiEvents(0, long.MaxValue);   
        }

        // set tube notes made by song list volume to a maximum of 127(this will make a feedback to player when using songs different notes than tubes ones)
        songMidiPlayer.OnMidiEvent = SetNoteToMaximumVolume;

        // button play state
        appController.buttonPlay.interactable = true;

        // The slider stays locked in game mode, so seeking is only possible outside it.
        if (!AppConfig.gameMode)
        {
            sliderProgress.interactable = true;
        }
        appController.buttonPause.interactable = true;

        sliderProgress.gameObject.GetComponent<EventTrigger>().enabled = true;

        // The large time label is hidden 1.5 seconds after playback starts.
        StartCoroutine(HideProgressBigTime());

        yield return null;
    }

    /// <summary>
    /// Handles each batch of note events from the note-ball player. Only NoteOn events on the
    /// selected 1-based track spawn notes, shifted by the transpose value: note 60 with transpose
    /// -2 looks for a tube holding 58.
    /// </summary>
    public void ProcessNoteBalls(List<MPTKEvent> mptkEvents)
    {
        foreach (MPTKEvent midiEvent in mptkEvents)
        {
            // Handle note on
            if (midiEvent.Command == MPTKCommand.NoteOn)
            {
                if (midiEvent.Track == MidiValues.trackNumber)
                {
                    counter = counter + 1;
                    CreateNote(midiEvent.Value + AppConfig.transposeValue);
                    MidiValues.channelNumber = midiEvent.Channel;
                    // Both forced preset calls use the channel of this note, so the audible player
                    // follows whichever channel the selected track last played on.
                    songMidiPlayer.MPTK_ChannelForcedPresetSet(MidiValues.channelNumber, 1, 127);
                    songMidiPlayer.MPTK_ChannelForcedPresetSet(MidiValues.channelNumber, 1, -1);
                }
            }
        }
    }

    /// <summary>
    /// Installed as the audible player's per-event hook in PlayDelayedSequencers. Events on other
    /// channels pass through with their own velocity.
    /// </summary>
    public void SetNoteToMaximumVolume(MPTKEvent midiEvent)
    {
        // set tube notes made by song list volume to a maximum of 127(this will make a feedback to player when using songs different notes than tubes ones)
        if (midiEvent.Channel == MidiValues.channelNumber)
        {
            midiEvent.Velocity = 127;
        }
    }

    /// <summary>
    /// Advances the timer only while playing and not seeking, and while the audible player reports
    /// it is playing; Time.deltaTime here is the fixed step. The first tick after a start or seek
    /// adds the pending offset. Seeking to 30000 ms with a 0.02 s step at speed 1 gives 30000 + 20
    /// = 30020, then 20 more each tick.
    /// </summary>
    async void FixedUpdate()
    {
        if (AppConfig.isSongPlaying && AppConfig.isSongPlaying && !AppConfig.isSongSeeking)
        {
            if (songMidiPlayer.MPTK_IsPlaying)
            {
                if (!AppConfig.songStartedPlayFirstTime)
                {
                    timerPlayback = timerPlayback + newPosition + Time.deltaTime * secondsMultiplierFromSpeed;
                    AppConfig.songStartedPlayFirstTime = true;
                    newPosition = 0f;
                }

                else
                {
                    timerPlayback = timerPlayback + Time.deltaTime * secondsMultiplierFromSpeed;
                }

                if(AppConfig.speedMultiplier > 1)
                {
                    sliderProgress.value = timerPlayback;
                }
                else
                {
                    sliderProgress.value = timerPlayback;
                }

                // The label is formatted from the slider value, which matches timerPlayback unless
                // the slider clamps it to its range.
                SetProgressTime(sliderProgress.value);
            }
        }
    }

    /// <summary>
    /// Formats a millisecond time as mm:ss from the TimeSpan minute and second components, so hours
    /// are dropped. 75000 ms shows 01:15, and 3700000 ms (61 min 40 s) shows 01:40.
    /// </summary>
    void SetProgressTime(float time)
    {
        int currentTimeSeconds = Mathf.RoundToInt(System.TimeSpan.FromMilliseconds(time).Seconds);
        int currentTimeMinutes = System.TimeSpan.FromMilliseconds(time).Minutes;

        //set minutes text
        if (currentTimeMinutes < 10)
        {
            // Values under 10 get a leading zero, and the zero check below yields the same "00".
            // Values of 10 or more are shown as they are.
            timeMinutes = "0" + currentTimeMinutes.ToString();
        }
        if (currentTimeMinutes == 0)
        {
            timeMinutes = "00";
        }
        if (currentTimeMinutes >= 10)
        {
            timeMinutes = currentTimeMinutes.ToString();
        }

        //set seconds text
        if (currentTimeSeconds < 10)
        {
            timeSeconds = "0" + currentTimeSeconds.ToString();
        }
        if (currentTimeSeconds == 0)
        {
            timeSeconds = "00";
        }
        if (currentTimeSeconds >= 10)
        {
            timeSeconds = currentTimeSeconds.ToString();
        }

        // The total time text comes from AppController and is appended unchanged.
        currentTimeText.text = timeMinutes + ":" + timeSeconds + " / " + appController.totalTime + " ;";

        if(progressBigTime.gameObject.activeSelf)
        {
            sliderProgressTime.text = timeMinutes + ":" + timeSeconds;
        }

        // The tempo shown is the player's tempo scaled by speed, so 120 at speed 0.75 shows 90
        // bpm.
        bpmText.text = (songMidiPlayer.MPTK_Tempo * AppConfig.speedMultiplier) + " bpm";
    }

    #region create Notes Section
    /// <summary>
    /// Picks the tube for a note by pitch class. When a class has more than one pitch and its
    /// upper-octave tube is active, any pitch above the first listed one goes to the second tube.
    /// A note that no list holds (transposed out of the MIDI range) has no tube and spawns nothing.
    /// </summary>
    void CreateNote(int noteNumber)
    {
        GameObject notesObj = null;
        string noteName = "";

        // Tube indices 12 to 23 in tubeObjects are read as the upper tubes, C at 12 through B at
        // 23. With pitchesC holding 48 and 60 and tube 12 active, note 60 goes to refC2 and 48 to
        // refC. The checks are separate ifs, so a pitch listed in several classes takes the last
        // match.
        if (midiNotesCheck.pitchesC.Contains(noteNumber))
        {
            noteName = "C";
            notesObj = refC;
            if (midiNotesCheck.pitchesC.Count > 1)
                if (midiNotesCheck.tubeObjects[12].activeSelf)
                {
                    if (noteNumber > midiNotesCheck.pitchesC[0])
                        notesObj = refC2;
                }
        }
        if (midiNotesCheck.pitchesCSharp.Contains(noteNumber))
        {
            noteName = "C#";
            notesObj = refCSharp;
            if (midiNotesCheck.pitchesCSharp.Count > 1)
                if (midiNotesCheck.tubeObjects[13].activeSelf)
                {
                    if (noteNumber > midiNotesCheck.pitchesCSharp[0])
                        notesObj = refCSharp2;
                }
        }
        if (midiNotesCheck.pitchesD.Contains(noteNumber))
        {
            noteName = "D";
            notesObj = refD;
            if (midiNotesCheck.pitchesD.Count > 1)
                if (midiNotesCheck.tubeObjects[14].activeSelf)
                {
                    if (noteNumber > midiNotesCheck.pitchesD[0])
                        notesObj = refD2;
                }
        }
        if (midiNotesCheck.pitchesDSharp.Contains(noteNumber))
        {
            noteName = "D#";
            notesObj = refDSharp;
            if (midiNotesCheck.pitchesDSharp.Count > 1)
                if (midiNotesCheck.tubeObjects[15].activeSelf)
                {
                    if (noteNumber > midiNotesCheck.pitchesDSharp[0])
                        notesObj = refDSharp2;
                }
        }
        if (midiNotesCheck.pitchesE.Contains(noteNumber))
        {
            noteName = "E";
            notesObj = refE;
            if (midiNotesCheck.pitchesE.Count > 1)
                if (midiNotesCheck.tubeObjects[16].activeSelf)
                {
                    if (noteNumber > midiNotesCheck.pitchesE[0])
                        notesObj = refE2;
                }
        }
        if (midiNotesCheck.pitchesF.Contains(noteNumber))
        {
            noteName = "F";
            notesObj = refF;
            if (midiNotesCheck.pitchesF.Count > 1)
                if (midiNotesCheck.tubeObjects[17].activeSelf)
                {
                    if (noteNumber > midiNotesCheck.pitchesF[0])
                        notesObj = refF2;
                }
        }
        if (midiNotesCheck.pitchesFSharp.Contains(noteNumber))
        {
            noteName = "F#";
            notesObj = refFSharp;
            if (midiNotesCheck.pitchesFSharp.Count > 1)
                if (midiNotesCheck.tubeObjects[18].activeSelf)
                {
                    if (noteNumber > midiNotesCheck.pitchesFSharp[0])
                        notesObj = refFSharp2;
                }
        }
        if (midiNotesCheck.pitchesG.Contains(noteNumber))
        {
            noteName = "G";
            notesObj = refG;
            if (midiNotesCheck.pitchesG.Count > 1)
                if (midiNotesCheck.tubeObjects[19].activeSelf)
                {
                    if (noteNumber > midiNotesCheck.pitchesG[0])
                        notesObj = refG2;
                }
        }
        if (midiNotesCheck.pitchesGSharp.Contains(noteNumber))
        {
            noteName = "G#";
            notesObj = refGSharp;
            if (midiNotesCheck.pitchesGSharp.Count > 1)
                if (midiNotesCheck.tubeObjects[20].activeSelf)
                {
                    if (noteNumber > midiNotesCheck.pitchesGSharp[0])
                        notesObj = refGSharp2;
                }
        }
        if (midiNotesCheck.pitchesA.Contains(noteNumber))
        {
            noteName = "A";
            notesObj = refA;
            if (midiNotesCheck.pitchesA.Count > 1)
                if (midiNotesCheck.tubeObjects[21].activeSelf)
                {
                    if (noteNumber > midiNotesCheck.pitchesA[0])
                        notesObj = refA2;
                }
        }
        if (midiNotesCheck.pitchesASharp.Contains(noteNumber))
        {
            noteName = "A#";
            notesObj = refASharp;
            if (midiNotesCheck.pitchesASharp.Count > 1)
                if (midiNotesCheck.tubeObjects[22].activeSelf)
                {
                    if (noteNumber > midiNotesCheck.pitchesASharp[0])
                        notesObj = refASharp2;
                }
        }
        if (midiNotesCheck.pitchesB.Contains(noteNumber))
        {
            noteName = "B";
            notesObj = refB;
            if (midiNotesCheck.pitchesB.Count > 1)
                if (midiNotesCheck.tubeObjects[23].activeSelf)
                {
                    if (noteNumber > midiNotesCheck.pitchesB[0])
                        notesObj = refB2;
                }
        }
        // Notes spawn only while playing or seeking, so events arriving at other times produce
        // nothing.
        if ((AppConfig.isSongPlaying || AppConfig.isSongSeeking) && notesObj != null)
        {
            InstantiateNote(noteName, notesObj, noteNumber);
        }
    }

    /// <summary>
    /// Places a prefab copy at the anchor's x and y under notesParent, with this controller's
    /// rotation. It colours the copy's two image children and labels its text child by pitch class,
    /// then gives it the MIDI number.
    /// </summary>
    void InstantiateNote(string noteName, GameObject notesObj, int midiNoteNum)
    {
        initialNotePosition = new Vector2(notesObj.transform.position.x, notesObj.transform.position.y);

        GameObject noteObj = Instantiate(notePrefab, initialNotePosition, transform.rotation, notesParent.transform);

        // A name outside these twelve cases would keep the previous note's colour.
        switch (noteName)
        {
            case "C":
                noteColor = new Color32(235, 0, 41, 255);
                break;
            case "C#":
                noteColor = new Color32(235, 61, 0, 255);
                break;
            case "D":
                noteColor = new Color32(255, 121, 0, 255);
                break;
            case "D#":
                noteColor = new Color32(255, 187, 0, 255);
                break;
            case "E":
                noteColor = new Color32(245, 236, 0, 255);
                break;
            case "F":
                noteColor = new Color32(164, 236, 8, 255);
                break;
            case "F#":
                noteColor = new Color32(17, 156, 23, 255);
                break;
            case "G":
                noteColor = new Color32(5, 128, 132, 255);
                break;
            case "G#":
                noteColor = new Color32(17, 73, 156, 255);
                break;
            case "A":
                noteColor = new Color32(0, 130, 202, 255);
                break;
            case "A#":
                noteColor = new Color32(51, 11, 96, 255);
                break;
            case "B":
                noteColor = new Color32(145, 72, 153, 255);
                break;
        }

        noteObj.transform.GetChild(0).GetComponent<Image>().color = noteColor;
        
        noteObj.transform.GetChild(1).GetComponent<Image>().color = noteColor;
        noteObj.transform.GetChild(2).GetComponent<TextMeshProUGUI>().text = noteName;
        // This "Note" plus counter name is what TubeHit.Hit searches for; the counter only grows
        // until the scene reloads.
        noteObj.name = "Note" + noteCounter;
        noteObj.GetComponent<NoteController>().midiNoteNum = midiNoteNum;

        noteCounter++;
    }
    #endregion

    /// <summary>
    /// Stores the chosen option as a 1-based track number and reloads the game scene, which runs
    /// Start again with that track.
    /// </summary>
    public void SetTubesTrack()
    {
        tracksDropdown.RefreshShownValue();
        MidiValues.trackNumber = tracksDropdown.value + 1;

        SceneManager.LoadScene("Main/Scenes/Embedded/AstroWhacker");
    }

    /// <summary>
    /// Maps dropdown index 0 to 7 onto speeds in steps of 0.25, i.e. (index + 1) × 0.25, so index 5
    /// gives 1.5; any other index keeps the current multiplier. Both players get the same speed so
    /// the notes and the sound stay in step.
    /// </summary>
    public void SetSpeed()
    {
        switch (appController.speedDropdown.value)
        {
            case 0:
                AppConfig.speedMultiplier = 0.25f;
                break;

            case 1:
                AppConfig.speedMultiplier = 0.5f;
                break;

            case 2:
                AppConfig.speedMultiplier = 0.75f;
                break;

            case 3:
                AppConfig.speedMultiplier = 1f;
                break;

            case 4:
                AppConfig.speedMultiplier = 1.25f;
                break;

            case 5:
                AppConfig.speedMultiplier = 1.5f;
                break;

            case 6:
                AppConfig.speedMultiplier = 1.75f;
                break;

            case 7:
                AppConfig.speedMultiplier = 2f;
                break;

            default:
                break;
        }

        songMidiPlayer.MPTK_Speed = AppConfig.speedMultiplier;
        songNoteBalls.MPTK_Speed = AppConfig.speedMultiplier;
        
        // Once a song is ready, a speed change stops playback and refreshes the scene.
        // secondsMultiplierFromSpeed is recomputed only in Start, so the timer keeps its old rate
        // until Start runs again.
        if(AppConfig.isSongReady)
        {
            AppConfig.isSongPlaying = false;
            AppConfig.isSongReady = false;
            appController.RefreshScene();
        }
    }

    /// <summary>
    /// Seeks both players to the slider position, in milliseconds truncated to a whole number.
    /// Clearing songStartedPlayFirstTime makes FixedUpdate add the new offset on its first tick
    /// after resuming.
    /// </summary>
    public IEnumerator DoSeek()
    {
        progressBigTime.SetActive(true);
        newPosition = 0f;
        sliderProgress.interactable = false;
        float newTime = (int)sliderProgress.value;

        AppConfig.songStartedPlayFirstTime = false;
        
        // Short wait after the label is shown and the slider locked, before the players are moved.
        yield return new WaitForSeconds(0.1f);

        songMidiPlayer.MPTK_Position = newTime;

        // The audible player is paused at the new position, but the note-ball player is not paused
        // here, so it runs on from newTime during the wait before playback resumes.
        songMidiPlayer.MPTK_Pause(-1f);
        songNoteBalls.MPTK_Position = newTime;
        
        newPosition = newTime;
        SetProgressTime(newTime);

        sliderProgressTime.text = "<AT>. . .";

        songNoteBalls.MPTK_Position = newTime;
        
        // Playback resumes 4.1 seconds later through SeekDelayedSequencers.
        StartCoroutine(SeekDelayedSequencers(4.1f, newTime));

        yield return null;
    }

    /// <summary>
    /// Ends a seek after waitingTime by clearing the seeking flag, marking the song as playing and
    /// unpausing the audible player. timerPlayback is reset to 0 with newPosition at the seek
    /// point, so the next playing tick counts on from there.
    /// </summary>
    public IEnumerator SeekDelayedSequencers(float waitingTime, float startTime)
    {
        yield return new WaitForSeconds(waitingTime);
        AppConfig.isSongSeeking = false;
        AppConfig.isSongPlaying = true;

        songMidiPlayer.MPTK_UnPause();

        newPosition = startTime;
        timerPlayback = 0;
        sliderProgress.interactable = true;

        sliderProgress.gameObject.GetComponent<EventTrigger>().enabled = true;

        StartCoroutine(HideProgressBigTime());

        yield return null;
    }

    /// <summary>
    /// Hides the large time label after 1.5 seconds; each call runs its own timer.
    /// </summary>
    IEnumerator HideProgressBigTime()
    {
        yield return new WaitForSeconds(1.5f);
        progressBigTime.SetActive(false);
    }
}
