/*
 * Code-behind for the main menu control: it sets a new MainViewModel as the data context and
 * publishes itself through the static View property so view models can reach it. It runs
 * InitCommand each time the control is loaded.
 */
using System.Windows.Controls;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// MainView.xaml 的交互逻辑：左侧菜单，MainGrid 承载 MainViewModel.LoadView 放入的界面
    /// </summary>
    public partial class MainView : UserControl
    {
        public MainViewModel _model;

        public MainView()
        {
            _model = new MainViewModel();
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += (s, e) => _model.InitCommand.Execute(null);
        }

        public static MainView View { get; set; }
    }
}
