// Stand-in for UnityEngine.Component, Behaviour and MonoBehaviour: the lifecycle messages
// (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy), coroutines and
// Invoke. Part of the Unity stand-in (see README, "Stand-ins").
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject m_gameObject;
        internal bool hostAwoken, hostStarted, enabledState;
        // Unity leaves these null: all fields of a component the program's own code adds, and the
        // fields a prefab states as null (World.FillPlaceholders gives them no placeholder).
        internal bool addedByOwnCode;
        internal HashSet<string> statedNull;

        public GameObject gameObject { get => m_gameObject; internal set => m_gameObject = value; }

        public Transform transform => m_gameObject?.transform;

        public override string name { get => m_gameObject != null ? m_gameObject.name : base.name; set { if (m_gameObject != null) m_gameObject.name = value; else base.name = value; } }

        public string tag { get => m_gameObject.tag; set => m_gameObject.tag = value; }

        public bool CompareTag(string tag) => m_gameObject.CompareTag(tag);

        public T GetComponent<T>() => m_gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_gameObject.GetComponent(type);
        public Component GetComponent(string type) => m_gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_gameObject.TryGetComponent(out component);
        public T[] GetComponents<T>() => m_gameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_gameObject.GetComponents(results);
        public Component[] GetComponents(Type type) => m_gameObject.GetComponents(type);
        public T GetComponentInChildren<T>() => m_gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => m_gameObject.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => m_gameObject.GetComponentInChildren(type);
        public T[] GetComponentsInChildren<T>() => m_gameObject.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => m_gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => m_gameObject.GetComponentsInChildren(results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => m_gameObject.GetComponentsInChildren(includeInactive, results);
        public T GetComponentInParent<T>() => m_gameObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => m_gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_gameObject.GetComponentsInParent<T>(includeInactive);
        public void SendMessage(string methodName) => m_gameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_gameObject != null) World.Refresh(m_gameObject);
            }
        }

        public bool isActiveAndEnabled => enabledState && !destroyed;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) => Coroutine.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);

        /// <summary>
        /// As Unity: only a method that returns IEnumerator runs as a coroutine; any other is
        /// refused with an error, and does not run.
        /// </summary>
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var method = World.FindMethod(GetType(), methodName, value == null ? 0 : 1);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError($"Coroutine '{methodName}' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)method.Invoke(this, value == null ? null : new[] { value });
            return Coroutine.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) => Coroutine.Stop(this, c => c.root == routine);

        public void StopCoroutine(Coroutine routine) => Coroutine.Stop(this, c => c == routine);

        public void StopCoroutine(string methodName) => Coroutine.Stop(this, c => c.methodName == methodName);

        public void StopAllCoroutines() => Coroutine.Stop(this, c => true);

        public void Invoke(string methodName, float time) => World.AddInvoke(this, methodName, time, -1f);

        public void CancelInvoke() => World.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => World.CancelInvoke(this, methodName);

        public bool IsInvoking(string methodName) => World.IsInvoking(this, methodName);
    }
}
