using UnityEngine.UI;

public static class ImageExtensions
{
    /// <summary>
    /// Sets the alpha of a Image component
    /// </summary>
    /// <param name="image">The image.</param>
    /// <param name="alpha">The alpha.</param>
    public static void SetAlpha(this Image image, float alpha)
    {
        // Color is a struct, so it must be copied, changed and assigned back.
        var color = image.color;
        color.a = alpha;
        image.color = color;
    }
}
