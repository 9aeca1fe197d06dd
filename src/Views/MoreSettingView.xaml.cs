/*
 * Settings window code-behind: creates its view model with a reference back to the window, runs
 * the view model's key hook only while the hotkey box has focus, and routes window closing to the
 * view model's ClosingCommand.
 */
using System.ComponentModel;
using System.Windows;
using CALVADOR.Plugin.Tools.ViewModel;

namespace CALVADOR.Plugin.Tools.Views
{
    /// <summary>
    /// MoreSettingView.xaml 的交互逻辑
    /// </summary>
    public partial class MoreSettingView : Window
    {
        public MoreSettingView()
        {
            InitializeComponent();
            DataContext = new MoreSettingViewModel { MoreSettingView = this };
        }

        /// <summary>
        /// The cast assumes DataContext is still the MoreSettingViewModel set in the constructor;
        /// any other object makes these handlers throw.
        /// </summary>
        private MoreSettingViewModel ViewModel => (MoreSettingViewModel)DataContext;

        /// <summary>
        /// 快捷键输入框获得焦点时开始捕获按键
        /// </summary>
        private void SwiftKey_GotFocus(object sender, RoutedEventArgs e) => ViewModel.Hook.Start();

        /// <summary>
        /// Stopping on lost focus limits the global hook to the time a key is being captured, so
        /// keys pressed elsewhere are not intercepted.
        /// </summary>
        private void SwiftKey_LostFocus(object sender, RoutedEventArgs e) => ViewModel.Hook.Stop();

        /// <summary>
        /// The CancelEventArgs are not passed on, so the command cannot cancel the close.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e) => ViewModel.ClosingCommand.Execute(null);
    }
}
