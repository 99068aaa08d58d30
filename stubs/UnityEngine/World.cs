// The Unity stand-in's scene graph and frame loop (internal): registers objects, wakes them
// (serialized-reference placeholders, Awake, OnEnable), runs Start/Update/LateUpdate/OnGUI,
// coroutines, Invoke, deferred Destroy, scene loads and the frame-pumped SynchronizationContext.
// Driven by UnityHost (see README, "Stand-ins").
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class World
    {
        internal const int DontDestroyOnLoadHandle = -1;
        const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static int BuildingTemplates;
        static int suppressRefresh;
        internal static int activeSceneHandle = 1;
        internal static readonly Dictionary<int, string> sceneNames = new Dictionary<int, string> { { 1, "" } };
        static int nextSceneHandle = 1;
        internal static readonly FrameContext context = new FrameContext();

        /// <summary>Subsystems (tweens, audio, video, animators...) that advance with each frame.</summary>
        internal static event Action FrameUpdate;
        internal static event Action FixedFrameUpdate;
        /// <summary>Subsystems' own reset, for a fresh world.</summary>
        internal static event Action Resetting;

        class InvokeEntry
        {
            public MonoBehaviour owner; public string method; public float at; public float repeat;
        }

        // ---- registry ----

        internal static void Register(GameObject go)
        {
            go.sceneHandle = activeSceneHandle;
            objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects() => objects.Where(g => !g.destroyed && !g.IsTemplate).ToArray();

        internal static IEnumerable<GameObject> Roots() => LiveObjects().Where(g => g.transform.parent == null);

        internal static int RootIndex(GameObject go) => Roots().Where(g => g.sceneHandle == go.sceneHandle).ToList().IndexOf(go);

        internal static Scene SceneOf(GameObject go)
        {
            var root = go.transform.root.gameObject;
            if (root.IsTemplate) return default;
            int h = root.sceneHandle;
            return new Scene(h, h == DontDestroyOnLoadHandle ? "DontDestroyOnLoad" : sceneNames.TryGetValue(h, out var n) ? n : "");
        }

        internal static IEnumerable<GameObject> Subtree(GameObject go, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy && !go.IsTemplate) yield break;
            yield return go;
            foreach (var child in go.transform.children.ToArray())
                foreach (var g in Subtree(child.gameObject, includeInactive))
                    yield return g;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (var go in LiveObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
                }
            }
        }

        // ---- components and waking ----

        internal static Component AddComponent(GameObject go, Type type, bool processRequirements)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError($"AddComponent asking for invalid type {type}");
                return null;
            }
            if (processRequirements)
            {
                foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                    foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    {
                        if (t == null) continue;
                        if (t == typeof(RectTransform)) { EnsureRectTransform(go); continue; }
                        if (go.GetComponent(t) == null && !t.IsAbstract) AddComponent(go, t, true);
                    }
                if (typeof(EventSystems.UIBehaviour).IsAssignableFrom(type)) EnsureRectTransform(go);
                if (type.GetCustomAttribute<DisallowMultipleComponent>(true) != null && go.GetComponent(type) != null)
                    return go.GetComponent(type);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            c.addedByOwnCode = AddedByOwnCode(type);
            go.components.Add(c);
            Refresh(go);
            return c;
        }

        /// <summary>
        /// Whether the code that adds the component is in the component type's own assembly (the
        /// program's scripts), not the host building a scene, a prefab or a placeholder.
        /// </summary>
        static bool AddedByOwnCode(Type type)
        {
            if (IsStubType(type)) return false;
            foreach (var frame in new System.Diagnostics.StackTrace().GetFrames())
            {
                var m = frame.GetMethod();
                if (m == null || m.DeclaringType == typeof(GameObject)
                    || m.DeclaringType == typeof(World) && (m.Name == nameof(AddComponent) || m.Name == nameof(AddedByOwnCode))) continue;
                return m.DeclaringType?.Assembly == type.Assembly;
            }
            return false;
        }

        static void EnsureRectTransform(GameObject go)
        {
            if (go.transform is RectTransform) return;
            var old = go.transform;
            var rt = new RectTransform { gameObject = go };
            rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
            rt.m_parent = old.m_parent;
            if (old.m_parent != null) old.m_parent.children[old.m_parent.children.IndexOf(old)] = rt;
            foreach (var ch in old.children) { ch.m_parent = rt; rt.children.Add(ch); }
            go.components[0] = rt;
        }

        /// <summary>Wakes and enables, or disables, everything under go to match its state.</summary>
        internal static void Refresh(GameObject go)
        {
            if (suppressRefresh > 0 || go == null || go.IsTemplate) return;
            foreach (var g in Subtree(go, true).ToArray())
            {
                if (g.destroyed) continue;
                if (!g.activeInHierarchy)
                {
                    foreach (var c in g.components.ToArray())
                    {
                        if (c.enabledState) { c.enabledState = false; CallMessage(c, "OnDisable"); }
                        if (c is MonoBehaviour mb) Coroutine.StopAllOf(mb);
                    }
                    continue;
                }
                foreach (var c in g.components.ToArray())
                {
                    if (c.destroyed) continue;
                    if (!c.hostAwoken)
                    {
                        c.hostAwoken = true;
                        if (!IsStubType(c.GetType())) FillPlaceholders(c);
                        CallMessage(c, "Awake");
                        if (c.destroyed || !g.activeInHierarchy) continue;
                    }
                    if (!(c is Behaviour b)) continue;
                    if (b.m_Enabled && !b.enabledState && g.activeInHierarchy) { b.enabledState = true; CallMessage(b, "OnEnable"); }
                    else if (!b.m_Enabled && b.enabledState) { b.enabledState = false; CallMessage(b, "OnDisable"); }
                }
            }
        }

        static readonly Assembly stubsAssembly = typeof(World).Assembly;

        internal static bool IsStubType(Type t) => t.Assembly == stubsAssembly;

        // ---- messages ----

        static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            var key = (type, name, paramCount);
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == paramCount && !x.IsGenericMethodDefinition);
                if (m != null) break;
            }
            methodCache[key] = m;
            return m;
        }

        /// <summary>Calls a Unity message if the object's type has it; exceptions are logged, as Unity does.</summary>
        internal static object CallMessage(object target, string name, params object[] args)
        {
            var m = FindMethod(target.GetType(), name, args.Length);
            if (m == null) return null;
            try { return m.Invoke(target, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static void CallStatic(MethodInfo m)
        {
            try { m.Invoke(null, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        internal static void SendMessage(GameObject go, string method, object value)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour)
                    CallMessage(c, method, value == null ? Array.Empty<object>() : new[] { value });
        }

        // ---- serialized fields ----

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) return false;
            return IsSerializableType(f.FieldType);
        }

        static bool IsSerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            if (t.IsGenericType && t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return t.IsSerializable || typeof(Events.UnityEventBase).IsAssignableFrom(t);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(AnyInstance | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f)) yield return f;
        }

        /// <summary>Unity never leaves a serialized array, list, string or plain class null.</summary>
        internal static void FillSerializedDefaults(object obj)
        {
            foreach (var f in SerializedFields(obj.GetType()))
            {
                if (f.GetValue(obj) != null) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(obj, "");
                else if (t.IsArray) f.SetValue(obj, Array.CreateInstance(t.GetElementType(), 0));
                else if (typeof(Object).IsAssignableFrom(t) || t.IsValueType) continue;
                else if (t.GetConstructor(AnyInstance, null, Type.EmptyTypes, null) != null) f.SetValue(obj, Activator.CreateInstance(t, true));
            }
        }

        static int placeholderDepth;

        /// <summary>
        /// What a scene would have set: each serialized reference still null gets a blank
        /// placeholder (a project component binds to the one already in the scene, else a child
        /// named after the field carries it; an engine component or GameObject is a new child; an
        /// asset a blank one). Arrays and lists stay empty. A component the program's own code
        /// added gets none, nor does a field its prefab states as null: Unity leaves them null.
        /// </summary>
        static void FillPlaceholders(Component c)
        {
            FillSerializedDefaults(c);
            if (placeholderDepth > 8 || c.addedByOwnCode) return;
            placeholderDepth++;
            try
            {
                foreach (var f in SerializedFields(c.GetType()))
                {
                    var t = f.FieldType;
                    if (!typeof(Object).IsAssignableFrom(t)) continue;
                    var current = f.GetValue(c) as Object;
                    if (!ReferenceEquals(current, null) || c.statedNull?.Contains(f.Name) == true) continue;
                    // Unity leaves an unassigned serialized reference null, and a script that
                    // touches it then throws; this stub assigns a blank placeholder instead, so
                    // code that would fail in Unity on a missing reference keeps running here
                    // against an empty object.
                    var value = Placeholder(c, f.Name, t);
                    if (value != null) f.SetValue(c, value);
                }
            }
            finally { placeholderDepth--; }
        }

        static readonly Dictionary<Type, string> concreteDefaults = new Dictionary<Type, string>
        {
            { typeof(Object), null }, { typeof(Component), null }, { typeof(Behaviour), null }, { typeof(MonoBehaviour), null },
        };

        internal static Type ConcreteTypeFor(Type t)
        {
            if (!t.IsAbstract) return t;
            var attr = t.GetCustomAttribute<DefaultPlaceholderAttribute>();
            if (attr != null) return attr.Type;
            return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                .Where(x => !x.IsAbstract && t.IsAssignableFrom(x) && x.GetConstructor(AnyInstance, null, Type.EmptyTypes, null) != null)
                .OrderBy(x => x.Name).FirstOrDefault();
        }

        static Object Placeholder(Component owner, string fieldName, Type t)
        {
            if (concreteDefaults.ContainsKey(t)) return null;
            if (t == typeof(GameObject)) return NewChild(owner, fieldName).gameObject;
            if (t == typeof(Transform)) return NewChild(owner, fieldName);
            if (t == typeof(RectTransform)) { var child = NewChild(owner, fieldName); EnsureRectTransform(child.gameObject); return child.gameObject.transform; }
            if (typeof(Component).IsAssignableFrom(t))
            {
                if (!IsStubType(t))
                {
                    var existing = FindObjects(t, true).FirstOrDefault(o => o != owner);
                    if (existing != null) return existing;
                }
                var concrete = ConcreteTypeFor(t);
                if (concrete == null) return null;
                var go = NewChild(owner, fieldName).gameObject;
                return go.AddComponent(concrete);
            }
            var asset = ConcreteTypeFor(t);
            if (asset == null) return null;
            if (typeof(ScriptableObject).IsAssignableFrom(asset)) return ScriptableObject.CreateInstance(asset);
            var blank = (Object)Activator.CreateInstance(asset, true);
            blank.name = fieldName;
            return blank;
        }

        static Transform NewChild(Component owner, string name)
        {
            var go = new GameObject(name, owner.transform is RectTransform);
            go.transform.SetParent(owner.transform, false);
            return go.transform;
        }

        // ---- instantiate ----

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
                return original.CloneAsset();

            if (Resources.prefabPaths.TryGetValue(srcGo, out var prefabPath)) UnityHost.RecordInstantiate(prefabPath);
            var map = new Dictionary<Object, Object>();
            GameObject copy;
            suppressRefresh++;
            try
            {
                copy = CloneTree(srcGo, map);
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component sc && !(sc is Transform))
                        CopySerialized(sc, (Component)pair.Value, map);
                copy.name = srcGo.name + "(Clone)";
                if (parent != null) copy.transform.SetParent(parent, worldSpace);
                if (position.HasValue) copy.transform.position = position.Value;
                if (rotation.HasValue) copy.transform.rotation = rotation.Value;
            }
            finally { suppressRefresh--; }
            Refresh(copy);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform);
            go.tag = src.tag; go.layer = src.layer; go.m_activeSelf = src.m_activeSelf;
            go.transform.CopyLocalFrom(src.transform);
            if (src.transform is RectTransform srt) ((RectTransform)go.transform).CopyRectFrom(srt);
            map[src] = go; map[src.transform] = go.transform;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.gameObject = go;
                go.components.Add(nc);
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                if (child.gameObject.destroyed) continue;
                var cc = CloneTree(child.gameObject, map);
                cc.transform.m_parent = go.transform;
                go.transform.children.Add(cc.transform);
            }
            return go;
        }

        static void CopySerialized(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            if (src is Component sc) (((Component)dst).addedByOwnCode, ((Component)dst).statedNull) = (sc.addedByOwnCode, sc.statedNull);
            if (src is ICopiedByInstantiate copied) copied.CopyTo(dst, o => (Object)CopyValue(o, map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var m) ? m : o;
                case string _: return v;
                case Array a:
                    var na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
                    return na;
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in list) nl.Add(CopyValue(x, map));
                    return nl;
            }
            var t = v.GetType();
            if (t.IsValueType) return v;
            if (t.GetConstructor(AnyInstance, null, Type.EmptyTypes, null) == null) return v;
            var copy = Activator.CreateInstance(t, true);
            CopySerialized(v, copy, map);
            return copy;
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float t) => pendingDestroy.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            switch (obj)
            {
                case GameObject go:
                    var all = Subtree(go, true).ToArray();
                    foreach (var g in all)
                        foreach (var c in g.components.ToArray())
                            if (c.enabledState) { c.enabledState = false; CallMessage(c, "OnDisable"); }
                    foreach (var g in all)
                        foreach (var c in g.components.ToArray())
                        {
                            if (c is MonoBehaviour mb) { Coroutine.StopAllOf(mb); CancelInvoke(mb, null); }
                            if (c.hostAwoken) CallMessage(c, "OnDestroy");
                            c.destroyed = true;
                        }
                    if (go.transform.m_parent != null) go.transform.m_parent.children.Remove(go.transform);
                    go.transform.m_parent = null;
                    foreach (var g in all) { g.destroyed = true; objects.Remove(g); }
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component comp:
                    if (comp.enabledState) { comp.enabledState = false; CallMessage(comp, "OnDisable"); }
                    if (comp is MonoBehaviour m) { Coroutine.StopAllOf(m); CancelInvoke(m, null); }
                    if (comp.hostAwoken) CallMessage(comp, "OnDestroy");
                    comp.destroyed = true;
                    comp.gameObject?.components.Remove(comp);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        // ---- invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) =>
            invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method) =>
            invokes.Any(i => i.owner == (object)owner && i.method == method);

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!invokes.Contains(i) || Time.time < i.at) continue;
                if (i.owner == null) { invokes.Remove(i); continue; }
                if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
                if (i.owner.gameObject.activeInHierarchy || i.repeat <= 0) CallMessage(i.owner, i.method);
            }
        }

        // ---- scenes ----

        static readonly List<(string name, AsyncOperation op)> pendingLoads = new List<(string, AsyncOperation)>();

        internal static AsyncOperation QueueSceneLoad(string name)
        {
            var op = new AsyncOperation { progress = 0.9f };
            pendingLoads.Add((name, op));
            return op;
        }

        static void ProcessSceneLoads()
        {
            while (pendingLoads.Count > 0)
            {
                var (name, op) = pendingLoads[0];
                if (!op.allowSceneActivation) return;
                pendingLoads.RemoveAt(0);
                LoadSceneNow(name);
                op.Finish();
            }
        }

        internal static void LoadSceneNow(string name)
        {
            foreach (var root in Roots().Where(r => r.sceneHandle != DontDestroyOnLoadHandle).ToArray())
                DestroyNow(root);
            int old = activeSceneHandle;
            sceneNames.Remove(old);
            activeSceneHandle = ++nextSceneHandle;
            sceneNames[activeSceneHandle] = name;
            SceneManager.RaiseLoaded(new Scene(activeSceneHandle, name));
            UnityHost.SceneLoaded(name);
        }

        // ---- the frame ----

        internal static void Step(float dt)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            Time.Advance(dt);
            Input.BeginFrame();
            ProcessSceneLoads();
            FixedFrameUpdate?.Invoke();
            var behaviours = ActiveBehaviours();
            foreach (var b in behaviours)
                if (b.enabledState && !b.hostStarted && !b.destroyed)
                {
                    b.hostStarted = true;
                    if (CallMessage(b, "Start") is IEnumerator routine && b is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                        Coroutine.Start(mb, routine, null);
                }
            // FixedUpdate runs exactly once per Step here, whatever dt is; Unity runs it zero or
            // more times per frame to keep its fixed timestep, so logic that counts physics steps
            // sees a different number of calls.
            foreach (var b in behaviours) if (b.hostStarted && b.enabledState && !b.destroyed) CallMessage(b, "FixedUpdate");
            foreach (var b in behaviours) if (b.hostStarted && b.enabledState && !b.destroyed) CallMessage(b, "Update");
            RunInvokes();
            Coroutine.ResumeUpdate();
            FrameUpdate?.Invoke();
            context.Pump();
            foreach (var b in ActiveBehaviours()) if (b.hostStarted && b.enabledState && !b.destroyed) CallMessage(b, "LateUpdate");
            foreach (var e in Input.GuiEvents())
            {
                Event.current = e;
                foreach (var b in ActiveBehaviours()) if (b.enabledState && !b.destroyed && b is MonoBehaviour) CallMessage(b, "OnGUI");
            }
            Event.current = new Event { type = EventType.Repaint };
            Coroutine.ResumeEndOfFrame();
            foreach (var (obj, at) in pendingDestroy.ToArray())
                if (Time.time >= at) { pendingDestroy.Remove((obj, at)); DestroyNow(obj); }
            Input.EndFrame();
        }

        static List<Behaviour> ActiveBehaviours()
        {
            var list = new List<Behaviour>();
            foreach (var go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components)
                    if (c is Behaviour b && b.enabledState) list.Add(b);
            }
            return list;
        }

        internal static void Reset()
        {
            foreach (var root in Roots().ToArray()) DestroyNow(root);
            objects.Clear();
            pendingDestroy.Clear();
            invokes.Clear();
            pendingLoads.Clear();
            Coroutine.running.Clear();
            sceneNames.Clear();
            nextSceneHandle = 1;
            activeSceneHandle = 1;
            sceneNames[1] = "";
            suppressRefresh = 0;
            BuildingTemplates = 0;
            context.Clear();
            Resetting?.Invoke();
        }

        /// <summary>Unity's main-thread context: continuations posted to it run in the frame.</summary>
        internal sealed class FrameContext : SynchronizationContext
        {
            readonly ConcurrentQueue<(SendOrPostCallback, object)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();

            public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));

            /// <summary>
            /// Send runs the callback at once on whatever thread calls it; Unity's main-thread
            /// context, when called from another thread, queues the work and blocks until the main
            /// thread has run it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);

            public override SynchronizationContext CreateCopy() => this;

            internal void Pump()
            {
                int n = queue.Count;
                while (n-- > 0 && queue.TryDequeue(out var item))
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }

            internal void Clear() { while (queue.TryDequeue(out _)) { } }
        }
    }

    /// <summary>Names the concrete component a placeholder uses for an abstract field type.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    internal sealed class DefaultPlaceholderAttribute : Attribute
    {
        public Type Type { get; }
        public DefaultPlaceholderAttribute(Type type) { Type = type; }
    }

    /// <summary>A stand-in component whose state Instantiate copies beyond its serialized fields.</summary>
    internal interface ICopiedByInstantiate
    {
        void CopyTo(object target, Func<Object, Object> remap);
    }
}
