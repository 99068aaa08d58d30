/*
 * Full-screen video dialog. Create stores the video and callbacks, Setup clears the render
 * texture, starts preparation and wires the controls, and PreparePlayback loads the clip, waits
 * until it is prepared, fades the blocker out and starts playing. The audio sources follow the
 * video through isWaitingForFrameReady: each play sets it, and the frameReady handler starts the
 * audio on the next frame. isPaused gates OnClickPause and OnClickPlay, and reaching the clip's
 * end exits the scene to Splash.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Video;
using TMPro;
using UnityEngine.EventSystems;
using static SubtitlesDefinition;

public class VideoDialog : Dialog {
    [SerializeField]
    private Image videoBlocker;

    [Header("Players")]
    [SerializeField]
    private VideoPlayer videoPlayer;
    [SerializeField]
    private AudioSource videoAudioSource;
    [SerializeField]
    private AudioSource voiceoverAudioSource;
    [SerializeField]
    private RenderTexture renderTexture;

    [Header("UI Objects")]
    [SerializeField]
    private SceneTransitions sceneTransitions;
    [SerializeField]
    private GameObject whiteOverlay;
    [SerializeField]
    private CanvasGroup hiddenUiCanvasGroup;
    [SerializeField]
    private Button skipButton;
    [SerializeField]
    private Button pauseButton;
    [SerializeField]
    private Button playButton;
    [SerializeField]
    private Image progressBarFill;
    [SerializeField]
    private Slider slider;
    [SerializeField]
    private GameObject sliderHandle;
    [SerializeField]
    private TextMeshProUGUI timeText;
    [SerializeField]
    private TextMeshProUGUI titleText;

    [Header("Subtitles")]
    [SerializeField]
    private Sprite substitlesOnSprite;
    [SerializeField]
    private Sprite substitlesOffSprite;
    [SerializeField]
    private Toggle subtitleToggle;
    [SerializeField]
    private Button subtitleSizeButton;
    [SerializeField]
    private TextMeshProUGUI subtitleSizeText_A;
    [SerializeField]
    private TextMeshProUGUI subtitleSizeText_a;
    [SerializeField]
    private TextMeshProUGUI subtitleText;
    [SerializeField]
    private RectTransform subtitleContainer;
    [SerializeField]
    private RectTransform subtitleBox;
    [SerializeField]
    private GameObject subtitlesControls;
    [SerializeField]
    private float positionMenuOn;
    [SerializeField]
    private float positionMenuOff;

    private Video video;
    private bool isPaused;
    private string skipText;
    private string skipButtonText;
    /// <summary>
    /// Whether the video was paused when the current slider drag began, so the drag ends in that
    /// same state.
    /// </summary>
    private bool sliderPaused;
    /// <summary>
    /// True from the first value change of a drag until the after-seek coroutine finishes.
    /// </summary>
    private bool sliderInUse;
    private bool showTitle;
    /// <summary>
    /// Set whenever video playback starts. The frameReady handler starts the audio and clears it,
    /// and Update skips progress updates while it is set.
    /// </summary>
    private bool isWaitingForFrameReady;
    private const float FillAmountWidth = 1442f;
    /// <summary>
    /// Pending resume or stay-paused coroutine of the latest slider move, replaced on every move so
    /// only the last one runs.
    /// </summary>
    private Coroutine afterSeekCoroutine;

    private event Action<float> onSkipVideo;
    private event Action onFinishVideo;

    /// <summary>
    /// All fields are set before Setup, which reads skipButtonText and starts preparing the video.
    /// onFinishVideo goes to the base Create and is also kept in the field.
    /// </summary>
    public static VideoDialog Create(Video video, bool allowSkipVideo, bool allowDragVideo, string skipText, string skipButtonText, Action onFinishVideo = null, Action<float> onSkipVideo = null, bool showTitle = true, bool isTutorial = false) {
        var dialog = Create<VideoDialog>("Dialogs/Video Dialog", onFinishVideo);
        dialog.video = video;
        dialog.showTitle = showTitle;
        dialog.onSkipVideo = onSkipVideo;
        dialog.skipText = skipText;
        dialog.skipButtonText = skipButtonText;
        dialog.onFinishVideo = onFinishVideo;
        dialog.Setup(allowSkipVideo, allowDragVideo, isTutorial);
        return dialog;
    }

    private void Setup(bool allowSkipVideo, bool allowDragVideo = true, bool isTutorial = false) {
        ClearRenderTexture();
        StartCoroutine(PreparePlayback());

        // A click on the blocker shows the controls with an auto-fade while playing, or fades them
        // out if they are already shown.
        var blockerEventTrigger = videoBlocker.gameObject.AddComponent<EventTrigger>();
        blockerEventTrigger.AddListener(EventTriggerType.PointerClick, value => OnClickBlocker());

        hiddenUiCanvasGroup.gameObject.SetActive(false);

        pauseButton.onClick.AddListener(() => OnClickPause());
        playButton.onClick.AddListener(() => OnClickPlay());

        // Seeking needs both skipping and dragging to be allowed; otherwise the slider only shows
        // progress.
        if (!allowSkipVideo || !allowDragVideo) {
            slider.interactable = false;
            sliderHandle.gameObject.SetActive(false);
        }

        // Each move records the paused state at drag start, seeks, pauses with no play button, and
        // restarts a 0.5 s coroutine. A fast drag keeps restarting that coroutine, so playback
        // resumes only 0.5 s after the last move.
        slider.onValueChanged.AddListener(value => {
            if (!sliderInUse) {
                sliderPaused = isPaused;
            }
            sliderInUse = true;
            OnVideoSeek(value);

            if (afterSeekCoroutine != null) {
                StopCoroutine(afterSeekCoroutine);
            }

            if (!sliderPaused) {
                afterSeekCoroutine = StartCoroutine(OnPlayAfterSeek());
            } else {
                afterSeekCoroutine = StartCoroutine(OnPauseAfterSeek());
            }

            // Pausing here sets isPaused, which the later OnClickPlay in OnPlayAfterSeek needs in
            // order to resume.
            OnClickPause(false);
        });


        skipButton.gameObject.SetActive(allowSkipVideo);
        skipButton.GetComponentInChildren<TextMeshProUGUI>().text = skipButtonText;
        // The skip button is visible whenever skipping is allowed, but in tutorials it gets no
        // listener here.
        if (allowSkipVideo && !isTutorial) {
            skipButton.onClick.AddListener(() => {
                sceneTransitions.ExitSceneTo(false, null, whiteOverlay, "Splash");
            });
        }

        videoPlayer.sendFrameReadyEvents = true;
        // Audio starts on the first frame after a play, and only while still inside its clip. The
        // video's audio is checked against the video time, the voiceover against its own time, and
        // a null clip counts as length 0, so that source is not played.
        videoPlayer.frameReady += (src, _) => {
            if (isWaitingForFrameReady) {
                if (videoPlayer.time < (videoAudioSource.clip?.length ?? 0)) {
                    videoAudioSource.Play();
                }
                if (voiceoverAudioSource.time < (voiceoverAudioSource.clip?.length ?? 0)) {
                    voiceoverAudioSource.Play();
                }

                isWaitingForFrameReady = false;
            }
        };

        OnClickBlocker();
    }

    private IEnumerator PreparePlayback() {

        // Only WomTrailer loads a clip; it has no separate audio track. Any other value keeps the
        // player's existing clip.
        switch (video) {
            case Video.WomTrailer:
                videoPlayer.clip = Resources.Load<VideoClip>("Videos/WomTrailer");
                videoAudioSource.clip = null;
                break;
        }
            
        videoPlayer.Prepare();
        // Polls at the end of each frame until preparation finishes; the end-of-clip handler is
        // attached only after that.
        while (!videoPlayer.isPrepared) {
            yield return new WaitForEndOfFrame();
        }
        videoPlayer.loopPointReached += OnVideoFinished;

        videoBlocker.DOFade(0, .5f);
        videoPlayer.Play();
        // The audio waits for the first frame, which the frameReady handler signals.
        isWaitingForFrameReady = true;
    }

    /// <summary>
    /// Pauses on focus loss and resumes on return unless the user paused, except in the editor and
    /// on Android.
    /// </summary>
    private void OnApplicationFocus(bool focus) {
        if (Application.isEditor) {
            return;
        }
        if (Application.platform == RuntimePlatform.Android) {
            return;
        }

        if (!focus) {
            videoPlayer.Pause();
            videoAudioSource.Pause();
            voiceoverAudioSource.Pause();
        } else if (!isPaused) {
            videoPlayer.Play();
            // Audio is not resumed here; setting the flag lets frameReady restart it together with
            // the video.
            isWaitingForFrameReady = true;
        }
    }

    private void SetTimeText(double secondsLeft) {
        // Rounds up to whole seconds first: 125.3 s left becomes 126, shown as 2:06, and 59.1
        // becomes 60, shown as 1:00.
        float minutes = Mathf.Floor(Mathf.Ceil((float)secondsLeft) / 60);
        float seconds = Mathf.Ceil((float)secondsLeft) % 60;

        timeText.text = minutes + ":" + seconds.ToString("00");
    }

    private bool subtitlesOn = true;
    private SubtitleSize subSize = SubtitleSize.MEDIUM;
    private List<SubtitleElement> subtitles;
    private int currentSub;

    private void Update() {
        // Space or P toggles playback. Pausing this way also shows the controls at once at full
        // opacity.
        if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.P)) {
            if (videoPlayer.isPlaying) {
                hiddenUiCanvasGroup.gameObject.SetActive(true);
                hiddenUiCanvasGroup.DOFade(1, 0);
                OnClickPause();
            } else {
                OnClickPlay();
            }
        }

        // Example: at 30 s of a 120 s clip the slider is set to 0.25 and shows 1:30.
        // SetValueWithoutNotify keeps this from triggering the seek handler.
        if (videoPlayer.isPlaying && !isWaitingForFrameReady) {
            float percentWatched = (float)videoPlayer.time / (float)videoPlayer.clip.length;
            slider.SetValueWithoutNotify(percentWatched);
            SetTimeText(videoPlayer.clip.length - videoPlayer.time);
        }

        // Each frame, the subtitle container tweens to the raised position while the controls are
        // active and to the lowered one otherwise.
        if (hiddenUiCanvasGroup.gameObject.activeSelf == true) {
            subtitleContainer.DOLocalMoveY(positionMenuOn, 0.5f).SetEase(Ease.OutCubic);
        } else {
            subtitleContainer.DOLocalMoveY(positionMenuOff, 0.5f).SetEase(Ease.OutCubic);
        }
    }

    /// <summary>
    /// Waits 0.5 s, then until the player reports prepared, before resuming and ending the drag.
    /// </summary>
    private IEnumerator OnPlayAfterSeek() {
        yield return new WaitForSeconds(0.5f);
        while (!videoPlayer.isPrepared) {
            yield return null;
        }
        OnClickPlay();
        sliderInUse = false;
    }

    private IEnumerator OnPauseAfterSeek() {
        yield return new WaitForSeconds(0.5f);
        sliderInUse = false;
    }

    private void OnVideoSeek(float val) {
        // The slider value is a fraction of the clip length, clamped to 0.1 s before the end, so
        // 1.0 on a 60 s clip seeks to 59.9 s. Each audio source gets the same seconds, clamped to
        // its own clip length.
        float seconds = val * (float)videoPlayer.clip.length;
        const float MinimalOffset = 0.1f;
        var time = Mathf.Min(seconds, (float)videoPlayer.clip.length - MinimalOffset);
        videoPlayer.time = Mathf.Min(seconds, (float)videoPlayer.clip.length - MinimalOffset);
        if (videoAudioSource.clip != null) {
            videoAudioSource.time = Mathf.Min(seconds, videoAudioSource.clip.length - MinimalOffset);
        }
        if (voiceoverAudioSource.clip != null) {
            voiceoverAudioSource.time = Mathf.Min(seconds, voiceoverAudioSource.clip.length - MinimalOffset);
        }

        // Remaining time is computed from the clamped position.
        SetTimeText(videoPlayer.clip.length - time);
    }

    /// <summary>
    /// Runs when the player reaches the clip's end and leaves to the Splash scene.
    /// </summary>
    private void OnVideoFinished(VideoPlayer videoPlayer) {
        sceneTransitions.ExitSceneTo(false, null, whiteOverlay, "Splash");
    }

    /// <summary>
    /// Hides the controls and fades the blocker in. Only when the fade completes does it run
    /// onSkip, stop the video and both audio sources, clear the texture, close the dialog and then
    /// run onFinish.
    /// </summary>
    private void FinishVideo(Action onFinish, Action onSkip = null) {
        hiddenUiCanvasGroup.gameObject.SetActive(false);
        videoBlocker.DOFade(1, .5f).OnComplete(() => {
            onSkip?.Invoke();
            videoPlayer.Stop();
            videoAudioSource.Stop();
            voiceoverAudioSource.Stop();
            ClearRenderTexture();
            Close(false);
            onFinish?.Invoke();
        });
    }

    /// <summary>
    /// Releases the target texture's hardware resources, dropping its last rendered frame; Unity
    /// recreates the texture when it is next used.
    /// </summary>
    private void ClearRenderTexture() {
        videoPlayer.targetTexture.Release();
    }

    public void OnClickBlocker() {
        if (!isPaused) {
            if (!hiddenUiCanvasGroup.gameObject.activeSelf) {
                AutoFadingUI();
            } else {
                FadeHiddenUI();
            }
        } else {
            OnClickPause();
        }
    }

    /// <summary>
    /// Fades the controls in over 0.1 s, then out over 0.2 s after a 2 s delay, and deactivates
    /// them at the end.
    /// </summary>
    private void AutoFadingUI() {
        hiddenUiCanvasGroup.gameObject.SetActive(true);
        hiddenUiCanvasGroup.DOFade(1, .1f);
        hiddenUiCanvasGroup.DOFade(0, .2f).SetDelay(2).OnComplete(() => {
            hiddenUiCanvasGroup.gameObject.SetActive(false);
        });
    }

    private void FadeHiddenUI(bool onClickPlay = false) {
        // Kills pending tweens, including AutoFadingUI's delayed fade-out, so they can't run after
        // this fade.
        hiddenUiCanvasGroup.DOKill();
        hiddenUiCanvasGroup.DOFade(0, .2f).OnComplete(() => {
            hiddenUiCanvasGroup.gameObject.SetActive(false);
            // When called from OnClickPlay, swaps to the pause button once the controls are
            // hidden.
            if (onClickPlay) {
                pauseButton.gameObject.SetActive(true);
                playButton.gameObject.SetActive(false);
            }
        });
    }

    /// <summary>
    /// Does nothing when already paused. With showPlayButton false, used while seeking, both
    /// buttons stay hidden.
    /// </summary>
    public void OnClickPause(bool showPlayButton = true) {
        if (isPaused) {
            return;
        }

        pauseButton.gameObject.SetActive(false);
        playButton.gameObject.SetActive(showPlayButton);
        // Rewinds and pauses the controls' running tweens so a pending auto-fade doesn't hide them
        // while paused.
        hiddenUiCanvasGroup.DORewind();
        videoPlayer.Pause();
        videoAudioSource.Pause();
        voiceoverAudioSource.Pause();
        isPaused = true;
    }

    /// <summary>
    /// Does nothing unless paused; the audio resumes through frameReady once the flag is set.
    /// </summary>
    public void OnClickPlay() {
        if (!isPaused) {
            return;
        }

        FadeHiddenUI(true);
        videoPlayer.Play();
        isWaitingForFrameReady = true;
        isPaused = false;
    }
}
