/*
 * Code-behind that binds a new SettingViewModel, publishes the instance through the static View
 * and runs InitCommand whenever Loaded fires.
 */
using System.Windows.Controls;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// SettingView.xaml 的交互逻辑
    /// </summary>
    public partial class SettingView : UserControl
    {
        /// <summary>
        /// model
        /// </summary>
        private SettingViewModel _model;

        /// <summary>
        /// 构造
        /// </summary>
        public SettingView()
        {
            _model = new SettingViewModel();
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += (s, e) => _model.InitCommand.Execute(null);
        }
        public static SettingView View { get; set; }
    }
}
