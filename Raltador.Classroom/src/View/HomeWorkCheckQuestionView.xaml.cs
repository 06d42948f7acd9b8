/*
 * Shows one classwork's questions for checking. It passes the Classwork to the view model, sizes
 * itself 60 units smaller than the main window on load and then runs InitCommand. A text-input
 * filter limits a text box to digits, dots and minus signs.
 */
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.ViewModel;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// HomeWorkCheckQuestionView.xaml 的交互逻辑
    /// </summary>
    public partial class HomeWorkCheckQuestionView : UserControl
    {
        #region Model
        private HomeWorkCheckQuestionViewModel _model;
        #endregion

        public static HomeWorkCheckQuestionView View { get; set; }

        #region ctor
        public HomeWorkCheckQuestionView(Classwork classwork)
        {
            _model = new HomeWorkCheckQuestionViewModel(classwork);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += HomeWorkCheckQuestionView_Loaded;
        }

        private void HomeWorkCheckQuestionView_Loaded(object sender, RoutedEventArgs e)
        {
            this.Width = MainWindow.Wind.ActualWidth - 60;
            this.Height = MainWindow.Wind.ActualHeight - 60;
            _model.InitCommand.Execute(null);
        }
        #endregion
        #region Method

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // The pattern matches any character other than a digit, '.' or '-', and setting
            // Handled drops that input, so '7' passes and 'a' is blocked. Each input is checked on
            // its own, so a string such as '1..2' can still be built up.
            Regex re = new Regex("[^0-9.-]+"); 
            e.Handled = re.IsMatch(e.Text); 
        }
        #endregion
    }
}
