using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Raltador.Classroom.Controls;
using Raltador.Classroom.DAL;
using Raltador.Classroom.Model.Biz;
using Raltador.Classroom.Util;
using Raltador.Classroom.View;
using Raltador.Mvvm;
using Raltador.Mvvm.Command;

namespace Raltador.Classroom.ViewModel
{
    /// <summary>
    /// 课后作业界面ViewModel:本班课后作业(AFTERSCHOOL)与套题练习(OVERALL)
    /// </summary>
    internal class HomeWorkViewModel : MvvmNotify
    {
        #region 构造

        private int _turnPage;
        /// <summary>
        /// 页数输入
        /// </summary>
        public int TurnPage
        {
            get { return _turnPage; }
            set { _turnPage = value; RaisePropertyChanged("TurnPage"); }
        }

        private int _nowPage;
        /// <summary>
        /// 当前页数
        /// </summary>
        public int NowPage
        {
            get { return _nowPage; }
            set { _nowPage = value; RaisePropertyChanged("NowPage"); }
        }

        private int _maxPage;
        /// <summary>
        /// 总页数
        /// </summary>
        public int MaxPage
        {
            get { return _maxPage; }
            set { _maxPage = value; RaisePropertyChanged("MaxPage"); }
        }

        private ObservableCollection<Classwork> _classworkData;
        /// <summary>
        /// 作业数据
        /// </summary>
        public ObservableCollection<Classwork> ClassworkData
        {
            get { return _classworkData; }
            set { _classworkData = value; RaisePropertyChanged("ClassworkData"); }
        }

        public HomeWorkViewModel()
        {
            InitCommand = new MvvmCommand(() => GetPageData(1));
            CheckCommand = new MvvmCommand<Classwork>(ExeCheckCommand);
            StatisticsCommand = new MvvmCommand<Classwork>(e => new Alert(new WorkStatisticsView(e)).ShowDialog());
            QuestionStatisticsCommand = new MvvmCommand<Classwork>(e => new Alert(new WorkStatisticsQuestionView(e)).ShowDialog());
            Mp3Command = new MvvmCommand<Classwork>(e => new Alert(new CheckMp3View(e)).ShowDialog());
            DeleteCommand = new MvvmCommand<Classwork>(ExeDeleteCommand);

            TurnPageCommand = new MvvmCommand<int>(ExeTurnPageCommand);
            TurnFristPageCommand = new MvvmCommand(() => GetPageData(1));
            TurnBeforePageCommand = new MvvmCommand(() => { if (NowPage > 1) GetPageData(NowPage - 1); });
            TurnNextPageCommand = new MvvmCommand(() => { if (NowPage < MaxPage) GetPageData(NowPage + 1); });
            TurnLastPageCommand = new MvvmCommand(() => GetPageData(MaxPage));
        }
        #endregion

        #region 命令
        /// <summary>
        /// 初始执行:第一页
        /// </summary>
        public MvvmCommand InitCommand { get; private set; }

        /// <summary>
        /// 批阅:套题练习逐题批阅,课后作业查看学生上传的图片
        /// </summary>
        public MvvmCommand<Classwork> CheckCommand { get; private set; }
        private void ExeCheckCommand(Classwork classwork)
        {
            if (classwork.Type == "OVERALL")
                new Alert(new HomeWorkCheckQuestionView(classwork)).ShowDialog();
            else
                new Alert(new ResourceView(classwork)).ShowDialog();
        }

        /// <summary>
        /// 交作业统计
        /// </summary>
        public MvvmCommand<Classwork> StatisticsCommand { get; private set; }

        /// <summary>
        /// 按题交作业统计
        /// </summary>
        public MvvmCommand<Classwork> QuestionStatisticsCommand { get; private set; }

        /// <summary>
        /// 听学生录音
        /// </summary>
        public MvvmCommand<Classwork> Mp3Command { get; private set; }

        /// <summary>
        /// 删除作业(连同提交与下发题目)
        /// </summary>
        public MvvmCommand<Classwork> DeleteCommand { get; private set; }
        private void ExeDeleteCommand(Classwork classwork)
        {
            if (MessageBox.Show("确定删除作业“" + classwork.Name + "”?", "系统提示", MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK)
                return;
            if (HttpUtil.Post<bool>("biz/deleteclasswork", classwork))
                GetPageData(NowPage);
            else
                MessageBox.Show("删除失败.", "系统提示", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        #endregion

        #region 切换页数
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

        /// <summary>
        /// 切换页数公共方法
        /// </summary>
        private async void GetPageData(int page)
        {
            await Task.Factory.StartNew(() =>
            {
                NowPage = page;
                var sql = string.Format("Class = '{0}' And (Type = 'AFTERSCHOOL' Or Type = 'OVERALL') And CreateUser = '{1}' Order By CreateTime Desc", Global.ClassId, (Global.Operator.User.OriginalId ?? string.Empty).Replace("'", "''"));
                var result = HttpUtil.Post<DataResults<Classwork>>("biz/getclassworkpagebysql", Global.AllPageSize, NowPage, sql);
                MaxPage = result.MaxPage;
                ClassworkData = new ObservableCollection<Classwork>(result.DataList);
            });
        }
        #endregion
    }
}
