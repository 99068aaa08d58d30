using System;
using UnityEngine;

/// <summary>
/// Records the profile's microphone into a clip. StartRecording begins a recording of at most
/// maxSeconds; EndRecording stops it and hands the callback a clip cut to what was recorded.
/// </summary>
public class AudioRecorder
{
    private const int DefaultSampleRate = 44100;

    private Action<AudioClip> onRecorded;
    private AudioClip recordingClip;
    private string deviceName;
    private bool isRecording;

    /// <summary>
    /// A recording already running is ended first, without calling its callback.
    /// </summary>
    public void StartRecording(Action<AudioClip> callback, int maxSeconds)
    {
        if (isRecording)
            Microphone.End(deviceName);

        string[] devices = Microphone.devices;
        int selected = ProfileHandler.loadedProfileData != null ? ProfileHandler.loadedProfileData.microphone : 0;
        // An index the profile holds that is out of range uses the default device.
        deviceName = selected >= 0 && selected < devices.Length ? devices[selected] : null;

        onRecorded = callback;
        recordingClip = Microphone.Start(deviceName, false, Mathf.Max(1, maxSeconds), GetSampleRate(deviceName));
        isRecording = recordingClip != null;

        if (!isRecording)
            Debug.LogWarning("AudioRecorder: the microphone did not start.");
    }

    /// <summary>
    /// Stops the microphone and calls back with the recorded part of the clip; a recording that
    /// reached maxSeconds keeps the whole clip. Nothing is called back when nothing was recorded.
    /// </summary>
    public void EndRecording()
    {
        if (!isRecording)
            return;

        isRecording = false;

        // A recording that ran to its end has stopped by itself and keeps all its samples.
        int recordedSamples = Microphone.IsRecording(deviceName) ? Microphone.GetPosition(deviceName) : recordingClip.samples;
        Microphone.End(deviceName);

        AudioClip clip = recordingClip;
        recordingClip = null;

        if (recordedSamples <= 0)
        {
            Debug.LogWarning("AudioRecorder: nothing was recorded.");
            return;
        }

        if (recordedSamples < clip.samples)
        {
            float[] data = new float[recordedSamples * clip.channels];
            clip.GetData(data, 0);

            AudioClip trimmed = AudioClip.Create(clip.name, recordedSamples, clip.channels, clip.frequency, false);
            trimmed.SetData(data, 0);
            clip = trimmed;
        }

        Action<AudioClip> callback = onRecorded;
        onRecorded = null;
        callback?.Invoke(clip);
    }

    /// <summary>
    /// 44100 Hz when the device allows it, otherwise the nearest limit (0 and 0 means any rate).
    /// </summary>
    private static int GetSampleRate(string device)
    {
        Microphone.GetDeviceCaps(device, out int minFreq, out int maxFreq);

        if (minFreq > DefaultSampleRate)
            return minFreq;
        if (maxFreq > 0 && maxFreq < DefaultSampleRate)
            return maxFreq;
        return DefaultSampleRate;
    }
}
