/*
 * Code-behind for the login control: it creates its own LoginViewModel and sets it as the data
 * context before InitializeComponent, so the markup's bindings resolve against it.
 */
using System.Windows.Controls;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// LoginView.xaml 的交互逻辑：主窗口启动时的第一个内容
    /// </summary>
    public partial class LoginView : UserControl
    {
        private LoginViewModel _model;

        public LoginView()
        {
            _model = new LoginViewModel();
            this.DataContext = _model;
            InitializeComponent();
        }
    }
}
