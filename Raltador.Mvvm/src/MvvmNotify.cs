/*
 * Base for view-models: RaisePropertyChanged tells bindings that the named property changed, and
 * the name must match the property exactly.
 */
using System.ComponentModel;

namespace Raltador.Mvvm
{
    /// <summary>
    /// 属性变更通知基类
    /// </summary>
    public class MvvmNotify : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
