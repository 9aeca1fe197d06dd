/*
 * Installs a Windows hook of the chosen HookType and routes each callback to the caller's Proc. A
 * non-zero return from Proc is handed back to Windows to block the event; zero passes it on to the
 * next hook. Proc and HookType must be set before Start, and hookHandle makes repeated Start or
 * Stop calls no-ops. KeyboardHookStruct mirrors the low-level keyboard data that lParam points to.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CALVADOR.Plugin.Tools.Component
{
    /// <summary>
    /// 钩子类型
    /// </summary>
    public enum HookType
    {
        WH_KEYBOARD_LL = 13
    }

    /// <summary>
    /// 低级键盘钩子参数(KBDLLHOOKSTRUCT)
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KeyboardHookStruct
    {
        /// <summary>
        /// Sequential layout with this exact field order is what lets the native structure be read
        /// into this struct.
        /// </summary>
        public int vkCode;
        public int scanCode;
        public int flags;
        public int time;
        public IntPtr dwExtraInfo;
    }

    /// <summary>
    /// 系统钩子
    /// </summary>
    public class Hook
    {
        public delegate IntPtr HookProc(int code, IntPtr wParam, IntPtr lParam);

        private IntPtr hookHandle = IntPtr.Zero;

        /// <summary>
        /// 保持委托引用，防止安装期间被回收
        /// </summary>
        private HookProc installedProc;

        public HookType HookType { get; set; }

        /// <summary>
        /// 钩子回调，返回非零值表示拦截该消息
        /// </summary>
        public HookProc Proc { get; set; }

        /// <summary>
        /// 安装钩子
        /// </summary>
        public void Start()
        {
            // Returning early keeps a second Start from installing another hook and losing the
            // handle of the first.
            if (hookHandle != IntPtr.Zero)
            {
                return;
            }
            // Keeping the wrapper in a field stops the garbage collector from freeing the delegate
            // while native code still calls it. The lambda reads hookHandle at call time, after it
            // has been assigned.
            installedProc = (code, wParam, lParam) =>
            {
                var result = Proc(code, wParam, lParam);
                // For example, Proc returning 1 sends 1 back to Windows and the key is blocked,
                // while Proc returning 0 forwards the event through CallNextHookEx.
                return result != IntPtr.Zero ? result : DllUtils.CallNextHookEx(hookHandle, code, wParam, lParam);
            };
            // The module handle comes from the process's main module, and thread id 0 makes the
            // hook global to all threads on the desktop.
            using var module = Process.GetCurrentProcess().MainModule;
            hookHandle = DllUtils.SetWindowsHookEx(HookType, installedProc, DllUtils.GetModuleHandle(module.ModuleName), 0);
        }

        /// <summary>
        /// 卸载钩子
        /// </summary>
        public void Stop()
        {
            if (hookHandle == IntPtr.Zero)
            {
                return;
            }
            // The delegate reference is cleared only after unhooking, so it stays alive as long as
            // Windows may still call it.
            DllUtils.UnhookWindowsHookEx(hookHandle);
            hookHandle = IntPtr.Zero;
            installedProc = null;
        }
    }
}
