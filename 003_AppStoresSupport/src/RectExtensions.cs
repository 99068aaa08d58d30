using UnityEngine;

/// <summary>
///     Allows to calculate the combined scale factors. Needed when dealing with the position of items in the
///     FileBrowserDialog, because used objects have various scales, causing positioning or measurement problems.
/// </summary>
public static class RectExtensions
{
    // UI Elements are scaled by a factor.
    // Caused problems: Calculating area of content width + height, relative positioning, mouse to item calculations. 
    // Used solution: http://answers.unity.com/answers/1515117/view.html

    public static Matrix4x4 TransformTo(this Transform from, Transform to)
    {
        // convert a point from a local space (from) to the global space and then to a local space relative to the 'to' space (i.e. 'to' must be a parent of 'from' I think).
        return to.worldToLocalMatrix * from.localToWorldMatrix;
    }

    /// <summary>
    /// Only the min and max corners are mapped, so the result is exact only without rotation; a
    /// negative scale can swap min and max.
    /// </summary>
    public static Rect RectRelativeTo(this RectTransform transform, Transform to)
    {
        Matrix4x4 transform_mat = transform.TransformTo(to);
        // convert the RectTransform's location and size from its local space to the 'to' space.
        Rect result = transform.rect;
        // Rect corners are 2D, so z is 0 before mapping.
        Vector3 worldPos_Min = new Vector2(result.xMin, result.yMin);
        Vector3 worldPos_Max = new Vector2(result.xMax, result.yMax);
        worldPos_Min = transform_mat.MultiplyPoint(worldPos_Min);
        worldPos_Max = transform_mat.MultiplyPoint(worldPos_Max);
        result.xMin = worldPos_Min.x;
        result.yMin = worldPos_Min.y;
        result.xMax = worldPos_Max.x;
        result.yMax = worldPos_Max.y;
        return result;
    }
}
