/*
 * Sets up and runs a MIDI playback scene. Start reads settings kept in the static AppConfig and
 * MidiValues classes, points two MidiExternalPlayer instances at the same file with the same
 * transposition and speed, wires every button, and leaves the scene stopped. Play, pause, resume
 * and stop keep AppConfig.isSongPlaying and isSongPaused in step with both players, the progress
 * slider and the sidebar opacity. Importing a file or changing transposition writes new values
 * into AppConfig and reloads the scene, and Start then rebuilds everything from those values. The
 * options panel is shown and hidden by coroutines that animate a RectMask2D's padding while the
 * options button spins.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TMPro;
using UnityEngine.UI;
using MidiPlayerTK;
using DG.Tweening;

public class AppController : MonoBehaviour
{
    [SerializeField] GameObject whiteOverlay;
    [SerializeField] TracksController tracksController = default;
    [SerializeField] MidiExternalPlayer songMidiPlayer = default;
    /// <summary>
    /// Loaded with the same file, transposition and speed as songMidiPlayer; its start event fills
    /// mptkEvents, so both players must be changed together to keep them in step.
    /// </summary>
    [SerializeField] MidiExternalPlayer songNoteBalls = default;
    [SerializeField] MidiStreamPlayer midiStreamPlayer = default;
    [SerializeField] MidiNotesCheck midiNotesCheck = default;
    [SerializeField] GameObject loadingOverlay = default;
    [SerializeField] public TMP_Dropdown speedDropdown = default;
	[SerializeField] public TextMeshProUGUI textFileName = default;
    [SerializeField] public Button buttonChangeTrack = default;
    [SerializeField] GameObject tracklistObj = default;
    [SerializeField] public Button buttonImportFile = default;
    [SerializeField] Button buttonImportBackground = default;
    [SerializeField] Button buttonKeysSwitch = default;
    [SerializeField] Button buttonGameMode = default;
    [SerializeField] public GameObject scoreObj = default;
    [SerializeField] public Button buttonPlay = default;
    [SerializeField] public Button buttonPause = default;
    [SerializeField] public Button buttonStop = default;
    [SerializeField] public Button buttonQuitApp = default;
    [SerializeField] public Button buttonDonation = default;
    [SerializeField] Button buttonTransposeIncrease = default;
    [SerializeField] Button buttonTransposeDecrease = default;
    [SerializeField] GameObject spectrumAnalysersObj = default;
    [SerializeField] StreamingAssetsImageLoader backgroundImageLoader = default;
    [SerializeField] GameObject backgroundImage = default;
    [SerializeField] Image customBackgroundImage = default;
    [SerializeField] Transform transformInstrument = default;
    [SerializeField] Transform transformReferences = default;
    [SerializeField] TextMeshProUGUI transposeValueText = default;
    [SerializeField] GameController gameController = default;
    [SerializeField] GameObject messageDiscreteMenu = default;
    [SerializeField] Canvas midiNotesCanvas = default;
    [SerializeField] Button buttonOptions = default;
    [SerializeField] GameObject sliderObj = default;
    [SerializeField] RectMask2D optionsMask = default;
    [SerializeField] Transform sliderTopReference = default;
    [SerializeField] Image imagePlayPauseButton = default;
    [SerializeField] Sprite spritePlayButton = default;
    [SerializeField] Sprite spritePauseButton = default;
    [SerializeField] GameObject sidebarObj = default;
    [SerializeField] RectTransform adjustsObj = default;
    [SerializeField] RectTransform labelSpeed = default;
    /// <summary>
    /// Every event of the loaded file, read when songNoteBalls starts playing (range 0 to
    /// long.MaxValue).
    /// </summary>
    public List<MPTKEvent> mptkEvents;

    /// <summary>
    /// Flipped only at the end of OptionsMaskOpen or OptionsMaskClose, so it stays at its old value
    /// while an animation is still running; RotateElmo relies on this to know when to stop.
    /// </summary>
    bool isOptionsVisible = true;
    /// <summary>
    /// Set to the song length as "mm:ss" when songMidiPlayer starts.
    /// </summary>
    public string totalTime;
    string totalTimeMinutes;
    string totalTimeSeconds;

    async void Start()
    {
        // The result is written to AppConfig.screenAspectRatio.
        GetScreenAspectRatio(); // for Background Scaler
        Destroy(GameObject.Find("Ambience Sound"));
        loadingOverlay.SetActive(true);
        MoveSliderToTop();

        // A path left by ImportMidiFile before the scene reload replaces the configured file, so
        // the imported song is the one loaded here.
        if (AppConfig.importedFilePath != "")
        {
            AppConfig.midiFile = AppConfig.importedFilePath;
        }

		songMidiPlayer.MPTK_MidiName = Path.Combine ("file://" + AppConfig.midiFile);
        songNoteBalls.MPTK_MidiName = Path.Combine("file://" + AppConfig.midiFile);
        songMidiPlayer.transpose = AppConfig.transposeValue;
        songMidiPlayer.MPTK_Speed = AppConfig.speedMultiplier;
        songNoteBalls.transpose = AppConfig.transposeValue;
        songNoteBalls.MPTK_Speed = AppConfig.speedMultiplier;

        // On Event start Play Midi Set Things on Play
        songMidiPlayer.OnEventStartPlayMidi.AddListener((midiname) =>
        {
            // Set voices volume after Load
            for (int channel = 0; channel < songMidiPlayer.MPTK_ChannelCount(); channel++)
            {
                // Every channel is first set to 0.3, then the selected channel
                // (MidiValues.channelNumber) is overridden: silent in game mode, full volume
                // otherwise.
                songMidiPlayer.MPTK_ChannelVolumeSet(channel, 0.3f);
            }

            if (AppConfig.gameMode)
            {
                songMidiPlayer.MPTK_ChannelVolumeSet(MidiValues.channelNumber, 0f);
            }
            else
            {
                songMidiPlayer.MPTK_ChannelVolumeSet(MidiValues.channelNumber, 1f);
            }



            // Setting the Slider Timecode UI Texts

            tracksController.sliderProgress.maxValue = songMidiPlayer.MPTK_DurationMS;

            // Minutes and Seconds are TimeSpan components, each in 0–59. Example: 125,400 ms gives
            // 2 minutes and 5 seconds, so totalTime becomes "02:05".
            var totalSeconds = Mathf.RoundToInt(TimeSpan.FromMilliseconds(songMidiPlayer.MPTK_DurationMS).Seconds);
            var totalMinutes = TimeSpan.FromMilliseconds(songMidiPlayer.MPTK_DurationMS).Minutes;

            // The three checks run in order; for 0 both the first and second apply and both give
            // "00". Examples: 7 gives "07", 12 gives "12".
            if (totalMinutes < 10)
            {
                totalTimeMinutes = "0" + totalMinutes.ToString();
            }

            if (totalMinutes == 0)
            {
                totalTimeMinutes = "00";
            }

            if (totalMinutes >= 10)
            {
                totalTimeMinutes = totalMinutes.ToString();
            }



            if (totalSeconds < 10)
            {
                totalTimeSeconds = "0" + totalSeconds.ToString();
            }

            if (totalSeconds == 0)
            {
                totalTimeSeconds = "00";
            }

            if (totalSeconds >= 10)
            {
                totalTimeSeconds = totalSeconds.ToString();
            }


            totalTime = totalTimeMinutes + ":" + totalTimeSeconds;

        });

        // On Event Start Play Midi End Play Functions
        songMidiPlayer.OnEventEndPlayMidi.AddListener(EndPlay);

        songNoteBalls.OnEventStartPlayMidi.AddListener((midiname) =>
        {
            // Runs on every start of this player, so mptkEvents is rebuilt from scratch after a
            // stop and replay.
            mptkEvents = songNoteBalls.MPTK_ReadMidiEvents(0, long.MaxValue);
            
        });


        // Updating Transpose text indicator
        string plus = "";

        // Only positive values need a "+"; negative ones already carry "-" from ToString, and zero
        // shows as "0".
        if (AppConfig.transposeValue > 0)
        {
            plus = "+";
        }

        transposeValueText.text = plus + AppConfig.transposeValue.ToString();


        // Keeps Unity updating, and so playing, while the window is not focused.
        Application.runInBackground = true;
        AppConfig.songStarted = false;



        // Set dropdown speed get from config
        switch (AppConfig.speedMultiplier)
        {
            // Exact float matches work because each of these steps of 0.25 can be stored exactly.
            // They map 0.25–2.0 to dropdown entries 0–7, e.g. 1.25 selects entry 4. Any other
            // value leaves the dropdown as it was.
            case 0.250f:
                speedDropdown.value = 0;
                break;
            case 0.5f:
                speedDropdown.value = 1;
                break;
            case 0.75f:
                speedDropdown.value = 2;
                break;
            case 1f:
                speedDropdown.value = 3;
                break;
            case 1.25f:
                speedDropdown.value = 4;
                break;
            case 1.5f:
                speedDropdown.value = 5;
                break;
            case 1.75f:
                speedDropdown.value = 6;
                break;
            case 2f:
                speedDropdown.value = 7;
                break;
        }
        // Needed so the dropdown caption shows the value set in code.
        speedDropdown.RefreshShownValue();


        // Buttons Call Function
        buttonOptions.onClick.AddListener(() =>
        {
            OptionsVisibilitySwitch();
        });

        buttonPlay.onClick.AddListener(() =>
        {
            // The sprite toggles on every click, before the branch below decides between resuming,
            // starting or pausing.
            if (imagePlayPauseButton.sprite == spritePauseButton)
            {
                imagePlayPauseButton.sprite = spritePlayButton;
            }
            else
            {
                imagePlayPauseButton.sprite = spritePauseButton;
            }


            // Paused resumes, stopped starts from the beginning, and playing pauses. The options
            // panel is closed only when playback starts or resumes.
            if (AppConfig.isSongPaused)
            {
                DoResumePlay();

                if (isOptionsVisible)
                {
                    StartCoroutine(OptionsMaskClose());
                }
            }
            else
            {
                if (!AppConfig.isSongPlaying)
                {
                    DoPlay();

                    if (isOptionsVisible)
                    {
                        StartCoroutine(OptionsMaskClose());
                    }
                }
                else
                {
                    DoPause();
                }
            }
        });

        buttonPause.onClick.AddListener(() =>
        {
            DoPause();
        });

        buttonStop.onClick.AddListener(() =>
        {
            DoStop();

            if (!isOptionsVisible)
            {
                if (AppConfig.isSongPlaying || AppConfig.isSongSeeking)
                {
                    StartCoroutine(OptionsMaskOpen(0f));
                }
            }
        });

        buttonChangeTrack.onClick.AddListener(() =>
        {
            ChangeImportTrack();
        });

        buttonImportFile.onClick.AddListener(() =>
        {
            // Note objects are cleared before the dialog opens. A cancelled dialog returns an
            // empty array and nothing else happens.
            DestroyAllNoteObjects();
            string[] paths = new string[] { "" };
            // Single selection, filtered to "mid" files.
            paths = SFB.StandaloneFileBrowser.OpenFilePanel(Language.Get("import-midi-file"), "", "mid", false);
            if (paths.Length != 0)
            {
                string fileName = paths[0];
                // ImportMidiFile reloads the scene about 2 s later; the panel animation is only
                // visible until then.
                StartCoroutine(ImportMidiFile(Path.Combine(fileName)));
                StartCoroutine(OptionsMaskOpen(0f));
            }

        });

        buttonImportBackground.onClick.AddListener(() =>
        {
            DoPause();
            string[] paths = new string[] { "" };
            paths = SFB.StandaloneFileBrowser.OpenFilePanel(Language.Get("import-background"), "", "png", false);
            if (paths.Length != 0)
            {
                string fileName = paths[0];
                // ImportBackgroundFile does all its work before its only yield, so it finishes
                // inside this StartCoroutine call. The StopAllCoroutines in the DoStop below
                // cannot cut it short.
                StartCoroutine(ImportBackgroundFile(fileName));
            }
            DoStop();
        });

        if (AppConfig.isKeysOn == false)
        {
            buttonKeysSwitch.gameObject.GetComponent<Image>().SetAlpha(0.25f);
        }


        // Background Image

        if (AppConfig.customBackgroundFile != "")
        {
            // A background chosen earlier is stored in AppConfig and applied again on every scene
            // load.
            StartCoroutine(ImportBackgroundFile(AppConfig.customBackgroundFile));
        }



        // Setup Buttons Call
        buttonTransposeIncrease.onClick.AddListener(() =>
        {
            // Transposition stays within ±12 semitones. The value is written to AppConfig and to
            // both players, then the scene is reloaded after 0.25 s so the song restarts with it.
            if (AppConfig.transposeValue + 1 <= 12)
            {
                AppConfig.transposeValue = AppConfig.transposeValue + 1;
                songMidiPlayer.transpose = songMidiPlayer.transpose + 1;
                songNoteBalls.transpose = songNoteBalls.transpose + 1;

                if (AppConfig.transposeValue > 0)
                {
                    transposeValueText.text = "+" + AppConfig.transposeValue.ToString();
                }
                else
                {
                    transposeValueText.text = AppConfig.transposeValue.ToString();
                }

                songMidiPlayer.MPTK_Stop();
                songNoteBalls.MPTK_Stop();

                StopCoroutine("DelayedSceneRefresh");
                StartCoroutine(DelayedSceneRefresh(0.25f));
            }

        });

        buttonTransposeDecrease.onClick.AddListener(() =>
        {
            // The stop and reload below are outside this check, so they also run when the value is
            // already at −12.
            if (AppConfig.transposeValue - 1 >= -12)
            {
                AppConfig.transposeValue = AppConfig.transposeValue - 1;
                songMidiPlayer.transpose = songMidiPlayer.transpose - 1;
                songNoteBalls.transpose = songNoteBalls.transpose - 1;

                if (AppConfig.transposeValue > 0)
                {
                    transposeValueText.text = "+" + AppConfig.transposeValue.ToString();
                }
                else
                {
                    transposeValueText.text = AppConfig.transposeValue.ToString();
                }

            }

            songMidiPlayer.MPTK_Stop();
            songNoteBalls.MPTK_Stop();

            StopCoroutine("DelayedSceneRefresh");
            StartCoroutine(DelayedSceneRefresh(0.25f));
        });

        buttonGameMode.onClick.AddListener(() =>
        {
            if (AppConfig.gameMode)
            {
                // Alpha 100 of 255 dims the button while game mode is off; it is fully opaque
                // while on. Both branches stop playback.
                buttonGameMode.GetComponent<Image>().color = new Color32(255, 255, 255, 100);
                AppConfig.gameMode = false;
                scoreObj.SetActive(false);
                gameController.GameModeOff();
                DoStop();
            }
            else
            {
                buttonGameMode.GetComponent<Image>().color = new Color32(255, 255, 255, 255);
                AppConfig.gameMode = true;
                scoreObj.SetActive(true);
                gameController.GameModeOn();
                DoStop();
            }
        });

        buttonDonation.onClick.AddListener(() =>
        {
            DonationDialog.Create(null);
        });

        buttonQuitApp.onClick.AddListener(() =>
        {
            AppConfirmationDialog.Create(Language.Get("quit-confirm"), () =>
            {
                QuitApp();
            });
        });

        // Declare Song and Current Track Name

        if (AppConfig.libraryFileNumber == 0)
        {
			// A libraryFileNumber of 0 means a file from disk. Other values are 1-based positions
			// in AstroTracks.Tracks, e.g. 3 shows Tracks[2].
			textFileName.text = "<i>" + Language.Get("now-playing") + "</i> <b>" + Path.GetFileName (AppConfig.midiFile) + "</b>";
		} else
		{
			textFileName.text = "<i>" + Language.Get("now-playing") + "</i> <b>" + AstroTracks.Tracks[AppConfig.libraryFileNumber - 1] + "</b>";
		}
		



        // The slider stays locked until DoResumePlay unlocks it outside game mode.
        tracksController.sliderProgress.interactable = false;
        tracksController.sliderProgress.gameObject.GetComponent<EventTrigger>().enabled = false;



        SetReferencesPosition();
        DestroyAllNoteObjects();

        // Marked hidden so that OpenSplashScreen animates the panel open and RotateElmo turns in
        // the opening direction.
        isOptionsVisible = false;
        // DoStop calls StopAllCoroutines, so the coroutines this scene needs are started after it.
        DoStop();

        StartCoroutine(OpenSplashScreen());
        StartCoroutine(SetKeysButtonAlphaLately());

        // Forces an immediate layout pass so adjustsObj has its correct size in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(adjustsObj);
    }

    IEnumerator RefreshAfterFileWrite(string fileName)
    {
        yield return new WaitForSeconds(5f);
        // Imports a file from Application.persistentDataPath after a 5 s wait.
        StartCoroutine(ImportMidiFile(Application.persistentDataPath + "/" + fileName));
    }

    public void ChangeImportTrack()
    {
        tracklistObj.SetActive(true);
        // ImportMidiFile puts the label back at y 150.
        textFileName.transform.SetPositionY(350);
        SetAllChildrenAlpha(scoreObj, 0.05f);
    }

    IEnumerator SetKeysButtonAlphaLately()
    {
        yield return new WaitForSeconds(1.5f);
        // Dims the keys button 1.5 s after the scene starts.
        buttonKeysSwitch.GetComponent<Image>().SetAlpha(0.25f);
    }

    IEnumerator OpenSplashScreen()
    {
        // Waits frame by frame until at least one object tagged "TubeButton" exists.
        while (GameObject.FindGameObjectsWithTag("TubeButton").Length == 0)
        {
            yield return null;
        }


        // The welcome dialog appears only on the first visit, and the panel opens when the dialog
        // is closed. QuitApp clears the flag, so it appears again after leaving and coming back.
        if (!AppConfig.showedSplashScreen)
        {
            WelcomeSplashDialog.Create(() =>
           {
                StartCoroutine(SplashClose());

            });

            AppConfig.showedSplashScreen = true;
        }
        else
        {
            StartCoroutine(OptionsMaskOpen(0.25f));


        }
    }

    IEnumerator SplashClose()
    {
        StartCoroutine(OptionsMaskOpen(0.25f));

        // GetInt returns 0 for a missing key, so the warning shows on the first close. The count
        // then goes 1 to 5 without a warning, and at 5 it resets to 0. The warning therefore
        // appears on closes 1, 7, 13 and so on.
        int touchWarningCount = PlayerPrefs.GetInt("touchWarningCount");

        if (touchWarningCount == 0)
        {
            AppMessageDialog.Create(Language.Get("touch-warning"), null);
            PlayerPrefs.SetInt("touchWarningCount", (touchWarningCount + 1));
        }

        else if (touchWarningCount == 5)
        {
            PlayerPrefs.SetInt("touchWarningCount", 0);
        }

        else
        {
            PlayerPrefs.SetInt("touchWarningCount", (touchWarningCount + 1));
        }

        yield return null;
    }


    public IEnumerator ImportMidiFile(string sourceFile)
    {
        // Everything below until the reload runs behind the loading overlay.
        loadingOverlay.SetActive(true);

        // An import resets part, channel, speed, transposition and library index to defaults, so
        // settings from the previous song are not carried over into the reload.
        MidiValues.trackNumber = 1;
        MidiValues.channelNumber = 1;
        AppConfig.speedMultiplier = 1.00f;
        AppConfig.transposeValue = 0;
        AppConfig.libraryFileNumber = 0;

        string fileName = Path.GetFileName(sourceFile);

        textFileName.transform.SetPositionY(150);

        if (AppConfig.libraryFileNumber != 0)
        {
            textFileName.text = "<i>" + Language.Get("now-playing") + "</i> <b>" + fileName + "</b>";
        } else
        {
            textFileName.text = "<i>" + Language.Get("importing-file") + "</i>";
        }

        // Start reads this after the reload and uses it as the MIDI file.
        AppConfig.importedFilePath = sourceFile;

        // The overlay and the "importing" label stay up for 2 s before RefreshScene runs.
        yield return new WaitForSeconds(2f);

        RefreshScene();
    }


    IEnumerator ImportBackgroundFile(string sourceFile)
    {
        loadingOverlay.SetActive(true);

        string fileName = Path.GetFileName(sourceFile);
        // The path is kept in AppConfig so Start can apply the background again after any scene
        // reload.
        Sprite spriteBackground = backgroundImageLoader.GetSpritefromImage(sourceFile);

        AppConfig.customBackgroundFile = sourceFile;

        // The default background is hidden and the custom image is stretched to its rect, because
        // preserveAspect is off.
        backgroundImage.SetActive(false);

        loadingOverlay.SetActive(false);

        backgroundImageLoader.enabled = true;
        customBackgroundImage.gameObject.SetActive(true);
        customBackgroundImage.sprite = spriteBackground;
        customBackgroundImage.preserveAspect = false;


        yield return null;
    }

    public void DoPlay()
    {
        // Play stays disabled during the 4 s lead-in given to tracksController.
        buttonPlay.interactable = false;
        tracksController.sliderProgressTime.text = "<AT>. . .";

        // Only the note player is started directly here; the rest of the start-up runs through
        // tracksController.PlayDelayedSequencers.
        songNoteBalls.MPTK_Play();

        AppConfig.isSongPaused = false;
        AppConfig.isSongPlaying = true;
        tracksController.sliderProgress.interactable = false;

        SetSideBarAlpha(true, 0.3f);

        StartCoroutine(MenuDiscreteModeMessage());
        StartCoroutine(tracksController.PlayDelayedSequencers(4f));

        AppConfig.songStarted = true;
        spectrumAnalysersObj.SetActive(true);
        // Cleared so that a score can be shown again at the end of this run.
        GameConfig.showedScore = false;
    }

    /// <summary>
    /// Unpauses both players together. The progress slider can be dragged only outside game mode.
    /// </summary>
    public void DoResumePlay()
    {
        AppConfig.isSongPaused = false;
        songMidiPlayer.MPTK_UnPause();
        songNoteBalls.MPTK_UnPause();
        AppConfig.isSongPlaying = true;
        AppConfig.songStarted = true;
        spectrumAnalysersObj.SetActive(true);

        if (!AppConfig.gameMode)
        {
            tracksController.sliderProgress.interactable = true;
        }

        SetSideBarAlpha(true, 0.3f);

        StartCoroutine(MenuDiscreteModeMessage());
    }

    /// <summary>
    /// Pauses both players, hides the spectrum analysers and locks the slider until the next
    /// resume.
    /// </summary>
    public void DoPause()
    {
        AppConfig.isSongPaused = true;
        AppConfig.isSongPlaying = false;

        songMidiPlayer.MPTK_Pause(-1);
        songNoteBalls.MPTK_Pause(-1);
        spectrumAnalysersObj.SetActive(false);
        tracksController.sliderProgress.interactable = false;

        SetSideBarAlpha(false, 1f);
    }

    /// <summary>
    /// Resets both players to position 0 and clears the playback counters on tracksController.
    /// StopAllCoroutines ends every coroutine run by this component, including the options
    /// animations and the lead-in.
    /// </summary>
    public void DoStop()
    {
        DestroyAllNoteObjects();
        StopAllCoroutines();

        AppConfig.isSongPaused = false;
        songMidiPlayer.MPTK_Stop();
        songMidiPlayer.MPTK_Position = 0;
        songNoteBalls.MPTK_Stop();
        songNoteBalls.MPTK_Position = 0;
        AppConfig.isSongPlaying = false;
        tracksController.sliderProgress.value = 0;
        spectrumAnalysersObj.SetActive(false);
        tracksController.sliderProgressTime.text = "00:00";
        tracksController.noteCounter = 0;
        AppConfig.songStartedPlayFirstTime = false;
        tracksController.timerPlayback = 0f;
        tracksController.newPosition = 0f;

        tracksController.sliderProgress.interactable = false;
        tracksController.sliderProgress.GetComponent<EventTrigger>().enabled = false;


        imagePlayPauseButton.sprite = spritePlayButton;
        // A stop in the lead-in ends PlayDelayedSequencers above, which would enable Play again.
        buttonPlay.interactable = true;

        // Score
        if (AppConfig.gameMode && GameConfig.gameScore > 0)
        {
            // Started after StopAllCoroutines above, so the score display is not cut short by this
            // same call.
            StartCoroutine(gameController.ShowScore());
        }

        SetSideBarAlpha(false, 1f);
    }

    /// <summary>
    /// Called from songMidiPlayer's end event. In game mode with a positive score only the score is
    /// shown; otherwise the scene returns to its stopped state.
    /// </summary>
    public void EndPlay(string midiname, EventEndMidiEnum reason)
    {
        // Score
        if (AppConfig.gameMode && GameConfig.gameScore > 0)
        {
            StartCoroutine(gameController.ShowScore());
        }
        else
        {
            DoStop();
        }
    }

    void OnGUI()
    {
        // e.isKey is true for both key-down and key-up events, so each key press reaches these
        // checks twice.
        Event e = Event.current;
        if (e.isKey)
        {
            if (e.keyCode == KeyCode.X)
            {
                // X reloads this scene.
                SceneManager.LoadScene("Main/Scenes/Embedded/AstroWhacker");
            }

            if (e.keyCode == KeyCode.Z)
            {
                GameObject.Find("Loading").SetActive(false);
            }



            if (Event.current.modifiers == EventModifiers.Alt)
            {
                KeyCode keyCode = Event.current.keyCode;

                if (keyCode == KeyCode.I)
                {
                    buttonImportBackground.gameObject.SetActive(true);
                }
            }
        }
    }

    public void OptionsVisibilitySwitch()
    {
        if (isOptionsVisible)
        {
            StopCoroutine(OptionsMaskOpen(0f));
            StartCoroutine(OptionsMaskClose());
            // A higher sortingOrder draws this canvas over canvases with lower values, so notes
            // show above the scene while the panel is hidden.
            midiNotesCanvas.sortingOrder = 3;
            SetSideBarAlpha(true, 0.3f);

            StartCoroutine(MenuDiscreteModeMessage());

        }
        else
        {
            StopCoroutine(OptionsMaskClose());
            StartCoroutine(OptionsMaskOpen(0f));
            midiNotesCanvas.sortingOrder = 0;
            SetSideBarAlpha(false, 1f);
        }
    }


    /// <summary>
    /// Grows the mask's right padding from 0 in steps of 35 until it reaches 2000: 58 steps, the
    /// last at 1995. The soft edge of 70 is set before the first step. The options button is locked
    /// while this runs.
    /// </summary>
    public IEnumerator OptionsMaskClose()
    {
        tracklistObj.SetActive(false);

        MoveSliderToTop();
        StartCoroutine(RotateElmo());
        buttonOptions.interactable = false;

        float xLimit = 0f;

        optionsMask.softness = new Vector2Int(70, 0);

        while (xLimit < 2000)
        {
            optionsMask.padding = new Vector4(90, -300, xLimit, -300);
            xLimit += 35;
            // A wait this short resumes on a later frame, so each step takes about one frame.
            yield return new WaitForSeconds(.0001f);
        }

        // RotateElmo was started while this flag was true, and it exits on its own once the flag
        // turns false here.
        isOptionsVisible = false;
        buttonOptions.interactable = true;

        StopCoroutine("RotateElmo");
    }

    /// <summary>
    /// Shrinks the right padding from 1820 to 0 in steps of 35, 53 steps in all, so the panel ends
    /// fully uncovered.
    /// </summary>
    public IEnumerator OptionsMaskOpen(float timeToWait)
    {
        tracklistObj.SetActive(false);
        yield return new WaitForSeconds(timeToWait);

        // A delay above zero marks an automatic opening, which plays the button's click sound as
        // if it had been pressed.
        if (timeToWait != 0)
        {
            ButtonAddons buttonAddons = buttonOptions.gameObject.GetComponent<ButtonAddons>();
            buttonAddons.PlayButtonSound(buttonAddons.ClickSound);
        }

        StartCoroutine(RotateElmo());
        MoveSliderToSideBar();
        buttonOptions.interactable = false;
        float xLimit = 1820f;

        while (xLimit >= 0)
        {
            optionsMask.padding = new Vector4(90f, -300f, xLimit, -300f);
            xLimit -= 35f;
            yield return new WaitForSeconds(.001f);
        }

        isOptionsVisible = true;
        // The soft edge is removed once the panel is fully open.
        optionsMask.softness = new Vector2Int(0, 0);
        buttonOptions.interactable = true;

        StopCoroutine("RotateElmo");
    }

    /// <summary>
    /// The direction is chosen from the flag when the coroutine starts, and rotation continues
    /// until the flag flips. It uses Time.fixedDeltaTime each frame, so each frame turns 250 × that
    /// step, e.g. 5 degrees with a step of 0.02.
    /// </summary>
    IEnumerator RotateElmo()
    {
        if (isOptionsVisible)
        {
            while (isOptionsVisible)
            {
                buttonOptions.transform.Rotate(new Vector3(0, 0, 250) * Time.fixedDeltaTime);
                yield return null;
            }
        }
        else
        {
            while (!isOptionsVisible)
            {
                buttonOptions.transform.Rotate(new Vector3(0, 0, -250) * Time.fixedDeltaTime);
                yield return null;
            }
        }
    }

    private void MoveSliderToTop()
    {
        var loc = sliderObj.transform;
        // DOTween moves the slider over 0.5 s to the height of sliderTopReference.
        loc.DOLocalMoveY(sliderTopReference.position.y, 0.5f);
    }

    private void MoveSliderToSideBar()
    {
        var loc = sliderObj.transform;
        // Moves the slider to local y −20 over 0.5 s.
        loc.DOLocalMoveY(-20, 0.5f);
    }

    IEnumerator MenuDiscreteModeMessage()
    {
        // Shown for 3 s each time playback starts, resumes or the panel is hidden.
        messageDiscreteMenu.SetActive(true);
        yield return new WaitForSeconds(3f);
        messageDiscreteMenu.SetActive(false);
    }

    public void DestroyAllNoteObjects()
    {
        // Finds every active object tagged "MidiNoteBall". Destroy takes effect at the end of the
        // frame.
        GameObject[] allNoteObjects = GameObject.FindGameObjectsWithTag("MidiNoteBall");

        foreach (var noteObject in allNoteObjects)
        {
            Destroy(noteObject);
        }
    }

    public void RefreshScene()
    {
        // Only static settings such as AppConfig, MidiValues and GameConfig carry over into the
        // reloaded scene.
        DoStop();
        SceneManager.LoadScene("Main/Scenes/Embedded/AstroWhacker");
    }



    private void SetReferencesPosition()
    {
        // Keeps x at 0 and places the references 2075 units above the instrument.
        transformReferences.position = new Vector2(0f, transformInstrument.position.y + 2075);
    }

    private void GetScreenAspectRatio()
    {
        // Background Aspect Scaler

        if (Camera.main.aspect >= 1.7 && Camera.main.aspect < 1.8)
        {
            AppConfig.screenAspectRatio = "16_9";
        }
        else if (Camera.main.aspect >= 1.3 && Camera.main.aspect < 1.4)
        {
            AppConfig.screenAspectRatio = "4_3";
        }
        else if (Camera.main.aspect >= 1.6 && Camera.main.aspect < 1.7)
        {
            AppConfig.screenAspectRatio = "16_10";
        }
        else
        {
            Debug.Log("Screen Aspect not Supported!");
        }
    }


    public void SliderPointerDown()
    {
        // Marks a seek as pending and playback as stopped; StartSeek acts only when this flag is
        // set.
        if (!AppConfig.gameMode)
        {
            AppConfig.isSongSeeking = true;
            AppConfig.isSongPlaying = false;
            tracksController.sliderProgressTime.text = "<AT>. . .";
        }
    }

    public void StartSeek()
    {
        // Disables the slider's EventTrigger and clears the displayed notes before
        // tracksController.DoSeek runs.
        tracksController.sliderProgress.gameObject.GetComponent<EventTrigger>().enabled = false;
        DestroyAllNoteObjects();

        if (AppConfig.isSongSeeking)
        {
            StartCoroutine(tracksController.DoSeek());
        }
    }

    IEnumerator DelayedSceneRefresh(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        RefreshScene();
    }

    public void SetSideBarAlpha(bool hide, float alpha)
    {
        Color tempColor;
        Image[] sidebarImages = sidebarObj.GetComponentsInChildren<Image>();

        foreach (Image image in sidebarImages)
        {
            // Every image except "Button Game" gets the given alpha. "Sidebar Base" turns black
            // when hiding, and all other images stay white.
            if (image.gameObject.name != "Button Game")
            {
                if (image.gameObject.name == "Sidebar Base" && hide == true)
                {
                    tempColor = Color.black;
                }
                else
                {
                    tempColor = Color.white;
                }

                if (hide)
                {
                    // Hiding deactivates the sidebar's first child and showing activates it. This
                    // is repeated for each image, with the same result each time.
                    sidebarObj.transform.GetChild(0).gameObject.SetActive(false);
                }
                else
                {
                    sidebarObj.transform.GetChild(0).gameObject.SetActive(true);
                }

                tempColor.a = alpha;
                image.color = tempColor;
            }
            else
            {
                tempColor = Color.white;

                // "Button Game" stays at 0.3 when hiding. When showing, it is fully opaque only in
                // game mode.
                if (hide)
                {
                    tempColor.a = 0.3f;
                    image.color = tempColor;
                }
                else if (AppConfig.gameMode)
                {
                    tempColor.a = 1f;
                    image.color = tempColor;
                }
                else
                {
                    tempColor.a = 0.3f;
                    image.color = tempColor;
                }

            }

        }
    }

    public void SetAllChildrenAlpha(GameObject targetObj, float alpha)
    {
        Image[] imageObjects;
        imageObjects = targetObj.GetComponentsInChildren<Image>();

        TextMeshProUGUI[] textObjects = targetObj.GetComponentsInChildren<TextMeshProUGUI>();

        Text[] oldTextObjects = targetObj.GetComponentsInChildren<Text>();

        Color c;
        Color cT;
        Color cTO;
        c = Color.white;
        cT = Color.white;
        cTO = Color.white;

        foreach (Image image in imageObjects)
        {
            // Images are set to white with the new alpha, which replaces any earlier tint.
            c.a = alpha;
            image.color = c;
        }

        foreach (TextMeshProUGUI text in textObjects)
        {
            // Text keeps its RGB and changes only alpha, for both TextMeshPro and legacy Text.
            cT.r = text.color.r;
            cT.g = text.color.g;
            cT.b = text.color.b;
            cT.a = alpha;
            text.color = cT;
        }

        foreach (Text text in oldTextObjects)
        {
            cTO.r = text.color.r;
            cTO.g = text.color.g;
            cTO.b = text.color.b;
            cTO.a = alpha;
            text.color = cTO;
        }
    }

    public void QuitApp()
    {
        SceneTransitions sceneTransitions = new SceneTransitions();
        // Moves to the WorldOfMusic scene behind the white overlay.
        sceneTransitions.ExitSceneTo(false, null, whiteOverlay, "Main/Scenes/WorldOfMusic");

        // Cleared so the welcome dialog appears on the next visit to this scene.
        AppConfig.showedSplashScreen = false;
    }
}
