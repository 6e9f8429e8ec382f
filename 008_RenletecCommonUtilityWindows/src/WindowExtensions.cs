using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Renletec.Common.Utility.Windows
{
    /// <summary>
    /// Window helpers over user32: window messages shared between processes, message hooks, the
    /// minimize box, and WinForms owners for WPF windows.
    /// </summary>
    public static class WindowExtensions
    {
        private static readonly IntPtr HWND_BROADCAST = new IntPtr(0xffff);
        private const int GWL_STYLE = -16;
        private const int WS_MINIMIZEBOX = 0x20000;

        /// <summary>
        /// Returns the message id registered for <paramref name="message"/>; every process asking
        /// for the same text gets the same id.
        /// </summary>
        public static uint RegisterWindowMessage(string message)
        {
            return NativeMethods.RegisterWindowMessage(message);
        }

        /// <summary>
        /// Posts the message to every top-level window.
        /// </summary>
        public static void BroadcastMessage(uint message, IntPtr wParam, IntPtr lParam)
        {
            NativeMethods.PostMessage(HWND_BROADCAST, message, wParam, lParam);
        }

        /// <summary>
        /// Adds a hook that receives the window's messages; the window's handle is made if it has
        /// none yet.
        /// </summary>
        public static void AddHook(this Window window, HwndSourceHook hook)
        {
            HwndSource.FromHwnd(new WindowInteropHelper(window).EnsureHandle()).AddHook(hook);
        }

        /// <summary>
        /// Removes the minimize box from the window's title bar.
        /// </summary>
        public static void HideMiminizeButton(this Window window)
        {
            var hwnd = new WindowInteropHelper(window).EnsureHandle();
            var style = NativeMethods.GetWindowLong(hwnd, GWL_STYLE);
            NativeMethods.SetWindowLong(hwnd, GWL_STYLE, style & ~WS_MINIMIZEBOX);
        }

        /// <summary>
        /// The window as a WinForms owner, for WinForms dialogs shown over it.
        /// </summary>
        public static System.Windows.Forms.IWin32Window GetWin32WindowForms(this Window window)
        {
            return new Win32Window(new WindowInteropHelper(window).Handle);
        }

        private sealed class Win32Window : System.Windows.Forms.IWin32Window
        {
            public Win32Window(IntPtr handle)
            {
                Handle = handle;
            }

            public IntPtr Handle { get; }
        }

        private static class NativeMethods
        {
            [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
            public static extern uint RegisterWindowMessage(string lpString);

            [DllImport("user32.dll", SetLastError = true)]
            [return: MarshalAs(UnmanagedType.Bool)]
            public static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

            [DllImport("user32.dll", SetLastError = true)]
            public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

            [DllImport("user32.dll", SetLastError = true)]
            public static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);
        }
    }
}
