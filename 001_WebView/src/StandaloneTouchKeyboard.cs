using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using UnityEngine;

public class StandaloneTouchKeyboard {
    const uint WM_SYSCOMMAND = 0x112;
    const int SC_CLOSE = 0xF060;

    static bool isKeyboardOpen = false;

    static string programFiles;

    public static void OpenTouchKeyboard() {
        // The open flag is only set once the process has started; if starting fails, the exception
        // is ignored and the next call tries again. The flag counts only while the keyboard's window
        // is there, so one the user closed opens again.
        if (isKeyboardOpen && FindWindow("IPTip_Main_Window", null) != IntPtr.Zero) {
            return;
        }

        try {
            if (string.IsNullOrEmpty(programFiles)) {
                // Drops " (x86)" so a 32-bit process still finds TabTip under the 64-bit Program
                // Files folder.
                programFiles = Environment.GetEnvironmentVariable("ProgramFiles").Replace(" (x86)", "");
            }

            ExternalCall(programFiles + @"\Common Files\microsoft shared\ink\TabTip.exe", null);

            isKeyboardOpen = true;
        } catch { }
    }

    public static void CloseTouchKeyboard() {
        if (!isKeyboardOpen) {
            return;
        }

        // Closes the keyboard by posting a close command to its window, found by window class.
        var windowHandle = FindWindow("IPTip_Main_Window", null);
        PostMessage(windowHandle, WM_SYSCOMMAND, SC_CLOSE, 0);

        isKeyboardOpen = false;
    }

    [DllImport("user32", EntryPoint = "FindWindow")]
    private static extern System.IntPtr FindWindow(string sClassName, string sAppName);

    [DllImport("user32", EntryPoint = "PostMessage")]
    private static extern bool PostMessage(System.IntPtr hWnd, uint Msg, int wParam, int lParam);

    private static Process ExternalCall(string filename, string arguments)
    {
        Process myProcess = new Process();

        ProcessStartInfo startInfo = new ProcessStartInfo()
        {
            FileName = filename,
            Arguments = arguments
        };
        myProcess.StartInfo = startInfo;

        myProcess.Start();

        return myProcess;
    }
}
