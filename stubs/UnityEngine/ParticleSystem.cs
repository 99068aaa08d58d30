// Stand-in for Unity's ParticleSystem (Play/Stop/Pause/Clear/Emit, its main, emission and
// colour-over-lifetime modules that write through to the system, as Unity's module structs do),
// MinMaxCurve, MinMaxGradient, Gradient and its keys. Nothing is drawn: the system counts its
// particles (born at the emission rate while it emits, gone after their lifetime) over the host's
// frames, so isPlaying, isEmitting, particleCount and the stop action behave as in Unity. Part of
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

        /// <summary>The colour at a time in 0..1: blended between keys, or (Fixed) the first key at or after it.</summary>
        public Color Evaluate(float time)
        {
            var c = Sample(m_ColorKeys.Select(k => (k.time, (Vector4)k.color)).ToArray(), time);
            var a = Sample(m_AlphaKeys.Select(k => (k.time, new Vector4(k.alpha, 0, 0, 0))).ToArray(), time);
            return new Color(c.x, c.y, c.z, a.x);
        }

        Vector4 Sample((float time, Vector4 value)[] keys, float t)
        {
            if (keys.Length == 0) return new Vector4(1, 1, 1, 1);
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (t > keys[i].time) continue;
                if (m_Mode == GradientMode.Fixed) return keys[i].value;
                float span = keys[i].time - keys[i - 1].time;
                float f = span > 0 ? (t - keys[i - 1].time) / span : 1f;
                return Vector4.Lerp(keys[i - 1].value, keys[i].value, f);
            }
            return keys[keys.Length - 1].value;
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

            public MinMaxCurve(float min, float max) { m_Mode = ParticleSystemCurveMode.TwoConstants; m_ConstantMin = min; m_ConstantMax = max; }

            public ParticleSystemCurveMode mode { get => m_Mode; set => m_Mode = value; }
            public float constant { get => m_ConstantMax; set => m_ConstantMax = value; }

            /// <summary>The value; between two constants it is lerpFactor of the way from min to max.</summary>
            public float Evaluate(float time, float lerpFactor) =>
                m_Mode == ParticleSystemCurveMode.TwoConstants ? Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor) : m_ConstantMax;

            public float Evaluate(float time) => Evaluate(time, 1f);

            /// <summary>The mean value (what the counting simulation uses).</summary>
            internal float Mean => m_Mode == ParticleSystemCurveMode.TwoConstants ? (m_ConstantMin + m_ConstantMax) / 2f : m_ConstantMax;

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] ParticleSystemGradientMode m_Mode;
            [SerializeField] Gradient m_GradientMin, m_GradientMax;
            [SerializeField] Color m_ColorMin, m_ColorMax;

            public MinMaxGradient(Color color) : this() { m_Mode = ParticleSystemGradientMode.Color; m_ColorMax = color; }

            public MinMaxGradient(Gradient gradient) : this() { m_Mode = ParticleSystemGradientMode.Gradient; m_GradientMax = gradient; }

            public MinMaxGradient(Color min, Color max) : this() { m_Mode = ParticleSystemGradientMode.TwoColors; m_ColorMin = min; m_ColorMax = max; }

            public MinMaxGradient(Gradient min, Gradient max) : this() { m_Mode = ParticleSystemGradientMode.TwoGradients; m_GradientMin = min; m_GradientMax = max; }

            public ParticleSystemGradientMode mode { get => m_Mode; set => m_Mode = value; }
            public Color color { get => m_ColorMax; set => m_ColorMax = value; }
            public Gradient gradient { get => m_GradientMax; set => m_GradientMax = value; }

            public Color Evaluate(float time) => Evaluate(time, 1f);

            public Color Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemGradientMode.Gradient:
                    case ParticleSystemGradientMode.RandomColor:
                        return m_GradientMax?.Evaluate(time) ?? Color.white;
                    case ParticleSystemGradientMode.TwoColors:
                        return Color.Lerp(m_ColorMin, m_ColorMax, lerpFactor);
                    case ParticleSystemGradientMode.TwoGradients:
                        return Color.Lerp(m_GradientMin?.Evaluate(time) ?? Color.white, m_GradientMax?.Evaluate(time) ?? Color.white, lerpFactor);
                    default:
                        return m_ColorMax;
                }
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);

            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        /// <summary>The main settings; a copy of the struct still writes to its system, as in Unity.</summary>
        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }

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
        public bool isPaused => paused;
        public bool isEmitting => isPlaying && !stoppedEmitting && m_EmissionEnabled && (m_Looping || m_time < m_Duration);
        public int particleCount => ages.Count;

        /// <summary>Seconds into the current cycle of the system.</summary>
        public float time { get => m_time; set => m_time = Mathf.Max(0f, value); }

        public bool IsAlive() => IsAlive(true);

        public bool IsAlive(bool withChildren) => Systems(withChildren).Any(s => s.playing || s.ages.Count > 0);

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

        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);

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

        public void Pause() => Pause(true);

        public void Pause(bool withChildren)
        {
            foreach (var s in Systems(withChildren)) if (s.playing) s.paused = true;
        }

        public void Clear() => Clear(true);

        public void Clear(bool withChildren)
        {
            foreach (var s in Systems(withChildren)) s.ages.Clear();
        }

        /// <summary>Adds particles at once.</summary>
        public void Emit(int count)
        {
            Hook();
            for (int i = 0; i < count && ages.Count < m_MaxParticles; i++) ages.Add(0f);
        }

        /// <summary>Runs the system on by t seconds now.</summary>
        public void Simulate(float t) => Simulate(t, true, true);

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (var s in Systems(withChildren))
            {
                if (restart) { s.ages.Clear(); s.m_time = 0; s.emitCarry = 0; }
                s.playing = true;
                s.Advance(t);
                s.paused = true;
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
