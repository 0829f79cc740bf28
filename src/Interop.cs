/*
 * Declares user32 entry points for locating, focusing, reparenting and sending key messages to
 * windows, plus the RECT layout that GetWindowRect fills.
 */
using System;
using System.Runtime.InteropServices;

namespace PlateDraw_Pxml
{
    /// <summary>
    /// Four sequential 4-byte ints, matching the Win32 RECT that GetWindowRect writes in screen
    /// coordinates.
    /// </summary>
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    public static class Interop
    {
        /// <summary>
        /// With SetLastError set, the cause of a false return can be read through
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool GetWindowRect(IntPtr hwnd, out RECT lpRect);

        /// <summary>
        /// Message identifiers passed to SendMessage; with these messages, wParam carries the
        /// virtual-key code.
        /// </summary>
        public const int WM_KEYDOWN = 0x100;
        public const int WM_KEYUP = 0x0101;
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg,
            IntPtr wParam, IntPtr lParam);
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetFocus(IntPtr hWnd);
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
        [DllImport("user32.dll", SetLastError = true)]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);
    }
}
