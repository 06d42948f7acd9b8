/*
 * Code-behind for a statistics view of one ClassQuestion and its list of ClassAnswer, both passed
 * to a QuestionStatisticsViewModel that becomes the DataContext. The static View holds the
 * instance built most recently, and the view model's InitCommand runs on every Loaded.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using Raltador.Classroom.ViewModel;

namespace Raltador.Classroom.View
{
    /// <summary>
    /// QuestionStatisticsView.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionStatisticsView : UserControl
    {
        /// <summary>
        /// model
        /// </summary>
        private QuestionStatisticsViewModel _model;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="question"></param>
        /// <param name="list"></param>
        public QuestionStatisticsView(ClassQuestion question, List<ClassAnswer> list)
        {
            _model = new QuestionStatisticsViewModel(question, list);
            this.DataContext = _model;
            InitializeComponent();
            View = this;
            this.Loaded += (s, e) => _model.InitCommand.Execute(null);
        }
        public static QuestionStatisticsView View { get; set; }
    }
}
