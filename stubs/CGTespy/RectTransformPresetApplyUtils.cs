// Stand-in for CGTespy.UI's RectTransformPresetApplyUtils: the anchor presets of the Unity
// inspector applied from code. A TextAnchor names the point (e.g. LowerCenter = (0.5, 0)): both
// anchors go there, and, when asked, the pivot too and the object onto it (anchoredPosition 0).
using UnityEngine;

namespace CGTespy.UI
{
    public static class RectTransformPresetApplyUtils
    {
        public static void ApplyAnchorPreset(this RectTransform rectTransform, TextAnchor anchor, bool alsoSetPivot = true, bool alsoSetPosition = true)
        {
            var point = PointOf(anchor);
            rectTransform.anchorMin = point;
            rectTransform.anchorMax = point;
            if (alsoSetPivot) rectTransform.pivot = point;
            if (alsoSetPosition) rectTransform.anchoredPosition = Vector2.zero;
        }

        static Vector2 PointOf(TextAnchor anchor)
        {
            int index = (int)anchor;
            float x = (index % 3) * 0.5f;
            float y = 1f - (index / 3) * 0.5f;
            return new Vector2(x, y);
        }
    }
}
