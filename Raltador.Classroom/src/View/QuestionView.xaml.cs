/*
 * Code-behind for the question list, backed by a QuestionViewModel that takes no arguments. The
 * static View points at the instance built most recently. On Loaded the control sizes itself from
 * the main window and then runs InitCommand.
 */
using System.Windows;
using System.Windows.Controls;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// QuestionView.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionView : UserControl
    {
        /// <summary>
        /// viewmodel
        /// </summary>
        private QuestionViewModel _model;

        /// <summary>
        /// 构造
        /// </summary>
        public QuestionView()
        {
            _model = new QuestionViewModel();
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += new RoutedEventHandler(QuestionView_Loaded);
            
        }

        void QuestionView_Loaded(object sender, RoutedEventArgs e)
        {
            // The control is 60 smaller than the main window in each dimension, so 1280×720 gives
            // 1220×660; it reads the size at load time and does not track later resizes.
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }

        public static QuestionView View { get; set; }
    }
}
