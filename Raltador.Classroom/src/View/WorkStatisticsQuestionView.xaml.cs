/*
 * Shows question statistics for one Classwork, which is passed to the view model at construction;
 * on Loaded the control sizes itself 60 units smaller than the main window and runs the model's
 * init command.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Raltador.Classroom.ViewModel;
using Raltador.Classroom.Model.Biz;
using System.Windows.Controls;

namespace Raltador.Classroom.View
{
    /// <summary>
    ///     WorkStatisticsQuestionView.xaml 的交互逻辑
    /// </summary>
    public partial class WorkStatisticsQuestionView : UserControl
    {
        public static WorkStatisticsQuestionView View { get; set; }
        private WorkStatisticsQuestionViewModel _model;
        /// <summary>
        ///     构造方法
        /// </summary>
        public WorkStatisticsQuestionView(Classwork classwork)
        {
            _model = new WorkStatisticsQuestionViewModel(classwork);
            DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += WorkStatisticsQuestionView_Loaded;
        }

        private void WorkStatisticsQuestionView_Loaded(object sender, RoutedEventArgs e)
        {
            // The size is taken from the main window once per Loaded; later resizes of the main
            // window are not followed by this code.
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
        }



    }
}
