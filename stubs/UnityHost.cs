// The host's part (not Unity API): what the Unity player and the user do for the project's code
// here. Resets the world and its data folder, boots a program as Unity starts one (the
// [RuntimeInitializeOnLoadMethod] methods and the first scene), runs frames or seconds, presses
// keys, sets the pointer and the microphone input, registers scene builders, and records the
// scenes loaded, the URLs opened, whether Quit was asked and what was logged. Tests, the player
// and runs use it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

public static partial class UnityHost
{
    public sealed class LogEntry
    {
        public LogType Type;
        public string Message;
        public override string ToString() => $"[{Type}] {Message}";
    }

    static readonly List<string> scenesLoaded = new List<string>();
    static readonly List<string> openedUrls = new List<string>();
    static readonly List<string> instantiated = new List<string>();
    static readonly List<LogEntry> log = new List<LogEntry>();
    static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
    static readonly List<KeyCode> releaseAfterStep = new List<KeyCode>();

    /// <summary>Application.persistentDataPath.</summary>
    public static string DataFolder { get; private set; } = Path.Combine(Path.GetTempPath(), "unity-host-data");

    /// <summary>Seconds per frame.</summary>
    public static float FrameTime { get; set; } = 1f / 60f;
    public static int ScreenWidth { get; set; } = 1920;
    public static int ScreenHeight { get; set; } = 1080;
    public static string ApplicationVersion { get; set; } = "1.0.0";
    public static string ProductName { get; set; } = "Program";
    public static string CompanyName { get; set; } = "DefaultCompany";
    public static string DeviceId { get; set; } = "5f2b7c0e9a4d4e61b0c3d8a1f6e2b947";

    /// <summary>Writes each log line to the console as it comes.</summary>
    public static bool EchoLog { get; set; }

    public static IReadOnlyList<string> ScenesLoaded => scenesLoaded;
    public static IReadOnlyList<string> OpenedUrls => openedUrls;
    /// <summary>The Resources path of each prefab instantiated, in order.</summary>
    public static IReadOnlyList<string> Instantiated => instantiated;
    public static IReadOnlyList<LogEntry> Log => log;
    public static IEnumerable<LogEntry> Errors => log.Where(e => e.Type == LogType.Error || e.Type == LogType.Exception || e.Type == LogType.Assert);
    public static bool QuitRequested { get; private set; }
    public static string ActiveScene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    /// <summary>
    /// A fresh world: no objects, time zero, empty input and records, the program's static
    /// fields back to their start values, and a data folder (a new empty temporary one unless
    /// given).
    /// </summary>
    public static void Reset(string dataFolder = null)
    {
        World.Reset();
        scenesLoaded.Clear(); openedUrls.Clear(); instantiated.Clear(); log.Clear(); sceneBuilders.Clear(); releaseAfterStep.Clear();
        QuitRequested = false;
        FrameTime = 1f / 60f; ScreenWidth = 1920; ScreenHeight = 1080;
        Time.Reset(); Input.Reset(); Application.Reset(); Screen.Reset(); PlayerPrefs.Reset(); Resources.Reset();
        UnityEngine.Random.Reset();
        UnityEngine.SceneManagement.SceneManager.Reset();
        DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "unity-host-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataFolder);
        ResetWindows();
        ResetProgramStatics();
        System.Threading.SynchronizationContext.SetSynchronizationContext(World.context);
    }

