global using InputMode = PointerInput.Mode;
using UnityEngine;

/// <summary>
/// The pointer the player is using, mouse or touch, and how far the current press has got. Both
/// are read from Input when first asked for in a frame, at most once a frame.
/// </summary>
public static class PointerInput
{
    /// <summary>
    /// Also named InputMode.
    /// </summary>
    public enum Mode
    {
        Mouse,
        Touch
    }

    /// <summary>
    /// Seconds a press lasts before it is a long press.
    /// </summary>
    public const float LongPressDuration = 0.5f;

    private static Mode inputMode;
    private static PointerPhase phase;
    private static float pressStartTime;
    private static Vector3 lastMousePosition;
    private static int lastUpdateFrame = -1;

    /// <summary>
    /// Touch from the first touch on; Mouse again once the mouse moves or is pressed with no touch.
    /// </summary>
    public static Mode InputMode
    {
        get
        {
            update();
            return inputMode;
        }
    }

    public static PointerPhase Phase
    {
        get
        {
            update();
            return phase;
        }
    }

    private static void update()
    {
        if (lastUpdateFrame == Time.frameCount)
            return;
        lastUpdateFrame = Time.frameCount;

        bool isPressed;
        if (Input.touchCount > 0)
        {
            inputMode = Mode.Touch;
            isPressed = true;
        }
        else
        {
            isPressed = Input.GetMouseButton(0);
            // A touch also moves the mouse position; the position is followed during touches too,
            // so only a real mouse move switches back.
            if (isPressed || Input.mousePosition != lastMousePosition)
                inputMode = Mode.Mouse;
        }
        lastMousePosition = Input.mousePosition;

        if (!isPressed)
        {
            phase = PointerPhase.None;
        }
        else if (phase == PointerPhase.None)
        {
            phase = PointerPhase.Down;
            pressStartTime = Time.unscaledTime;
        }
        else if (Time.unscaledTime - pressStartTime >= LongPressDuration)
        {
            phase = PointerPhase.Long;
        }
    }
}
