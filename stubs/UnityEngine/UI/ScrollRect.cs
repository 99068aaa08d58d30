// Stand-in for UnityEngine.UI.ScrollRect: moves its content inside the viewport from drags and
// wheel scrolls (virtual handlers that subclasses override), with Unity's movement types
// (unrestricted, elastic, clamped), inertia, normalized positions computed from the content's and
// viewport's rectangles, and onValueChanged raised in LateUpdate when the content moved. No
// layout is solved: the content's size is what its RectTransform says. Part of the Unity stand-in
// (see README, "Stand-ins").
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's ScrollRect, this one has no scrollbars and no public movementType,
    /// decelerationRate or scrollSensitivity properties, so those three keep their serialized
    /// values. It also does not take part in canvas rebuilds or layout the way Unity's does.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler,
        IScrollHandler, ICopiedByInstantiate
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        // Content and viewport are no serialized fields here, so a project subclass gets no
        // placeholder children for them; Instantiate copies them.
        RectTransform m_Content;
        RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] float m_ScrollSensitivity = 1f;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        Vector2 m_PointerStartLocalCursor;
        Vector2 m_ContentStartPosition;
        Bounds m_ContentBounds, m_ViewBounds, m_PrevContentBounds, m_PrevViewBounds;
        Vector2 m_Velocity;
        bool m_Dragging, m_Scrolling;
        Vector2 m_PrevPosition;

        protected ScrollRect() { }

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public float elasticity { get => m_Elasticity; set => m_Elasticity = value; }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        public ScrollRectEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }

        /// <summary>The viewport, or this object's rectangle when none is set.</summary>
        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        // ---- normalized position ----

        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalizedPosition(value.x, 0); SetNormalizedPosition(value.y, 1); }
        }

        public float horizontalNormalizedPosition
        {
            get => GetNormalizedPosition(0);
            set => SetNormalizedPosition(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => GetNormalizedPosition(1);
            set => SetNormalizedPosition(value, 1);
        }

        /// <summary>0 at the content's start (left or bottom) edge in view, 1 at its end.</summary>
        float GetNormalizedPosition(int axis)
        {
            UpdateBounds();
            float contentSize = m_ContentBounds.size[axis], viewSize = m_ViewBounds.size[axis];
            if (contentSize <= viewSize || Mathf.Approximately(contentSize, viewSize))
                return m_ViewBounds.min[axis] > m_ContentBounds.min[axis] ? 1f : 0f;
            return (m_ViewBounds.min[axis] - m_ContentBounds.min[axis]) / (contentSize - viewSize);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            UpdateBounds();
            float hiddenLength = m_ContentBounds.size[axis] - m_ViewBounds.size[axis];
            float contentMin = m_ViewBounds.min[axis] - value * hiddenLength;
            Vector3 anchored = m_Content.anchoredPosition;
            float newPosition = anchored[axis] + contentMin - m_ContentBounds.min[axis];
            if (Mathf.Abs(anchored[axis] - newPosition) > 0.01f)
            {
                anchored[axis] = newPosition;
                m_Content.anchoredPosition = anchored;
                m_Velocity[axis] = 0;
                UpdateBounds();
            }
        }

        // ---- bounds ----

        /// <summary>
        /// The viewport's and the content's rectangles in the viewport's space; content smaller
        /// than the view counts as view-sized, placed by its pivot (as Unity does).
        /// </summary>
        protected void UpdateBounds()
        {
            // On a Clamped scroll rect, Unity's UpdateBounds also moves content that has shrunk
            // back over the view at once. This one only measures, so such content is pulled back
            // later, by LateUpdate's clamping on a frame with a positive unscaledDeltaTime while
            // no drag is going on.
            var view = viewRect;
            var vr = view.rect;
            m_ViewBounds = new Bounds(vr.center, vr.size);
            if (m_Content == null)
            {
                m_ContentBounds = new Bounds();
                return;
            }
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
            foreach (var c in corners)
            {
                var p = view.InverseTransformPoint(c);
                min = Vector3.Min(min, p);
                max = Vector3.Max(max, p);
            }
            Vector3 size = max - min, center = (min + max) / 2f;
            var pivot = m_Content.pivot;
            for (int axis = 0; axis < 2; axis++)
            {
                float excess = m_ViewBounds.size[axis] - size[axis];
                if (excess > 0)
                {
                    center[axis] -= excess * (pivot[axis] - 0.5f);
                    size[axis] = m_ViewBounds.size[axis];
                }
            }
            m_ContentBounds = new Bounds(center, size);
        }

        /// <summary>How far the content must move back to stay over the view after moving by delta.</summary>
        Vector2 CalculateOffset(Vector2 delta)
        {
            var offset = Vector2.zero;
            if (m_MovementType == MovementType.Unrestricted) return offset;
            Vector2 min = m_ContentBounds.min, max = m_ContentBounds.max;
            if (m_Horizontal)
            {
                min.x += delta.x; max.x += delta.x;
                float maxOffset = m_ViewBounds.max.x - max.x, minOffset = m_ViewBounds.min.x - min.x;
                if (minOffset < -0.001f) offset.x = minOffset;
                else if (maxOffset > 0.001f) offset.x = maxOffset;
            }
            if (m_Vertical)
            {
                min.y += delta.y; max.y += delta.y;
                float maxOffset = m_ViewBounds.max.y - max.y, minOffset = m_ViewBounds.min.y - min.y;
                if (maxOffset > 0.001f) offset.y = maxOffset;
                else if (minOffset < -0.001f) offset.y = minOffset;
            }
            return offset;
        }

        static float RubberDelta(float overStretching, float viewSize) =>
            (1 - 1 / (Mathf.Abs(overStretching) * 0.55f / viewSize + 1)) * viewSize * Mathf.Sign(overStretching);

        protected virtual void SetContentAnchoredPosition(Vector2 position)
        {
            if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            if (position != m_Content.anchoredPosition)
            {
                m_Content.anchoredPosition = position;
                UpdateBounds();
            }
        }

        // ---- input ----

        public virtual void OnScroll(PointerEventData data)
        {
            if (!IsActive() || m_Content == null) return;
            UpdateBounds();
            var delta = data.scrollDelta;
            // The wheel's down is positive; in the UI up is.
            delta.y *= -1;
            if (m_Vertical && !m_Horizontal)
            {
                if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y)) delta.y = delta.x;
                delta.x = 0;
            }
            if (m_Horizontal && !m_Vertical)
            {
                if (Mathf.Abs(delta.y) > Mathf.Abs(delta.x)) delta.x = delta.y;
                delta.y = 0;
            }
            if (data.IsScrolling()) m_Scrolling = true;
            Vector2 position = m_Content.anchoredPosition;
            position += delta * m_ScrollSensitivity;
            if (m_MovementType == MovementType.Clamped) position += CalculateOffset(position - m_Content.anchoredPosition);
            SetContentAnchoredPosition(position);
            UpdateBounds();
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            UpdateBounds();
            m_PointerStartLocalCursor = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out var localCursor)) return;
            UpdateBounds();
            var pointerDelta = localCursor - m_PointerStartLocalCursor;
            Vector2 position = m_ContentStartPosition + pointerDelta;
            var offset = CalculateOffset(position - m_Content.anchoredPosition);
            position += offset;
            if (m_MovementType == MovementType.Elastic)
            {
                if (offset.x != 0) position.x -= RubberDelta(offset.x, m_ViewBounds.size.x);
                if (offset.y != 0) position.y -= RubberDelta(offset.y, m_ViewBounds.size.y);
            }
            SetContentAnchoredPosition(position);
        }

        // ---- the frame ----

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateBounds();
            UpdatePrevData();
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Scrolling = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        /// <summary>Elastic return and inertia, then onValueChanged if the content or the view moved.</summary>
        protected virtual void LateUpdate()
        {
            // Unity's LateUpdate also makes sure layout has been rebuilt and updates its
            // scrollbars' values and visibility. This one does neither, since there are no
            // scrollbars and no layout pass.
            if (m_Content == null) return;
            UpdateBounds();
            float deltaTime = Time.unscaledDeltaTime;
            var offset = CalculateOffset(Vector2.zero);
            if (deltaTime > 0f)
            {
                if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
                {
                    Vector2 position = m_Content.anchoredPosition;
                    for (int axis = 0; axis < 2; axis++)
                    {
                        if (m_MovementType == MovementType.Elastic && offset[axis] != 0)
                        {
                            float speed = m_Velocity[axis];
                            float smoothTime = m_Scrolling ? m_Elasticity * 3f : m_Elasticity;
                            position[axis] = SmoothDamp(position[axis], position[axis] + offset[axis], ref speed, smoothTime, deltaTime);
                            if (Mathf.Abs(speed) < 1) speed = 0;
                            m_Velocity[axis] = speed;
                        }
                        else if (m_Inertia)
                        {
                            m_Velocity[axis] *= Mathf.Pow(m_DecelerationRate, deltaTime);
                            if (Mathf.Abs(m_Velocity[axis]) < 1) m_Velocity[axis] = 0;
                            position[axis] += m_Velocity[axis] * deltaTime;
                        }
                        else m_Velocity[axis] = 0;
                    }
                    if (m_MovementType == MovementType.Clamped)
                    {
                        offset = CalculateOffset(position - m_Content.anchoredPosition);
                        position += offset;
                    }
                    SetContentAnchoredPosition(position);
                }
                if (m_Dragging && m_Inertia)
                {
                    Vector2 newVelocity = (m_Content.anchoredPosition - m_PrevPosition) / deltaTime;
                    m_Velocity = Vector2.Lerp(m_Velocity, newVelocity, deltaTime * 10);
                }
            }
            if (!SameBounds(m_ViewBounds, m_PrevViewBounds) || !SameBounds(m_ContentBounds, m_PrevContentBounds) || m_Content.anchoredPosition != m_PrevPosition)
            {
                m_OnValueChanged.Invoke(normalizedPosition);
                UpdatePrevData();
            }
            m_Scrolling = false;
        }

        void UpdatePrevData()
        {
            m_PrevPosition = m_Content != null ? m_Content.anchoredPosition : Vector2.zero;
            m_PrevViewBounds = m_ViewBounds;
            m_PrevContentBounds = m_ContentBounds;
        }

        static bool SameBounds(Bounds a, Bounds b) => a.center == b.center && a.extents == b.extents;

        /// <summary>A critically damped spring towards target over about smoothTime seconds.</summary>
        static float SmoothDamp(float current, float target, ref float velocity, float smoothTime, float deltaTime)
        {
            smoothTime = Mathf.Max(0.0001f, smoothTime);
            float omega = 2f / smoothTime;
            float x = omega * deltaTime;
            float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
            float change = current - target;
            float temp = (velocity + omega * change) * deltaTime;
            velocity = (velocity - omega * temp) * exp;
            float output = target + (change + temp) * exp;
            if (target - current > 0f == output > target)
            {
                output = target;
                velocity = (output - target) / deltaTime;
            }
            return output;
        }

        void ICopiedByInstantiate.CopyTo(object target, Func<Object, Object> remap)
        {
            var t = (ScrollRect)target;
            t.m_Content = (RectTransform)remap(m_Content);
            t.m_Viewport = (RectTransform)remap(m_Viewport);
        }
    }
}
