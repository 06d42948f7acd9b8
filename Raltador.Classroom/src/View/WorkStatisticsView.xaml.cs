/*
 * Shows work statistics built from either a Classwork or a Questionsend, each constructor handing
 * its argument to the matching WorkStatisticsViewModel constructor; both paths size the control
 * from the main window and run the init command on Loaded.
 */
using System.Windows;
using System.Windows.Input;
using Raltador.Classroom.ViewModel;
using Raltador.Classroom.Model.Biz;
using System.Windows.Controls;
using Raltador.Classroom.Model.Db;

namespace Raltador.Classroom.View
{
    /// <summary>
    ///     WorkStatisticsView.xaml 的交互逻辑
    /// </summary>
    public partial class WorkStatisticsView : UserControl
    {
        public static WorkStatisticsView View { get; set; }
        private WorkStatisticsViewModel _model;
        /// <summary>
        ///     构造方法
        /// </summary>
        public WorkStatisticsView(Classwork classwork)
        {
            _model = new WorkStatisticsViewModel(classwork);
            DataContext = _model;
            InitializeComponent();
            this.Loaded += WorkStatisticsView_Loaded;
            View = this;
        }

        public WorkStatisticsView(Questionsend send)
        {
            _model = new WorkStatisticsViewModel(send);
            DataContext = _model;
            InitializeComponent();
            this.Loaded += WorkStatisticsView_Loaded;
            View = this;

            // Only the Questionsend view hides the sixth grid column (index 5); this works in the
            // constructor because InitializeComponent has already created the declared columns.
            dbgrid.Columns[5].Visibility = Visibility.Collapsed;
        }

        private void WorkStatisticsView_Loaded(object sender, RoutedEventArgs e)
        {
            // Leaves a 60-unit margin in each dimension, as the other statistics view does; e.g. a
            // 1280 x 800 main window gives a 1220 x 740 control.
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }


    }
}
