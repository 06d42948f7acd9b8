/*
 * Hosts the homework edit view: the constructor builds its view model from five strings, binds it
 * as DataContext, publishes the instance through the static View property, and runs the model's
 * init command on the first Loaded only.
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Raltador.Classroom.ViewModel.IViewModel;

namespace Raltador.Classroom.View.IView
{
    /// <summary>
    /// IHomeWorkViewEdit.xaml 的交互逻辑
    /// </summary>
    public partial class IHomeWorkViewEdit : UserControl
    {
        private IHomeWorkViewEditModel _model;

        public static IHomeWorkViewEdit View { get; set; }

        public IHomeWorkViewEdit(string subject, string chapter, string point, string type, string gradeid)
        {
            _model = new IHomeWorkViewEditModel(subject, chapter, point, type, gradeid);
            this.DataContext = _model;

            InitializeComponent();
            // View holds the most recently constructed instance, replacing any earlier one.
            View = this;
            //选项卡切换也会触发 Loaded，只在首次加载时取数据，保留当前页与搜索
            RoutedEventHandler onLoaded = null;
            onLoaded = (s, e) => { this.Loaded -= onLoaded; _model.InitCommand.Execute(null); };
            this.Loaded += onLoaded;
        }

        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled drops the typed text, so only digits, dots and minus signs get
            // through. Each keystroke is checked alone, so "1.-." can still be entered.
            Regex re = new Regex("[^0-9.-]+");
            e.Handled = re.IsMatch(e.Text);
        }
    }
}
