using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds the pitch of the microphone's latest samples with the YIN method (a normalised
/// autocorrelation difference), for the tuner. Sits on the microphone prefab beside
/// MicrophoneManager and reads the clip that the manager's AudioSource records into.
/// </summary>
public class PitchesRecognizer : MonoBehaviour
{
    /// <summary>
    /// Equal-tempered frequencies (A4 = 440 Hz) from C1 (index 0, 32.7 Hz) up to B8: index % 12 is
    /// the pitch class with C = 0, so index 16 is the guitar's low E (E2, 82.4 Hz).
    /// </summary>
    public static readonly float[] Frequencies = CreateFrequencies();

    /// <summary>
    /// MIDI number of Frequencies[0] (C1).
    /// </summary>
    private const int FirstMidiNote = 24;

    /// <summary>
    /// Below this RMS (about -50 dBFS) the window counts as silence and no pitch is given.
    /// </summary>
    private const float MinRms = 0.003f;

    /// <summary>
    /// YIN threshold: the first lag whose normalised difference dips under it is the period.
    /// </summary>
    private const float YinThreshold = 0.15f;

    /// <summary>
    /// With no dip under YinThreshold, the deepest dip still counts if it is under this; above it
    /// the sound has no clear pitch.
    /// </summary>
    private const float YinMaxAperiodicity = 0.35f;

    /// <summary>
    /// Longest window compared by the YIN difference function (about 46 ms at 44.1 kHz).
    /// </summary>
    private const int MaxWindow = 2048;

    private int bufferSize = 4096;
    private float[] samples;
    private float[] difference;

    private readonly Queue<float> semitonesHistory = new Queue<float>();

    /// <summary>
    /// Sets how many of the latest samples each analysis reads (8192 is about 0.19 s at 44.1 kHz).
    /// </summary>
    public void Initialize(int bufferSize)
    {
        this.bufferSize = Mathf.Max(64, bufferSize);
        samples = new float[this.bufferSize];
        difference = new float[this.bufferSize / 2 + 2];
        semitonesHistory.Clear();
    }

    /// <summary>
    /// Returns the pitch in Hz of the latest samples of the source's clip, read back from the
    /// microphone's record position, or -1 for silence or no clear pitch. The search reaches an
    /// octave beyond [minHz, maxHz] (all of Frequencies when the config's
    /// UseMoreThanInstrumentFrequencyRange is set), so a pitch outside the window is still found:
    /// outOfRange is then -1 below the window and 1 above it, else 0.
    /// </summary>
    public float AnalyzeSoundTuner(AudioSource audioSource, out int outOfRange, float minHz, float maxHz)
    {
        outOfRange = 0;

        if (samples == null)
            Initialize(bufferSize);

        var clip = audioSource != null ? audioSource.clip : null;
        if (clip == null || clip.samples == 0 || clip.frequency <= 0)
            return NoPitch();

        var config = Config.Instance != null ? Config.Instance.PitchesRecognizer : null;

        var count = Mathf.Min(bufferSize, clip.samples);
        ReadLatestSamples(clip, count);

        if (CalculateRms(count) < MinRms)
            return NoPitch();

        var searchMinHz = minHz / 2f;
        var searchMaxHz = maxHz * 2f;
        if (config != null && config.UseMoreThanInstrumentFrequencyRange)
        {
            searchMinHz = Frequencies[0];
            searchMaxHz = Frequencies[Frequencies.Length - 1];
        }

        var pitch = FindPitchYin(count, clip.frequency, searchMinHz, searchMaxHz);
        if (pitch <= 0)
            return NoPitch();

        pitch = AverageWithHistory(pitch, config != null ? config.SemitonesHistoryMeanSize : 0);

        if (pitch < minHz)
            outOfRange = -1;
        else if (pitch > maxHz)
            outOfRange = 1;

        return pitch;
    }

    /// <summary>
    /// Index into Frequencies of the nearest equal-tempered note, clamped to the table.
    /// </summary>
    public static int PitchToNoteIndex(float pitch)
    {
        if (pitch <= 0)
            return 0;

        var midi = Mathf.RoundToInt(69 + 12 * Mathf.Log(pitch / 440f, 2f));
        return Mathf.Clamp(midi - FirstMidiNote, 0, Frequencies.Length - 1);
    }

    private static float[] CreateFrequencies()
    {
        var frequencies = new float[12 * 8];
        for (var i = 0; i < frequencies.Length; i++)
            frequencies[i] = 440f * Mathf.Pow(2f, (i + FirstMidiNote - 69) / 12f);
        return frequencies;
    }

    private float NoPitch()
    {
        semitonesHistory.Clear();
        return -1;
    }

