// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy (parent, children, Find by
// name and by path, sibling order), local and world position, rotation and scale, and the UI
// rectangle (anchors, pivot, size, anchored position). Part of the Unity stand-in (see README).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal readonly List<Transform> children = new List<Transform>();
        Vector3 m_localPosition;
        Quaternion m_localRotation = Quaternion.identity;
        Vector3 m_localScale = Vector3.one;

        public bool hasChanged { get; set; }

        public Transform parent
        {
            get => m_parent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_parent) return;
            for (var t = newParent; t != null; t = t.m_parent)
                if (t == this) { Debug.LogError("Cannot make a transform a child of itself."); return; }
            Vector3 pos = position; Quaternion rot = rotation; Vector3 scale = lossyScale;
            var oldRoot = root.gameObject;
            m_parent?.children.Remove(this);
            m_parent = newParent;
            if (newParent != null) newParent.children.Add(this);
            else gameObject.sceneHandle = oldRoot.sceneHandle;
            if (worldPositionStays)
            {
                position = pos; rotation = rot;
                var ps = m_parent != null ? m_parent.lossyScale : Vector3.one;
                localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            hasChanged = true;
            World.Refresh(gameObject);
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;

        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }

        public int childCount => children.Count;

        public Transform GetChild(int index)
        {
            if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
            return children[index];
        }

        /// <summary>Finds a child by name, or a descendant by a path such as "A/B".</summary>
        public Transform Find(string n)
        {
            Transform current = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in current.children)
                    if (c.name == part && !c.gameObject.destroyed) { next = c; break; }
                if (next == null) return null;
                current = next;
            }
            return current;
        }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.m_parent) if (t == p) return true;
            return false;
        }

        public int GetSiblingIndex() => m_parent != null ? m_parent.children.IndexOf(this) : World.RootIndex(gameObject);

        public void SetSiblingIndex(int index)
        {
            // A root transform keeps its place here, unlike Unity, where SetSiblingIndex also
            // reorders root objects within the scene.
            if (m_parent == null) return;
            var list = m_parent.children;
            list.Remove(this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        // ---- local values ----

        public virtual Vector3 localPosition { get => m_localPosition; set { m_localPosition = value; hasChanged = true; } }

        public Quaternion localRotation { get => m_localRotation; set { m_localRotation = value; hasChanged = true; } }

        public Vector3 localScale { get => m_localScale; set { m_localScale = value; hasChanged = true; } }

        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => localRotation = Quaternion.Euler(value); }

        // ---- world values ----

        public Vector3 position
        {
            get => m_parent == null ? localPosition : m_parent.TransformPoint(localPosition);
            set => localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public Vector3 lossyScale => m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale);

        /// <summary>
        /// Setting right ignores the value given and resets the rotation to identity here, unlike
        /// Unity, which turns the transform so its right axis points along the given direction.
        /// </summary>
        public Vector3 right { get => rotation * Vector3.right; set => rotation = Quaternion.identity; }
        /// <summary>
        /// up and forward are read-only here, while Unity also lets both be set to turn the
        /// transform.
        /// </summary>
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var local = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;

        public Matrix4x4 localToWorldMatrix => Matrix4x4.TRS(position, rotation, lossyScale);

        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public void Translate(Vector3 translation) => Translate(translation, Space.Self);

        public void Translate(Vector3 translation, Space relativeTo)
        {
            if (relativeTo == Space.World) position += translation;
            else position += TransformDirection(translation);
        }

        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));

        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = localRotation * q;
            else rotation = q * rotation;
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo) => Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo);

        public void Rotate(Vector3 axis, float angle) => localRotation = localRotation * Quaternion.AngleAxis(angle, axis);

        public void LookAt(Transform target) => LookAt(target.position);

        /// <summary>
        /// Here the rotation is only about z, pointing the local x axis at the target in the XY
        /// plane, unlike Unity, where LookAt points the forward (z) axis at the target.
        /// </summary>
        public void LookAt(Vector3 worldPosition)
        {
            var d = (worldPosition - position).normalized;
            rotation = Quaternion.Euler(0, 0, Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg);
        }

        internal void CopyLocalFrom(Transform other)
        {
            m_localPosition = other.m_localPosition;
            m_localRotation = other.m_localRotation;
            m_localScale = other.m_localScale;
        }
    }

    /// <summary>
    /// The UI rectangle: size follows the anchors over the parent's rectangle plus sizeDelta, and
    /// localPosition follows anchoredPosition, as in Unity. A root rectangle spans the screen when
    /// it carries a Canvas, else its own sizeDelta.
    /// </summary>
    public class RectTransform : Transform
    {

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector3 m_AnchoredPosition;

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 anchoredPosition
        {
            get => m_AnchoredPosition;
            set { m_AnchoredPosition.x = value.x; m_AnchoredPosition.y = value.y; hasChanged = true; }
        }
        public Vector3 anchoredPosition3D { get => m_AnchoredPosition; set { m_AnchoredPosition = value; hasChanged = true; } }

        internal Rect ParentRect
        {
            get
            {
                if (m_parent is RectTransform p) return p.rect;
                if (GetComponent("Canvas") != null) return new Rect(Screen.width / 2f, Screen.height / 2f, 0, 0);
                return new Rect(0, 0, 0, 0);
            }
        }

        bool IsScreenCanvas => m_parent == null && GetComponent("Canvas") != null;

        public Rect rect
        {
            get
            {
                Vector2 size;
                if (IsScreenCanvas) size = new Vector2(Screen.width, Screen.height);
                else
                {
                    var pr = ParentRect;
                    size = Vector2.Scale(pr.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                }
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        Vector2 AnchorReference
        {
            get
            {
                var pr = ParentRect;
                var a = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
                return pr.position + Vector2.Scale(pr.size, a);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                var r = AnchorReference;
                return new Vector3(r.x + m_AnchoredPosition.x, r.y + m_AnchoredPosition.y, m_AnchoredPosition.z);
            }
            set
            {
                var r = AnchorReference;
                m_AnchoredPosition = new Vector3(value.x - r.x, value.y - r.y, value.z);
                hasChanged = true;
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                Vector2 offset = value - (anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot));
                m_SizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                Vector2 offset = value - (anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot));
                m_SizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }

        internal void CopyRectFrom(RectTransform o)
        {
            m_AnchorMin = o.m_AnchorMin; m_AnchorMax = o.m_AnchorMax; m_Pivot = o.m_Pivot;
            m_SizeDelta = o.m_SizeDelta; m_AnchoredPosition = o.m_AnchoredPosition;
        }
    }
}
