// Stand-in for Unity's engine services: Time (advanced only by the host's frames, but
// realtimeSinceStartup is wall-clock time since the start, as in Unity), Application
// (paths, platform, version, OpenURL and Quit recorded for the host), Screen, PlayerPrefs,
// Debug (to the console and the host's log), SystemInfo, the attributes the scripts carry, and
// UnityException. Part of the Unity stand-in (see README, "Stand-ins").
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        /// <summary>
        /// Unity smooths deltaTime over recent frames, but this stub returns the raw deltaTime of
        /// the last frame.
        /// </summary>
        public static float smoothDeltaTime => deltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Unity advances fixedTime in steps of fixedDeltaTime. Here it simply equals time, and
        /// inFixedTimeStep never turns true, unlike Unity inside FixedUpdate.
        /// </summary>
        public static float fixedTime => time;
        public static float fixedUnscaledTime => unscaledTime;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
        public static float maximumParticleDeltaTime { get; set; } = 0.03f;
        public static bool inFixedTimeStep => false;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static int renderedFrameCount => frameCount;
        public static int captureFramerate { get; set; }
        static float levelLoadTime;

        /// <summary>
        /// Unlike Unity, dt is taken as given: it is not clamped to maximumDeltaTime, and a nonzero
        /// captureFramerate does not fix the step. For example, one call with dt 0.5 and timeScale
        /// 2 adds 0.5 to unscaledTime and 1 to time.
        /// </summary>
        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void LevelLoaded() => levelLoadTime = time;

        internal static void Reset()
        {
            time = deltaTime = unscaledTime = unscaledDeltaTime = levelLoadTime = 0;
            clock.Restart();
            frameCount = 0; timeScale = 1f; captureFramerate = 0;
        }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, WSAPlayerX64 = 19 }

    public static class Application
    {
        public static string persistentDataPath => UnityHost.DataFolder;
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>
        /// This is fixed to a Windows player, as isEditor is fixed to false and isFocused to true,
        /// whatever machine runs the host.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isMobilePlatform => false;
        public static bool isEditor => false;
        public static bool isPlaying => true;
        public static bool isFocused => true;
        public static string version => UnityHost.ApplicationVersion;
        public static string productName => UnityHost.ProductName;
        public static string companyName => UnityHost.CompanyName;
        /// <summary>
        /// Unity returns the bundle identifier from the player settings, but this stub builds it
        /// from the company and product names: company C and product P give com.C.P.
        /// </summary>
        public static string identifier => "com." + companyName + "." + productName;
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }

        public static void OpenURL(string url) => UnityHost.RecordOpenUrl(url);

        public static void Quit() => UnityHost.RecordQuit();

        internal static void Reset() { targetFrameRate = -1; runInBackground = false; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4, AutoRotation = 5 }

    public static class Screen
    {
        public static int width => UnityHost.ScreenWidth;
        public static int height => UnityHost.ScreenHeight;
        /// <summary>
        /// This is fixed at 96, where Unity reports the display's own dpi.
        /// </summary>
        public static float dpi => 96f;
        public static bool fullScreen { get; set; }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;

        internal static void Reset() { fullScreen = false; sleepTimeout = SleepTimeout.SystemSetting; orientation = ScreenOrientation.Landscape; }
    }

    /// <summary>Key-value store kept in the data folder, as Unity keeps it per user.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static string FilePath => Path.Combine(UnityHost.DataFolder, "PlayerPrefs.json");

        static Dictionary<string, object> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    var raw = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath));
                    foreach (var pair in raw)
                        values[pair.Key] = pair.Value is long l ? (object)(int)l : pair.Value is double d ? (object)(float)d : pair.Value;
                }
                return values;
            }
        }

        /// <summary>
        /// Each set writes the whole file at once, where Unity keeps changes in memory until Save
        /// or quit. Values are read from the file only on first use; whole JSON numbers come back
        /// as int and decimals as float.
        /// </summary>
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;

        public static void Save()
        {
            Directory.CreateDirectory(UnityHost.DataFolder);
            File.WriteAllText(FilePath, Newtonsoft.Json.JsonConvert.SerializeObject(Values));
        }

        internal static void Reset() => values = null;
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) => UnityHost.AddLog(LogType.Log, Text(message));
        /// <summary>
        /// The context object is dropped, where Unity uses it to link the message to that object in
        /// the editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => UnityHost.AddLog(LogType.Warning, Text(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => UnityHost.AddLog(LogType.Error, Text(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => UnityHost.AddLog(LogType.Exception, exception.ToString());
        public static void LogException(Exception exception, Object context) => LogException(exception);
        public static void LogAssertion(object message) => UnityHost.AddLog(LogType.Assert, Text(message));

        /// <summary>
        /// This logs whenever the condition fails in any build, whereas Unity compiles Debug.Assert
        /// calls out of non-development builds.
        /// </summary>
        public static void Assert(bool condition) { if (!condition) LogAssertion("Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) LogAssertion(message); }
        public static void Assert(bool condition, string message) { if (!condition) LogAssertion(message); }

        /// <summary>
        /// This draws nothing, where Unity draws the line in the editor's Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

        static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => UnityHost.DeviceId;
        public static string deviceName => Environment.MachineName;
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }

    // ---- attributes the scripts carry ----

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }

    public abstract class PropertyAttribute : Attribute
    {
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        public SpaceAttribute() { height = 8; }
        public SpaceAttribute(float height) { this.height = height; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }




    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1, m_Type2;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
    }

    [AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
        public AddComponentMenu(string menuName, int order) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }


    public enum RuntimeInitializeLoadType { AfterSceneLoad = 0, BeforeSceneLoad = 1, AfterAssembliesLoaded = 2, BeforeSplashScreen = 3, SubsystemRegistration = 4 }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType { get; }
        public RuntimeInitializeOnLoadMethodAttribute() { loadType = RuntimeInitializeLoadType.AfterSceneLoad; }
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
    }
}


namespace UnityEngine.Rendering
{
    public static class SplashScreen
    {
        /// <summary>
        /// This is always true here, whereas in Unity it is false while the splash screen still
        /// shows.
        /// </summary>
        public static bool isFinished => true;
    }
}
