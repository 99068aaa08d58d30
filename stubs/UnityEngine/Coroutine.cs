// Stand-in for Unity's coroutines and yield instructions: yield null, WaitForSeconds(Realtime),
// WaitUntil/While, WaitForEndOfFrame, nested IEnumerator, Coroutine, CustomYieldInstruction and
// AsyncOperation, resumed by the host's frames as Unity resumes them. Part of the Unity stand-in.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float waitUntil = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0f) waitUntil = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < waitUntil;
                if (!wait) waitUntil = -1f;
                return wait;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        bool m_isDone;
        Action<AsyncOperation> m_completed;

        public bool isDone => m_isDone;
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        public int priority { get; set; }

        public event Action<AsyncOperation> completed
        {
            add { if (m_isDone) value(this); else m_completed += value; }
            remove { m_completed -= value; }
        }

        internal void Finish()
        {
            if (m_isDone) return;
            progress = 1f;
            m_isDone = true;
            m_completed?.Invoke(this);
        }
    }

    /// <summary>A running coroutine: a stack of enumerators and what its top waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal int stepFrame;
        internal bool done;

        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            running.Add(co);
            co.Advance();
            return co;
        }

        internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var co in running.ToArray())
                if (co.owner == (object)owner && !co.done && match(co)) co.Finish();
        }

        internal static void StopAllOf(MonoBehaviour owner) => Stop(owner, c => true);

        void Finish()
        {
            done = true;
            stack.Clear();
            running.Remove(this);
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        internal void Advance()
        {
            waitingOn = null;
            stepFrame = Time.frameCount;
            while (!done)
            {
                var top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Finish(); return; }
                    continue;
                }
                object y = top.Current;
                switch (y)
                {
                    case IEnumerator nested:
                        stack.Push(nested);
                        continue;
                    case Coroutine other when other.done:
                        continue;
                    case AsyncOperation op when op.isDone:
                        continue;
                    case WaitForSeconds w:
                        resumeAt = Time.time + w.seconds;
                        waitingOn = w;
                        return;
                    default:
                        waitingOn = y;
                        return;
                }
            }
        }

        /// <summary>Whether what the coroutine waits for is over, in the update phase.</summary>
        internal bool ReadyInUpdate()
        {
            switch (waitingOn)
            {
                case WaitForEndOfFrame _: return false;
                case WaitForSeconds _: return Time.frameCount > stepFrame && Time.time >= resumeAt;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return Time.frameCount > stepFrame;
            }
        }

        internal static void ResumeUpdate()
        {
            foreach (var co in running.ToArray())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.Finish(); continue; }
                if (co.ReadyInUpdate()) co.Advance();
            }
        }

        internal static void ResumeEndOfFrame()
        {
            foreach (var co in running.ToArray())
            {
                if (co.done || !(co.waitingOn is WaitForEndOfFrame)) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.Finish(); continue; }
                co.Advance();
            }
        }
    }
}
