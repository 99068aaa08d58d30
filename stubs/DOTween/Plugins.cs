// Stand-in for DOTween's value plugins (DG.Tweening): how each kind of tween reads, combines and
// interpolates its value: floats, vectors (optionally snapped to whole numbers), colours (or
// their alpha only), rotations through Euler angles (shortest way, or added about the local
// axes), and the punch and shake oscillations, which return to the start value at their end.
// Part of the DOTween stand-in (see README, "Stand-ins").
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    internal sealed class FloatOps : TweenOps<float, float>
    {
        internal static readonly FloatOps Instance = new FloatOps();

        internal override float Read(float value) => value;
        internal override float Add(float a, float b) => a + b;
        internal override float Change(float start, float end) => end - start;
        internal override float Evaluate(float start, float change, float t, float raw) => start + change * t;
    }

    internal sealed class Vector3Ops : TweenOps<Vector3, Vector3>
    {
        internal static readonly Vector3Ops Instance = new Vector3Ops(false);
        internal static readonly Vector3Ops Snapped = new Vector3Ops(true);
        readonly bool snapping;

        Vector3Ops(bool snapping) { this.snapping = snapping; }

        internal static Vector3Ops For(bool snapping) => snapping ? Snapped : Instance;

        internal override Vector3 Read(Vector3 value) => value;
        internal override Vector3 Add(Vector3 a, Vector3 b) => a + b;
        internal override Vector3 Change(Vector3 start, Vector3 end) => end - start;

        internal override Vector3 Evaluate(Vector3 start, Vector3 change, float t, float raw)
        {
            var v = start + change * t;
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }
    }

    internal sealed class ColorOps : TweenOps<Color, Color>
    {
        internal static readonly ColorOps Full = new ColorOps(false);
        internal static readonly ColorOps AlphaOnly = new ColorOps(true);
        readonly bool alphaOnly;

        ColorOps(bool alphaOnly) { this.alphaOnly = alphaOnly; }

        internal override Color Read(Color value) => value;
        internal override Color Add(Color a, Color b) => a + b;
        internal override Color Change(Color start, Color end) => alphaOnly ? new Color(0, 0, 0, end.a - start.a) : end - start;
        internal override Color Evaluate(Color start, Color change, float t, float raw) => start + change * t;
    }

    /// <summary>A rotation tweened through Euler angles.</summary>
    internal sealed class QuaternionOps : TweenOps<Quaternion, Vector3>
    {
        internal static readonly QuaternionOps Fast = new QuaternionOps(RotateMode.Fast);
        internal static readonly QuaternionOps LocalAxisAdd = new QuaternionOps(RotateMode.LocalAxisAdd);
        readonly RotateMode mode;

        QuaternionOps(RotateMode mode) { this.mode = mode; }

        internal static QuaternionOps For(RotateMode mode) => mode == RotateMode.LocalAxisAdd ? LocalAxisAdd : Fast;

        internal override Vector3 Read(Quaternion value) => value.eulerAngles;
        internal override Vector3 Add(Vector3 a, Vector3 b) => a + b;

        internal override Vector3 Change(Vector3 start, Vector3 end)
        {
            if (mode == RotateMode.LocalAxisAdd) return end;
            var d = end - start;
            return new Vector3(Shortest(d.x), Shortest(d.y), Shortest(d.z));
        }

        static float Shortest(float angle)
        {
            angle %= 360f;
            if (angle > 180f) angle -= 360f;
            if (angle < -180f) angle += 360f;
            return angle;
        }

        internal override Quaternion Evaluate(Vector3 start, Vector3 change, float t, float raw) =>
            mode == RotateMode.LocalAxisAdd ? Quaternion.Euler(start) * Quaternion.Euler(change * t) : Quaternion.Euler(start + change * t);
    }

    /// <summary>
    /// A punch: oscillates from the start value toward the punch and back, dying out, and is at
    /// the start value again at the end. Elasticity (0..1) scales the swings past the start.
    /// </summary>
    internal sealed class PunchOps : TweenOps<Vector3, Vector3>
    {
        readonly Vector3 punch;
        readonly int vibrato;
        readonly float elasticity;

        internal PunchOps(Vector3 punch, int vibrato, float elasticity)
        {
            this.punch = punch;
            this.vibrato = Math.Max(0, vibrato);
            this.elasticity = Mathf.Clamp01(elasticity);
        }

        internal override Vector3 Read(Vector3 value) => value;
        internal override Vector3 Add(Vector3 a, Vector3 b) => a + b;
        internal override Vector3 Change(Vector3 start, Vector3 end) => Vector3.zero;

        internal override Vector3 Evaluate(Vector3 start, Vector3 change, float t, float raw)
        {
            if (t <= 0 || t >= 1) return start;
            float wave = (float)Math.Sin(Math.PI * t * (vibrato + 1));
            if (wave < 0) wave *= elasticity;
            return start + punch * (wave * (1f - t));
        }
    }

    /// <summary>
    /// A shake: moves through random points around the start value (in X and Y, a fixed sequence
    /// per tween so runs repeat), fading out if asked, and is at the start value again at the end.
    /// </summary>
    internal sealed class ShakeOps : TweenOps<Vector3, Vector3>
    {
        static int seedCounter;
        readonly Vector3[] points;
        readonly bool snapping;

        internal ShakeOps(float duration, Vector3 strength, int vibrato, float randomness, bool snapping, bool fadeOut)
        {
            this.snapping = snapping;
            var random = new System.Random(7919 + seedCounter++);
            int segments = Math.Max(2, (int)Math.Round(Math.Max(1, vibrato) * Math.Max(duration, 0.01f)));
            points = new Vector3[segments + 1];
            double angle = random.NextDouble() * 360.0;
            for (int i = 1; i < segments; i++)
            {
                float fade = fadeOut ? 1f - (float)i / segments : 1f;
                double radians = angle * Math.PI / 180.0;
                points[i] = new Vector3((float)Math.Cos(radians) * strength.x, (float)Math.Sin(radians) * strength.y, 0) * fade;
                angle += 180.0 + (random.NextDouble() * 2 - 1) * randomness;
            }
        }

        internal static void ResetSeed() => seedCounter = 0;

        internal override Vector3 Read(Vector3 value) => value;
        internal override Vector3 Add(Vector3 a, Vector3 b) => a + b;
        internal override Vector3 Change(Vector3 start, Vector3 end) => Vector3.zero;

        internal override Vector3 Evaluate(Vector3 start, Vector3 change, float t, float raw)
        {
            if (raw <= 0 || raw >= 1) return start;
            float s = raw * (points.Length - 1);
            int i = Math.Min((int)s, points.Length - 2);
            var v = start + Vector3.LerpUnclamped(points[i], points[i + 1], s - i);
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }
    }
}
