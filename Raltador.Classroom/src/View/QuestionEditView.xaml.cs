/*
 * Code-behind for a question editor that opens on either a QuestionBank or a Question. Each
 * constructor wraps its argument in a QuestionEditViewModel, sets it as DataContext and publishes
 * the instance through the static View. On Loaded the control sizes itself to the main window less
 * 60 and runs the view model's InitCommand.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// QuestionEditView.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionEditView : UserControl
    {
        /// <summary>
        /// viewmodel
        /// </summary>
        private QuestionEditViewModel _model;

        /// <summary>
        /// 构造
        /// </summary>
        public QuestionEditView(QuestionBank bank)
        {
            _model = new QuestionEditViewModel(bank);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += QuestionEditView_Loaded;
        }
        public QuestionEditView(Question question)
        {
            _model = new QuestionEditViewModel(question);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += QuestionEditView_Loaded;
        }

        void QuestionEditView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }

        public static QuestionEditView View { get; set; }


        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Drops typed text that contains any character other than digits, '.' and '-'; for
            // example, "7" and "-1.5" pass, while "a" sets Handled and never reaches the box.
            Regex re = new Regex("[^0-9.-]+");
            e.Handled = re.IsMatch(e.Text);
        }
    }
}
