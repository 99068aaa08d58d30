/*
 * Implements IUnityService by passing each member straight to the matching static member of
 * Unity's Time or Input class, with no state of its own. UnityService installs this object by
 * default, so production calls on the facade end here. Each access reads a live value that follows
 * Unity's own rules: time values scale with timeScale, and the fixed values follow the physics
 * step.
 */
using UnityEngine;

/// <summary>
/// Instance of UnityService containing original unity engine calls, rather
/// then be mocked up.
/// </summary>
public class UnityServiceUnityRuntime : IUnityService
{
    //=========================================================================
    // Time methods
    public float realtimeSinceStartup
    {
        // Real time since startup keeps running whatever timeScale is, unlike time.
        get { return Time.realtimeSinceStartup; }
    }

    public int renderedFrameCount
    {
        get { return Time.renderedFrameCount; }
    }

    public int frameCount
    {
        get { return Time.frameCount; }
    }

    public float timeScale
    {
        // A timeScale of 0 freezes time and deltaTime but not the unscaled values.
        get { return Time.timeScale; }
    }

    public float maximumParticleDeltaTime
    {
        get { return Time.maximumParticleDeltaTime; }
    }

    public float smoothDeltaTime
    {
        get { return Time.smoothDeltaTime; }
    }

    public float maximumDeltaTime
    {
        get { return Time.maximumDeltaTime; }
    }

    public int captureFramerate
    {
        get { return Time.captureFramerate; }
    }

    public float fixedDeltaTime
    {
        get { return Time.fixedDeltaTime; }
    }

    public float unscaledDeltaTime
    {
        // This ignores timeScale, so it keeps advancing while the game is paused with a timeScale
        // of 0.
        get { return Time.unscaledDeltaTime; }
    }

    public float fixedUnscaledTime
    {
        get { return Time.fixedUnscaledTime; }
    }

    public float unscaledTime
    {
        get { return Time.unscaledTime; }
    }

    public float fixedTime
    {
        get { return Time.fixedTime; }
    }

    public float deltaTime
    {
        get { return Time.deltaTime; }
    }

    public float timeSinceLevelLoad
    {
        get { return Time.timeSinceLevelLoad; }
    }

    public float time
    {
        // Scaled game time. UnityService.WaitForSeconds measures against this through the facade.
        get { return Time.time; }
    }

    public float fixedUnscaledDeltaTime
    {
        get { return Time.fixedUnscaledDeltaTime; }
    }

    public bool inFixedTimeStep
    {
        get { return Time.inFixedTimeStep; }
    }

    // Input methods
    public bool anyKey
    {
        // Input values come from Unity's legacy Input Manager, so axis and button names must exist
        // in its settings.
        get { return Input.anyKey; }
    }

    public bool anyKeyDown
    {
        get { return Input.anyKeyDown; }
    }

    public int touchCount
    {
        get { return Input.touchCount; }
    }

    public Vector2 mouseScrollDelta
    {
        get { return Input.mouseScrollDelta; }
    }

    public Vector3 mousePosition
    {
        get { return Input.mousePosition; }
    }

    //=========================================================================
    public float GetAxis(string axisName)
    {
        // Unity throws if axisName is not defined in the Input Manager. GetAxisRaw differs only in
        // skipping the smoothing.
        return Input.GetAxis(axisName);
    }

    public float GetAxisRaw(string axisName)
    {
        return Input.GetAxisRaw(axisName);
    }

    public bool GetButton(string buttonName)
    {
        return Input.GetButton(buttonName);
    }

    public bool GetButtonDown(string buttonName)
    {
        return Input.GetButtonDown(buttonName);
    }

    public bool GetButtonUp(string buttonName)
    {
        return Input.GetButtonUp(buttonName);
    }

    public bool GetKey(KeyCode key)
    {
        return Input.GetKey(key);
    }

    public bool GetKeyDown(KeyCode key)
    {
        return Input.GetKeyDown(key);
    }

    public bool GetKeyUp(KeyCode key)
    {
        return Input.GetKeyUp(key);
    }

    public bool GetMouseButton(int button)
    {
        return Input.GetMouseButton(button);
    }

    public bool GetMouseButtonDown(int button)
    {
        return Input.GetMouseButtonDown(button);
    }

    public bool GetMouseButtonUp(int button)
    {
        return Input.GetMouseButtonUp(button);
    }

    public Touch GetTouch(int index)
    {
        // Unity rejects an index outside 0 to touchCount minus 1.
        return Input.GetTouch(index);
    }
}
