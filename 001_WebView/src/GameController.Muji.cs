using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Muji app's game: the static API that the Muji's state behaviours, UIController,
/// MusicController and BarsController call. It holds the chosen Muji and the beat system, a 0..1
/// value that the microphone raises (loudness and beats) and that falls in silence: below 0.24 the
/// Muji grows sleepy, in the top half it dances, and at 1 a sleeping Muji wakes. The scene's
/// controllers are found when the Muji scene starts; each new scene starts with the Muji asleep
/// (value 0, the alarm bar empty).
/// </summary>
public partial class GameController
{
    private const float BeatSystemTopHalf = 0.5f;

    /// <summary>
    /// Value added by each beat the microphone hears.
    /// </summary>
    private const float BeatSystemBeatIncrement = 0.06f;

    /// <summary>
    /// Rise per second at full loudness: loudness counts from LoudnessGate dB (quieter sound, such
    /// as room noise, adds nothing) up to -40 dB.
    /// </summary>
    private const float BeatSystemLoudnessRisePerSecond = 0.25f;
    private const float BeatSystemLoudnessGate = -65f;
    private const float BeatSystemLoudAmplitude = -40f;

    /// <summary>
    /// Fall per second: from 1 the value reaches the top half in 12.5 s of silence and the sleep
    /// threshold (0.24) in 19 s.
    /// </summary>
    private const float BeatSystemDecayPerSecond = 0.04f;

    private const float AlarmColorTransitionDuration = 0.5f;

    private static MujiType currentMujiType = MujiType.Do;
    private static MujiController currentMujiController;

    private static float beatSystemValue;
    private static bool isBeatSystemEnabled = true;
    private static int lastBeatSystemUpdateFrame = -1;
    private static float lastBeatSystemUpdateTime;

    private static BarsController mujiBarsController;
    private static MusicController mujiMusicController;
    private static UIController mujiUIController;

    /// <summary>
    /// The Mujis that can be chosen without the full version.
    /// </summary>
    public static HashSet<MujiType> TrialMujis => Common.AllowedNotesInDemo;

    public static MujiType GetCurrentMujiType()
    {
        return currentMujiType;
    }

    /// <summary>
    /// With a Muji pool, the Muji on stage goes back to the pool and the new type's Muji takes its
    /// place; the alarm bar takes the new Muji's colour.
    /// </summary>
    public static void SetCurrentMujiType(MujiType mujiType)
    {
        if (mujiType == currentMujiType)
            return;

        findMujiSceneObjects();
        currentMujiType = mujiType;

        MujiPool mujiPool = FindObjectOfType<MujiPool>();
        if (mujiPool != null && currentMujiController != null)
        {
            Transform stage = currentMujiController.transform.parent;
            mujiPool.AddToPool(currentMujiController);
            currentMujiController = mujiPool.GetFromPool(mujiType, stage);

            if (mujiBarsController != null)
                mujiBarsController.SetCurrentMujiController(currentMujiController);
        }

        if (mujiBarsController != null)
            mujiBarsController.SetAlarmColor(mujiType.MujiTypeToColor(), AlarmColorTransitionDuration);
    }

    /// <summary>
    /// A locked Muji was chosen: offers the full version. Once it is unlocked the scene is loaded
    /// again, so every Muji can be chosen.
    /// </summary>
    public static void CallFeaturesDialog()
    {
        FullGameFeaturesDialog.Create(onConfirm: () =>
        {
            if (Userdata.HasFullVersion())
                SceneTransitioner.LoadLevel("Game");
        });
    }

    /// <summary>
    /// Switches the beat system on or off. A value of 0 or more sets the beat system to it (1 puts
    /// a Muji that has just woken up at the top); -1 keeps the current value.
    /// </summary>
    public static void EnableDisableBeatSystem(bool enable, int value)
    {
        findMujiSceneObjects();
        updateBeatSystem();

        isBeatSystemEnabled = enable;
        if (value >= 0)
            beatSystemValue = Mathf.Clamp01(value);
    }

    public static float GetBeatSystemValue()
    {
        findMujiSceneObjects();
        updateBeatSystem();
        return beatSystemValue;
    }

    public static bool IsBeatSystemValueInTopHalf()
    {
        return GetBeatSystemValue() >= BeatSystemTopHalf;
    }

    public static bool IsBeatSystemValueBelowThreshold(float threshold)
    {
        return GetBeatSystemValue() < threshold;
    }

    /// <summary>
    /// Starts or stops the idle music (idle true) or the chosen Muji's dancing music.
    /// </summary>
    public static void PlayOrStopMusic(bool play, bool idle)
    {
        findMujiSceneObjects();
        if (mujiMusicController == null)
            return;

        if (idle)
            mujiMusicController.PlayIdleMusic(play);
        else
            // The dance's own sounds (particles, voices) are played by the state behaviours.
            mujiMusicController.PlayDancingMusic(play, () => { });
    }

