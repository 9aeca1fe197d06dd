/*
 * Builds a WinForms tray icon for the WPF application. The default factory wires double-click and
 * "显示" to App.ShowMainWindow and "退出" to a real shutdown. SetTitle returns the builder for
 * chaining, and Builder hands out the configured icon.
 */
using System.Drawing;
using System.Windows.Forms;

namespace CALVADOR.Plugin.Tools.Component
{
    /// <summary>
    /// 系统托盘图标构建器
    /// </summary>
    public class NotifyIconBuilder
    {
        /// <summary>
        /// The icon is visible as soon as a builder is constructed, using the generic system
        /// application icon.
        /// </summary>
        private readonly NotifyIcon notifyIcon = new NotifyIcon { Icon = SystemIcons.Application, Visible = true };

        /// <summary>
        /// 默认托盘图标：双击或“显示”唤回主窗口，“退出”关闭程序。
        /// </summary>
        /// <returns></returns>
        public static NotifyIconBuilder DefultNotifyIconBuilder()
        {
            var builder = new NotifyIconBuilder();
            builder.notifyIcon.DoubleClick += (s, e) => App.ShowMainWindow();
            builder.notifyIcon.ContextMenuStrip = new ContextMenuStrip();
            builder.notifyIcon.ContextMenuStrip.Items.Add("显示", null, (s, e) => App.ShowMainWindow());
            builder.notifyIcon.ContextMenuStrip.Items.Add("退出", null, (s, e) =>
            {
                // IsClosed is set before Shutdown so that closing the main window ends the program
                // instead of hiding it to the tray again.
                App.IsClosed = true;
                System.Windows.Application.Current.Shutdown();
            });
            return builder;
        }

        /// <summary>
        /// 设置托盘提示文字
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public NotifyIconBuilder SetTitle(string title)
        {
            notifyIcon.Text = title;
            return this;
        }

        /// <summary>
        /// Every call returns the same NotifyIcon instance rather than a new one.
        /// </summary>
        public NotifyIcon Builder() => notifyIcon;
    }
}
