/*
 * Checks the screen size each frame. When the width or height differs from the stored values, it
 * recomputes a UI scale factor, raises an event with the new aspect ratio, and raises an
 * orientation event if portrait or landscape changed. The same events are raised after every scene
 * load, so listeners in the new scene receive current values. Static accessors read from the first
 * instance; later instances log an error and never subscribe. Orientation is inferred from width
 * and height alone, not from the device.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;

public class ScreenSizeChangeEvent
{
    public float AspectRatio;
}

public class ScreenOrientationChangeEvent
{
    public ScreenOrientation Orientation;
}

public class ScreenChangesDispatcher : MonoBehaviour
{
    private static ScreenChangesDispatcher instance;

    private int lastScreenWidth;
    private int lastScreenHeight;

    private float uiScaleMultiplier;

    /// <summary>
    /// processNewOrientation never produces AutoRotation, so its first call always raises an
    /// orientation event.
    /// </summary>
    private ScreenOrientation currentOrientation = ScreenOrientation.AutoRotation;

    [SerializeField]
    private bool doUpdate = true;

    private void Awake()
    {
        if (instance == null) {
            instance = this;

            SceneManager.sceneLoaded += onSceneLoaded;

            //Increase touch sensitivity
            var threshold = EventSystem.current.pixelDragThreshold;
            // Scales the drag threshold by dpi over 160; for example, a threshold of 10 at 480 dpi
            // becomes 30. Lower or unreported dpi keeps the original value through Max.
            EventSystem.current.pixelDragThreshold = Mathf.Max(
                threshold,
                (int) (threshold * Screen.dpi / 160f));

            updateUIScaleMultiplier();
        }
        else
        {
            Debug.LogError("Multiple instances of ScreenChangesDispatcher!");
        }
    }

    private void OnDestroy()
    {
        if (instance == this) {
            SceneManager.sceneLoaded -= onSceneLoaded;
        }
    }

    private void Update()
    {
        if (Screen.width != lastScreenWidth
            || Screen.height != lastScreenHeight)
        {
            // With doUpdate false, the stored size is never refreshed, so the comparison keeps
            // failing on every frame until it is enabled.
            if (doUpdate) {
                updateUIScaleMultiplier();
                processNewScreenSize();
                processNewOrientation();
                lastScreenWidth = Screen.width;
                lastScreenHeight = Screen.height;
            }
        }
    }

    public static bool IsOrientationLandscape()
    {
        switch (instance.currentOrientation)
        {
            case ScreenOrientation.LandscapeLeft:
            case ScreenOrientation.LandscapeRight:
                return true;
            default:
                return false;
        }
    }

    public static float GetUIScaleMultiplier()
    {
        return instance.uiScaleMultiplier;
    }

    private void onSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // The size event is re-raised, so listeners in the new scene get the current aspect
        // ratio. The orientation is checked too (raised only when it changed), since storing the
        // size below keeps Update from doing it.
        processNewScreenSize();
        processNewOrientation();
        lastScreenWidth = Screen.width;
        lastScreenHeight = Screen.height;
    }

    private void updateUIScaleMultiplier()
    {
        var screenDiagonalInPixels = Mathf.Sqrt(Screen.width * Screen.width + Screen.height * Screen.height);
        var screenDiagonalInInches = screenDiagonalInPixels / Screen.dpi;

        // Maps a diagonal of 4 to 15 inches onto 0 to 1. For example, 1920x1080 at 160 dpi is
        // about 2203 px, or 13.8 inches, giving t of about 0.89 and a multiplier of about 0.73. A
        // dpi of 0 gives an infinite diagonal and therefore the minimum of 0.7.
        var t = Mathf.Clamp01(Mathf.InverseLerp(4, 15, screenDiagonalInInches));

        uiScaleMultiplier = Mathf.Lerp(1f, 0.7f, t);
    }

    private void processNewScreenSize()
    {
        var aspectRatio = (float)Screen.width / (float)Screen.height;

        Events.Raise(new ScreenSizeChangeEvent { AspectRatio = aspectRatio });
    }

    private void processNewOrientation()
    {
        // Square screens count as landscape, and every landscape shape is reported as
        // LandscapeLeft.
        var ori = Screen.height > Screen.width ? ScreenOrientation.Portrait : ScreenOrientation.LandscapeLeft;

        if (ori != currentOrientation)
        {
            currentOrientation = ori;

            Events.Raise(new ScreenOrientationChangeEvent { Orientation = currentOrientation });
        }
    }
}
