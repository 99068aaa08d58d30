// The host's part (not Unity API) for Windows' user32 and touch keyboard. It places the touch
// keyboard's stand-in (stubs/TouchKeyboard/TabTip.exe) where the program looks for it, under
// %ProgramFiles%, which it sets to a folder of the data folder; it binds the program's user32
// imports to the user32 stand-in (libuser32.so, from stubs/User32/user32.c) and answers the calls
// that library hands on: FindWindow finds the running keyboard, PostMessage's close command ends
// it, and SetDisplayAutoRotationPreferences records the preference.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

public static partial class UnityHost
{
    const string TouchKeyboardSubPath = @"\Common Files\microsoft shared\ink\TabTip.exe";
    const uint WM_SYSCOMMAND = 0x112;
    const int SC_CLOSE = 0xF060;

    delegate IntPtr FindWindowCall(string className, string windowName);
    delegate int PostMessageCall(IntPtr window, uint message, int wParam, int lParam);
    delegate int SetRotationCall(int preference);
    delegate void SetHostCall(IntPtr findWindow, IntPtr postMessage, IntPtr setRotation);

    // Kept here so that the collector leaves the callbacks the native library holds.
    static readonly FindWindowCall findWindow = FindWindow;
    static readonly PostMessageCall postMessage = PostMessage;
    static readonly SetRotationCall setRotation = preference => { DisplayAutoRotationPreferences = preference; return 1; };
    static readonly object user32Lock = new object();
    static readonly bool user32Hooked = HookUser32();
    static bool user32Bound;
    static IntPtr user32;
    static string touchKeyboardPath;

    /// <summary>The preference the program last gave SetDisplayAutoRotationPreferences (0 after a reset).</summary>
    public static int DisplayAutoRotationPreferences { get; private set; }

    /// <summary>The process id of the running touch keyboard stand-in; 0 when none runs.</summary>
    public static int TouchKeyboard
    {
        get
        {
            if (touchKeyboardPath == null) return 0;
            foreach (var dir in Directory.EnumerateDirectories("/proc"))
                if (int.TryParse(Path.GetFileName(dir), out int pid))
                    try { if (File.ReadAllText(dir + "/cmdline").Split('\0').Contains(touchKeyboardPath)) return pid; }
                    catch (IOException) { }
            return 0;
        }
    }

    /// <summary>Ends the last world's keyboard, clears the preference and places the keyboard for this world.</summary>
    static void ResetWindows()
    {
        PostMessage(TouchKeyboard, WM_SYSCOMMAND, SC_CLOSE, 0);
        DisplayAutoRotationPreferences = 0;
        string programFiles = Path.Combine(DataFolder, "Program Files");
        Environment.SetEnvironmentVariable("ProgramFiles", programFiles);
        touchKeyboardPath = programFiles + TouchKeyboardSubPath;
        File.Copy(Path.Combine(AppContext.BaseDirectory, "TabTip.exe"), touchKeyboardPath, true);
    }

    static IntPtr FindWindow(string className, string windowName) =>
        className == "IPTip_Main_Window" ? TouchKeyboard : IntPtr.Zero;

    static int PostMessage(IntPtr window, uint message, int wParam, int lParam)
    {
        if (window == IntPtr.Zero || (int)window != TouchKeyboard) return 0;
        if (message == WM_SYSCOMMAND && wParam == SC_CLOSE)
        {
            using var keyboard = Process.GetProcessById((int)window);
            keyboard.Kill();
            keyboard.WaitForExit();
        }
        return 1;
    }

    static bool HookUser32()
    {
        AppDomain.CurrentDomain.AssemblyLoad += (_, e) => BindUser32(e.LoadedAssembly);
        foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies()) BindUser32(assembly);
        return true;
    }

    /// <summary>The program's `user32` and `User32.dll` imports go to the user32 stand-in.</summary>
    static void BindUser32(Assembly assembly)
    {
        lock (user32Lock)
        {
            if (user32Bound || assembly.GetName().Name != "Program") return;
            NativeLibrary.SetDllImportResolver(assembly, (name, _, _) => name == "user32" || name == "User32.dll" ? LoadUser32() : IntPtr.Zero);
            user32Bound = true;
        }
    }

    static IntPtr LoadUser32()
    {
        lock (user32Lock)
        {
            if (user32 != IntPtr.Zero) return user32;
            user32 = NativeLibrary.Load(Path.Combine(AppContext.BaseDirectory, "libuser32.so"));
            Marshal.GetDelegateForFunctionPointer<SetHostCall>(NativeLibrary.GetExport(user32, "SetHost"))(
                Marshal.GetFunctionPointerForDelegate(findWindow), Marshal.GetFunctionPointerForDelegate(postMessage),
                Marshal.GetFunctionPointerForDelegate(setRotation));
            return user32;
        }
    }
}
