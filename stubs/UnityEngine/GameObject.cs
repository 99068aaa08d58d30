// Stand-in for UnityEngine.GameObject: components, active state, tags, layers, and the static
// Find methods. Part of the Unity stand-in (see README, "Stand-ins").
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool m_activeSelf = true;
        internal bool isTemplate;
        internal int sceneHandle;
        string m_tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        public GameObject(string name, params Type[] components) : this(name, components.Contains(typeof(RectTransform)))
        {
            foreach (var type in components)
                if (type != typeof(Transform) && type != typeof(RectTransform))
                    AddComponent(type);
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            isTemplate = World.BuildingTemplates > 0;
            var t = rectTransform ? new RectTransform() : new Transform();
            t.gameObject = this;
            components.Add(t);
            World.Register(this);
        }

        public Transform transform => (Transform)components[0];

        internal bool IsTemplate => transform.root.gameObject.isTemplate;

        public GameObject gameObject => this;

        /// <summary>
        /// Any string is accepted as a tag here, unlike Unity, which throws when the tag is not
        /// defined in the project's tag list.
        /// </summary>
        public string tag { get => m_tag; set => m_tag = value; }

        /// <summary>
        /// Any int is kept as a layer here, while Unity rejects a value outside 0 to 31 with an
        /// error.
        /// </summary>
        public int layer { get; set; }

        public bool activeSelf => m_activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                // A destroyed object reads as inactive here, while in Unity reading this from a
                // destroyed GameObject throws MissingReferenceException.
                if (destroyed || IsTemplate) return false;
                for (var t = transform; t != null; t = t.parent)
                    if (!t.gameObject.m_activeSelf) return false;
                return true;
            }
        }

        public Scene scene => World.SceneOf(this);

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            World.Refresh(this);
        }

        public bool CompareTag(string tag) => m_tag == tag;

        // ---- components ----

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => World.AddComponent(this, componentType, true);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) =>
            components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public Component GetComponent(string type) =>
            components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null && !(component is Object o && o == null);
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive) =>
            World.Subtree(this, includeInactive).SelectMany(g => g.components)
                .FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) =>
            World.Subtree(this, includeInactive).SelectMany(g => g.components).Where(c => !c.destroyed && c is T).Cast<T>().ToArray();

        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy && !IsTemplate) continue;
                var c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy)
                    list.AddRange(t.gameObject.GetComponents<T>());
            return list.ToArray();
        }

        public void SendMessage(string methodName) => World.SendMessage(this, methodName, null);

        public void SendMessage(string methodName, object value) => World.SendMessage(this, methodName, value);

        // ---- static finds ----

        /// <summary>Finds an active object by name, or by a path such as "Parent/Child".</summary>
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var path = name.TrimStart('/');
                int slash = path.IndexOf('/');
                string rootName = path.Substring(0, slash);
                foreach (var root in World.Roots())
                    if (root.name == rootName && root.activeInHierarchy)
                    {
                        var t = root.transform.Find(path.Substring(slash + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                return null;
            }
            return World.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        /// <summary>
        /// A tag that is not defined just finds nothing here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            World.LiveObjects().Where(g => g.m_tag == tag && g.activeInHierarchy).ToArray();
    }
}
