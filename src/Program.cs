/*
 * Starts the tool by parsing arguments into StartupArgs, then relaunching itself through the
 * elevation prompt when not running as administrator. After that a named mutex allows one
 * instance, and the App runs with the Home window. Each relaunch passes an incremented count, so
 * repeated failures to elevate stop after the third relaunch and the run continues unelevated.
 */
using Autodesk.RevitAddIns;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using CALVADOR.Plugin.Tools.Component;
using CALVADOR.Plugin.Tools.Model;
using CALVADOR.Plugin.Tools.Model.Enum;
using CALVADOR.Plugin.Tools.Views;

namespace CALVADOR.Plugin.Tools
{
    /// <summary>
    /// 程序启动类，请不要修改命名空间和类名！
    /// </summary>
    public class Program
    {
        #region 全局唯一应用程序

        /// <summary>
        /// 全局唯一应用程序名称。
        /// </summary>
        private const string GlobalMutexName = "CALVADOR.Plugin.Tools";

        /// <summary>
        /// 应用程序进入点。
        /// </summary>
        /// <param name="args"></param>
        [STAThread]
        static void Main(string[] args)
        {
            // 解析启动参数
            InitArgs(args);

            // 判断权限是否提升权限
            long count = Convert.ToInt64(StartupArgs["count"]);
            // Trace: count 0 relaunches with count:1, then 2, then 3; count 3 skips this block. A
            // non-numeric count makes Convert throw.
            if (IsAdministrator() is false && count <= 2)
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                processStartInfo.UseShellExecute = true;
                processStartInfo.WorkingDirectory = Environment.CurrentDirectory;
                processStartInfo.FileName = Assembly.GetExecutingAssembly().Location;
                // 指定该进程应该被提升（管理员向）
                processStartInfo.Verb = "runas";
                // Only type and count are forwarded; other arguments such as occasion revert to
                // their defaults in the elevated process.
                processStartInfo.Arguments = $"type:code count:{count + 1}";
                try
                {
                    Process.Start(processStartInfo);
                }
                catch (Exception ex)
                {
                    // A declined elevation prompt surfaces as an exception here; it is logged and
                    // this process still exits.
                    LogHelper.LogWrite(ex);
                }
                return;
            }

            // 检查给定名称的互斥体是否存在。
            bool exists = Mutex.TryOpenExisting(GlobalMutexName, out Mutex mutex);
            // An existing mutex means another instance is running, so this one exits without
            // showing a window.
            if (mutex != null && exists)
            {
                return;
            }
            // Created as initially owned and kept through Run, so later launches find it at the
            // check above.
            mutex = new Mutex(true, GlobalMutexName, out bool createdNew);
            // Another instance created it between the check above and this line.
            if (!createdNew)
            {
                return;
            }

            App application = new App();
            application.InitApplication();
            application.Run(new Home());
            mutex?.Dispose();
        }
        #endregion

        #region 权限

        /// <summary>
        /// 获取一个值，指示当前用户是否是管理员权限。
        /// </summary>
        /// <returns></returns>
        public static bool IsAdministrator()
        {
            // Under UAC, an administrator account that is not yet elevated reports false here,
            // which triggers the relaunch.
            var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }
        #endregion

        #region 启动参数解析

        /// <summary>
        /// 启动进程的所有命令行参数。
        /// </summary>
        public static ConcurrentDictionary<string, object> StartupArgs = new ConcurrentDictionary<string, object>();

        /// <summary>
        /// 初始化启动参数。
        /// </summary>
        private static void InitArgs()
        {
            // Reseeds defaults so every key read later exists; count starts as a boxed int, while
            // parsed values are strings.
            StartupArgs.Clear();
            StartupArgs.TryAdd("type", "");
            StartupArgs.TryAdd("count", 0);
            StartupArgs.TryAdd("occasion", Occasion.Normal.ToString());
        }

        /// <summary>
        /// 解析启动参数。
        /// </summary>
        /// <param name="args"></param>
        private static void InitArgs(string[] args)
        {
            InitArgs();
            if (args is null || args.Length is 0)
            {
                return;
            }
            // An argument splits on ':' or '=', so "count:2" and "count=2" both give key count and
            // value "2"; "a:b:c" keeps only "b", and no separator stores null.
            foreach (string[] keyPairs in args.Select(x => x.Split(':', '=')))
            {
                string key = keyPairs[0].ToLower();
                object value = null;
                if (keyPairs.Length > 1)
                {
                    value = keyPairs[1];
                }

                if (StartupArgs.ContainsKey(key))
                {
                    // A repeated key overwrites the earlier value.
                    StartupArgs.TryUpdate(key, value, StartupArgs[key]);
                }
                else
                {
                    StartupArgs.TryAdd(key, value);
                }
            }
        }

        #endregion
    }
}
