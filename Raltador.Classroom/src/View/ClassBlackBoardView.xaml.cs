/*
 * Code-behind for the blackboard view. It sets its view model as DataContext, publishes the
 * instance through the static View and runs the model's init command on load. It also limits typed
 * text in number boxes to digits, dots and minus signs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Raltador.Classroom.View;
using Raltador.Classroom.Util;

using Raltador.Classroom.ViewModel;
using System.Text.RegularExpressions;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.DAL;
using Raltador.Classroom.External;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// Interaction logic for ClassBlackBoardView.xaml
    /// </summary>
    public partial class ClassBlackBoardView 
    {
        private ClassBlackBoardViewModel _model;

        /// <summary>
        /// The view model becomes the DataContext before InitializeComponent. View holds the latest
        /// instance.
        /// </summary>
        public ClassBlackBoardView()
        {
            _model = new ClassBlackBoardViewModel();
            this.DataContext = _model;
            InitializeComponent();
            View = this;
        }

        private void ClassBlackBoardView_Loaded(object sender, RoutedEventArgs e)
        {
            _model.InitCommand.Execute(null);
        }

       

        #region 类静态变量
        public static ClassBlackBoardView View { get; set; }
        #endregion

        #region textbox只能输入数字和小数点
        //自定义输入只能是数字
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Handled becomes true when the typed text holds any other character, which cancels
            // it; "7" or "-" passes and "a" is dropped. Only the new text is tested, not the box's
            // whole contents.
            Regex re = new Regex("[^0-9.-]+");
            e.Handled = re.IsMatch(e.Text);
        }
        #endregion
    }
}