    public static void StartMicrophoneSecondPhase()
    {
        findMujiSceneObjects();
        if (mujiBarsController != null)
            mujiBarsController.StartMicrophoneSecondPhase();
    }

    public static void EnableAlarmClockRinging()
    {
        findMujiSceneObjects();
        if (mujiBarsController != null)
            mujiBarsController.EnableAlarmClockRinging();
    }

    public static void EnableAndDisableMujiToggles(bool enable)
    {
        findMujiSceneObjects();
        if (mujiUIController != null)
            mujiUIController.EnableAndDisableMujiToggles(enable);
    }

    /// <summary>
    /// The Muji falls asleep: the idle music stops, the toggles fade out and the alarm bar comes
    /// back.
    /// </summary>
    public static void OnEnteringSleepingState(GameObject muji)
    {
        findMujiSceneObjects();

        MujiController mujiController = muji.GetComponent<MujiController>();
        if (mujiController != null)
        {
            currentMujiController = mujiController;
            if (mujiBarsController != null)
                mujiBarsController.SetCurrentMujiController(mujiController);
        }

        PlayOrStopMusic(false, true);

        if (mujiUIController != null)
            mujiUIController.FadeToggles(false);
        if (mujiBarsController != null)
            mujiBarsController.ToggleClockAndMicrophone(false);
    }

    /// <summary>
    /// The alarm has stopped and the Muji wakes up: the toggles, locked while the alarm rang, come
    /// back, and the microphone bar replaces the alarm bar.
    /// </summary>
    public static void OnExitingSleepingState()
    {
        findMujiSceneObjects();

        if (mujiUIController != null)
        {
            mujiUIController.EnableAndDisableMujiToggles(true);
            mujiUIController.FadeToggles(true);
        }
        if (mujiBarsController != null)
            mujiBarsController.ToggleClockAndMicrophone(true);
    }

    /// <summary>
    /// Puts the Muji on stage back into the pool, so it outlives the scene that is being left.
    /// </summary>
    public static void TuckMujiBeforeDestroyingScene()
    {
        MujiPool mujiPool = FindObjectOfType<MujiPool>();
        if (mujiPool != null && currentMujiController != null)
            mujiPool.AddToPool(currentMujiController);

        currentMujiController = null;
    }

    /// <summary>
    /// Finds the Muji scene's controllers; when they are new (a Muji scene has just started), the
    /// beat system starts again at 0, the chosen Muji is put on stage (from the pool, or the one
    /// the scene holds) and the parents-area button fades in.
    /// </summary>
    private static void findMujiSceneObjects()
    {
        if (mujiBarsController != null)
            return;

        mujiBarsController = FindObjectOfType<BarsController>();
        if (mujiBarsController == null)
            return;

        mujiMusicController = FindObjectOfType<MusicController>();
        mujiUIController = FindObjectOfType<UIController>();

        beatSystemValue = 0f;
        isBeatSystemEnabled = true;
        lastBeatSystemUpdateFrame = Time.frameCount;
        lastBeatSystemUpdateTime = Time.time;

        MujiPool mujiPool = FindObjectOfType<MujiPool>();
        currentMujiController = mujiPool != null
            ? mujiPool.GetFromPool(currentMujiType, null)
            : FindObjectOfType<MujiController>();

        if (currentMujiController != null)
            mujiBarsController.SetCurrentMujiController(currentMujiController);
        mujiBarsController.SetAlarmColor(currentMujiType.MujiTypeToColor(), 0f);

        if (mujiUIController != null)
            mujiUIController.FadeParentsAreaButton();
    }

    /// <summary>
    /// Moves the value on once a frame, however many callers ask: loudness raises it, silence
    /// lowers it, each beat adds a step.
    /// </summary>
    private static void updateBeatSystem()
    {
        if (lastBeatSystemUpdateFrame == Time.frameCount)
            return;

        // A long gap (no one asked for some frames) counts as a quarter of a second at most.
        float deltaTime = Mathf.Clamp(Time.time - lastBeatSystemUpdateTime, 0f, 0.25f);
        lastBeatSystemUpdateFrame = Time.frameCount;
        lastBeatSystemUpdateTime = Time.time;

        if (!isBeatSystemEnabled)
            return;

        float loudness = Mathf.InverseLerp(BeatSystemLoudnessGate, BeatSystemLoudAmplitude, MicrophoneController.GetInstantAmplitude());
        float value = beatSystemValue + (loudness * BeatSystemLoudnessRisePerSecond - BeatSystemDecayPerSecond) * deltaTime;
        if (MicrophoneController.GetInstantBeat())
            value += BeatSystemBeatIncrement;

        beatSystemValue = Mathf.Clamp01(value);
    }
}
