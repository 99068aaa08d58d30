// Stand-in for DOTween's entry points (DG.Tweening): DOTween (Init, Sequence, To for floats,
// vectors and colours, Kill by target or id, KillAll), the settings and sequence-building
// extensions (TweenSettingsExtensions: SetEase, SetLoops, SetDelay, SetAutoKill, SetUpdate,
// SetRelative, SetId, SetTarget, From, OnComplete/OnKill/OnRewind, Append, Join, Insert,
// AppendInterval, AppendCallback) and the controls and queries (TweenExtensions: Play, Pause,
// Kill, Complete, Restart, Rewind, Goto, PlayForward, PlayBackwards, TogglePause, Flip, Elapsed,
// Duration, IsActive, IsPlaying, IsComplete, IsBackwards). A killed tween ignores its controls
// and answers 0/false. Part of the DOTween stand-in (see README, "Stand-ins").
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Nothing to set up here: the tween engine joins the host's frames on first use.</summary>
        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) =>
            TweenManager.EnsureRegistered();

        public static Sequence Sequence() => new Sequence();

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, FloatOps.Instance);

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Vector3Ops.Instance);

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration) =>
            new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, ColorOps.Full);

        /// <summary>Kills every tween whose target or id is the given object (completing it first if asked).</summary>
        public static int Kill(object targetOrId, bool complete = false) =>
            ForEach(targetOrId, t => { if (complete) t.DoComplete(false); t.DoKill(); });

        public static int KillAll(bool complete = false) =>
            ForEach(null, t => { if (complete) t.DoComplete(false); t.DoKill(); });

        /// <summary>Runs an operation on each live tween not nested in a sequence, of the target or id (or all for null).</summary>
        internal static int ForEach(object targetOrId, Action<Tween> op)
        {
            int count = 0;
            foreach (var t in TweenManager.Playable())
            {
                if (targetOrId != null && !ReferenceEquals(t.target, targetOrId) && !(t.id != null && t.id.Equals(targetOrId))) continue;
                if (!t.active) continue;
                op(t);
                count++;
            }
            return count;
        }

        /// <summary>An alpha tween of a colour: only the alpha changes, the rest is read live.</summary>
        internal static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endAlpha, float duration, object target)
        {
            var c = getter();
            DOSetter<Color> alphaSetter = v => { var now = getter(); now.a = v.a; setter(now); };
            var t = new TweenerCore<Color, Color, ColorOptions>(getter, alphaSetter, new Color(c.r, c.g, c.b, endAlpha), duration, ColorOps.AlphaOnly);
            t.plugOptions.alphaOnly = true;
            t.target = target;
            return t;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t) where T : Tween => SetAutoKill(t, true);

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween
        {
            if (t != null && t.active) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null && t.active) t.id = id;
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null && t.active) t.target = target;
            return t;
        }

        /// <summary>Loops: -1 repeats for ever.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween => SetLoops(t, loops, LoopType.Restart);

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t == null || !t.active) return t;
            t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) t.ease = ease;
            return t;
        }

        /// <summary>The overshoot is not used by the curves here.</summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween => SetEase(t, ease);

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && t.active) t.SetDelay(delay);
            return t;
        }

        /// <summary>The end value is taken as an offset from the start value.</summary>
        public static T SetRelative<T>(this T t) where T : Tween => SetRelative(t, true);

        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween
        {
            if (t != null && t.active && !t.startupDone) t.isRelative = isRelative;
            return t;
        }

        /// <summary>True: the tween moves with unscaled time (Time.unscaledDeltaTime).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.active) t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onKill = action;
            return t;
        }

        /// <summary>Fired by Rewind and on reaching the start while playing backwards.</summary>
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onRewind = action;
            return t;
        }

        // ---- FROM tweens ----

        /// <summary>Goes from the end value given at creation to the current value (set at once).</summary>
        public static TweenerCore<T1, T2, TPlugOptions> From<T1, T2, TPlugOptions>(this TweenerCore<T1, T2, TPlugOptions> t, bool isRelative = false)
            where TPlugOptions : struct =>
            From(t, true, isRelative);

        public static TweenerCore<T1, T2, TPlugOptions> From<T1, T2, TPlugOptions>(this TweenerCore<T1, T2, TPlugOptions> t, bool setImmediately, bool isRelative)
            where TPlugOptions : struct
        {
            t?.MakeFrom(false, default, setImmediately, isRelative);
            return t;
        }

        /// <summary>Goes from the given value to the end value given at creation.</summary>
        public static TweenerCore<T1, T2, TPlugOptions> From<T1, T2, TPlugOptions>(this TweenerCore<T1, T2, TPlugOptions> t, T2 fromValue, bool setImmediately = true, bool isRelative = false)
            where TPlugOptions : struct
        {
            t?.MakeFrom(true, fromValue, setImmediately, isRelative);
            return t;
        }

        /// <summary>A colour tween from the given alpha.</summary>
        public static TweenerCore<Color, Color, ColorOptions> From(this TweenerCore<Color, Color, ColorOptions> t, float fromAlphaValue, bool setImmediately = true, bool isRelative = false)
        {
            if (t == null) return t;
            Color current;
            try { current = t.getter(); }
            catch (Exception) { return t; }
            current.a = isRelative ? current.a + fromAlphaValue : fromAlphaValue;
            t.MakeFrom(true, current, setImmediately, false);
            return t;
        }

        // ---- sequences ----

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.active) s.Append(t);
            return s;
        }

        /// <summary>Starts with the last tween, callback or interval added.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null && s.active) s.Join(t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null && s.active) s.Insert(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && s.active) s.AppendInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.active) s.AppendCallback(callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        public static void Complete(this Tween t) => Complete(t, false);

        /// <summary>Jumps to the end and fires OnComplete; with callbacks, a sequence also fires those it passes.</summary>
        public static void Complete(this Tween t, bool withCallbacks) => t?.DoComplete(withCallbacks);

        public static void Goto(this Tween t, float to, bool andPlay = false) => t?.DoGoto(to, andPlay);

        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.Controllable) return;
            if (complete) t.DoComplete(false);
            t.DoKill();
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.Controllable) t.isPlaying = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t?.DoPlay();
            return t;
        }

        public static void PlayBackwards(this Tween t)
        {
            if (t == null || !t.Controllable) return;
            t.isBackwards = true;
            t.DoPlay();
        }

        public static void PlayForward(this Tween t)
        {
            if (t == null || !t.Controllable) return;
            t.isBackwards = false;
            t.DoPlay();
        }

        /// <summary>Back to the start (and its delay, when includeDelay) and plays forward.</summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t != null && t.Controllable) t.DoRestart(includeDelay);
        }

        /// <summary>Back to the start, paused; fires OnRewind if it had moved.</summary>
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (t != null && t.Controllable) t.DoRewind(includeDelay, true);
        }

        public static void TogglePause(this Tween t)
        {
            if (t == null || !t.Controllable) return;
            if (t.isPlaying) t.isPlaying = false;
            else t.DoPlay();
        }

        /// <summary>Reverses the direction it plays in.</summary>
        public static void Flip(this Tween t)
        {
            if (t == null || !t.Controllable) return;
            t.isBackwards = !t.isBackwards;
            if (t.isPlaying)
            {
                t.isPlaying = false;
                t.DoPlay();
            }
        }

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0;
            return includeLoops ? t.FullDuration : t.duration;
        }

        public static float Elapsed(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active) return 0;
            if (includeLoops || t.duration <= 0) return (float)t.fullPosition;
            double loop = t.loops > 0 && t.fullPosition >= t.FullDuration ? t.loops - 1 : Math.Floor(t.fullPosition / t.duration);
            return (float)(t.fullPosition - loop * t.duration);
        }

        public static bool IsActive(this Tween t) => t != null && t.active;

        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;

        public static bool IsComplete(this Tween t) => t != null && t.active && t.isComplete;

        public static bool IsBackwards(this Tween t) => t != null && t.active && t.isBackwards;
    }
}
