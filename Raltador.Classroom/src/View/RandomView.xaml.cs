/*
 * Code-behind that binds a new RandomViewModel as DataContext, records the instance in the static
 * View and runs the view model's InitCommand each time Loaded fires.
 */
using System.Windows.Controls;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// RandomView.xaml 的交互逻辑
    /// </summary>
    public partial class RandomView : UserControl
    {
        /// <summary>
        /// viewmodel
        /// </summary>
        private RandomViewModel _model;

        /// <summary>
        /// 构造
        /// </summary>
        public RandomView()
        {
            _model = new RandomViewModel();
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += (s, e) => _model.InitCommand.Execute(null);
        }

        public static RandomView View { get; set; }
    }
}
