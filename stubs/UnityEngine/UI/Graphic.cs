// Stand-in for UnityEngine.UI's graphics: Graphic (colour, raycast target, its RectTransform and
// canvas), MaskableGraphic, Image (sprite, override sprite, fill, aspect), RawImage (texture) and
// the legacy Text (holds its string). Nothing is drawn; the values are kept for the code and the
// tests to read. Also UnityEngine's TextAnchor and FontStyle. Part of the Unity stand-in (see
// README, "Stand-ins").
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
        LowerLeft = 6, LowerCenter = 7, LowerRight = 8,
    }

    public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
}

namespace UnityEngine.UI
{
    [DefaultPlaceholder(typeof(Image))]
    [DisallowMultipleComponent]
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set { if (m_Color == value) return; m_Color = value; SetVerticesDirty(); } }

        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>The nearest enabled canvas above (or on) this object.</summary>
        public Canvas canvas
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    foreach (var c in t.gameObject.GetComponents<Canvas>())
                        if (c.isActiveAndEnabled) return c;
                return null;
            }
        }

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
        public virtual void SetNativeSize() { }
    }

    [DefaultPlaceholder(typeof(Image))]
    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField] bool m_Maskable = true;

        public bool maskable { get => m_Maskable; set => m_Maskable = value; }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }
        public enum FillMethod { Horizontal = 0, Vertical = 1, Radial90 = 2, Radial180 = 3, Radial360 = 4 }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type = Type.Simple;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField] float m_FillAmount = 1f;
        [SerializeField] bool m_FillClockwise = true;
        [SerializeField] int m_FillOrigin;
        Sprite m_OverrideSprite;

        protected Image() { }

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }

        /// <summary>Shown instead of sprite while set (Selectable's sprite swap uses it); reads the shown one.</summary>
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }

        public Type type { get => m_Type; set => m_Type = value; }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
        public FillMethod fillMethod { get => m_FillMethod; set => m_FillMethod = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public bool fillClockwise { get => m_FillClockwise; set => m_FillClockwise = value; }
        public int fillOrigin { get => m_FillOrigin; set => m_FillOrigin = value; }

        /// <summary>Sizes the rectangle to the shown sprite: its pixels, scaled by the canvas's pixels per unit over the sprite's.</summary>
        public override void SetNativeSize()
        {
            var s = overrideSprite;
            if (s == null || rectTransform == null) return;
            float reference = canvas != null ? canvas.referencePixelsPerUnit : 100f;
            float scale = s.pixelsPerUnit > 0 ? reference / s.pixelsPerUnit : 1f;
            var rt = rectTransform;
            rt.anchorMax = rt.anchorMin;
            rt.sizeDelta = s.rect.size * scale;
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        protected RawImage() { }

        public Texture texture { get => m_Texture; set => m_Texture = value; }
    }

    /// <summary>The legacy UI text: holds its string and settings.</summary>
    public class Text : MaskableGraphic
    {
        [SerializeField] protected string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment = TextAnchor.UpperLeft;

        protected Text() { color = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f); }

        public virtual string text { get => m_Text; set { if (m_Text == (value ?? "")) return; m_Text = value ?? ""; SetVerticesDirty(); } }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
    }
}
