/*
 * Runs a microphone tuner for guitar or ukulele that steps through the strings one at a time. Each
 * microphone update detects a pitch inside the current string's frequency window and passes it to
 * ProcessTuning. ProcessTuning debounces the readings with timers, sets the needle offset and
 * direction, and decides whether the right semitone is being held. Update adds up the hold time
 * and starts ChangeString once it reaches the threshold. ChangeString then runs DelayStart, which
 * advances currentStringIndex, plays the reference note and either re-enables detection or
 * finishes. currentStringIndex starts at -1, and microphone input is ignored until DelayStart
 * raises it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TunerDialog : Dialog
{
    [Header("Project References")] [SerializeField]
    private GameObject microphonePrefab;

    /// <summary>
    /// Pitch classes (note index modulo 12) expected for each string, in string order;
    /// ProcessTuning compares them with the detected note index % 12.
    /// </summary>
    private readonly int[] guitarTuning = {4, 9, 2, 7, 11, 4};
    private readonly int[] ukuleleTuning = {7, 0, 4, 9};

    private ProfileHandler profileHandler;
    private PitchesRecognizer pitchesRecognizer;
    private MicrophoneManager microphoneManager;


    /// <summary>
    /// Must reference guitarTuning or ukuleleTuning itself, because OnMicrophoneUpdate chooses the
    /// frequency window by reference comparison.
    /// </summary>
    public int[] currentInstrument;
    public string currentInstrumentName;

    private bool isDetecting;
    private bool hasCompletedTuning;
    private bool isPlayingCorrectlyTunedSemitone;
    /// <summary>
    /// Deviation of the detected pitch from the expected note, as a fraction of expectedFrequency *
    /// NextSemitoneFrequencyMultiplier; 1 is used as a full offset for wrong or out-of-range notes,
    /// and 0 centres the needle.
    /// </summary>
    private float percentDifferenceDetectedFromCurrentStep;
    /// <summary>
    /// Index into currentInstrument and the per-string range, sprite and clip arrays; -1 means
    /// tuning has not started yet.
    /// </summary>
    private int currentStringIndex;

    private const float FrequencyTolerancePercentual = 0.15f;
    private const float NextSemitoneFrequencyMultiplier = 0.0293f;

    /// <summary>
    /// Min and max Hz window passed to the pitch analysis for each guitar string; its entry count
    /// must match guitarTuning's six strings.
    /// </summary>
    private readonly List<(float min, float max)> GuitarStringMinMaxFrequencyRange = new List<(float min, float max)>
        {(61, 110), (82, 146), (110, 196), (146, 246), (196, 329), (246, 466)};

    /// <summary>
    /// Per-string windows for the ukulele, matching ukuleleTuning's four entries.
    /// </summary>
    private readonly List<(float min, float max)> UkuleleStringMinMaxFrequencyRange = new List<(float min, float max)>
        {(293, 523), (196, 349), (246, 466), (329, 587)};

    private const float TimeToShowWarningMessage = 1;
    private float timerToShowWarningMessage;

    private const float TimeToShowMovePegMessage = 1;
    private float timerToShowMovePegMessage;

    /// <summary>
    /// Seconds the correct semitone must be held in total before the string counts as done;
    /// warningLight shows the progress toward it.
    /// </summary>
    private float timeToPlayCorrectlyToFinishString = 2.5f;
    private float timerToPlayCorrectlyToFinishString;

    private const float TimeToConsiderCorrect = 0.05f;
    private float timerToConsiderCorrect;

    /// <summary>
    /// Debounce shared by the three wrong-state timers: a wrong reading must add up over 0.2 s
    /// before it resets progress.
    /// </summary>
    private const float TimeToConsiderWrong = 0.2f;
    private float timerToConsiderWrongOutsideSemitones;
    private float timerToConsiderWrongInsideSemitones;
    private float timerToConsiderWrongUntuned;

    [Header("Tuner Objects")] [SerializeField]
    private Image needle;

    [SerializeField] private Image warningLight;

    [SerializeField] private Image fretDisplay;
    
    [SerializeField] private Button buttonFretDisplay;

    [SerializeField] private Sprite[] guitarStrings;
    [SerializeField] private Sprite[] ukuleleStrings;

    [SerializeField] private TextMeshProUGUI currentInstrumentText;

    [SerializeField] private Button buttonInstrumentSwitchLeft;
    [SerializeField] private Button buttonInstrumentSwitchRight;

    [SerializeField] private GameObject tabFinishedTunning;
    [SerializeField] private GameObject circleElements;
    [SerializeField] private Button buttonExitTunerAfterFinish;
    [SerializeField] private Button buttonRestartTuner;

    [SerializeField] private TMP_Dropdown dropdownMicrophone;
    public List<string> microphoneDevicesList;

    [SerializeField] private AudioClip[] tunedNotesGuitar;
    [SerializeField] private AudioClip[] tunedNotesUkulele;

    [SerializeField] private AudioClip successSoundGuitar;
    [SerializeField] private AudioClip successSoundUkulele;

    [SerializeField] private AudioClip soundSuccessString;

    [SerializeField] private Image playerPicture;
    [SerializeField] private Sprite playerGuitarPicture;
    [SerializeField] private Sprite playerUkulelePicture;

    public static TunerDialog Create(Action onExit = null)
    {
        var dialog = (TunerDialog) Create("Dialogs/MiniApps/Tuner Dialog", onExit, onExit);
        dialog.Setup();

        return dialog;
    }

    private void Setup()
    {
        profileHandler = new ProfileHandler();

        if (microphoneManager == null || pitchesRecognizer == null)
        {
            // The prefab is parented to the dialog, so it is destroyed along with it; the
            // recognizer is initialised only when the components are first created.
            var instantiatedPrefab = Instantiate(microphonePrefab, transform);
            microphoneManager = instantiatedPrefab.GetComponent<MicrophoneManager>();
            pitchesRecognizer = instantiatedPrefab.GetComponent<PitchesRecognizer>();
            pitchesRecognizer.Initialize(8192);
        }

        if (!microphoneManager.IsInitialized) RestartMicrophone();

        // Removed again in OnDestroy so a destroyed dialog no longer receives microphone updates.
        microphoneManager.OnUpdate += OnMicrophoneUpdate;

        isDetecting = false;
        hasCompletedTuning = false;

        currentStringIndex = -1;

        // Both arrow buttons call the same toggle, because only two instruments exist.
        buttonInstrumentSwitchLeft.onClick.AddListener(() => { ChangeInstrument(); });
        buttonInstrumentSwitchRight.onClick.AddListener(() => { ChangeInstrument(); });
        buttonExitTunerAfterFinish.onClick.AddListener(() => { Close(); });
        buttonFretDisplay.onClick.AddListener(() => { PlayCurrentString(); });

        // Restart sets index 0 directly rather than -1 and does not use DelayStart, so detection
        // resumes on the first string at once.
        buttonRestartTuner.onClick.AddListener(() =>
        {
            currentStringIndex = 0;

            switch (currentInstrumentName)
            {
                case "Guitar":
                    fretDisplay.sprite = guitarStrings[0];
                    break;
                case "Ukulele":
                    fretDisplay.sprite = ukuleleStrings[0];
                    break;
            }

            SetNextString();
        });

        StartCoroutine(DelayStart());

        if (ProfileHandler.loadedProfileData.tuner == "Guitar")
            playerPicture.sprite = playerGuitarPicture;
        else playerPicture.sprite = playerUkulelePicture;
    }

    private void RestartMicrophone(Action onRestarted = null)
    {
        microphoneManager.StopListening();

        // The saved profile stores the microphone as an index into Microphone.devices; if starting
        // fails, an information dialog is shown.
        microphoneManager.StartListening(Microphone.devices[ProfileHandler.loadedProfileData.microphone],
            () => { onRestarted?.Invoke(); },
            (error) =>
            {
                InformationDialog.Create(Language.Get("cant-play-without-microphone"), null, () => { });
            });
    }

    private IEnumerator DelayStart()
    {
        // Advances from -1 to 0 on the first run, or to the next string after ChangeString. The
        // reference note plays only while the index is in range.
        currentStringIndex++;
        PlayCurrentString();
        if (currentStringIndex < currentInstrument.Length)
        {
            switch (currentInstrumentName)
            {
                case "Guitar":
                    fretDisplay.sprite = guitarStrings[currentStringIndex];
                    break;
                case "Ukulele":
                    fretDisplay.sprite = ukuleleStrings[currentStringIndex];
                    break;
            }
        }

        // After the 0.8 s pause, SetNextString either keeps detection on or, once the index has
        // passed the last string, calls FinishTuning.
        yield return new WaitForSeconds(0.8f);
        isDetecting = true;
        SetNextString();
    }

    protected override void OnDestroy()
    {
        microphoneManager.OnUpdate -= OnMicrophoneUpdate;
        base.OnDestroy();
    }

    /// <summary>
    /// Hold time grows at full speed while the correct semitone is held and drains at half speed
    /// otherwise. For example, 2 s held and then 1 s off leaves 1.5 s.
    /// </summary>
    private void Update()
    {
        if (!isDetecting)
            return;

        if (isPlayingCorrectlyTunedSemitone)
            timerToPlayCorrectlyToFinishString += Time.deltaTime;
        else
        {
            if (timerToPlayCorrectlyToFinishString > 0)
                timerToPlayCorrectlyToFinishString -= Time.deltaTime / 2;
        }

        // ChangeString clears isDetecting at once, so later frames return early and the coroutine
        // is not started again while the timer is still over the limit.
        if (timerToPlayCorrectlyToFinishString >= timeToPlayCorrectlyToFinishString)
            StartCoroutine(ChangeString());

        AnimateTuner();
    }

    private void OnMicrophoneUpdate()
    {
        // Skips analysis before the first string is set and once the index passes the last string.
        if (currentStringIndex == -1) return;

        if (currentStringIndex >= 6)
            return;

        if (currentStringIndex >= currentInstrument.Length)
            return;

        var outOfRange = 0;
        var pitchDetected = 0.0F;

        // Reference comparison picks the window list; the detected pitch and an out-of-range flag
        // (nonzero when outside the window) come back together.
        if (currentInstrument == guitarTuning)
            pitchDetected = pitchesRecognizer.AnalyzeSoundTuner(microphoneManager.AudioSource,
                out outOfRange, GuitarStringMinMaxFrequencyRange[currentStringIndex].min,
                GuitarStringMinMaxFrequencyRange[currentStringIndex].max);

        if (currentInstrument == ukuleleTuning)
            pitchDetected = pitchesRecognizer.AnalyzeSoundTuner(microphoneManager.AudioSource,
                out outOfRange, UkuleleStringMinMaxFrequencyRange[currentStringIndex].min,
                UkuleleStringMinMaxFrequencyRange[currentStringIndex].max);

        if (!hasCompletedTuning)
            ProcessTuning(pitchDetected, outOfRange);
    }

    private int needleDirection = 1;
    private const int NeedlePositionMultiplier = 140;

    private const float MinNeedleSpeed = 1.5f;
    private const float MaxNeedleSpeed = 2.5f;

    private void AnimateTuner()
    {
        // Fill goes from 0 to 1 as the hold timer approaches 2.5 s.
        warningLight.fillAmount = timerToPlayCorrectlyToFinishString / timeToPlayCorrectlyToFinishString;

        // The target y is direction * deviation * 140, so a full offset of 1 puts the needle 140
        // units from centre.
        var distance = Vector2.Distance(needle.transform.localPosition,
            new Vector2(0, (needleDirection) * (percentDifferenceDetectedFromCurrentStep * NeedlePositionMultiplier)));

        float speed;
        // MoveTowards moves at most speed units per frame, not scaled by time: 5 when re-centring,
        // 2.5 when more than 100 units away, otherwise 1.5.
        if (percentDifferenceDetectedFromCurrentStep == 0)
            speed = 5;
        else if (distance > 100)
            speed = MaxNeedleSpeed;
        else
            speed = MinNeedleSpeed;

        needle.transform.localPosition = Vector2.MoveTowards(needle.transform.localPosition,
            new Vector2(0, (needleDirection) * (percentDifferenceDetectedFromCurrentStep * NeedlePositionMultiplier)),
            speed);
    }


    /// <summary>
    /// The checks run in order (no pitch, outside the window, wrong pitch class, out of tolerance,
    /// in tune), and each wrong state has to last TimeToConsiderWrong before it cancels the correct
    /// timer.
    /// </summary>
    private void ProcessTuning(float frequency, int lowerOrHigherThanFrequencyRange)
    {
        if (!isDetecting)
            return;

        // A frequency of -1 means no pitch was found: the needle is hidden and holding stops, so
        // the hold timer starts to drain.
        if (frequency == -1)
        {
            needle.SetAlpha(0.3f);
            needle.gameObject.SetActive(false);

            isPlayingCorrectlyTunedSemitone = false;

            return;
        }

        if (frequency != -1)
            needle.gameObject.SetActive(true);

        needle.SetAlpha(1);

        var analyzedNoteIndex = PitchesRecognizer.PitchToNoteIndex(frequency);
        var analyzedNote = analyzedNoteIndex % 12;

        // Outside the string's window: after 0.2 s the needle goes to full offset, and SetWarning
        // is called only after another second of this state.
        if (lowerOrHigherThanFrequencyRange != 0)
        {
            if (timerToConsiderWrongOutsideSemitones < TimeToConsiderWrong)
            {
                timerToConsiderWrongOutsideSemitones += Time.deltaTime;
                return;
            }

            timerToConsiderCorrect = 0;
            isPlayingCorrectlyTunedSemitone = false;

            percentDifferenceDetectedFromCurrentStep = 1;

            if (timerToShowWarningMessage < TimeToShowWarningMessage)
            {
                timerToShowWarningMessage += Time.deltaTime;
                return;
            }

            SetWarning(true, lowerOrHigherThanFrequencyRange);
            return;
        }
        else
        {
            // In range, the outside timer drains instead of resetting, so short dropouts do not
            // restart the debounce.
            if (timerToConsiderWrongOutsideSemitones > 0)
                timerToConsiderWrongOutsideSemitones -= Time.deltaTime;
        }

        // While this timer is zero or above, it counts down and the reading is skipped. From its
        // reset value of 0 one frame is skipped, and after a warning it must drain before notes
        // are judged again.
        if (timerToShowWarningMessage >= 0)
        {
            timerToShowWarningMessage -= Time.deltaTime;
            return;
        }


        // Wrong pitch class: after the debounce the needle shows a full offset, with its direction
        // pointing toward the nearest note index that has the target pitch class.
        if (analyzedNote != currentInstrument[currentStringIndex])
        {
            //If wrong peg
            if (timerToConsiderWrongInsideSemitones < TimeToConsiderWrong)
            {
                timerToConsiderWrongInsideSemitones += Time.deltaTime;
                return;
            }

            timerToConsiderCorrect = 0;
            isPlayingCorrectlyTunedSemitone = false;

            percentDifferenceDetectedFromCurrentStep = 1;

            if (timerToShowMovePegMessage < TimeToShowMovePegMessage)
                timerToShowMovePegMessage += Time.deltaTime;
            else
                SetWarning(false);

            //Check if pitch detected is higher or lower than the next string frequency
            if (FindClosestCorrectNoteIndex(analyzedNoteIndex, currentInstrument[currentStringIndex]) >
                analyzedNoteIndex)
                needleDirection = -1;
            else
                needleDirection = 1;

            return;
        }
        else
        {
            if (timerToConsiderWrongInsideSemitones > 0)
                timerToConsiderWrongInsideSemitones -= Time.deltaTime;
        }

        // The expected frequency is the exact table frequency of the detected note, so the
        // deviation measures fine tuning within that semitone.
        var expectedFrequency = PitchesRecognizer.Frequencies[analyzedNoteIndex];

        var expectedNextSemitoneFrequency = expectedFrequency * NextSemitoneFrequencyMultiplier;
        var frequencyDifference = Math.Abs(frequency - expectedFrequency);
        // For an expected 110 Hz the divisor is 110 * 0.0293 ≈ 3.22. A reading of 111 Hz gives 1 /
        // 3.22 ≈ 0.31, which is over the 0.15 tolerance; 110.4 Hz gives about 0.12, which passes.
        percentDifferenceDetectedFromCurrentStep = frequencyDifference / expectedNextSemitoneFrequency;

        if (frequency < expectedFrequency)
            needleDirection = -1;
        else
            needleDirection = 1;

        // Out of tolerance for 0.2 s clears the correct state. Coming back within tolerance resets
        // this timer to 0 outright rather than draining it.
        if (percentDifferenceDetectedFromCurrentStep > FrequencyTolerancePercentual)
        {
            if (timerToConsiderWrongUntuned < TimeToConsiderWrong)
            {
                timerToConsiderWrongUntuned += Time.deltaTime;
                return;
            }

            isPlayingCorrectlyTunedSemitone = false;
            timerToConsiderCorrect = 0;
            return;
        }
        else if (timerToConsiderWrongUntuned > 0)
            timerToConsiderWrongUntuned = 0;

        //Is in correct semitone... continue
        SetWarning(false);
        // In tune, the needle is centred, and holding is signalled only after 0.05 s in a row
        // within tolerance.
        percentDifferenceDetectedFromCurrentStep = 0;
        if (timerToConsiderCorrect < TimeToConsiderCorrect)
        {
            timerToConsiderCorrect += Time.deltaTime;
            return;
        }

        isPlayingCorrectlyTunedSemitone = true;
    }

    private IEnumerator ChangeString()
    {
        // Detection is stopped first so that Update and ProcessTuning stop changing state during
        // the pause.
        isDetecting = false;
        isPlayingCorrectlyTunedSemitone = false;

        timerToConsiderWrongOutsideSemitones = 0;
        timerToConsiderWrongInsideSemitones = 0;
        timerToConsiderWrongUntuned = 0;

        timerToConsiderCorrect = 0;

        timerToShowWarningMessage = 0;

        needle.transform.localPosition = Vector3.zero;

        SoundsPlayer.PlaySound(soundSuccessString, 1, 0, 1, playInLoop: false,
            soundIdentifier: $"SuccessStringSound");

        // Earlier tweens on the circle are stopped before the new punch, so repeated successes do
        // not stack scale changes.
        circleElements.transform.DORestart();
        circleElements.transform.DOKill();

        circleElements.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.3f, 5, 1f);

        yield return new WaitForSeconds(0.8f);

        // The hold timer is cleared only after the pause; Update returns early meanwhile because
        // isDetecting is false.
        timerToPlayCorrectlyToFinishString = 0;

        StartCoroutine(DelayStart());
    }

    private void SetWarning(bool value, int lowerOrHigherThanFrequencyRange = 0)
    {
    }

    /// <summary>
    /// Shows the finished tab and plays the success sound for the current instrument;
    /// hasCompletedTuning stops OnMicrophoneUpdate from calling ProcessTuning.
    /// </summary>
    private void FinishTuning()
    {
        tabFinishedTunning.SetActive(true);
        hasCompletedTuning = true;
        isDetecting = false;
        isPlayingCorrectlyTunedSemitone = false;

        if (currentInstrumentName == "Guitar")
            SoundsPlayer.PlaySound(successSoundGuitar, 1, 0, 1, playInLoop: false,
                soundIdentifier: $"SuccessGuitar");
        else
            SoundsPlayer.PlaySound(successSoundUkulele, 1, 0, 1, playInLoop: false,
                soundIdentifier: $"SuccessUkulele");
    }

    /// <summary>
    /// Past the last string this finishes tuning; otherwise it hides the finished tab and turns
    /// detection on for the current index.
    /// </summary>
    private void SetNextString()
    {
        if (currentStringIndex >= currentInstrument.Length)
        {
            isDetecting = false;
            FinishTuning();
            return;
        }

        hasCompletedTuning = false;
        tabFinishedTunning.SetActive(false);
        isDetecting = true;
    }

    /// <summary>
    /// Tests offsets 0 to 5, upward before downward, and returns the first note index whose pitch
    /// class matches. For example, index 40 (class 4) and target 7 give 43. A class exactly six
    /// semitones away is not reached and yields -1.
    /// </summary>
    private int FindClosestCorrectNoteIndex(int indexToLook, int semitoneToCheck)
    {
        var closestIndex = -1;

        for (var i = 0; i < 6; i++)
        {
            if ((indexToLook + i) % 12 == semitoneToCheck)
                return indexToLook + i;
            if ((indexToLook - i) % 12 == semitoneToCheck)
                return indexToLook - i;
        }

        return closestIndex;
    }

    /// <summary>
    /// Switches to the other instrument and restarts at its first string, showing its sprite and
    /// playing its reference note.
    /// </summary>
    public void ChangeInstrument()
    {
        currentStringIndex = 0;

        if (currentInstrumentName == "Guitar")
        {
            playerPicture.sprite = playerUkulelePicture;
            currentInstrumentName = "Ukulele";
            currentInstrumentText.text = "Ukulele";
            currentInstrument = ukuleleTuning;
            fretDisplay.sprite = ukuleleStrings[0];
            PlayCurrentString();
            SetNextString();
        }
        else
        {
            playerPicture.sprite = playerGuitarPicture;
            currentInstrumentName = "Guitar";
            currentInstrumentText.text = "Guitar";
            currentInstrument = guitarTuning;
            fretDisplay.sprite = guitarStrings[0];
            PlayCurrentString();
            SetNextString();
        }
    }

    /// <summary>
    /// Any value other than "Guitar" loads the ukulele.
    /// </summary>
    public void LoadSavedInstrument(string instrumentToLoad)
    {
        currentStringIndex = 0;

        if (instrumentToLoad == "Guitar")
        {
            currentInstrumentName = "Guitar";
            currentInstrumentText.text = "Guitar";
            currentInstrument = guitarTuning;
            fretDisplay.sprite = guitarStrings[0];
            PlayCurrentString();
            SetNextString();
        }
        else
        {
            currentInstrumentName = "Ukulele";
            currentInstrumentText.text = "Ukulele";
            currentInstrument = ukuleleTuning;
            fretDisplay.sprite = ukuleleStrings[0];
            PlayCurrentString();
            SetNextString();
        }
    }

    /// <summary>
    /// Clips are indexed by string index, so each clip array needs an entry for every string of its
    /// instrument. The fade is called with the same "StringSound" id right after playing.
    /// </summary>
    private void PlayCurrentString()
    {
        if (currentStringIndex < currentInstrument.Length)
        {
            if (currentInstrumentName == "Guitar")
            {
                SoundsPlayer.PlaySound(tunedNotesGuitar[currentStringIndex], 0.5f, 0, 1, playInLoop: false,
                    soundIdentifier: $"StringSound");
                SoundsPlayer.FadeSoundsWithId("StringSound", 0f, 0.8f);
            }
            else
            {
                SoundsPlayer.PlaySound(tunedNotesUkulele[currentStringIndex], 0.5f, 0, 1, playInLoop: false,
                    soundIdentifier: "StringSound");
                SoundsPlayer.FadeSoundsWithId("StringSound", 0f, 0.8f);
            }
        }
    }
}