    /// <summary>
    /// Copies the count samples just before the microphone's record position (the clip loops), mixed
    /// down to one channel.
    /// </summary>
    private void ReadLatestSamples(AudioClip clip, int count)
    {
        var position = Microphone.GetPosition(GetRecordingDevice());
        var start = ((position - count) % clip.samples + clip.samples) % clip.samples;

        var channels = Mathf.Max(1, clip.channels);
        var interleaved = new float[count * channels];
        clip.GetData(interleaved, start);

        for (var i = 0; i < count; i++)
        {
            var sum = 0f;
            for (var c = 0; c < channels; c++)
                sum += interleaved[i * channels + c];
            samples[i] = sum / channels;
        }
    }

    /// <summary>
    /// The device that is recording (the one MicrophoneManager started), else null for the default.
    /// </summary>
    private static string GetRecordingDevice()
    {
        foreach (var device in Microphone.devices)
        {
            if (Microphone.IsRecording(device))
                return device;
        }

        return null;
    }

    private float CalculateRms(int count)
    {
        var sum = 0.0;
        for (var i = 0; i < count; i++)
            sum += samples[i] * samples[i];
        return (float) Math.Sqrt(sum / count);
    }

    /// <summary>
    /// YIN: the difference function over lags up to the longest period searched, normalised by its
    /// running mean; the first dip under the threshold (refined by a parabola) is the period.
    /// </summary>
    private float FindPitchYin(int count, int sampleRate, float searchMinHz, float searchMaxHz)
    {
        var maxLag = Mathf.Min(Mathf.CeilToInt(sampleRate / Mathf.Max(searchMinHz, 1f)), count / 2);
        var minLag = Mathf.Max(2, Mathf.FloorToInt(sampleRate / searchMaxHz));
        if (maxLag <= minLag + 1)
            return -1;

        // The window compared at each lag: the latest samples, at least one longest period and at
        // most MaxWindow samples, so the analysis stays cheap enough for every frame.
        var window = Mathf.Min(count - maxLag - 1, Mathf.Max(MaxWindow, maxLag));
        var offset = count - window - maxLag - 1;

        difference[0] = 1;
        var runningSum = 0.0;
        for (var lag = 1; lag <= maxLag + 1; lag++)
        {
            var sum = 0.0;
            for (var j = 0; j < window; j++)
            {
                var delta = samples[offset + j] - samples[offset + j + lag];
                sum += delta * delta;
            }

            runningSum += sum;
            difference[lag] = runningSum > 0 ? (float) (sum * lag / runningSum) : 1;
        }

        var bestLag = -1;
        for (var lag = minLag; lag <= maxLag; lag++)
        {
            if (difference[lag] < YinThreshold)
            {
                while (lag + 1 <= maxLag && difference[lag + 1] < difference[lag])
                    lag++;
                bestLag = lag;
                break;
            }
        }

        if (bestLag == -1)
        {
            for (var lag = minLag; lag <= maxLag; lag++)
            {
                if (bestLag == -1 || difference[lag] < difference[bestLag])
                    bestLag = lag;
            }

            if (difference[bestLag] > YinMaxAperiodicity)
                return -1;
        }

        // Parabolic interpolation around the dip for a period finer than one sample.
        var period = (float) bestLag;
        if (bestLag > 1 && bestLag < maxLag + 1)
        {
            var before = difference[bestLag - 1];
            var at = difference[bestLag];
            var after = difference[bestLag + 1];
            var denominator = before + after - 2 * at;
            if (Math.Abs(denominator) > 1e-9f)
                period += (before - after) / (2 * denominator);
        }

        return sampleRate / period;
    }

    /// <summary>
    /// Mean (in semitones) of the last historySize pitches, when the config asks for more than one;
    /// a jump of more than a semitone starts the history again, so a new note is not blurred.
    /// </summary>
    private float AverageWithHistory(float pitch, int historySize)
    {
        if (historySize <= 1)
            return pitch;

        var semitone = 12 * Mathf.Log(pitch / 440f, 2f);

        if (semitonesHistory.Count > 0)
        {
            var mean = 0f;
            foreach (var s in semitonesHistory)
                mean += s;
            mean /= semitonesHistory.Count;

            if (Math.Abs(semitone - mean) > 1)
                semitonesHistory.Clear();
        }

        semitonesHistory.Enqueue(semitone);
        while (semitonesHistory.Count > historySize)
            semitonesHistory.Dequeue();

        var total = 0f;
        foreach (var s in semitonesHistory)
            total += s;

        return 440f * Mathf.Pow(2f, total / semitonesHistory.Count / 12f);
    }
}
