// Stand-in for Unity's Animator, AnimatorStateInfo, StateMachineBehaviour and
// RuntimeAnimatorController. The controller asset is not rebuilt: the host gives an animator its
// states (name, length, behaviours) and, if it wants, transitions (UnityHost.AddAnimatorState,
// AddAnimatorTransition, GoToAnimatorState). Each frame (after Update, as Unity does) the animator
// enters its default state (OnStateEnter), or advances the state's time by deltaTime * speed and
// calls OnStateUpdate, then takes the first transition whose condition holds (OnStateExit, then
// OnStateEnter). Parameters (bool, int) are kept by name. Part of the Unity
// stand-in (see README, "Stand-ins").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public class RuntimeAnimatorController : Object
    {
    }

    /// <summary>What the animator reports of the state it plays.</summary>
    public struct AnimatorStateInfo
    {
        float m_NormalizedTime, m_Length;

        internal AnimatorStateInfo(float normalizedTime, float length)
        {
            m_NormalizedTime = normalizedTime;
            m_Length = length;
        }

        /// <summary>Time in the state over its length: the whole part counts the loops done.</summary>
        public float normalizedTime => m_NormalizedTime;

        /// <summary>The state's length in seconds.</summary>
        public float length => m_Length;
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour, ICopiedByInstantiate
    {
        internal const string LayerName = "Base Layer";

        internal sealed class StateDef
        {
            public string name;
            public int shortHash, fullHash;
            public float length;
            public bool loop = true;
            public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>();
        }

        internal sealed class Transition
        {
            public string from;
            public string to;
            public Func<Animator, bool> condition;
        }

        [SerializeField] RuntimeAnimatorController m_Controller;
        [SerializeField] AnimatorUpdateMode m_UpdateMode;

        static readonly HashSet<Animator> animators = new HashSet<Animator>(ReferenceEqualityComparer.Instance);
        static bool hooked;

        readonly List<StateDef> states = new List<StateDef>();
        readonly List<Transition> transitions = new List<Transition>();
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
        StateDef current;
        double stateTime;
        StateDef pending;
        float pendingNormalizedTime;

        /// <summary>Playback speed factor of every state (1 = normal).</summary>
        public float speed { get; set; } = 1f;

        public bool keepAnimatorStateOnDisable { get; set; }

        // ---- parameters ----

        /// <summary>Unity's hash of a state or parameter name (CRC-32 of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            return (int)~crc;
        }

        T Get<T>(int id)
        {
            if (parameters.TryGetValue(id, out var v))
            {
                if (v is T t) return t;
                if (typeof(T) == typeof(float) && v is int i) return (T)(object)(float)i;
                if (typeof(T) == typeof(int) && v is float f) return (T)(object)(int)f;
            }
            return default;
        }

        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public void SetBool(string name, bool value) => parameters[StringToHash(name)] = value;
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public void SetInteger(string name, int value) => parameters[StringToHash(name)] = value;

        // ---- states ----

        /// <summary>The state played on the layer (only layer 0 exists); all zero before the first state is entered.</summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => Info(current);

        AnimatorStateInfo Info(StateDef s)
        {
            if (s == null) return default;
            float normalized = s.length > 0 ? (float)(stateTime / s.length) : 0f;
            return new AnimatorStateInfo(normalized, s.length);
        }

        StateDef Find(string stateName)
        {
            if (stateName == null) return null;
            int h = StringToHash(stateName);
            return states.FirstOrDefault(s => s.shortHash == h || s.fullHash == h);
        }

        /// <summary>Back to the default state at its start (entered at the next update); parameters stay.</summary>
        public void Rebind()
        {
            if (current != null) ExitCurrent();
            current = null;
            pending = null;
            stateTime = 0;
        }

        // ---- the host's part ----

        internal void AddState(string stateName, float length, bool loop, IEnumerable<StateMachineBehaviour> behaviours)
        {
            Hook();
            if (m_Controller == null) m_Controller = new RuntimeAnimatorController { name = name + " Controller" };
            states.RemoveAll(s => s.name == stateName);
            states.Add(new StateDef
            {
                name = stateName, length = length, loop = loop,
                shortHash = StringToHash(stateName), fullHash = StringToHash(LayerName + "." + stateName),
                behaviours = behaviours?.Where(b => b != null).ToList() ?? new List<StateMachineBehaviour>(),
            });
        }

        internal void AddTransition(string from, string to, Func<Animator, bool> condition)
        {
            if (Find(to) == null) throw new ArgumentException($"Animator {name} has no state {to}");
            transitions.Add(new Transition { from = from, to = to, condition = condition });
        }

        /// <summary>Leaves the current state and enters the named one now (callbacks included).</summary>
        internal void GoTo(string stateName, float normalizedTime)
        {
            var s = Find(stateName) ?? throw new ArgumentException($"Animator {name} has no state {stateName}");
            Switch(s, normalizedTime);
        }

        internal string CurrentStateName => current?.name;

        // ---- advancing ----

        void Hook()
        {
            animators.Add(this);
            if (hooked) return;
            hooked = true;
            World.FrameUpdate += UpdateAll;
            World.Resetting += () => animators.Clear();
        }

        void OnEnable() => Hook();

        void OnDisable()
        {
            if (keepAnimatorStateOnDisable) return;
            current = null;
            pending = null;
            stateTime = 0;
        }

        void OnDestroy() => animators.Remove(this);

        static void UpdateAll()
        {
            foreach (var a in animators.ToArray())
            {
                if (a == null) { animators.Remove(a); continue; }
                if (!a.isActiveAndEnabled) continue;
                a.Step(a.m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            }
        }

        void Step(float dt)
        {
            if (states.Count == 0) return;
            if (pending != null)
            {
                var s = pending;
                pending = null;
                Switch(s, pendingNormalizedTime);
                return;
            }
            if (current == null)
            {
                Switch(states[0], 0f);
                return;
            }
            stateTime += dt * speed;
            var state = current;
            foreach (var b in state.behaviours.ToArray())
            {
                if (current != state) break;
                Call(() => b.OnStateUpdate(this, Info(state), 0));
            }
            if (current != state || pending != null) return;
            foreach (var t in transitions)
            {
                if (t.from != null && t.from != current.name) continue;
                bool go;
                try { go = t.condition == null || t.condition(this); }
                catch (Exception e) { Debug.LogException(e); go = false; }
                if (!go) continue;
                var next = Find(t.to);
                if (t.from == null && next == current) continue;
                Switch(next, 0f);
                break;
            }
        }

        void ExitCurrent()
        {
            var old = current;
            var info = Info(old);
            foreach (var b in old.behaviours.ToArray()) Call(() => b.OnStateExit(this, info, 0));
        }

        void Switch(StateDef next, float normalizedTime)
        {
            if (current != null) ExitCurrent();
            current = next;
            stateTime = normalizedTime * next.length;
            var info = Info(next);
            foreach (var b in next.behaviours.ToArray())
            {
                if (current != next) break;
                Call(() => b.OnStateEnter(this, info, 0));
            }
        }

        static void Call(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        /// <summary>Instantiate gives the copy the same states (with its own behaviours), transitions and parameters.</summary>
        void ICopiedByInstantiate.CopyTo(object target, Func<Object, Object> remap)
        {
            var copy = (Animator)target;
            copy.speed = speed;
            foreach (var s in states)
                copy.AddState(s.name, s.length, s.loop, s.behaviours.Select(b => (StateMachineBehaviour)b.CloneAsset()));
            copy.transitions.AddRange(transitions);
            foreach (var p in parameters) copy.parameters[p.Key] = p.Value;
        }
    }
}
