/*
 * Wraps an Action<object> as a WPF command that can always run: Execute hands the command
 * parameter straight to the delegate, and CanExecuteChanged subscriptions are forwarded to
 * CommandManager.RequerySuggested.
 */
using System;
using System.Windows.Input;

namespace CALVADOR.Plugin.Tools.Component
{
    /// <summary>
    /// 以命令参数执行委托的命令
    /// </summary>
    public class DelegetCommand : ICommand
    {
        private readonly Action<object> execute;

        public DelegetCommand(Action<object> execute)
        {
            this.execute = execute;
        }

        /// <summary>
        /// Because CanExecute is constant, a requery never changes whether a bound control is
        /// enabled.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => execute(parameter);
    }
}
