/*
 * Code-behind for the question bank screen: it binds a QuestionBankViewModel, publishes itself in
 * View and runs InitCommand on load. Selecting a knowledge point in the tree becomes
 * GetQuestionCommand, called with that node's Code.
 */
using System.Windows;
using System.Windows.Controls;
using Raltador.Classroom.Controls;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// QuestionBankView.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionBankView : UserControl
    {
        public static QuestionBankView View { get; set; }

        private QuestionBankViewModel _model;

        public QuestionBankView()
        {
            _model = new QuestionBankViewModel();
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += QuestionBankView_Loaded;
        }

        void QuestionBankView_Loaded(object sender, RoutedEventArgs e)
        {
            _model.InitCommand.Execute(null);
        }

        private void tvProperties_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            //重新加载知识点时选中项被清空
            if (e.NewValue == null)
            {
                return;
            }
            // Every tree item is expected to be a TreeListViewClass; any other item type would
            // make this cast throw.
            TreeListViewClass node = (TreeListViewClass)e.NewValue;
            //按知识点加载七类套题
            _model.GetQuestionCommand.Execute(node.Code);
        }
    }
}
