// Stand-in for UnityEngine.UI's layout and canvas helpers: the layout groups (horizontal,
// vertical, grid), LayoutElement, LayoutRebuilder, CanvasScaler, GraphicRaycaster and RectMask2D,
// and UnityEngine.RectOffset. They hold the settings the code reads and sets; no layout is solved
// and nothing is masked. A disabled GraphicRaycaster (when its canvas has one) keeps the host's
// pointer from reaching the canvas's objects, as in Unity. Part of the Unity stand-in (see README,
// "Stand-ins").
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [Serializable]
    public class RectOffset
    {
        [SerializeField] int m_Left, m_Right, m_Top, m_Bottom;

        public RectOffset() { }

        public RectOffset(int left, int right, int top, int bottom)
        {
            m_Left = left; m_Right = right; m_Top = top; m_Bottom = bottom;
        }

        public int left { get => m_Left; set => m_Left = value; }
        public int right { get => m_Right; set => m_Right = value; }
        public int top { get => m_Top; set => m_Top = value; }
        public int bottom { get => m_Bottom; set => m_Bottom = value; }

        public override string ToString() => $"RectOffset (l:{left} r:{right} t:{top} b:{bottom})";
    }
}

namespace UnityEngine.UI
{
    [DefaultPlaceholder(typeof(VerticalLayoutGroup))]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();

        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
    }

    [DefaultPlaceholder(typeof(VerticalLayoutGroup))]
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected HorizontalLayoutGroup() { }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        protected VerticalLayoutGroup() { }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        protected GridLayoutGroup() { }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_MinWidth = -1;
        [SerializeField] float m_MinHeight = -1;
        [SerializeField] float m_PreferredWidth = -1;
        [SerializeField] float m_PreferredHeight = -1;

        protected LayoutElement() { }

        /// <summary>-1 (the default) means unset, as in Unity.</summary>
        public virtual float minWidth { get => m_MinWidth; set => m_MinWidth = value; }
        public virtual float minHeight { get => m_MinHeight; set => m_MinHeight = value; }
        public virtual float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
        public virtual float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
    }

    public class LayoutRebuilder
    {
        /// <summary>No layout is solved here, so there is nothing to rebuild.</summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    [RequireComponent(typeof(Canvas))]
    [DisallowMultipleComponent]
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] Vector2 m_ReferenceResolution = new Vector2(800, 600);

        protected CanvasScaler() { }

        public Vector2 referenceResolution
        {
            get => m_ReferenceResolution;
            set
            {
                const float minimum = 0.00001f;
                m_ReferenceResolution = new Vector2(Mathf.Max(value.x, minimum), Mathf.Max(value.y, minimum));
            }
        }
    }

    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        protected GraphicRaycaster() { }

        /// <summary>None for an overlay canvas; else the canvas's camera.</summary>
        public override Camera eventCamera
        {
            get
            {
                var canvas = GetComponent<Canvas>();
                if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay) return null;
                return canvas.worldCamera;
            }
        }
    }

    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public class RectMask2D : UIBehaviour
    {
        [SerializeField] Vector4 m_Padding;
        [SerializeField] Vector2Int m_Softness;

        protected RectMask2D() { }

        /// <summary>Left, bottom, right, top insets of the mask.</summary>
        public Vector4 padding { get => m_Padding; set => m_Padding = value; }

        public Vector2Int softness
        {
            get => m_Softness;
            set { m_Softness = new Vector2Int(Mathf.Max(0, value.x), Mathf.Max(0, value.y)); }
        }
    }
}
