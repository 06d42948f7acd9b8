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
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 作业下发题目ViewModel:逐题批阅、听录音、题目统计
    /// </summary>
    internal class HomeWorkCheckQuestionViewModel : MvvmNotify
    {
        private Classwork _classwork;

        public HomeWorkCheckQuestionViewModel(Classwork classwork)
        {
            _classwork = classwork;
            InitCommand = new MvvmCommand(() => GetPageData(1));
            CheckCommand = new MvvmCommand<Questionsend>(ExeCheckCommand);
            Mp3Command = new MvvmCommand<Questionsend>(e => new Alert(new CheckMp3View(e)).ShowDialog());
            StatisticsCommand = new MvvmCommand(() => new Alert(new HomeWorkCheckQuestionStatisticsView(DataList.ToList())).ShowDialog());
            ExitCommand = new MvvmCommand(() => ((Alert)HomeWorkCheckQuestionView.View.Tag).Close());

            TurnPageCommand = new MvvmCommand<int>(ExeTurnPageCommand);
            TurnFristPageCommand = new MvvmCommand(() => GetPageData(1));
            TurnBeforePageCommand = new MvvmCommand(() => { if (NowPage > 1) GetPageData(NowPage - 1); });
            TurnNextPageCommand = new MvvmCommand(() => { if (NowPage < MaxPage) GetPageData(NowPage + 1); });
            TurnLastPageCommand = new MvvmCommand(() => GetPageData(MaxPage));
        }

        #region 属性
        /// <summary>
        /// 作业名称
        /// </summary>
        public string Name { get { return _classwork.Name; } }

        private int _turnPage;
        public int TurnPage
        {
            get { return _turnPage; }
            set { _turnPage = value; RaisePropertyChanged("TurnPage"); }
        }

        private int _nowPage;
        public int NowPage
        {
            get { return _nowPage; }
            set { _nowPage = value; RaisePropertyChanged("NowPage"); }
        }

        private int _maxPage;
        public int MaxPage
        {
            get { return _maxPage; }
            set { _maxPage = value; RaisePropertyChanged("MaxPage"); }
        }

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
        public MvvmCommand InitCommand { get; private set; }

        /// <summary>
        /// 批阅:选择判断题按答案批阅,其余题逐张图片打分
        /// </summary>
        public MvvmCommand<Questionsend> CheckCommand { get; private set; }
        private void ExeCheckCommand(Questionsend send)
        {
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

        public MvvmCommand<int> TurnPageCommand { get; private set; }
        private void ExeTurnPageCommand(int turnPage)
        {
            if (turnPage <= 0 || turnPage > MaxPage)
            {
                MessageBox.Show("请填写正确页数.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            GetPageData(turnPage);
        }

        public MvvmCommand TurnFristPageCommand { get; private set; }
        public MvvmCommand TurnBeforePageCommand { get; private set; }
        public MvvmCommand TurnNextPageCommand { get; private set; }
        public MvvmCommand TurnLastPageCommand { get; private set; }
        #endregion

        /// <summary>
        /// 按题序分页取下发题目;题目的作业换成完整的作业(统计与短信用到作业名称)
        /// </summary>
        private async void GetPageData(int page)
        {
            await Task.Factory.StartNew(() =>
            {
                NowPage = page;
                var result = HttpUtil.Post<DataResults<Questionsend>>("biz/getquestionsendbysql", Global.AllPageSize, NowPage, string.Format("Classwork = '{0}' Order By Sort", _classwork.Id));
                MaxPage = result.MaxPage;
                result.DataList.ForEach(e => e.Classwork = _classwork);
                DataList = new ObservableCollection<Questionsend>(result.DataList);
            });
        }
    }
}
