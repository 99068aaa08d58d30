// Stand-in for UnityEngine.UI's graphics: Graphic (colour, raycast target, its RectTransform),
// MaskableGraphic, Image (sprite, override sprite, fill, aspect), RawImage (texture) and
// the legacy Text (holds its string). Nothing is drawn; the values are kept for the code and the
// tests to read. Also UnityEngine's TextAnchor. Part of the Unity stand-in (see
// README, "Stand-ins").
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
        LowerLeft = 6, LowerCenter = 7, LowerRight = 8,
    }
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

        public virtual void SetAllDirty() { SetLayoutDirty(); SetVerticesDirty(); SetMaterialDirty(); }
        public virtual void SetLayoutDirty() { }
        public virtual void SetVerticesDirty() { }
        public virtual void SetMaterialDirty() { }
    }

    [DefaultPlaceholder(typeof(Image))]
    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple = 0, Sliced = 1, Tiled = 2, Filled = 3 }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type = Type.Simple;
        [SerializeField] bool m_PreserveAspect;
        [SerializeField] float m_FillAmount = 1f;
        Sprite m_OverrideSprite;

        protected Image() { }

        public Sprite sprite { get => m_Sprite; set { if (m_Sprite == value) return; m_Sprite = value; SetAllDirty(); } }

        /// <summary>Shown instead of sprite while set (Selectable's sprite swap uses it); reads the shown one.</summary>
        public Sprite overrideSprite { get => m_OverrideSprite != null ? m_OverrideSprite : m_Sprite; set => m_OverrideSprite = value; }

        public Type type { get => m_Type; set => m_Type = value; }
        public bool preserveAspect { get => m_PreserveAspect; set => m_PreserveAspect = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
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

        protected Text() { color = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f); }

        public virtual string text { get => m_Text; set { if (m_Text == (value ?? "")) return; m_Text = value ?? ""; SetVerticesDirty(); } }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
    }
}
