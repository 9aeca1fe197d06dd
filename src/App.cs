/*
 * Loads settings from appsettings.json, finds the installed Revit products, fetches the plugin
 * name groups from the remote API and scans the disk for per-year addins, user addins and
 * application bundles, keeping all of it in GlobalConfig's static state. UpdateGlobalPlugins
 * rebuilds every list, while UpdatePartPlugins swaps only one year's entries and so needs those
 * lists to exist already. The wake hotkey is registered on the main window's handle, and a message
 * hook answers WM_HOTKEY for that id by calling ShowMainWindow. The remaining methods manage the
 * startup-folder shortcut and read the main plugin version from the registry, from the bundle
 * manifest or from the remote API.
 */
using Autodesk.RevitAddIns;
using Microsoft.Extensions.Configuration;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Xml;
using CALVADOR.Plugin.Tools.Component;
using CALVADOR.Plugin.Tools.Component.Http;
using CALVADOR.Plugin.Tools.Extensions;
using CALVADOR.Plugin.Tools.Model;
using CALVADOR.Plugin.Tools.Model.Dtos;
using CALVADOR.Plugin.Tools.Model.Enum;

namespace CALVADOR.Plugin.Tools
{
    /// <summary>
    /// 应用程序，由 Program.Main 创建并运行。
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// WM_HOTKEY 消息
        /// </summary>
        private const int WM_HOTKEY = 0x0312;

        /// <summary>
        /// 唤醒热键的标识
        /// </summary>
        private const int WakeHotkeyId = 0x5A48;

        /// <summary>
        /// 接收热键消息的主窗口句柄源
        /// </summary>
        private static HwndSource hotkeySource;

        /// <summary>
        /// 为 true 时主窗口直接关闭，不再询问或隐藏到托盘。
        /// </summary>
        public static bool IsClosed { get; set; }

        /// <summary>
        /// 初始化配置、已安装的Revit、接口中的插件分组以及所有插件。
        /// </summary>
        public void InitApplication()
        {
            // The base path is the current working directory, not the executable's folder. The
            // file is required (optional is false), and reloadOnChange is false, so edits on disk
            // are only seen after an explicit Reload.
            GlobalConfig.IConfiguration = new ConfigurationBuilder()
                .SetBasePath(Directory.GetCurrentDirectory())
                .AddJsonFile("appsettings.json", false, false)
                .Build();
            // SystemSetting is a snapshot taken once here; RegistWakeHotkey binds the
            // configuration again rather than reading this copy.
            GlobalConfig.SystemSetting = GlobalConfig.IConfiguration.AsGet<SystemSetting>();
            GlobalConfig.Revits = RevitProductUtility.GetAllInstalledRevitProducts();
            try
            {
                // Both a null response and a null Data end in an empty list, so PluginNameFromApi
                // is never null once InitApplication returns.
                GlobalConfig.PluginNameFromApi = HttpUtils.Get<ZHResponse<List<PluginsDto>>>(Apis.GetPluginNames)?.Data ?? new List<PluginsDto>();
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so startup continues without the remote
                // groups.
                LogHelper.LogWrite(ex);
                GlobalConfig.PluginNameFromApi = new List<PluginsDto>();
            }
            // This must run after Revits is set, because the years to scan come from it.
            UpdateGlobalPlugins();
        }

        /// <summary>
        /// 从磁盘重新读取所有版本的插件
        /// </summary>
        public static void UpdateGlobalPlugins()
        {
            // The years come from each product's GetYear. For example, products for 2020 and 2022
            // give ["2020","2022"], and each year's addins are concatenated in that order.
            var years = GlobalConfig.Revits.Select(x => x.GetYear()).ToList();
            GlobalConfig.Addins = years.SelectMany(AddinHelper.GetAddinByVersion).ToList();
            GlobalConfig.UserAddins = years.SelectMany(AddinHelper.GetUserAddinByVersion).ToList();
            // Bundles are not split by year, so they are read once for all versions.
            GlobalConfig.ApplicationsAddins = AddinHelper.GetApplicationPlugins().ToList();
        }

        /// <summary>
        /// 从磁盘重新读取某个版本的插件以及插件包
        /// </summary>
        /// <param name="year"></param>
        public static void UpdatePartPlugins(string year)
        {
            // RemoveAll followed by AddRange replaces only this year's entries; for example,
            // refreshing "2021" leaves the "2020" addins untouched. Addins and UserAddins must
            // already be lists, which InitApplication creates.
            GlobalConfig.Addins.RemoveAll(x => x.Year == year);
            GlobalConfig.Addins.AddRange(AddinHelper.GetAddinByVersion(year));
            GlobalConfig.UserAddins.RemoveAll(x => x.Year == year);
            GlobalConfig.UserAddins.AddRange(AddinHelper.GetUserAddinByVersion(year));
            // The bundle list is shared across years, so it is re-read in full.
            GlobalConfig.ApplicationsAddins = AddinHelper.GetApplicationPlugins().ToList();
        }

