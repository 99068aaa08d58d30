// Stand-in for DOTween (DG.Tweening), the tween library: Tween, Tweener, TweenerCore and Sequence,
// with the enums and option types the project names. A tween moves its value over the host's
// frames (registered with the frame update; Time.deltaTime, or Time.unscaledDeltaTime after
// SetUpdate(true)): it plays from the frame after it is created or set playing, reaches its end
// value exactly at its duration, repeats its loops (Restart or Yoyo), honours its delay, fires
// OnComplete once per completion and, unless SetAutoKill(false), is killed then (OnKill). A
// sequence runs its children and callbacks on one timeline. Easing: Linear and the few named
// curves. A library stand-in, not a copy of DOTween (see README, "Stand-ins").
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>Easing curves the project names; the default is Linear.</summary>
    public enum Ease { Linear, InSine, OutCubic, InOutQuad }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, LocalAxisAdd }

    public enum LogBehaviour { ErrorsOnly }

    /// <summary>A tween or a sequence: its timeline, state and controls.</summary>
    public abstract class Tween
    {
        internal object target;
        internal object id;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal float delay;
        internal Ease ease = Ease.Linear;
        internal bool autoKill = true;
        internal bool isRelative;
        internal bool isIndependentUpdate;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isBackwards;
        internal bool isComplete;
        internal bool startupDone;
        internal double elapsedDelay;
        internal bool delayComplete = true;
        /// <summary>Time into the tween, loops included, delay excluded (double, so frame times add up exactly enough).</summary>
        internal double fullPosition;
        internal int completedLoops;
        /// <summary>The sequence this tween is nested in; it then moves only with the sequence.</summary>
        internal Sequence parent;
        /// <summary>The frame in which it was created or last set playing; it moves from the next one.</summary>
        internal int heldFrame;
        /// <summary>Bumped by every control that moves it, so a callback's control is not undone.</summary>
        internal int generation;

        internal TweenCallback onComplete, onKill, onRewind;

        protected Tween()
        {
            heldFrame = Time.frameCount;
            TweenManager.Add(this);
        }

        /// <summary>Seconds by which a rounded sum of frame times may miss an end and still reach it.</summary>
        const double Epsilon = 1e-5;

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal static float SafeDuration(float d) => float.IsNaN(d) || d < 0 ? 0f : d;

        // ---- what each kind does ----

        /// <summary>Captures the start values, the first time the tween moves.</summary>
        internal abstract void Startup();

        /// <summary>Applies the state at a position within one loop (already mapped for Yoyo).</summary>
        internal abstract void Render(float loopPosition, bool atEnd, bool callbacks);

        internal virtual void OnKilled() { }

        // ---- moving ----

        /// <summary>
        /// Moves to a time (loops included). For a zero-length tween, <paramref name="end"/> tells
        /// whether it is at its end. Fires OnComplete (when <paramref name="fireOwn"/>) on reaching
        /// the end; <paramref name="callbacks"/> lets a sequence fire what it holds.
        /// </summary>
        internal void MoveTo(double to, bool end, bool fireOwn, bool callbacks)
        {
            if (!active) return;
            if (!startupDone) { startupDone = true; Startup(); if (!active) return; }
            float full = FullDuration;
            if (double.IsNaN(to) || to < 0) to = 0;
            if (to > full) to = full;
            bool wasComplete = isComplete;
            int gen = generation;
            if (duration <= 0)
            {
                fullPosition = 0;
                completedLoops = end ? Math.Max(loops, 1) : 0;
                Render(0, end, callbacks);
            }
            else
            {
                end = to >= full;
                double from = fullPosition;
                int a = LoopIndex(from), b = LoopIndex(to);
                fullPosition = to;
                if (a == b)
                {
                    RenderLoop(b, (float)(to - b * (double)duration), false, end, callbacks);
                }
                else if (b > a)
                {
                    RenderLoop(a, duration, false, false, callbacks);
                    for (int l = a + 1; l <= b && gen == generation && active; l++)
                    {
                        if (l < b && b - l > 100) { l = b - 1; continue; }
                        RenderLoop(l, 0, true, false, callbacks);
                        RenderLoop(l, l == b ? (float)(to - l * (double)duration) : duration, false, l == b && end, callbacks);
                    }
                }
                else
                {
                    RenderLoop(a, 0, false, false, callbacks);
                    for (int l = a - 1; l >= b && gen == generation && active; l--)
                    {
                        if (l > b && l - b > 100) { l = b + 1; continue; }
                        RenderLoop(l, duration, true, false, callbacks);
                        RenderLoop(l, l == b ? (float)(to - l * (double)duration) : 0, false, false, callbacks);
                    }
                }
                if (gen != generation || !active) return;
                completedLoops = end ? loops : b;
            }
            if (gen != generation || !active) return;
            isComplete = end;
            if (end && !wasComplete && fireOwn) Fire(onComplete);
        }

        int LoopIndex(double position)
        {
            if (loops > 0 && position >= FullDuration) return loops - 1;
            return (int)Math.Min(int.MaxValue - 1, Math.Floor(position / duration));
        }

        /// <summary>Renders loop <paramref name="loop"/> at <paramref name="w"/>; a fresh loop first jumps to its start without callbacks.</summary>
        void RenderLoop(int loop, float w, bool fresh, bool atEnd, bool callbacks)
        {
            bool mirrored = loopType == LoopType.Yoyo && (loop & 1) == 1;
            if (fresh && loopType == LoopType.Restart)
                Render(w <= 0 ? 0 : duration, false, false);
            Render(mirrored ? duration - w : w, atEnd, callbacks);
        }

        /// <summary>One frame of a tween that plays on its own.</summary>
        internal void Advance(float dt)
        {
            if (!isBackwards && !delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay - Epsilon) return;
                dt = (float)Math.Max(0, elapsedDelay - delay);
                delayComplete = true;
            }
            int gen = generation;
            double to = isBackwards ? fullPosition - dt : fullPosition + dt;
            // Frame times are floats: an end missed only by rounding counts as reached.
            if (!isBackwards && FullDuration - to < Epsilon) to = FullDuration;
            if (isBackwards && to < Epsilon) to = 0;
            MoveTo(to, !isBackwards, true, true);
            if (!active || gen != generation) return;
            if (isBackwards)
            {
                if (fullPosition <= 0 && !(duration <= 0 && isComplete))
                {
                    isPlaying = false;
                    Fire(onRewind);
                }
            }
            else if (isComplete)
            {
                isPlaying = false;
                if (autoKill) DoKill();
            }
        }

        // ---- controls (TweenExtensions call these) ----

        internal bool Controllable => active && parent == null;

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            isPlaying = false;
            generation++;
            OnKilled();
            Fire(onKill);
        }

        internal void DoComplete(bool withCallbacks)
        {
            if (!Controllable || loops < 0 || isComplete) return;
            generation++;
            int gen = generation;
            delayComplete = true;
            MoveTo(FullDuration, true, true, withCallbacks);
            if (!active || gen != generation) return;
            isPlaying = false;
            if (autoKill) DoKill();
        }

        internal void DoRewind(bool includeDelay, bool fireRewind)
        {
            bool moved = fullPosition > 0 || completedLoops > 0 || isComplete;
            generation++;
            isPlaying = false;
            if (includeDelay) ResetDelay();
            if (startupDone && moved) MoveTo(0, false, false, false);
            isComplete = false;
            if (fireRewind && moved && active) Fire(onRewind);
        }

        internal void DoRestart(bool includeDelay)
        {
            DoRewind(includeDelay, false);
            if (!active) return;
            isBackwards = false;
            isPlaying = true;
            heldFrame = Time.frameCount;
        }

        internal void DoGoto(float to, bool andPlay)
        {
            if (!Controllable) return;
            generation++;
            int gen = generation;
            delayComplete = true;
            if (float.IsNaN(to) || to < 0) to = 0;
            MoveTo(to, to >= FullDuration, true, false);
            if (!active || gen != generation) return;
            isPlaying = false;
            if (isComplete && !isBackwards)
            {
                if (autoKill) DoKill();
                return;
            }
            if (andPlay) DoPlay();
        }

        internal void DoPlay()
        {
            if (!Controllable || isPlaying) return;
            bool canMove = isBackwards ? fullPosition > 0 || isComplete : !isComplete;
            if (!canMove) return;
            isPlaying = true;
            heldFrame = Time.frameCount;
        }

        void ResetDelay()
        {
            elapsedDelay = 0;
            delayComplete = delay <= 0;
        }

        internal void SetDelay(float seconds)
        {
            delay = SafeDuration(seconds);
            if (!startupDone) ResetDelay();
        }

        internal void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>True when the target is a Unity object that has been destroyed.</summary>
        internal bool TargetDestroyed => target is UnityEngine.Object o && o == null;
    }

    /// <summary>A tween of one value.</summary>
    public abstract class Tweener : Tween
    {
    }

    /// <summary>A sequence of tweens and callbacks on one timeline.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public Tween tween;
            public TweenCallback callback;
            public float start;
        }

        readonly List<Item> items = new List<Item>();
        float lastInsertTime;
        /// <summary>Timeline position last rendered; -1 before its start (callbacks at 0 still due).</summary>
        float lastPosition = -1f;

        internal Sequence()
        {
        }

        internal override void Startup()
        {
        }

        internal void Insert(float time, Tween t)
        {
            if (t == null || !t.active || t.parent != null || t == this) return;
            t.parent = this;
            t.isPlaying = false;
            if (t.loops < 0) t.loops = 1;
            float start = Math.Max(0, time) + t.delay;
            t.delayComplete = true;
            lastInsertTime = Math.Max(0, time);
            AddItem(new Item { tween = t, start = start });
            duration = Math.Max(duration, start + t.FullDuration);
        }

        void AddItem(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].start > item.start) i--;
            items.Insert(i, item);
        }

        internal void Append(Tween t) => Insert(duration, t);

        internal void Join(Tween t) => Insert(lastInsertTime, t);

        internal void AppendInterval(float interval)
        {
            lastInsertTime = duration;
            duration += SafeDuration(interval);
        }

        internal void AppendCallback(TweenCallback callback)
        {
            lastInsertTime = duration;
            AddItem(new Item { callback = callback, start = duration });
        }

        internal override void Render(float p, bool atEnd, bool callbacks)
        {
            int gen = generation;
            bool forward = p >= lastPosition;
            if (forward)
            {
                float from = lastPosition;
                foreach (var item in items.ToArray())
                {
                    if (item.tween != null) RenderChild(item, p, atEnd, callbacks);
                    else if (callbacks && item.start > from && item.start <= p) Fire(item.callback);
                    if (gen != generation || !active) return;
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    if (items[i].tween != null) RenderChild(items[i], p, atEnd, callbacks);
                    if (gen != generation || !active) return;
                }
            }
            lastPosition = p <= 0 && !callbacks ? -1f : p;
        }

        void RenderChild(Item item, float p, bool atEnd, bool callbacks)
        {
            var c = item.tween;
            if (!c.active) return;
            float childFull = c.FullDuration;
            float local = Math.Clamp(p - item.start, 0, childFull);
            bool end = childFull > 0 ? local >= childFull : p > item.start || (p >= item.start && atEnd);
            if (!c.startupDone)
            {
                if (local <= 0 && !end) return;
            }
            else if (local == c.fullPosition && end == c.isComplete) return;
            if (c.TargetDestroyed) return;
            c.MoveTo(local, end, callbacks, callbacks);
        }

        internal override void OnKilled()
        {
            foreach (var item in items)
                if (item.tween != null) item.tween.DoKill();
        }
    }

    internal static class Easing
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0) return 0;
            if (t >= 1) return 1;
            switch (ease)
            {
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutCubic: { float u = 1f - t; return 1f - u * u * u; }
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
                default: return t;
            }
        }
    }

    /// <summary>Runs the tweens that play on their own, once per frame of the host.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool registered;

        internal static void EnsureRegistered()
        {
            if (registered) return;
            registered = true;
            World.FrameUpdate += Update;
            World.Resetting += Reset;
        }

        internal static void Add(Tween t)
        {
            EnsureRegistered();
            tweens.Add(t);
        }

        internal static IEnumerable<Tween> Playable()
        {
            foreach (var t in tweens.ToArray())
                if (t.active && t.parent == null) yield return t;
        }

        static void Update()
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null || !t.isPlaying) continue;
                if (t.heldFrame >= Time.frameCount) continue;
                if (t.TargetDestroyed) { t.DoKill(); continue; }
                t.Advance(t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            tweens.RemoveAll(t => !t.active);
        }

        static void Reset()
        {
            foreach (var t in tweens)
            {
                t.active = false;
                t.isPlaying = false;
            }
            tweens.Clear();
            ShakeOps.ResetSeed();
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of a value of type T1 computed through T2 (e.g. a rotation through Euler angles).</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal T2 startValue, endValue, changeValue;
        internal TPlugOptions plugOptions;
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal TweenOps<T1, T2> ops;
        /// <summary>Start and end were set by From; the start is not read at startup.</summary>
        internal bool valuesSet;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, TweenOps<T1, T2> ops)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = SafeDuration(duration);
            this.ops = ops;
        }

        internal override void Startup()
        {
            try
            {
                if (!valuesSet)
                {
                    startValue = ops.Read(getter());
                    if (isRelative) endValue = ops.Add(startValue, endValue);
                }
                changeValue = ops.Change(startValue, endValue);
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: the tween's target is missing; the tween was killed (" + e.Message + ")");
                DoKill();
            }
        }

        internal override void Render(float loopPosition, bool atEnd, bool callbacks)
        {
            if (TargetDestroyed) return;
            float ratio = duration > 0 ? loopPosition / duration : atEnd ? 1f : 0f;
            Set(ops.Evaluate(startValue, changeValue, Easing.Evaluate(ease, ratio), ratio));
        }

        internal void Set(T1 value)
        {
            try { setter(value); }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: the tween's target is missing; the tween was killed (" + e.Message + ")");
                DoKill();
            }
        }

        /// <summary>Turns it into a FROM tween: from <paramref name="from"/> (or the end value) to the current value.</summary>
        internal void MakeFrom(bool hasFrom, T2 from, bool setImmediately, bool relative)
        {
            if (!active || startupDone) return;
            T2 current;
            try { current = ops.Read(getter()); }
            catch (Exception) { return; }
            if (hasFrom)
            {
                startValue = relative ? ops.Add(current, from) : from;
            }
            else
            {
                startValue = relative ? ops.Add(current, endValue) : endValue;
                endValue = current;
            }
            valuesSet = true;
            if (setImmediately) Set(ops.Evaluate(startValue, ops.Change(startValue, endValue), 0f, 0f));
        }
    }

    /// <summary>How a tween reads, combines and interpolates its values.</summary>
    internal abstract class TweenOps<T1, T2>
    {
        internal abstract T2 Read(T1 value);
        internal abstract T2 Add(T2 a, T2 b);
        internal abstract T2 Change(T2 start, T2 end);
        /// <summary>The value at eased ratio <paramref name="t"/> (<paramref name="raw"/> is the linear ratio).</summary>
        internal abstract T1 Evaluate(T2 start, T2 change, float t, float raw);
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions
    {
        internal bool snapping;
    }

    public struct VectorOptions
    {
        internal bool snapping;
    }

    public struct ColorOptions
    {
        internal bool alphaOnly;
    }

    public struct QuaternionOptions
    {
        internal RotateMode rotateMode;
    }
}
