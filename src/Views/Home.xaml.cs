/*
 * Main window of the external tool. The constructor sets the title, binds a HomeViewModel that
 * keeps a reference back to this window, builds the tray icon and maps Escape to Close. A close
 * request either goes straight through, hides the window to the tray, or asks the user to confirm.
 * Once the window has closed, the view model's Revit version and language are copied into the
 * global settings and saved, and the tray icon is released.
 */
namespace CALVADOR.Plugin.Tools.Views {
    using Newtonsoft.Json;
    using System;
    using System.ComponentModel;
    using System.CodeDom.Compiler;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Controls;
    using Controls = System.Windows.Controls;
    using CALVADOR.Plugin.Tools.ViewModel;
    using WinForms = System.Windows.Forms;
    using CALVADOR.Plugin.Tools.Extensions;
    using CALVADOR.Plugin.Tools.Component;
    using Newtonsoft.Json.Linq;
    using System.Windows.Media.Animation;
    using System.Threading.Tasks;
    using CALVADOR.Plugin.Tools.Model;

    /// <summary>
    /// Home.xaml 的交互逻辑
    /// </summary>
    public partial class Home : CustomWindow
    {
        public WinForms.NotifyIcon NotifyIcon { get; set; }

        public Home()
        {
            try
            {
                InitializeComponent();

                Title = $"建模助手-外部工具v{WinForms.Application.ProductVersion}";
                DataContext = new HomeViewModel { HomeWindow = this };

                NotifyIcon = NotifyIconBuilder.DefultNotifyIconBuilder().SetTitle("建模助手-外部工具").Builder();
                KeyDown += KeyDownHandler;
            }
            catch (Exception ex)
            {
                // If setup fails, the base exception's stack trace and message are shown, and the
                // application is shut down with exit code 0 before the error is logged.
                MessageBox.Show($"{ex.GetBaseException().StackTrace}，\n{ex.Message}\n" + "建议添加【建模助手】企业微信小姐姐获得帮助~", "提示",
                     MessageBoxButton.OK);
                Application.Current.Shutdown(0);
                LogHelper.LogWrite(ex);
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // At this point the window's native handle has been created.
            App.RegistWakeHotkey();
        }

        /// <summary>
        /// 主窗口最小化到系统托盘
        /// </summary>
        private void Minmized()
        {
            this.Hide();
            this.ShowInTaskbar = false; // 设置该窗口不显示在任务栏中    

            // 显示系统托盘气泡提示信息
            NotifyIcon.ShowBalloonTip(1000, "我在右下角", "【建模助手】在此待命", WinForms.ToolTipIcon.Info);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // When the application is already closing, the tray setting and the confirmation
            // prompt are both skipped.
            if (App.IsClosed)
                return;

            if (GlobalConfig.SystemSetting.IsToTray)
            {
                this.Minmized();
                // Cancelling keeps the window alive, so OnClosed does not run and settings are not
                // saved yet.
                e.Cancel = true;
                return;
            }

            var result = MessageBox.Show("是否确认关闭建模助手-外部工具", "提示", MessageBoxButton.OKCancel, MessageBoxImage.Information);
            // OK lets the close continue to OnClosed, and Cancel keeps the window open.
            e.Cancel = result == MessageBoxResult.Cancel;
        }

        private void KeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Close raises the normal Closing event, so Escape can be cancelled like any other
                // close request.
                this.Close();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // The view model set in the constructor holds the user's current selections.
            var model = this.DataContext as HomeViewModel;
            GlobalConfig.SystemSetting.SelectedRevitVersion = model.SelectedRevitVersion;
            GlobalConfig.SystemSetting.Language = model.Language;
            // Waited for here: once the window has closed, the application shuts down and a
            // continuation on its dispatcher might never run.
            Task.Run(() => GlobalConfig.SystemSetting.UpdateToJsonConfigurationFileAsync()).Wait();
            NotifyIcon.Dispose();
            base.OnClosed(e);
        }
    }
}
