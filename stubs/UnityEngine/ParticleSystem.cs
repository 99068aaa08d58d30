// Stand-in for Unity's ParticleSystem (Play/Stop, its main, emission and
// colour-over-lifetime modules that write through to the system, as Unity's module structs do),
// MinMaxCurve, MinMaxGradient, Gradient and its keys. Nothing is drawn: the system counts its
// particles (born at the emission rate while it emits, gone after their lifetime) over the host's
// frames, so isPlaying, particleCount and the stop action behave as in Unity. Part of
// the Unity stand-in (see README, "Stand-ins").
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum GradientMode { Blend = 0, Fixed = 1, PerceptualBlend = 2 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>Colour and alpha keys over 0..1, blended or in fixed steps.</summary>
    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        [SerializeField] GradientMode m_Mode;

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set => m_ColorKeys = value == null || value.Length == 0 ? m_ColorKeys : value.OrderBy(k => k.time).Take(8).ToArray();
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set => m_AlphaKeys = value == null || value.Length == 0 ? m_AlphaKeys : value.OrderBy(k => k.time).Take(8).ToArray();
        }

        public GradientMode mode { get => m_Mode; set => m_Mode = value; }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public bool Equals(Gradient other) =>
            other != null && m_Mode == other.m_Mode && m_ColorKeys.SequenceEqual(other.m_ColorKeys) && m_AlphaKeys.SequenceEqual(other.m_AlphaKeys);

        public override bool Equals(object o) => o is Gradient g && Equals(g);

        public override int GetHashCode() => HashCode.Combine(m_Mode, m_ColorKeys.Length, m_AlphaKeys.Length);
    }

    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] ParticleSystemCurveMode m_Mode;
            [SerializeField] float m_ConstantMin, m_ConstantMax;

            public MinMaxCurve(float constant) { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMin = 0; m_ConstantMax = constant; }

            /// <summary>The mean value (what the counting simulation uses).</summary>
            internal float Mean => m_Mode == ParticleSystemCurveMode.TwoConstants ? (m_ConstantMin + m_ConstantMax) / 2f : m_ConstantMax;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] ParticleSystemGradientMode m_Mode;
            [SerializeField] Gradient m_GradientMax;
            [SerializeField] Color m_ColorMax;

            public MinMaxGradient(Color color) : this() { m_Mode = ParticleSystemGradientMode.Color; m_ColorMax = color; }

            public MinMaxGradient(Gradient gradient) : this() { m_Mode = ParticleSystemGradientMode.Gradient; m_GradientMax = gradient; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);

            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        /// <summary>The main settings; a copy of the struct still writes to its system, as in Unity.</summary>
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            /// <summary>
            /// This stub changes the duration at any time, only raising it to at least 0.05; Unity
            /// does not allow the duration to be set while the system is still playing and logs an
            /// error instead.
            /// </summary>
            public float duration { get => ps.m_Duration; set => ps.m_Duration = Mathf.Max(0.05f, value); }
            public bool loop { get => ps.m_Looping; set => ps.m_Looping = value; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
            public bool playOnAwake { get => ps.m_PlayOnAwake; set => ps.m_PlayOnAwake = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;
            internal EmissionModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get => ps.m_EmissionEnabled; set => ps.m_EmissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.m_RateOverTime; set => ps.m_RateOverTime = value; }
        }

        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem ps;
            internal ColorOverLifetimeModule(ParticleSystem ps) { this.ps = ps; }

            public bool enabled { get => ps.m_ColorOverLifetimeEnabled; set => ps.m_ColorOverLifetimeEnabled = value; }
            public MinMaxGradient color { get => ps.m_ColorOverLifetime; set => ps.m_ColorOverLifetime = value; }
        }

        [SerializeField] float m_Duration = 5f;
        [SerializeField] bool m_Looping = true;
        [SerializeField] MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] MinMaxGradient m_StartColor = Color.white;
        [SerializeField] float m_SimulationSpeed = 1f;
        [SerializeField] bool m_UseUnscaledTime;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] int m_MaxParticles = 1000;
        [SerializeField] ParticleSystemStopAction m_StopAction;
        [SerializeField] bool m_EmissionEnabled = true;
        [SerializeField] MinMaxCurve m_RateOverTime = 10f;
        [SerializeField] bool m_ColorOverLifetimeEnabled;
        [SerializeField] MinMaxGradient m_ColorOverLifetime = new Gradient();

        static readonly HashSet<ParticleSystem> systems = new HashSet<ParticleSystem>(ReferenceEqualityComparer.Instance);
        static bool hooked;

        readonly List<float> ages = new List<float>();
        bool playing, paused, stoppedEmitting, stopping, wasActive;
        float m_time;
        double emitCarry;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);

        public bool isPlaying => playing && !paused;
        public int particleCount => ages.Count;

        IEnumerable<ParticleSystem> Systems(bool withChildren) =>
            withChildren && gameObject != null ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        /// <summary>Starts (or resumes) emitting; a stopped system starts its cycle over.</summary>
        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (var s in Systems(withChildren)) s.PlayThis();
        }

        void PlayThis()
        {
            Hook();
            if (paused) { paused = false; playing = true; stoppedEmitting = false; return; }
            if (playing && !stoppedEmitting) return;
            if (!playing) { m_time = 0; emitCarry = 0; }
            playing = true;
            stopping = false;
            stoppedEmitting = false;
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);

        /// <summary>Stops emitting (the particles live on, unless cleared); isPlaying turns false.</summary>
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var s in Systems(withChildren))
            {
                s.playing = false;
                s.paused = false;
                s.stoppedEmitting = true;
                s.m_time = 0;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) s.ages.Clear();
                s.stopping = s.ages.Count > 0;
            }
        }


        // ---- advancing ----

        void Hook()
        {
            systems.Add(this);
            if (hooked) return;
            hooked = true;
            World.FrameUpdate += UpdateAll;
            World.Resetting += () => systems.Clear();
        }

        void Awake()
        {
            Hook();
            wasActive = true;
            if (m_PlayOnAwake) PlayThis();
        }

        void OnDestroy() => systems.Remove(this);

        /// <summary>Deactivating the object stops and clears the system; activating it plays it again if it plays on awake.</summary>
        static void UpdateAll()
        {
            foreach (var s in systems.ToArray())
            {
                if (s == null || s.gameObject == null) { systems.Remove(s); continue; }
                bool active = s.gameObject.activeInHierarchy;
                if (!active)
                {
                    if (s.wasActive) { s.playing = false; s.paused = false; s.ages.Clear(); }
                    s.wasActive = false;
                    continue;
                }
                if (!s.wasActive)
                {
                    s.wasActive = true;
                    if (s.m_PlayOnAwake) s.PlayThis();
                }
                float dt = s.m_UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
                s.Advance(dt * s.m_SimulationSpeed);
            }
        }

        void Advance(float dt)
        {
            if (paused || dt <= 0) return;
            // Every particle here lives for the same mean lifetime, so particles that were born
            // together also expire together. In Unity, a lifetime of two constants is drawn at
            // random for each particle, so its particles die at spread-out times.
            float life = Math.Max(0f, m_StartLifetime.Mean);
            for (int i = ages.Count - 1; i >= 0; i--)
            {
                ages[i] += dt;
                if (ages[i] >= life) ages.RemoveAt(i);
            }
            if (!playing)
            {
                if (stopping && ages.Count == 0) { stopping = false; OnStopped(); }
                return;
            }
            float before = m_time;
            m_time += dt;
            if (!stoppedEmitting && m_EmissionEnabled)
            {
                float emitting = m_Looping ? dt : Math.Max(0f, Math.Min(m_time, m_Duration) - before);
                emitCarry += emitting * Math.Max(0f, m_RateOverTime.Mean);
                int born = (int)Math.Floor(emitCarry);
                emitCarry -= born;
                for (int i = 0; i < born && ages.Count < m_MaxParticles; i++) ages.Add(0f);
            }
            if (m_Looping)
            {
                if (m_Duration > 0 && m_time >= m_Duration) m_time %= m_Duration;
            }
            else if (m_time >= m_Duration && ages.Count == 0)
            {
                playing = false;
                m_time = 0;
                OnStopped();
            }
        }

        void OnStopped()
        {
            switch (m_StopAction)
            {
                case ParticleSystemStopAction.Disable: gameObject.SetActive(false); break;
                case ParticleSystemStopAction.Destroy: Destroy(gameObject); break;
                case ParticleSystemStopAction.Callback: World.SendMessage(gameObject, "OnParticleSystemStopped", null); break;
            }
        }
    }
}
