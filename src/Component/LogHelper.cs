/*
 * Appends an exception, with a timestamp, to a per-day file in a Logs folder under the
 * application's base directory, creating the folder when needed. Any exception while writing is
 * swallowed, so a logging call does not throw to its caller.
 */
using System;
using System.IO;

namespace CALVADOR.Plugin.Tools.Component
{
    /// <summary>
    /// 日志帮助类
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// 将异常追加写入程序目录下 Logs\yyyy-MM-dd.log，写入失败时不抛出异常。
        /// </summary>
        /// <param name="exception"></param>
        public static void LogWrite(Exception exception)
        {
            try
            {
                var folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Logs");
                Directory.CreateDirectory(folder);
                // The entry uses exception.ToString(), so the stack trace and any inner exceptions
                // are written as well.
                File.AppendAllText(Path.Combine(folder, $"{DateTime.Now:yyyy-MM-dd}.log"),
                    $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {exception}{Environment.NewLine}");
            }
            catch (Exception)
            {
                // 日志写入失败不影响程序运行
            }
        }
    }
}
