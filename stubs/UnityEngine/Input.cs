// Stand-in for Unity's Input and Event (OnGUI): keys, mouse buttons, pointer position and touches
// as the host sets them for each frame. Part of the Unity stand-in (see README, "Stand-ins").
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand = 309, LeftCommand = 310,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> queuedDown = new HashSet<KeyCode>(), queuedUp = new HashSet<KeyCode>();
        static readonly List<Event> queuedEvents = new List<Event>(), frameEvents = new List<Event>();
        static readonly List<Touch> touches = new List<Touch>();

        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta { get; internal set; }
        public static int touchCount => touches.Count;
        public static string inputString { get; private set; } = "";
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetKey(string name) => GetKey(ToKeyCode(name));
        public static bool GetKeyDown(string name) => GetKeyDown(ToKeyCode(name));
        public static bool GetKeyUp(string name) => GetKeyUp(ToKeyCode(name));
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
        /// <summary>
        /// Every axis reads 0 here, whatever its name, while Unity reads the axes set in its Input
        /// Manager and throws ArgumentException for a name that is not set up.
        /// </summary>
        public static float GetAxis(string axisName) => 0f;
        public static float GetAxisRaw(string axisName) => 0f;
        /// <summary>
        /// Only Submit (read from Return) and Cancel (read from Escape) are known here, and any
        /// other name gives false, while Unity throws for a button that is not set up.
        /// </summary>
        public static bool GetButton(string buttonName) => buttonName == "Submit" ? GetKey(KeyCode.Return) : buttonName == "Cancel" && GetKey(KeyCode.Escape);
        public static bool GetButtonDown(string buttonName) => buttonName == "Submit" ? GetKeyDown(KeyCode.Return) : buttonName == "Cancel" && GetKeyDown(KeyCode.Escape);
        public static bool GetButtonUp(string buttonName) => buttonName == "Submit" ? GetKeyUp(KeyCode.Return) : buttonName == "Cancel" && GetKeyUp(KeyCode.Escape);

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= touches.Count) throw new ArgumentException("Index out of bounds.");
            return touches[index];
        }

        static KeyCode ToKeyCode(string name)
        {
            name = name.Trim().ToLowerInvariant();
            if (name.Length == 1 && name[0] >= 'a' && name[0] <= 'z') return KeyCode.A + (name[0] - 'a');
            if (name.Length == 1 && name[0] >= '0' && name[0] <= '9') return KeyCode.Alpha0 + (name[0] - '0');
            // Only these names and single letters or digits map to keys here, so other names Unity
            // knows, such as "right shift" or "f1", throw here.
            switch (name)
            {
                case "space": return KeyCode.Space;
                case "return": case "enter": return KeyCode.Return;
                case "escape": return KeyCode.Escape;
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "tab": return KeyCode.Tab;
                case "backspace": return KeyCode.Backspace;
                case "left shift": return KeyCode.LeftShift;
                case "left ctrl": return KeyCode.LeftControl;
                case "left alt": return KeyCode.LeftAlt;
            }
            throw new ArgumentException($"Input Key named: {name} is unknown");
        }

        // ---- the host's side ----

        internal static void QueueDown(KeyCode key, EventModifiers modifiers)
        {
            queuedDown.Add(key);
            if (key < KeyCode.Mouse0) queuedEvents.Add(new Event { type = EventType.KeyDown, keyCode = key, modifiers = modifiers });
            else queuedEvents.Add(new Event { type = EventType.MouseDown, button = key - KeyCode.Mouse0, mousePosition = mousePosition });
        }

        internal static void QueueUp(KeyCode key, EventModifiers modifiers)
        {
            queuedUp.Add(key);
            if (key < KeyCode.Mouse0) queuedEvents.Add(new Event { type = EventType.KeyUp, keyCode = key, modifiers = modifiers });
            else queuedEvents.Add(new Event { type = EventType.MouseUp, button = key - KeyCode.Mouse0, mousePosition = mousePosition });
        }

        internal static void SetTouches(IEnumerable<Touch> list) { touches.Clear(); touches.AddRange(list); }

        internal static void BeginFrame()
        {
            foreach (var k in queuedDown) { if (held.Add(k)) down.Add(k); }
            foreach (var k in queuedUp) { if (held.Remove(k)) up.Add(k); }
            // Only lowercase letters reach inputString here, one per new key press and regardless
            // of Shift, while Unity's also holds digits, punctuation, capitals, "\b" for Backspace
            // and "\n" for Return.
            inputString = new string(queuedDown.Where(k => k >= KeyCode.A && k <= KeyCode.Z).Select(k => (char)k).ToArray());
            queuedDown.Clear(); queuedUp.Clear();
            frameEvents.Clear(); frameEvents.AddRange(queuedEvents); queuedEvents.Clear();
        }

        internal static IEnumerable<Event> GuiEvents() => frameEvents.Count > 0 ? frameEvents.ToArray() : new[] { new Event { type = EventType.Repaint } };

        internal static void EndFrame()
        {
            down.Clear(); up.Clear();
            mouseScrollDelta = Vector2.zero;
            for (int i = 0; i < touches.Count; i++)
            {
                var t = touches[i];
                if (t.phase == TouchPhase.Began) t.phase = TouchPhase.Stationary;
                touches[i] = t;
            }
            touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
        }

        internal static void Reset()
        {
            held.Clear(); down.Clear(); up.Clear(); queuedDown.Clear(); queuedUp.Clear();
            queuedEvents.Clear(); frameEvents.Clear(); touches.Clear();
            mousePosition = Vector3.zero; mouseScrollDelta = Vector2.zero; inputString = "";
        }
    }

    [Flags]
    public enum EventModifiers { None = 0, Shift = 1, Control = 2, Alt = 4, Command = 8, Numeric = 16, CapsLock = 32, FunctionKey = 64 }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

    /// <summary>The OnGUI event: one per key or mouse press the host gave this frame, else a repaint.</summary>
    public class Event
    {
        /// <summary>
        /// This starts as a Repaint event and then holds whatever the host last set, while Unity's
        /// Event.current is null outside OnGUI.
        /// </summary>
        public static Event current { get; internal set; } = new Event { type = EventType.Repaint };

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public EventModifiers modifiers { get; set; }
        public int button { get; set; }
        public Vector2 mousePosition { get; set; }
        public char character => keyCode >= KeyCode.A && keyCode <= KeyCode.Z ? (char)keyCode : '\0';
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
        public bool shift => (modifiers & EventModifiers.Shift) != 0;
        public bool control => (modifiers & EventModifiers.Control) != 0;
        public bool alt => (modifiers & EventModifiers.Alt) != 0;
        public bool command => (modifiers & EventModifiers.Command) != 0;

        public void Use() => type = EventType.Used;
    }
}
