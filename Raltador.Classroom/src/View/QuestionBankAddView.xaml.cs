/*
 * Code-behind for editing a question set: the given QuestionBank goes to a new
 * QuestionBankAddViewModel, and the instance is published in View.
 */
using System.Windows;
using System.Windows.Controls;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// QuestionBankAddView.xaml 的交互逻辑：编辑套题及其题目
    /// </summary>
    public partial class QuestionBankAddView : UserControl
    {
        public static QuestionBankAddView View { get; set; }

        private QuestionBankAddViewModel _model;

        public QuestionBankAddView(QuestionBank bank)
        {
            _model = new QuestionBankAddViewModel(bank);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += QuestionBankAddView_Loaded;
        }

        void QuestionBankAddView_Loaded(object sender, RoutedEventArgs e)
        {
            // The size comes from the main window's actual size at load time, less 60 pixels each
            // way, e.g. a 1280×800 window gives 1220×740.
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }
    }
}
