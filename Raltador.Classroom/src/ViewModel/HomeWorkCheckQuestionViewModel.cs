/*
 * Lists, page by page, the questions sent in one homework and opens the dialogs that grade them,
 * play their recordings and show statistics. GetPageData queries by the homework Id in Sort order
 * and attaches the full Classwork to every returned row. The recording and statistics dialogs then
 * read the homework from those rows.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Raltador.Classroom.Controls;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Model.Db;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 作业下发题目ViewModel:逐题批阅、听录音、题目统计
    /// </summary>
    internal class HomeWorkCheckQuestionViewModel : PagingViewModel
    {
        private Classwork _classwork;

        public HomeWorkCheckQuestionViewModel(Classwork classwork)
        {
            _classwork = classwork;
            CheckCommand = new MvvmCommand<Questionsend>(ExeCheckCommand);
            Mp3Command = new MvvmCommand<Questionsend>(e => new Alert(new CheckMp3View(e)).ShowDialog());
            // Only the rows on the current page are passed, and the statistics view takes its
            // homework from the first of them.
            StatisticsCommand = new MvvmCommand(() => new Alert(new HomeWorkCheckQuestionStatisticsView(DataList.ToList())).ShowDialog());
            ExitCommand = new MvvmCommand(() => ((Alert)HomeWorkCheckQuestionView.View.Tag).Close());
        }

        #region 属性
        /// <summary>
        /// 作业名称
        /// </summary>
        public string Name { get { return _classwork.Name; } }

        private ObservableCollection<Questionsend> _dataList;
        /// <summary>
        /// 下发题目
        /// </summary>
        public ObservableCollection<Questionsend> DataList
        {
            get { return _dataList; }
            set { _dataList = value; RaisePropertyChanged("DataList"); }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 批阅:选择判断题按答案批阅,其余题逐张图片打分
        /// </summary>
        public MvvmCommand<Questionsend> CheckCommand { get; private set; }
        private void ExeCheckCommand(Questionsend send)
        {
            // Choice and true/false questions open the answer-key view; every other type opens the
            // per-image scoring view.
            if (send.Type == "选择题" || send.Type == "判断题")
                new Alert(new ResourceChooseView(send)).ShowDialog();
            else
                new Alert(new ResourceView(send)).ShowDialog();
        }

        /// <summary>
        /// 听本题学生录音
        /// </summary>
        public MvvmCommand<Questionsend> Mp3Command { get; private set; }

        /// <summary>
        /// 成绩统计
        /// </summary>
        public MvvmCommand StatisticsCommand { get; private set; }

        public MvvmCommand ExitCommand { get; private set; }
        #endregion

        /// <summary>
        /// 按题序分页取下发题目;题目的作业换成完整的作业(统计与短信用到作业名称)
        /// </summary>
        protected override async void GetPageData(int page)
        {
            await Task.Factory.StartNew(() =>
            {
                // NowPage is set before the request, while MaxPage and DataList wait for the
                // reply.
                NowPage = page;
                // For homework Id 12 the filter is Classwork = '12' Order By Sort, sent together
                // with the page size and page number.
                var result = HttpUtil.Post<DataResults<Questionsend>>("biz/getquestionsendbysql", Global.AllPageSize, NowPage, string.Format("Classwork = '{0}' Order By Sort", _classwork.Id));
                MaxPage = result.MaxPage;
                // Rows from the server are given this in-memory Classwork, so send.Classwork.Id
                // and the homework name are available to the dialogs opened later.
                result.DataList.ForEach(e => e.Classwork = _classwork);
                DataList = new ObservableCollection<Questionsend>(result.DataList);
            });
        }
    }
}
