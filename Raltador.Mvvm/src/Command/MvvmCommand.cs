/*
 * ICommand classes that always run: CanExecute always answers true and CanExecuteChanged drops
 * subscribers, so bound controls are never disabled. The generic form turns XAML string parameters
 * into T.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace Raltador.Mvvm.Command
{
    /// <summary>
    /// 无参数命令
    /// </summary>
    public class MvvmCommand : ICommand
    {
        private readonly Action _execute;
        public MvvmCommand(Action execute) { _execute = execute; }
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) { return true; }
        public void Execute(object parameter) { _execute(); }
    }

    /// <summary>
    /// 带参数命令，XAML 传入的字符串参数转换为 T（空串为 T 的默认值）
    /// </summary>
    public class MvvmCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        public MvvmCommand(Action<T> execute) { _execute = execute; }
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) { return true; }
        public void Execute(object parameter)
        {
            if (parameter is string text && typeof(T) != typeof(string) && typeof(T) != typeof(object))
                parameter = text == "" ? null : TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
            // A non-string parameter that is not a T makes the cast throw.
            _execute(parameter == null ? default(T) : (T)parameter);
        }
    }
}
