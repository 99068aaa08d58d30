// Stand-in for TextMesh Pro's text components (TMPro): TMP_Text, TextMeshProUGUI (the UI text, a
// MaskableGraphic as in Unity) and TextMeshPro (the 3D text). They hold their string, colour and
// sizing settings; nothing is laid out or rendered. Part of the stand-ins for outside code (see
// README, "Stand-ins").
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    [DefaultPlaceholder(typeof(TextMeshProUGUI))]
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;

        /// <summary>The string shown; null is kept as empty, as TextMesh Pro does.</summary>
        public virtual string text
        {
            get => m_text;
            set
            {
                value ??= "";
                if (m_text == value) return;
                m_text = value;
                SetVerticesDirty();
            }
        }

        /// <summary>The colour's alpha.</summary>
        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }

        public float fontSize { get => m_fontSize; set => m_fontSize = value; }
        public float fontSizeMax { get => m_fontSizeMax; set => m_fontSizeMax = value; }
        public bool enableAutoSizing { get => m_enableAutoSizing; set => m_enableAutoSizing = value; }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }

    /// <summary>The 3D (mesh) text component.</summary>
    public class TextMeshPro : TMP_Text
    {
    }
}
