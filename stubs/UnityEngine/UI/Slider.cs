// Stand-in for UnityEngine.UI.Slider: value clamped to [minValue, maxValue] (rounded when
// wholeNumbers), normalizedValue, onValueChanged when the value changes (SetValueWithoutNotify
// does not fire it); changing the range re-clamps the value. A pointer press or drag sets the
// value from where the pointer is along the slider's rectangle, as in Unity (a press on the
// handle keeps it); the fill and handle rectangles' anchors follow the value. Part of the Unity
// stand-in (see README, "Stand-ins").
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        public enum Direction { LeftToRight = 0, RightToLeft = 1, BottomToTop = 2, TopToBottom = 3 }

        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] RectTransform m_FillRect;
        [SerializeField] RectTransform m_HandleRect;
        [SerializeField] Direction m_Direction = Direction.LeftToRight;
        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] bool m_WholeNumbers;
        [SerializeField] protected float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
        Vector2 m_Offset;

        protected Slider() { }

        public Direction direction { get => m_Direction; set { m_Direction = value; UpdateVisuals(); } }

        public float minValue { get => m_MinValue; set { if (m_MinValue == value) return; m_MinValue = value; Set(m_Value); UpdateVisuals(); } }
        public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); UpdateVisuals(); } }
        public bool wholeNumbers { get => m_WholeNumbers; set { if (m_WholeNumbers == value) return; m_WholeNumbers = value; Set(m_Value); UpdateVisuals(); } }

        public virtual float value
        {
            get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value);
        }

        public float normalizedValue
        {
            get => Mathf.Approximately(minValue, maxValue) ? 0f : Mathf.InverseLerp(minValue, maxValue, value);
            set => this.value = Mathf.Lerp(minValue, maxValue, value);
        }

        public SliderEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        float ClampValue(float input)
        {
            float v = Mathf.Clamp(input, minValue, maxValue);
            return m_WholeNumbers ? Mathf.Round(v) : v;
        }

        protected virtual void Set(float input, bool sendCallback = true)
        {
            float newValue = ClampValue(input);
            if (m_Value == newValue) return;
            m_Value = newValue;
            UpdateVisuals();
            if (sendCallback) m_OnValueChanged.Invoke(newValue);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Set(m_Value, false);
            UpdateVisuals();
        }

        int axis => m_Direction == Direction.LeftToRight || m_Direction == Direction.RightToLeft ? 0 : 1;

        bool reverseValue => m_Direction == Direction.RightToLeft || m_Direction == Direction.TopToBottom;

        /// <summary>The fill stretches from the start to the value; the handle sits at the value.</summary>
        void UpdateVisuals()
        {
            float v = reverseValue ? 1f - normalizedValue : normalizedValue;
            if (m_FillRect != null)
            {
                Vector2 min = Vector2.zero, max = Vector2.one;
                if (reverseValue) min[axis] = 1f - normalizedValue;
                else max[axis] = normalizedValue;
                m_FillRect.anchorMin = min;
                m_FillRect.anchorMax = max;
            }
            if (m_HandleRect != null)
            {
                Vector2 min = Vector2.zero, max = Vector2.one;
                min[axis] = max[axis] = v;
                m_HandleRect.anchorMin = min;
                m_HandleRect.anchorMax = max;
            }
        }

        bool MayDrag(PointerEventData eventData) => IsActive() && IsInteractable() && eventData.button == PointerEventData.InputButton.Left;

        /// <summary>The rectangle the pointer moves along: the handle's or the fill's parent, else the slider's own.</summary>
        RectTransform ClickRect =>
            m_HandleRect != null && m_HandleRect.parent is RectTransform h ? h :
            m_FillRect != null && m_FillRect.parent is RectTransform f ? f : transform as RectTransform;

        void UpdateDrag(PointerEventData eventData, Camera cam)
        {
            var clickRect = ClickRect;
            if (clickRect == null) return;
            float size = clickRect.rect.size[axis];
            if (size <= 0f) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(clickRect, eventData.position, cam, out var local)) return;
            local -= clickRect.rect.position;
            float val = Mathf.Clamp01((local - m_Offset)[axis] / size);
            normalizedValue = reverseValue ? 1f - val : val;
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            base.OnPointerDown(eventData);
            m_Offset = Vector2.zero;
            var cam = eventData.pressEventCamera;
            // Pressed on the handle: the value stays, and a drag keeps the handle where it was taken.
            if (m_HandleRect != null && RectTransformUtility.RectangleContainsScreenPoint(m_HandleRect, eventData.position, cam))
            {
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(m_HandleRect, eventData.position, cam, out var inHandle))
                    m_Offset = inHandle;
            }
            else UpdateDrag(eventData, cam);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!MayDrag(eventData)) return;
            UpdateDrag(eventData, eventData.pressEventCamera);
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;
    }
}
