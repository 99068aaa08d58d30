// Stand-in for UnityEngine.Events: UnityEvent and UnityEvent<T...> call their persistent calls
// (what a scene or prefab wires: a target object's method, with a fixed argument or the event's
// own) and then their runtime listeners, in order, on Invoke, as Unity does (a listener added
// during Invoke waits for the next one). Part of the Unity stand-in (see README, "Stand-ins").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    /// <summary>
    /// Actions and events here stop at three arguments, while Unity also has four-argument
    /// UnityAction and UnityEvent types.
    /// </summary>
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    /// <summary>A call wired in a scene or prefab: the target's method, with a fixed argument (a value or an asset) or none.</summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;
        public Object objectArgument;

        internal void Invoke(object[] eventArgs)
        {
            if (target == null) return;
            var methods = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(m => m.Name == methodName).ToArray();
            MethodInfo method;
            object[] args;
            if (argument != null || objectArgument != null)
            {
                method = methods.First(m => m.GetParameters().Length == 1);
                var type = method.GetParameters()[0].ParameterType;
                args = new[] { objectArgument ?? (type.IsEnum ? Enum.Parse(type, argument) : Convert.ChangeType(argument, type, System.Globalization.CultureInfo.InvariantCulture)) };
            }
            else
            {
                method = methods.FirstOrDefault(m => m.GetParameters().Length == eventArgs.Length) ?? methods.First(m => m.GetParameters().Length == 0);
                args = method.GetParameters().Length == 0 ? null : eventArgs;
            }
            method.Invoke(target, args);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] readonly List<Delegate> listeners = new List<Delegate>();
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        protected void Add(Delegate d) { if (d != null) listeners.Add(d); }
        /// <summary>
        /// Only the last matching listener is removed, so a listener added twice needs two calls,
        /// while Unity's RemoveListener drops every matching one at once.
        /// </summary>
        protected void Remove(Delegate d) { int i = listeners.LastIndexOf(d); if (i >= 0) listeners.RemoveAt(i); }
        protected Delegate[] Calls
        {
            get
            {
                foreach (var call in m_PersistentCalls.ToArray())
                {
                    // If a persistent call's method throws, the exception is logged and the next
                    // call still runs, while Unity's Invoke lets the exception escape and skips
                    // the remaining calls.
                    try { call.Invoke(eventArgs); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
                }
                return listeners.ToArray();
            }
        }
        object[] eventArgs = Array.Empty<object>();
        protected void SetArgs(params object[] args) => eventArgs = args;

        public void RemoveAllListeners() => listeners.Clear();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { SetArgs(); foreach (UnityAction a in Calls) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { SetArgs(arg0); foreach (UnityAction<T0> a in Calls) a(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { SetArgs(arg0, arg1); foreach (UnityAction<T0, T1> a in Calls) a(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { SetArgs(arg0, arg1, arg2); foreach (UnityAction<T0, T1, T2> a in Calls) a(arg0, arg1, arg2); }
    }
}
