/*
 * Hosts the homework screen. It binds a new view model, records the instance in the static View
 * property and runs InitCommand each time the control raises Loaded.
 */
using Raltador.Classroom.ViewModel;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// HomeWorkView.xaml 的交互逻辑
    /// </summary>
    public partial class HomeWorkView : UserControl
    {
        #region Model
        private HomeWorkViewModel _model;
        #endregion

        public static HomeWorkView View { get; set; }

        #region ctor
        public HomeWorkView()
        {
            _model = new HomeWorkViewModel();
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += (s, e) => _model.InitCommand.Execute(null);
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Drops any typed text that contains a character other than a digit, '.' or '-'.
            Regex re = new Regex("[^0-9.-]+");
            e.Handled = re.IsMatch(e.Text);
        }
        #endregion
    }
}
