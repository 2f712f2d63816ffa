/*
 * Relabels the OK and Cancel buttons of dialog windows activated on the calling thread with the
 * strings in OK and Cancel, through a CBT hook that Register installs and Unregister removes. The
 * hook handle is kept per thread, so both calls must run on the thread that shows the message box:
 * Register before MessageBox.Show and Unregister after it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace SyveDex.Utilities
{
    /// <summary>
    /// Gives the OK and Cancel buttons of the message boxes shown on this thread between Register
    /// and Unregister the texts OK and Cancel, whatever the language of Windows.
    /// </summary>
    public static class MessageBoxManager
    {
        private delegate IntPtr HookProc(int nCode, IntPtr wParam, IntPtr lParam);

        private const int WH_CBT = 5;
        private const int HCBT_ACTIVATE = 5;
        private const int IDOK = 1;
        private const int IDCANCEL = 2;
        /// <summary>
        /// Held in a static field so the delegate handed to native code is not garbage-collected
        /// while the hook is installed.
        /// </summary>
        private static readonly HookProc hookProc = MessageBoxHookProc;
        [ThreadStatic]
        private static IntPtr hHook;

        public static string OK = "OK";
        public static string Cancel = "Cancel";

        [DllImport("user32.dll")]
        private static extern IntPtr SetWindowsHookEx(int idHook, HookProc lpfn, IntPtr hInstance, int threadId);
        [DllImport("user32.dll")]
        private static extern bool UnhookWindowsHookEx(IntPtr idHook);
        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr idHook, int nCode, IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SetDlgItemText(IntPtr hWnd, int nIDDlgItem, string lpString);
        [DllImport("kernel32.dll")]
        private static extern int GetCurrentThreadId();

        public static void Register()
        {
            if (hHook == IntPtr.Zero)
            {
                // Hooks only the current thread. A failed call returns zero, so a later Register
                // tries again. Repeated Register calls keep a single hook, and one Unregister
                // removes it.
                hHook = SetWindowsHookEx(WH_CBT, hookProc, IntPtr.Zero, GetCurrentThreadId());
            }
        }

        public static void Unregister()
        {
            if (hHook != IntPtr.Zero)
            {
                UnhookWindowsHookEx(hHook);
                hHook = IntPtr.Zero;
            }
        }

        /// <summary>
        /// When a dialog window (class "#32770") is activated, its OK and Cancel buttons are
        /// relabelled.
        /// </summary>
        private static IntPtr MessageBoxHookProc(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode == HCBT_ACTIVATE)
            {
                // Ten characters hold "#32770" and its terminator. A longer class name comes back
                // cut to nine characters and so never matches.
                StringBuilder className = new StringBuilder(10);
                GetClassName(wParam, className, className.Capacity);
                if (className.ToString() == "#32770")
                {
                    SetDlgItemText(wParam, IDOK, OK);
                    SetDlgItemText(wParam, IDCANCEL, Cancel);
                }
            }
            // Every event is passed on, whether or not the dialog was relabelled.
            return CallNextHookEx(hHook, nCode, wParam, lParam);
        }
    }
}
