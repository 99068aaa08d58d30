/*
 * Asks Windows, through the User32 auto-rotation preference call, to keep the display in
 * landscape; the enum holds the flag values that call takes.
 */
using System.Runtime.InteropServices;
using UnityEngine;

public class ForceLandscape : MonoBehaviour
{
    [DllImport("User32.dll", CharSet = CharSet.Unicode)]
    public static extern bool SetDisplayAutoRotationPreferences(int value);

    public static void SetScreenOrientationToLandscape()
    {
        // Landscape 0x1 ORed with landscape-flipped 0x4 gives 5, which allows both landscape sides
        // but neither portrait side.
        SetDisplayAutoRotationPreferences((int)(ORIENTATION_PREFERENCE.ORIENTATION_PREFERENCE_LANDSCAPE | ORIENTATION_PREFERENCE.ORIENTATION_PREFERENCE_LANDSCAPE_FLIPPED));

        Debug.Log("Setting Landspace Force!");
    }

    public enum ORIENTATION_PREFERENCE
    {
        ORIENTATION_PREFERENCE_NONE = 0x0,
        ORIENTATION_PREFERENCE_LANDSCAPE = 0x1,
        ORIENTATION_PREFERENCE_PORTRAIT = 0x2,
        ORIENTATION_PREFERENCE_LANDSCAPE_FLIPPED = 0x4,
        ORIENTATION_PREFERENCE_PORTRAIT_FLIPPED = 0x8
    }
}
