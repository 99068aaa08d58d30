using UnityEngine;

/// <summary>
/// The Time and Input members that UnityService forwards, so tests can put a fake in place of
/// UnityServiceUnityRuntime.
/// </summary>
public interface IUnityService
{
    //=========================================================================
    // Time methods
    float realtimeSinceStartup { get; }
    int renderedFrameCount { get; }
    int frameCount { get; }
    /// <summary>
    /// timeScale scales deltaTime, time, fixedTime, smoothDeltaTime and timeSinceLevelLoad. The
    /// unscaled members and realtimeSinceStartup ignore it, so with timeScale 0 only those keep
    /// advancing.
    /// </summary>
    float timeScale { get; }
    float maximumParticleDeltaTime { get; }
    float smoothDeltaTime { get; }
    float maximumDeltaTime { get; }
    int captureFramerate { get; }
    float fixedDeltaTime { get; }
    float unscaledDeltaTime { get; }
    float fixedUnscaledTime { get; }
    float unscaledTime { get; }
    float fixedTime { get; }
    float deltaTime { get; }
    float timeSinceLevelLoad { get; }
    float time { get; }
    float fixedUnscaledDeltaTime { get; }
    bool inFixedTimeStep { get; }

    // Input methods
    bool anyKey { get; }
    bool anyKeyDown { get; }
    int touchCount { get; }
    Vector2 mouseScrollDelta { get; }
    Vector3 mousePosition { get; }

    //=========================================================================
    float GetAxis(string axisName);
    float GetAxisRaw(string axisName);
    bool GetButton(string buttonName);
    bool GetButtonDown(string buttonName);
    bool GetButtonUp(string buttonName);
    bool GetKey(KeyCode key);
    bool GetKeyDown(KeyCode key);
    bool GetKeyUp(KeyCode key);
    bool GetMouseButton(int button);
    bool GetMouseButtonDown(int button);
    bool GetMouseButtonUp(int button);
    /// <summary>
    /// Valid indices run from 0 to touchCount - 1.
    /// </summary>
    Touch GetTouch(int index);
}
