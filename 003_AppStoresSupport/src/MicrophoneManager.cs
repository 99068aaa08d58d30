/*
 * Starts, pauses and stops microphone capture into an AudioSource, and raises OnUpdate every frame
 * while capture runs. StartListening stores a retry closure and the error callback, then runs a
 * coroutine that stops any previous capture, picks the device and sample rate, and launches
 * StartMicrophoneRoutine. That routine waits a few frames, calls Microphone.Start and waits for
 * the recording position to advance. When there are no devices or the start times out, a
 * confirmation dialog lets the user rerun the last StartListening call or pass the error on to the
 * caller. isInitialized marks a completed start, and isListening is the pause flag.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Audio;

public class MicrophoneManager : MonoBehaviour
{
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private AudioMixerGroup audioMixerGroup;

    [SerializeField] private MicrophoneStartupWaitType microphoneStartupWaitType = MicrophoneStartupWaitType.WhileTrue;
    [SerializeField] private float microphoneStartTimeout = 5f;

    protected bool isListening;
    protected bool isInitialized;

    protected string activeMicrophoneName;
    protected int inputSampleRate;

    private Coroutine startMicrophoneRoutine;
    private Action retryStartListening;
    private Action<StartListeningError> giveUpOnStartListening;

    public event Action OnUpdate;

    public bool IsListening => isListening;
    public bool IsInitialized => isInitialized;
    public AudioSource AudioSource => audioSource;
    public int InputSampleRate => inputSampleRate;


    private void Awake()
    {
        // Loop is set only on an AudioSource that had to be found or added here; an assigned
        // source keeps its own setting.
        if (audioSource == null)
        {
            audioSource = GetComponent<AudioSource>();
            if (audioSource == null)
            {
                audioSource = gameObject.AddComponent<AudioSource>();
            }

            audioSource.loop = true;
        }

        if (audioMixerGroup != null)
        {
            audioSource.outputAudioMixerGroup = audioMixerGroup;
        }
    }

    private void Update()
    {
        // OnUpdate fires only after a successful start and while capture is not paused.
        if (!isInitialized)
        {
            return;
        }

        if (!isListening)
        {
            return;
        }

        OnUpdate?.Invoke();
    }

    public void StartListening(string micName, Action onSuccess, Action<StartListeningError> onContinueWithErrors, int nFramesToDelay = 5)
    {
        // Stored so the error dialog's retry button can repeat this exact call with the same
        // arguments; each later StartListening call replaces both callbacks.
        retryStartListening = () => StartListening(micName, onSuccess, onContinueWithErrors, nFramesToDelay);
        giveUpOnStartListening = onContinueWithErrors;

        StartCoroutine(StartListeningRoutine(micName, onSuccess, onContinueWithErrors, nFramesToDelay));
    }

    private IEnumerator StartListeningRoutine(string micName, Action onSuccess, Action<StartListeningError> onContinueWithErrors, int nFramesToDelay)
    {
        // The IsRecording result is discarded, and the routine waits one frame before stopping the
        // previous capture.
        Microphone.IsRecording(null);
        yield return null;

        // Ends any previous or half-started capture before a new one begins.
        StopListening();

        string[] microphones = Microphone.devices;
        if (microphones.Length == 0)
        {
            // Only the retry dialog is shown; onSuccess is not called.
            ShowErrorMessage(StartListeningError.ErrorNoMicrophones);
            yield break;
        }

        // The device and sample rate are recomputed only when the requested name changes or when
        // no device name is stored.
        if (activeMicrophoneName == null || micName != activeMicrophoneName)
        {
            // An unknown name becomes null, which Unity's Microphone API treats as the default
            // device.
            activeMicrophoneName = ProcessActiveMicrophone(micName, microphones);
            inputSampleRate = CalculateInputSampleRate(micName);
        }

        // Keeping the handle lets StopListening cancel a start that is still waiting.
        startMicrophoneRoutine = StartCoroutine(StartMicrophoneRoutine(micName, onSuccess, nFramesToDelay));
    }

    public void PauseListening()
    {
        if (!isInitialized)
        {
            return;
        }

        // Pausing only stops OnUpdate; the microphone keeps recording and the AudioSource keeps
        // playing.
        isListening = false;
    }

    public void ResumeListening()
    {
        if (!isInitialized)
        {
            return;
        }

        isListening = true;
    }

    public void StopListening()
    {
        if (startMicrophoneRoutine != null)
        {
            StopCoroutine(startMicrophoneRoutine);
            startMicrophoneRoutine = null;
        }

        // A start cancelled after Microphone.Start has its clip but is not initialized yet; its
        // recording is ended too.
        if (!isInitialized && audioSource.clip == null)
        {
            // There is nothing to end when no start has completed and no clip is assigned.
            return;
        }

        Microphone.End(activeMicrophoneName);

        audioSource.Stop();
        audioSource.clip = null;

        // Clearing both flags makes Pause and Resume no-ops until the next successful start.
        isListening = false;
        isInitialized = false;
    }

    private void ShowErrorMessage(StartListeningError errorType)
    {
        string message = null;

        switch (errorType)
        {
            case StartListeningError.ErrorNoPermission:
                message = Language.Get("error-no-microphone-permission");
                break;
            case StartListeningError.ErrorNoMicrophones:
                message = Language.Get("error-no-microphones");
                break;
            case StartListeningError.ErrorTimeout:
                message = Language.Get("error-microphone-timeout");
                break;
            default:
                // Any value other than the three listed errors throws instead of showing a dialog.
                throw new Exception($"Unknown {nameof(StartListeningError)} {errorType}");
        }

        message += "\n\n" + Language.Get("question-try-again");

        // The dialog's first callback reruns the stored StartListening call, and the second
        // reports this error through the stored error callback.
        ConfirmationDialog.Create(message, retryStartListening, () => giveUpOnStartListening(errorType));
    }

    private static string ProcessActiveMicrophone(string micName, string[] microphones)
    {
        // Returns micName when it exactly matches a listed device and null otherwise; a null
        // request stays null.
        if (micName != null && !microphones.Any(mic => micName == mic))
        {
            micName = null;
        }

        return micName;
    }

    private static int CalculateInputSampleRate(string micName)
    {
        Microphone.GetDeviceCaps(micName, out int minFreq, out int maxFreq);

        const int defaultSampleRate = 44100;
        int sampleRate = defaultSampleRate;
        // Starts from 44100 Hz and pulls it into the device range. For example, minFreq 48000
        // gives 48000, maxFreq 22050 gives 22050, and 0/0 keeps 44100.
        if (minFreq > sampleRate)
        {
            sampleRate = minFreq;
        }
        else if (maxFreq > 0 && maxFreq < sampleRate)
        {
            sampleRate = maxFreq;
        }

        return sampleRate;
    }

    private IEnumerator StartMicrophoneRoutine(string micName, Action onSuccess, int nFramesToDelay)
    {
        for (int i = 0; i < nFramesToDelay; i++) // Short delay required during build version
        {
            yield return null;
        }

        // Records into a looping one-second clip at the chosen rate, so the write position wraps
        // every second.
        audioSource.clip = Microphone.Start(activeMicrophoneName, true, 1, inputSampleRate);

        float startTime = Time.realtimeSinceStartup;
        // Waits until the device reports a write position above zero or until the real-time
        // timeout runs out. WhileTrue spins within one frame and blocks the main thread.
        // ThreadSleep also blocks, but in 10 ms steps. Yield checks once per frame.
        while (Time.realtimeSinceStartup - startTime < microphoneStartTimeout && Microphone.GetPosition(activeMicrophoneName) <= 0)
        {
            switch (microphoneStartupWaitType)
            {
                case MicrophoneStartupWaitType.Yield:
                    yield return null;
                    break;
                case MicrophoneStartupWaitType.ThreadSleep:
                    Thread.Sleep(10);
                    break;
                case MicrophoneStartupWaitType.WhileTrue:
                    // do nothing
                    break;
            }
        }

        // This is checked again after the loop because the loop also exits on timeout.
        if (Microphone.GetPosition(activeMicrophoneName) <= 0)
        {
            // StopListening ends the recording here because the clip is already set, even though
            // isInitialized is still false.
            StopListening();
            Microphone.End(activeMicrophoneName);
            ShowErrorMessage(StartListeningError.ErrorTimeout);
            yield break;
        }

        // The flags are set only after the position has advanced, so Pause, Resume and OnUpdate
        // stay inactive during startup.
        audioSource.Play();
        isListening = true;
        isInitialized = true;

        onSuccess();
    }


    public enum MicrophoneStartupWaitType
    {
        Yield,
        ThreadSleep,
        WhileTrue
    }

    public enum StartListeningError
    {
        ErrorNoPermission,
        ErrorNoMicrophones,
        ErrorTimeout,
    }
}
