// Stand-in for UnityEngine.EventSystems' event data: BaseEventData, PointerEventData (what the
// input module fills for one pointer: positions, button, press/enter/drag objects, clicks),
// AxisEventData and RaycastResult. The host's pointer (UnityHost.Pointer.cs) fills them. Part of
// the Unity stand-in (see README, "Stand-ins").
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used => m_Used;

        public virtual void Reset() => m_Used = false;

        public virtual void Use() => m_Used = true;
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    /// <summary>What a raycast hit: the object and where.</summary>
    public struct RaycastResult
    {
        GameObject m_GameObject;

        public GameObject gameObject { get => m_GameObject; set => m_GameObject = value; }
        public BaseRaycaster module;
        public Vector2 screenPosition;

        public bool isValid => !ReferenceEquals(m_GameObject, null) && m_GameObject != null;

        public void Clear() => this = default;

        public override string ToString() => isValid ? "Name: " + m_GameObject.name : "";
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerEnter { get; set; }
        GameObject m_PointerPress;
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public GameObject pointerClick { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();
        public bool eligibleForClick { get; set; }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public Vector2 scrollDelta { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public bool dragging { get; set; }
        public InputButton button { get; set; }

        /// <summary>The camera of the raycaster that found the object under the pointer (null for an overlay canvas).</summary>
        public Camera enterEventCamera => pointerCurrentRaycast.module != null ? pointerCurrentRaycast.module.eventCamera : null;

        public Camera pressEventCamera => pointerPressRaycast.module != null ? pointerPressRaycast.module.eventCamera : null;

        /// <summary>Setting it keeps the previous one in lastPress, as Unity does.</summary>
        public GameObject pointerPress
        {
            get => m_PointerPress;
            set
            {
                if (m_PointerPress == value) return;
                lastPress = m_PointerPress;
                m_PointerPress = value;
            }
        }

        public bool IsPointerMoving() => delta.sqrMagnitude > 0f;

        public bool IsScrolling() => scrollDelta.sqrMagnitude > 0f;

        public override string ToString() =>
            $"<b>Position</b>: {position}\n<b>delta</b>: {delta}\n<b>eligibleForClick</b>: {eligibleForClick}\n" +
            $"<b>pointerEnter</b>: {pointerEnter}\n<b>pointerPress</b>: {pointerPress}\n<b>pointerDrag</b>: {pointerDrag}\n" +
            $"<b>Use Drag Threshold</b>: {useDragThreshold}";
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
    }
}