    static void ResetProgramStatics()
    {
        var program = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Program");
        if (program == null) return;
        foreach (var type in program.GetTypes())
        {
            if (type.ContainsGenericParameters) continue;
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsLiteral && !f.IsInitOnly)
                    f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            RerunStaticConstructor(type);
        }
    }

    static readonly Dictionary<Type, Action> staticConstructors = new Dictionary<Type, Action>();

    /// <summary>Runs a type's static initialisers again, as a fresh start of the program would.</summary>
    static void RerunStaticConstructor(Type type)
    {
        if (type.TypeInitializer == null) return;
        if (!staticConstructors.TryGetValue(type, out var run))
        {
            var method = new System.Reflection.Emit.DynamicMethod("rerun" + type.Name, null, Type.EmptyTypes, type.Module, true);
            var il = method.GetILGenerator();
            il.Emit(System.Reflection.Emit.OpCodes.Call, type.TypeInitializer);
            il.Emit(System.Reflection.Emit.OpCodes.Ret);
            staticConstructors[type] = run = (Action)method.CreateDelegate(typeof(Action));
        }
        run();
    }

    /// <summary>
    /// Starts a program as Unity does: the BeforeSceneLoad initialisers, the first scene (its
    /// builder makes the scene's objects), then the AfterSceneLoad ones.
    /// </summary>
    public static void Boot(Assembly program, string firstScene, Action buildFirstScene)
    {
        var inits = program.GetTypes()
            .SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Select(m => (m, a: m.GetCustomAttribute<RuntimeInitializeOnLoadMethodAttribute>()))
            .Where(x => x.a != null).ToList();
        foreach (var (m, a) in inits.Where(x => x.a.loadType == RuntimeInitializeLoadType.BeforeSceneLoad))
            World.CallStatic(m);
        RegisterScene(firstScene, buildFirstScene);
        World.LoadSceneNow(firstScene);
        foreach (var (m, a) in inits.Where(x => x.a.loadType == RuntimeInitializeLoadType.AfterSceneLoad))
            World.CallStatic(m);
    }

    /// <summary>The builder makes the scene's objects each time the scene loads.</summary>
    public static void RegisterScene(string name, Action builder) => sceneBuilders[name] = builder;

    // ---- frames ----

    public static void Step()
    {
        World.Step(FrameTime);
        foreach (var key in releaseAfterStep) Input.QueueUp(key, EventModifiers.None);
        releaseAfterStep.Clear();
    }

    public static void RunFrames(int frames)
    {
        for (int i = 0; i < frames; i++) Step();
    }

    public static void RunSeconds(float seconds)
    {
        float end = Time.unscaledTime + seconds - FrameTime / 2f;
        while (Time.unscaledTime < end) Step();
    }

    /// <summary>Runs frames until the condition holds or the time is up; tells which.</summary>
    public static bool RunUntil(Func<bool> condition, float maxSeconds)
    {
        float end = Time.unscaledTime + maxSeconds;
        while (!condition())
        {
            if (Time.unscaledTime >= end) return false;
            Step();
        }
        return true;
    }

    // ---- the user ----

    /// <summary>Key down in the next frame, up in the one after.</summary>
    public static void PressKey(KeyCode key, EventModifiers modifiers = EventModifiers.None)
    {
        Input.QueueDown(key, modifiers);
        releaseAfterStep.Add(key);
    }

    public static void HoldKey(KeyCode key) => Input.QueueDown(key, EventModifiers.None);

    public static void ReleaseKey(KeyCode key) => Input.QueueUp(key, EventModifiers.None);

    /// <summary>Where the mouse pointer is, in screen pixels from the bottom left.</summary>
    public static void SetPointer(Vector2 position) => Input.mousePosition = position;

    public static void Scroll(Vector2 delta) => Input.mouseScrollDelta = delta;

    public static void SetTouches(params Touch[] touches) => Input.SetTouches(touches);

    // ---- records ----

    internal static void AddLog(LogType type, string message)
    {
        log.Add(new LogEntry { Type = type, Message = message });
        if (EchoLog) Console.WriteLine($"[{type}] {message}");
    }

    internal static void RecordOpenUrl(string url) => openedUrls.Add(url);

    internal static void RecordQuit() => QuitRequested = true;

    internal static void RecordInstantiate(string prefabPath) => instantiated.Add(prefabPath);

    internal static void SceneLoaded(string name)
    {
        scenesLoaded.Add(name);
        if (sceneBuilders.TryGetValue(name, out var build)) build();
    }
}
