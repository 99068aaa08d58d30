// Stand-in for UnityEngine's Canvas, CanvasGroup and RectTransformUtility: the canvas settings the
// code reads and sets (render mode, camera, sorting), the group's alpha/interactable/blocksRaycasts
// (Selectable and the host's pointer respect them as Unity does), and the screen-point tests. A
// screen-space overlay canvas maps the screen's pixels onto its own rectangle; nothing is drawn.
// Part of the Unity stand-in (see README, "Stand-ins").
namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    [DisallowMultipleComponent]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] Camera m_Camera;
        [SerializeField] int m_SortingOrder;
        [SerializeField] float m_ScaleFactor = 1f;

        public RenderMode renderMode { get => m_RenderMode; set => m_RenderMode = value; }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }

        /// <summary>The root canvas's scale; a nested canvas answers its root's.</summary>
        public float scaleFactor
        {
            get => isRootCanvas ? m_ScaleFactor : rootCanvas.scaleFactor;
            set => m_ScaleFactor = value;
        }

        public bool isRootCanvas
        {
            get
            {
                for (var t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c && c.isActiveAndEnabled) return false;
                return true;
            }
        }

        /// <summary>The outermost enabled canvas above (or this one).</summary>
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                    if (t.GetComponent<Canvas>() is Canvas c && c.isActiveAndEnabled) root = c;
                return root;
            }
        }

        /// <summary>Layout and meshes are not computed here, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases() { }
    }

    [DisallowMultipleComponent]
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;
        [SerializeField] bool m_IgnoreParentGroups;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }

        /// <summary>
        /// Whether the enabled groups from go up allow something, as Unity combines them: any group
        /// that says no wins, and a group that ignores its parents ends the walk.
        /// </summary>
        internal static bool GroupsAllow(GameObject go, System.Func<CanvasGroup, bool> allows)
        {
            for (var t = go != null ? go.transform : null; t != null; t = t.parent)
            {
                bool stop = false;
                foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!allows(g)) return false;
                    if (g.ignoreParentGroups) stop = true;
                }
                if (stop) break;
            }
            return true;
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Where a screen point lands on the plane of rect, in world space. Under a screen-space
        /// canvas the screen spans the root canvas's rectangle (overlay or camera mode alike); on a
        /// world-space canvas the point is taken through the camera at the rect's depth.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null) return false;
            var root = ScreenCanvasRoot(rect);
            if (root != null)
            {
                var corners = new Vector3[4];
                root.GetWorldCorners(corners);
                float u = Screen.width > 0 ? screenPoint.x / Screen.width : 0, v = Screen.height > 0 ? screenPoint.y / Screen.height : 0;
                worldPoint = corners[0] + (corners[3] - corners[0]) * u + (corners[1] - corners[0]) * v;
                worldPoint.z = rect.position.z;
                return true;
            }
            if (cam == null)
            {
                worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
                return true;
            }
            var camT = cam.transform;
            float depth = Vector3.Dot(rect.position - camT.position, camT.forward);
            worldPoint = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, depth));
            return true;
        }

        /// <summary>The root rectangle of rect's hierarchy when it is a screen-space canvas.</summary>
        static RectTransform ScreenCanvasRoot(Transform t)
        {
            var root = t != null ? t.root as RectTransform : null;
            var canvas = root != null ? root.GetComponent<Canvas>() : null;
            return canvas != null && canvas.renderMode != RenderMode.WorldSpace ? root : null;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            localPoint = rect.InverseTransformPoint(world);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) =>
            RectangleContainsScreenPoint(rect, screenPoint, null);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local)) return false;
            return rect.rect.Contains(local);
        }

        /// <summary>Screen pixels of a world point in rect's hierarchy (the inverse of the mapping above).</summary>
        internal static Vector2 WorldToScreenPointIn(Transform anyInHierarchy, Vector3 worldPoint)
        {
            var root = ScreenCanvasRoot(anyInHierarchy);
            if (root == null)
            {
                var canvas = anyInHierarchy != null ? anyInHierarchy.GetComponentInParent<Canvas>() : null;
                var cam = canvas != null ? canvas.worldCamera : null;
                return cam != null ? (Vector2)cam.WorldToScreenPoint(worldPoint) : (Vector2)worldPoint;
            }
            var corners = new Vector3[4];
            root.GetWorldCorners(corners);
            Vector3 right = corners[3] - corners[0], up = corners[1] - corners[0], d = worldPoint - corners[0];
            float u = right.sqrMagnitude > 0 ? Vector3.Dot(d, right) / right.sqrMagnitude : 0;
            float v = up.sqrMagnitude > 0 ? Vector3.Dot(d, up) / up.sqrMagnitude : 0;
            return new Vector2(u * Screen.width, v * Screen.height);
        }
    }
}
