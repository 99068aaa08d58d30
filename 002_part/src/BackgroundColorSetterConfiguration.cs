using UnityEngine;

/// <summary>
/// The colour BackgroundColorSetter gives to backgrounds.
/// </summary>
public static class BackgroundColorSetterConfiguration
{
    //=========================================================================
    public static readonly Color DefaultColor = Color.white;
}
