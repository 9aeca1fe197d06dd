using System.Windows;

namespace CALVADOR.Plugin.Tools
{
    /// <summary>
    /// 主窗口基类（Home.xaml 的根元素）
    /// </summary>
    public class CustomWindow : Window
    {
    }
}
