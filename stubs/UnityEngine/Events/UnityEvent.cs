// Stand-in for UnityEngine.Events: UnityEvent and UnityEvent<T...> keep runtime listeners and
// call them in order on Invoke, as Unity does (a listener added during Invoke waits for the next
// one). Part of the Unity stand-in (see README, "Stand-ins").
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) listeners.Add(d); }
        protected void Remove(Delegate d) { int i = listeners.LastIndexOf(d); if (i >= 0) listeners.RemoveAt(i); }
        protected Delegate[] Calls => listeners.ToArray();

        public void RemoveAllListeners() => listeners.Clear();
        public int GetPersistentEventCount() => 0;
        internal int ListenerCount => listeners.Count;
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (UnityAction a in Calls) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> a in Calls) a(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { foreach (UnityAction<T0, T1, T2> a in Calls) a(arg0, arg1, arg2); }
    }
}
