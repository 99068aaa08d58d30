/*
 * A static facade over Unity's time and input queries. Each property and method forwards to the
 * IUnityService held in Implementation. The static constructor sets Implementation to
 * UnityServiceUnityRuntime, and it can be replaced at any time, for instance with a test double.
 * Every call reads Implementation when it runs, so a swap takes effect at once for all callers.
 * The nested WaitForSeconds yield instruction measures elapsed time through this facade's time, so
 * a replaced implementation drives its timing as well.
 */
using UnityEngine;

/// <summary>
/// Static class encapsulating static calls made to certain unity engine methods that
/// are not testable otherwise. To use, either clients should consume IUnityService
/// directly or if they want to re-use this static class, they can set 
/// UnityService.Implementation with an Implementation of IUnityService
/// </summary>
public static class UnityService
{
    //=========================================================================
    /// <summary>
    /// Instance of unity service that gets used. Can be used to inject an instance
    /// externally for testing purpose.
    /// </summary>
    public static IUnityService Implementation;

    //=====================================
    static UnityService()
    {
        // A static constructor runs before any static member is first used, so Implementation is
        // set before any forwarding call.
        Implementation = new UnityServiceUnityRuntime();
    }

    //=========================================================================
    // Time methods
    public static float realtimeSinceStartup
    {
        get { return Implementation.realtimeSinceStartup; }
    }

    public static int renderedFrameCount
    {
        get { return Implementation.renderedFrameCount; }
    }

    public static int frameCount
    {
        get { return Implementation.frameCount; }
    }

    public static float timeScale
    {
        get { return Implementation.timeScale; }
    }

    public static float maximumParticleDeltaTime
    {
        get { return Implementation.maximumParticleDeltaTime; }
    }

    public static float smoothDeltaTime
    {
        get { return Implementation.smoothDeltaTime; }
    }

    public static float maximumDeltaTime
    {
        get { return Implementation.maximumDeltaTime; }
    }

    public static int captureFramerate
    {
        get { return Implementation.captureFramerate; }
    }

    public static float fixedDeltaTime
    {
        get { return Implementation.fixedDeltaTime; }
    }

    public static float unscaledDeltaTime
    {
        get { return Implementation.unscaledDeltaTime; }
    }

    public static float fixedUnscaledTime
    {
        get { return Implementation.fixedUnscaledTime; }
    }

    public static float unscaledTime
    {
        get { return Implementation.unscaledTime; }
    }

    public static float fixedTime
    {
        get { return Implementation.fixedTime; }
    }

    public static float deltaTime
    {
        get { return Implementation.deltaTime; }
    }
    
    public static float timeSinceLevelLoad
    {
        get { return Implementation.timeSinceLevelLoad; }
    }

    public static float time
    {
        get { return Implementation.time; }
    }

    public static float fixedUnscaledDeltaTime
    {
        get { return Implementation.fixedUnscaledDeltaTime; }
    }

    public static bool inFixedTimeStep
    {
        get { return Implementation.inFixedTimeStep; }
    }
    
    // Input methods
    public static bool anyKey
    {
        get { return Implementation.anyKey; }
    }

    public static bool anyKeyDown
    {
        get { return Implementation.anyKeyDown; }
    }

    public static int touchCount
    {
        get { return Implementation.touchCount; }
    }

    public static Vector2 mouseScrollDelta
    {
        get { return Implementation.mouseScrollDelta; }
    }

    public static Vector3 mousePosition
    {
        get { return Implementation.mousePosition; }
    }

    //=========================================================================
    // Input methods
    public static float GetAxis(string axisName)
    {
        // The axis name is passed through unchanged, and checking it is left to the
        // implementation.
        return Implementation.GetAxis(axisName);
    }

    public static float GetAxisRaw(string axisName)
    {
        return Implementation.GetAxisRaw(axisName);
    }

    // Input methods
    public static bool GetButton(string buttonName)
    {
        return Implementation.GetButton(buttonName);
    }

    public static bool GetButtonDown(string buttonName)
    {
        return Implementation.GetButtonDown(buttonName);
    }

    public static bool GetButtonUp(string buttonName)
    {
        return Implementation.GetButtonUp(buttonName);
    }

    public static bool GetKey(KeyCode key)
    {
        return Implementation.GetKey(key);
    }

    public static bool GetKeyDown(KeyCode key)
    {
        return Implementation.GetKeyDown(key);
    }

    public static bool GetKeyUp(KeyCode key)
    {
        return Implementation.GetKeyUp(key);
    }

    public static bool GetMouseButton(int button)
    {
        return Implementation.GetMouseButton(button);
    }

    public static bool GetMouseButtonDown(int button)
    {
        return Implementation.GetMouseButtonDown(button);
    }

    public static bool GetMouseButtonUp(int button)
    {
        return Implementation.GetMouseButtonUp(button);
    }

    /// <summary>
    /// No range check is done here. Under the runtime implementation, valid indices run from 0 to
    /// touchCount minus 1.
    /// </summary>
    public static Touch GetTouch(int index)
    {
        return Implementation.GetTouch(index);
    }
    
    //=========================================================================
    //basic waitforseconds
    public class WaitForSeconds : CustomYieldInstruction
    {
        /// <summary>
        /// Both fields are fixed when the object is built, so the wait starts at construction, not
        /// when a coroutine first yields it.
        /// </summary>
        private readonly float duration;
        private readonly float startTime;

        public WaitForSeconds(float duration)
        {
            // This reads the facade's time, which at runtime is scaled game time, so a timeScale
            // of 0 holds the wait open.
            this.startTime = time;
            this.duration = duration;
        }

        public override bool keepWaiting
        {
            get
            {
                // The wait continues while elapsed time is below duration. An instance built at
                // time 10 with duration 2 ends once time reaches 12. A duration of zero or less
                // ends at the first check.
                return time - this.startTime < this.duration;
            }
        }
    }
}
