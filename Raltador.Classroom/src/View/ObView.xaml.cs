/*
 * Code-behind for the broadcast control: it binds a new ObViewModel, stores itself in the static
 * View property so view models can reach it, and runs the model's InitCommand on every Loaded
 * event.
 */
using System.Windows.Controls;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// ObView.xaml 的交互逻辑（广播）
    /// </summary>
    public partial class ObView : UserControl
    {
        /// <summary>
        /// viewmodel
        /// </summary>
        private ObViewModel _model;

        /// <summary>
        /// 构造
        /// </summary>
        public ObView()
        {
            _model = new ObViewModel();
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += (s, e) => _model.InitCommand.Execute(null);
        }

        public static ObView View { get; set; }
    }
}
