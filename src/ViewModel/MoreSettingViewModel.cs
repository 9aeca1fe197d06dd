/*
 * View model for the extra settings window. Its startup, tray and wake-hotkey options are
 * properties that read and write GlobalConfig.SystemSetting directly. A low-level keyboard hook
 * feeds Proc, which turns each key press into a key name; when that name is in CanSetupKeys, Proc
 * records its text, scan code and virtual-key code in the wake hotkey. Closing runs
 * SaveToAppSetting, which writes the settings to their JSON file, reloads configuration,
 * re-registers the hotkey and autostart, and stops the hook.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using CALVADOR.Plugin.Tools.Component;
using CALVADOR.Plugin.Tools.Extensions;
using CALVADOR.Plugin.Tools.Views;

namespace CALVADOR.Plugin.Tools.ViewModel
{
    public class MoreSettingViewModel: NotifyPropertyChanged
    {
        public MoreSettingViewModel()
        {
            // Names that Proc accepts as the wake key: the 26 letters plus F1 to F25. Proc
            // uppercases the key name before comparing, so a reported "q" still matches "Q".
            CanSetupKeys = new List<string>()
             {
                    "Q" ,
                   "W" ,
                  "E" ,
                 "R" ,
                 "T" ,
                "Y" ,
                "U" ,
                "I" ,
                "O" ,
                "P" ,
                "A" ,
                "S" ,
                "D" ,
                "F" ,
                "G" ,
                "H" ,
                "J" ,
                "K" ,
                "L" ,
                "Z" ,
                "X" ,
                "C" ,
                "V" ,
                "B" ,
                "N" ,
                "M" ,
                "F1" ,
                "F2" ,
                "F3" ,
                "F4" ,
                "F5" ,
                "F6" ,
                "F7" ,
                "F8" ,
                "F9" ,
                "F10" ,
                "F11" ,
                "F12" ,
                "F13" ,
                "F14" ,
                "F15" ,
                "F16" ,
                "F17" ,
                "F18" ,
                "F19" ,
                "F20" ,
                "F21" ,
                "F22" ,
                "F23" ,
                "F24" ,
                "F25"
             };
            // Choices for SelectedSwiftKey, built from the names of the DllUtils.KeyModifiers
            // values starting with None. The chosen name is stored as a string in
            // WakeHotKey.AssistKey.
            AssistKeys = new ObservableCollection<string>()
            {
              DllUtils.KeyModifiers.None.ToString(),
              DllUtils.KeyModifiers.Alt.ToString(),
              DllUtils.KeyModifiers.Ctrl.ToString(),
              DllUtils.KeyModifiers.Shift.ToString(),
              DllUtils.KeyModifiers.Windows.ToString()
            };
            // Proc is passed as the callback of a WH_KEYBOARD_LL hook, and SaveToAppSetting stops
            // this hook on close.
            Hook = new Hook()
            {
                HookType = HookType.WH_KEYBOARD_LL,
                Proc = Proc,
            };
        }

        /// <summary>
        /// Hook is a public field rather than a property, so WPF data binding cannot target it.
        /// </summary>
        public Hook Hook;

        public MoreSettingView MoreSettingView
        {
            get;
            set;
        }

        /** 开机自启 */
        public bool Autostart { get => GlobalConfig.SystemSetting.Autostart; set => GlobalConfig.SystemSetting.Autostart = value; }

        /** 是否隐藏进系统托盘 */
        public bool IsToTray { get => GlobalConfig.SystemSetting.IsToTray; set => GlobalConfig.SystemSetting.IsToTray = value; }

        /** 关闭命令 */
        public DelegetCommand ClosingCommand => new DelegetCommand(SaveToAppSetting);

        /// <summary>
        /// 快捷键
        /// </summary>
        public string SelectedSwiftKey { get { return GlobalConfig.SystemSetting.WakeHotKey.AssistKey; } set { GlobalConfig.SystemSetting.WakeHotKey.AssistKey = value; OnPropertyChanged("SelectedSwiftKey"); } }
        /// <summary>
        /// 快捷键
        /// </summary>
        public string SwiftKey { 
            // Reads and writes go straight to the shared WakeHotKey, so any text set here,
            // including "无" from Proc, is what gets saved.
            get { 
                return GlobalConfig.SystemSetting.WakeHotKey.VirtualKeyText; 
            } 
            set { 
                GlobalConfig.SystemSetting.WakeHotKey.VirtualKeyText = value; 
                OnPropertyChanged("SwiftKey"); 
            } 
        }
        /// <summary>
        /// 快捷键
        /// </summary>
        public int ScanCode { get => GlobalConfig.SystemSetting.WakeHotKey.VirtualKeyScanCode; set {
                // Proc sets this together with SwiftKey and VirtualKey, but only for accepted
                // keys.
                GlobalConfig.SystemSetting.WakeHotKey.VirtualKeyScanCode = value;
                OnPropertyChanged("ScanCode");
            } 
        }
        /// <summary>
        /// 快捷键
        /// </summary>
        public int VirtualKey { get => GlobalConfig.SystemSetting.WakeHotKey.VirtualKey; set {
                GlobalConfig.SystemSetting.WakeHotKey.VirtualKey = value;
                OnPropertyChanged("VirtualKey");
            }
        }
        /// <summary>
        /// 能自己设置的快捷键
        /// </summary>
        public List<string> CanSetupKeys;
        /// <summary>
        /// 辅助键
        /// </summary>
        private ObservableCollection<string> assistKeys { get; set; }
        /// <summary>
        /// 辅助键
        /// </summary>
        public ObservableCollection<string> AssistKeys
        {
            get { return assistKeys; }
            set { assistKeys = value; OnPropertyChanged("AssistKeys"); }
        }
        /// <summary>
        /// 快捷键执行的方法
        /// </summary>
        /// <param name="code"></param>
        /// <param name="wparam"></param>
        /// <param name="lparam"></param>
        /// <returns></returns>
        public IntPtr Proc(int code, IntPtr wparam, IntPtr lparam)
        {
            // 0x100 is WM_KEYDOWN and 0x104 WM_SYSKEYDOWN (F10, or a key with Alt held).
            // Negative codes are not processed, and key-up events are ignored.
            if (code >= 0 && ((int)wparam == 0x100 || (int)wparam == 0x104))
            {
                // lParam points to the low-level keyboard data for this event and is copied into a
                // managed struct.
                KeyboardHookStruct keyBoardHookStruct = (KeyboardHookStruct)Marshal.PtrToStructure(lparam, typeof(KeyboardHookStruct));
                // Buffer for the key name. Its capacity of 225 limits how many characters
                // GetKeyNameText may write.
                var sb = new StringBuilder(225);
                // Multiplying by 65536 shifts the scan code into bits 16-23, the lParam layout
                // GetKeyNameText reads; scan code 0x10, for example, becomes 0x100000. A return of
                // 0 means no name was produced.
                if (DllUtils.GetKeyNameText(keyBoardHookStruct.scanCode * 65536, sb, sb.Capacity) > 0)
                {
                    // Strips a leading Right, Left or Num prefix, so a name like "Right Shift"
                    // becomes "Shift". That result is still rejected, because it is not in
                    // CanSetupKeys.
                    string keyWord = Regex.Replace(sb.ToString(), @"^(Right|Left|Num)", "").Trim();
                    if (CanSetupKeys.Contains(keyWord.ToUpper()))
                    {
                        SwiftKey = keyWord;
                        ScanCode = keyBoardHookStruct.scanCode;
                        VirtualKey = keyBoardHookStruct.vkCode;
                    }
                    else
                    {
                        // A rejected key shows "无" but leaves ScanCode and VirtualKey at the last
                        // accepted key's values.
                        SwiftKey = "无";
                    }
                }
                else
                {
                    DllUtils.GetLastError();
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// 保存系统设置到appsetting.json 文件中
        /// </summary>
        /// <param name="param"></param>
        public async void SaveToAppSetting(object param)
        {
            // T is SystemSetting, so the JSON section is "SystemSetting" from its KeyAttribute.
            // The await ensures that reloading and re-registering happen only after the file is
            // written.
            await GlobalConfig.SystemSetting.UpdateToJsonConfigurationFileAsync();
            // Reload makes IConfiguration re-read its providers, so it reflects the file just
            // written.
            GlobalConfig.IConfiguration.Reload();
            App.RegistWakeHotkey();
            App.RegistAutostart();
            // Stopping the hook ends key capture once the settings are saved. The null-conditional
            // handles a Hook field that was cleared.
            Hook?.Stop();
        }
    }
}
