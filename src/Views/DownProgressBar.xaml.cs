/*
 * Window holding a progress bar: callers set the total with SetMaxLength and then report progress
 * with SetCurrentLength, both in the same unit, on the UI thread.
 */
using System.Windows;

namespace CALVADOR.Plugin.Tools.Views
{
    /// <summary>
    /// 下载进度窗口
    /// </summary>
    public partial class DownProgressBar : Window
    {
        public DownProgressBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 设置总长度
        /// </summary>
        public void SetMaxLength(int length)
        {
            // For example, a maximum of 2000 with a current value of 500 fills a quarter of the
            // bar.
            Progress.Maximum = length;
        }

        /// <summary>
        /// 设置已下载长度
        /// </summary>
        public void SetCurrentLength(int length)
        {
            Progress.Value = length;
        }
    }
}
