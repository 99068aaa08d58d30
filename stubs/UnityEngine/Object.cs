// Stand-in for UnityEngine.Object: Unity's null (a destroyed object == null), Instantiate (copies
// the hierarchy and its serialized fields, references inside the copy point into the copy),
// Destroy at the end of the frame, DestroyImmediate, DontDestroyOnLoad and the Find methods.
// Part of the Unity stand-in (see README, "Stand-ins").
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId;
        readonly int instanceId = ++nextInstanceId;
        string m_name = "";
        internal bool destroyed;

        public virtual string name { get => m_name; set => m_name = value; }

        public int GetInstanceID() => instanceId;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => instanceId;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x), yNull = IsNull(y);
            if (xNull || yNull) return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object exists) => !IsNull(exists);

        // ---- Destroy ----

        public static void Destroy(Object obj) => Destroy(obj, 0f);

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            World.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);

        /// <summary>
        /// The allowDestroyingAssets flag is ignored here, so an asset is destroyed like any other
        /// object; Unity's DestroyImmediate refuses to destroy an asset unless this flag is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            World.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(go)) return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.sceneHandle = World.DontDestroyOnLoadHandle;
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original) => World.Instantiate(original, null, false, null, null);

        public static Object Instantiate(Object original, Transform parent) => World.Instantiate(original, parent, false, null, null);

        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) =>
            World.Instantiate(original, parent, instantiateInWorldSpace, null, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            World.Instantiate(original, null, true, position, rotation);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) =>
            World.Instantiate(original, parent, true, position, rotation);

        public static T Instantiate<T>(T original) where T : Object => (T)World.Instantiate(original, null, false, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object =>
            (T)World.Instantiate(original, parent, false, null, null);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
            (T)World.Instantiate(original, parent, worldPositionStays, null, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)World.Instantiate(original, null, true, position, rotation);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            (T)World.Instantiate(original, parent, true, position, rotation);

        // ---- Find ----

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T), false);

        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => (T)FindObjectOfType(typeof(T), includeInactive);

        public static Object FindObjectOfType(Type type) => FindObjectOfType(type, false);

        public static Object FindObjectOfType(Type type, bool includeInactive) =>
            World.FindObjects(type, includeInactive).FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => World.FindObjects(typeof(T), false).Cast<T>().ToArray();

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object =>
            World.FindObjects(typeof(T), includeInactive).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type) => World.FindObjects(type, false).ToArray();

        /// <summary>Copy of a non-scene object (an asset): its fields, with a new identity.</summary>
        internal virtual Object CloneAsset()
        {
            var copy = (Object)MemberwiseClone();
            typeof(Object).GetField("instanceId", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(copy, ++nextInstanceId);
            return copy;
        }
    }

    /// <summary>Base of data assets; CreateInstance makes a blank one.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            World.FillSerializedDefaults(so);
            World.CallMessage(so, "Awake");
            World.CallMessage(so, "OnEnable");
            return so;
        }
    }
}
