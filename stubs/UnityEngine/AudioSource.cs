// Stand-in for Unity's audio playback: AudioSource (plays its clip by time: Play, PlayDelayed,
// PlayOneShot, Pause/UnPause, Stop, loop, pitch, volume; time and timeSamples advance with the
// host's frames), AudioListener (volume, pause, OnAudioFilterRead on its object, GetOutputData) and
// AudioSettings (output rate, dspTime). No sound is output: the playing sources are mixed to a
// stereo stream at the output rate in blocks, handed to OnAudioFilterRead, as Unity's audio thread
// does, but in the frame. Part of the Unity stand-in (see README, "Stand-ins").
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_audioClip;
        [SerializeField] AudioMixerGroup m_OutputAudioMixerGroup;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] int m_Priority = 128;
        [SerializeField] bool m_IgnoreListenerPause;

        internal enum State { Stopped, Playing, Paused, Scheduled }

        internal sealed class Voice
        {
            public AudioClip clip;
            public double position;
            public float volumeScale = 1f;
        }

        State state;
        State stateBeforePause;
        double position;
        double delayLeft;
        readonly List<Voice> oneShots = new List<Voice>();

        // ---- settings ----

        /// <summary>Setting another clip stops what the source plays, as Unity does.</summary>
        public AudioClip clip
        {
            get => m_audioClip;
            set
            {
                if (ReferenceEquals(m_audioClip, value)) return;
                m_audioClip = value;
                state = State.Stopped;
                position = 0;
            }
        }

        public AudioMixerGroup outputAudioMixerGroup { get => m_OutputAudioMixerGroup; set => m_OutputAudioMixerGroup = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        /// <summary>0 to 1, clamped as in Unity.</summary>
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        /// <summary>-3 to 3, clamped as in Unity; a speed factor on the play position.</summary>
        public float pitch { get => m_Pitch; set => m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public int priority { get => m_Priority; set => m_Priority = Mathf.Clamp(value, 0, 256); }

        // ---- state ----

        /// <summary>True while the clip plays, is scheduled (PlayDelayed) or a one-shot sounds; false when paused or stopped.</summary>
        public bool isPlaying => state == State.Playing || state == State.Scheduled || state != State.Paused && oneShots.Count > 0;

        /// <summary>The play position in seconds (0 without a clip); setting it seeks, within the clip.</summary>
        public float time
        {
            get => m_audioClip == null ? 0f : (float)position;
            set
            {
                if (m_audioClip == null) return;
                position = Math.Max(0.0, Math.Min(value, m_audioClip.length));
            }
        }

        /// <summary>The play position in samples of the clip.</summary>
        public int timeSamples
        {
            get => m_audioClip == null ? 0 : (int)(position * m_audioClip.frequency);
            set
            {
                if (m_audioClip == null || m_audioClip.frequency <= 0) return;
                position = Math.Max(0.0, Math.Min((double)value / m_audioClip.frequency, m_audioClip.length));
            }
        }

        // ---- playing ----

        bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        /// <summary>
        /// Starts the clip: a paused source resumes where it was, a playing one starts over, a
        /// stopped one starts from its position (0, or where time was set).
        /// </summary>
        public void Play()
        {
            if (!CanPlay()) return;
            AudioEngine.Ensure();
            if (state == State.Paused)
            {
                state = stateBeforePause;
                if (state != State.Stopped) return;
            }
            if (state == State.Playing || state == State.Scheduled) position = 0;
            if (m_audioClip == null) { state = State.Stopped; return; }
            state = State.Playing;
            delayLeft = 0;
        }

        /// <summary>Old form: the delay in samples at 44.1 kHz.</summary>
        public void Play(ulong delay) => PlayDelayed(delay / 44100f);

        /// <summary>Plays after the delay in seconds; isPlaying is true from now.</summary>
        public void PlayDelayed(float delay)
        {
            if (!CanPlay()) return;
            AudioEngine.Ensure();
            if (m_audioClip == null) { state = State.Stopped; return; }
            if (state != State.Stopped) position = 0;
            state = delay > 0 ? State.Scheduled : State.Playing;
            delayLeft = Math.Max(0, delay);
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        /// <summary>Sounds the clip once over what the source plays; its clip and time stay as they are.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!CanPlay()) return;
            AudioEngine.Ensure();
            oneShots.Add(new Voice { clip = clip, volumeScale = volumeScale });
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);

        /// <summary>A temporary object sounds the clip and is destroyed after it.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.Play();
            Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }

        public void Pause()
        {
            if (state == State.Paused || state == State.Stopped && oneShots.Count == 0) return;
            stateBeforePause = state;
            state = State.Paused;
        }

        public void UnPause()
        {
            if (state == State.Paused) state = stateBeforePause;
        }

        /// <summary>Stops the clip and the one-shots; the position goes back to 0.</summary>
        public void Stop()
        {
            state = State.Stopped;
            position = 0;
            delayLeft = 0;
            oneShots.Clear();
        }

        public void Stop(bool stopOneShots)
        {
            state = State.Stopped;
            position = 0;
            delayLeft = 0;
            if (stopOneShots) oneShots.Clear();
        }

        // ---- lifecycle ----

        void OnEnable()
        {
            AudioEngine.sources.Add(this);
            AudioEngine.Ensure();
            if (m_PlayOnAwake && m_audioClip != null) Play();
        }

        /// <summary>A disabled source stops, as in Unity.</summary>
        void OnDisable()
        {
            AudioEngine.sources.Remove(this);
            Stop();
        }

        void OnDestroy() => AudioEngine.sources.Remove(this);

        // ---- analysis ----

        /// <summary>
        /// The last samples.Length output samples of the source (at the output rate) for a channel,
        /// up to its play position, volume applied; zeros when it does not play.
        /// </summary>
        public void GetOutputData(float[] samples, int channel)
        {
            Array.Clear(samples, 0, samples.Length);
            if (m_audioClip == null || state != State.Playing || m_Mute) return;
            int rate = AudioSettings.outputSampleRate;
            int n = samples.Length;
            for (int k = 0; k < n; k++)
            {
                double t = position - (double)(n - 1 - k) * m_Pitch / rate;
                if (t < 0)
                {
                    if (!m_Loop || m_audioClip.length <= 0) continue;
                    t = t % m_audioClip.length + m_audioClip.length;
                }
                samples[k] = AudioEngine.Read(m_audioClip, t, channel) * m_Volume;
            }
        }

        /// <summary>Magnitudes of the spectrum of the source's recent output (see AudioEngine.Spectrum).</summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            var data = new float[samples.Length * 2];
            GetOutputData(data, channel);
            AudioEngine.Spectrum(data, samples, window);
        }

        // ---- advancing (the engine) ----

        bool Paused => AudioListener.pause && !m_IgnoreListenerPause;

        /// <summary>Plays one output frame: adds it to left/right and moves the positions on.</summary>
        internal void RenderFrame(double step, ref float left, ref float right)
        {
            if (Paused || state == State.Paused) return;
            float gain = m_Mute ? 0f : m_Volume;
            if (state == State.Scheduled)
            {
                delayLeft -= step;
                if (delayLeft <= 0) state = State.Playing;
            }
            if (state == State.Playing && m_audioClip != null)
            {
                if (gain > 0) AudioEngine.AddFrame(m_audioClip, position, gain, ref left, ref right);
                position += step * m_Pitch;
                double length = m_audioClip.length;
                if (position >= length || length <= 0)
                {
                    if (m_Loop && length > 0) position %= length;
                    else { state = State.Stopped; position = 0; }
                }
                else if (position < 0)
                {
                    if (m_Loop && length > 0) position = position % length + length;
                    else { state = State.Stopped; position = 0; }
                }
            }
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                var v = oneShots[i];
                if (gain > 0) AudioEngine.AddFrame(v.clip, v.position, gain * v.volumeScale, ref left, ref right);
                v.position += step * Math.Abs(m_Pitch);
                if (v.position >= v.clip.length) oneShots.RemoveAt(i);
            }
        }

        internal bool Idle => state == State.Stopped && oneShots.Count == 0 || state == State.Paused;
    }

    public sealed class AudioListener : Behaviour
    {
        static float s_volume = 1f;

        static AudioListener() { AudioEngine.Ensure(); }

        public static float volume { get => s_volume; set => s_volume = Mathf.Max(0f, value); }

        /// <summary>Pauses every source (but those ignoring the listener's pause).</summary>
        public static bool pause { get; set; }

        void OnEnable() => AudioEngine.Ensure();

        /// <summary>The last samples.Length samples of the mix (at the output rate) for a channel.</summary>
        public static void GetOutputData(float[] samples, int channel) => AudioEngine.RecentMix(samples, channel);

        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            var data = new float[samples.Length * 2];
            AudioEngine.RecentMix(data, channel);
            AudioEngine.Spectrum(data, samples, window);
        }

        internal static void Reset() { s_volume = 1f; pause = false; }
    }

    public static class AudioSettings
    {
        /// <summary>The mixer's rate (the host's, 48000 unless set).</summary>
        public static int outputSampleRate => AudioEngine.outputRate;

        /// <summary>Seconds of audio mixed since the world began (advances with the host's frames).</summary>
        public static double dspTime => AudioEngine.framesMixed / (double)AudioEngine.outputRate;
    }

    /// <summary>
    /// The frame side of the audio stand-in: each frame it records the microphone, plays the
    /// sources on by the frame's unscaled time (sample by sample at the output rate) and hands the
    /// stereo mix, in whole blocks, to OnAudioFilterRead on the listener's object.
    /// </summary>
    internal static class AudioEngine
    {
        internal static readonly HashSet<AudioSource> sources = new HashSet<AudioSource>(ReferenceEqualityComparer.Instance);
        internal static int outputRate = 48000;
        internal static int blockFrames = 1024;
        internal static long framesMixed;
        static double carry;
        static readonly List<float> pending = new List<float>();
        const int HistoryFrames = 16384;
        static readonly float[] history = new float[HistoryFrames * 2];
        static int historyEnd;
        static bool hooked;

        internal static void Ensure()
        {
            if (hooked) return;
            hooked = true;
            World.FrameUpdate += Update;
            World.Resetting += Reset;
        }

        static void Reset()
        {
            sources.Clear();
            pending.Clear();
            Array.Clear(history, 0, history.Length);
            historyEnd = 0;
            framesMixed = 0;
            carry = 0;
            outputRate = 48000;
            blockFrames = 1024;
            AudioListener.Reset();
        }

        static void Update()
        {
            float dt = Time.unscaledDeltaTime;
            if (dt <= 0) return;
            Microphone.Advance(dt);

            double exact = carry + dt * (double)outputRate;
            int n = (int)Math.Floor(exact);
            carry = exact - n;
            if (n <= 0) return;

            var playing = sources.Where(s => s != null && !s.Idle).ToArray();
            double step = 1.0 / outputRate;
            for (int i = 0; i < n; i++)
            {
                float l = 0f, r = 0f;
                foreach (var s in playing) s.RenderFrame(step, ref l, ref r);
                history[historyEnd * 2] = l;
                history[historyEnd * 2 + 1] = r;
                historyEnd = (historyEnd + 1) % HistoryFrames;
                pending.Add(l);
                pending.Add(r);
            }
            framesMixed += n;
            DeliverBlocks();
        }

        /// <summary>Whole blocks go to the filters on the listener's object; the rest waits for the next frame.</summary>
        static void DeliverBlocks()
        {
            int blockFloats = blockFrames * 2;
            if (pending.Count < blockFloats) return;
            var filters = ListenerFilters();
            while (pending.Count >= blockFloats)
            {
                if (filters.Count > 0)
                {
                    var buffer = new float[blockFloats];
                    pending.CopyTo(0, buffer, 0, blockFloats);
                    foreach (var f in filters)
                        if (f.isActiveAndEnabled) World.CallMessage(f, "OnAudioFilterRead", buffer, 2);
                }
                pending.RemoveRange(0, blockFloats);
            }
        }

        static List<MonoBehaviour> ListenerFilters()
        {
            var list = new List<MonoBehaviour>();
            foreach (AudioListener listener in World.FindObjects(typeof(AudioListener), false))
            {
                if (!listener.isActiveAndEnabled) continue;
                foreach (var c in listener.gameObject.GetComponents<MonoBehaviour>())
                    if (c.isActiveAndEnabled && World.FindMethod(c.GetType(), "OnAudioFilterRead", 2) != null) list.Add(c);
            }
            return list;
        }

        /// <summary>The clip's sample at a time (seconds) on a channel, linearly interpolated; 0 outside the clip.</summary>
        internal static float Read(AudioClip clip, double t, int channel)
        {
            int ch = clip.channels;
            if (ch <= 0 || clip.data.Length == 0) return 0f;
            int c = Math.Min(Math.Max(channel, 0), ch - 1);
            double idx = t * clip.frequency;
            long i0 = (long)Math.Floor(idx);
            int frames = clip.data.Length / ch;
            if (i0 < 0 || i0 >= frames) return 0f;
            float a = clip.data[i0 * ch + c];
            float b = i0 + 1 < frames ? clip.data[(i0 + 1) * ch + c] : a;
            return a + (b - a) * (float)(idx - i0);
        }

        /// <summary>Adds one frame of the clip at a time to a stereo frame: mono to both sides, else the first two channels.</summary>
        internal static void AddFrame(AudioClip clip, double t, float gain, ref float left, ref float right)
        {
            if (clip.channels == 1)
            {
                float v = Read(clip, t, 0) * gain;
                left += v; right += v;
            }
            else
            {
                left += Read(clip, t, 0) * gain;
                right += Read(clip, t, 1) * gain;
            }
        }

        internal static void RecentMix(float[] samples, int channel)
        {
            int n = Math.Min(samples.Length, HistoryFrames);
            int c = channel == 1 ? 1 : 0;
            Array.Clear(samples, 0, samples.Length);
            for (int k = 0; k < n; k++)
            {
                int frame = ((historyEnd - n + k) % HistoryFrames + HistoryFrames) % HistoryFrames;
                samples[samples.Length - n + k] = history[frame * 2 + c];
            }
        }

        /// <summary>
        /// Windowed FFT of 2N samples into N magnitudes from 0 Hz to half the output rate, scaled by
        /// the window's sum, so a sine of amplitude A peaks near A/2.
        /// </summary>
        internal static void Spectrum(float[] data, float[] result, FFTWindow window)
        {
            int n = data.Length;
            if (n < 2 || (n & (n - 1)) != 0) throw new ArgumentException("Length of samples must be a power of two between 64 and 8192.");
            var re = new double[n];
            var im = new double[n];
            double sum = 0;
            for (int i = 0; i < n; i++)
            {
                double w = Window(window, i, n);
                sum += w;
                re[i] = data[i] * w;
            }
            Fft(re, im);
            for (int k = 0; k < result.Length && k < n; k++)
                result[k] = (float)(Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / (sum > 0 ? sum : 1));
        }

        static double Window(FFTWindow window, int i, int n)
        {
            double x = 2 * Math.PI * i / (n - 1);
            switch (window)
            {
                case FFTWindow.Triangle: return 1 - Math.Abs((i - (n - 1) / 2.0) / ((n - 1) / 2.0));
                case FFTWindow.Hamming: return 0.54 - 0.46 * Math.Cos(x);
                case FFTWindow.Hanning: return 0.5 - 0.5 * Math.Cos(x);
                case FFTWindow.Blackman: return 0.42 - 0.5 * Math.Cos(x) + 0.08 * Math.Cos(2 * x);
                case FFTWindow.BlackmanHarris: return 0.35875 - 0.48829 * Math.Cos(x) + 0.14128 * Math.Cos(2 * x) - 0.01168 * Math.Cos(3 * x);
                default: return 1;
            }
        }

        /// <summary>In-place radix-2 FFT.</summary>
        static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1) j ^= bit;
                j ^= bit;
                if (i < j) { (re[i], re[j]) = (re[j], re[i]); (im[i], im[j]) = (im[j], im[i]); }
            }
            for (int len = 2; len <= n; len <<= 1)
            {
                double ang = -2 * Math.PI / len;
                double wr = Math.Cos(ang), wi = Math.Sin(ang);
                for (int i = 0; i < n; i += len)
                {
                    double cr = 1, ci = 0;
                    for (int k = 0; k < len / 2; k++)
                    {
                        int a = i + k, b = i + k + len / 2;
                        double xr = re[b] * cr - im[b] * ci, xi = re[b] * ci + im[b] * cr;
                        re[b] = re[a] - xr; im[b] = im[a] - xi;
                        re[a] += xr; im[a] += xi;
                        double nr = cr * wr - ci * wi;
                        ci = cr * wi + ci * wr; cr = nr;
                    }
                }
            }
        }
    }
}
