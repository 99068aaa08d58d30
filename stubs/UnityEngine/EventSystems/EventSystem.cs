// Stand-in for UnityEngine.EventSystems.EventSystem and BaseRaycaster: EventSystem.current is
// the last enabled one in the scene (null when there is none); it keeps the selected object and
// sends deselect/select as the selection changes. There is no polling input module: the host's
// pointer (UnityHost.Pointer.cs) delivers pointer events. Part of the Unity stand-in (see README,
// "Stand-ins").
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    [DisallowMultipleComponent]
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        static EventSystem()
        {
            World.Resetting += () => { systems.Clear(); };
        }

        [SerializeField] int m_DragThreshold = 10;
        GameObject m_CurrentSelected;
        bool m_SelectionGuard;

        protected EventSystem() { }

        /// <summary>The event system in use: the last one enabled, or null.</summary>
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[systems.Count - 1] : null;
            }
        }

        public int pixelDragThreshold { get => m_DragThreshold; set => m_DragThreshold = value; }

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public bool alreadySelecting => m_SelectionGuard;

        /// <summary>Deselects the old object and selects the new one (select/deselect events).</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected) return;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            finally { m_SelectionGuard = false; }
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Remove(this);
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        public override string ToString() => "<b>Selected:</b>" + currentSelectedGameObject;
    }

    [DefaultPlaceholder(typeof(UI.GraphicRaycaster))]
    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract Camera eventCamera { get; }
    }
}
