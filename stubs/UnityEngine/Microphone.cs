// Stand-in for UnityEngine.Microphone: the host's devices (one, "Host Microphone", unless the host
// sets others or none), and recording into a mono AudioClip from the host's input (a WAV file or a
// clip set with UnityHost.SetMicrophoneInput; silence without one), resampled to the asked rate and
// written as the host's frames advance. Part of the Unity stand-in (see README, "Stand-ins").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Microphone
    {
        sealed class Recording
        {
            public AudioClip clip;
            public bool loop;
            public int frequency;
            public long written;
            public double elapsed;
            public double inputStart;
        }

        internal static readonly string[] DefaultDevices = { "Host Microphone" };
        internal static string[] hostDevices = DefaultDevices;
        internal static int minFrequency, maxFrequency;
        static readonly Dictionary<string, Recording> recordings = new Dictionary<string, Recording>();

        // The host's input: mono samples at a rate, played from its start while anything records.
        static float[] input;
        static int inputRate;
        static bool inputLoops;
        static double inputTime;

        static Microphone()
        {
            AudioEngine.Ensure();
            World.Resetting += Reset;
        }

        /// <summary>The host's device names (a copy).</summary>
        public static string[] devices => hostDevices.ToArray();

        /// <summary>
        /// Starts recording into a new mono clip of lengthSec seconds at frequency; null (with an
        /// error logged) when there is no such device or the length is out of range, as in Unity.
        /// The device hands over its first 10 ms at once, so GetPosition is above 0 right after.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            string device = Resolve(deviceName);
            if (device == null)
            {
                if (hostDevices.Length == 0) Debug.LogError("Starting Microphone failed: no microphone device is available.");
                else Debug.LogError($"Couldn't acquire device ID for device name {deviceName}");
                return null;
            }
            if (lengthSec <= 0)
            {
                Debug.LogError($"Length of recording must be greater than zero seconds (was: {lengthSec} seconds)");
                return null;
            }
            if (lengthSec > 60 * 60)
            {
                Debug.LogError($"Length of recording must be less than one hour (was: {lengthSec} seconds)");
                return null;
            }
            if (frequency <= 0)
            {
                Debug.LogError($"Frequency of recording must be greater than zero (was: {frequency} Hz)");
                return null;
            }
            recordings.Remove(device);
            var clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            var rec = new Recording { clip = clip, loop = loop, frequency = frequency, inputStart = inputTime };
            recordings[device] = rec;
            if (hostDeviceAnswers) Write(device, rec, FirstBlock(frequency));
            return clip;
        }

        public static void End(string deviceName)
        {
            string device = Resolve(deviceName);
            if (device != null) recordings.Remove(device);
        }

        public static bool IsRecording(string deviceName)
        {
            string device = Resolve(deviceName);
            return device != null && recordings.ContainsKey(device);
        }

        /// <summary>Where the next sample will be written in the clip (wrapping when looping); 0 when not recording.</summary>
        public static int GetPosition(string deviceName)
        {
            string device = Resolve(deviceName);
            if (device == null || !recordings.TryGetValue(device, out var rec)) return 0;
            return (int)(rec.written % Math.Max(1, rec.clip.samples));
        }

        /// <summary>The device's rate range from the host; 0 and 0 mean any rate.</summary>
        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
        {
            if (Resolve(deviceName) == null) { minFreq = maxFreq = 0; return; }
            minFreq = minFrequency;
            maxFreq = maxFrequency;
        }

        /// <summary>Null or "" is the default (first) device; an unknown name is null.</summary>
        static string Resolve(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName)) return hostDevices.Length > 0 ? hostDevices[0] : null;
            return hostDevices.Contains(deviceName) ? deviceName : null;
        }

        static int FirstBlock(int frequency) => Math.Max(1, (frequency + 99) / 100);

        /// <summary>Records the frame's time on every device (unscaled; called by the audio engine).</summary>
        internal static void Advance(float dt)
        {
            if (recordings.Count == 0 || !hostDeviceAnswers) return;
            inputTime += dt;
            foreach (var pair in recordings.ToArray())
            {
                var rec = pair.Value;
                rec.elapsed += dt;
                long target = FirstBlock(rec.frequency) + (long)Math.Floor(rec.elapsed * rec.frequency + 1e-6);
                if (target > rec.written) Write(pair.Key, rec, target - rec.written);
            }
        }

        static void Write(string device, Recording rec, long count)
        {
            int length = rec.clip.samples;
            var data = rec.clip.data;
            for (long k = 0; k < count; k++)
            {
                if (!rec.loop && rec.written >= length)
                {
                    recordings.Remove(device);
                    return;
                }
                data[rec.written % length] = InputAt(rec.inputStart + (double)rec.written / rec.frequency);
                rec.written++;
            }
            if (!rec.loop && rec.written >= length) recordings.Remove(device);
        }

        /// <summary>The host's input at a time (seconds), linearly interpolated; silence past its end unless it loops.</summary>
        static float InputAt(double t)
        {
            if (input == null || input.Length == 0 || inputRate <= 0) return 0f;
            double idx = t * inputRate;
            if (inputLoops) idx %= input.Length;
            long i0 = (long)Math.Floor(idx);
            if (i0 < 0 || i0 >= input.Length) return 0f;
            float a = input[i0];
            float b = i0 + 1 < input.Length ? input[i0 + 1] : inputLoops ? input[0] : a;
            return a + (b - a) * (float)(idx - i0);
        }

        internal static void SetInput(AudioClip clip, bool loop)
        {
            inputTime = 0;
            inputLoops = loop;
            if (clip == null || clip.channels <= 0) { input = null; inputRate = 0; return; }
            int ch = clip.channels, frames = clip.data.Length / ch;
            var mono = new float[frames];
            for (int i = 0; i < frames; i++)
            {
                float sum = 0;
                for (int c = 0; c < ch; c++) sum += clip.data[i * ch + c];
                mono[i] = sum / ch;
            }
            input = mono;
            inputRate = clip.frequency;
        }

        internal static void SetInput(string wavPath, bool loop)
        {
            var clip = AudioClip.FromWav(File.ReadAllBytes(wavPath), Path.GetFileNameWithoutExtension(wavPath));
            if (clip == null) throw new InvalidDataException("Not a WAV file the stand-in reads: " + wavPath);
            SetInput(clip, loop);
        }

        // A device that starts but hands over nothing (UnityHost.MicrophoneAnswers).
        internal static bool hostDeviceAnswers = true;

        static void Reset()
        {
            hostDeviceAnswers = true;
            recordings.Clear();
            hostDevices = DefaultDevices;
            minFrequency = maxFrequency = 0;
            input = null;
            inputRate = 0;
            inputLoops = false;
            inputTime = 0;
        }
    }
}
