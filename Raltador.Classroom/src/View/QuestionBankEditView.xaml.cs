/*
 * Code-behind for one category's question-set list: the five filter strings go to the view model,
 * and the instance is published in View. Data is fetched only on the first Loaded event, because
 * the handler detaches itself before running InitCommand, so later Loaded events leave the model
 * untouched.
 */
using System.Windows;
using System.Windows.Controls;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// QuestionBankEditView.xaml 的交互逻辑：某一类套题的列表
    /// </summary>
    public partial class QuestionBankEditView : UserControl
    {
        public static QuestionBankEditView View { get; set; }

        private QuestionBankEditViewModel _model;

        public QuestionBankEditView(string subject, string chapter, string point, string type, string gradeId)
        {
            _model = new QuestionBankEditViewModel(subject, chapter, point, type, gradeId);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += QuestionBankEditView_Loaded;
        }

        void QuestionBankEditView_Loaded(object sender, RoutedEventArgs e)
        {
            //选项卡切换也会触发 Loaded，只在首次加载时取数据，保留当前页与搜索
            this.Loaded -= QuestionBankEditView_Loaded;
            _model.InitCommand.Execute(null);
        }
    }
}
