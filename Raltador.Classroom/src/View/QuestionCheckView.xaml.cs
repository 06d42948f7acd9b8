/*
 * Code-behind for viewing a question set's questions: the given QuestionBank feeds a new
 * QuestionCheckViewModel. On load the control sizes itself 60 pixels inside the main window's
 * actual width and height, then runs InitCommand.
 */
using System.Windows;
using System.Windows.Controls;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// QuestionCheckView.xaml 的交互逻辑：查看套题的题目
    /// </summary>
    public partial class QuestionCheckView : UserControl
    {
        public static QuestionCheckView View { get; set; }

        private QuestionCheckViewModel _model;

        public QuestionCheckView(QuestionBank bank)
        {
            _model = new QuestionCheckViewModel(bank);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += QuestionCheckView_Loaded;
        }

        void QuestionCheckView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }
    }
}
