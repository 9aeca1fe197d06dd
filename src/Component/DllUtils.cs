/*
 * Declares the Win32 functions the tool calls: global hotkey registration on a window handle,
 * installing, chaining and removing hooks, and looking up key names and module handles. App uses
 * the hotkey pair and Hook uses the hook functions.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CALVADOR.Plugin.Tools.Component
{
    /// <summary>
    /// Windows API 调用
    /// </summary>
    public static class DllUtils
    {
        /// <summary>
        /// 热键辅助键
        /// </summary>
        [Flags]
        public enum KeyModifiers
        {
            /// <summary>
            /// The values equal the Win32 MOD_ flags, so a combination passes straight to
            /// RegisterHotKey; flags combine with OR, for example Ctrl|Shift is 6.
            /// </summary>
            None = 0,
            Alt = 1,
            Ctrl = 2,
            Shift = 4,
            Windows = 8
        }

        /// <summary>
        /// RegisterHotKey returns false when the combination is already registered, and
        /// SetLastError lets Marshal.GetLastWin32Error report the cause.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, int vk);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// GetKeyNameText copies at most nSize characters into lpString and returns the count
        /// copied; lParam carries the scan code in bits 16 to 23.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetKeyNameText(int lParam, StringBuilder lpString, int nSize);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern IntPtr SetWindowsHookEx(HookType idHook, Hook.HookProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        public static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetModuleHandle(string lpModuleName);

        [DllImport("kernel32.dll")]
        public static extern uint GetLastError();
    }
}
