// The host's part (not Unity API) for audio: the microphone devices and their input (a WAV file or
// a clip the host sets; it plays from its start while anything records), the devices' rate range
// and test tones. A fresh world (Reset) puts all of it back to the
// defaults: one device "Host Microphone", no input (silence), any rate.
using System;
using UnityEngine;

public static partial class UnityHost
{
    /// <summary>Microphone.devices; an empty array means the machine has no microphone.</summary>
    public static string[] MicrophoneDevices
    {
        get => Microphone.devices;
        set => Microphone.hostDevices = value == null ? Array.Empty<string>() : (string[])value.Clone();
    }

    /// <summary>False: the devices start recording but hand over nothing, so the record position stays 0.</summary>
    public static bool MicrophoneAnswers
    {
        get => Microphone.hostDeviceAnswers;
        set => Microphone.hostDeviceAnswers = value;
    }

    /// <summary>What Microphone.GetDeviceCaps reports for every device (0 and 0: any rate).</summary>
    public static void SetMicrophoneCaps(int minFrequency, int maxFrequency)
    {
        Microphone.minFrequency = minFrequency;
        Microphone.maxFrequency = maxFrequency;
    }

    /// <summary>The microphone hears this WAV file from its start (then silence, or again if it loops).</summary>
    public static void SetMicrophoneInput(string wavPath, bool loop = false) => Microphone.SetInput(wavPath, loop);

    /// <summary>The microphone hears this clip (channels mixed to mono) from its start.</summary>
    public static void SetMicrophoneInput(AudioClip clip, bool loop = false) => Microphone.SetInput(clip, loop);

    /// <summary>The microphone hears silence.</summary>
    public static void ClearMicrophoneInput() => Microphone.SetInput((AudioClip)null, false);

    /// <summary>A mono sine clip: a test tone for the microphone or a source.</summary>
    public static AudioClip CreateToneClip(float frequency, float seconds, int sampleRate = 44100, float amplitude = 0.5f)
    {
        int n = Math.Max(1, (int)Math.Round(seconds * sampleRate));
        var clip = AudioClip.Create("Tone " + frequency + " Hz", n, 1, sampleRate, false);
        var data = new float[n];
        for (int i = 0; i < n; i++) data[i] = amplitude * (float)Math.Sin(2 * Math.PI * frequency * i / sampleRate);
        clip.SetData(data, 0);
        return clip;
    }
}
