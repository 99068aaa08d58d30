// Stand-in for Unity's rendering types: Renderer and SpriteRenderer (sprite, colour; bounds from
// the sprite's size and the transform), Camera (main is the enabled camera
// tagged MainCamera; orthographic or perspective projection between screen and world points),
// RenderTexture and Cursor. Nothing is drawn. Part of the Unity stand-in (see
// README, "Stand-ins").
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Base of the renderers; its own enabled flag (a Renderer is no Behaviour).</summary>
    [DefaultPlaceholder(typeof(SpriteRenderer))]
    public abstract class Renderer : Component
    {
        [SerializeField] bool m_RendererEnabled = true;

        public bool enabled { get => m_RendererEnabled; set => m_RendererEnabled = value; }

        /// <summary>World-space box around what the renderer draws.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>The axis-aligned world box of a local box under the transform (rotation and scale included).</summary>
        internal static Bounds WorldBox(Transform t, Vector3 localCenter, Vector3 localSize)
        {
            var e = localSize * 0.5f;
            Vector3 min = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
            Vector3 max = new Vector3(float.NegativeInfinity, float.NegativeInfinity, float.NegativeInfinity);
            for (int i = 0; i < 8; i++)
            {
                var corner = localCenter + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                var w = t.TransformPoint(corner);
                min = Vector3.Min(min, w);
                max = Vector3.Max(max, w);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

    public sealed class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_FlipX, m_FlipY;
        [SerializeField] Vector2 m_Size = Vector2.one;
        [SerializeField] SpriteDrawMode m_DrawMode;

        public Sprite sprite
        {
            get => m_Sprite;
            set
            {
                m_Sprite = value;
                if (value != null && m_DrawMode == SpriteDrawMode.Simple) m_Size = value.bounds.size;
            }
        }

        public Color color { get => m_Color; set => m_Color = value; }

        /// <summary>The sprite's box (its pivot offset and size, flipped as drawn) under the transform; empty without a sprite.</summary>
        public override Bounds bounds
        {
            get
            {
                if (m_Sprite == null) return new Bounds(transform.position, Vector3.zero);
                var local = m_Sprite.bounds;
                var center = local.center;
                if (m_FlipX) center.x = -center.x;
                if (m_FlipY) center.y = -center.y;
                Vector3 sz = m_DrawMode == SpriteDrawMode.Simple ? local.size : (Vector3)m_Size;
                if (m_DrawMode != SpriteDrawMode.Simple) center = Vector3.zero;
                return WorldBox(transform, center, sz);
            }
        }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9 }

    /// <summary>A render target: its size.</summary>
    public class RenderTexture : Texture
    {
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }

        RenderTexture() : this(256, 256, 24) { }

        public void Release() { }
    }

    public sealed class Camera : Behaviour
    {
        [SerializeField] bool m_Orthographic = true;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);
        [SerializeField] RenderTexture m_TargetTexture;
        float? m_aspect;

        /// <summary>The first enabled camera tagged MainCamera, or null.</summary>
        public static Camera main =>
            World.FindObjects(typeof(Camera), false).Cast<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        /// <summary>Orthographic by default here: every camera of these 2D apps is.</summary>
        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public Rect rect { get => m_Rect; set => m_Rect = value; }

        public Rect pixelRect
        {
            get
            {
                float w = m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
                float h = m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
                return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
            }
        }

        /// <summary>Width over height of the camera's pixels (the screen's unless set).</summary>
        public float aspect
        {
            get => m_aspect ?? (pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f);
            set => m_aspect = value;
        }

        /// <summary>Half the view's height and width at a distance in front of the camera.</summary>
        void HalfExtents(float distance, out float halfW, out float halfH)
        {
            halfH = m_Orthographic ? m_OrthographicSize : distance * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            halfW = halfH * aspect;
        }

        /// <summary>Screen pixels (z = distance in front of the camera) to a world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var px = pixelRect;
            float nx = px.width > 0 ? (position.x - px.x) / px.width * 2f - 1f : 0f;
            float ny = px.height > 0 ? (position.y - px.y) / px.height * 2f - 1f : 0f;
            HalfExtents(position.z, out float hw, out float hh);
            var local = new Vector3(nx * hw, ny * hh, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>A world point to screen pixels; z is its distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            HalfExtents(local.z, out float hw, out float hh);
            var px = pixelRect;
            float nx = hw != 0 ? local.x / hw : 0f;
            float ny = hh != 0 ? local.y / hh : 0f;
            return new Vector3(px.x + (nx + 1f) * 0.5f * px.width, px.y + (ny + 1f) * 0.5f * px.height, local.z);
        }
    }

    public enum CursorMode { Auto = 0, ForceSoftware = 1 }

    /// <summary>The mouse cursor: the texture and hotspot last set (nothing is drawn).</summary>
    public static class Cursor
    {
        static Cursor() { World.Resetting += Reset; }

        internal static Texture2D texture { get; private set; }
        internal static Vector2 hotspot { get; private set; }
        internal static CursorMode mode { get; private set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            Cursor.texture = texture; Cursor.hotspot = hotspot; mode = cursorMode;
        }

        static void Reset()
        {
            texture = null; hotspot = default; mode = CursorMode.Auto;
        }
    }
}
