/*
 * Base class for view models: raises PropertyChanged by property name and, as a DispatcherObject,
 * keeps the Dispatcher of the thread that created it for work that must run on that UI thread.
 */
using System.ComponentModel;
using System.Windows.Threading;

namespace CALVADOR.Plugin.Tools.Component
{
    /// <summary>
    /// 视图模型基类：属性变更通知，Dispatcher 为创建它的UI线程的调度器。
    /// </summary>
    public class NotifyPropertyChanged : DispatcherObject, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 通知属性已变更
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // With no subscribers nothing happens. The name must match the property exactly for
            // bindings to refresh.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