        /// <summary>
        /// 按重新加载后的配置注册唤醒热键
        /// </summary>
        public static void RegistWakeHotkey()
        {
            // The setting is bound fresh from configuration, so a value that was just saved and
            // reloaded takes effect even though GlobalConfig.SystemSetting is older.
            var hotKey = GlobalConfig.IConfiguration.AsGet<SystemSetting>().WakeHotKey;
            // The main window must already exist as a native window; before that,
            // WindowInteropHelper returns a zero handle.
            var handle = new WindowInteropHelper(Current.MainWindow).Handle;
            // The hook is added only on the first call, so repeated registrations don't stack
            // duplicate WndProc handlers.
            if (hotkeySource == null)
            {
                hotkeySource = HwndSource.FromHwnd(handle);
                hotkeySource.AddHook(WndProc);
            }
            // Unregistering first lets the same id be registered again with a new key combination.
            // Its result is ignored, so it is harmless when nothing was registered yet.
            DllUtils.UnregisterHotKey(handle, WakeHotkeyId);
            // The TryParse result is ignored, and on failure the out value is None, so an
            // unparsable AssistKey registers the key with no modifier. Flag names parse and
            // combine, for example "Alt, Ctrl" gives 3.
            Enum.TryParse(hotKey.AssistKey, out DllUtils.KeyModifiers modifiers);
            // The return value is not checked, so a combination already held by another program
            // simply leaves no hotkey.
            DllUtils.RegisterHotKey(handle, WakeHotkeyId, modifiers, hotKey.VirtualKey);
        }

        /// <summary>
        /// Only our hotkey message is marked handled. Every other message falls through to WPF's
        /// own processing, with a zero return value.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_HOTKEY && wParam.ToInt32() == WakeHotkeyId)
            {
                ShowMainWindow();
                handled = true;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// 唤回隐藏的主窗口
        /// </summary>
        internal static void ShowMainWindow()
        {
            // Show comes first so the hidden window is visible again before it is restored from
            // minimized and brought to the foreground by Activate.
            var window = Current.MainWindow;
            window.Show();
            window.ShowInTaskbar = true;
            window.WindowState = WindowState.Normal;
            window.Activate();
        }

        /// <summary>
        /// 开机自启：在启动文件夹中创建或删除本程序的快捷方式
        /// </summary>
        public static void RegistAutostart()
        {
            var setting = GlobalConfig.SystemSetting;
            // The shortcut file is the configured name plus ".lnk", placed in the current user's
            // Startup folder.
            var shortcutPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), setting.ShortcutName + ".lnk");
            if (!setting.Autostart)
            {
                // File.Delete does not throw when the shortcut is already absent, so turning
                // autostart off repeatedly is harmless.
                File.Delete(shortcutPath);
                return;
            }
            // The working directory is set to the program's own folder, because InitApplication
            // looks up appsettings.json in the current directory when it starts at logon.
            var program = Assembly.GetEntryAssembly().Location;
            // The shortcut is created through the WScript.Shell COM object with late binding.
            // Saving to an existing path replaces that shortcut's settings.
            dynamic shell = Activator.CreateInstance(Type.GetTypeFromProgID("WScript.Shell"));
            var shortcut = shell.CreateShortcut(shortcutPath);
            shortcut.TargetPath = program;
            shortcut.WorkingDirectory = Path.GetDirectoryName(program);
            shortcut.Description = setting.ShortcutDescription;
            shortcut.Save();
        }

        /// <summary>
        /// 注册表中已安装的主插件版本，不存在时为 null
        /// </summary>
        /// <returns></returns>
        public static Version GetVersionFromRegistry()
        {
            // The key is opened read-only. A missing key or a non-string value gives null,
            // TryParse(null) fails and the method returns null; a value such as "1.2.0" gives
            // Version 1.2.0.
            using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CALVADOR\Plugin");
            return Version.TryParse(key?.GetValue("Version") as string, out var version) ? version : null;
        }

        /// <summary>
        /// 插件包 PackageContents.xml 中的主插件版本，不存在时为 null
        /// </summary>
        /// <returns></returns>
        public static Version GetVersionFromLocal()
        {
            var file = Path.Combine(AddinHelper.ApplicationPluginsPath, "CALVADOR.Plugin.bundle", "PackageContents.xml");
            if (!File.Exists(file))
            {
                return null;
            }
            var xmlDocument = new XmlDocument();
            xmlDocument.Load(file);
            // The XmlNodeList indexer returns null when no ApplicationPackage element exists, and
            // GetAttribute returns an empty string when AppVersion is missing; both end in a null
            // result. Malformed XML throws from Load.
            var appVersion = (xmlDocument.GetElementsByTagName("ApplicationPackage")[0] as XmlElement)?.GetAttribute("AppVersion");
            return Version.TryParse(appVersion, out var version) ? version : null;
        }

        /// <summary>
        /// 主插件明细（含更新日志）
        /// </summary>
        /// <returns></returns>
        public static async Task<PluginInfoDto> GetApplicationInfoAsync()
        {
            // Unlike InitApplication, HTTP errors are not caught here and reach the caller through
            // the task.
            return (await HttpUtils.GetAsync<ZHResponse<PluginInfoDto>>(Apis.GetApplicationInfo)).Data;
        }

        /// <summary>
        /// 产品信息（含下载地址）
        /// </summary>
        /// <returns></returns>
        public static async Task<ProductDto> GetProductAsync()
        {
            // Exceptions from the request propagate to the awaiting caller.
            return (await HttpUtils.GetAsync<ZHResponse<ProductDto>>(Apis.GetProduct)).Data;
        }
    }
}
