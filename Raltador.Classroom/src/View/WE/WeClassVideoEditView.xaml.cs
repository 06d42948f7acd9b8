/*
 * Hosts the video edit control, building its view model from the subject, chapter, point, type and
 * grade id strings and exposing the last constructed instance through the static View property.
 * The model's init command runs on the first Loaded only, and a text box rejects typed characters
 * other than digits, "." and "-".
 */
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Raltador.Classroom.ViewModel.WE;
using System.Windows.Controls;

namespace Raltador.Classroom.View.WE
{
    /// <summary>
    ///     WeClassVideoEditView.xaml 的交互逻辑
    /// </summary>
    public partial class WeClassVideoEditView : UserControl
    {
        public static WeClassVideoEditView View { get; set; }
        private WeClassVideoEditViewModel _model;
        public WeClassVideoEditView(string subject, string chapter, string point, string type, string gradeid)
        {
            _model = new WeClassVideoEditViewModel(subject, chapter, point, type, gradeid);
            DataContext = _model;
            InitializeComponent();
            View = this;
            //选项卡切换也会触发 Loaded，只在首次加载时取数据，保留当前页与搜索
            RoutedEventHandler onLoaded = null;
            // The handler unsubscribes itself before running init, so later Loaded events do
            // nothing.
            onLoaded = (s, e) => { this.Loaded -= onLoaded; _model.InitCommand.Execute(null); };
            this.Loaded += onLoaded;
        }



        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex re = new Regex("[^0-9.-]+"); //正则表达式 
            // Handled is set when the typed text holds any character outside 0-9, "." and "-",
            // which cancels that input; e.g. "5" goes through and "a" is blocked.
            e.Handled = re.IsMatch(e.Text);   //此处用于判断是否为数字 
                                              //Text是中的是按下键盘时触发的事件。也就是说按下什么按钮就会触发状态改变，来判断是否为数字  
        }
    }
}
